/*
 * Each frame, rolls the "WeaponPlatform" child around its local z axis based on the network
 * agent's weapon rotation angle while the ship is moving. It eases toward that target roll and
 * back to level when the ship stops.
 */
using UnityEngine;

//Very basic animation controller.

public class SpaceshipAnimationControl : MonoBehaviour 
{
	NetworkAgent networkAgent = null;
	PlayerController pc = null;
	Transform weaponPlatform;

	/// <summary>
	/// Used as the easing rate; replaced by the player controller's speed when that component is
	/// present.
	/// </summary>
	float krengenSpeed =  10;
	Vector3 wpLocalRot;

	float cross;
	float lookAngleHorizontal;
	float krengenAngleTemp;

	public float krengenAngleTempLerp;

	bool moving;

    void OnEnable() 
	{
		pc = GetComponent<PlayerController>();
		networkAgent = GetComponent<NetworkAgent>();

		if (pc != null)
		{
			krengenSpeed = pc.PlayerSpeed;
		}

		//HardCoded for the space ship only
		foreach(Transform child in transform.root.GetComponentsInChildren<Transform>(true))
			switch(child.name)
			{
				// The search covers the whole hierarchy from the root, inactive objects included;
				// if several children share the name, the last one found is kept.
				case "WeaponPlatform":
					weaponPlatform = child;
					break;
			}
	}

	public void SetKrengen()
	{
		if (networkAgent == null)
		{
			return;
		}

		// Speeds below 0.5 count as standing still, so small joystick noise does not tilt the
		// platform.
		moving = networkAgent.LinearMovingSpeed >= 0.5f ? true : false;//With 0.5f minimal speed to ignore the noise from the joystick

		lookAngleHorizontal = networkAgent.WpRotAngle;

		// The target is -30 times the sine of the angle. At 90 degrees it is -30, at 30 degrees it
		// is -15, and when not moving it is 0.
		krengenAngleTemp = !moving ? 0 : -30 * Mathf.Sin(Mathf.Deg2Rad * lookAngleHorizontal);
		// Moves a fraction deltaTime times speed toward the target each frame. With speed 10 and a
		// 0.02 s frame that fraction is 0.2; Mathf.Lerp clamps the fraction at 1.
		krengenAngleTempLerp = Mathf.Lerp(krengenAngleTempLerp, krengenAngleTemp, Time.deltaTime * krengenSpeed);

		// Keeps the current x and y angles and replaces only the roll; this requires that
		// weaponPlatform was found in OnEnable.
		wpLocalRot = weaponPlatform.localRotation.eulerAngles;
		weaponPlatform.localRotation = Quaternion.Euler(wpLocalRot.x, wpLocalRot.y, krengenAngleTempLerp);
	}

	void Update()
	{
		SetKrengen();
	}

}
