/*
 * Moves a shock wave forward each frame, widening it and lowering its damage with distance, and
 * charges a damage budget for every hit. Update handles flight, scaling and falloff.
 * OnTriggerEnter feeds ProcessCollision, which takes each landed hit's damage from the budget.
 * Running out of range or out of budget calls DisableBullet, which recycles the object at once or,
 * with destroyWithDelay, first hides the wave and waits out its trail in WaitBeforeDestroy.
 * OnEnable relies on the component references set by FindComponents and resets the per-shot state.
 */
using UnityEngine;
using System.Collections;

public class BulletShockWave : Bullet
{
    public float maxDamage = 200;
    public float minDamage = 50;
    public float totalDamage = 800;
    public bool destroyWithDelay;
    public float expansionCoeff;

    /// <summary>
    /// Remaining damage budget for this shot. OnEnable copies it from totalDamage, and each landed
    /// hit lowers it by the current damage.
    /// </summary>
    float totalDamageTemp;
    float damageDiff;
    float scale;
    bool start;
    bool collided;
    float travelledDistance;
    float waitBeforeDestroyTime;
    float maxWaitBeforeDestroyTime;

    Renderer myRenderer;
    Collider myCollider;
    TrailRenderer myTrailRenderer;

    void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            myTrailRenderer.Clear();
        }
        start = true;
        damageDiff = maxDamage - minDamage;
        totalDamageTemp = totalDamage;

        if (destroyWithDelay)
        {
            if (myRenderer != null)
            {
                myRenderer.enabled = true;
            }
            myCollider.enabled = true;
        }
    }

    void OnDisable()
    {
        travelledDistance = 0;
        StopAllCoroutines();
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance = travelledDistance + Time.deltaTime * bulletSpeed;
        // Width grows linearly with travel. With shootDistance 20, expansionCoeff 2 and 5 units
        // travelled, scale is 1.5 and localScale becomes (1.5, 1, 0.5).
        scale = 1 + travelledDistance / shootDistance * expansionCoeff;
        // Damage falls linearly from maxDamage at the muzzle to minDamage at full range. With the
        // defaults, 5 of 20 units gives 50 + 150 * 0.75 = 162.5.
        damage = minDamage + damageDiff * ((shootDistance - travelledDistance) / shootDistance);
        myTransform.localScale = new Vector3(scale, 1, scale / 3);

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
            return;
        }

        // A budget of exactly zero keeps the wave alive; only a budget below zero stops it, and
        // that is checked here in Update rather than at the hit.
        if (totalDamageTemp < 0)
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
        ProcessCollision(other);
    }

    protected void ProcessCollision(Collider other)
    {
        // Hits before the wave has moved 0.01 units are ignored. Any collider that carries a
        // Bullet, of whatever player, is passed over with no damage.
        if (travelledDistance < 0.01f)
        {
            return;
        }
        otherBullet = other.GetComponent<Bullet>();
        if (otherBullet != null)
        {
            return;
        }
        // The falloff reaches SetDamage as a share of maxDamage, the damage at the muzzle.
        collided = SetDamage(other, other.transform.position, damage / maxDamage, true, false, true);
        if (collided)
        {
            totalDamageTemp -= damage;
        }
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
        myCollider = myTransform.GetComponent<Collider>();
        myTrailRenderer = myTransform.GetComponent<TrailRenderer>();
        if (myTrailRenderer == null)
        {
            myTrailRenderer = GetComponentInChildren<TrailRenderer>();
        }
        if (myTrailRenderer != null && myTrailRenderer.enabled)
        {
            maxWaitBeforeDestroyTime = myTrailRenderer.time;
        }
        else
        {
            // With no enabled trail the wait is zero, so WaitBeforeDestroy recycles the object
            // within the same call that starts it.
            maxWaitBeforeDestroyTime = 0;
        }
    }

    protected IEnumerator WaitBeforeDestroy()
    {
        if (myRenderer != null)
        {
            myRenderer.enabled = false;
        }

        myCollider.enabled = false;

        waitBeforeDestroyTime = 0;
        while (waitBeforeDestroyTime < maxWaitBeforeDestroyTime)
        {
            waitBeforeDestroyTime = waitBeforeDestroyTime + Time.deltaTime;
            yield return null;
        }

        myTransform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }
}
