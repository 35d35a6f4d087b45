/*
 * An artillery shell that shows a shrinking, team-colored targeting marker for maxLifeTime seconds
 * and then explodes at hitPlace. ArtillaryStrike drives the countdown. Explode snaps the blast
 * point to the ground below, or to the nearest nav mesh spot, and damages the directly struck
 * collider without falloff. It applies linear falloff to the other colliders in the sphere.
 * DisableBullet then resets rotation and recycles the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;


public class BulletMortar : Bullet
{
    public Transform hitPlace;
    public Transform targetingSystem;

    public float explosionRadius = 5.0f;
    public float maxLifeTime = 3.0f;
    public int maxHits = 4;
    public float directHitDamageCoeff = 1.0f;

    Color allyColor = new Color(0.0f, 255.0f, 0.0f, 0.5f);
    Color enemyColor = new Color(255.0f, 0.0f, 0.0f, 0.6f);

    float lifetime;
    Collider[] colliders;
    int hits;
    float scaleFactor;
    float damageReduceDist;

    NavMeshHit nmHit;

    RaycastHit rcHit;
    Vector3 upperPoint;

    Collider directHitCollider;

    int hittableLayerMask = 6315008;


    void OnEnable()
    {
        // The marker stays invisible at zero scale until the strike coroutine starts a frame
        // later.
        targetingSystem.localScale = new Vector3(0f, 0f, 0f);

        StartCoroutine(ArtillaryStrike());
    }


    IEnumerator ArtillaryStrike()
    {
        // Wait a frame
        yield return null;        

        lifetime = 0.0f;
        scaleFactor = 1f;
        targetingSystem.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

        // The marker uses allyColor when this shell belongs to the local player's team and
        // enemyColor otherwise.
        if (PlayerId == PlayerSpawner.TeamId)
        {
            targetingSystem.GetComponent<Image>().color = allyColor;
        }
        else
        {
            targetingSystem.GetComponent<Image>().color = enemyColor;
        }

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;

            // Scale shrinks linearly from 1 toward 1/(maxLifeTime+1). With maxLifeTime 3 it is 0.5
            // at 2 s and 0.25 at impact, so the marker never reaches zero.
            scaleFactor = ((maxLifeTime + 1) - lifetime) / (maxLifeTime + 1);
            targetingSystem.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);

            yield return null;
        }


        hitPlace.rotation = Quaternion.identity;
        Explode(hitPlace.position);

        DisableBullet();
    }


    void Explode(Vector3 explosionPos)
    {
        directHitCollider = null;

        // Place it onto nav mesh
        upperPoint = new Vector3(explosionPos.x, explosionPos.y + 10f, explosionPos.z);
        // The ray starts 10 units above the aim point and travels 12 along this object's down
        // axis, so surfaces up to 2 units below the aim point are found. Whatever the ray hits
        // also becomes the direct-hit target.
        if (Physics.Raycast(upperPoint, -this.transform.up, out rcHit, 12f, layerMask.value))
        {
            directHitCollider = rcHit.collider;

            explosionPos = rcHit.point;
        }
        else if (NavMesh.SamplePosition(explosionPos, out nmHit, 1f, NavMesh.AllAreas))
        {
            // When the ray misses, a nav mesh point within 1 unit is used instead; if neither is
            // found, the original position stays.
            explosionPos = nmHit.position;
        }

        // Explosion effect
        hitEffectPrefab.Spawn(explosionPos, Quaternion.identity);

        // Detect hits and calculate damages
        colliders = null; 
        colliders = Physics.OverlapSphere(explosionPos, explosionRadius, hittableLayerMask);

        // Set damage
        hits = 0;

        // The direct hit takes directHitDamageCoeff without falloff and does not count toward
        // hits.
        if (directHitCollider != null)
        {
            SetDamage(directHitCollider, explosionPos, directHitDamageCoeff, false, false, false);
        }

        foreach (Collider col in colliders)
        {
            // Skipping it keeps the direct-hit collider from being damaged a second time by the
            // splash.
            if (col == directHitCollider) continue;

            // Falloff here is measured from the collider's own transform rather than its root.
            damageReduceDist = 1f - (Vector3.Distance(col.transform.position, explosionPos) / explosionRadius);
            damageReduceDist = Mathf.Max(0f, damageReduceDist);

            SetDamage(col, explosionPos, damageReduceDist, false, false, false);

            hits++;

            // The check follows the increment, so up to maxHits + 1 splash colliders are damaged,
            // which is five with the default of 4.
            if (hits > maxHits)
            {
                break;
            }
        }
    }


    protected override void DisableBullet()
    {
        base.DisableBullet();
        // Rotation is reset so a reused shell starts from identity rotation.
        transform.rotation = Quaternion.identity;
        gameObject.Recycle();
    }


    void OnDisable()
    {
        StopAllCoroutines();
    }

}
