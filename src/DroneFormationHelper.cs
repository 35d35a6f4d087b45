/*
 * Assigns drones to child slot markers by walking them in order. The search returns the slot a
 * drone already holds, or claims the first free slot of the requested front or rear kind.
 */
using UnityEngine;

public class DroneFormationHelper : MonoBehaviour {

    private DronePositionHelper[] dronePositionHelpers;
    private DronePositionHelper dronePositionHelper;
    int dpsCount;

    void OnEnable()
    {
        dronePositionHelpers = GetComponentsInChildren<DronePositionHelper>();
        dpsCount = dronePositionHelpers.Length;
    }

    public Transform getFormationPosition(Transform droneTransform, bool rearPosition)
    {
        for(int i = 0; i < dpsCount; i++)
        {
            dronePositionHelper = dronePositionHelpers[i];

            if (dronePositionHelper.droneTransform == droneTransform)
            {
                return dronePositionHelper.transform;
            }
            else if (dronePositionHelper.droneTransform == null && dronePositionHelper.rearPosition == rearPosition)
            {
                dronePositionHelper.droneTransform = droneTransform;

                // Clears any other slot still naming this drone, so each drone holds at most one
                // slot.
                for (int j = 0; j < dpsCount; j++)
                {
                    if (dronePositionHelpers[j].droneTransform == droneTransform && j != i)
                    {
                        dronePositionHelpers[j].droneTransform = null;
                    }
                }

                return dronePositionHelper.transform;
            }
        }

        // Null when the drone holds no slot and no free slot of the requested kind remains.
        return null;
    }
}
