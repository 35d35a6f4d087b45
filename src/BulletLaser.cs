using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletLaser : Bullet {
	
	LineRenderer lr;
	
	public float maxBeamPower = 0.7f; // max width of laser
	
	float maxLifeTime = 0.3f;
	float beamPower; // current width of laser
	public float maxHitCount; // how many enemies can be shot down by a laser in a row
	
	Quaternion rotation;
	RaycastHit rcHit;
	
	protected override void FindComponents () {
		base.FindComponents ();
		myTransform = GetComponent<Transform>();
		lr = GetComponent<LineRenderer> ();
	}
	
	void Start(){
		// Prewarms 10 hit effects in the pool so hits do not allocate during play.
		hitEffectPrefab.CreatePool (10);
	}

	void OnEnable(){
		StartCoroutine(Hit());
	}

	void OnDisable(){
		StopAllCoroutines ();
	}

	// cast the laser ray and damage what it hits
	private void ProcessHit(){

		if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
			// The line end is in local space along Z, so the beam stops at the hit distance.
			lr.SetPosition (1, new Vector3(0f, 0f, rcHit.distance)); // set end laser position to rcHit

			// reduce damage really far away
			if (damage > 0f && reduceDamageWithDistance) {

				// check if the distance is small
				if (rcHit.distance / shootDistance < 0.6f) {
					distanceDamageReduceCoeff = 1f;
				} else {// else calculate our reduce coeff
					// Same curve as the missile: full damage to 60% of range, 0.5 at 80%, and a
					// floor of 0.1.
					distanceDamageReduceCoeff = (1f - rcHit.distance / shootDistance) / 0.4f;  
					distanceDamageReduceCoeff = (distanceDamageReduceCoeff < 0.1f) ? 0.1f : distanceDamageReduceCoeff; // lowest must be 0.1
				}
			} else {
				distanceDamageReduceCoeff = 1f;
			}

			SetDamage (rcHit.collider, rcHit.point, distanceDamageReduceCoeff, true, false, false);

		} else {
			lr.SetPosition(1, new Vector3(0f, 0f, shootDistance)); // don't hit, full distance traveled
		}
	}
	
	// Hit signal for networks and also just as animation...
	IEnumerator Hit(){
		// Waits a frame so transform placement set right after spawning is applied before the
		// raycast.
		yield return null;
		
		// do the damage locally
		ProcessHit ();
		
		float time = 0f;

		lr.startWidth = maxBeamPower;
		lr.endWidth = maxBeamPower;

		while (time < maxLifeTime) {
			time += Time.deltaTime;
			
			// The width shrinks linearly to 0 over maxLifeTime; at 0.15 s of 0.3 the beam is half
			// width.
			this.beamPower = (maxLifeTime - time)/maxLifeTime * maxBeamPower;
			lr.startWidth = this.beamPower;
			lr.endWidth = beamPower;
			
			yield return null;
		}
		
		// destroy - laser is special case because it has pooled children such as lineRenderer that needs to be recycled as well
		this.gameObject.Recycle ();
	}
}
