/*
 * Flies a shrapnel piece straight ahead at a speed that can vary by up to five percent per shot.
 * Collision, disabling and trail fading come from BulletSlow; this class's own OnEnable and Update
 * stand in place of the base versions.
 */
using UnityEngine;

public class BulletShrapnel : BulletSlow
{
    public bool chaoticSpeed;
    float tempBulletSpeed;

    ParticleSystem.EmissionModule em;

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

            myCollider.enabled = true;

            if (myParticleSystem != null)
            {
                em = myParticleSystem.emission;
                em.enabled = true;
            }
            ResetTrailGradient();
        }

        if (chaoticSpeed)
        {
            // With bulletSpeed 100 the piece flies at between 95 and 105. Travel is counted at
            // this speed, so faster pieces reach shootDistance sooner.
            tempBulletSpeed = bulletSpeed * Random.Range(0.95f, 1.05f);
        }
        else
        {
            tempBulletSpeed = bulletSpeed;
        }
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        myTransform.Translate(0, 0, tempBulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance = travelledDistance + Time.deltaTime * tempBulletSpeed;

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
        }
    }
}
