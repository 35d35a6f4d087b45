/*
 * Each frame places this object ahead of the camera along its forward direction, at a fixed height
 * above or below it. The third-person or twin-stick pair of offsets is chosen from the current
 * setting.
 */
using UnityEngine;

public class FollowTheCamera : MonoBehaviour {

	public float offsetThirdPersonX;
	public float offsetThirdPersonY;

	public float offsetTwinStickX;
	public float offsetTwinStickY;

	private Transform myTransform;
	private Transform cameraTransform;
	private float myYpos;

	private bool thirdPersonMode;

	private Vector3 virtualLookAt;

	// Use this for initialization
	void Start () {
		cameraTransform = ObjectFinder.GetCamera().transform;
		myTransform = GetComponent<Transform>();
		myYpos = myTransform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		thirdPersonMode = SettingsManager.enableThirdPersonMode;
		if(thirdPersonMode)
		{
			myYpos = cameraTransform.position.y + offsetThirdPersonY;
			virtualLookAt = cameraTransform.position + cameraTransform.forward * offsetThirdPersonX;
			// With the camera at (0,10,0) facing (0,0,1), X 5 and Y -2 give (0,8,5); the height
			// gained from the forward step is discarded.
			virtualLookAt.y = myYpos;
			myTransform.position = new Vector3(virtualLookAt.x, myYpos, virtualLookAt.z);
		}
		else
		{			
			myYpos = cameraTransform.position.y + offsetTwinStickY;
			virtualLookAt = cameraTransform.position + cameraTransform.forward * offsetTwinStickX;
			virtualLookAt.y = myYpos;
			myTransform.position = new Vector3(virtualLookAt.x, myYpos, virtualLookAt.z);
		}
	}
}
