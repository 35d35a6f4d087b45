/*
 * Switches on the object's NavMeshAgent when the object starts.
 */
using UnityEngine;
using UnityEngine.AI;

public class NMAenabler : MonoBehaviour
{
    void Start()
    {
        NavMeshAgent nav = GetComponent<NavMeshAgent>();
        nav.enabled = true;
    }
}
