/*
 * Counts down totalLifeTime seconds each time the object is enabled, draining the optional
 * indicator fill from 1 toward 0. It then deals 1000 explosive damage from the neutral team to its
 * own CharacterStats.
 */
using UnityEngine;
using System.Collections;

public class DroneSelfDestrucor : MonoBehaviour {

	public float totalLifeTime = 5;
	float lifeTime;
	public UnityEngine.UI.Image indicator;

	CharacterStats cs;

	void OnEnable(){
		cs = GetComponent<CharacterStats> ();
		StartCoroutine (Lifetime ());
	}

	void OnDisable(){
		StopAllCoroutines ();
	}

	IEnumerator Lifetime(){
		lifeTime = 0f;
		if (indicator != null) {
			indicator.fillAmount = 1;
		}
		while (lifeTime < totalLifeTime) {
			if (indicator != null) {
				indicator.fillAmount = (totalLifeTime - lifeTime) / totalLifeTime;
			}
			lifeTime += Time.deltaTime;
			yield return null;
		}
		cs.TakeDamage (1000, transform.position, Bullet.BulletType.Explosive, GameSettings.NEUTRAL_TEAM_ID);
	}

}
