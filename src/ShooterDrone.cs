using UnityEngine;
using System.Collections;

public class ShooterDrone : Shooter {

    public int dronePoolSize = 5;
	public int recoilAnimIndex = 0;
	private Coroutine lightCoroutone;
	
	// Initialization
	public override void CreatePool() {
		if (slave) return;
	}

	// Launch the projectile
	public override void Shoot(Quaternion rpcBulletDir, Vector3 rpcBulletPos) {
		// nothing to do here if gameobject is destroyed or not active or if the weapos is not controlled by local network agent
		if (myGameObject == null || !myGameObject.activeSelf || !localControl) return;

		// check for ammo - if not all only start animation
		if (weaponManager != null) {
			// Without ammo the shot ends here, before any spawn, effect or ammo use.
			if (!weaponManager.CanShoot()) {
				return;
			}
		}

		// fire the projectile
		networkAgent.ClientSpawn(bulletPrefab.name, false, barrelEndTransform.position, barrelEndTransform.rotation);

		// effect
		PlayShootEffect(true);
		
		// consume ammo
		if (clipSize != 0) {
			// A clip size of 0 means no clip, and ammoInClip is left untouched.
			ammoInClip--;
		}

		if (weaponManager != null) {
			weaponManager.UpdateAmmo(-bulletsConsuption);
		}

		// Recoil
        if(weaponAnimator != null) {
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
            weaponAnimator.SetTrigger(animationRecoilTriggerId);
        }
	}
	
	// Effect the fired projectile
	protected override void PlayShootEffect(bool play) {
        // start the effect 
        if (shootParticles != null) {
            // Switching the particles off and on again restarts them, so a second shot fired while
            // the last effect still plays shows from the start.
            shootParticles.SetActive(false);
            shootParticles.SetActive(true);
        }

        // The coroutine is kept so DeactivateWeapon can stop it; StartCoroutine cannot run on an
        // inactive object.
        if (myGameObject.activeSelf) lightCoroutone = StartCoroutine(LightCoroutone());

        if (gunAudio != null && SettingsManager.enableSounds) gunAudio.Play();
    }

	// called when this weapon is activated
	public override void ActivateWeapon() {
        base.ActivateWeapon();

		FindNetworkAgent();
		shooting = false;

        if (weaponAnimator != null) {
            // The 0.7 power damps how much the animation speeds up with fire rate: at 600 per
            // minute the rate is 10 per second, played at about 5.0 speed rather than 10.
            weaponAnimator.SetFloat(animationSpeedId, Mathf.Pow(fireRate / 60.0f, 0.7f));
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        }
	}

    // Recovery
    IEnumerator LightCoroutone()
    {
        yield return shootFireWait;
        
        ResetWeaponAnimation();
    }
	
	// find all the components
	protected override void FindComponents() {
		// call the base method
		base.FindComponents ();

        // find audio source
        gunAudio = GetComponent<AudioSource>();

        // get the bulletSpeed
        SetBullet();
		
		// search through transforms and try to find parts
		Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
		for(int i = 0; i < transforms.Length; i++) {	
			switch(transforms[i].name) {
				case "ShootParticle":
					shootParticles = transforms[i].gameObject;
					break;
		
				case "ShootLight":
					shootLight = transforms[i].GetComponent<Light>();
					break;
		
				case "BarrelEnd":
					barrelEndTransform = transforms[i];
					break;
		
				case "ShellOut":
					shellOutTransform = transforms[i];
					break;
			}
		}

        // get an animator
        weaponAnimator = GetComponentInChildren<Animator>();

        // get the sotred animation ID's
        animationIndexId = Animator.StringToHash("AnimationIndex");
        animationSpeedId = Animator.StringToHash("AnimationSpeed");
        animationRecoilTriggerId = Animator.StringToHash("ShootTrigger");

        // fill the clip
        ammoInClip = clipSize;

        // dynamically set the fire rate
        if (weaponAnimator != null)
        {
            weaponAnimator.SetFloat(animationSpeedId, fireRate / 60.0f);
            weaponAnimator.SetInteger(animationIndexId, recoilAnimIndex);
        }

        // disable all the child effects
        if (shootLight != null) shootLight.enabled = false;
        if (shootParticles != null) shootParticles.SetActive(false);

        // get the bullet speed from the prefab
        if (bulletPrefab != null) {
            try {
                bulletSpeed = bulletPrefab.GetComponent<Bullet>().bulletSpeed;

                // Any speed above 20 is replaced by 90, so speeds up to 20 stay as they are and
                // every faster bullet counts as 90.
                if (bulletSpeed > 20) bulletSpeed = 90;
            }
            catch {
                // A prefab without a Bullet component falls back to 999, the same value used when
                // no prefab is set.
                bulletSpeed = 999;
            }
        }
        else {
            bulletSpeed = 999;
        }

        // set the slave if we have a slave weapon
        if (synchronisedWeapon != null) {
            Shooter slaveShooter = synchronisedWeapon.GetComponent<Shooter>();
            slaveShooter.SetSlave();
        }

        // One queued bullet per 30 shots a minute, kept between 1 and 5: 90 per minute gives 3, 20
        // gives 1, 600 gives 5.
        maxBulletInQueue = (int)(fireRate / 30.0f);
        maxBulletInQueue = maxBulletInQueue >= 5 ? 5 : maxBulletInQueue;
        maxBulletInQueue = maxBulletInQueue != 0 ? maxBulletInQueue : 1;

        // Cached once so each shot does not allocate a new wait; the recovery runs half a cooldown
        // after the shot.
        shootFireWait = new WaitForSeconds(cooldownTime / 2.0f);

        // Shoot and PlayShootEffect check this field, so it stays null until the components have
        // been found.
        myGameObject = gameObject;
    }
	
	// called when this weapon is deactivated
	protected override void DeactivateWeapon() {
		if(shootParticles != null) shootParticles.SetActive(false);
		if(shootLight != null) shootLight.enabled = false;

        // Stops a pending animation reset so it cannot run after the weapon is put away.
        if(lightCoroutone != null) StopCoroutine(lightCoroutone);
    }
}
