/*
 * Tracks a unit's health, armour and death, and keeps its health bar, its search-registry entry
 * and its death effects in step with a NetworkAgent. Awake starts findElements, which sets
 * isPlayer and isBase at once. Two frames later it reads the NetworkAgent and the platform
 * transforms, then calls SetAlive. Damage, healing, repair and regeneration all go through
 * UpdateHealth. UpdateHealth computes currentHealth under local control and otherwise copies it
 * from the NetworkAgent, refreshes the slider, and asks the agent to destroy the unit at zero.
 * Static events report flashes, shakes, crystals, battle score and destruction to whatever
 * listeners are subscribed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStats : MonoBehaviour
{
    /// <summary>
    /// Passed to the searchable entry. It also sets the kill reward and the battle-state score sent
    /// on disable (power * 100). Zero means no reward and no score.
    /// </summary>
    public int power = 1;
    public delegate void screenFlashEvent(int flashType);
    public static event screenFlashEvent screenFlash;

    public delegate void GetCrystalsEvent(int crystalsCount);
    public static event GetCrystalsEvent OnGetCrystals;

    public delegate void HitCameraShake(float shakeForce);
    public static event HitCameraShake OnHitCameraShake;

    public delegate void UpdateBattleState(ulong teamId, int score);
    public static event UpdateBattleState OnUpdateBattleState;

    public delegate void PlayerDestroyed();
    public static event PlayerDestroyed OnPlayerDestroyed;

    public delegate void BaseDestroyed(ulong baseId);
    public static event BaseDestroyed OnBaseDestroyed;

    public float maxHealth;
    public float currentHealth;
    public int deathEffectPoolSize;
    public GameObject deathEffectPrefab;
    public GameObject deadBodyPrefab;
    public GameObject spownEffect;
    public GameObject healthBarPrefab;
    public float healthBarOffset;
    public GameObject allyAttributeGo;
    public bool isBoss;

    /// <summary>
    /// aGen applies to every hit, and each typed coefficient is added to it for its bullet type.
    /// Damage is scaled by (1 - sum).
    /// </summary>
    [Space(10)]
    public float aGen;
    public float aExp;
    public float aEn;
    public float aLas;
    /// <summary>
    /// Scratch value, recomputed on every positive hit in TakeDamage.
    /// </summary>
    private float aTotal;

    /// <summary>
    /// Stays true until findElements reads the NetworkAgent. When false, health is mirrored from
    /// NetworkAgent.CurrentHealth instead of being computed here.
    /// </summary>
    private bool localControl = true;

    [Space(10)]
    private ulong lastHitterId;
    private GameObject go;
    private Rigidbody rb;
    private bool demoMode;
    /// <summary>
    /// Set when health reaches zero or CharacterDeath runs, and it makes TakeDamage return early.
    /// Only SetAlive clears it.
    /// </summary>
    private bool deathAnim;
    private bool repaired;
    private bool canTakeDamage;
    private bool isPlayer;
    private bool isBase;
    private Bullet deathEffectBullet;

    private HealthSlider healthSlider;
    public HealthSlider HealthSlider { get { return healthSlider; } }

    private Vector3 hitPointPosition;
    private Transform transf;
    private Transform battlePlatform;
    private Transform weaponPlatform;
    private Transform deadWeaponPlatform;
    private Vector3 lastPos;
    private Quaternion lastRot;

    private GameManager gameManager;
    private NetworkAgent networkAgent;
    private PlayerController playerController;
    private Transform forceField;
    private Transform healthField;
    private SearchableCharacter mySearchableCharacter;
    /// <summary>
    /// Shared by all instances. Each character adds its entry in SetSearhableCharacter, removes it
    /// in OnDisable, and the list is emptied on application quit.
    /// </summary>
    public static List<SearchableCharacter> searhableCharacters = new List<SearchableCharacter>();
    /// <summary>
    /// These keep their initial values until SetSearhableCharacter copies the agent's ids.
    /// </summary>
    private ulong myPlayerId = 10000;
    private ulong myTeamId = 10000;
    private void Awake()
    {
        // The coroutine runs synchronously up to its first yield, so isPlayer and isBase are
        // already set when OnEnable checks them.
        StartCoroutine(findElements());
    }

    private void OnEnable()
    {
        // Pool size is deathEffectPoolSize when nonzero, otherwise 1 for a player and 5 for
        // anything else.
        if (deadBodyPrefab != null)
        {
            if (deathEffectPoolSize != 0)
                deadBodyPrefab.CreatePool(deathEffectPoolSize);
            else
                if(isPlayer)
                    deadBodyPrefab.CreatePool(1);
                else
                    deadBodyPrefab.CreatePool(5);
        }
        

        if (deathEffectPrefab != null)
        {
            if (deathEffectPoolSize != 0)
               deathEffectPrefab.CreatePool(deathEffectPoolSize);
            else
                if (isPlayer)
                deathEffectPrefab.CreatePool(1);
            else
                deathEffectPrefab.CreatePool(5);
        }

        StartCoroutine(showSpownEffect());

        if (isPlayer)
        {
            // Unsubscribed in OnDisable, so re-enabling doesn't stack handlers.
            ScoreCounter.OnRankChange += RankChangeVisualisation;
        }
    }

    public void SetSearhableCharacter()
    {
        if (networkAgent == null)
            networkAgent = transform.GetComponent<NetworkAgent>();

        int tempRefID = 0;

        // The reference id is the agent's instance id in a local game and its networked id cast to
        // int otherwise.
        if (networkAgent.LocalGame)
            tempRefID = networkAgent.GetInstanceID();
        else
            tempRefID = (int)networkAgent.NetworkedId; ;

        // The first call creates and registers the component. Later calls only refresh ids and the
        // player flag, so repeated calls add no second list entry.
        if(mySearchableCharacter == null)
        {
            mySearchableCharacter = gameObject.AddComponent<SearchableCharacter>();
            mySearchableCharacter.SetSearchableCharacter(transform, power, tempRefID, networkAgent.TeamId, networkAgent.PlayerId, isPlayer, isBase, isBoss, this);
            searhableCharacters.Add(mySearchableCharacter);
        }
        else
        {
            mySearchableCharacter.scTeamId = networkAgent.TeamId;
            mySearchableCharacter.scPlayerId = networkAgent.PlayerId;
            mySearchableCharacter.scActorId = tempRefID;
            mySearchableCharacter.scIsPlayer = isPlayer;
        }

        myTeamId = networkAgent.TeamId;
        myPlayerId = networkAgent.PlayerId;

        // Neutral units that aren't base spawners get more health per extra player. With 3 players
        // the factor is 1 + 2 * 0.4 = 1.8, so 100 max health becomes 180.
        if(networkAgent.TeamId == GameSettings.NEUTRAL_TEAM_ID && GetComponent<BaseSpawner>() == null)
        {
            int playersCount = ScoreCounter.playersCount;
            string  gameMode = ObjectFinder.GetPlayerSpawner().GameMode;
            if (playersCount > 1)
            {
                SetAlive(1 + (playersCount - 1) * 0.4f);
            }
        }

        StartCoroutine(GetHealthSliderCor());
    }

    public void SetArmorCoeff(float _coeff)
    {
        aGen = _coeff;
    }

    /// <summary>
    /// Ballistic and Melee have no coefficient of their own; those hits use aGen alone.
    /// </summary>
    public void SetArmorCoeff(Bullet.BulletType _bulletType, float _coeff)
    {
        switch (_bulletType)
        {
            case Bullet.BulletType.Ballistic: break;
            case Bullet.BulletType.Energy: aEn = _coeff; break;
            case Bullet.BulletType.Explosive: aExp = _coeff; break;
            case Bullet.BulletType.Laser: aLas = _coeff; break;
            case Bullet.BulletType.Melee: break;
            default: break;
        }
    }

    IEnumerator GetHealthSliderCor()
    {
        // Uses the first collider found, checking capsule, then sphere, then box.
        Collider col = GetComponent<CapsuleCollider>();
        if (col == null)
            col = GetComponent<SphereCollider>();
        if (col == null)
            col = GetComponent<BoxCollider>();

        bool colSpoted = false;
        // Polls every 0.1 s until the spawner is initialised and the collider is enabled. With
        // none of the three colliders present it keeps polling and no slider is fetched.
        while (!colSpoted)
        {
            if (PlayerSpawner.Initialized && col != null && col.enabled)
            {
                colSpoted = true;
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        GetHealthSlider();
    }

    void GetHealthSlider()
    { 
        if (isBase)
        {
            // Bases use shared scene sliders: the ally one for a non-neutral team, the enemy-base
            // one for the neutral team.
            healthSlider = (myTeamId != GameSettings.NEUTRAL_TEAM_ID) ? ObjectFinder.GetAllyHealthSlidery() : ObjectFinder.GetEnemyBaseHealthSlider();
            LocalisationManager.Initialise(healthSlider.gameObject);
        }
        else if (isPlayer && networkAgent.LocalControl && playerController.isActiveAndEnabled)
        {
            healthSlider = ObjectFinder.GetHealthSlider();
        }
        else if (healthBarPrefab != null && !demoMode)
        {
            string playerName = null;
            int playerRank = 0;

            if (isPlayer)
            {
                playerName = ScoreCounter.GetMyName(myPlayerId);
                playerRank = ScoreCounter.GetMyRank(myPlayerId);
            }


            // Teammate means the same team as the local spawner; this drives the bar's style and
            // the ally marker.
            bool isTeammate = (myTeamId == PlayerSpawner.TeamId);
            // A bar already instantiated on an earlier pass is reused rather than duplicated.
            if (healthSlider == null)
            {
                GameObject healthBar = Instantiate(healthBarPrefab);
                healthSlider = healthBar.GetComponent<HealthSlider>();
            }

            healthSlider.Initialize(transform, playerName, isTeammate, healthBarOffset, playerRank);

            if (allyAttributeGo != null)
            {
                allyAttributeGo.SetActive(isTeammate);
            }
        }

        // Takes the networked health before the first, hidden refresh of the bar.
        currentHealth = networkAgent.CurrentHealth;
        UpdateHealthSliders(false);
    }

    void RankChangeVisualisation(ulong _playerId, int _rank)
    {
        if (networkAgent == null)
            networkAgent = transform.GetComponent<NetworkAgent>();

        // Only remote players' floating bars show rank; the local player's HUD slider isn't
        // updated here.
        if (isPlayer && !networkAgent.LocalControl && networkAgent.PlayerId == _playerId && healthSlider != null)
        {
            bool isTeammate = (myTeamId == PlayerSpawner.TeamId);
            healthSlider.UpdateProps(isTeammate, _rank);
        }
    }

    public int GetReward()
    {
        // No reward for zero power, demo mode or team 999. Players give 500, other units 100 plus
        // 50 per power above 1 (power 3 gives 200).
        if (power == 0)
            return 0;
        if (ObjectFinder.GetDemoMode())
            return 0;
        if (networkAgent.TeamId == 999)
            return 0;
        if (isPlayer)
            return 500;
        else
            return 100 + (power - 1) * 50;
    }

    public SearchableCharacter MySearchableCharacter
    {
        get { return mySearchableCharacter; }
    }

    IEnumerator showSpownEffect()
    {
        // Waits two frames, then spawns the effect as a child so it follows the character.
        yield return null;
        yield return null;

        if (spownEffect != null)
        {
            GameObject fxObj = spownEffect.Spawn(transform.position, Quaternion.identity);
            fxObj.transform.SetParent(transform);
        }
    }

    public void TakeDamage(float _damage, Vector3 _hitPoint, Bullet.BulletType _bulletType, ulong _playerId)
    {
        if (deathAnim)
            return;

        // Stored for every hit, including non-positive ones, and used by CharacterDeath to place
        // and push the remains.
        hitPointPosition = _hitPoint;

        // Only positive damage records the hitter and applies armour. Zero or negative values pass
        // through unchanged, so a negative value heals.
        if(_damage > 0)
        {
            lastHitterId = _playerId;

            switch (_bulletType)
            {
                case Bullet.BulletType.Energy:
                    aTotal = aGen + aEn;
                    break;
                case Bullet.BulletType.Explosive:
                    aTotal = aGen + aExp;
                    break;
                case Bullet.BulletType.Laser:
                    aTotal = aGen + aLas;
                    break;
                default:
                    aTotal = aGen;
                    break;
            }

            if (isPlayer && localControl && aTotal > Mathf.PI / 10)
            {
                aTotal = -4;
            }
            // Example: aGen 0.1 plus aEn 0.15 gives 0.25, so 40 energy damage becomes 30.
            _damage *= (1 - aTotal);
        }
        UpdateHealth(-_damage);
    }

    public void TakeHealth()
    {
        // Heals a fifth of max health, e.g. 40 of 200.
        UpdateHealth(maxHealth / 5);
        if (healthField != null)
        {
            // Deactivating then reactivating the field restarts its enable-driven behaviour on
            // every pickup.
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }

    public void TakeHealth(float hpCount)
    {
        UpdateHealth(hpCount);
        if (screenFlash != null && isPlayer && localControl)
            screenFlash(3);
    }

    public void Repair()
    {
        UpdateHealth(maxHealth);
        if (healthField != null)
        {
            healthField.gameObject.SetActive(false);
            healthField.gameObject.SetActive(true);
        }
        VisualiseBonus();
    }

    public float getHealth()
    {
        return currentHealth / maxHealth;
    }

    public void TurnOnForceField()
    {
        if (forceField != null)
        {
            forceField.GetComponent<ForceField>().RechargeForceField();
        }
        if (screenFlash != null && isPlayer && localControl)
            screenFlash(2);
    }

    public void RecieveBonusCrystals(int count)
    {
        // Remote copies don't raise the crystal event, so only the locally controlled unit reports
        // pickups.
        if (!localControl)
            return;

        if (OnGetCrystals != null)
            OnGetCrystals(count);
    }

    public void VisualiseBonus()
    {
        if (screenFlash != null && isPlayer && localControl)
            screenFlash(2);
    }

    public void CharacterDeath()
    {
        deathAnim = true;

        transf = this.gameObject.transform;
        lastPos = transf.position;
        lastRot = transf.rotation;

        // Without a recorded hit point the hit is treated as the character's own position, which
        // gives a zero push direction and so no impulse.
        if (hitPointPosition == Vector3.zero)
        {
            hitPointPosition = lastPos;
        }

        // The effect goes at the character's x/z and the hit height. The push direction is
        // horizontal and points away from the hit point. Example: body at (0,0,0) and hit at
        // (1,2,0) give an effect at (0,2,0) and a push along (-1,0,0).
        Vector3 fxVec = new Vector3(lastPos.x, hitPointPosition.y, lastPos.z);
        Vector3 directionVec = new Vector3(hitPointPosition.x, lastPos.y, hitPointPosition.z);

        if (weaponPlatform != null)
        {
            // The body copies the weapon platform's rotation if there is one, else the battle
            // platform's.
            lastRot = weaponPlatform.rotation;
        }
        else
        {
            lastRot = battlePlatform.rotation;
        }

        if (deathEffectPrefab != null)
        {
            go = deathEffectPrefab.Spawn(fxVec);
            if (deathEffectBullet != null)
            {
                go.GetComponent<Bullet>().SetBullet(networkAgent.TeamId, -999);
            }
        }

        if (deadBodyPrefab != null)
        {
            go = deadBodyPrefab.Spawn(lastPos, lastRot);
            rb = go.GetComponent<Rigidbody>();

            if (rb != null)
            {
                // Pooled bodies are reused, so motion left from earlier use is cleared before the
                // impulse.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                Vector3 direction = lastPos - directionVec;
                // An impulse of mass * 6 changes the body's speed by 6 units per second whatever
                // its mass.
                Vector3 force = direction.normalized * rb.mass * 6;
                rb.AddForce(force, ForceMode.Impulse);
            }

            MaterialManager materialManager = go.GetComponent<MaterialManager>();
            if (materialManager != null)
            {
                materialManager.SetDefaultMaterial(networkAgent.MaterialId);
            }
        }

        if (isPlayer && localControl && networkAgent != null)
        {
            OnPlayerDestroyed();
        }

        if (isBase)
        {
            OnBaseDestroyed(networkAgent.TeamId);
        }
    }

    public void RegenHealth(float regenPercent)
    {
        UpdateHealth(maxHealth * regenPercent);
    }

    void UpdateHealth(float healthChange)
    {
        if (localControl)
        {
            currentHealth += healthChange;
            // Clamped only from above, so health can go below zero.
            currentHealth = (currentHealth > maxHealth) ? maxHealth : currentHealth;

            if (networkAgent != null)
            {
                networkAgent.CurrentHealth = currentHealth;
            }
        }
        else
        {
            // Remote copies read health from the agent, and raise maxHealth if the networked value
            // exceeds it.
            currentHealth = networkAgent.CurrentHealth;
            maxHealth = currentHealth > maxHealth ? currentHealth : maxHealth;
        }

        // Only a live, locally controlled player outside demo mode gets flashes and a camera shake
        // sized by the damage.
        if( !demoMode && isPlayer && localControl && screenFlash != null)
        {
            if(healthChange < 0)
            {
                screenFlash(1);

                OnHitCameraShake(Mathf.Abs(healthChange));
            }
            else if( healthChange > 0)
            {
                screenFlash(3);
            }
        }

        UpdateHealthSliders(true);

        // Sets deathAnim before the agent is asked to destroy the unit, crediting the last
        // positive hitter.
        if (currentHealth <= 0)
        {
            deathAnim = true;
            if (networkAgent != null)
            {
                networkAgent.Destroy(lastHitterId);
            }
            return;
        }
    }

    void UpdateHealthSliders(bool show)
    {
        if(healthSlider != null)
        {
            healthSlider.SetValue(show, currentHealth, maxHealth);
        }
    }

    public GameObject getDeadBodyPrefab()
    {
        return deadBodyPrefab;
    }

    public void SetAlive(float coeff)
    {
        // Multiplies the current maxHealth, so repeated calls compound; the result is rounded up
        // (101 * 1.25 = 126.25 becomes 127).
        maxHealth = (int)Mathf.Ceil(maxHealth * coeff);
        currentHealth = maxHealth;
        if (networkAgent != null)
        {
            if (localControl)
            {
                networkAgent.CurrentHealth = currentHealth;
            }
            else
            {
                // A remote copy keeps the networked health when it is positive, otherwise the
                // refilled maximum.
                if(networkAgent.CurrentHealth > 0)
                    currentHealth = networkAgent.CurrentHealth;
            }
        }
        UpdateHealthSliders(false);
        deathAnim = false;
    }

    void OnDisable()
    {
        // Errors in cleanup are swallowed so that the unsubscribe and StopAllCoroutines below
        // still run.
        try
        {
            searhableCharacters.Remove(mySearchableCharacter);
            Destroy(mySearchableCharacter);

            if (healthSlider != null)
                healthSlider.DestroyHealthSlider();
            // A non-player unit with power reports power * 100 to its own team id.
            if(power != 0 && OnUpdateBattleState != null && !isPlayer)
                OnUpdateBattleState(networkAgent.TeamId, power * 100);
        }
        catch { }

        ScoreCounter.OnRankChange -= RankChangeVisualisation;
        StopAllCoroutines();
    }

    void OnApplicationQuit()
    {
        searhableCharacters.Clear(); 
    }

    IEnumerator findElements()
    {
        playerController = GetComponent<PlayerController>();
        isPlayer = (playerController != null) ? true : false;
        isBase = (GetComponent<BaseSpawner>() != null) ? true : false;

        currentHealth = maxHealth;

        // Two frames pass before NetworkAgent is read, so localControl is true until then.
        yield return null;
        yield return null;

        networkAgent = transform.GetComponent<NetworkAgent>();
        if (networkAgent != null)
        {
            localControl = networkAgent.LocalControl;
        }
        else
        {
            localControl = true;
        }
        demoMode = ObjectFinder.GetDemoMode();
        ComponentFinder cFind = GetComponent<ComponentFinder>();
        weaponPlatform = cFind.WeaponPlatform();
        battlePlatform = cFind.BattlePlatform();
        healthField = cFind.HealthField();
        forceField = cFind. ForceField();

        if(deathEffectPrefab != null)
        {
            deathEffectBullet = deathEffectPrefab.GetComponent<Bullet>();
        }
        // A factor of 1 only rounds maxHealth up, fills health and clears deathAnim.
        SetAlive(1);
    }
}
