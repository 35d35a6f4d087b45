/*
 * Grows the object from zero to fullSize over prewarmTime after each enable, holds it, then
 * shrinks it back over the same time and deactivates it. The layer is set by team on enable.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldSimple : ForceField {

	public float fullSize = 1;
	public float totalLifeTime = 5;
	public float prewarmTime = 0.5f;

	float lifetime;
	float size;

	Transform myTransform;

	NetworkAgent networkAgent;
	void Awake(){
		myTransform = transform;
		networkAgent = transform.root.GetComponent<NetworkAgent> ();

		if(networkAgent != null)
			networkAgent.ForceFieldSimple = this;
	}

	 public override void CheckLocalControl (){
		base.CheckLocalControl ();
		if (networkAgent != null) {
			if (networkAgent.TeamId == PlayerSpawner.TeamId) {
				gameObject.layer = 21;
			} else {
				gameObject.layer = 22;
			}
		}
	}

	void OnEnable(){
		StartCoroutine (ForceFieldLifetime ());
		if (networkAgent != null) {
			if (networkAgent.TeamId == PlayerSpawner.TeamId) {
				gameObject.layer = 21;
			} else {
				gameObject.layer = 22;
			}
		}
	}


	protected IEnumerator ForceFieldLifetime(){
		lifetime = 0;

		while (lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			size = ((lifetime / prewarmTime)) * fullSize;
			myTransform.localScale = new Vector3 (size, size, size);
			yield return null;
		}
		lifetime = 0;
		// The hold phase is whatever remains after both ramps; for example, 5 seconds with a 0.5
		// prewarm holds for 4. If totalLifeTime is under twice prewarmTime, the hold is skipped
		// and the cycle runs longer than totalLifeTime.
		while (lifetime < totalLifeTime - (2 * prewarmTime)) {
			lifetime += Time.deltaTime;
			yield return null;
		}
		lifetime = 0;
		while (lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			size = ((prewarmTime - lifetime) / prewarmTime) * fullSize;
			myTransform.localScale = new Vector3 (size, size, size);
			yield return null;
		}
		gameObject.SetActive (false);
	}

	public override void RecieveDamage (float damage){
		base.RecieveDamage (damage);
	}

	void OnDisable(){
		StopAllCoroutines ();
	}
}
