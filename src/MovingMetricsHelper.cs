/*
 * Runs on the locally controlled object only and, every frame, measures how fast it moves. It can
 * also measure the yaw angle between its movement and the weapon platform's flat forward
 * direction, and how fast the platform turns, and writes these values into the NetworkAgent.
 * Update does nothing until a coroutine started in Awake has waited two seconds and read the
 * agent's LocalControl flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MovingMetricsHelper : MonoBehaviour
{
    private bool localControl;

    public bool calculateWpRotAngle;
    public bool calculateWpRotSpeed;

    private NetworkAgent networkAgent;
    private Vector3 movingVector;
    private Vector3 newLookDir;
    private Vector3 posOneFrameAgo;
    private Transform weaponPlatform;

    float linearMovingSpeed;

    int sign;
    float rotationAngle;
    
    float rotLocalFrameAgo;
    float rotLocal;
    float rotationSpeed;

    Transform myTransform;

    float cross;
    Vector3 lookDirV3;

    float rotationAngleNL;

    private void Awake()
    {
        FindElements();
    }

    void Update()
    {
        if (!localControl) return;

        movingVector = myTransform.position - posOneFrameAgo;
        posOneFrameAgo = myTransform.position;
        newLookDir = weaponPlatform.forward;

        // Speed is distance over frame time, and anything under 0.2 units per second is sent as
        // zero. For example, 0.1 units in a 0.02 s frame gives 5 and passes, while 0.003 units
        // gives 0.15 and becomes 0.
        linearMovingSpeed = movingVector.magnitude / Time.deltaTime;
        if (linearMovingSpeed < 0.2f) linearMovingSpeed = 0f;
        networkAgent.LinearMovingSpeed = linearMovingSpeed;

        if (calculateWpRotAngle)
        {
            newLookDir = new Vector3(weaponPlatform.forward.x, 0, weaponPlatform.forward.z);

            // The y of the cross product tells which side the look direction lies on. A negative y
            // gives +1 and a positive one gives -1, and within 0.01 of zero the sign stays +1, so
            // the angle runs from -180 to 180.
            cross = Vector3.Cross(movingVector, newLookDir).y;
            if (Mathf.Abs(cross) > 0.01f)
            {
                sign = cross < 0f ? 1 : (-1);
            }
            else sign = 1;

            rotationAngleNL = Vector3.Angle(movingVector, newLookDir) * sign;

            networkAgent.WpRotAngle = rotationAngleNL;  
        }

        if (calculateWpRotSpeed)
        {
            rotLocalFrameAgo = rotLocal;
            rotLocal = weaponPlatform.localEulerAngles.y;

            // DeltaAngle takes the short way round, so going from 350 to 10 degrees counts as 20,
            // not 340.
            rotationSpeed = Mathf.Abs(Mathf.DeltaAngle(rotLocalFrameAgo, rotLocal)) / Time.deltaTime;
            networkAgent.WpRotSpeed = rotationSpeed;
        }
    }

  
    void FindElements()
    {
        StartCoroutine(findNetworkAgent());
        ComponentFinder componentFinder = GetComponent<ComponentFinder>();
        weaponPlatform = componentFinder.WeaponPlatform();
        myTransform = transform;
    }

    IEnumerator findNetworkAgent() //waiting for sockets, network agents etc. for local game
    {
        yield return new WaitForSeconds(1f);
        yield return new WaitForSeconds(1f);
        networkAgent = transform.GetComponent<NetworkAgent>();
        if(networkAgent != null) localControl = networkAgent.LocalControl;
        else localControl = false;
        if (localControl)
        {
            // The first Update measures from where it stands and the platform faces now, not from zero.
            posOneFrameAgo = myTransform.position;
            rotLocal = weaponPlatform.localEulerAngles.y;
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
