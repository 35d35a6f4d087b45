/*
 * Bullet that, one frame after being enabled, applies Frost at strength 0.99 for freezeTime
 * seconds to each listed character within freezeDistance whose scTeamId differs from playerId. It
 * then stays active for totalLifetime seconds before deactivating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FrozenField : Bullet {

	float lifetime;

	public float freezeDistance = 10;
	public float freezeTime = 10;
	public float totalLifetime = 2;

	public GameObject iceCubePrefab;

	List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
	List<SearchableCharacter> frozenSc = new List<SearchableCharacter>();
	CharacterStats cs;

	protected override void FindComponents (){
		myTransform = GetComponent<Transform> ();
	}

	protected override void CreatePool(){
		iceCubePrefab.CreatePool (10);
	}

	void OnEnable(){
		StartCoroutine (Freeze ());
	}

	IEnumerator Freeze(){

		yield return null;
		// The shared static list is referenced, not copied. Targets are gathered into frozenSc
		// first and then handled one per frame, skipping null entries and those without a
		// SpecialBulletEffectApplyer.
		searchableCharacters = CharacterStats.searhableCharacters;
		frozenSc.Clear ();
		for (int i = 0; i < searchableCharacters.Count; i++) {
			if ((searchableCharacters [i].scTeamId != playerId) && (Vector3.Distance (myTransform.position, searchableCharacters [i].scTransform.position) < freezeDistance)) {
				frozenSc.Add (searchableCharacters [i]);
			}
		}
			
		for (int i = 0; i < frozenSc.Count; i++) {
			if (frozenSc [i] != null) {
				specialBulletEffectApplyer = frozenSc [i].GetComponent<SpecialBulletEffectApplyer>();
				if(specialBulletEffectApplyer != null)
				specialBulletEffectApplyer.ApplyEffect(BulletSpecialEffect.Frost, 0.99f, freezeTime, playerId);
			}
			yield return null;
		}
		lifetime = 0;

		while (lifetime < totalLifetime) {
			lifetime += Time.deltaTime;
			yield return null;
		}

		gameObject.SetActive (false);
	}

	void OnDisable(){
		frozenSc.Clear ();
		StopAllCoroutines ();
	}
}
