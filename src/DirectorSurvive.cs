/*
 * Runs a wave-based survival mode against the neutral team. FindElements collects the spawn points
 * and reads the level's settings. DirectorStart calls PrepareWave, which sizes the wave,
 * reshuffles spawn points and enemy prefabs, places spawn effects and starts PauseCoroutine.
 * PauseCoroutine shows the wave banner and then starts WaveCoroutine. WaveCoroutine spawns enemies
 * every half second until the wave's power budget is used up, waits for every neutral enemy to
 * die, then calls PrepareWave for the next wave. Spawned enemies and score events both go through
 * the neutral team id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BeardedManStudios.Network;
using UnityEngine.SceneManagement;
using UnityEngine.AI;

public class DirectorSurvive : Director
{
    public GameObject spawnEffect;
    [SerializeField]
    int startEnemyTier = 1;
    [SerializeField]
    int bossWaveEvery = 5;
    [SerializeField]
    int spawnPosCount = 1;
    [SerializeField]
    float powerSpawnedInWave;
    [SerializeField]
    int startEnemyCount;
    public GameObject[] actorPrefabs;
    public GameObject[] actorPrefabsTier1;
    public GameObject[] actorPrefabsTier2;
    public GameObject[] actorPrefabsTier3;
    public GameObject[] actorPrefabsTier4;
    public GameObject[] actorPrefabsTier5;
    /// <summary>
    /// The total power the current wave spawns. WaveCoroutine stops spawning once
    /// powerSpawnedInWave reaches it.
    /// </summary>
    [SerializeField]
    int plannedWaveSpawnedPower;
    [SerializeField]
    int currentEnemyPower;
    /// <summary>
    /// This field and maxEnemyCount cap the neutral characters alive at once, not the total spawned
    /// in the wave.
    /// </summary>
    [SerializeField]
    int maxEnemyPower;
    [SerializeField]
    int currentEnemyCount;
    [SerializeField]
    int maxEnemyCount;
    [SerializeField]
    bool bossWave;
    [SerializeField]
    int currentEnemyTier=1;
    [SerializeField]
    int waveNum;
    [SerializeField]
    int maxWaveNum = 10;
    GameObject[] respawnPositions;
    GameObject[] spawnEffects;
    GameObject spawnedEnemy;
    GameObject enemyPrefab;
    const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";
    Coroutine waveCoroutine;
    Coroutine pauseCoroutine;
    protected NetworkAgent na;
    Transform spawnPos;
    GameManager gm;
    int currentSpawnPosNum;
    /// <summary>
    /// Filled once in FindElements and reshuffled each wave. Only its first spawnPosCount entries
    /// are used as spawn points in a wave.
    /// </summary>
    List<Transform> waveSpawnPositionsList = new List<Transform>();
    /// <summary>
    /// Holds the current tier's prefabs, shuffled. It is indexed with the same counter as the spawn
    /// positions, so each spawn point always gets the same prefab within a wave.
    /// </summary>
    List<GameObject> waveEnemyPrefabsList = new List<GameObject>();
    WaitForSeconds directorTickTime = new WaitForSeconds(0.5f);

    void Awake()
    {
        // Spawn points and scene settings have to exist before DirectorStart calls PrepareWave.
        FindElements();
    }

    void OnEnable()
    {
        CharacterStats.OnUpdateBattleState += UpdateBattleState;
        gm = ObjectFinder.GetGameManager();
    }

    public void UpdateBattleState(ulong teamId, int score)
    {
        // Only neutral-team events count, that is, kills of the enemies this director spawns.
        if (teamId != GameSettings.NEUTRAL_TEAM_ID) return;
        if (gm != null)
        {
            gm.ScoreHandler(score);
        }
    }


    public override void SetWaveNum(int newWaveNum)
    {
        base.SetWaveNum(newWaveNum);
        waveNum = newWaveNum;
    }

    public override void DirectorStart()
    {
        base.DirectorStart();
        // Keeps a wave set earlier through SetWaveNum, otherwise starts at wave 1.
        waveNum = waveNum != 0 ? waveNum : 1;
        PrepareWave(waveNum);
    }


    //спавн основной логики волны. Проверяем силу волны и заспавленного урона волны
    IEnumerator WaveCoroutine()
    {
        // Checks twice a second. Once the spawned power reaches the plan, no more enemies are
        // added even if the caps would allow it.
        while (powerSpawnedInWave < plannedWaveSpawnedPower)
        {
            //Смотрим сколько в сцене мобов нашей команды
            currentEnemyCount = SearchableCharacter.CountSearchableCharacters(GameSettings.NEUTRAL_TEAM_ID, true);
            currentEnemyPower = SearchableCharacter.CountSearchableCharactersPower(GameSettings.NEUTRAL_TEAM_ID, true);
            //Если в сцене кол-во наших мобов/сумма их "силы" не превышает лимита - спавним еще
            if (currentEnemyPower <= maxEnemyPower && currentEnemyCount < maxEnemyCount)
            {
                SpawnEnemy();
            }
            yield return directorTickTime;
        }
        //ждем, пока в волне есть хотя бы 1 моб
        while (SearchableCharacter.CountSearchableCharactersPower(GameSettings.NEUTRAL_TEAM_ID, true) > 0)
        {
            yield return directorTickTime;
        }
        // Reached only after the neutral power in the scene drops to zero. Resetting
        // powerSpawnedInWave here is what makes PauseCoroutine take the banner branch for the next
        // wave.
        waveNum = waveNum + 1;
        powerSpawnedInWave = 0;
        PrepareWave(waveNum);
    }

    //Спавн юнита.
    void SpawnEnemy()
    {
        // Round-robin over the active points. With spawnPosCount 2 the index runs 0, 1, 0, 1. The
        // prefab list must hold at least spawnPosCount entries, because GetEnemyPrefab uses the
        // same index.
        currentSpawnPosNum = currentSpawnPosNum < spawnPosCount ? currentSpawnPosNum : 0;
        spawnPos = GetSpawnPosition();
        enemyPrefab = GetEnemyPrefab();

        // Offline, the enemy is spawned locally and its power is counted at once. On the server
        // the power is counted in OnEnemyCreate. A non-server client spawns nothing and only
        // advances the index.
        if (Networking.PrimarySocket == null)
        {
            spawnedEnemy = enemyPrefab.Spawn(spawnPos.position, spawnPos.rotation);
            na = spawnedEnemy.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
                powerSpawnedInWave += spawnedEnemy.GetComponent<CharacterStats>().power;

            }

        }
        else if (NetworkingManager.Socket.IsServer)
        {
            Networking.Instantiate(enemyPrefab, spawnPos.position, spawnPos.rotation, NetworkReceivers.AllBuffered, OnEnemyCreate);
        }
        currentSpawnPosNum++;
    }

    /// <summary>
    /// Power is added only when the created object has a NetworkAgent. Until the callback runs,
    /// WaveCoroutine does not see the enemy in powerSpawnedInWave.
    /// </summary>
    void OnEnemyCreate(SimpleNetworkedMonoBehavior newObject)
    {
        na = newObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
            powerSpawnedInWave += newObject.GetComponent<CharacterStats>().power;
        }

    }
    Transform GetSpawnPosition()
    {
        return waveSpawnPositionsList[currentSpawnPosNum];
    }

    GameObject GetEnemyPrefab()
    {
        return waveEnemyPrefabsList[currentSpawnPosNum];

    }


    //Основная логика работы волны...
    void PrepareWave(int newWaveNum)
    {
        // bossWaveEvery must be nonzero because it is the modulus. The check uses the waveNum
        // field, while the tier formulas use the argument; every call shown passes waveNum.
        if (waveNum % bossWaveEvery == 0)
        {
            bossWave = true;
            currentEnemyTier = 5;
            maxEnemyCount = 15;
            // With startEnemyTier 1, wave 5 gives (1+0)*15 = 15 and wave 10 gives 30, always
            // clamped to 10..60. A boss wave plans exactly that much power and uses one spawn
            // point.
            maxEnemyPower = ((int)Mathf.Ceil(newWaveNum / 5.0f) + startEnemyTier - 1) * 15;
            maxEnemyPower = Mathf.Clamp(maxEnemyPower, 10, 60);

            plannedWaveSpawnedPower = maxEnemyPower;
            spawnPosCount = 1;
        }
        else
        {
            bossWave = false;
            // The tier rises every five waves. With startEnemyTier 1, waves 1–5 give tier 1 and
            // waves 6–10 give tier 2, capped at 4.
            currentEnemyTier = startEnemyTier - 1 + (int)Mathf.Ceil(newWaveNum / 5.0f);
            currentEnemyTier = Mathf.Clamp(currentEnemyTier, 1, 4);
            //Увеличиваем кол-во врагов
            maxEnemyCount = startEnemyCount + (int)Mathf.Ceil(waveNum / 2.0f) - 1;
            maxEnemyCount = Mathf.Clamp(maxEnemyCount, 0, 15);


            //Увеличиваем силу = maxEnemyCount * [tier];
            maxEnemyPower = maxEnemyCount * Mathf.Max(1, currentEnemyTier);



            //spawn pos increased every 5 waves
            spawnPosCount = currentEnemyTier;

            spawnPosCount = Mathf.Clamp(spawnPosCount, 1, 2);

            // The multiplier is 1.2 + (wave - 2*floor(wave/5))/20. For wave 3 that is 1.35, so
            // 4*1.35 = 5.4 rounds to 5; for wave 7 it is 1.45.
            plannedWaveSpawnedPower = (int)Mathf.Round(maxEnemyPower * (1.2f + (waveNum - 2 * Mathf.Floor(waveNum/5.0f))/20.0f));
            plannedWaveSpawnedPower = Mathf.Clamp(plannedWaveSpawnedPower, 1, 140);
        }


        //шафлим, чтобы не спавнился одинаковый враг + берем актора из актуального массива

        waveEnemyPrefabsList.Clear();
        // Tier 5 is only reached on boss waves.
        actorPrefabs = GetActorsArray(currentEnemyTier);
        for (int i = 0; i < actorPrefabs.Length; i++)
        {
            waveEnemyPrefabsList.Add(actorPrefabs[i]);
        }
        ShuffleList(waveEnemyPrefabsList);
        ShuffleList(waveSpawnPositionsList);
        currentSpawnPosNum = 0;
        //удаляем текущие реснпавн-эффекты, если есть
        spawnEffects = GameObject.FindGameObjectsWithTag("Spawner");
        // Removes the previous wave's spawn effects before new ones are placed.
        if (spawnEffects.Length != 0)
        {
            foreach (var e in spawnEffects)
            {
                Destroy(e);
            }
        }

        // With no spawn points, the wave is never started.
        if (waveSpawnPositionsList.Count == 0) return;
        //спавним эффекты респавнов, если заданы
        for (int i = 0; i < spawnPosCount; i++)
        {
            // Needs at least spawnPosCount (up to 2) spawn points. These are the same shuffled
            // points SpawnEnemy uses.
            spawnEffect.Spawn(waveSpawnPositionsList[i].position, Quaternion.identity);
        }
        waveCoroutine = StartCoroutine(PauseCoroutine());
    }

    //Старт спавн-волны через $param1 сек после отображения информации о волне
    //отображаем информацию о волне, только если $powerSpawnedInWave == 0 (т.е. игра только чтоначалась)
    IEnumerator PauseCoroutine()
    {
        float waveSpawnDelay;

        // WaveCoroutine resets powerSpawnedInWave before each PrepareWave, so the 3-second banner
        // is shown before every wave started by this code. The zero delay applies only when the
        // value is nonzero at that point.
        if (powerSpawnedInWave == 0)
        {
            waveSpawnDelay = 3;
            PlayerSpawner playerSpawner = ObjectFinder.GetPlayerSpawner();
            if (playerSpawner != null)
                playerSpawner.DisplayNewWawe(waveSpawnDelay, waveNum, maxWaveNum, bossWave);
        }
        else
        {
            waveSpawnDelay = 0;
        }

        yield return new WaitForSeconds(waveSpawnDelay);

        // The handle to PauseCoroutine is overwritten. OnDisable relies on StopAllCoroutines
        // anyway.
        waveCoroutine = StartCoroutine(WaveCoroutine());
    }

    public override void SetLevelRating()
    {
        int levelRating;

        // Finishing maxWaveNum waves earns 1, plus 1 for every further 5 waves. With maxWaveNum
        // 10, wave 17 gives 1+floor(7/5) = 2, which is stored as 3.
        levelRating = waveNum <= maxWaveNum ? 0 : 1 + (int)Mathf.Floor((waveNum - maxWaveNum) / 5.0f);
        levelRating = Mathf.Clamp(levelRating, 0, 5);

        int currentRating;
        Scene currentScene = SceneManager.GetActiveScene();
        currentRating = PlayerPrefs.GetInt(currentScene.name, 0);
        // The stored value is the rating plus one, per scene name. It is written only if a
        // positive value already exists and the new one is higher.
        if (currentRating > 0 && levelRating + 1 > currentRating)
        {
            Debug.Log("SAVING!  currentRating " + currentRating + ",  new levelRating " + (levelRating + 1));
            PlayerPrefs.SetInt(SceneManager.GetActiveScene().name, levelRating + 1);
            PlayerPrefs.Save();
        }
    }

    GameObject[] GetActorsArray(int tier)
    {
        switch (tier)
        {
            case 1:
                return actorPrefabsTier1;
            case 2:
                return actorPrefabsTier2;
            case 3:
                return actorPrefabsTier3;
            case 4:
                return actorPrefabsTier4;
            case 5:
                return actorPrefabsTier5;
            default:
                // Any tier outside 1..5 falls back to the tier-1 prefabs.
                return actorPrefabsTier1;
        }
    }

    protected override void FindElements()
    {
        base.FindElements();

        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        if (respawnPositions != null)
        {
            // A "PlayerSpawnPosPVE" object must be in the scene. Each spawn point is turned to
            // face it horizontally, with y zeroed so the rotation has no tilt.
            Vector3 playerPos = GameObject.Find("PlayerSpawnPosPVE").transform.position;
            for (int i = 0; i < respawnPositions.Length; i++)
            {
                Vector3 relativePos = playerPos - respawnPositions[i].transform.position;
                relativePos.y = 0;
                Quaternion rotation = Quaternion.LookRotation(relativePos);
                respawnPositions[i].transform.rotation = rotation;

                waveSpawnPositionsList.Add(respawnPositions[i].transform);
            }

        }
        GetSceneSettings();
        
    }
    void GetSceneSettings()
    {
        // Takes the first run of digits in the scene name as the level number, so "Level12" gives
        // 12. Without digits, the serialized defaults stay.
        Match match = Regex.Match(SceneManager.GetActiveScene().name, @"(\d+)");

        if (match.Success)
        {
            int myLevNum = int.Parse(match.Groups[1].Value); //числовое значение уровня
            SceneStats mySceneStats = GameDataContainer.GetSceneStats(myLevNum);    //сохраняем стат. с уровня в переменную
            startEnemyCount = mySceneStats.StartEnemyCount;
            startEnemyTier = mySceneStats.StartEnemyTier;
            maxWaveNum = mySceneStats.MaxWaveNum;
            bossWaveEvery = mySceneStats.BossWaveEvery;
        }
    }

    void OnDisable()
    {
        CharacterStats.OnUpdateBattleState -= UpdateBattleState;
        if (waveCoroutine != null)
        {
            StopCoroutine(waveCoroutine);
        }

        // Also stops the pause coroutine and any other coroutine running on this object.
        StopAllCoroutines();
    }
}
