/*
 * Moves a projectile straight ahead, can jitter its trail, and applies one hit whose damage falls
 * off with range. Update moves the projectile and calls DisableBullet once it passes
 * shootDistance. OnTriggerEnter and OnTriggerStay both go through ProcessCollision until a hit
 * lands. With destroyWithDelay, DisableBullet starts WaitBeforeDestroy, which hides the body,
 * collider, line and particles, fades the inner trail alpha keys and then recycles the object.
 * OnEnable undoes the hiding and restores the alphas that FindComponents saved, and subclasses
 * reuse these protected fields and routines.
 */
using UnityEngine;
using System.Collections;

public class BulletSlow : Bullet
{
    public bool destroyWithDelay;

    [Space(10)]
    public bool makeCurveTrail;
    public bool curveTrail2d;
    public float trailDisappearTime;
    public float curveStep;
    public float curvePower;
    [Space(10)]
    public Transform trailTransform;

    protected bool start;
    protected bool collided;

    protected float travelledDistance;
    protected float waitBeforeDestroyTime;
    protected float maxWaitBeforeDestroyTime;

    /// <summary>
    /// Distance travelled since the last trail jitter, compared with curveStep in Update.
    /// </summary>
    private float trDistrtDist;

    protected Renderer myRenderer;
    protected Collider myCollider;
    protected ParticleSystem myParticleSystem;
    protected LineRenderer lineRenderer;
    protected TrailRenderer myTrailRenderer;
    protected Component myHalo;
    /// <summary>
    /// EmissionModule is a struct, but setting enabled on this stored copy still switches the
    /// particle system's emission.
    /// </summary>
    protected ParticleSystem.EmissionModule emission;

    private float alphaProp;
    /// <summary>
    /// Alpha of each trail gradient key as configured. It is saved only when trailDisappearTime is
    /// positive and stays null otherwise, which turns off the alpha reset.
    /// </summary>
    private float[] initialAlphas;
    private int gradCount;

    private Gradient gradient;
    private GradientAlphaKey[] initialAlphaKeys;
    private GradientAlphaKey[] tempAlphaKeys;

    void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            myTrailRenderer.Clear();
        }
        start = true;
        collided = false;

        if (destroyWithDelay)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }

            if (myParticleSystem != null)
            {
                emission.enabled = true;
            }

            if (lineRenderer != null)
            {
                lineRenderer.enabled = true;
            }

            myCollider.enabled = true;

            ResetTrailGradient();
        }
    }

    void OnDisable()
    {
        travelledDistance = 0;
        StopAllCoroutines();
    }

    // Also prepares the keys WaitBeforeDestroy fades; a bullet without a fading trail has none.
    protected void ResetTrailGradient()
    {
        if (initialAlphas == null)
        {
            return;
        }
        // The gradient and its keys are kept in fields so the fade loop can edit and reassign them
        // each frame. The gradient has to be assigned back to the trail for any change to show.
        gradient = myTrailRenderer.colorGradient;
        tempAlphaKeys = gradient.alphaKeys;
        for (int i = 0; i < tempAlphaKeys.Length; i++)
        {
            tempAlphaKeys[i].alpha = initialAlphas[i];
        }
        gradient.alphaKeys = tempAlphaKeys;
        myTrailRenderer.colorGradient = gradient;
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance = travelledDistance + Time.deltaTime * bulletSpeed;

        if (makeCurveTrail)
        {
            // Each time more than curveStep of travel has passed, the trail anchor jumps to a
            // random offset within plus or minus curvePower on x, and on y as well in 2D. The
            // counter is tested before it grows, so the jump lands one frame after the step is
            // crossed.
            if (trDistrtDist > curveStep)
            {
                trDistrtDist = 0;
                if (curveTrail2d)
                {
                    trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), Random.Range(-curvePower, curvePower), 0);
                }
                else
                {
                    trailTransform.localPosition = new Vector3(Random.Range(-curvePower, curvePower), 0, 0);
                }
            }
            trDistrtDist = trDistrtDist + Time.deltaTime * bulletSpeed;
        }

        if (travelledDistance > shootDistance)       
        {
            DisableBullet();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!start)
        {
            return;
        }

        // Once a hit has landed, the bullet ignores further triggers until it is enabled again.
        if (collided)
        {
            return;
        }

        ProcessCollision(other);
    }

    /// <summary>
    /// Also tests colliders that were already overlapping, retrying each physics step while no hit
    /// has landed.
    /// </summary>
    protected void OnTriggerStay(Collider other)
    {
        if (!start)
        {
            return;
        }

        if (collided)
        {
            return;
        }

        ProcessCollision(other);
    }

    protected void ProcessCollision(Collider other)
    {
        if (travelledDistance < 0.01f)
        {
            return;
        }

        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null)
        {
            // Only bullets of the same player are skipped; other players' bullets and anything
            // else go on to SetDamage.
            if (otherBullet.PlayerId == PlayerId)
            {
                return;
            }
        }

        // Damage stays full up to 60% of range, then drops linearly toward zero at full range,
        // clamped at 0.1. With shootDistance 20, 16 units gives (1 - 0.8) / 0.4 = 0.5, and 19.5
        // units gives 0.0625, which is raised to 0.1. Ranges under 15 never fall off.
        if (shootDistance >= 15 && reduceDamageWithDistance)
        {
            if (travelledDistance / shootDistance < 0.6f)
            {
                distanceDamageReduceCoeff = 1;
            }
            else
            {
                distanceDamageReduceCoeff = (1 - travelledDistance / shootDistance) / 0.4f;
                distanceDamageReduceCoeff = distanceDamageReduceCoeff < 0.1f ? 0.1f : distanceDamageReduceCoeff;
            }
        }
        else
        {
            distanceDamageReduceCoeff = 1;
        }

        // collided stays false when SetDamage reports no hit, so a later trigger can still deal
        // damage.
        collided = SetDamage(other, myTransform.position, distanceDamageReduceCoeff, true, true, false);
    }

    protected override void DisableBullet()
    {
        base.DisableBullet();
        start = false;

        if (destroyWithDelay)
        {
            StartCoroutine(WaitBeforeDestroy());
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }
    }

    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();

        myRenderer = myTransform.GetComponent<MeshRenderer>();
        if (myRenderer == null)
        {
            myRenderer = GetComponentInChildren<MeshRenderer>();
        }

        if (lineRenderer == null)
        {
            lineRenderer = GetComponentInChildren<LineRenderer>();
        }

        myCollider = myTransform.GetComponent<Collider>();
        myParticleSystem = myTransform.GetComponent<ParticleSystem>();
        if (myParticleSystem == null)
        {
            myParticleSystem = GetComponentInChildren<ParticleSystem>();
        }

        if (myParticleSystem != null)
        {
            emission = myParticleSystem.emission;
        }

        myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
        if (myTrailRenderer == null)
        {
            myTrailRenderer = GetComponentInChildren<TrailRenderer>();
        }
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
            maxWaitBeforeDestroyTime = myTrailRenderer.time;
            // A positive trailDisappearTime gives the trail six times that lifetime but sets the
            // wait to trailDisappearTime, so the alpha fade ends the trail before its points
            // expire.
            if (trailDisappearTime > 0)
            {
                myTrailRenderer.time = trailDisappearTime * 6f;
                maxWaitBeforeDestroyTime = trailDisappearTime;

                initialAlphaKeys = myTrailRenderer.colorGradient.alphaKeys;
                gradCount = initialAlphaKeys.Length;
                initialAlphas = new float[gradCount];
                for (int i = 0; i < initialAlphas.Length; i++)
                {
                    initialAlphas[i] = initialAlphaKeys[i].alpha;
                }
            }
        }
        else
        {
            maxWaitBeforeDestroyTime = 0;
        }
    }

    protected IEnumerator WaitBeforeDestroy()
    {
        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }

        if (lineRenderer != null)
        {
            lineRenderer.enabled = false;
        }

        myCollider.enabled = false;

        if (myParticleSystem != null)
        {
            emission.enabled = false;
        }

        waitBeforeDestroyTime = 0;
        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime = waitBeforeDestroyTime + Time.deltaTime;
            if (trailDisappearTime > 0)
            {
                // alphaProp falls from 1 to 0 over the wait. With trailDisappearTime 0.5, at 0.25
                // seconds an inner key of alpha 0.8 drops to 0.4. The first and last keys keep
                // their alpha.
                alphaProp = 1 - waitBeforeDestroyTime / maxWaitBeforeDestroyTime;
                for (int i = 0; i < tempAlphaKeys.Length; i++)
                {
                    if (i != 0 && i != (gradCount - 1))
                    {
                        tempAlphaKeys[i].alpha = initialAlphas[i] * alphaProp;
                    }
                }
                gradient.alphaKeys = tempAlphaKeys;
                myTrailRenderer.colorGradient = gradient;
            }
            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}
