/*
 * Spawns one copy of the assigned menu prefab when this object wakes.
 */
using UnityEngine;

public class MenuCreator : MonoBehaviour {
	
	public GameObject menuPrefab;
	
	void Awake ()
	{
		Instantiate(menuPrefab);
	}
}
