/*
 * Spawns up to startSpownResource enemies after each enable, with a flash at the barrel end for
 * each. After each spawn it turns 90 degrees about the vertical axis and waits 60/spownRate
 * seconds. A random 0 to 5 second delay started in Start staggers the first spawn.
 */
using UnityEngine;
using System.Collections;

public class SpawnerLocal : MonoBehaviour {

	public float spownRate = 200;
	public GameObject enemyPrefab;
	public GameObject flashPrefab;
	public int startSpownResource;
	int spownResource;

	Transform barrelEndTransform;
	Transform spownPointTransform;

	bool spowning;
	bool cooldown;

	float angle;

	void Start(){
	
		barrelEndTransform = transform.Find ("BarrelEnd").GetComponent<Transform>();
		spownPointTransform = transform.Find ("SpownPoint").GetComponent<Transform>();

		StartCoroutine (StartCooldown ());
	}

	void Update () {
		if(spowning && !cooldown && spownResource > 0){

			flashPrefab.Spawn (barrelEndTransform.position, barrelEndTransform.rotation);
			enemyPrefab.Spawn (spownPointTransform.position, spownPointTransform.rotation);

			angle += 90;
			spownResource--;
			// With a spownRate of 200, the wait is 0.3 seconds.
			StartCoroutine (WaitForCooldown (60 / spownRate));
		}
	}

	IEnumerator StartCooldown(){
		cooldown = true;
		float startCooldownTime = Random.Range (0f, 5f);
		float timer = 0;
		while (timer < startCooldownTime) {
			timer += Time.deltaTime;
			yield return null;
		}
		cooldown = false;
	}

	IEnumerator WaitForCooldown(float coolDownTime){
		cooldown = true;
		transform.eulerAngles = new Vector3 (0, angle, 0);
		float timer = 0;
		while (timer < coolDownTime) {
			timer += Time.deltaTime;
			yield return null;
		}
		cooldown = false;
	}

	void OnEnable(){
		flashPrefab.CreatePool (5);
		angle = transform.eulerAngles.y;
		// This clears cooldowns left over from a previous enable. On first activation it runs
		// before Start, so Start's random delay still applies.
		StopAllCoroutines ();
		spownResource = startSpownResource;
		spowning = true;
		cooldown = false;
	}

	void OnDisable(){
		spowning = false;
		cooldown = false;
	}
	
}
