/*
 * Rolls once against overallDropChance as a percentage and returns null on a miss. On a hit it
 * picks bonusDropCount prefabs by weighted random choice over each entry's dropChance. The result
 * is one shared list that the next call clears and refills.
 */
using UnityEngine;
using System.Collections.Generic;

public class BonusSpawner : MonoBehaviour {

	#region conditions
	public float overallDropChance;
	public int bonusDropCount;
	int totalDropChance;
	int dropPointer;
	int dropCounter;
	#endregion

	public List<BonusPrefab> bonusPrefabs = new List<BonusPrefab>();

	List<GameObject> bonusPack = new List<GameObject>();


	void OnEnable()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);

	}

	public List<GameObject> GetBonusPack()
	{
		if(Random.Range(0f, 100f) > overallDropChance)
			return null;

		totalDropChance = 0;
		bonusPack.Clear();

		foreach(var bp in bonusPrefabs)
		{
			totalDropChance += bp.dropChance;
		}

		for(int i = 0; i < bonusDropCount; i++)
		{
			dropCounter = 0;
			// The pointer runs from 1 to the total weight. With weights 3 and 5 a pointer of 4
			// passes the first total of 3 and falls within 8, so the second prefab is added.
			dropPointer = Random.Range(0, totalDropChance) + 1;
			for(int j = 0; j < bonusPrefabs.Count; j++)
			{
				dropCounter += bonusPrefabs[j].dropChance;
				if(dropPointer <= dropCounter)
				{
					bonusPack.Add(bonusPrefabs[j].bp);
					break;
				}
			}
		}

		return bonusPack;
	}
	
}
