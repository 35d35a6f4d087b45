/*
 * A hitscan rifle shot: one frame after enabling, it raycasts along its forward axis and draws its
 * line to the hit or to shootDistance. On a hit it spawns an impact effect and applies full
 * damage, and a parallel 0.1-second timer recycles the object.
 */
using UnityEngine;
using System.Collections;

public class BulletRifle : Bullet
{
    float maxLifeTime = 0.1f;

    LineRenderer lr;

    RaycastHit rcHit;

    float lifetime;

    Quaternion rotation;


    protected override void FindComponents()
    {
        base.FindComponents();

        myTransform = GetComponent<Transform>();
    }


    void OnEnable()
    {
        StopAllCoroutines();

        // The LineRenderer is looked up again on each enable.
        lr = GetComponent<LineRenderer>();
        StartCoroutine(wait());
    }


    void OnDisable()
    {
        StopAllCoroutines();
    }


    IEnumerator Shoot()
    {
        lifetime = 0.0f;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }


    IEnumerator wait()
    {
        yield return null;

        // The recycle timer starts before the raycast, so the line shows for about 0.1 s whether
        // or not anything is hit.
        StartCoroutine(Shoot());

        hit();
    }


    void hit()
    {
        if (Physics.Raycast(transform.position, myTransform.forward, out rcHit, shootDistance, layerMask.value))
        {
            // The hit layer's single bit is compared with layerMaskStone, so the wall effect is
            // chosen only on an exact match and only when a wall prefab is set.
            if ((1 << rcHit.transform.gameObject.layer) == layerMaskStone && hitEffectPrefabWall != null)
            {
                hitEffect = hitEffectPrefabWall;
            }
            else
            {
                hitEffect = hitEffectPrefab;
            }

            lr.SetPosition(1, new Vector3(0, 0, rcHit.distance));

            // The impact effect is turned to face out along the surface normal.
            rotation = Quaternion.LookRotation(rcHit.normal);
            hitEffect.Spawn(rcHit.point, rotation);

            // As every bullet: the own team takes no damage and a force field takes it in place of
            // its unit.
            SetDamage(rcHit.collider, rcHit.point, 1f, false, false, false);
        }
        else
        {
            lr.SetPosition(1, new Vector3(0, 0, shootDistance));
        }
    }
}
