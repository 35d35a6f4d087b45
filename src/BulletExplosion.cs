using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// the bullet will "explode" on a certain distance from enemy

public class BulletExplosion : Bullet {

	public int maxHits;
	public float explosionRadius;

	protected Collider[] colliders; // who did we hit
	protected float damageReduceDist; // give lower damage with distance
	protected int hits;
	
	// this sphere will hit everything! the sphere can damage multiple enemies
	protected int hittableLayerMask = 22528;

	protected override void FindComponents(){
		base.FindComponents();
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
		
		colliders = Physics.OverlapSphere (transform.position, explosionRadius, hittableLayerMask); // take all colliders
		// Overrides any inspector value on every hit, so the limit is always 5.
		maxHits = 5; // limit of enemies this bullet can damage
		hits = 0; // start with 0 hits
		
		foreach (Collider col in colliders){
			
			// calculate damage reduce depending on the distance from explosion
			damageReduceDist = 1f - Vector3.Distance(col.transform.root.position, myTransform.position) / (explosionRadius);
			
			// Roots outside the radius (the sphere tests collider bounds) would go negative, so
			// this clamps to 0.
			damageReduceDist = Mathf.Max(0f, damageReduceDist);
			
			SetDamage(col, myTransform.position, damageReduceDist, false, false, false);
			
			hits++;
			// Checked after the increment, so at most maxHits colliders (5) are damaged.
			if (hits >= maxHits){
				break;
			}
		}
	}
	
}
