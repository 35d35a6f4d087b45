using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// this class manages melee weapons
public class ShooterSpecialMelee : ShooterSpecial {
    [Space(10)] public Transform meleeWeaponConnectionPoint;
    public ShooterMelee[] shootersMelee;                // array with melee weapon shooters
    private float maxActionTime;
    private float hitTime;
    private float startPitch;

    /// <summary>
    /// Starts at -99 so that the first Shoot with any non-negative id differs from it and triggers
    /// SetBullet.
    /// </summary>
    [Space(10)] [SerializeField] private int activeWeaponId = -99;
    private ShooterMelee shooterMelee;              // melee weapon currently activated
    private GameObject meleeWeaponModelGo;
    private List<Shooter> shooters = new List<Shooter>();
    private Coroutine hitCor;                       // hit coroutine
    private int animationIndex;                     // index of the melee animation
    private float actionTime;   // helper variable for tracking the animation time
    private AudioSource whooshSound;
    private bool initialized;
    private bool isHumanoid;
    private Animator ownWeaponAnimator;
    private int meleeHitType_i;
    private int meleeHitTrigger_t;
    private MaterialManager materialManager;
    private bool demoMode;
    private bool hitCorRunning;
    private WeaponCustomizerMelee weaponCustomizerMelee;

    private void Awake() {
        FindComponents();
        StartCoroutine(FindNetworkAgent());

        demoMode = ObjectFinder.GetDemoMode();
    }

    // control over melee weapon shooting
    public override bool Shoot(int _weaponId = -1) {
        // In demo mode the cooldown is cleared on every call, so repeated swings are never
        // refused.
        if (demoMode) {
            cooldown = false;
        }

        if (cooldown) {
            if (myButton != null) {
                myButton.VisualiseError();
            }

            return false;
        }

        // check whether this object is active
        if (!gameObject.activeSelf) {
            return false;
        }

        if (networkAgent == null) {
            return false;
        }

        // set the melee weapon to be used if it is not active
        if ((_weaponId > -1 && _weaponId != activeWeaponId) || meleeWeaponModelGo == null) {
            SetBullet(_weaponId);
        }

        // stop a running hit coroutine before starting a new one
        if (hitCorRunning) {
            StopCoroutine(hitCor);
            playerController.StopAction();
            playerController.ActionRunning = false;
            hitCorRunning = false;
        }

        // The hit coroutine is started before the cooldown coroutine, so a swing always begins
        // even if the cooldown ends at once.
        hitCor = StartCoroutine(HitCor());

        // start the coroutine for waiting out the cooldown
        StartCoroutine(WaitForCooldown());

        return true;
    }

    // sets the new active melee weapon settings
    protected void SetBullet(int _weaponId = -1) {
        // destroy the current weapon
        if (shooterMelee != null) {
            // The previous weapon and its model are destroyed before the replacement is spawned,
            // so only one melee weapon exists under this object.
            Destroy(shooterMelee.gameObject);
            Destroy(meleeWeaponModelGo);
        }

        // get a reference to the place where we should connect the melee weapon graphical model
        if (meleeWeaponConnectionPoint == null) {
            WeaponManager weaponManager = playerController.GetComponent<WeaponManager>();
            meleeWeaponConnectionPoint = weaponManager.gunSocket;
        }

        // save the id of the weapon we are to spawn
        activeWeaponId = _weaponId;

        // spawn the new selected weapon
        shooterMelee = shootersMelee[activeWeaponId].Spawn(transform);
        meleeWeaponModelGo = shooterMelee.meleeWeaponModel;

        // get references to properties MaxActionTime and HitTime
        animationIndex = shooterMelee.animationIndex;
        maxActionTime = shooterMelee.maxActionTime;
        hitTime = shooterMelee.hitTime;

        // set cooldown time
        regularCooldownTime = shooterMelee.meleeCooldownTime;
        // Regular and regen cooldown get the same value, so a melee weapon has one cooldown
        // whatever the cooldown mode.
        regenCooldownTime = shooterMelee.meleeCooldownTime;

        // parent and position
        meleeWeaponModelGo.transform.SetParent(meleeWeaponConnectionPoint);
        meleeWeaponModelGo.transform.localPosition = Vector3.zero;
        meleeWeaponModelGo.transform.localRotation = Quaternion.identity;

        if (whooshSound != null) {
            whooshSound.clip = shooterMelee.whooshSound;
            // The pitch is read once per weapon so each swing varies around this base instead of
            // drifting from the previous random pitch.
            startPitch = whooshSound.pitch;
        }

        // Only non-humanoid characters drive a weapon's own Animator; humanoids animate through
        // the player controller action.
        if (isHumanoid == false) {
            ownWeaponAnimator = meleeWeaponModelGo.GetComponent<Animator>();

            if (ownWeaponAnimator) {
                meleeHitType_i = Animator.StringToHash("MeleeHitType_i");
                meleeHitTrigger_t = Animator.StringToHash("MeleeHitTrigger_t");
            }
        }

        // Initialize all special shooters
        shooters.Clear();

        // Inactive children are included so special shooters on disabled objects are still
        // collected and reinitialised.
        foreach (Shooter shooter in shooterMelee.GetComponentsInChildren<Shooter>(true)) {
            if (shooter.specialWeapon) {
                shooters.Add(shooter);
                shooter.ReInitialize();
            }
        }

        weaponCustomizerMelee = shooterMelee.GetComponent<WeaponCustomizerMelee>();
        materialManager.RegisterWeaponCustomizerMelee(weaponCustomizerMelee);

        // deactivate our melee weapon object for now
        meleeWeaponModelGo.SetActive(false);
    }

    // coroutine which manages the melee hit functionality
    private IEnumerator HitCor() {
        hitCorRunning = true;
        actionTime = 0;

        for (int i = 0; i < shooters.Count; i++) {
            shooters[i].ResetWeaponCooldown();
        }

        // start the action on the player controller and activate the melee model
        playerController.StartAction(weaponSpecialNum, animationIndex);
        playerController.ActionRunning = true;
        meleeWeaponModelGo.SetActive(true);
        weaponCustomizerMelee.SetVisibilityCoeff(0);

        if (isHumanoid == false && ownWeaponAnimator != null) {
            ownWeaponAnimator.SetInteger(meleeHitType_i, animationIndex);
            ownWeaponAnimator.SetTrigger(meleeHitTrigger_t);
        }

        float timer = 0;
        // The fade-in lasts a fifth of hitTime; with hitTime 0.5 the weapon is fully visible after
        // 0.1 s.
        float maxTimer = hitTime / 5;

        // this is a "melee warming up" segment at the start of the hit action
        while (actionTime < hitTime / 2) {
            // gradually slow player down
            playerController.ActionMovingSpeedCoeff =
                Mathf.Lerp(playerController.ActionMovingSpeedCoeff, 0.6f, actionTime / (hitTime / 2));

            if (timer < maxTimer) {
                weaponCustomizerMelee.SetVisibilityCoeff(timer / maxTimer);
            } else {
                weaponCustomizerMelee.SetVisibilityCoeff(1);
            }

            timer += Time.deltaTime;

            actionTime += Time.deltaTime;
            yield return null;
        }

        if (whooshSound != null && SettingsManager.enableSounds) {
            whooshSound.pitch = startPitch * Random.Range(0.9f, 1.1f);
            whooshSound.Play();
        }

        // this is the actual hit segment part of the hit action
        while (actionTime < hitTime) {
            actionTime += Time.deltaTime;
            yield return null;
        }

        // Start and stop in the same frame fire the special shooters for a single shot at the
        // moment of impact.
        if (!demoMode) {
            StartFire(true);
            StartFire(false);
        }

        timer = 0;
        // The recovery length is whatever remains after the strike; with maxActionTime 1.2 and
        // actionTime 0.5 it is 0.7 s.
        maxTimer = maxActionTime - actionTime;
        // this is the melee "cooling down" segment at the end of the hit action
        while (actionTime < maxActionTime) {
            // gradually give back the movement speed
            playerController.ActionMovingSpeedCoeff =
                Mathf.Lerp(playerController.ActionMovingSpeedCoeff, 1f, timer / maxTimer);

            timer += Time.deltaTime;

            actionTime += Time.deltaTime;

            // The fade-out starts half way through recovery and falls from 1 to 0 by its end: at
            // timer = maxTimer the coefficient is 2 - 2 = 0.
            if (timer > maxTimer / 2) {
                weaponCustomizerMelee.SetVisibilityCoeff(2 - (timer / (maxTimer / 2)));
            }

            yield return null;
        }

        // the hit action has ended - stop the action on the player controller and disable the melee model
        playerController.StopAction();
        meleeWeaponModelGo.SetActive(false);

        // wait a little longer before marking the action as finished
        while (actionTime < maxActionTime + 0.33f) {
            actionTime += Time.deltaTime;

            yield return null;
        }

        playerController.ActionRunning = false;

        hitCorRunning = false;
    }

    // controls activation or deactivation of all melee weapon shooters
    private void StartFire(bool fire) {
        for (int i = 0; i < shooters.Count; i++) {
            if (fire) {
                shooters[i].StartFire();
            } else {
                shooters[i].StopFire();
            }
        }
    }

    // find all the relevant components
    protected override void FindComponents() {
        whooshSound = GetComponent<AudioSource>();
        materialManager = transform.GetComponentInParent<MaterialManager>();
        // The controller, network agent and component finder are taken from the MaterialManager
        // object, so this shooter must sit below one.
        playerController = materialManager.GetComponent<PlayerController>();
        networkAgent = materialManager.GetComponent<NetworkAgent>();
        ComponentFinder componentFinder = materialManager.GetComponent<ComponentFinder>();
        isHumanoid = componentFinder.HumanAnimControl() != null;

        ownerGameManager = ObjectFinder.GetGameManager();

        // is player
        if (playerController != null) {
            isPlayer = true;
        }

        ammo = startAmmo;
    }
}
