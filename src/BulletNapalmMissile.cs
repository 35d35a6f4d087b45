/*
 * A homing missile variant whose impact damages up to five colliders around it and, when
 * destroyWithDelay is set, keeps doing so as an invisible burning area. Explode ignores the struck
 * collider: it spawns the effect, runs Burn once and hands over to DisableBullet. DisableBullet
 * either recycles at once or starts BurnBeforeDestroy, which repeats Burn every burnEverySec until
 * maxBurnTime has passed.
 */
using UnityEngine;
using System.Collections;


public class BulletNapalmMissile : BulletHomingMissile
{
    public float maxBurnTime;
    public float burnEverySec;

    float totalBurnTime;
    float burnTime;


    protected override void Explode(Collider otherCol)
    {
        hitEffectPrefab.Spawn(myTransform.position, myTransform.rotation);

        Burn();

        DisableBullet();
    }


    void Burn()
    {
        colliders = null;
        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        // Set damage
        maxHits = 5;
        hits = 0;
        foreach (Collider col in colliders)
        {

            // This uses the same linear falloff as the mine, and up to maxHits colliders (5) per
            // tick.
            damageReduceDist = 1f - (Vector3.Distance(col.transform.root.position, myTransform.position) / explosionRadius);
            damageReduceDist = Mathf.Max(0f, damageReduceDist);

            SetDamage(col, myTransform.position, damageReduceDist, false, false, false);

            hits++;

            if (hits >= maxHits)
            {
                break;
            }
        }
    }


    protected override void DisableBullet()
    {
        start = false;

        if (destroyWithDelay)
        {
            StartCoroutine(BurnBeforeDestroy());
        }
        else
        {
            myTransform.rotation = Quaternion.identity;
            gameObject.Recycle();
        }
    }


    protected IEnumerator BurnBeforeDestroy()
    {
        // Hiding the renderer and collider and stopping emission leaves only the timed damage
        // while the object stays active.
        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }

        myCollider.enabled = false;

        if (myParticleSystem != null)
        {
            emission.enabled = false;
        }

        totalBurnTime = 0.0f;
        burnTime = 0.0f;

        while (totalBurnTime < maxBurnTime)
        {
            // The tick test comes before deltaTime is added, so the first tick falls just after
            // burnEverySec. With maxBurnTime 3 and burnEverySec 1, roughly two ticks follow the
            // impact burn, depending on frame times.
            if(burnTime > burnEverySec)
            {
                Burn();
                burnTime = 0.0f;
            }

            burnTime += Time.deltaTime;
            totalBurnTime += Time.deltaTime;

            yield return null;
        }

        // In the delayed path, recycling happens only here, after the burn period ends.
        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}
