using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletMelee : Bullet {

	[Space(10)]
	public int maxHitCount = 3; // for now maximum 3 hits at the same time with melee!
	
	public Transform hitCapsulePoint1; // the capsule to hit for melee
	public Transform hitCapsulePoint2;
	
	public float hitCapsuleRadius;
	
	public AudioSource hitSound;
	float startPitch = 1f;
	
	float maxDamage; // max melee damage - to be calculated
	float damageDone = 0f; // damage already done

	Collider[] hittedColliders;
	Collider hittedCol;
	bool hittedSomebody = false;
	Transform hittedTarget;
	protected int hittableLayerMask = 4216832; // hit anything (Towers, Barriers, Enemies, Team Caches)

	Vector3 rayDirection;
	protected RaycastHit hit;
	
	void OnEnable(){

		// The budget is recomputed on enable from the current damage; with damage 10 and 3 hits
		// the budget is 30.
		maxDamage = damage * maxHitCount;
		StartCoroutine(Hit());
	}
	
	IEnumerator Hit(){
		float time = 0f;
		yield return null;

		// do the melee damage
		ProcessHit ();
		
		// nice fade
		while (time < 1f) {
			time += Time.deltaTime;
			yield return null;
		}
		DisableBullet ();
	}

	private void ProcessHit(){
		
		damageDone = 0f;
		
		// count enemies hit
		int count = 0;
		
		hittedColliders = Physics.OverlapCapsule (hitCapsulePoint1.position, hitCapsulePoint2.position, hitCapsuleRadius, hittableLayerMask); // hit only hittable objects
		for (int i = 0; i < hittedColliders.Length; i++) { // loop through array
			
			hittedCol = hittedColliders[i];

			if (hittedCol == null) {
				continue;
			}

			// get the target we have hit
			hittedTarget = hittedCol.transform;

			// shoot ray to melee target, to check if player can be seen through the walls
			// direction to shoot is vector difference between myTransform and shooting target
			rayDirection = hittedTarget.position - myTransform.position;
			// The 4-unit ray includes teammates on layerMask, so allies behind the capsule can
			// still be hit.
			if (Physics.Raycast (myTransform.position, rayDirection, out hit, 4f, layerMask)) { // raycast all colliders and check how far away is the hit point - and if it's our target - hit it! // FF - well, Friendly Fire is still ON for melee, since sometimes you might be close to enemies you don't know...
				// hit target straightly - damage it!
				// do  the damage
				if (hit.transform == hittedTarget) {
					SetDamage (hittedCol, hit.point, 1f, true, false, false);

					damageDone += damage;
					if ( damageDone > maxDamage){
						// do less damage
						damage = 0.5f * damage;
					}

					// check if the enemy is hit
					if (enemyHitted) {
						count ++;
					}
				}
			}

			// check if we already hit a respected amount of enemies
			if (count >= maxHitCount) {
				break;
			}
		}

		// play sound
		// double check because sometimes it's not assigned (ex when bots shoot)
		if (count > 0 && hitSound != null && SettingsManager.enableSounds) {
			// A ±10% pitch variation around the pitch captured at setup avoids repeated identical
			// sounds.
			hitSound.pitch = startPitch * Random.Range (0.9f, 1.1f);
			hitSound.Play();
		}
	}
	
	protected override void DisableBullet(){
		base.DisableBullet ();
		// Returns the object to the Lean pool after the base disable logic.
		gameObject.Recycle();
	}

	protected override void FindComponents(){
		base.FindComponents ();
		myTransform = GetComponent<Transform> ();
		if (hitSound != null) {
			startPitch = hitSound.pitch;
		}
	}
}
