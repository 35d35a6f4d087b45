/*
 * Spawns two bases a second apart, one at BaseSpawnPos1 and one at BaseSpawnPos2, which
 * FindElements finds by name during Awake. A base is spawned locally when there is no primary
 * socket, over the network when this side is the server, and on the socket's connected event while
 * the server is not yet connected; a client spawns nothing. Every spawned NetworkAgent receives
 * the ids passed to SpawnBase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BeardedManStudios.Network;


public class DirectorAssault : Director
{
    public GameObject allyBasePrefab, enemyBasePrefab;

    GameObject basePositionAlly;
    GameObject basePositionEnemy;
    GameObject spawnedObject;

    WaitForSeconds cooldownWait;

    NetworkAgent na;

    /// <summary>
    /// playerId and teamId are fields shared by all spawns, holding whatever the latest SpawnBase
    /// set.
    /// </summary>
    ulong playerId = 999, teamId = 999;

    public override void DirectorStart()
    {
        StartCoroutine(SpawnBaseCor());
    }

    IEnumerator SpawnBaseCor()
    {
        yield return new WaitForSeconds(1f);

        // GameObject.Find returns null when no active object has that name, so a missing spawn
        // point skips its base.
        if (basePositionAlly != null)
            SpawnBase(allyBasePrefab, basePositionAlly.transform, 99, 0);

        yield return new WaitForSeconds(1f);

        if (basePositionEnemy != null)
            SpawnBase(enemyBasePrefab, basePositionEnemy.transform, GameSettings.NEUTRAL_TEAM_ID, GameSettings.NEUTRAL_TEAM_ID);
    }

    void SpawnBase(GameObject prefab, Transform positionTransform, ulong newPlayerId, ulong newTeamId)
    {
        // These are stored before any branch so that the local spawn and the immediate network
        // callback both read them.
        playerId = newPlayerId;
        teamId = newTeamId;

        // Without a primary socket the base is created locally and its ids are set right away.
        if (Networking.PrimarySocket == null)
        {
            spawnedObject = prefab.Spawn(positionTransform.position, positionTransform.rotation);
            na = spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(playerId, teamId);
            }
        }
        else if (BeardedManStudios.Network.NetworkingManager.Socket.IsServer)
        {

            if (BeardedManStudios.Network.Networking.PrimarySocket.Connected)
            {
                // This callback reads the shared playerId and teamId fields at the moment it runs,
                // not the arguments of this call.
                BeardedManStudios.Network.Networking.Instantiate(prefab, positionTransform.position, positionTransform.rotation, BeardedManStudios.Network.NetworkReceivers.AllBuffered, (x) =>
                {
                    na = x.GetComponent<NetworkAgent>();
                    if (na != null)
                    {
                        na.SetCharacter(playerId, teamId);
                    }
                });
            }

            else
            {
                // If the server is not yet connected, creation waits for the connected event, and
                // takes this spawn's own ids, as the shared fields may hold a later spawn's by then.
                Networking.PrimarySocket.connected += delegate()
                {
                    Networking.Instantiate(prefab, positionTransform.position, positionTransform.rotation, BeardedManStudios.Network.NetworkReceivers.AllBuffered, (x) =>
                    {
                        na = x.GetComponent<NetworkAgent>();
                        if (na != null)
                        {
                            na.SetCharacter(newPlayerId, newTeamId);
                        }
                    });
                };
            }
        }
    }

    void OnBaseCreate(SimpleNetworkedMonoBehavior newObject)
    {
        na = newObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
    }

    protected override void FindElements()
    {
        base.FindElements();
        basePositionAlly = GameObject.Find("BaseSpawnPos1");
        basePositionEnemy = GameObject.Find("BaseSpawnPos2");
    }

    void OnDisable()
    {
        // Stopping here cancels any base not yet spawned; re-enabling does not resume the
        // sequence, only another DirectorStart call does.
        StopAllCoroutines();
    }
}
