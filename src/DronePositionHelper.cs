/*
 * One formation slot: whether it is rear, and which drone holds it.
 */
using UnityEngine;

public class DronePositionHelper : MonoBehaviour
{

    public bool rearPosition;
    public Transform droneTransform;

}
