/*
 * Spawns copies of a prefab at the "BarrelEnd" child, using the rotation of the "SpownPoint"
 * child, with an optional pooled flash effect. With no primary socket it spawns locally and
 * assigns owner and team at once. On a network server it calls Networking.Instantiate, buffered to
 * all receivers, and assigns owner and team in the creation callback. On a networked client only
 * the flash is shown. Bonus spawners give spawned objects player and team id 999, while enemy
 * spawners use the neutral team id.
 */
using UnityEngine;
using BeardedManStudios.Network;

public class Spawner : MonoBehaviour
{
    public enum SpawnObjType
    {
        Enemy = 0,
        Bonus = 1
    };

    public SpawnObjType spawnObjType;

    public GameObject enemyPrefab;
    public int startSpownResource;
    public float spownRate = 60f;
    public GameObject flashPrefab;
    ulong playerId;
    ulong teamId;
    GameObject spawnedObject;
    NetworkAgent na;

    int spownResource;

    Transform barrelEndTransform;
    Transform spownPointTransform;
    float angle;

    int enemyPower;

    int playersCount;
    float enemyPowerIncreaseCoeff = 0;

    void Start()
    {
        // Both children must exist; Find returns null for a missing child and the GetComponent
        // call then fails.
        this.barrelEndTransform = this.transform.Find("BarrelEnd").GetComponent<Transform>();
        this.spownPointTransform = this.transform.Find("SpownPoint").GetComponent<Transform>();

        if (this.spawnObjType == SpawnObjType.Bonus)
        {
            this.playerId = 999;
            this.teamId = 999;
        }
        else
        {
            this.playerId = GameSettings.NEUTRAL_TEAM_ID;
            this.teamId = GameSettings.NEUTRAL_TEAM_ID;
        }
    }

    public GameObject getEnemyPrefab()
    {
        return this.enemyPrefab;
    }

    public void SpawnEnemy()
    {
        if (this.flashPrefab != null)
        {
            flashPrefab.Spawn(barrelEndTransform.position, barrelEndTransform.rotation);
        }

        // The branches are checked in order: offline first, then server. A connected client falls
        // through and spawns no object.
        if (Networking.PrimarySocket == null)
        {
            spawnedObject = this.enemyPrefab.Spawn(barrelEndTransform.position, spownPointTransform.rotation);
            na = this.spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(playerId, teamId);
            }
        }
        else if (NetworkingManager.Socket.IsServer)
        {
            // Owner and team are set in OnEnemyCreate once the networked object exists, not at
            // this point.
            Networking.Instantiate(this.enemyPrefab, barrelEndTransform.position, this.spownPointTransform.rotation, NetworkReceivers.AllBuffered, OnEnemyCreate);
        }

        this.angle += 90;

        // Counts down once per call in every branch, clients included, and is refilled from
        // startSpownResource in OnEnable.
        this.spownResource--;
    }

    private void OnEnemyCreate(BeardedManStudios.Network.SimpleNetworkedMonoBehavior newObject)
    {
        na = newObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
    }

    void OnEnable()
    {
        if (flashPrefab != null)
        {
            // Prepares a pool of five flash objects each time the spawner is enabled.
            this.flashPrefab.CreatePool(5);
        }


        this.angle = this.transform.rotation.z;
        StopAllCoroutines();
        // Every enable restarts the spawn budget at its starting value.
        this.spownResource = this.startSpownResource;
    }

    void OnDisable()
    {

    }
}
