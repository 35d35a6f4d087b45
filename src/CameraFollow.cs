/*
 * Moves the camera towards an anchor transform on the player: either its third-person point, or a
 * top-down point placed at offset, plus shake and joystick offsets. OnEnable derives the offsets
 * from screen aspect and subscribes to static spawn, wave, shake and settings events, which
 * OnDisable removes. With no anchor, Update starts a throttled FindPlayer search; a spawn event
 * sets the target directly, and both routes end in SetCameraMode. Wave announcements zoom offset
 * in and out, and shake events play one decaying shake at a time.
 */
using System;
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour {
	
	protected float distanceTemp = 8f;
	/// <summary>
	/// TP speed applies in third-person mode or when the camera is far. In top-down mode within 5
	/// units, the speed eases towards TS instead.
	/// </summary>
	protected float cameraFollowSpeedTP = 25f;
	protected float cameraFollowSpeedTS = 5f;
	protected float angle = 30f;
	protected float distance = 12.5f;
	protected float angleTemp = 45f;
	protected float maxShakeForce = 100f;
	protected Vector3 offsetPlatform = Vector3.zero;
	protected float shakeTime = 0.14f;
	protected float maxShakeDistance = 25f;

	public Vector3 joystickPosition;
	protected float joystickMaxOffset;

	protected float cameraFollowSpeed;

	[SerializeField]
	private bool thirdPersonMode = true;
	protected float multiplier;
	protected float startY;
	protected Transform target;
	protected Transform playerSpawnerTransform;
	protected Vector3 curPos;
	protected Vector3 newPos;
	protected Vector3 offset;
	protected Vector3 offsetStart;
	protected Vector3 offsetTemp;

	protected Vector3 twinStickOffset;
	protected Vector3 twinStickOffsetStart;
	protected Vector3 twinStickOffsetTemp;
	protected Vector3 offsetJoystick;

	protected float elapsedTime;
	/// <summary>
	/// Set while FindPlayer runs so that Update does not start a new search every frame.
	/// </summary>
	protected bool cooldown;
	protected Vector3 offsetShake;
	protected bool isShaking;
	protected float shakeForce;
	protected int shakeCount;
	protected ulong myOwnerId;

	protected float shakeElapsedTime;

	protected float shakeDistance;

	protected Quaternion startRotation;

	protected Transform myTransform;
	protected Transform etalonYTransform;

	/// <summary>
	/// True while CameraIn is animating; FindPlayer then leaves offset to the zoom.
	/// </summary>
	private bool closeCorRunning;
	private Transform targetTemp;

	private PlayerSpawner playerSpawner;

	Collider col;

	protected Coroutine cameraInCor;
	protected Coroutine findPlayerCor;
	private Transform audioListenerTransform;

	protected Transform targetPlayer;

	private float shakePower;

	private float camDistance;

	#region enable Monobihaviour

	void OnEnable()
	{
		playerSpawnerTransform = ObjectFinder.GetPlayerSpawner().transform;
		playerSpawner = ObjectFinder.GetPlayerSpawner();

		joystickMaxOffset = 2.5f;

		audioListenerTransform = GetComponentInChildren<AudioListener>().transform;

		// Below 3:2 (1024x768 gives 1.33) and outside the menu scene, the camera sits 2 units
		// further back and the joystick shift drops to 2.
		if((float)Screen.width/(float)Screen.height < 1.5f)
		{
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "menu")
			{
				offsetPlatform = new Vector3(0f,0f,-2f);
				joystickMaxOffset = 2f;
			}
		}
		
		// Top-down start offset is z -12, or -14 on narrow screens; the zoomed value is 5 units
		// closer, at -7 or -9.
		twinStickOffset = offsetPlatform + new Vector3(0f, 0f, -12f);
		twinStickOffsetStart = twinStickOffset;
		twinStickOffsetTemp = twinStickOffset + new Vector3(0f, 0f, 5f);
		offsetStart = twinStickOffsetStart;
		offsetTemp = twinStickOffsetTemp;

		offsetShake = Vector3.zero;

		myTransform = GetComponent<Transform>();

		PlayerSpawner.OnDisplayNewWawe += NewWaweHandler;
		HitEffect.OnExplosionCameraShake += CameraShake;
		CharacterStats.OnHitCameraShake	+= CameraShake;
		Bullet.OnCameraShake += CameraShake;
		PlayerSpawner.OnPlayerSpawnedCam += SetTarget;
		SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;

		// Runs after offsetStart and offsetTemp are copied. An override that changes
		// twinStickOffset therefore affects only where SetCameraMode places the anchor.
		SetOffsets();

	}

	protected virtual void SetOffsets()
	{
	}
	#endregion

	#region private FindStartY()
	protected IEnumerator FindStartY()
	{
		yield return null;

		startY = etalonYTransform.position.y;


	}
	#endregion

	#region Update
	void Update()
	{


		if(target != null)
		{

			camDistance = Vector3.Distance(target.position, myTransform.position);
				if(!thirdPersonMode && camDistance < 5f)
				{
					cameraFollowSpeed = Mathf.Lerp(cameraFollowSpeed, cameraFollowSpeedTS, Time.deltaTime);
				}
				else
				{
					cameraFollowSpeed = cameraFollowSpeedTP;
				}

			// In top-down mode the anchor sits at offset, which the wave zoom animates.
			if(!thirdPersonMode)
			{
				// A joystick value of (1,0,0) shifts the camera 2.5 units along x, or 2 units on
				// narrow screens.
				offsetJoystick = joystickPosition * joystickMaxOffset;
				target.localPosition = offset;
			}

			newPos = target.position + offsetShake + offsetJoystick;

			// Slerp covers deltaTime times speed of the remaining gap; at speed 25 and 60 fps that
			// is about 0.42 per frame. Values above 1 clamp to an immediate snap.
			myTransform.position = Vector3.Slerp(myTransform.position, newPos, Time.deltaTime * cameraFollowSpeed);
			myTransform.rotation = Quaternion.Slerp(myTransform.rotation, target.rotation, Time.deltaTime * cameraFollowSpeed);
		}
		else
		{
			if(!cooldown)
			{
				if(cameraInCor != null)
				{
					// Losing the target cancels the wave zoom and clears the anchor offset.
					StopCoroutine(cameraInCor);
					offset = Vector3.zero;
				}
				// The search sets targetPlayer, and SetCameraMode then assigns target from it.
				findPlayerCor = StartCoroutine(FindPlayer());
			}
		}
	}

	/// <summary>
	/// Spawn-event path: takes the new player directly, clears cooldown, and cancels any pending
	/// search so it cannot overwrite this target.
	/// </summary>
	private void SetTarget(Transform newTarget, ulong ownerId)
	{
		targetPlayer = newTarget;
		myOwnerId = ownerId;
		cooldown = false;

		SetCameraMode();

		if(findPlayerCor != null)
		{
			StopCoroutine(findPlayerCor);
		}
	}

	#endregion



	#region private FindProtectableTarget
	protected IEnumerator FindPlayer()
	{
		cooldown = true;
		float waitForFindPlayerCor = Time.realtimeSinceStartup + 0.3f;
		while(Time.realtimeSinceStartup < waitForFindPlayerCor)
			yield return null;

		// Any exception in the lookup is swallowed, so cooldown is still cleared and Update can
		// retry.
		try{
			if(playerSpawner.OwnerPlayer != null)
			{
				targetPlayer = playerSpawner.OwnerPlayer.transform;
				if(!closeCorRunning)
					offset = offsetStart;
			}
			else
			{
				targetPlayer = FindProtectableTarget();
				if(!closeCorRunning)
					offset = offsetStart;
			}
			SetCameraMode();
		}catch{}

		cooldown = false;
	}

	private void SetCameraMode()
	{		
		if(targetPlayer != null)
		{
			if(SettingsManager.enableThirdPersonMode)
			{
				target = targetPlayer.GetComponent<ComponentFinder>().cameraPosThirdPerson;
				offset = Vector3.zero;
				offsetJoystick = Vector3.zero;
				// Third-person uses half the shake and a 15-unit shadow range; top-down uses full
				// shake and 25 units.
				shakePower = 0.5f;
				if(cameraInCor != null)
					StopCoroutine(cameraInCor);
			
				QualitySettings.shadowDistance = 15f;
				audioListenerTransform.localPosition = new Vector3(0f, 5f, 2f);
			}
			else
			{
				target = targetPlayer.GetComponent<ComponentFinder>().cameraPosTwinStick;
				offset = twinStickOffset;
				target.localPosition = offset;
				// The anchor's parent gets a fixed world pitch of 60 degrees and yaw 0, so the
				// top-down view does not turn with the player.
				target.parent.rotation = Quaternion.Euler(60f, 0f, 0f);
				shakePower = 1f;

				QualitySettings.shadowDistance = 25f;
				audioListenerTransform.localPosition = new Vector3(0f, 3f, 5.5f);
			}
		}
	}

	private Transform FindProtectableTarget()
	{
		// Picks the first player-flagged character whose capsule collider, or sphere collider when
		// there is no capsule, is not disabled. A character with neither collider also counts, and
		// the result is null when none qualify.
		targetTemp = null;
		foreach(SearchableCharacter sc in CharacterStats.searhableCharacters)
		{
			if(sc.scIsPlayer)
			{

				col = sc.GetComponent<CapsuleCollider>();
				if(col == null)
				{
					col = sc.GetComponent<SphereCollider>();
				}
				if(col != null && col.enabled == false)
					continue;
				targetTemp = sc.scTransform;

				break;
				
			}
		}

		return targetTemp;
	}
	#endregion

	#region NewWaweHandler
	void NewWaweHandler(float pauseTime, int waveNum, int maxWaweNum, bool bossWave)
	{

		// Only pauseTime is used; the zoom lasts that long.
		StartCoroutine(CameraIn(pauseTime));

	}
	#endregion

	private void SetThirdPersonMode(bool _activate)
	{


		thirdPersonMode = _activate;
		if(cameraInCor != null && thirdPersonMode)
		{
			StopCoroutine(cameraInCor);
			offset = twinStickOffsetStart;
		}
		SetCameraMode();
	}


	#region public void CameraShake
	/// <summary>
	/// Camera shake.
	/// </summary>
	/// <param name="shakeEpicenter">Shake epicenter. Place of shake(explosion, shot).</param>
	/// <param name="shakePowerCoeff">Coefficient of shake power[0..1]. </param>
	void CameraShake(Vector3 shakeEpicenter, float shakePowerCoeff)
	{
		if(target == null) return;
		

		// At 10 units the force is 100*(1-10/25) = 60, then scaled by the coefficient; beyond 25
		// units it is 0.
		shakeDistance = (shakeEpicenter - target.transform.position).magnitude;
		shakeForce = shakeDistance > maxShakeDistance ? 0f : maxShakeForce * (1f - shakeDistance/maxShakeDistance);
		shakeForce *= shakePowerCoeff;
		CameraShake(shakeForce);
	}

	void CameraShake(float shakeForce)
	{
		StartCoroutine(CameraShakeCour(shakeForce * .75f));
	}

	#region private CameraShakeCour
	IEnumerator CameraShakeCour(float shakeForceCalculated)
	{
		// A new shake that arrives while one runs is dropped, not queued.
		if(isShaking)
			yield break;
		
		isShaking = true;
		// The step count is force/10 clamped to 2..7, and the loop makes one fewer. A force of 60
		// arrives here as 45, which gives 4, so three steps.
		shakeCount =  (int)(shakeForceCalculated/10f);
		shakeCount = shakeCount >= 2 ? shakeCount : 2;
		shakeCount = shakeCount <= 7 ? shakeCount : 7;
		for(int i = 1; i < shakeCount; i++)
		{
			shakeElapsedTime = 0f;
			// Each step jumps in a random direction with magnitude shakePower*force/(25*i): 1.8,
			// 0.9 and 0.6 for 45 at full power, each held 0.14 s.
			offsetShake = shakePower * UnityEngine.Random.onUnitSphere * (shakeForceCalculated/(25f * (float)i));
			while(shakeElapsedTime < shakeTime)
			{
				shakeElapsedTime += Time.deltaTime;
				yield return null;
			}
		}
		offsetShake = Vector3.zero;
		isShaking = false;
	}
	#endregion

	#endregion

	#region private CameraIn
	IEnumerator CameraIn(float cameraInTime)
	{
		// Splits pauseTime into three equal thirds: ease in to offsetTemp, hold, then ease back. A
		// 3 s pause gives one second each.
		closeCorRunning = true;

		float closeCameraIn = cameraInTime/3f;
		elapsedTime = 0f;
		while(elapsedTime < closeCameraIn)
		{
			offset = Vector3.Lerp(offsetStart, offsetTemp, elapsedTime/closeCameraIn);
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		elapsedTime = 0f;

		while(elapsedTime < closeCameraIn)
		{
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		elapsedTime = 0f;

		while(elapsedTime < closeCameraIn)
		{
			offset = Vector3.Lerp(offsetTemp, offsetStart, elapsedTime/closeCameraIn);
			elapsedTime += Time.deltaTime;
			yield return null;
		}

		closeCorRunning = false;

	}
	#endregion

	#region OnDisable()
	void OnDisable()
	{
		// Stops shake, search and zoom coroutines, and resets what they would have reset at their
		// end, so shakes and the player search run again on re-enable.
		StopAllCoroutines();
		isShaking = false;
		offsetShake = Vector3.zero;
		cooldown = false;
		if(closeCorRunning)
			offset = offsetStart;
		closeCorRunning = false;
		PlayerSpawner.OnDisplayNewWawe -= NewWaweHandler;
		HitEffect.OnExplosionCameraShake -= CameraShake;
		CharacterStats.OnHitCameraShake	-= CameraShake;
		Bullet.OnCameraShake -= CameraShake;
		PlayerSpawner.OnPlayerSpawnedCam -= SetTarget;
		SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;
	}
	#endregion
}
