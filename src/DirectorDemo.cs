/*
 * Keeps enemies topped up: after each cooldown it counts characters of the neutral team. While
 * that count is below maxEnemiesCount, it spawns one enemy at the next Respawn-tagged point, with
 * an optional flash, and gives it the neutral player and team ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectorDemo : Director
{
    public float maxEnemiesCount = 3;
    public float cooldownTime = 1f;
    public GameObject EnemyPrefab;
    public GameObject flashPrefab;

    GameObject spawnedObject;
    GameObject[] respawnPositions;

    int spawnedEnemiesCount = 0;
    int currentSpawnPosNum = 0;

    WaitForSeconds cooldownWait; 

    NetworkAgent na;

    ulong playerId = GameSettings.NEUTRAL_TEAM_ID, teamId = GameSettings.NEUTRAL_TEAM_ID;

    public override void DirectorStart()
    {
        StartCoroutine(BonusDispenserSpawnCor());
    }

    IEnumerator BonusDispenserSpawnCor()
    {
        while (true)
        {
            yield return cooldownWait;

            spawnedEnemiesCount = SearchableCharacter.CountSearchableCharacters(teamId, true);

            // At most one enemy spawns per cooldown, even when the count is far below the limit.
            if (spawnedEnemiesCount < maxEnemiesCount)
            {
                SpawnEnemy(respawnPositions[currentSpawnPosNum].transform.position);
                // Positions are used round robin; with three points the order is 0, 1, 2, 0 and so
                // on.
                currentSpawnPosNum++;
                if (currentSpawnPosNum >= respawnPositions.Length)
                    currentSpawnPosNum = 0;
            }
        }
    }

    public void SpawnEnemy(Vector3 spawnPos)
    {
        if (flashPrefab != null)
        {
            flashPrefab.Spawn(spawnPos, Quaternion.identity);
        }
            
        spawnedObject = EnemyPrefab.Spawn(spawnPos, Quaternion.identity);
        na = spawnedObject.GetComponent<NetworkAgent>();
        if (na != null)
        {
            na.SetCharacter(playerId, teamId);
        }
        
    }

    protected override void FindElements()
    {
        base.FindElements();
        respawnPositions = GameObject.FindGameObjectsWithTag("Respawn");
        // The wait object is built once in Awake and then reused, so changing cooldownTime later
        // has no effect.
        cooldownWait = new WaitForSeconds(cooldownTime);
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
