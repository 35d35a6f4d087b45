/*
 * Runs a timed effect on each enable. It plays the attached sound if sounds are enabled and resets
 * any child LineRenderer to startSize. A per-frame coroutine then optionally scales the object and
 * narrows the beam until maxLifeTime passes, then recycles or just disables the object.
 */
using UnityEngine;
using System.Collections;

public class ObjectLifetime : MonoBehaviour
{
    public bool justDisablie;
    public bool collapse;

	public float maxLifeTime = 0.75f;
    public float startSize = 2;
    
    private AudioSource audioEffect;
    private float collapseCoef;
    private float currentWidth;
    private float lifetime;
    private float maxBeamPower;

	private LineRenderer lr;
    private Transform myTransform;

    void Awake()
    {
        audioEffect = GetComponent<AudioSource>();
        lr = GetComponentInChildren<LineRenderer>();
        // The starting width is captured once, before any enable, as the full width that narrowing
        // scales from.
        maxBeamPower = lr != null ? lr.startWidth : 0;
        myTransform = transform;
    }

    void OnEnable()
    {
        StartCoroutine(LifeTime());
        if (SettingsManager.enableSounds && audioEffect != null)
        {
            audioEffect.Play();
        }
        if (lr != null)
        {
            lr.startWidth = startSize;
            lr.endWidth = startSize;
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator LifeTime()
    {
        lifetime = 0f;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            if (collapse && lifetime < 1f)
            {
                collapseCoef = lifetime;
                myTransform.localScale = new Vector3(startSize * collapseCoef, startSize * collapseCoef, startSize * collapseCoef);
            }
            
            // Scale grows during the first second and shrinks over the last; with maxLifeTime 0.75
            // the shrink test is always true, so shrinking from 0.75 × startSize overrides growth.
            if ( collapse && lifetime > maxLifeTime - 1f)
            {
                collapseCoef = maxLifeTime - lifetime;
                myTransform.localScale = new Vector3(startSize * collapseCoef, startSize * collapseCoef, startSize * collapseCoef);
            }

            if (lr != null && lifetime < maxLifeTime - 1f)
            {
                // Width falls linearly to zero over the first maxLifeTime - 1 seconds; e.g.
                // maxLifeTime 3, full width 1, lifetime 1 gives 0.5.
                currentWidth = (((maxLifeTime - 1f) - lifetime) / (maxLifeTime - 1f)) * maxBeamPower;
                if (currentWidth < 0.05f)
                {
                    currentWidth = 0;
                }
                lr.startWidth = currentWidth;
                lr.endWidth = currentWidth;
            }

            yield return null;
        } 

        if (!justDisablie)
            gameObject.Recycle();
        else
            gameObject.SetActive(false);
    }
}
