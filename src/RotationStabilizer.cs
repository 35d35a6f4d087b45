/*
 * Each LateUpdate, after other scripts have turned the object that frame, sets its Z Euler angle
 * to 0 while keeping the X and Y angles.
 */
using UnityEngine;

public class RotationStabilizer : MonoBehaviour 
{
    Transform myTransform;

    void Start()
    {
        myTransform = transform;
    }

    void LateUpdate()
    {
        myTransform.rotation = Quaternion.Euler(myTransform.rotation.eulerAngles.x, myTransform.rotation.eulerAngles.y, 0);
    }
}
