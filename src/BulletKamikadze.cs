/*
 * Once enabled, it waits one frame and then applies 1000 damage to the CharacterStats on its own
 * root object, credited to the neutral team; disabling before that cancels it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletKamikadze : Bullet {

	protected override void FindComponents(){
		base.FindComponents();
		// Taken from the root, so the damage lands on the shooter's own character.
		characterStats = this.transform.root.GetComponent<CharacterStats> ();
		myTransform = GetComponent<Transform>();
	}
	
	void OnEnable(){
		StartCoroutine(Hit());
	}
	void OnDisable(){
		StopAllCoroutines ();
	}
	
	IEnumerator Hit(){
		yield return null;

		// damage self 
		characterStats.TakeDamage (1000f, transform.position, bulletType, GameSettings.NEUTRAL_TEAM_ID);
	}

}
