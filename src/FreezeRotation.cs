using UnityEngine;

/// <summary>
/// Keeps this object's rotation locked to the weapon platform's rotation around the Y axis
/// </summary>
public class FreezeRotation : MonoBehaviour {

    Quaternion rotation;
    Transform weaponPlatform;

    void  OnEnable ()
    {
        foreach (Transform child in transform.root.GetComponentsInChildren<Transform>(true))
        {
            if (child.name == "WeaponPlatform")
            {
                weaponPlatform = child;
                break;
            }
        }
        // Throws if no transform named WeaponPlatform exists under the root, including inactive
        // ones that the search also covers.
        rotation = weaponPlatform.rotation;
    }

	/// <summary>
	/// Runs in LateUpdate so the platform rotation is read after animation has moved it this frame.
	/// </summary>
	void LateUpdate ()
	{
		// Store the original rotation after all animations have been done
		rotation = weaponPlatform.rotation;
		// Set to our rotation
		rotation.x = 0f;
		// Zeroing x and z without renormalising keeps only the yaw part, and Unity normalises the
		// quaternion when it is assigned.
		rotation.z = 0f;
		transform.rotation = rotation;
	}
}
