/*
 * Holds a mesh material and a laser material assigned in the inspector.
 */
using UnityEngine;

public class MaterialSet : MonoBehaviour 
{
	public Material materialMesh;
	public Material materialLaser;
}
