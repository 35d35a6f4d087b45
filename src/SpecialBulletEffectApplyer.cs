using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Shows frost, fire and healing effects on the character it is attached to and, on the owning side
/// only, applies slowdown and burn damage.
/// </summary>
public class SpecialBulletEffectApplyer : MonoBehaviour {
    public GameObject iceCubePrefab;            // prefab of ice cube hit effect
    public GameObject fireEffectPrefab;         // prefab of fire hit effect
    public GameObject healingEffectPrefab;      // prefab of healing hit effect

    private GameObject spawnedIceCube;          // spawned ice cube hit effect object
    private GameObject spawnedFireEffect;       // spawned fire hit effect object
    private GameObject spawnedHealingEffect;    // spawned healing hit effect object

    private NetworkAgent networkAgent;          // network agent attached to this object
    private PlayerController playerController;  // player controller attached to this object (if present)
    private Ai ai;                              // AI attached to this object (if present)
    private NavMeshAgent navMeshAgent;          // navmesh attached to this object (if present)
    private CharacterStats characterStats;      // character stats attached to this object (if present)
    private HitEffect hitEffectFreeze;          // freeze hit effect component
    private HitEffect hitEffectFire;            // fire hit effect component
    private HitEffect hitEffectHeal;            // healing hit effect component
    private float freezeTime;                   // how much time to freeze the character
    private bool frostCorRunning;               // is freezing coroutine currently running?
    private float fireTime;                     // how much time to burn the character
    private float fireCooldown;                 // time since the last burning damage was applied
    private bool fireCorRunning;                // is burning coroutine currently running?
    private bool isPlayer;                      // is this the player?
    private Coroutine freezeCor;                 // coroutine for applying frost
    private Coroutine fireCor;                   // coroutine for applying fire

    private void Start() {
        networkAgent = GetComponent<NetworkAgent>();
        playerController = GetComponent<PlayerController>();
        characterStats = GetComponent<CharacterStats>();
        ai = GetComponent<Ai>();
        navMeshAgent = GetComponent<NavMeshAgent>();

        // A disabled PlayerController counts as AI, so freezing then uses the NavMeshAgent and Ai
        // speeds.
        if (playerController != null && playerController.isActiveAndEnabled) {
            isPlayer = true;
        }
    }

    private void OnDisable() {
        if (freezeCor != null) {
            StopCoroutine(freezeCor);
        }

        if (fireCor != null) {
            StopCoroutine(fireCor);
        }

        StopAllCoroutines();

        // The stopped coroutines never reach their ends, so the speed and flags are restored here.
        if (frostCorRunning) {
            if (isPlayer) {
                playerController.PlayerSpeed = playerController.MaxSpeed;
            } else {
                navMeshAgent.speed = ai.MaxSpeed;
            }
        }
        frostCorRunning = false;
        fireCorRunning = false;
    }

    // applies a special bullet effect
    public void ApplyEffect(Bullet.BulletSpecialEffect effectType, float effectPower, float effectTime,
        ulong playerId) {
        switch (effectType) {
            case Bullet.BulletSpecialEffect.Frost:
                Freeze(effectPower, effectTime);
                break;
            case Bullet.BulletSpecialEffect.Fire:
                Fire(effectPower, effectTime, playerId);
                break;
            case Bullet.BulletSpecialEffect.Healing:
                Heal(effectPower, effectTime);
                break;
        }
    }

    // controls application of healing effect
    private void Heal(float effectPower, float effectTime) {
        if (healingEffectPrefab == null) {
            return;
        }

        // Repeated heals reuse the spawned effect and only recharge it, so at most one healing
        // effect exists at a time.
        if (spawnedHealingEffect == null) {
            // setup hit effect
            spawnedHealingEffect = healingEffectPrefab.Spawn(transform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
            spawnedHealingEffect.transform.SetParent(transform);
            hitEffectHeal = spawnedHealingEffect.GetComponent<HitEffect>();
            hitEffectHeal.maxLifeTime = effectTime;
        } else {
            hitEffectHeal.Recharge();
            hitEffectHeal.maxLifeTime = effectTime;
        }
    }

    // controls application of freeze (frost) effect
    private void Freeze(float effectPower, float effectTime) {
        // setup hit effect
        if (spawnedIceCube == null || !spawnedIceCube.activeSelf) {
            spawnedIceCube = iceCubePrefab.Spawn(transform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
            spawnedIceCube.transform.SetParent(transform);
            hitEffectFreeze = spawnedIceCube.GetComponent<HitEffect>();
            hitEffectFreeze.maxLifeTime = effectTime;
        } else {
            hitEffectFreeze.Recharge();
            hitEffectFreeze.maxLifeTime = effectTime;
        }

        // controls freeze coroutine only on the local (owner's) side in order not to mess up the freeze time
        if (networkAgent.LocalControl) {
            // A repeat hit only restarts the timer; power and duration stay those of the first hit
            // until that freeze ends.
            if (frostCorRunning) {
                freezeTime = 0;
            } else {
                freezeCor = StartCoroutine(FreezeCor(effectPower, effectTime));
            }
        }
    }

    // coroutine for controlling freeze effect
    private IEnumerator FreezeCor(float freezePower, float freezeDuration) {
        frostCorRunning = true;
        
        if (isPlayer) {
            // freezePower is a fraction of max speed: 0.4 leaves 60 %, and 1 stops the character.
            playerController.PlayerSpeed = playerController.MaxSpeed * (1 - freezePower);
        } else {
            navMeshAgent.speed = ai.MaxSpeed * (1 - freezePower);
        }

        freezeTime = 0;

        while (freezeTime < freezeDuration) {
            freezeTime += Time.deltaTime;
            yield return null;
        }

        if (isPlayer) {
            playerController.PlayerSpeed = playerController.MaxSpeed;
        } else {
            navMeshAgent.speed = ai.MaxSpeed;
        }
        
        frostCorRunning = false;
    }

    // controls application of fire effect
    private void Fire(float effectPower, float effectTime, ulong playerId) {
        // setup hit effect
        if (spawnedFireEffect == null) {
            spawnedFireEffect = fireEffectPrefab.Spawn(transform.position, Quaternion.identity);
            spawnedFireEffect.transform.SetParent(transform);
            hitEffectFire = spawnedFireEffect.GetComponent<HitEffect>();
            hitEffectFire.maxLifeTime = effectTime;
        } else {
            hitEffectFire.Recharge();
            hitEffectFire.maxLifeTime = effectTime;
        }

        if (networkAgent.LocalControl) {
            // controls burning coroutine only on the local (owner's) side in order not to mess up the burning time
            if (fireCorRunning) {
                fireTime = 0;
                fireCooldown = 0;
            } else {
                fireCor = StartCoroutine(FireCor(effectPower, effectTime, playerId));
            }
        }
    }

    // coroutine for controlling the burning effect
    private IEnumerator FireCor(float firePower, float fireDuration, ulong playerId) {
        fireCorRunning = true;
        fireTime = 0;
        fireCooldown = 0;

        while (fireTime < fireDuration) {
            fireTime += Time.deltaTime;
            fireCooldown += Time.deltaTime;

            // Damage ticks every fireDuration / 3.5 s; with 7 s that is every 2 s, giving three
            // hits since the fourth interval would end at 8 s.
            if (fireCooldown > fireDuration / 3.5f) {
                fireCooldown = 0;
                // Damage is credited to playerId so the burning attacker gets the hit.
                characterStats.TakeDamage(firePower, Vector3.zero, Bullet.BulletType.Explosive, playerId);
            }

            yield return null;
        }

        fireCorRunning = false;
    }
}
