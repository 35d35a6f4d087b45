/*
 * Slides an object back and forth between two marker positions that are captured once at Start.
 */
using UnityEngine;

public class MoveBetweenAandB : MonoBehaviour {
    public Transform pos1Transform;
    public Transform pos2Transform;
    public float speed = 1f;
    
    private Transform myTransform;
    private Vector3 pos1;
    private Vector3 pos2;

    // Use this for initialization
    void Start () {
        pos1 = pos1Transform.position;
        pos2 = pos2Transform.position;
        myTransform = transform;
    }

    // Update is called once per frame
    void Update() {
        // PingPong takes Time.time*speed from 0 up to 1 and back, so with speed 1 each leg takes
        // one second.
        myTransform.position = Vector3.Lerp(pos1, pos2, Mathf.PingPong(Time.time * speed, 1));
    }
}
