/*
 * Turns off every LaserSightScript under this object, inactive ones included, and sets each one's
 * LineRenderer to a fixed width of 0.075 at both ends.
 */
using UnityEngine;



public class DisableLaserSights : MonoBehaviour
{

    LineRenderer lr;

    public void DisableLS()
    {
        LaserSightScript[] lss = GetComponentsInChildren<LaserSightScript>(true);
        foreach (LaserSightScript ls in lss)
        {
            ls.enabled = false;
            lr = ls.GetComponent<LineRenderer>();
            if (lr != null)
            {
                lr.startWidth = 0.075f;
                lr.endWidth = 0.075f;
            }
        }
    }
}
