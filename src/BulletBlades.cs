using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Bullet blades rotates around a position and damages enemies
/// </summary>
public class BulletBlades : Bullet {

	/// <summary>
	/// Degrees per second, since it is multiplied by Time.deltaTime each frame.
	/// </summary>
	public float rotationSpeed = 150f;
	public float totalDamageTime = 5f; // how long can it damage enemies
	public float prewarmTime = 0.5f;
	public float totalDamage = 200f; // max damage it can deal

	private Transform parTransform; // parent gameobject transform - where we will store it when it's not active

	private float size;
	private float damageDone = 0f; // how much damage have we done
	private float lifeTime = 0f; // life count
	private bool start = false;
	private bool cooldown = false; // cooldown for next hit
	private bool collided = false;

	private void OnEnable(){
		
		// set starting values
		myTransform.localRotation = Quaternion.identity;
		// Starts at zero scale so the prewarm loop can grow it from nothing to full size.
		myTransform.localScale = new Vector3 (0f, 0f, 0f);
		
		// set as child of the root object
		myTransform.SetParent (myTransform.root);
		
		StartCoroutine (RotateBlades ());
	}

	IEnumerator RotateBlades(){
		// Waits one frame after enabling before the blades start; until then start is false and
		// triggers are ignored.
		yield return null;

		start = true;
		lifeTime = 0;

		// prewarm - become bigger
		while (lifeTime < prewarmTime) { // become bigger
			lifeTime += Time.deltaTime;
			// Grows linearly from 0 to 1; with prewarmTime 0.5, after 0.25 s the scale is 0.5. The
			// last step can slightly exceed 1.
			size = lifeTime / prewarmTime;
			myTransform.localScale = new Vector3 (size, size, size); // size

			yield return null;
		}

		lifeTime = 0;
		// The damage phase ends when either the time limit or the damage budget is reached first.
		damageDone = 0;

		// rotate and damage
		while (lifeTime < totalDamageTime && damageDone < totalDamage) {
			
			// rotate
			myTransform.RotateAround (myTransform.position, myTransform.up, Time.deltaTime * rotationSpeed);

			// just a cooldown for next collision tick
			if (cooldown) {
				// Skips one extra frame while cooldown is set, so at most one hit lands per two
				// frames.
				yield return null;
				cooldown = false;
			}

			// increase lifetime
			lifeTime += Time.deltaTime;
			yield return null;
		}

		lifeTime = 0;

		// make smaller
		while (lifeTime < prewarmTime) {
			lifeTime += Time.deltaTime;
			// Mirrors the prewarm: with prewarmTime 0.5, after 0.25 s the scale is 0.5. The last
			// step can go slightly below zero.
			size = (prewarmTime - lifeTime) / prewarmTime;
			myTransform.localScale = new Vector3 (size, size, size);
			
			yield return null;
		}

		// move this object outside (set as parent)
		myTransform.SetParent (parTransform);
		
		// destroy
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider other){
		if (!start) {
			return;
		}

		if (cooldown) {
			return;
		}

		// just a chance to avoid "crossing" collisions with shooter collider
		if (Vector3.Distance (myTransform.position, other.transform.position) < 1f) {
			return;
		}

		ProcessCollision (other);
	}

	protected void ProcessCollision(Collider other){
		otherBullet = other.GetComponent<Bullet>();

		// check if other bullet belongs to the same team
		if (otherBullet != null && otherBullet.PlayerId == PlayerId){
			return;
		}
		
		// do damage
		collided = this.SetDamage (other, other.transform.position, 1f, true, false, true);

		// Only a hit that SetDamage lands on a character (or its force field) counts toward the
		// budget and starts the cooldown.
		if (enemyHitted) {
			cooldown = true;
			damageDone += damage;
		}
	}

	void OnDisable(){
		StopAllCoroutines ();
	}

	protected override void FindComponents(){
		base.FindComponents ();
		myTransform = this.transform;
		// Stores the original parent before OnEnable reparents to the root, so the blades can
		// return to it at the end.
		parTransform = myTransform.parent;
	}
}
