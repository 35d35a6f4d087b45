/*
 * Periodically heals each character on the owner's team within healingDistance for totalLifetime
 * seconds, then deactivates itself. Healing counts elapsed time each frame and calls Heal whenever
 * the cooldown passes 60/healingRate seconds.
 */
using System.Collections;
using UnityEngine;

public class HealingField : Bullet {
    public float healingDistance = 5f;
    public float healingPower = 50f;
    public float healingRate = 60f;
    public float totalLifetime = 5f;

    private float lifetime;
    private float cooldownTime;
    private float maxCooldownTime;

    private CharacterStats cs;

    private System.Collections.Generic.List<SearchableCharacter> searchableCharacters = new System.Collections.Generic.List<SearchableCharacter>();

    #region Find Components

    protected override void FindComponents() {
        myTransform = GetComponent<Transform>();
        // healingRate is heals per minute: 60 gives one heal about every second, so a 5 s field
        // heals about four or five times. A rate of zero makes this infinite, so no heal ever
        // happens.
        maxCooldownTime = 60f / healingRate;
    }

    #endregion

    private void OnEnable() {
        StartCoroutine(Healing());
    }

    IEnumerator Healing() {
        lifetime = 0f;
        cooldownTime = 0f;

        while (lifetime < totalLifetime) {
            lifetime += Time.deltaTime;
            cooldownTime += Time.deltaTime;

            if (cooldownTime > maxCooldownTime) {
                // Resetting to zero rather than subtracting drops the leftover time, so the actual
                // intervals run slightly longer than maxCooldownTime.
                cooldownTime = 0f;
                Heal();
            }

            yield return null;
        }

        gameObject.SetActive(false);
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    private void Heal() {
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++) {
            if (searchableCharacters[i].scTeamId == playerId &&
                Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < healingDistance) {
                cs = searchableCharacters[i].scTransform.GetComponent<CharacterStats>();
                if (cs != null) {
                    cs.TakeHealth(healingPower);
                }
            }
        }
    }
}
