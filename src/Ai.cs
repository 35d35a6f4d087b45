/*
 * Drives a unit's AI: it picks targets, leads its shots, aims and fires its weapon platform, and
 * steers a NavMeshAgent. OnEnable caches components and starts findNetworkAgent. Two frames later
 * that coroutine decides whether the unit is locally controlled. If so, it starts ThinkCooldown,
 * which periodically picks targets and sets path destinations. It always starts AimCooldown, which
 * runs every frame. On the local side, AimCooldown turns the weapon platform, fires and publishes
 * the rotations to the NetworkAgent. On a remote copy, it only applies the rotations and weapon
 * choice received from the NetworkAgent. Much state is kept in fields shared across these
 * coroutines, such as target, distances, lead positions and speeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Ai : MonoBehaviour
{
    /// <summary>
    /// Stays true until findNetworkAgent reads NetworkAgent.LocalControl. Until then Hack and
    /// SetDroneMode act as if the unit were local.
    /// </summary>
    private bool localControl = true;
    public float thinkCooldownTime = 0.3f;
    public bool alwaysMove;
    public bool healer;
    public float scanRadius;
    public float shootRadius;
    public float stopRadius;
    /// <summary>
    /// Largest angle in degrees between the weapon platform and the aim rotation at which
    /// AimCooldown keeps firing.
    /// </summary>
    public float angelToShoot = 15f;
    public float rotationSpeed;
    public bool manualMovement;
    public bool autoWeaponChange;
    public bool rotateOnlyHorizontal;

    [SerializeField]
    private bool protector;

    [SerializeField]
    private int activeVeaponNum;
    private int lastActiveVeaponNum;

    private List<SearchableCharacter> searchableCharacters = new List<SearchableCharacter>();
    /// <summary>
    /// originalMovingSpeed is the agent speed read in OnEnable. regularMovingSpeed is the base that
    /// SlowDown scales, and SlowDownProtector rewrites it.
    /// </summary>
    private float originalMovingSpeed, regularMovingSpeed;
    /// <summary>
    /// rotationSpeedFar equals rotationSpeed and rotationSpeedClose is twice that.
    /// rotationSpeedCorrect is whichever of the two AutoWeaponChange last chose, and the aim step
    /// divides by it.
    /// </summary>
    private float rotationSpeedCorrect, rotationSpeedFar, rotationSpeedClose;

    Vector3 targetOneFrameAgoPosition = Vector3.zero;
    Vector3 myOneFrameAgoPosition = Vector3.zero;

    /// <summary>
    /// maxCdTime is the length of each wait in ThinkCooldown, and curCdTime counts up to it.
    /// </summary>
    float maxCdTime, curCdTime;

    private NetworkAgent networkAgent;
    private WeaponManager weaponManager;
    private Quaternion weaponPlatformRotation, battlePlatformRotation;
    private float linearMovingSpeed;

    private bool shooting;
    private bool shootingFrameAgo;

    private bool slownedDown;
    private bool rotateToTargetNotInRange;
    private bool haveLookControl;
    private bool startRotationInitialized;

    /// <summary>
    /// Layer mask used by the sight raycast in CanSeeTarget.
    /// </summary>
    private int layerMask = 23297;

    DroneFormationHelper dph;

    private SearchableCharacter searchableCharacter;
    private Transform targetTransform;
    private Transform lookControl;
    private Transform lookControlTwinstick;
    private Vector3 targetSpeed;
    private Vector3 targetPositionCorrected;
    private Vector3 targetPositionCorrectedWalk;
    private ComponentFinder cf;
    /// <summary>
    /// Counts LookForNewTarget calls while a target is held. Once it passes
    /// maxFindNewTargetIterations, the target is searched for again.
    /// </summary>
    private int findNewTagretIterations;
    private int maxFindNewTargetIterations;
    private float myMaxSpeed;
    private float targetDistance;
    private float distanceToTarget;
    private float distanceToTargetFrameAgo;
    private float walkTimeToTarget;
    private float shellTimeToTarget;
    private float rs;
    private float randomRot;
    private float angleToTarget;
    private float timeToComplete;
    private float donePercentage;
    private float distance;
    private ulong myTeamId;
    private ulong myPlayerId;
    private Transform target;
    private Shooter shooter;
    private Hover hover;
    private NavMeshAgent navMeshAgent;
    private Transform protectableObjectTransform;
    private RaycastHit hit;
    private bool canSeeTarget;
    private bool calculateDirection;
    private float shellSpeed;
    private Quaternion rotationToTarget;
    private Quaternion lookControlTwinstickStartRot;
    private Vector3 directionToTarget;
    private Vector3 rayDirection;
    private Vector3 randomPos;
    private Vector3 dir;
    private Vector3 destination;
    private Transform myTransform;
    private Transform weaponPlatform;
    private Transform battlePlatform;
    private Transform targetBattlePlatform;
    private Transform eyePoint;
    private Quaternion startRotation;
    private Vector3 targetPosFrameAgo;
    private Vector3 myPosFrameAgo;
    private Shooter shooterScript;
    private Coroutine hackCor;
    private bool protectBeforeHack;

    #region Properties

    public bool Protector {
        get {
            return protector;
        }
        set {
            protector = value;
        }
    }

    public float MaxSpeed {
        get {
            return myMaxSpeed;
        }
    }

    public Vector3 TargetPositionCorrected {
        get {
            return targetPositionCorrected;
        }
    }

    #endregion

    #region Controlling

    /// <summary>
    /// Sets the speed to 60% of regularMovingSpeed, or back to it. For example, a regular speed of
    /// 10 gives 6. The agent speed follows only when a NavMeshAgent exists.
    /// </summary>
    public void SlowDown(bool slowDown) {
        if (slowDown) {
            myMaxSpeed = regularMovingSpeed * 0.6f;
        }
        else {
            myMaxSpeed = regularMovingSpeed;
        }
        if (navMeshAgent != null) {
            navMeshAgent.speed = myMaxSpeed;
        }
    }

    /// <summary>
    /// Halves the speed relative to originalMovingSpeed and stores the result as
    /// regularMovingSpeed. A later SlowDown therefore scales the halved value: 10 becomes 5, then
    /// 3. The slownedDown check skips repeated calls with the same state.
    /// </summary>
    void SlowDownProtector(bool slowDown) {
        if (slownedDown == slowDown) {
            return;
        }

        if (slowDown) {
            myMaxSpeed = originalMovingSpeed * 0.5f;
            slownedDown = true;
        }
        else {
            myMaxSpeed = originalMovingSpeed;
            slownedDown = false;
        }

        regularMovingSpeed = myMaxSpeed;

        if (navMeshAgent != null) {
            navMeshAgent.speed = myMaxSpeed;
        }
    }

    #endregion

    void Awake() {
        myTransform = GetComponent<Transform>();
    }

    /// <summary>
    /// Only a locally controlled unit owned by this client's player changes mode. Leaving defence
    /// mode drops the guarded object and halves the speed. LookForNewTarget restores full speed
    /// only while protector is set and a guarded object has been found.
    /// </summary>
    public void SetDroneMode(bool defenciveMode) {
        if (!localControl) {
            return;
        }

        if (networkAgent != null && networkAgent.PlayerId != ObjectFinder.GetPlayerSpawner().MyOwnerId) {
            return;
        }

        if (protector == defenciveMode) {
            return;
        }

        if (defenciveMode) {
            protector = true;
        } else {
            protector = false;
            protectableObjectTransform = null;
            SlowDownProtector(true);
        }
    }

    /// <summary>
    /// Every cycle waits a frame and refreshes the distance and line of sight. It waits maxCdTime,
    /// then searches for targets and sets a path, and waits again. Units without alwaysMove also
    /// set a path at the start of the cycle, so they re-path twice per cycle.
    /// </summary>
    IEnumerator ThinkCooldown() {
        while (true) {
            yield return null;
            if (targetTransform != null) {
                distance = Vector3.Distance(targetTransform.position, myTransform.position);
                canSeeTarget = CanSeeTarget(targetTransform.position);
                // targetDistance is the nearest enemy distance left by findNewTarget. Distant
                // targets stretch the wait: with thinkCooldownTime 0.3, over 40 gives 0.6 s and
                // over 30 gives 0.45 s.
                if (targetDistance > 40f) {
                    maxCdTime = thinkCooldownTime * 2f;
                }
                else if (targetDistance > 30f) {
                    maxCdTime = thinkCooldownTime * 1.5f;
                }
                else {
                    maxCdTime = thinkCooldownTime;
                }
            }
            if (!alwaysMove) {
                SetTargetPosition();
            }
            curCdTime = 0f;
            while (curCdTime < maxCdTime) {
                yield return null;
                curCdTime += Time.deltaTime;
            }
            LookForNewTarget();
            SetTargetPosition();
            curCdTime = 0f;
            while (curCdTime < maxCdTime) {
               yield return null;
               curCdTime += Time.deltaTime;
            }
        }
    }
    
    /// <summary>
    /// With no target it searches at once. With a target, the counter makes it search again every
    /// maxFindNewTargetIterations + 1 calls after a reset. For example, with a limit of 3 the
    /// search reruns on every fourth call.
    /// </summary>
    void LookForNewTarget() {
        if (targetTransform == null) {
            targetTransform = findNewTarget();
        } else {
            if (findNewTagretIterations > maxFindNewTargetIterations) {
                targetTransform = findNewTarget();
                findNewTagretIterations = 0;
            }
            findNewTagretIterations++;
        }

        // A protector without a guarded object moves at half speed while it looks for one, and
        // returns to full speed once it has one.
        if (protector) {
            if (protectableObjectTransform == null) {
                SlowDownProtector(true);
                protectableObjectTransform = findProtectableTarget();
            } else {
                SlowDownProtector(false);
            }
        }
    }

    public bool CalculateDirection {
        get {
            return calculateDirection;
        }
    }

    /// <summary>
    /// Measures its own speed and the target's speed from the position change over the last frame.
    /// It derives two lead points from them: one for aiming, which is updated only while
    /// calculateDirection is set, and one for walking. The aim and path code read these fields
    /// afterwards.
    /// </summary>
    void GetFuturePosition() {
        linearMovingSpeed = (myTransform.position - myOneFrameAgoPosition).magnitude / Time.deltaTime;
        myOneFrameAgoPosition = myTransform.position;

        if (targetTransform == null) {
            return;
        }

        // The previous distance must be saved before distanceToTarget is overwritten, because the
        // shell-time formula compares the two.
        distanceToTargetFrameAgo = distanceToTarget;

        targetSpeed = (targetTransform.position - targetOneFrameAgoPosition) / Time.deltaTime;
        targetOneFrameAgoPosition = targetTransform.position;

        distanceToTarget = Vector3.Distance(targetTransform.position, myTransform.position);
        if (calculateDirection) {
            if (shellSpeed == 0) {
                targetPositionCorrected = targetTransform.position;
            }
            else {
                // Flight time is distance over shell speed, scaled by the cube of the distance
                // ratio, so a closing target shortens the lead. For example, distance 20 both
                // frames at shell speed 40 gives 0.5 s. A target moving at (4,0,0) is then aimed 2
                // units ahead, at the target's own height.
                shellTimeToTarget = distanceToTarget * Mathf.Pow(distanceToTarget / distanceToTargetFrameAgo, 3) / shellSpeed;
                targetPositionCorrected = targetTransform.position + targetSpeed * shellTimeToTarget;
                targetPositionCorrected.y = targetTransform.position.y;
            }
        }
        // Walk lead uses half the target velocity over the time to reach it. For example, distance
        // 20 at speed 5 gives 4 s, so a target moving at 4 gives a point 8 units ahead.
        walkTimeToTarget = distanceToTarget / myMaxSpeed;
        targetPositionCorrectedWalk = targetTransform.position + 0.5f * targetSpeed * walkTimeToTarget;
        targetPositionCorrectedWalk.y = targetTransform.position.y;
    }

    /// <summary>
    /// Runs once per frame for the object's whole enabled life.
    /// </summary>
    IEnumerator AimCooldown() {
        while (true) {
            yield return null;

            if (!localControl) {
                // Remote copy: eases the platforms toward the networked rotations and switches
                // weapon only when the networked index changes.
                battlePlatformRotation = networkAgent.BattlePlatformRotation;
                weaponPlatformRotation = networkAgent.WeaponPlatformRotation;
                if (battlePlatform != null) {
                    battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation, battlePlatformRotation, Time.deltaTime * 25);
                }
                if (weaponPlatform != null) {
                    weaponPlatform.rotation = Quaternion.Lerp(weaponPlatform.rotation, weaponPlatformRotation, Time.deltaTime * 25);
                }

                activeVeaponNum = networkAgent.ActiveVeaponNum;
                if (lastActiveVeaponNum != activeVeaponNum) {
                    WeaponChange(activeVeaponNum);
                    lastActiveVeaponNum = activeVeaponNum;
                }
            }
            else {
                GetFuturePosition();
                // With no active target, the gun stops firing and the weapon platform slowly turns
                // around the unit's up axis.
                if (targetTransform == null || !targetTransform.gameObject.activeSelf) {
                    calculateDirection = false;
                    StartFire(false);
                    weaponPlatform.RotateAround(weaponPlatform.position, myTransform.up,
                        Time.deltaTime * rotationSpeedCorrect / 3f);
                }
                else {
                    // Aims and fires only within shootRadius and with line of sight. Both distance
                    // and canSeeTarget come from the last think cycle or frame.
                    if (distanceToTarget <= shootRadius && canSeeTarget) {
                        calculateDirection = true;
                        AutoWeaponChange();
                        if (rotateOnlyHorizontal) {
                            targetPositionCorrected.y = weaponPlatform.position.y;
                        }
                        directionToTarget = (targetPositionCorrected - weaponPlatform.position).normalized;

                        rotationToTarget = Quaternion.LookRotation(directionToTarget);
                        angleToTarget = Quaternion.Angle(weaponPlatform.rotation, rotationToTarget);
                        // Larger angles take longer, but less than linearly. For example, 32
                        // degrees gives 32^0.7 ≈ 11.3, which at rotationSpeedCorrect 60 takes
                        // about 0.19 s. At 0.02 s per frame the platform turns about 10.6% of the
                        // way. An angle of 0 gives an infinite ratio, and Min clamps it to 1.
                        timeToComplete = Mathf.Pow(angleToTarget, 0.7f) / rotationSpeedCorrect;
                        donePercentage = Mathf.Min(1, Time.deltaTime / timeToComplete);
                        weaponPlatform.rotation = Quaternion.Slerp(weaponPlatform.rotation, rotationToTarget, donePercentage);
                        if (Mathf.Abs(angleToTarget) < angelToShoot) {
                            StartFire(true);
                        } else {
                            StartFire(false);
                        }
                    }
                    else {
                        calculateDirection = false;
                        StartFire(false);
                        // Out of range: with no guarded object, the platform turns toward the
                        // target if rotateToTargetNotInRange is set, or back to its start rotation
                        // if not. A protector instead matches the guarded object's facing.
                        if (protectableObjectTransform == null) {
                            if (rotateToTargetNotInRange) {
                                weaponPlatform.rotation =
                                        Quaternion.Slerp(weaponPlatform.rotation,
                                            Quaternion.LookRotation(
                                                (targetTransform.position - weaponPlatform.position).normalized),
                                            Time.deltaTime);
                            }
                            else {
                                weaponPlatform.localRotation =
                                    Quaternion.Slerp(weaponPlatform.localRotation, startRotation, Time.deltaTime);
                            }
                        }
                        else {
                            weaponPlatform.rotation =
                                    Quaternion.Slerp(weaponPlatform.rotation,
                                        protectableObjectTransform.rotation, Time.deltaTime);
                        }
                    }
                }

                // The look-control transform copies the weapon rotation. The twin-stick parent is
                // held at the rotation captured in findNetworkAgent.
                if (haveLookControl) {
                    lookControl.rotation = weaponPlatform.rotation;
                    if (startRotationInitialized) {
                        lookControlTwinstick.rotation =lookControlTwinstickStartRot;
                    }
                }

                // Publishes the local rotations and speed, which remote copies read in their own
                // AimCooldown.
                if (networkAgent != null) {
                    if (battlePlatform != null) {
                        networkAgent.BattlePlatformRotation = battlePlatform.rotation;
                    }
                    if (weaponPlatform != null) {
                        networkAgent.WeaponPlatformRotation = weaponPlatform.rotation;
                    }
                    networkAgent.LinearMovingSpeed = linearMovingSpeed;
                }
            }
        }
    }

    /// <summary>
    /// Inside a third of shootRadius (below 10 for a radius of 30), it uses the energy weapon and
    /// doubled rotation speed. Otherwise it uses the primary weapon and normal speed. The index is
    /// then re-read from the NetworkAgent when one exists.
    /// </summary>
    void AutoWeaponChange() {
        if (!autoWeaponChange) {
            return;
        }
        if (distanceToTarget < shootRadius / 3f) {
            rotationSpeedCorrect = rotationSpeedClose;
            if (activeVeaponNum != weaponManager.energyWeaponNum) {
                WeaponChange(weaponManager.energyWeaponNum);
            }
            if (networkAgent != null) {
                activeVeaponNum = networkAgent.ActiveVeaponNum;
            }
        }
        else {
            rotationSpeedCorrect = rotationSpeedFar;
            if (activeVeaponNum != weaponManager.primaryWeaponNum) {
                WeaponChange(weaponManager.primaryWeaponNum);
            }
            if (networkAgent != null) {
                activeVeaponNum = networkAgent.ActiveVeaponNum;
            }
        }
    }

    /// <summary>
    /// Chooses a NavMeshAgent destination from the current state. The cases are the guarded
    /// object's position, a wander point when there is no target, and an offset around the walk
    /// lead point when there is a target.
    /// </summary>
    void SetTargetPosition() {
        if (manualMovement || navMeshAgent == null) {
            return;
        }

        if (!navMeshAgent.enabled) {
            navMeshAgent.enabled = true;
        }

        if (protectableObjectTransform == null) {
            if (targetTransform == null) {
                // The wander point is 20 units ahead. The whole position vector is rotated by a
                // random yaw, which turns it about the world origin.
                randomPos = myTransform.position + myTransform.forward * 20f;
                randomRot = Random.Range(0f, 360f);
                randomPos = Quaternion.Euler(0f, randomRot, 0f) * randomPos;
                destination = randomPos;
            }
            else {
                destination = targetPositionCorrectedWalk;

                if (alwaysMove) {
                    // Always-moving units circle: they stand off from the lead point toward
                    // themselves. The offset is 0.5 to 0.9 of shootRadius (10 to 18 for a radius
                    // of 20) and swung 30 degrees to either side.
                    randomPos = (myTransform.position - targetPositionCorrectedWalk).normalized;
                    randomPos = randomPos * shootRadius * Random.Range(0.5f, 0.9f);
                    randomRot = 30f * (Random.Range(0, 2) * 2 - 1);
                    randomPos = Quaternion.Euler(0, randomRot, 0) * randomPos;
                    destination += randomPos;
                }
                else {
                    // Stops the agent within 80% of stopRadius while the target is visible.
                    // Otherwise it resumes, and within 20 units it adds half the vector to the
                    // target, turned 135 degrees either way, so it flanks instead of closing
                    // straight in.
                    if (distanceToTarget < stopRadius * 0.8f && canSeeTarget) {
                        navMeshAgent.isStopped = true;
                        return;
                    }
                    else {
                        navMeshAgent.isStopped = false;
                        if (distanceToTarget < 20f) {
                            randomPos = targetPositionCorrectedWalk - myTransform.position;
                            randomRot = 135f * (Random.Range(0, 2) * 2 - 1);
                            randomPos = Quaternion.Euler(0, randomRot, 0) * randomPos;
                            destination += randomPos / 2f;
                        }
                    }
                }
            }
        } else {
            destination = protectableObjectTransform.position;
        }

        // A NaN destination, as the lead math can produce, is not passed to the agent.
        if (float.IsNaN(destination.x)) {
            return;
        }

        navMeshAgent.SetDestination(destination);
    }
    
    // Локальный запрос. Вернёт цель если нашёл и null если нет
    Transform findNewTarget() {

        // The team id is refreshed from the NetworkAgent on each search, so a hack that changes
        // TeamIdAi switches sides on the next search.
        target = null;
        if (networkAgent != null) {
            myTeamId = networkAgent.TeamIdAi;
        }

        searchableCharacters = CharacterStats.searhableCharacters;

        // Healers choose among damaged allies within range. A guarded healer searches only within
        // shootRadius, and a free one within scanRadius.
        if (healer) {
            float healthScore = 0;
            float lowestScore = 1;
            float radius = 0f;
            if (protectableObjectTransform != null) {
                radius = shootRadius;
            }
            else {
                radius = scanRadius;
            }

            for(int i = 0; i < searchableCharacters.Count; i++) {
                searchableCharacter = searchableCharacters[i];

                if (searchableCharacter.scTransform == myTransform) {
                    continue;
                }
                if (searchableCharacter.scTeamId != myTeamId) {
                    continue;
                }

                healthScore = searchableCharacter.csCharacterStats.currentHealth / searchableCharacter.csCharacterStats.maxHealth;

                if (healthScore >= 1f) {
                    continue;
                }

                distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);
                if (distance > radius) {
                    continue;
                }

                // Player and base health fractions are cubed. The own player is taken at once when
                // the cube is below 0.95, which means a health fraction below about 0.983.
                if (searchableCharacter.scIsPlayer || searchableCharacter.scIsBase) {
                    healthScore = Mathf.Pow(healthScore, 3);

                    if (searchableCharacter.scPlayerId == myPlayerId && healthScore < 0.95f) {
                        target = searchableCharacter.scTransform;
                        break;
                    }
                }

                // The divisor grows as the ally gets closer: at half the radius, tan(π/4) = 1, so
                // 0.5 health scores 0.25. The lowest score wins. Any damaged ally in range scores
                // below the starting value of 1.
                healthScore /= (1 + Mathf.Tan((Mathf.PI / 2f) * (1 - distance / radius)));

                if(healthScore < lowestScore) {
                    lowestScore = healthScore;
                    target = searchableCharacter.scTransform;
                }
            }

            return target;
        }

        // Enemy search: it keeps the nearest visible character from another team that is strictly
        // closer than scanRadius. targetDistance keeps that distance for the think timing.
        targetDistance = scanRadius;

        for (int i = 0; i < searchableCharacters.Count; i++) {
            searchableCharacter = searchableCharacters[i];

            if (searchableCharacter.scTransform == myTransform) {
                continue;
            }
            if (searchableCharacter.scTeamId == myTeamId) {
                continue;
            }
            if (searchableCharacter.IsInvisible) {
                continue;
            }

            distance = Vector3.Distance(searchableCharacter.scTransform.position, myTransform.position);
            if (distance < targetDistance) {
                targetDistance = distance;
                target = searchableCharacter.scTransform;
            }
        }

        return (targetDistance < scanRadius) ? target : null;
    }
    
    /// <summary>
    /// Runs only on the controlling side.
    /// </summary>
    public void Hack(ulong hackerId, float hackDuration) {
        if (!localControl) {
            return;
        }
        // A new hack replaces one that still runs, so the earlier one's end does not give the unit
        // back while the later one lasts.
        if (hackCor != null) {
            StopCoroutine(hackCor);
        }
        hackCor = StartCoroutine(HackCor(hackerId, hackDuration));
    }

    IEnumerator HackCor(ulong hackerId, float hackDuration) {
        // The team is switched at once. After hackDuration seconds, the team id is set to 1000 and
        // the pre-hack protector flag is restored.
        networkAgent.TeamIdAi = hackerId;
        // Under overlapping hacks the flag from before the first is the one to restore.
        if (hackCor == null) {
            protectBeforeHack = protector;
        }

        if (protectBeforeHack) {
            protector = false;
            protectableObjectTransform = null;
        }

        float passedTime = 0;

        while (passedTime < hackDuration) {
            passedTime += Time.deltaTime;
            yield return null;
        }

        protector = protectBeforeHack;
        networkAgent.TeamIdAi = 1000;
        hackCor = null;
    }

    #region Protector
    
    // Локальный запрос. Вернёт цель если нашёл и null если нет
    Transform findProtectableTarget() {
        // Picks the first player entry that has this unit's player id. Returns null when there is
        // no NetworkAgent or no such player.
        target = null;
        if (networkAgent == null) {
            return null;
        }
        myPlayerId = networkAgent.PlayerId;
        searchableCharacters = CharacterStats.searhableCharacters;

        for (int i = 0; i < searchableCharacters.Count; i++) {
            searchableCharacter = searchableCharacters[i];

            if (searchableCharacter.scTransform == myTransform) {
                continue;
            }
            if (!searchableCharacter.scIsPlayer) {
                continue;
            }
            if (searchableCharacter.scPlayerId == myPlayerId) {
                try {
                    // The unit goes to its formation slot from the player's DroneFormationHelper.
                    // If the helper returns null or throws, the player's own transform is used.
                    dph = searchableCharacter.GetComponent<ComponentFinder>().DroneFormationHelper();
                    target = dph.getFormationPosition(myTransform, healer);
                    if (target == null) {
                        target = searchableCharacter.scTransform;
                    }
                }
                catch {
                    target = searchableCharacter.scTransform;
                }
                break;
            }
        }

        return target;
    }
    #endregion

    #region Shooting

    /// <summary>
    /// Casts up to 100 units from the eye point. Sight counts only when the hit object's transform
    /// position is exactly the position passed in, so the ray must hit the object whose pivot is
    /// that point.
    /// </summary>
    bool CanSeeTarget(Vector3 targetPosition) {
        rayDirection = (targetPosition - eyePoint.position);
        if (Physics.Raycast(eyePoint.position, rayDirection, out hit, 100f, layerMask)) {
            if (hit.transform.position == targetPosition) {
                return true;
            }
            else {
                return false;
            }
        }
        else {
            return false;
        }
    }


    /// <summary>
    /// Forwards only changes to the WeaponManager, so calling it every frame does not restart
    /// firing.
    /// </summary>
    void StartFire(bool fire) {
        if(shooting == fire) {
            return;
        }
        shooting = fire;
        weaponManager.StartFire(fire);
    }

    /// <summary>
    /// Also the handler for ArmoryManager.OnSelectWeaponEvent. It refreshes shellSpeed, which the
    /// aim lead depends on.
    /// </summary>
    public void WeaponChange(int weaponNum) {
        weaponManager.WeaponChange(weaponNum);
        activeVeaponNum = weaponManager.ActiveWeaponNum;
        shellSpeed = weaponManager.ShellSpeed;
    }

    void SubscribeArmoryEvent(bool subScribe) {
        if (subScribe) {
            ArmoryManager.OnSelectWeaponEvent += WeaponChange;
        }
        else {
            ArmoryManager.OnSelectWeaponEvent -= WeaponChange;
        }
    }
    
    #endregion
    
    #region Enable - Disable

    /// <summary>
    /// Runs two frames after OnEnable. The twin-stick start rotation, the NetworkAgent and the
    /// control mode are read only then.
    /// </summary>
    IEnumerator findNetworkAgent() {
        yield return null;
        yield return null;

        if (lookControlTwinstick != null) {
            lookControlTwinstickStartRot = lookControlTwinstick.rotation;
            startRotationInitialized = true;
        }

        networkAgent = transform.GetComponent<NetworkAgent>();
        if (networkAgent != null) {
            localControl = networkAgent.LocalControl;
        } else {
            localControl = true;
        }

        if (localControl) {
            if (navMeshAgent != null) {
                NavMeshHit hit;
                // Moves the unit to the nearest NavMesh point within 500 units. It then disables
                // and re-enables the agent so the agent starts from the moved position.
                if (NavMesh.SamplePosition(gameObject.transform.position, out hit, 500, NavMesh.AllAreas)) {
                    gameObject.transform.position = hit.position;
                }
                else {
                    Debug.LogError("Could not find position on NavMesh!");
                }

                navMeshAgent.enabled = false;
                navMeshAgent.enabled = true;
                // A slowly turning agent also turns its weapon toward out-of-range targets.
                if (navMeshAgent.angularSpeed < 10) {
                    rotateToTargetNotInRange = true;
                }
            }
            StartCoroutine(ThinkCooldown());
            if (protector) {
                // A unit that starts as a protector applies the current DefenceMode setting
                // through SetDroneMode's ownership checks.
                SetDroneMode(DroneModeControl.DefenceMode);
            }
        }

        StartCoroutine(AimCooldown());

        var playerController = GetComponent<PlayerController>();
        // activeOnStart is true only when a PlayerController exists but is not active and enabled.
        // Only such units follow armory weapon selections.
        bool activeOnStart = ((playerController != null) && (!playerController.isActiveAndEnabled));
        weaponManager.InitializePlayerWeaponManager(localControl, false, activeOnStart);

        shellSpeed = weaponManager.ShellSpeed;

        if (activeOnStart) {
            SubscribeArmoryEvent(true);
        }
    }
    
    /// <summary>
    /// Resets targets and caches components and speeds each time the object is enabled. The weapon
    /// platform's start rotation is captured here for the out-of-range return.
    /// </summary>
    void OnEnable() {
        target = null;
        targetTransform = null;
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        if (navMeshAgent != null) {
            myMaxSpeed = navMeshAgent.speed;
            originalMovingSpeed = myMaxSpeed;
            regularMovingSpeed = myMaxSpeed;
        } else {
            myMaxSpeed = 0;
            originalMovingSpeed = 0;
            regularMovingSpeed = 0;
        }
        rotationSpeedFar = rotationSpeed;
        rotationSpeedClose = rotationSpeed * 2;
        rotationSpeedCorrect = rotationSpeedFar;
        cf = GetComponent<ComponentFinder>();
        weaponPlatform = cf.WeaponPlatform();
        battlePlatform = cf.BattlePlatform();
        eyePoint = cf.EyePoint();
        weaponManager = GetComponent<WeaponManager>();
        startRotation = weaponPlatform.transform.localRotation;
        targetTransform = null;
        canSeeTarget = false;
        maxCdTime = thinkCooldownTime;
        
        StartCoroutine(findNetworkAgent());

        // A zero stopRadius falls back to shootRadius.
        if (stopRadius == 0) {
            stopRadius = shootRadius;
        }

        // Long-range units keep a target for four calls between searches, and short-range ones for
        // two.
        maxFindNewTargetIterations = (shootRadius > 5f) ? 3 : 1;

        lookControl = cf.LookControlHorizontal;
        if (lookControl != null) {
            haveLookControl = true;
            lookControlTwinstick = cf.cameraPosTwinStick.parent;
        }
    }

    /// <summary>
    /// Disables the agent and clears targets so a re-enable starts fresh.
    /// </summary>
    void OnDisable() {
        if (navMeshAgent != null) {
            if (navMeshAgent.enabled) {
                navMeshAgent.enabled = false;
            }
        }
        targetTransform = null;
        protectableObjectTransform = null;
        // Stopping the coroutines also ends any hack in progress, so the team and protector flag
        // are restored as its end would.
        if (hackCor != null) {
            protector = protectBeforeHack;
            networkAgent.TeamIdAi = 1000;
            hackCor = null;
        }
        StopAllCoroutines();

        // Unsubscribes unconditionally, so it also runs for units that never subscribed.
        SubscribeArmoryEvent(false);
    }
    
    #endregion

}
