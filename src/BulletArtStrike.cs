/*
 * Once enabled, fires one shell for each entry in hitPositions, in array order and timeBetweenHits
 * apart, then recycles itself. Each shell lands where a downward ray hits, or on the nearest
 * navmesh point, or else at the listed point. The collider hit directly takes full damage, and
 * nearby colliders take splash damage that falls off linearly with distance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class BulletArtStrike : Bullet
{
	public float timeBetweenHits = 1f;
	public float explosionRadius = 5f;
	public Transform[] hitPositions;

	float lifetime;

	Collider[] colliders;
	int hits;
	int maxHits;

	float damageReduceDist;

	NavMeshHit nmHit;
	RaycastHit rcHit;

	Vector3 upperPoint;

	int hittableLayerMask = 6315008;

	Collider directHitCollider;
	int hitCount;

	void OnEnable()
	{
		StartCoroutine(ArtillaryStrike());
	}

	IEnumerator ArtillaryStrike()
	{
		lifetime = 0f;
		hitCount = 0;
		while (hitCount < hitPositions.Length)
		{
			lifetime += Time.deltaTime;
			// With 3 positions and 1 s spacing, the shells land at about 1, 2 and 3 s. An empty
			// array recycles at once.
			if(lifetime > timeBetweenHits)
			{
				Explode(hitPositions[hitCount].position);
				hitCount ++;
				lifetime = 0f;
			}
			yield return null;
		}
		DisableBullet();
	}

	void Explode(Vector3 explosionPos)
	{
		upperPoint = new Vector3(explosionPos.x, explosionPos.y + 10, explosionPos.z);
		directHitCollider = null;
		// Starting 10 units above the point, the 12-unit ray reaches 2 units below it.
		if(Physics.Raycast(upperPoint, -transform.up, out rcHit, 12f, layerMask))
		{
			directHitCollider = rcHit.collider;
			explosionPos = rcHit.point;
			hitEffectPrefab.Spawn(rcHit.point, Quaternion.identity);
		}
		else if(NavMesh.SamplePosition(explosionPos, out nmHit, 1f, NavMesh.AllAreas))
		{
			explosionPos = nmHit.position;
			hitEffectPrefab.Spawn(explosionPos, Quaternion.identity);
		}
		colliders = null;
		colliders = Physics.OverlapSphere(explosionPos, explosionRadius, hittableLayerMask);
		maxHits = 4;
		hits = 0;

		// A direct hit takes full damage and is skipped in the splash loop; a shell whose ray
		// missed has none.
		if(directHitCollider != null)
		{
			SetDamage(directHitCollider, explosionPos, 1f, false, false, false);
		}
		foreach (Collider col in colliders) 
		{
			if(col == directHitCollider)
			{
				continue;
			}
			// For example, with radius 5, a collider 2 units away gets 1 − 2/5 = 0.6. The distance
			// is measured to the collider's transform, so it can exceed the radius, and the clamp
			// then gives 0.
			damageReduceDist = 1f - Vector3.Distance(col.transform.position, explosionPos) / explosionRadius;
			damageReduceDist = Mathf.Max(0f, damageReduceDist);
			SetDamage(col, explosionPos, damageReduceDist, false, false, false);
			// Only splash hits are counted: at most five colliders besides the direct hit.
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
		transform.rotation = Quaternion.identity;
		gameObject.Recycle();
	}
	void OnDisable()
	{
		StopAllCoroutines();
	}
}
