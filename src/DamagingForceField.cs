/*
 * Pulses damage to every character within shootDistance that is not on myTeamId. OnEnable starts
 * the pulse coroutine, registers the bullet as neutral through SetBullet and fixes the radius. The
 * coroutine calls DemageAllInCol each time the accumulated time passes maxDamageCooldown, and
 * OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamagingForceField : Bullet
{
    public ulong myTeamId = GameSettings.NEUTRAL_TEAM_ID;
    public float maxDamageCooldown = 1;
    private float hitDistance;
    private float distance;
    private SearchableCharacter sc;
    private Collider otherCol;

    List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    private void OnEnable()
    {
        StartCoroutine(DamageAllInCollider());
        SetBullet(GameSettings.NEUTRAL_TEAM_ID, -999);
        hitDistance = shootDistance;
    }

    IEnumerator DamageAllInCollider()
    {
        float timer = 0;
        while (true)
        {
            timer = timer + Time.deltaTime;
            // The timer must exceed the cooldown. With a cooldown of 1, the first pulse comes on
            // the first frame after one second, and the count then restarts from zero.
            if (timer > maxDamageCooldown)
            {
                DemageAllInCol();
                timer = 0;
            }
            yield return null;
        }
    }

    void DemageAllInCol()
    {
        searchableCharacters = CharacterStats.searhableCharacters;
        for (int i = 0; i < searchableCharacters.Count; i++)
        {
            if (searchableCharacters[i].scTransform == myTransform)
            {
                continue;
            }
            if (searchableCharacters[i].scTeamId == myTeamId)
            {
                continue;
            }
            distance = Vector3.Distance(searchableCharacters[i].scTransform.position, myTransform.position);
            if (distance < hitDistance)
            {
                // The character's Collider is passed as the hit target with a coefficient of 1,
                // and the field's own position is passed as the hit point.
                otherCol = searchableCharacters[i].GetComponent<Collider>();

                SetDamage(otherCol, myTransform.position, 1, false, false, false);
            }
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();
        myTransform = transform;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
    
}
