using UnityEngine;

//UI image rotation, used on loadingScreen Popup WaitForSeconds
public class LoadingAnimator : MonoBehaviour {


    private RectTransform myTransform;
    [Tooltip("Angular Speed in degrees per seconds")]
    public float speed = 180f;
	void Awake () {
        myTransform = GetComponent<RectTransform>();
	}
	
	void Update () {
        // Multiplying by deltaTime keeps the speed in degrees per second whatever the frame rate.
        myTransform.Rotate(0f, 0f, speed * Time.deltaTime);
	}
}
