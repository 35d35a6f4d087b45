/*
 * A piercing beam that, one frame after enabling, casts a 50-unit ray through every collider on
 * layerMask. It damages them nearest first, one per frame, up to maxHitCount, with damage dropping
 * over the far part of shootDistance. The line renderer then narrows from maxBeamPower to zero
 * over half a second, and the object is recycled.
 */
using System.Collections;
using UnityEngine;


public class BulletRailgun : Bullet
{
    public float maxHitCount;
    public float maxBeamPower = 0.7f;

    LineRenderer lr;

    float maxLifeTime = 0.5f;
    float beamPower;

    Quaternion rotation;

    RaycastHit[] hits;
    RaycastHit rcHit;


    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();
        lr = GetComponent<LineRenderer>();
    }


    void Start()
    {
        // Ten hit-effect instances are pooled in advance.
        hitEffectPrefab.CreatePool(10);
    }


    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(Hit());
    }


    void OnDisable()
    {
        StopAllCoroutines();
    }


    IEnumerator Hit()
    {
        yield return null;

        // RaycastAll results are not sorted by distance, so they are sorted here, nearest first.
        hits = Physics.RaycastAll(myTransform.position, myTransform.forward, 50f, layerMask.value);
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        rcHit = new RaycastHit();
        int counter = 0;
        float relativeDistance = 0.0f;

        if(hits.Length > 0)
        {
            // Before the loop, rcHit holds the farthest hit, but each damaged hit below overwrites
            // it.
            rcHit = hits[hits.Length - 1];
        }

        // The beam is drawn at full shootDistance unless the hit limit shortens it.
        lr.SetPosition(1, new Vector3(0, 0, shootDistance));

        while (counter <= (hits.Length - 1))
        {
            // DAMAGE
            try
            {
                rcHit = hits[counter];

                if (damage > 0 && reduceDamageWithDistance)
                {
                    // relativeDistance is hit distance over shootDistance, and anything below 0.6
                    // takes full damage.
                    relativeDistance = Vector3.Distance(hits[counter].point, myTransform.position) / shootDistance;

                    if (relativeDistance < 0.6f)
                    {
                        distanceDamageReduceCoeff = 1.0f;
                    }
                    else
                    {
                        // Beyond 0.6, damage falls linearly: 0.8 gives 0.5. A value of 1.0 or
                        // more, from hits past shootDistance but within the 50-unit ray, gives 0
                        // or less and is clamped to 0.1.
                        distanceDamageReduceCoeff = (1.0f - relativeDistance) / 0.4f;
                        distanceDamageReduceCoeff = Mathf.Clamp(distanceDamageReduceCoeff, 0.1f, 1.0f);
                    }
                }
                else
                {
                    distanceDamageReduceCoeff = 1.0f;
                }

                SetDamage(rcHit.collider, rcHit.point, distanceDamageReduceCoeff, true, false, false);
            }
            catch { }

            yield return null;

            counter++;

            // Reaching the limit ends the beam at the last damaged hit; if the hits run out first,
            // the beam keeps its full length.
            if (counter == maxHitCount)
            {
                lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));
                break;
            }
        }

        float fadeTime = 0;

        while (fadeTime < maxLifeTime)
        {
            fadeTime += Time.deltaTime;

            // Width falls linearly, so at 0.25 s of the 0.5 s fade it is half of maxBeamPower.
            beamPower = ((maxLifeTime - fadeTime) / maxLifeTime) * maxBeamPower;
            lr.startWidth = beamPower;
            lr.endWidth = beamPower;

            yield return null;
        }

        gameObject.Recycle();
    }

}
