/*
 * Sizes a laser sight line four times per second. It casts a ray forward against a fixed set of
 * layers and stops the line one unit past the hit point, never longer than maxLength. The loop
 * starts in OnEnable.
 */
using UnityEngine;
using System.Collections;

public class LaserSightScript : MonoBehaviour
{
    private LineRenderer lr;
    /// <summary>
    /// A single cached wait object is reused on every loop pass instead of a new one being made
    /// each time.
    /// </summary>
    private WaitForSeconds laserSightWait = new WaitForSeconds(0.25f);
    public float maxLength;
    /// <summary>
    /// The mask takes in layers 0, 8, 9, 11, 12 and 14. Colliders on other layers are ignored and
    /// do not shorten the line.
    /// </summary>
    private int layerMask = 1 << 0 | 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 14;
    private RaycastHit hit;
    private Transform myTransform;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        myTransform = GetComponent<Transform>();
    }

    void OnEnable()
    {
        StartCoroutine(LaserSightCooldown());
    }


    IEnumerator LaserSightCooldown()
    {
        while (true)
        {
            if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, maxLength, layerMask))
            {
                if (hit.collider)
                {
                    // With maxLength 50, a hit at 10 ends the line at 11. A hit at 49.5 would give
                    // 50.5, which is not below 50, so the line is capped at 50.
                    if (hit.distance + 1 < maxLength)
                    {
                        lr.SetPosition(1, new Vector3(0, 0, hit.distance + 1));
                    }
                    else
                    {
                        lr.SetPosition(1, new Vector3(0, 0, maxLength));
                    }
                }
            }
            else
            {
                lr.SetPosition(1, new Vector3(0, 0, maxLength));
            }
            yield return laserSightWait;
        }
    }
}
