using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletHomingMissile : BulletSlow {
	
	// these will be cosntant for now
	protected float maxTimeBeforeLock = 0.05f;
	/// <summary>
	/// A fixed mask used for the explosion overlap; the melee bullet uses the same value.
	/// </summary>
	protected int hittableLayerMask = 4216832;

	public float homingSensitivity; // how fast the missile will follow the target
	public float explosionRadius; // after how much distance to make damage to enemies (it explodes)
	public bool heightCorrected; // ground and flying missiles
	public float lockAngle; // the angle for the script will search for enemies

	protected bool changeDirectionCooldown; // after each direction change, a cooldown must pass
	
	protected Transform LockOnTarget; // the target we are following
	protected Transform target; // the target we are following
	protected Transform hittedTarget; // the one we hit

	protected Quaternion rotation;
	
	protected Vector3 oneFrameAgo;
	protected Vector3 targetPositionCorrected;
	protected Vector3 targetSpeed; // how fast is our target moving, also possible to use as vector because of x,y,z
	protected Vector3 rayDirection; // ray direction to the target

	protected float coolDownTime; // for now NOT USED, but there is a time delay between direction changing
	protected float timeBeforeLock; // do not start lock immediately, to avoid direction corrections
	protected float distanceToTarget; // how far is the target point at this moment
	protected float shellTimeToTarget; // how much time it takes to reach target (impulsive effect!)
	protected float distance; // the distance to the other object, needed to calculate which is the closest target
	protected float damageReduceDist; // after the collision, there will be damage reduce because of the explosion
	protected float targetDistance; // the distance for closest target
	protected float targetAngle; // the target priority angle
	protected float targetPriorityCoeff; // the calculated priority coeff
	protected float targetPriorityCoeffMax; // max priority target, the lowest we can have
	protected float angle; // angle to target

	protected Collider[] colliders; // what will be hit on explosion (explosion radius)

	protected int maxHits; // maximum hits during an explosion (explosion radius)
	protected int hits; // how many were hit during an explosion (explosion radius)

	private Vector3 closestPoint; // needed for bounding box and explosions

	protected RaycastHit hit; // ray hit sometimes needed such as HomingMissileBarrage bullet

	protected List<SearchableCharacter> scTemp = new List<SearchableCharacter> ();

	protected void OnEnable(){
		if (myTrailRenderer != null) {
			myTrailRenderer.Clear(); // clear trails if any
		}
		
		start = true;
		LockOnTarget = null;
		travelledDistance = 0f;
		
		// start missile homing logic
		if (homingSensitivity != 0f) {
			// A sensitivity of zero never locks on, so the missile simply flies straight.
			StartCoroutine (WaitForLock ());
		}
		
		// show the bullet again if it was hidden by a delayed destroy
		if (destroyWithDelay) {
			if (myRenderer != null)
				myRenderer.enabled = true;
			myCollider.enabled = true;

			if (myParticleSystem != null)
				emission.enabled = true;
			ResetTrailGradient();
		}
	}

	protected IEnumerator WaitForLock(){
		timeBeforeLock = 0f;

		while (timeBeforeLock < maxTimeBeforeLock) {
			timeBeforeLock += Time.deltaTime;
			yield return null;
		}
		// A positive lockAngle uses the cone, visibility and priority search; otherwise it uses
		// the nearest enemy in range.
		LockOnTarget = (lockAngle > 0f) ? FindNewTargetAdvanced () : FindNewTarget ();
		if (LockOnTarget != null) {
			oneFrameAgo = LockOnTarget.position; // the target's speed is measured from here
		}

	}

	protected void Update(){
		if (!start) {
			return;
		}

		// proper lock, with all methods - don't use Tranform.LookAt because we need turn smoothening
		// A stopped time (zero frame time) leaves the aim as it is, as the lead divides by it.
		if (LockOnTarget != null && Time.deltaTime > 0f) {
			targetSpeed = LockOnTarget.position - oneFrameAgo; // speed of target
			oneFrameAgo = LockOnTarget.position; // position before one frame (needed for speed vector)
			
			distanceToTarget = Vector3.Distance (LockOnTarget.position, myTransform.position); // calculate distance to target
			shellTimeToTarget = distanceToTarget / bulletSpeed; // calculate time the projectile will take to get to target
			// Movement per frame is divided by deltaTime to scale the lead. With distance 20,
			// speed 40 and a target moving 0.1 per frame at 60 fps, 0.5 s of travel gives a lead
			// of 3 units.
			targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime); // correct the enemy target position with his speed and the ETA projectile flight
			
			if (heightCorrected) {
				// Exaggerates the height gap: with the target at y 2 and the missile at y 5, the
				// aim point is at y -4.
				targetPositionCorrected.y = 3 * LockOnTarget.position.y - 2 * myTransform.position.y; // height correction for ground and flying missiles
			}

			// move towards target
			relativePos = targetPositionCorrected - myTransform.position;
			rotation = Quaternion.LookRotation (relativePos);
			// Slerp with a t value of sensitivity × deltaTime gives a smooth turn rather than a
			// snap.
			myTransform.rotation = Quaternion.Slerp (myTransform.rotation, rotation, homingSensitivity * Time.deltaTime); // always look at the target
		}

		// always move forward - also translate is faster than rigidbody in these cases
		myTransform.Translate (0, 0, bulletSpeed * Time.deltaTime, Space.Self);

		//track distance travelled - if travelled enough - destroy it
		travelledDistance += Time.deltaTime * bulletSpeed;
		// Explodes with no direct target once the range is used up, so splash damage still
		// applies.
		if (travelledDistance > shootDistance) {
			Explode(null); // destroy it
		}
	}

	// method to find next target
	protected Transform FindNewTarget(){

		// initial values
		targetDistance = shootDistance;
		target = null;

		foreach (SearchableCharacter sc in CharacterStats.searhableCharacters) {
			// skip checking if it's about me
			if (sc.scTransform == transform) {
				continue;
			}

			if (sc.scTeamId == playerId) {
				continue;
			}

			if (sc.IsInvisible == true) {
				continue;
			}
			distance = Vector3.Distance(sc.scTransform.position, myTransform.position);

			// check if it's the closer to our shoot distance => find the closest target
			if (distance < targetDistance) {
				targetDistance = distance;
				target = sc.scTransform;
			}
		}

		// Only targets strictly closer than shootDistance are returned.
		return (targetDistance < shootDistance) ? target : null;
	}

	// method to find next target with advanced parameters like priority 
	protected Transform FindNewTargetAdvanced(){
		
		// initial values
		targetDistance = shootDistance;
		targetAngle = lockAngle;
		// 99 is only a starting ceiling; coefficients of candidates in range and inside the cone
		// are at most 1, so the first candidate always replaces it.
		targetPriorityCoeffMax = 99f;

		target = null;

		scTemp.Clear ();
		foreach (SearchableCharacter sc in CharacterStats.searhableCharacters) {
			// skip checking if it's about me
			if (sc.scTransform == transform) {
				continue;
			}
			
			if (sc.scTeamId == playerId) {
				continue;
			}
			
			if (sc.IsInvisible == true) {
				continue;
			}

			// skip too far away
			if (Vector3.Distance (sc.scTransform.position, myTransform.position) > shootDistance) {
				continue;
			}

			// check if angle is inside lock angle
			if (Mathf.Abs (Vector3.Angle (myTransform.forward, sc.scTransform.position - myTransform.position)) > lockAngle) {
				continue;
			}

			// if we can see our target (skip obstacles)
			if (CanSeeTarget (sc.scTransform)) {
				scTemp.Add(sc);
			}
		}

		// check if no results at all
		if (scTemp.Count == 0) {
			return null;
		}

		// check who is the most prioritized target (targetPriorityCoeff) - and set target based upon that

		
		foreach (SearchableCharacter sc in scTemp) {
			distance = Vector3.Distance (sc.scTransform.position, myTransform.position);
			// check deviations from forward direction
			angle = Vector3.Angle (myTransform.forward, sc.scTransform.position - myTransform.position);
			
			// the lower the better
			targetPriorityCoeff = (distance / shootDistance) * (angle / lockAngle); // target with max distance and min angle
			
			// check if it's the closer to our shoot distance => find the closest target
			if (targetPriorityCoeff < targetPriorityCoeffMax) {
				targetPriorityCoeffMax = targetPriorityCoeff;
				target = sc.scTransform;
			}
		}

		return target;
	}
	
	// CHECK IF TARGET CAN BE SEEN STRAIGHTLY (not through obstacles)
	protected bool CanSeeTarget(Transform targetTransform){
		
		rayDirection = targetTransform.position - myTransform.position;
		
		// Visible only if the first thing the ray hits is the target's own transform, not a child
		// collider or an obstacle.
		if (Physics.Raycast (myTransform.position, rayDirection, out hit, shootDistance, layerMaskNoFF)){ // doesn't care about other bullets
			if (hit.transform == targetTransform) { // if we hit our target straighly 
				return true;
			}
		}

		return false;
	}
	
	// ANGLE BETWEEN VECTORS METHOD
	protected float AngleBetweenVectors(Vector3 vec1, Vector3 vec2) {
		return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2 - vec1));
	}

	// EXPLODE METHOD CALLED ON COLLISION OR DISTANCE TRAVELLED
	protected virtual void Explode(Collider otherCol){

		// show explosion effect, this way we can show explosion exactly at the place we hit and an explosion that hit has scale 1,1,1 and doesnt need to be changed from outside
		hitEffectPrefab.Spawn (myTransform.position, myTransform.rotation);
		
		colliders = null; // erase previous array
		colliders = Physics.OverlapSphere (transform.position, explosionRadius, hittableLayerMask); // get all colliders in explosion sphere (explosion radius)

		maxHits = 5; // maximum hit count

		hits = 0; // start with 0 hits
		
		if (otherCol != null) {
			// The directly hit collider takes full damage without the travel-distance reduction,
			// and it is skipped in the splash loop below.
			SetDamage (otherCol, myTransform.position, 1f, false, false, false); // do damage to the collider we hit
		}

		// if it's far - it is ACCURATE!
		if (shootDistance >= 15f && reduceDamageWithDistance) {
			
			// check if the distance is small
			if (travelledDistance / shootDistance < 0.6f) {
				distanceDamageReduceCoeff = 1f;
			} else {// else calculate our reduce coeff
				// Full damage up to 60% of range, then a linear fall to 0 at full range; at 80% of
				// range the coefficient is 0.5, with a floor of 0.1.
				distanceDamageReduceCoeff = (1f - travelledDistance / shootDistance) / 0.4f;  // reduce damage depending of the distance came
				distanceDamageReduceCoeff = (distanceDamageReduceCoeff < 0.1f) ? 0.1f : distanceDamageReduceCoeff; // lowest must be 0.1
			}
		} else {
			distanceDamageReduceCoeff = 1f;
		}

		foreach (Collider col in colliders) { // loop through all colliders in the spehere			

			// check if it's the one we hit on this bullet collision...
			if (col == otherCol) {
				continue; // it already caused damage
			}
			
			// check the closest point on bounding box or something else
			closestPoint = col.ClosestPointOnBounds(myTransform.position);
			
			// Measured to the nearest point on the bounds, so large objects take more damage than
			// their centre distance would give.
			damageReduceDist = 1f - (Vector3.Distance (closestPoint, myTransform.position) / (explosionRadius)); // give damage reduce
			
			// reduce damage reduce depending of the distance
			damageReduceDist *= distanceDamageReduceCoeff;

			damageReduceDist = Mathf.Max (0f, damageReduceDist); // not to be lower than 0
			
			SetDamage (col, myTransform.position, damageReduceDist, false, false, false); // set damage to all enemies, with damage reducing depending of distance from explosion sphere center
			
			hits++;
			// Allows maxHits splash targets, not counting the direct hit.
			if (hits >= maxHits) {
				break; // skip others
			}
		}

		// no OnDisable() (Lean Pool)
		DisableBullet ();
	}

	// EXPLODE ON COLLISION
	protected void OnCollisionEnter(Collision collision){

		// just a cooldown before
		if (travelledDistance < 2f) {
			return;
		}

		Explode (null);
	}
	
	protected void OnTriggerEnter(Collider other){
		// just a cooldown before
		if (travelledDistance < 1f) {
			return;
		}
		
		otherBullet = other.GetComponent<Bullet>();
		
		// if the other is a real bullet
		if (otherBullet != null) {
			// friendly fire option and team check
			if (otherBullet.PlayerId == PlayerId) { // skip if it's our bullet!
				return;
			}
		}

		// check if it's a force field - only enemy force fields can be hit
		if (other.GetComponent<ForceField>() != null) {
			networkAgent = other.transform.root.GetComponent<NetworkAgent>();

			// check if it's ally or enemy
			if (networkAgent != null && networkAgent.TeamId != PlayerId){
				// The force field's team is compared against PlayerId, which this class treats as
				// a team id.
				isHittable = true;
			} else {
				isHittable = false;
			}

			if (!isHittable){
				// Allied force fields and ones without a NetworkAgent let the missile pass
				// through.
				return;
			}
		}
		
		Explode (other);
	}

	// stop on disable
	protected void OnDisable(){
		start = false;
		StopAllCoroutines ();
	}
}
