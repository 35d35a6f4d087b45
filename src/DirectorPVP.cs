/*
 * Spawns bonus dispensers: after each cooldown it counts characters of teamId and, while there are
 * fewer than maxBonusDispenserCount, spawns one at the next Respawn-tagged point, cycling through
 * the points. FindElements, run from Awake, also turns every such point to face PlayerSpawnPosPVE.
 * A dispenser is created locally when there is no primary socket and over the network on the
 * server; on any other side only the flash appears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectorPVP : Director {

    public float  maxBonusDispenserCount = 2;
    public float cooldownTime = 1f;
    public GameObject BonusDispencerPrefab;
    public GameObject flashPrefab;

    GameObject spawnedObject;
    GameObject[] respawnPositions;

    int spawnedBonusDispenserCount = 0;
    int currentSpawnPosNum = 0;

    WaitForSeconds cooldownWait;

    NetworkAgent na;

    ulong playerId = 999, teamId = 999;

    public override void DirectorStart()
    {
        StartCoroutine(BonusDispenserSpawnCor());
    }

    IEnumerator BonusDispenserSpawnCor()
    {
        while (true)
        {
            yield return cooldownWait;

            spawnedBonusDispenserCount = SearchableCharacter.CountSearchableCharacters(teamId, true);

            if (spawnedBonusDispenserCount < maxBonusDispenserCount)
            {
                SpawnBonusDispencer(respawnPositions[currentSpawnPosNum].transform.position);
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= respawnPositions.Length)
                    currentSpawnPosNum = 0;
            }
        }
    }

    public void SpawnBonusDispencer(Vector3 spawnPos)
    {
        // The flash is spawned locally before the network check, so it appears on every side that
        // calls this.
        if (flashPrefab != null)
        {
            flashPrefab.Spawn(spawnPos, Quaternion.identity);
        }

        if (BeardedManStudios.Network.Networking.PrimarySocket == null)
        {
            spawnedObject = BonusDispencerPrefab.Spawn(spawnPos, Quaternion.identity);
            na = spawnedObject.GetComponent<NetworkAgent>();
            if (na != null)
            {
                na.SetCharacter(playerId, teamId);
            }
        }
        else if (BeardedManStudios.Network.NetworkingManager.Socket.IsServer)
        {
            // On the server the object is created through the network, and its NetworkAgent
            // receives the ids in the creation callback.
            BeardedManStudios.Network.Networking.Instantiate(BonusDispencerPrefab, spawnPos, Quaternion.identity, BeardedManStudios.Network.NetworkReceivers.AllBuffered, (x) =>
            {
                na = x.GetComponent<NetworkAgent>();
                if (na != null)
                {
                    na.SetCharacter(playerId, teamId);
                }
            });
        }
    }

    void OnBonusCreate(BeardedManStudios.Network.SimpleNetworkedMonoBehavior newObject)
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
        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");

        if (respawnPositions != null)
        {
            Vector3 aimTarget = GameObject.Find("PlayerSpawnPosPVE").transform.position;
            for (int i = 0; i < respawnPositions.Length; i++)
            {
                Vector3 direction = aimTarget - respawnPositions[i].transform.position;
                // Zeroing y limits the rotation to yaw: for a point at the origin with the target
                // at (10, 5, 0), the direction becomes (10, 0, 0) and the point faces +X.
                direction.y = 0;

                Quaternion rot = Quaternion.LookRotation(direction);

                respawnPositions[i].transform.rotation = rot;
            }
        }

        // Every loop cycle reuses this one wait object, so cooldownTime is read only here.
        cooldownWait = new WaitForSeconds(cooldownTime);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
