/*
 * Copies the target's world rotation every frame; with no target, rotation is left as is.
 */
using UnityEngine;

public class RotationRepeater : MonoBehaviour {
    public Transform target;
    Transform myTransform;

    private void Awake()
    {
        myTransform = transform;
    }

    void Update()
    {
        if (target != null) {
            myTransform.rotation = target.rotation;
        }
    }
}
