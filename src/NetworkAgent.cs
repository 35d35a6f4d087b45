/*
 * Holds one character's network state: health, ids, weapon-platform metrics and force-field links,
 * many marked [NetSync] so they stay in step across peers. It also sends and receives RPCs for
 * shooting, abilities, materials, identity and death. OnEnable caches sibling components and
 * starts timed coroutines, and NetworkStart then settles local control and re-sends the owner's
 * material and identity. The identity is applied once, by SetCharacter, SetCharacterRPC or a
 * two-second fallback. Destroy handles death: bonuses, the death announcement, then removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeardedManStudios.Network;

public class NetworkAgent : NetworkedMonoBehavior
{
    public ForceFieldNetworked ForceFieldNetworked
    {
        get
        {
            return forceFieldNetworked;
        }
        set 
        {
            forceFieldNetworked = value;
        }
    }

    public ForceFieldSimple ForceFieldSimple
    {
        get
        {
            return forceFieldSimple;
        }
        set
        {
            forceFieldSimple = value;
        }
    }

    public int MaterialId
    {
        get
        {
            return materialId;
        }
    }

    public float CurrentHealth
    {
        get
        {
            return currentHealth;
        }
        set
        {
            currentHealth = value;
        }
    }

    public Quaternion WeaponPlatformRotation
    {
        get
        {
            return weaponPlatformRotation;
        }
        set
        {
            weaponPlatformRotation = value;
        }
    }

    public Quaternion BattlePlatformRotation
    {
        get
        {
            return battlePlatformRotation;
        }
        set
        {
            battlePlatformRotation = value;
        }
    }

    public float LinearMovingSpeed
    {
        get
        {
            return linearMovingSpeed;
        }
        set
        {
            linearMovingSpeed = value;
        }
    }

    public float WpRotAngle
    {
        get
        {
            return wpRotAngle;
        }
        set
        {
            wpRotAngle = value;
        }
    }

    public float WpRotSpeed
    {
        get
        {
            return wpRotSpeed;
        }
        set
        {
            wpRotSpeed = value;
        }
    }

    public int ActiveVeaponNum
    {
        get
        {
            return activeVeaponNum;
        }
        set 
        {
            activeVeaponNum = value;
        }
    }

    public float ForceFieldScale
    {
        get
        {
            return forceFieldScale;
        }
        set
        {
            forceFieldScale = value;
        }
    }
            
    public bool LocalControl
    {
        get
        {
            return localControl;
        }
    }

    public bool LocalGame
    {
        get
        {
            return localGame;
        }
    }
    
    public ulong PlayerId
    {
        get
        {
            return playerId;
        }
        set
        {
            playerId = value;
        }
    }

    public ulong TeamId
    {
        get
        {
            return teamId;
        }
    }

    /// <summary>
    /// Returns teamIdAi once it has been assigned, and falls back to teamId while it still holds
    /// its initial 1000.
    /// </summary>
    public ulong TeamIdAi
    {
        get
        {
            if (teamIdAi == 1000) return teamId; //for AI
            else return teamIdAi;
        }
        set
        {
            teamIdAi = value;
        }
    }
    
    ulong teamIdAi = 1000;

    GameObject prefab;

    [NetSync]
    Quaternion weaponPlatformRotation = Quaternion.identity;
    [NetSync]
    Quaternion battlePlatformRotation = Quaternion.identity;
    [NetSync]
    float forceFieldScale = 1f;
    /// <summary>
    /// 10000 in playerId and teamId is treated as not yet assigned. Broadcasts only happen when
    /// both ids differ from it, and the fallback coroutine replaces it with the neutral id.
    /// </summary>
    [SerializeField]
    [NetSync(NetSync.Interpolate.False)]
    ulong playerId = 10000;
    [SerializeField]
    [NetSync(NetSync.Interpolate.False)]
    ulong teamId = 10000;

    CharacterStats characterStats;
    PlayerController playerController;
    WeaponManager weaponManager;
    AbilitiesManager abilitiesManager;
    MaterialManager materialManager;

    bool localControl;
    bool localGame;
    bool droneSetProtector;

    [NetSync(NetSync.Interpolate.False)]
    float currentHealth;

    int materialId;

    [NetSync(NetSync.Interpolate.False)]
    float linearMovingSpeed;
    [NetSync(NetSync.Interpolate.False)]
    float wpRotAngle;
    [NetSync(NetSync.Interpolate.False)]
    float wpRotSpeed;

    [SerializeField]
    [NetSync(NetSync.Interpolate.False)]
    int activeVeaponNum;
    [NetSync(NetSync.Interpolate.False)]
    bool shooting;

    [NetSync(NetSync.Interpolate.False)]
    bool bonusSpawned;

    bool isDead;
    /// <summary>
    /// Set once the identity has been applied; SetCharacter and SetCharacterRPC both return early
    /// after that, so the first one to run wins.
    /// </summary>
    bool characterIsSettedUp;

    Coroutine setSearchableCharacterAuto;

    ForceFieldNetworked forceFieldNetworked;
    ForceFieldSimple forceFieldSimple;

    /// <summary>
    /// Runs on each enable: starts the control check, the identity fallback and the ghost check,
    /// caches components, and resets health and death state. CharacterStats is read for maxHealth,
    /// so it must be present.
    /// </summary>
    void OnEnable()
    {
        StartCoroutine(getControlStatus());

        characterStats = GetComponent<CharacterStats>();
        playerController = GetComponent<PlayerController>();
        materialManager = GetComponent<MaterialManager>();
        weaponManager = GetComponent<WeaponManager>();

        bonusSpawned = false;
        setSearchableCharacterAuto = StartCoroutine(SetSearchableCharacterAuto());

        StartCoroutine(ClearGhost());

        currentHealth = characterStats.maxHealth;

        isDead = false;
        if (playerController == null)       // if enemy is ai
        {
            lerpT = 0.2f;
        }
        else        // if enemy is player or myself
        {
            lerpT = 0.25f;
        }
        // With no primary socket the game is local, so this object is controlled here straight
        // away.
        if (Networking.PrimarySocket == null)       //local game
        {
            localControl = true;
            localGame = true;
        }
    }

    /// <summary>
    /// Grants local control to the owner or in a local game. In a networked game the server
    /// announces the connection to all peers, and the owner re-sends its material and identity
    /// buffered, so peers that join later get them too.
    /// </summary>
    protected override void NetworkStart()
    {
        base.NetworkStart();

        if (IsOwner || Networking.PrimarySocket == null) localControl = true;

        if (Networking.PrimarySocket == null) localGame = true;

        if (Networking.PrimarySocket != null)        //if non-localGame
        {
            if (OwningNetWorker.IsServer)
            {
                RPC("IAmConnected", NetworkReceivers.All);
            }

            if (IsOwner && materialManager != null)     //if anybody join after lobby
            {
                materialId = MaterialCollectionManager.GetActiveMaterialSetId();
                if (materialId != 0)
                {
                    RPC("SetParams", NetworkReceivers.OthersBuffered, materialId, 0);
                }

                if (PlayerId != 10000 && TeamId != 10000)
                {
                    RPC("SetCharacterRPC", NetworkReceivers.OthersBuffered, PlayerId, TeamId);
                }
            }
        }
    }

    [BRPC]
    public void IAmConnected()
    {
        if (playerController != null) playerController.MoveForward();
    }

    [BRPC]
    public void SetParams(int matId, int stuffId)
    {
        if (materialManager != null)
        {
            materialManager.SetDefaultMaterial(matId);
            materialId = matId;
        }
    }

    [BRPC]
    public void TurnOnForceField()
    {
        if (characterStats != null)
        {
            characterStats.TurnOnForceField();
        }
    }

    public void SetMyMaterial()
    {
        if (materialManager == null) return;
        materialId = MaterialCollectionManager.GetActiveMaterialSetId();
        if (materialManager != null)     //if setting after player spawn
        {
            materialManager.SetDefaultMaterial(MaterialCollectionManager.GetActiveMaterialSetId());
        }
    }

    /// <summary>
    /// Only the owner in a networked game sends this, and only to other peers, which pass it to
    /// their WeaponManager through ShootRPC.
    /// </summary>
    public void SendShootRPC(int weaponIndex, Quaternion dir, Vector3 pos)
    {
        if (!IsOwner || LocalGame) return;
        RPC("ShootRPC", NetworkReceivers.Others, weaponIndex, dir, pos);
    }

    public void SendAbilityRPC(int _abilityType, int _abilityId)
    {
        if (!IsOwner || LocalGame) return;
        RPC("AbilityRPC", NetworkReceivers.Others, _abilityType, _abilityId);
    }

    [BRPC]
    public void ShootRPC(int weaponIndex, Quaternion dir, Vector3 pos)
    {
        if (weaponManager != null) weaponManager.ShootRPC(weaponIndex, dir, pos);
    }

    [BRPC]
    public void AbilityRPC(int _abilityType, int abilityId)
    {
        // The AbilitiesManager is fetched on first use; if there is none, the ability is ignored.
        if (abilitiesManager == null) abilitiesManager = GetComponent<AbilitiesManager>();

        if (abilitiesManager != null) abilitiesManager.UseAbility(_abilityType, abilityId);
    }

    /// <summary>
    /// Applies the ids once, makes the character searchable, lets attached force fields recheck
    /// local control, schedules the identity broadcast and cancels the fallback coroutine.
    /// </summary>
    public void SetCharacter(ulong newPlayerId, ulong newTeamId)
    {
        if (characterIsSettedUp) return;

        playerId = newPlayerId;
        teamId = newTeamId;


        characterStats.SetSearhableCharacter();

        if (ForceFieldNetworked != null) forceFieldNetworked.CheckLocalControl();

        if (ForceFieldSimple != null) forceFieldSimple.CheckLocalControl();

        StartCoroutine(SetCharacterNetworkCor());
        if (setSearchableCharacterAuto != null) StopCoroutine(setSearchableCharacterAuto);

        characterIsSettedUp = true;
    }

    /// <summary>
    /// Waits 1.2 seconds in total; then only the owner with both ids assigned broadcasts them,
    /// buffered for later joiners.
    /// </summary>
    IEnumerator SetCharacterNetworkCor()
    {
        yield return new WaitForSeconds(0.6f);          //without this line on ai character there is nothing

        yield return new WaitForSeconds(0.6f);

        if (IsOwner && playerId != 10000 && teamId != 10000)
        {
            RPC("SetCharacterRPC", NetworkReceivers.OthersBuffered, PlayerId, TeamId);
        }
    }

    /// <summary>
    /// Does the same steps as SetCharacter for ids received from the owner, but does not start
    /// SetCharacterNetworkCor, so a receiving peer does not broadcast them again.
    /// </summary>
    [BRPC]
    public void SetCharacterRPC(ulong newPlayerId, ulong newTeamId)
    {
        if (characterIsSettedUp) return;

        playerId = newPlayerId;
        teamId = newTeamId;

        characterStats.SetSearhableCharacter();

        if (ForceFieldNetworked != null) forceFieldNetworked.CheckLocalControl();
        if (ForceFieldSimple != null) forceFieldSimple.CheckLocalControl();

        if (setSearchableCharacterAuto != null) StopCoroutine(setSearchableCharacterAuto);

        characterIsSettedUp = true;
    }

    /// <summary>
    /// Fallback after two seconds: if both ids are unset, both become the neutral id; otherwise the
    /// current ids are applied.
    /// </summary>
    IEnumerator SetSearchableCharacterAuto()
    {
        yield return new WaitForSeconds(2f);

        if (playerId == 10000 && teamId == 10000)
        {
            SetCharacter(GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
        }
        else
        {
            SetCharacter(playerId, teamId);
        }
    }

    /// <summary>
    /// Rechecks ownership a quarter second after enabling; it can only turn localControl on.
    /// </summary>
    IEnumerator getControlStatus()
    {
        yield return new WaitForSeconds(0.25f);

        if (IsOwner || Networking.PrimarySocket == null) localControl = true;
    }

    private void WeaponNumChanged()
    {
        if (!IsOwner) playerController.WeaponChange(activeVeaponNum);
    }

    #region spawn

    /// <summary>
    /// Only the locally controlled object spawns. The prefab loaded from Resources/NetworkPrefabs
    /// is cached and reloaded only when a different name is asked for.
    /// </summary>
    public void ClientSpawn(string prefabName, bool setProtector, Vector3 pos, Quaternion rot)
    {
        if (!localControl) return;

        if (prefab == null || prefab.name != prefabName)
            prefab = (GameObject)Resources.Load("NetworkPrefabs/" + prefabName, typeof(GameObject));

        // A networked spawn is buffered for all peers and set up in OnSpawn. setProtector is kept
        // in a field because that callback only receives the new object.
        if (!localGame)
        {
            droneSetProtector = setProtector;
            Networking.Instantiate(prefab, pos, rot, NetworkReceivers.AllBuffered, OnSpawn);
        }   
        else
        {
            // Local spawn: the clone gets this object's tag, player and team ids and the local
            // material, and any Ai on it gets the protector flag.
            GameObject clone = Object.Instantiate(prefab, pos, rot);

            NetworkAgent newNetwordMagentAgent = clone.GetComponent<NetworkAgent>();
            if (newNetwordMagentAgent != null)
            {                
                clone.transform.tag = this.tag;
                newNetwordMagentAgent.SetCharacter(PlayerId, TeamId);
                newNetwordMagentAgent.SetMyMaterial();
            }
            Ai ai = clone.GetComponent<Ai>();
            if (ai != null)
            {
                ai.Protector = setProtector;
            }
        }
    }

    /// <summary>
    /// Does the same setup as the local branch of ClientSpawn, using droneSetProtector from the
    /// last ClientSpawn call.
    /// </summary>
    private void OnSpawn(SimpleNetworkedMonoBehavior newObject)
    {
        NetworkAgent newNetwordMagentAgent = newObject.GetComponent<NetworkAgent>();
        if(newNetwordMagentAgent != null)
        {
            newObject.transform.tag = this.tag;
            newNetwordMagentAgent.SetCharacter(PlayerId, TeamId);
            newNetwordMagentAgent.SetMyMaterial();
        }
        Ai newAi = newObject.GetComponent<Ai>();
        if (newAi != null)
        {
            newAi.Protector = droneSetProtector;
        }
    }
    #endregion

    #region death

    /// <summary>
    /// isDead makes this run once. If the killer id matches PlayerSpawner.TeamId, a positive reward
    /// is added as experience; player-controlled objects in networked games also update kill
    /// messages and scores.
    /// </summary>
    [BRPC]
    public void CharacterDeath(ulong hitmanId)
    {
        if (isDead) return;

        isDead = true;

        if (characterStats != null)
        {
            if (hitmanId == PlayerSpawner.TeamId)
            {
                int reward = characterStats.GetReward();
                if(reward > 0) CrystalsManager.ChangeExperienceCount(reward);
            }
                
            characterStats.CharacterDeath();
        }

        if (playerController != null && !LocalGame)
        {
            UpdateScores(hitmanId);
        }

        isDead = true;
    }

    /// <summary>
    /// Steps run in order: bonuses, the death call (broadcast by the owner, run locally otherwise),
    /// then network destruction. Each step has its own try/catch so a failure does not skip the
    /// later ones.
    /// </summary>
    public void Destroy(ulong hitmanId)
    {
        try
        {
            SpawnBonus();
        }
        catch
        {
            Debug.Log("error on bonus spawn");
        }

        try
        {
            if (IsOwner) RPC("CharacterDeath", NetworkReceivers.All, hitmanId);
            else CharacterDeath(hitmanId);
        }
        catch
        {
            Debug.Log("error on character death procession");
        }

        try
        {
            Networking.Destroy(this); 
        }
        catch
        {
            //if object is copy - we cannot destroy it through Networking.Destroy(), so we should presence in Bots folder if we would like to destroy it
        }
        
        StartCoroutine(ControlShot());
    }

    /// <summary>
    /// Message types are checked in order, so a local player who kills themselves gets MyFrag, not
    /// MeFragged.
    /// </summary>
    void UpdateScores(ulong killerId)
    {
        if (ScoreCounter.ScoreCounters == null) return;

        if (killerId == PlayerSpawner.PlayerId) NetworkMsgVisualizer.ShowKillMessage(killerId, teamId, KillMessage.KillMessageType.MyFrag);
        else if (killerId == GameSettings.NEUTRAL_TEAM_ID) NetworkMsgVisualizer.ShowKillMessage(killerId, teamId, KillMessage.KillMessageType.Regular);
        else if (PlayerId == PlayerSpawner.PlayerId) NetworkMsgVisualizer.ShowKillMessage(killerId, teamId, KillMessage.KillMessageType.MeFragged);
        else NetworkMsgVisualizer.ShowKillMessage(killerId, teamId, KillMessage.KillMessageType.Regular);

        // Only the server in PVP mode counts score, adding a point to the first counter whose
        // playerId matches the killer.
        if (Networking.PrimarySocket.IsServer && ObjectFinder.GetPlayerSpawner().GameMode == "PVP") 
        {
            foreach (ScoreCounter scoreCounter in ScoreCounter.ScoreCounters)
            {
                if (scoreCounter.playerId == killerId)
                {
                    scoreCounter.AddScore();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// bonusSpawned limits this to once per enable, and it is set even when there is no spawner or
    /// pack. In networked games only the server instantiates bonuses, buffered for all peers.
    /// </summary>
    void SpawnBonus()
    {
        BonusSpawner bonusSpawner = transform.root.GetComponent<BonusSpawner>();
        if (!bonusSpawned)
        {
            if (bonusSpawner != null)
            {
                List<GameObject> bonusPack = bonusSpawner.GetBonusPack();
                if (bonusPack != null && bonusPack.Count > 0)
                {
                    foreach (GameObject bonus in bonusPack)
                    {
                        if (bonus != null)
                        {
                            if (!localGame)
                            {
                                if (Networking.PrimarySocket.IsServer)
                                {
                                    Networking.Instantiate(bonus, transform.position, transform.rotation, NetworkReceivers.AllBuffered);
                                }
                            }
                            else
                            {
                                bonus.Spawn(transform.position, transform.rotation);
                            }
                        }
                    }
                }
            }
            bonusSpawned = true;
        }
    }

    IEnumerator ControlShot()       // destroy object if NetworkTransform doesn't work (Shooter network runtime till ~ 2s)
    {
        float elapsed = 0f;
        float destroyDelay = 1f;

        while(elapsed < destroyDelay)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }

        Networking.Destroy(this);
    }
    #endregion

    #region clear ghosts

    /// <summary>
    /// After 1.5 seconds, checks a capsule collider, then a sphere, then a box, and destroys the
    /// object if the first one found is disabled; an object with none of these is kept.
    /// </summary>
    IEnumerator ClearGhost()            //problem with copy of AI - colliders error
    {
        float time = 0f;
        float duration = 1.5f;

        while (time < duration)
        {
            time += Time.deltaTime;
            yield return null;
        }

        try
        {

            GameObject gO = this.gameObject;
            Collider coll = gO.GetComponent<CapsuleCollider>();
            if (coll == null) coll = gO.GetComponent<SphereCollider>();
            if (coll == null) coll = gO.GetComponent<BoxCollider>();
            if (coll != null && !coll.enabled)
            {
                Debug.Log("destroy ghost!");
                // The argument is a GameObject, so this resolves to Unity's Object.Destroy, not
                // this class's Destroy(ulong).
                Destroy(gO);
            }

        }
        catch
        {
            Debug.Log("error on ghost deleting process");
        }
        

        yield break;
    }

    #endregion

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
