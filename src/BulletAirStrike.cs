/*
 * A strike that, once enabled, moves forward at bulletSpeed for maxLifeTime seconds and then
 * recycles itself. Every maxTimeBetweenHits it damages colliders around its own position. Every
 * maxTimeBetweenHitEffects it spawns an effect under a randomly chosen pair from hitPositions and
 * upperHitPositions, which are matched by index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class BulletAirStrike : Bullet
{
	public float maxTimeBetweenHits = 0.5f;
	public float maxTimeBetweenHitEffects = 0.5f;
	public float explosionRadius = 3f;
	public Transform[] hitPositions;
	public Transform[] upperHitPositions;
	public float maxLifeTime;

	NavMeshHit nmHit;
	RaycastHit rcHit;
	Transform hitTransform;
	Transform upperPointTransform;

	int hitPosCount;
	float timeDiff;
	float lifetime;
	float timeVetweenHits;
	float timeBetweenHitEffects;

	Collider[] colliders;
	int hits;
	int maxHits;
	int posNum;

	float damageReduceDist;

	Vector3 hitPoint;

	int hittableLayerMask = 6315008;

	void OnEnable()
	{
		StartCoroutine(AirStrike());
	}
	IEnumerator AirStrike()
	{
		lifetime = 0f;
		timeVetweenHits = 0f;
		timeBetweenHitEffects = 0f;
		while (lifetime < maxLifeTime)
		{
			timeDiff = Time.deltaTime;
			lifetime += timeDiff;
			timeVetweenHits += timeDiff;
			timeBetweenHitEffects += timeDiff;
			myTransform.Translate(0, 0, bulletSpeed * timeDiff, Space.Self);
			if(timeVetweenHits > maxTimeBetweenHits)
			{
				Explode(myTransform.position);
				timeVetweenHits = 0f;
			}
			if(timeBetweenHitEffects > maxTimeBetweenHitEffects)
			{					
				// The integer Random.Range excludes its upper bound, so the index runs from 0 to
				// hitPosCount − 1. upperHitPositions must be at least as long as hitPositions.
				posNum = Random.Range(0, hitPosCount);
				hitTransform = hitPositions[posNum];
				hitPoint = hitTransform.position;
				upperPointTransform = upperHitPositions[posNum];
				// The effect goes where a 100-unit ray along the upper point's forward lands, or
				// else at the nearest navmesh point within 1 unit. If neither is found, nothing
				// spawns this round, but the timer still resets.
				if(Physics.Raycast(upperPointTransform.position, upperPointTransform.forward, out rcHit, 100f, layerMask))
				{
					hitEffectPrefab.Spawn(rcHit.point, hitTransform.rotation);
				}
				else if(NavMesh.SamplePosition(hitPoint, out nmHit, 1f, NavMesh.AllAreas))
				{	
					hitEffectPrefab.Spawn(nmHit.position, hitTransform.rotation);
				}
				timeBetweenHitEffects = 0f;
			}
			yield return null;
		}
		DisableBullet();
	}

	void Explode(Vector3 explosionPos)
	{
		colliders = null;
		colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);
		maxHits = 3;
		hits = 0;
		// Damage is full, with no falloff. The count rises after each hit and breaks once it
		// passes 3, so at most four colliders are damaged, in OverlapSphere order.
		foreach (Collider col in colliders) 
		{
			SetDamage(col, explosionPos, 1f, false, false, false);
			hits ++;
			if(hits > maxHits)
			{
				break;
			}
		}
	}
	protected override void DisableBullet()
	{		
		base.DisableBullet();
		// Resetting the rotation before Recycle means a reused instance starts unrotated.
		myTransform.rotation = Quaternion.identity;
		gameObject.Recycle();
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	protected override void FindComponents()
	{
		base.FindComponents();
		myTransform = GetComponent<Transform>();
		hitPosCount = hitPositions.Length;
	}
}
