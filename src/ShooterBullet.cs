/*
 * Fires bullets for Shooter. Each Shoot spawns pooled pellets with random or fanned spread from
 * the barrel end, or for mortars near the AI's target, or else retriggers a child static-bullet
 * object. It then spends ammo, triggers recoil and effects, and reports the shot over the network.
 * FindComponents finds the barrel, shell-ejection and particle children by name. It derives the
 * spread-queue limit, effect wait and bullet speed from fireRate and the prefab. A direction or
 * position received by RPC replaces the one computed locally.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShooterBullet : Shooter
{
	public GameObject bulletStatic;

	public float spreadX = 3f;

	public float spreadY = 3f;

	public bool chaoticSpread = true;

	public GameObject shellPrefab;

	public int bulletsAtOnce;

	public int bulletsPoolSize;

	public int maxBulletsOnScene;

	public int recoilAnimIndex = 3;

	public int reloadAnimIndex = 1;

	public bool sendRpc = true;

	public bool playRecoilAnimation = true;

	private Quaternion rpcRotation;

	private Vector3 rpcCoord;

	private Coroutine lightCoroutone;

	/// <summary>
	/// Slaves skip pooling; otherwise the bullet and shell prefabs each get a pool.
	/// </summary>
	public override void CreatePool()
	{
		if (slave)
		{
			return;
		}
		if (bulletPrefab != null)
		{
			bulletPrefab.CreatePool(1);
		}
		if (shellPrefab != null)
		{
			shellPrefab.CreatePool(1);
		}
	}

	/// <summary>
	/// An identity direction and a zero position mean compute locally, and a corrupt received
	/// direction falls back to local aim.
	/// </summary>
	public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos)
	{
		if (myGameObject == null || !myGameObject.activeInHierarchy)
		{
			return;
		}
		if (weaponManager != null && !weaponManager.CanShoot())
		{
			return;
		}
		if (rpcBulletDir != Quaternion.identity && !IsValid(rpcBulletDir))
		{
			rpcBulletDir = Quaternion.identity;
		}
		if (bulletStatic != null)
		{
			// Switching the object off and then on retriggers the static bullet for every shot.
			BulletStaticActivate(false);
			BulletStaticActivate(true);
			if (SettingsManager.enableSounds && gunAudio != null)
			{
				if (gunAudio.isPlaying)
				{
					gunAudio.Stop();
				}
				gunAudio.Play();
			}
			if (myStaticBullet != null)
			{
				myStaticBullet.SetBullet(networkAgent.TeamIdAi, damage);
			}
		}
		else
		{
			bullet = null;
			bulletNum = 0;
			for (bulletNum = 0; bulletNum < bulletsAtOnce; bulletNum++)
			{
				if (chaoticSpread)
				{
					// The multiplier uses integer division. With maxBulletInQueue 5, a queue of 0
					// to 4 gives 1 and a queue of 5 gives 2, doubling the spread. Only
					// multi-pellet weapons grow the queue.
					barrelEndRotation = Quaternion.Euler(UnityEngine.Random.Range(-spreadX, spreadX) * (1 + bulletInQueue / maxBulletInQueue), UnityEngine.Random.Range(-spreadY, spreadY) * (1 + bulletInQueue / maxBulletInQueue), 0f);
					if (bulletsAtOnce > 1)
					{
						bulletInQueue = ((bulletInQueue >= maxBulletInQueue) ? maxBulletInQueue : (bulletInQueue + 1));
					}
				}
				else
				{
					// Fixed spread fans pellets evenly across spreadY, centred on zero; with 3
					// pellets and spreadY 3 the angles are -1.5, 0 and 1.5 degrees. A single
					// pellet flies straight.
					barrelEndRotation = ((bulletsAtOnce > 1) ? Quaternion.Euler(0f, spreadY * (bulletNum / (bulletsAtOnce - 1f) - 0.5f), 0f) : Quaternion.identity);
				}
				// A received direction replaces both the spread and the barrel aim for every
				// pellet.
				barrelEndRotation = ((rpcBulletDir != Quaternion.identity) ? rpcBulletDir : (barrelEndRotation * barrelEndTransform.rotation));
				if (rpcBulletPos == Vector3.zero)
				{
					// The mortar distance is raised to at least minMortarHitDistance: a target 3
					// units away with a minimum of 8 yields a point 8 units out along the same
					// line. Random horizontal scatter is added and the height is set to the
					// target's. If the AI is inactive, the previous barrelEndPosition is reused.
					if (isMortar)
					{
						if (ai.isActiveAndEnabled)
						{
							Vector3 offsetToTarget = ai.TargetPositionCorrected - transform.position;
							float magnitude = offsetToTarget.magnitude;
							magnitude = ((!(magnitude < minMortarHitDistance)) ? magnitude : minMortarHitDistance);
							offsetToTarget = offsetToTarget.normalized * magnitude + new Vector3(UnityEngine.Random.Range(-spreadX, spreadX), 0f, UnityEngine.Random.Range(-spreadY, spreadY));
							barrelEndPosition = transform.position + offsetToTarget;
							barrelEndPosition.y = ai.TargetPositionCorrected.y;
						}
					}
					else
					{
						barrelEndPosition = barrelEndTransform.position;
					}
				}
				else
				{
					barrelEndPosition = rpcBulletPos;
				}
				bullet = bulletPrefab.Spawn(barrelEndPosition, barrelEndRotation);
				bullet.GetComponent<Bullet>().SetBullet(networkAgent.TeamIdAi, damage);
			}
			PlayShootEffect(true);
		}
		// An empty clip is what makes ShootCor reload.
		if (clipSize != 0)
		{
			ammoInClip--;
		}
		if (weaponManager != null)
		{
			weaponManager.UpdateAmmo(-bulletsConsuption);
		}
		if (weaponAnimator != null)
		{
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
			weaponAnimator.SetTrigger(animationRecoilTriggerId);
		}
		// Only a single-pellet projectile sends its direction; otherwise identity is sent and
		// receivers compute their own spread. Position is sent only for rpcPosition or mortar
		// weapons.
		rpcRotation = ((bulletsAtOnce <= 1 && bulletStatic == null) ? barrelEndRotation : Quaternion.identity);
		rpcCoord = ((rpcPosition || isMortar) ? barrelEndPosition : Vector3.zero);
		if (sendRpc)
		{
			networkAgent.SendShootRPC(weaponIndex, rpcRotation, rpcCoord);
		}
	}

	protected override void PlayShootEffect(bool play)
	{
		if (shootParticles != null)
		{
			shootParticles.SetActive(false);
			shootParticles.SetActive(true);
		}
		if (shellPrefab != null)
		{
			// Shells spawn only within 20 units of the camera and in front of it, where the dot
			// product with its forward is positive. Mortars, or no camera, always spawn them.
			if (mainCameraTransform != null && !isMortar)
			{
				if (Vector3.Distance(mainCameraTransform.position, shellOutTransform.position) < 20f && Vector3.Dot(mainCameraTransform.forward, shellOutTransform.position - mainCameraTransform.position) > 0f)
				{
					shellPrefab.Spawn(shellOutTransform.position, shellOutTransform.rotation);
				}
			}
			else
			{
				shellPrefab.Spawn(shellOutTransform.position, shellOutTransform.rotation);
			}
		}
		// LightCoroutone clears the recoil index after shootFireWait.
		if (myGameObject.activeSelf)
		{
			lightCoroutone = StartCoroutine(LightCoroutone());
		}
		if (gunAudio != null && SettingsManager.enableSounds)
		{
			if (randomSoundPitch)
			{
				// The pitch varies ±10% around the pitch read at lookup, so repeated shots don't
				// drift.
				gunAudio.pitch = startPitch * UnityEngine.Random.Range(0.9f, 1.1f);
			}
			gunAudio.Play();
		}
	}

	protected void BulletStaticActivate(bool mode)
	{
		if (bulletStatic != null)
		{
			bulletStatic.SetActive(mode);
		}
	}

	public override void ActivateWeapon()
	{
		base.ActivateWeapon();
		FindNetworkAgent();
		shooting = false;
		BulletStaticActivate(false);
		if (weaponAnimator != null)
		{
			// 600 shots give 10^0.7, about 5, replacing the linear fireRate/60 set in
			// FindComponents.
			weaponAnimator.SetFloat(animationSpeedId, Mathf.Pow(fireRate / 60f, 0.7f));
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}
	}

	protected IEnumerator LightCoroutone()
	{
		yield return shootFireWait;
		ResetWeaponAnimation();
	}

	protected override void FindComponents()
	{
		base.FindComponents();
		gunAudio = GetComponent<AudioSource>();
		if (gunAudio != null)
		{
			startPitch = gunAudio.pitch;
		}
		SetBullet();
		// Each field keeps its first match. A child fills only the first category its name
		// matches, and a BulletStatic child is used only when no bulletPrefab is set.
		foreach (Transform child in GetComponentsInChildren<Transform>(true))
		{
			if (shootParticles == null && child.name.IndexOf("ShootParticle", StringComparison.OrdinalIgnoreCase) != -1)
			{
				shootParticles = child.gameObject;
			}
			else if (barrelEndTransform == null && child.name.IndexOf("BarrelEnd", StringComparison.OrdinalIgnoreCase) != -1)
			{
				barrelEndTransform = child;
			}
			else if (shellOutTransform == null && child.name.IndexOf("ShellOut", StringComparison.OrdinalIgnoreCase) != -1)
			{
				shellOutTransform = child;
			}
			else if (bulletPrefab == null && bulletStatic == null && child.name.IndexOf("BulletStatic", StringComparison.OrdinalIgnoreCase) != -1)
			{
				bulletStatic = child.gameObject;
			}
		}
		if (bulletStatic != null)
		{
			rpcCoord = Vector3.zero;
		}
		if (playRecoilAnimation)
		{
			weaponAnimator = GetComponentInChildren<Animator>();
		}
		animationIndexId = Animator.StringToHash("AnimationIndex");
		animationSpeedId = Animator.StringToHash("AnimationSpeed");
		animationRecoilTriggerId = Animator.StringToHash("ShootTrigger");
		ammoInClip = clipSize;
		if (weaponAnimator != null)
		{
			weaponAnimator.SetFloat(animationSpeedId, fireRate / 60f);
			weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
		}
		if (shootLight != null)
		{
			shootLight.enabled = false;
		}
		if (shootParticles != null)
		{
			shootParticles.SetActive(false);
		}
		if (bulletStatic != null)
		{
			myStaticBullet = bulletStatic.GetComponent<Bullet>();
		}
		// Speeds above 20 become 90. A missing prefab, or a read that throws, gives 999.
		if (bulletPrefab != null)
		{
			try
			{
				bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;
				if (bulletSpeed > 20f)
				{
					bulletSpeed = 90f;
				}
			}
			catch
			{
				bulletSpeed = 999f;
			}
		}
		else
		{
			bulletSpeed = 999f;
		}
		if (synchronisedWeapon != null)
		{
			synchronisedWeapon.GetComponent<Shooter>().SetSlave();
		}
		// fireRate/30 clamped to 1..5: 90 gives 3, 600 gives 5, 20 gives 1.
		maxBulletInQueue = (int)(fireRate / 30f);
		maxBulletInQueue = ((maxBulletInQueue < 5) ? maxBulletInQueue : 5);
		maxBulletInQueue = ((maxBulletInQueue != 0) ? maxBulletInQueue : 1);
		// Half the interval, 0.05 s at 600, taken from the cooldownTime that base FindComponents
		// set above.
		shootFireWait = new WaitForSeconds(cooldownTime / 2f);
		myGameObject = gameObject;
	}

	/// <summary>
	/// Hides the static bullet, cancels the pending animation reset, and turns off the particles
	/// and light.
	/// </summary>
	protected override void DeactivateWeapon()
	{
		BulletStaticActivate(false);
		if (lightCoroutone != null)
		{
			StopCoroutine(lightCoroutone);
		}
		if (shootParticles != null)
		{
			shootParticles.SetActive(false);
		}
		if (shootLight != null)
		{
			shootLight.enabled = false;
		}
	}
}
