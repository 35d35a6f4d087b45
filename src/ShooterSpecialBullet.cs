/*
 * Special weapon that runs every child Shooter flagged specialWeapon through one timed sequence.
 * Awake collects the shooters and the owner, then starts the network lookup. OnEnable briefly
 * opens and closes the transformation animator. Shoot rejects the call during a cooldown or when a
 * locally controlled weapon has no ammo. Otherwise it restarts FireCoroutine (warm-up, firing
 * window, wind-down), spends ammo and starts WaitForCooldown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class ShooterSpecialBullet : ShooterSpecial {
	
	// times for shooting
	public float prewarmTime = 0.5f;
	public float shootingTime = 5.0f;

	public Animator transformationAnimator;
	private int transformationAnimId;

    private List<Shooter> shooters = new List<Shooter>();

    private TargetingSystemEffect tge;

    private float lifetime;


	// Constructor
	void Awake() { 
		// find all components
		FindComponents();

        // Must follow FindComponents, because the lookup reads playerController.
        StartCoroutine(FindNetworkAgent());
    }

	void OnEnable() {
		// check if we have transform animator - and possibily play the open cover animation
		if(transformationAnimator != null)
			StartCoroutine(WeaponSystemCheck());
	}
	
	// called when the character is removed or 
	void OnDisable() {	
		
		StopAllCoroutines();
	}
	
	// Shoot the weapon - start rotation
	public override bool Shoot(int _weaponId = -1) {
		// if we are cooling down, or the owner has no ammo left, we return false
		if (cooldown || (localControl && ammo == 0)) {
            // tempo
            if (myButton != null) {
                // Remote copies skip the ammo test, since only the local side spends ammo.
                myButton.VisualiseError();
            }
            return false;
        }

        if (!gameObject.activeSelf)
            return false;

        // Cancels any earlier fire sequence or cooldown, so only one sequence runs at a time.
        StopAllCoroutines();
		// start the shooting coroutine - which handles all the effects
		StartCoroutine(FireCoroutine());

        // Ammo is spent before WaitForCooldown starts, so the cooldown sees the new count. Weapons
        // with startAmmo of 999 or more never lose ammo.
        if (startAmmo < 999 && localControl)
        {
            ammo--;
            UpdateButton();
        }

        StartCoroutine(WaitForCooldown());
        return true;
	}
	
	// Main shooting courutine
	IEnumerator FireCoroutine() {
        // Each child shooter gets ResetWeaponCooldown before the sequence starts.
        for (int k = 0; k < shooters.Count; k++) {
            shooters[k].ResetWeaponCooldown();
        }
		// start animation
        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, true);

        if(graphicsEffect != null)
        {
            // Limits the targeting effect's life to the warm-up, so it ends when firing begins.
            if (disableGeAfterPrewarm == true)
            {
                tge = graphicsEffect.GetComponent<TargetingSystemEffect>();
                if (tge != null)
                    tge.totalLifeTime = prewarmTime;
            }

            // Turning the object off and on restarts the effect even if it is still showing.
            graphicsEffect.SetActive(false);
            graphicsEffect.SetActive(true);
        }

        lifetime = 0;
        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Play();
        }

        // Warm-up, firing window and wind-down add up to about shootingTime. With 5 s and a
        // prewarmTime of 0.5 s, that is 0.5 + 4 + 0.5. If shootingTime is at most twice
        // prewarmTime, the shooters start and stop in the same frame.
        while(lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}

		StartFire (true);
		lifetime = 0;
        
        while(lifetime < shootingTime-2*prewarmTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}
		StartFire (false);


        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, false);
        lifetime = 0;

        while (lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}
        
        if (graphicsEffect != null)
            graphicsEffect.SetActive(false);
    }
	
	/// <summary>
	/// true calls StartFire and false calls StopFire on each collected shooter.
	/// </summary>
	private void StartFire(bool fire) {
        for (int i = 0; i < shooters.Count; i++) {
            if (fire) {
                shooters[i].StartFire();
            } else {
                shooters[i].StopFire();
            }
        }
    }
	
	// Coroutine for finding Animator
	IEnumerator WeaponSystemCheck() {	
		// reset animation 
        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, true);
		
		// Keeps "armed" set for two warm-up periods, then clears it.
		lifetime = 0;
		while(lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}

		lifetime = 0;
		while(lifetime < prewarmTime) {
			lifetime += Time.deltaTime;
			yield return null;
		}

        if (transformationAnimator != null)
            transformationAnimator.SetBool(transformationAnimId, false);
	}
	
	// find all the components
	protected override void FindComponents() {
        // Clearing first means a repeat call does not add the same shooters twice.
        shooters.Clear();

        audioEffect = GetComponent<AudioSource>();

        // Inactive children are searched too, so shooters that are switched off still join.
        foreach (Shooter eachShooter in transform.GetComponentsInChildren<Shooter>(true)) {
            if (eachShooter.specialWeapon) {
                shooters.Add(eachShooter);
            }
        }

        // isPlayer is set only when the root has a PlayerController.
        playerController = transform.root.GetComponent<PlayerController>();
        ownerGameManager = ObjectFinder.GetGameManager();

        if (playerController != null)
            isPlayer = true;

        // Presetting the number here lets GetMyNum skip its regex.
        Match match = Regex.Match(transform.name, @"(\d+)");
        if (match.Success)
        {
            weaponSpecialNum = int.Parse(match.Groups[1].Value);
        }

        // Ammo starts at startAmmo; 999 keeps the button showing infinity.
        ammo = startAmmo;

		// search through transforms and try to find all the shooting parts
		if(transformationAnimator != null) 
			transformationAnimId = Animator.StringToHash("armed");
	}
}
