/*
 * Turns enemy AI characters near this bullet to the shooter's side for a while. Once the base
 * class reports it awake, Hack selects each non-player character in
 * CharacterStats.searhableCharacters whose team differs from playerId and that lies within
 * hackDistance. It hands each active Ai a hack whose length shrinks with the target's power, and
 * attaches a timed effect to that target. The field then lingers for totalLifeTime and deactivates
 * itself.
 */
using System.Collections;
using UnityEngine;

public class HackField : Bullet {
    public float hackDistance = 5f;
    public float hackTime = 15f;

    public float totalLifeTime;

    private float actHackTime;

    private float lifeTime;
    private int actorPower;
    private GameObject hackEffect;
    
    private Ai ai;
    
	private HitEffect hackEffectHE;
	
    private System.Collections.Generic.List<SearchableCharacter> searchableCharacters = new System.Collections.Generic.List<SearchableCharacter>();
    private System.Collections.Generic.List<SearchableCharacter> hackedSc = new System.Collections.Generic.List<SearchableCharacter>();

    private void OnEnable() {
        StartCoroutine(Hack());
    }

    IEnumerator Hack() {
        while (awake == false) yield return null;

        searchableCharacters = CharacterStats.searhableCharacters;

        // Cleared on every activation so targets from an earlier activation aren't hacked again.
        hackedSc.Clear();
        
        for (int i = 0; i < searchableCharacters.Count; i++) {
            if (searchableCharacters[i].scTeamId != playerId &&
                searchableCharacters[i].scIsPlayer == false) {
                if (Vector3.Distance(myTransform.position, searchableCharacters[i].scTransform.position) < hackDistance) {
                    hackedSc.Add(searchableCharacters[i]);
                }
            }
        }

        for (int i = 0; i < hackedSc.Count; i++) {
            if (hackedSc[i] == null) continue;

            ai = hackedSc[i].GetComponent<Ai>();
            if (ai != null && ai.isActiveAndEnabled) {
                actorPower = hackedSc[i].scPower;
                // A power of zero would make the divisor below zero and the hack time infinite, so
                // it is raised to one.
                if (actorPower == 0)
                    actorPower = 1;
                // Stronger targets stay hacked for less time: with hackTime 15 and power 32,
                // 32^0.15 is about 1.68, which gives about 8.9 s.
                actHackTime = hackTime / Mathf.Pow(actorPower, 0.15f);
                
                ai.Hack(playerId, actHackTime);
                
                hackEffect = hitEffectPrefab.Spawn(hackedSc[i].scTransform.position,
                    Quaternion.Euler(0, Random.Range(0, 360), 0));

				// The effect's lifetime is matched to this target's hack duration, and parenting
				// it to the target keeps it moving with the target.
				hackEffectHE = hackEffect.GetComponent<HitEffect>();
				if (hackEffectHE != null) {
					hackEffectHE.maxLifeTime = actHackTime;
				}
				
                hackEffect.transform.SetParent(hackedSc[i].scTransform);
            }
        }

        lifeTime = 0f;

        while (lifeTime < totalLifeTime) {
            lifeTime += Time.deltaTime;
            yield return null;
        }

        gameObject.SetActive(false);
    }

    #region Find Components

    protected override void FindComponents() {
        myTransform = GetComponent<Transform>();
    }

    #endregion
}
