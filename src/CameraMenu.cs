/*
 * A menu and armory variant of the camera that reuses the base search and target setup but
 * replaces the following with three modes. Armory mode pins the camera to armoryCameraPosition,
 * and third-person eases to the anchor at rate 10. Top-down holds a fixed offset and rotation from
 * the player, with no smoothing, shake or joystick shift.
 */
using UnityEngine;

public class CameraMenu : CameraFollow {
	public Transform armoryCameraPosition;
	public Vector3 menuCamOffset;
	public Vector3 menuCamRotationAngles;



	private Quaternion menuCamRotation;
	private bool armoryMode;
	// Use this for initialization
	protected override void SetOffsets ()
	{
		base.SetOffsets ();
		// Gives a shorter top-down distance than the base -12. The rotation is converted once here
		// rather than every frame.
		twinStickOffset = offsetPlatform + new Vector3(0f, 0f, -8f);
		menuCamRotation = Quaternion.Euler(menuCamRotationAngles);
	}
	
	// Update is called once per frame
	void Update () {
		if(armoryMode)
		{
			myTransform.position = armoryCameraPosition.position;
			myTransform.rotation = armoryCameraPosition.rotation;
		}
		else if(target != null)
		{
			if(SettingsManager.enableThirdPersonMode)
			{
				myTransform.position = Vector3.Slerp(myTransform.position, target.position, Time.deltaTime * 10f);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, target.rotation, Time.deltaTime * 10f);

			}
			else
			{
				myTransform.position = targetPlayer.position + menuCamOffset;
				myTransform.rotation = menuCamRotation;

			}

		}
		else
		{
			if(!cooldown)
				StartCoroutine(FindPlayer());
		}
	}

	public void ActivateArmoryCameraMode(bool activate)
	{
		// Applies the pose immediately, so a mode switch does not wait for the next Update.
		armoryMode = activate;
		if(armoryMode)
		{
			myTransform.position = armoryCameraPosition.position;
			myTransform.rotation = armoryCameraPosition.rotation;
		}
		else if(target != null)
		{
			if(SettingsManager.enableThirdPersonMode)
			{
				myTransform.position = target.position;
				myTransform.rotation = target.rotation;
			}
			else
			{
				myTransform.position = targetPlayer.position + menuCamOffset;
				myTransform.rotation = menuCamRotation;
			}
		}
		else
		{
			if(!cooldown)
				StartCoroutine(FindPlayer());
		}

	}

}
