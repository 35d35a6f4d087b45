/*
 * Reports whether any trigger stayed in contact during the last physics step: FixedUpdate clears
 * the flag and OnTriggerStay sets it.
 */
using UnityEngine;

public class CollisionChecker : MonoBehaviour
{
    [SerializeField]
    private bool isInContact;

    public bool IsInContact
    {
        get { return isInContact; }
        set { isInContact = value; }
    }


    void FixedUpdate()
    {
        isInContact = false;
    }

    void OnTriggerStay(Collider other)
    {
        if(other != null)
            isInContact = true;
    }
}
