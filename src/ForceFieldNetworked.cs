/*
 * Runs a shield whose size fraction, forceFieldScale, is driven by the controlling client and
 * mirrored to other clients through NetworkAgent.ForceFieldScale. On the controlling side, hits
 * shrink it, it regrows after a quiet period, and LifeTime collapses it at the end of maxLifeTime;
 * other clients just copy the shared value. Update hides it below disableSize and otherwise eases
 * the shown scale toward the target. StartTimer waits two frames before reading LocalControl, so
 * damage is ignored until then.
 */
using UnityEngine;
using System.Collections;

public class ForceFieldNetworked : ForceField {

	AudioSource audioEffect;
	Renderer rend;
	Collider col;
	Transform myTransform;

	public float maxLifeTime = 10;
	public float startSize = 1;
	public float disableSize = 0.05f;
	public float startHp = 300;
	public float timeUntillRegen;
	float timeBeforeCollapse = 0.5f;

	public float startDelay;

	float absorbedDamage;
	float collapseCoef;
	float lifetime;
	float timeFromLastHit;

	float forceFieldScale;
	float localForceFieldScale;
	float startFFScale;
	NetworkAgent networkAgent;
	bool localControl;

	bool lastScaleChecked;

	bool forceFieldEnabled;

	bool lifeTimeIncreased;

	Vector3 startSizeV3;


	 void Awake (){
		col = GetComponent<Collider> ();
		audioEffect = GetComponent<AudioSource> ();
		rend = GetComponentInChildren<MeshRenderer> ();
		myTransform = GetComponent<Transform> ();
		startSizeV3 = new Vector3 (startSize, startSize, startSize);
		networkAgent = transform.root.GetComponent<NetworkAgent> ();

		if(networkAgent != null)
			networkAgent.ForceFieldNetworked = this;
	}

	public override void CheckLocalControl (){
		base.CheckLocalControl ();
		if (networkAgent != null) {
			// Layer 21 is used for shields on the local player's team and 22 for all others.
			if (networkAgent.TeamId == PlayerSpawner.TeamId) {
				gameObject.layer = 21;
			} else {
				gameObject.layer = 22;
			}
		}
	}

	 void Update (){
		if (networkAgent == null)
			return;	

		if (localControl) {
			timeFromLastHit -= Time.deltaTime;
			timeFromLastHit = (timeFromLastHit < 0f) ? 0f : timeFromLastHit;
			// Regrowth runs at 0.2 per second, but only after the hit timer has drained to zero
			// and when timeUntillRegen is nonzero; for example, from 0.5 it takes 2.5 seconds to
			// reach the cap of 1.
			if (timeFromLastHit == 0f && timeUntillRegen != 0f)
				forceFieldScale += 0.2f * Time.deltaTime;
			forceFieldScale = (forceFieldScale > 1f) ? 1f : forceFieldScale;
			networkAgent.ForceFieldScale = forceFieldScale;
		} else {
			forceFieldScale = networkAgent.ForceFieldScale;
		}


		if (forceFieldScale < disableSize) {
			EnableForceField (false);
		} else {
			if(!forceFieldEnabled)
				EnableForceField (true);
			if (localForceFieldScale != forceFieldScale) {
				// A Lerp factor of Time.deltaTime times 10 closes about a sixth of the gap per
				// frame at 60 fps, so the visible size trails the target.
				localForceFieldScale = Mathf.Lerp (localForceFieldScale, forceFieldScale, Time.deltaTime * 10);
				ApplyScale (localForceFieldScale);
			}
		}

	}

	public void SetInvisible(bool invisible){
		if (invisible) {
			rend.enabled = false;
		} else {
			if (forceFieldEnabled)
				rend.enabled = true;
		}
	}

	public void IncreaseMaxLifetime (float _coeff){

		if (!lifeTimeIncreased) {
			// The lifeTimeIncreased flag makes repeated calls apply the boost only once; for
			// example, 10 with a coefficient of 0.5 becomes 15.
			maxLifeTime *= (1+ _coeff);
			lifeTimeIncreased = true;
		}
	}

	void OnEnable(){

		if (SettingsManager.enableSounds && audioEffect != null) {
			audioEffect.Play ();
		}
		StartCoroutine (RechargeCor ());
	}

	IEnumerator RechargeCor(){
		yield return new WaitForSeconds (startDelay);
		RechargeForceField ();
	}

	void OnDisable(){
		StopAllCoroutines ();
	}

	public override void RechargeForceField(){
		EnableForceField (true);
		forceFieldScale = startSize;
	}

	public override void RecieveDamage (float damage){
		if (localControl) {
			// Half the damage counts against a pool of 1.2 times startHp. With startSize 1 and
			// startHp 300, 100 damage removes 50/360, about 0.139 of the size, and adds three
			// seconds to the regen delay, capped at timeUntillRegen.
			absorbedDamage = damage * 0.5f;
			forceFieldScale -= startSize * (absorbedDamage / (startHp * 1.2f));
			forceFieldScale = (forceFieldScale < 0) ? 0 : forceFieldScale;
			timeFromLastHit += 3;
			timeFromLastHit = (timeFromLastHit > timeUntillRegen) ? timeUntillRegen : timeFromLastHit;
		}
	}

	void EnableForceField(bool enable){
		if (enable) {
			StartCoroutine ("StartTimer");
			rend.enabled = true;
			col.enabled = true;
			forceFieldEnabled = true;
		} else {
			StopCoroutine ("LifeTime");
			rend.enabled = false;
			col.enabled = false;
			forceFieldEnabled = false;
		}
	}

	void ApplyScale(float scale){
		myTransform.localScale = startSizeV3 * scale;
	}

	IEnumerator LifeTime(){
		if (maxLifeTime == 0)
			yield break;
		lifetime = 0;
		lastScaleChecked = false;
		while (lifetime < maxLifeTime) {
			lifetime += Time.deltaTime;
			if (lifetime > (maxLifeTime - timeBeforeCollapse)) {
				if (!lastScaleChecked) {
					startFFScale = forceFieldScale;
					lastScaleChecked = true;
				}

				forceFieldScale = startFFScale * ((maxLifeTime - lifetime) / timeBeforeCollapse); 
			}
			yield return null;
		}
		EnableForceField (false);
	}

	IEnumerator StartTimer(){
		yield return null;
		yield return null;
		if (networkAgent == null) {
			networkAgent = transform.root.GetComponent<NetworkAgent> ();
		}

		if (networkAgent != null){
			localControl = networkAgent.LocalControl;
		}else {
			localControl = false;
		}

		if (localControl)
			StartCoroutine ("LifeTime");
	}
		
}
