/*
 * Shows a LineRenderer beam of length maxLength that fades its alpha linearly to zero over
 * maxLifeTime, then turns its object off unless noAutoDisable is set. With maxLifeTime 0 or less,
 * it does not fade.
 */
using UnityEngine;
using System.Collections;

public class LaserRayFade : MonoBehaviour
{
    public float maxLength;
    public float maxLifeTime;
    public bool noAutoDisable;

    private LineRenderer lr;
    private float lifeTime;
    private float startAlpha;
    private Color startColor;
    private Color currentColor;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
        startColor = lr.startColor;
        // The start color's RGB is copied to both ends while fading, so any separate end color is
        // replaced on the first fade frame.
        currentColor = lr.startColor;
        startAlpha = startColor.a;
    }
    void OnEnable()
    {
        lr.SetPosition(1, new Vector3(0, 0, maxLength));
        if (maxLifeTime > 0)
            StartCoroutine(LifeTime());
    }

    IEnumerator LifeTime()
    {
        lifeTime = 0;
        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;
            if (lifeTime < maxLifeTime)
            {
                // With start alpha 1 and a lifetime of 2, alpha is 0.75 at 0.5 s.
                currentColor.a = Mathf.Lerp(startAlpha, 0, lifeTime / maxLifeTime);
                lr.startColor = currentColor;
                lr.endColor = currentColor;
            }
            yield return null;
        }
        if (!noAutoDisable)
            gameObject.SetActive(false);
    }
}
