/*
 * Shows a LineRenderer beam that reaches maxLength along local z and thins to nothing over
 * maxLifeTime, then turns its object off unless noAutoDisable is set. With maxLifeTime 0 or less,
 * the beam keeps full width and stays on.
 */
using UnityEngine;
using System.Collections;

public class LaserRay : MonoBehaviour
{
    public float maxLength;
    public float maxLifeTime;
    public bool noAutoDisable;

    private LineRenderer lr;
    private float lifeTime;
    private float maxBeamPower;
    private float currentWidth;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        // Keeps the authored start width as full beam width, so every enable can restore it after
        // a previous shrink.
        maxBeamPower = lr == null ? 0 : lr.startWidth;
    }

    void OnEnable()
    {
        lr.SetPosition(1, new Vector3(0, 0, maxLength));
        lr.startWidth = maxBeamPower;
        lr.endWidth = maxBeamPower;
        if (maxLifeTime > 0)
            StartCoroutine(LifeTime());
    }


    IEnumerator LifeTime()
    {
        lifeTime = 0;
        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;
            if (lr != null && lifeTime < maxLifeTime)
            {
                // Width falls linearly. With full width 0.2 and a lifetime of 1, it is 0.1 at 0.5
                // s and about 0.048 at 0.76 s, which the next check rounds down to 0.
                currentWidth = (maxLifeTime - lifeTime) / maxLifeTime * maxBeamPower;
                if (currentWidth < 0.05f)
                {
                    currentWidth = 0;
                }
                lr.startWidth = currentWidth;
                lr.endWidth = currentWidth;
            }
            yield return null;
        }
        if (!noAutoDisable)
            gameObject.SetActive(false);
    }
}
