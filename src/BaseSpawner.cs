using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BeardedManStudios.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Spawns waves of units for this base's team; only the server, or an offline game, runs the spawn
/// loops.
/// </summary>
public class BaseSpawner : MonoBehaviour
{
    public Transform[] respawnPositions; //список точек спавна людей
    public bool randomActorType; //спавнить каждый раз случайного юнита
    public float startReinforcementsCooldownTime = 35f; //задержка между волнами спавна
    public float cooldownTime = 1f; //задержка между спавном каждого юнита
    public float powerRiseCoeff = 1.2f; //во сколько раз увеличится сила армии при потере здоровья базы

    private int startPower = 10;
    private int currentPower; //сила текущей армии
    private int spawnedPower; //сила заспавненных юнитов
    private int startTier = 1;
    private int currentTier; //текущий тир юнита
    
    public bool regenerate; //регенерируется ли
    
    private GameObject actorPrefab; //активный префаб юнита
    //списки для выбора по тирам
    public GameObject[] actorPrefabs; //текущий список юнитов
    public GameObject[] actorPrefabsTier1;
    public GameObject[] actorPrefabsTier2;
    public GameObject[] actorPrefabsTier3;
    public GameObject[] actorPrefabsTier4;
    public GameObject[] actorPrefabsTier5;
    
    private NetworkAgent myNetworkAgent;
    private CharacterStats characterStats;

    private GameObject spawnedObject; //создаваемый юнит
    private int previousTier;
    private int currentActorInListNum; //номер текущего юнита в списке
    private int spawnPosCount; //количество точек спавна
    private int currentSpawnPosNum; //номер текущей точки спавна
    private ulong playerId = 999;
    private ulong teamId = 999;
    private int actorPower; //сила спавнящегося юнита
    private int myLevNum;

    private float gameTime;

    private readonly WaitForSeconds startWait = new WaitForSeconds(3);
    private WaitForSeconds reinforcementsWait;
    private WaitForSeconds cooldownWait;

    private NetworkAgent na;
    private Ai ai;

    private const string pathLevelsPVEStatsContainer = "LevelsPVEStatsCollection";

    private void Awake()
    {
        FindElements();
    }

    private void OnEnable()
    {
        StartCoroutine(StartActorsSpawn());
    }

    private IEnumerator StartActorsSpawn()
    {
        // The three-second wait lets the network agent receive its player and team ids before they
        // are read.
        yield return startWait;//ждем сосздания всех объектов
        playerId = myNetworkAgent.PlayerId;
        teamId = myNetworkAgent.TeamId;

        // The AI team's base: health scales with start tier, e.g. tier 3 gives 1 + 2/10
        // = 1.2.
        if (teamId == GameSettings.NEUTRAL_TEAM_ID)
        {
            //если игрок - задаем здоровье от уровня
            characterStats.SetAlive(1 + (startTier - 1) / 10f);
        }
        // Offline (no socket) or on the server only; clients get units through buffered network
        // instantiation.
        if (Networking.PrimarySocket == null || (Networking.PrimarySocket != null && Networking.PrimarySocket.IsServer))
        {
            //запускаем корутины
            StartCoroutine(ReinforcementsCor());
            if (teamId == GameSettings.NEUTRAL_TEAM_ID)
            {
                StartCoroutine(GameTimer());
            }

            if (regenerate) StartCoroutine(RegenCor());
        }
    }

    private IEnumerator RegenCor()
    {
        while (true)
        {
            yield return cooldownWait;
            // Regen grows with start tier, e.g. tier 2 restores 2/1000 = 0.002 per cooldown tick.
            characterStats.RegenHealth(startTier / 1000f);
        }
    }

    private IEnumerator GameTimer()
    {
        while (true)
        {
            gameTime += Time.deltaTime;
            yield return null;
        }
    }

    private IEnumerator ReinforcementsCor()
    {
        while (true)
        {
            // A new wave starts every reinforcementsWait, even if the previous wave coroutine is
            // still spawning.
            StartCoroutine(ActorsSpawn());
            yield return reinforcementsWait;
        }
    }

    private IEnumerator ActorsSpawn()
    {
        //обновляем тир для спавна
        GetActorsTier();
        // Moving past the last prefab wraps to a random index rather than zero.
        currentActorInListNum++;//выбираем следующий юнит из списка
        //обнуляем если кончился
        if (currentActorInListNum > actorPrefabs.Length - 1)
        {
            currentActorInListNum = Random.Range(0, actorPrefabs.Length);
        }
        spawnedPower = 0; //обнуляем заспавненную силу
        // Power is read once per wave from the first pick, so with randomActorType later picks are
        // budgeted at this unit's power.
        actorPower = actorPrefabs[currentActorInListNum].GetComponent<CharacterStats>().power;//сила бойца

        while (true)
        {
            //если стоит - спавним случайного юнита в тире
            if (randomActorType)
            {
                currentActorInListNum = Random.Range(0, actorPrefabs.Length);
            }

            //если перекрыта армия по силе - стоп
            if (SearchableCharacter.CountSearchableCharactersPower(playerId, false) + actorPower > currentPower)
            {
                yield break;
            }

            // This caps a single wave at currentPower even when living units leave room for more.
            if (spawnedPower + actorPower > currentPower)
            {
                yield break;
            }

            //иначе спавним
            SpawnActor(actorPrefabs[currentActorInListNum], respawnPositions[currentSpawnPosNum]);
            spawnedPower += actorPower;

            //обновляем номер точки спавна
            currentSpawnPosNum++;
            // Spawn points are used round-robin across waves, not reset per wave.
            if (currentSpawnPosNum >= respawnPositions.Length)
            {
                currentSpawnPosNum = 0;
            }
            
            yield return cooldownWait;
        }
    }

    //обновление текущего тира
    //сила повышается в зависимости от здоровья базы
    private void GetActorsTier()
    {
        //health %
        float health = characterStats.currentHealth / characterStats.maxHealth;

        previousTier = currentTier;
        // Reloads the list for the current tier so it is never stale or empty before the tier
        // changes.
        actorPrefabs = GetActorsColletion(currentTier);
        
        if (health > 0.6f)
        {
            currentTier = startTier;
            //для игрока после 300 секунд игры тир повышается
            if (teamId == GameSettings.NEUTRAL_TEAM_ID && gameTime > 300)
            {
                currentTier = startTier + 1;

                currentTier = currentTier <= 4 ? currentTier : 4;
                // Power is derived from startPower, not compounded, e.g. 10 * 1.2 = 12 however
                // often this runs.
                currentPower = (int)(startPower * powerRiseCoeff);
            }
            
        }
        else if (health > 0.3f)
        {
            currentTier = startTier + 1;

            currentTier = currentTier <= 4 ? currentTier : 4;
            currentPower = (int)(startPower * powerRiseCoeff);
        }
        else
        {
            currentTier = 5;
            if (teamId == GameSettings.NEUTRAL_TEAM_ID)
            {
                // Only the player's team changes power at tier 5; other teams keep the last value.
                currentPower = (startTier + 1) * 15;
            }
        }

        // After 600 seconds the player's base overrides everything, e.g. start tier 1 gives power
        // (1+2)*15 = 45.
        if (teamId == GameSettings.NEUTRAL_TEAM_ID && gameTime > 600)
        {
            currentTier = 5;
            currentPower = (startTier + 2) * 15;
        }

        if (currentTier != previousTier)
        {
            previousTier = currentTier;
            actorPrefabs = GetActorsColletion(currentTier);
            // A tier change restarts the list at a random unit.
            currentActorInListNum = Random.Range(0, actorPrefabs.Length);
        }
    }

    //получаем соответсвующий тиру префаб
    private GameObject[] GetActorsColletion(int tier)
    {
        // Any tier outside 1..5 falls back to the tier 1 list.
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
                return actorPrefabsTier1;
        }
    }


    public void SpawnActor(GameObject actorPrefab, Transform spawnPosTransform)
    {
        //оффлайн
        if (Networking.PrimarySocket == null)
        {
            spawnedObject = actorPrefab.Spawn(spawnPosTransform.position,
                spawnPosTransform.rotation);

            //получаем для спавного объекта networkAgent, отвечающий за идентификацию имеющего его юнита
            na = spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(playerId, teamId);
            }
            
        }
        else//мультиплеер
        {

            //спавнит только сервер
            if (NetworkingManager.Socket.IsServer)
            {

                //если подключены - спавним
                if (Networking.PrimarySocket.Connected)
                {
                    Networking.Instantiate(actorPrefab, spawnPosTransform.position, spawnPosTransform.rotation, NetworkReceivers.AllBuffered, OnActorCreate);
                }
                else//иначе - спавним после коннекта
                {
                    // When not yet connected, the spawn waits for the connected event; each such
                    // call adds one more handler.
                    Networking.PrimarySocket.connected += () =>
                    {
                        Networking.Instantiate(actorPrefab, spawnPosTransform.position, spawnPosTransform.rotation, NetworkReceivers.AllBuffered, OnActorCreate);
                    };
                }    
            }
            
        }
        
        
    }
    
    /// <summary>
    /// Network spawn callback: tags the new unit with this base's player and team so it counts
    /// toward this player's power.
    /// </summary>
    private void OnActorCreate(SimpleNetworkedMonoBehavior spawnedObject)
    {
        na = spawnedObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
    }

    private void FindElements()
    {
        myNetworkAgent = gameObject.GetComponent<NetworkAgent>();

        cooldownWait = new WaitForSeconds(cooldownTime);
        characterStats = gameObject.GetComponent<CharacterStats>();
        previousTier = 0;

        //берем имя активной сцены
        if (forcedLevelNum == 0)
        {
            Scene scene = SceneManager.GetActiveScene();
            // The first run of digits in the scene name is the level number, e.g. "Level12" gives
            // 12; with no digits it stays 0.
            Match m = Regex.Match(scene.name, "(\\d+)");
            if (m.Success) {
                myLevNum = int.Parse(m.Groups[1].Value);
            }

        }
        else
        {
            myLevNum = forcedLevelNum;
        }
        //грузим данные и загружаем силу из них
        SceneStats sceneStats = GameDataContainer.GetSceneStats(myLevNum);
        startPower = sceneStats.StartEnemyPower;
        currentPower = startPower;

        //и тир
        startTier = sceneStats.StartEnemyTier;
        currentTier = startTier;

        //таймер волны подстраивается под уровень
        float wTime = startReinforcementsCooldownTime - 2.5f * (startTier - 1);
        reinforcementsWait = new WaitForSeconds(wTime);

    }

    

    

    public int forcedLevelNum;
    

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
