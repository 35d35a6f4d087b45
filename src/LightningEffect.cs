/*
 * Draws a flickering lightning bolt with a local-space LineRenderer: while enabled, a coroutine
 * redraws a new random curved path every maxLifeTime seconds and, after several redraws, tilts the
 * object in a new random direction.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class LightningEffect : MonoBehaviour {

    LineRenderer lr;
    public float maxLifeTime = 0.3f;
    public float shootDistance = 2f;
    public int NumberOfSegments = 9;
    public float Randomness = 0.01f;
    public float Radius = 10;
    public Color StartColor = Color.white;
    public Color EndColor = Color.white;

    private int counter = 0;
    private int maxCounter = 3;
    private float hitDistance;
    private Vector3 endPoint;

    private WaitForSeconds rotateWait;
    private WaitForSeconds updateWait;
	
    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        lr.useWorldSpace = false;
        lr.startColor = StartColor;
        lr.endColor = EndColor;

        // Built once here, so later changes to maxLifeTime do not change the redraw interval.
        updateWait = new WaitForSeconds(maxLifeTime);
        counter = 0;
        maxCounter = 3;
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(UpdateLightning());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void RotateLightning()
    {
        transform.localEulerAngles = new Vector3(Random.Range(25f, 45f), Random.Range(0f, 360f), 0);
    }

    IEnumerator UpdateLightning()
    {
        while (true)
        {
            RenderLightning(shootDistance);
            counter++;
            if (counter > maxCounter)
            {

                RotateLightning();
                counter = 0;
                // The first tilt comes after four redraws, because counter must exceed 3; after
                // that it comes every 4 to 7 redraws, since integer Random.Range excludes 7.
                maxCounter = Random.Range(3, 7);
            }
            yield return updateWait;
        }
    }

    //renders a meandering line from 0,0,0 to the target position
    void RenderLightning(float dist)
    {
        lr.positionCount = NumberOfSegments;
        Vector2 rand = Random.insideUnitCircle * Radius;
        
        for (int i = 1; i < NumberOfSegments - 1; i++)
        {
            // Each inner point lies on a parabola that is zero at z = 0 and z = dist; e.g. with 9
            // segments and dist 2, point 4 has z = 1 and x = rand.x/4, the peak.
            float z = (i * dist) / (NumberOfSegments - 1);
            float x = -(rand.x * z * z) / (2 * dist) + (z * rand.x / 2);
            float y = -(rand.y * z * z) / (2 * dist) + (z * rand.y / 2);

            lr.SetPosition(i, new Vector3(x + Random.Range(Randomness,-Randomness), y + Random.Range(Randomness,-Randomness), z));
        }

        // Pins the end point straight ahead on local z, with no jitter.
        lr.SetPosition(NumberOfSegments - 1, new Vector3(0, 0, dist));
    }
}
