/*
 * Runs automatic fire for a weapon. StartFire starts a coroutine that calls the overridable Shoot
 * once per interval taken from fireRate, handling a start delay, clip reloads and alternation with
 * a synchronised partner weapon. StopFire ends the loop, and for a local player a separate
 * cooldown coroutine drains whatever interval is left, so an early new burst waits it out. Both
 * coroutines share cooldownTimeLeft, and the two running flags stop them from draining it at the
 * same time. OnDisable stops everything, and OnEnable re-arms the weapon through ActivateWeapon.
 */
using System.Collections;
using UnityEngine;

public class Shooter : MonoBehaviour
{
	[Space(10f)]
	public bool specialWeapon;

	public int weaponId = 1;

	[Space(10f)]
	public float damage = -999f;

	public GameObject bulletPrefab;

	public int fireRate;

	public float shootHeat = 0.1f;

	public float bulletsConsuption = 1f;

	public int clipSize;

	public float reloadTime = 1f;

	public bool startShootDelay;

	[Space(10f)]
	public bool isMortar;

	public float minMortarHitDistance = 8f;

	[Space(10f)]
	public bool randomSoundPitch;

	public AudioSource reloadAudio;

	public GameObject synchronisedWeapon;

	public bool rpcPosition;

	protected bool shootByRPC;

	protected bool slave;

	public int weaponPoseId = 2;

	protected int weaponIndex;

	protected int bulletNum;

	protected int bulletInQueue;

	protected int maxBulletInQueue;

	protected int ammoInClip;

	protected Animation recoilAnimation;

	protected Animator weaponAnimator;

	protected Bullet myStaticBullet;

	protected bool isPlayer;

	protected Transform barrelEndTransform;

	protected Transform shellOutTransform;

	protected Vector3 barrelEndPosition;

	protected GameObject shootParticles;

	protected GameObject bullet;

	protected Quaternion barrelEndRotation;

	protected Light shootLight;

	protected bool shooting;

	protected bool canShoot;

	protected bool cdDone;

	protected bool localControl;

	protected bool localGame;

	protected Shooter synchronisedShooter;

	protected AudioSource gunAudio;

	protected float startPitch;

	protected float bulletSpeed;

	protected float cooldownTime;

	protected float cooldownTimePassed;

	private float cooldownTimeLeft;

	protected int animationIndexId;

	protected int animationSpeedId;

	protected int animationRecoilTriggerId;

	protected GameObject myGameObject;

	protected PlayerController playerController;

	protected GameManager ownerGameManager;

	protected NetworkAgent networkAgent;

	protected WeaponManager weaponManager;

	protected Ai ai;

	protected WaitForSeconds shootFireWait;

	protected Camera mainCamera;

	protected Transform mainCameraTransform;

	protected bool shootCorRunning;

	protected bool cooldownCorRunning;

	protected bool isNaN;

	protected bool isZero;

	private Coroutine cooldownCor;

	private Coroutine shootCor;

	protected bool twoWeaponMode;

	protected bool secondWeaponTurn;

	protected Transform myTransform;

	public bool LocalControl
	{
		get
		{
			return localControl;
		}
	}

	public int WeaponIndex
	{
		get
		{
			return weaponIndex;
		}
		set
		{
			weaponIndex = value;
		}
	}

	public WeaponManager WeaponManager
	{
		set
		{
			weaponManager = value;
		}
	}

	public Ai Ai
	{
		set
		{
			ai = value;
		}
	}

	/// <summary>
	/// Setup runs in this order: FindComponents, then SetBullet, then CreatePool. ShooterBullet's
	/// CreatePool returns early if a partner weapon has already marked this one as slave.
	/// </summary>
	private void Awake()
	{
		FindComponents();
		SetBullet();
		CreatePool();
	}

	public virtual void CreatePool()
	{
	}

	public void ReInitialize()
	{
		FindComponents();
		ActivateWeapon();
	}

	private void OnEnable()
	{
		ActivateWeapon();
	}

	/// <summary>
	/// A slave ignores StartFire; its master's ShootCor calls its Shoot on alternate turns.
	/// </summary>
	public void SetSlave()
	{
		slave = true;
	}

	/// <summary>
	/// Stops any firing or cooldown coroutine. For a local player it then resumes draining leftover
	/// cooldownTimeLeft, so an enable cycle does not reset the interval.
	/// </summary>
	public virtual void ActivateWeapon()
	{
		StopAllCoroutines();
		StartCooldown();
	}

	protected virtual void DeactivateWeapon()
	{
	}

	public virtual void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos)
	{
	}

	protected virtual void SetBullet()
	{
	}

	/// <summary>
	/// cooldownTime is 60/fireRate seconds, so 600 gives 0.1 s. With a partner it is halved to 0.05
	/// s because the two guns alternate. Weapons under 200 get shootByRPC, which changes the
	/// start-delay and reload branches ShootCor takes.
	/// </summary>
	protected virtual void FindComponents()
	{
		if (fireRate >= 200)
		{
			shootByRPC = false;
		}
		else
		{
			shootByRPC = true;
		}
		mainCamera = ObjectFinder.GetCamera();
		if (mainCamera != null)
		{
			mainCameraTransform = mainCamera.transform;
		}
		myTransform = transform;
		if (synchronisedWeapon != null)
		{
			synchronisedShooter = synchronisedWeapon.GetComponent<Shooter>();
			if (synchronisedShooter != null)
			{
				synchronisedShooter.SetSlave();
			}
		}
		if (synchronisedShooter != null)
		{
			twoWeaponMode = true;
			cooldownTime = 30f / fireRate;
		}
		else
		{
			twoWeaponMode = false;
			cooldownTime = 60f / fireRate;
		}
	}

	protected virtual void PlayShootEffect(bool play)
	{
	}

	/// <summary>
	/// Only a local player's weapon with time left and no cooldown already running starts one.
	/// Otherwise cooldownTimeLeft stays put until ShootCor uses it.
	/// </summary>
	protected void StartCooldown()
	{
		if (cooldownTimeLeft > 0f && isPlayer && localControl && !cooldownCorRunning)
		{
			cooldownCor = StartCoroutine(CooldownCor());
		}
	}

	/// <summary>
	/// Stopping the cooldown does not clear the remaining time; ShootCor's own first wait drains it
	/// instead.
	/// </summary>
	public void StartFire()
	{
		if (slave || !isActiveAndEnabled)
		{
			return;
		}
		shooting = true;
		if (!shootCorRunning)
		{
			shootCor = StartCoroutine(ShootCor());
		}
		if (cooldownCorRunning)
		{
			StopCoroutine(cooldownCor);
			cooldownCorRunning = false;
		}
	}

	/// <summary>
	/// Clearing bulletInQueue resets ShooterBullet's growing chaotic spread. ShootCor finishes its
	/// current interval and exits.
	/// </summary>
	public void StopFire()
	{
		if (shooting)
		{
			shooting = false;
		}
		bulletInQueue = 0;
		StartCooldown();
	}

	protected IEnumerator CooldownCor()
	{
		cooldownCorRunning = true;
		while (cooldownTimeLeft > 0f)
		{
			// A shooting coroutine still waiting out its interval lowers the time itself.
			if (!shootCorRunning)
			{
				cooldownTimeLeft -= Time.deltaTime;
			}
			yield return null;
		}
		cooldownCorRunning = false;
	}

	protected IEnumerator ShootCor()
	{
		// A player's shootByRPC weapon, or any weapon with startShootDelay, raises the wait to at
		// least 0.3 s outside third-person mode. The wait below drains it only for a local player.
		if (shootByRPC && isPlayer || startShootDelay)
		{
			if (!SettingsManager.enableThirdPersonMode)
			{
				cooldownTimeLeft = Mathf.Max(cooldownTimeLeft, 0.3f);
			}
		}
		// Releasing the trigger ends this wait early and keeps the remainder for StopFire's
		// cooldown.
		if (cooldownTimeLeft > 0f && isPlayer && localControl)
		{
			shootCorRunning = true;
			while (cooldownTimeLeft > 0f && shooting)
			{
				cooldownTimeLeft -= Time.deltaTime;
				yield return null;
			}
			shootCorRunning = false;
		}
		while (shooting)
		{
			shootCorRunning = true;
			// The interval below runs even when the manager refuses, so a denied shot still costs
			// one cycle.
			canShoot = weaponManager == null || weaponManager.CanShoot();
			if (canShoot)
			{
				// Turns go master, partner, master; secondWeaponTurn flips only after a shot that
				// went through.
				if (twoWeaponMode && secondWeaponTurn)
				{
					synchronisedShooter.Shoot(Quaternion.identity, Vector3.zero);
				}
				else
				{
					Shoot(Quaternion.identity, Vector3.zero);
				}
				if (twoWeaponMode)
				{
					secondWeaponTurn = !secondWeaponTurn;
				}
			}
			cooldownTimeLeft = cooldownTime;
			// This wait ignores the shooting flag, so a released trigger still completes the full
			// interval.
			while (cooldownTimeLeft > 0f)
			{
				cooldownTimeLeft -= Time.deltaTime;
				yield return null;
			}
			// secondWeaponTurn being false here means the partner just fired, so its recoil index
			// is cleared.
			if (twoWeaponMode && !secondWeaponTurn)
			{
				synchronisedShooter.ResetWeaponAnimation();
			}
			// Reloads happen only between pairs, never halfway through one, and clipSize 0
			// disables them entirely.
			if ((!twoWeaponMode || (twoWeaponMode && !secondWeaponTurn)) && ammoInClip <= 0 && clipSize != 0)
			{
				// A player's non-RPC weapon reloading for over 1 s plays the sound and waits only
				// on the controlling client; other copies refill at once.
				if (isPlayer && reloadTime > 1f && !shootByRPC)
				{
					if (localControl)
					{
						if (reloadAudio != null && SettingsManager.enableSounds)
						{
							reloadAudio.Play();
						}
						cooldownTimeLeft = reloadTime;
						while (cooldownTimeLeft > 0f)
						{
							cooldownTimeLeft -= Time.deltaTime;
							yield return null;
						}
					}
				}
				else
				{
					cooldownTimeLeft = reloadTime;
					while (cooldownTimeLeft > 0f)
					{
						cooldownTimeLeft -= Time.deltaTime;
						yield return null;
					}
				}
				ammoInClip = clipSize;
				bulletInQueue = 0;
			}
			shootCorRunning = false;
		}
	}

	/// <summary>
	/// Aborts the loop, clears the timers and refills the clip but leaves shooting set, so the next
	/// StartFire starts a new loop.
	/// </summary>
	public void ResetWeaponCooldown()
	{
		if (shootCor != null)
		{
			StopCoroutine(shootCor);
		}
		shootCorRunning = false;
		cooldownTimePassed = 0f;
		cooldownTimeLeft = 0f;
		ammoInClip = clipSize;
	}

	public void ResetWeaponAnimation()
	{
		if (weaponAnimator != null)
		{
			weaponAnimator.SetInteger(animationIndexId, 0);
		}
	}

	private IEnumerator ShootFireActive()
	{
		if (shootLight != null)
		{
			shootLight.enabled = true;
		}
		yield return shootFireWait;
		if (shootLight != null)
		{
			shootLight.enabled = false;
		}
	}

	public virtual void InstantFire()
	{
	}

	/// <summary>
	/// Adding the components carries any NaN into the sum, so one check covers all four; an
	/// all-zero quaternion is rejected as well.
	/// </summary>
	protected bool IsValid(Quaternion quaternion)
	{
		isNaN = float.IsNaN(quaternion.x + quaternion.y + quaternion.z + quaternion.w);
		isZero = quaternion.x == 0f && quaternion.y == 0f && quaternion.z == 0f && quaternion.w == 0f;
		return !isNaN && !isZero;
	}

	public void setButtonText()
	{
	}

	public GameObject getBullet()
	{
		return bulletPrefab;
	}

	public float GetBulletSpeed()
	{
		return bulletSpeed;
	}

	public int GetWeaponPoseId()
	{
		return weaponPoseId;
	}

	public float GetShootHeat()
	{
		return shootHeat;
	}

	/// <summary>
	/// isPlayer is true when the root NetworkAgent also has a PlayerController. Without an agent
	/// the weapon counts as locally controlled and isPlayer keeps its old value.
	/// </summary>
	protected void FindNetworkAgent()
	{
		if (networkAgent == null)
		{
			networkAgent = transform.root.GetComponent<NetworkAgent>();
		}
		if (networkAgent != null)
		{
			isPlayer = networkAgent.GetComponent<PlayerController>() != null;
			localControl = networkAgent.LocalControl;
		}
		else
		{
			localControl = true;
		}
	}

	/// <summary>
	/// The flags are cleared by hand because StopAllCoroutines skips the loop endings that would
	/// reset them.
	/// </summary>
	private void OnDisable()
	{
		StopAllCoroutines();
		shooting = false;
		shootCorRunning = false;
		cooldownCorRunning = false;
		DeactivateWeapon();
	}
}
