/*
 * Steers a BulletSlow projectile toward one enemy picked a frame after it is enabled, leading the
 * target by its movement over the last frame. OnEnable starts WaitForLock when homingSensitivity
 * is nonzero. WaitForLock picks the nearest enemy in range, or with a positive lockAngle only
 * enemies inside that cone and in line of sight, and records the target's position. Update then
 * turns the bullet toward the predicted point before moving it, and collision and disabling come
 * from BulletSlow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletSmart : BulletSlow
{
    public float homingSensitivity;
    public bool heightCorrected;
    public float lockAngle;

    bool changeDirectionCooldown;

    Transform LockOnTarget;

    Transform target;

    Quaternion rotation;
    Vector3 oneFrameAgo;
    Vector3 targetPositionCorrected;
    Vector3 targetSpeed;
    Vector3 rayDirection;

    float distanceToTarget;
    float shellTimeToTarget;

    float distance;
    float damageReduceDist;

    float targetDistance;

    Collider[] colliders;
    int maxHits;
    int hits;

    RaycastHit hit;

    List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

    /// <summary>
    /// Bit mask of layers 11, 12 and 14; the ray in CanSeeTarget stops only at colliders on these
    /// layers.
    /// </summary>
    int hittableLayerMask = (1 << 11) | (1 << 12) | (1 << 14);

    ParticleSystem.EmissionModule em;

    void OnEnable()
    {
        if (myTrailRenderer != null)
        {
            myTrailRenderer.Clear();
        }

        LockOnTarget = null;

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

        if (homingSensitivity != 0)
        {
            StartCoroutine(WaitForLock());
        }
    }

    IEnumerator WaitForLock()
    {
        // The search runs one frame after the enable, and the chosen target is kept for the rest
        // of the flight.
        yield return null;
        LockOnTarget = lockAngle > 0 ? FindNewTargetAdvanced() : FindNewTarget();
        if (LockOnTarget != null)
        {
            oneFrameAgo = LockOnTarget.position;
        }
    }

    void Update()
    {
        if (!start)
        {
            return;
        }

        // A stopped time (zero frame time) leaves the aim as it is, as the lead divides by it.
        if (LockOnTarget != null && Time.deltaTime > 0)
        {
            // Movement over the last frame, from the position recorded at the lock.
            targetSpeed = LockOnTarget.position - oneFrameAgo;

            oneFrameAgo = LockOnTarget.position;

            distanceToTarget = Vector3.Distance(LockOnTarget.position, myTransform.position);

            shellTimeToTarget = distanceToTarget / bulletSpeed;

            // The lead point is the movement per frame times the number of frames the shell needs,
            // tripled. A target that moved 0.2 units in a 0.02 s frame, 30 units from a bullet at
            // speed 60, gives 0.5 s and 25 frames, so the aim is 15 units ahead.
            targetPositionCorrected = LockOnTarget.position + targetSpeed * (shellTimeToTarget / Time.deltaTime) * 3;

            if (heightCorrected)
            {
                // Sets the aim height to the target's height plus twice its difference from the
                // bullet's height. A bullet at 2 and a target at 1 give an aim height of -1.
                targetPositionCorrected.y = 3 * LockOnTarget.position.y - 2 * myTransform.position.y;
            }

            relativePos = (targetPositionCorrected) - myTransform.position;
            rotation = Quaternion.LookRotation(relativePos);

            // Turns the fraction homingSensitivity * deltaTime of the remaining rotation each
            // frame. Sensitivity 5 at 0.02 s turns 10% per frame.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, homingSensitivity * Time.deltaTime);
        }
        myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);

        travelledDistance = travelledDistance + Time.deltaTime * bulletSpeed;

        if (travelledDistance > shootDistance)
        {
            DisableBullet();
        }
    }

    Transform FindNewTarget()
    {
        targetDistance = shootDistance;
        target = null;
        foreach (var sc in CharacterStats.searhableCharacters)
        {
            if (sc.scTransform == transform)
            {
                continue;
            }
            if (sc.scTeamId == playerId)
            {
                continue;
            }
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }

        // Only an enemy strictly nearer than shootDistance is returned. The bullet's own transform
        // and its own team are skipped.
        return targetDistance < shootDistance ? target : null;
    }

    Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        target = null;
        scTemp.Clear();

        foreach (var sc in CharacterStats.searhableCharacters)
        {
            if (sc.scTransform == transform)
            {
                continue;
            }
            if (sc.scTeamId == playerId)
            {
                continue;
            }
            if (Vector3.Distance(sc.scTransform.position, myTransform.position) > shootDistance)
            {
                continue;
            }
            // Keeps enemies that are within lockAngle degrees of the bullet's forward direction,
            // within shootDistance and visible. The nearest of these is chosen below.
            if (Mathf.Abs(Vector3.Angle(myTransform.forward, sc.scTransform.position - myTransform.position)) > lockAngle)
            {
                continue;
            }
            if (CanSeeTarget(sc.scTransform))
            {
                scTemp.Add(sc);
            }
        }

        if (scTemp.Count == 0)
        {
            return null;
        }

        foreach (var sc in scTemp)
        {
            distance = Vector3.Distance(sc.scTransform.position, myTransform.position);
            if (distance < targetDistance)
            {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }

        return target;
    }

    bool CanSeeTarget(Transform targetTransform)
    {
        rayDirection = targetTransform.position - myTransform.position;

        // The ray reaches 50 units whatever shootDistance is. It counts only when the first
        // collider it meets on the mask reports the target transform itself.
        if (Physics.Raycast(myTransform.position, rayDirection, out hit, 50, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
            {
                return true;
            }
        }

        return false;
    }

    float AngleBetweenVectors(Vector3 vec1, Vector3 vec2)
    {
        return Mathf.Abs(Vector3.Angle(Vector3.forward, vec2 - vec1));
    }
}
