/*
 * A networked behaviour whose Start and Update hooks do nothing.
 */
using UnityEngine;
using BeardedManStudios.Network;
using UnityEngine.UI;

public class LevelDetector : BeardedManStudios.Network.NetworkedMonoBehavior 
{
    void Start()
    {
    }

	void Update () 
	{
    }
}
