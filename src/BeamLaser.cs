/*
 * Fires a line-renderer beam in three timed phases after each enable. For the first 75% of
 * warmUpLifetime a 0.1-wide beam only tracks the raycast length. Over the last 25% its width ramps
 * up to maxBeamPower. From then until maxLifeTime it stays at full width and deals damage every
 * hetEverySeconds. An optional rotation coroutine runs alongside Shoot, and both stop when Shoot
 * disables the object at the end. FindComponents must supply lr and myTransform before Shoot runs.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BeamLaser : Bullet {
    public float maxBeamPower = 0.3f;
    public float warmUpLifetime = 0.4f;
    public float maxLifeTime = 1f;
    public float hetEverySeconds = 0.2f;
    public float rotateAngle = 0;
    public bool randomRotation;
    public Transform hitEffectStatic;
    private float beamPower = 0.1f;
    private float lifetime;
    private float rotateLifetime;
    private float randomLifeTime;
    private float coeff;
    private float hitCoolDownTime;

    private RaycastHit rcHit;

    private LineRenderer lr;
    private Quaternion rotation;

    private Transform hittedObject;
    private string hittedObjectName;

    /// <summary>
    /// A pool of 10 is created and hitEffect pointed at it only when a prefab is set; otherwise
    /// hitEffect keeps its value and spawning is skipped while it is null.
    /// </summary>
    private void Start () {
        if (hitEffectPrefab != null) {
            hitEffectPrefab.CreatePool(10);
            hitEffect = hitEffectPrefab;
        }
    }

    void OnEnable () {
        StopAllCoroutines ();
        // Degrees per second for RotateBeam: over maxLifeTime the beam turns 1.5 times
        // rotateAngle. With rotateAngle 20 and maxLifeTime 1 it sweeps from -20° to +10° at 30°/s.
        coeff = rotateAngle*1.5f / maxLifeTime;
        StartCoroutine (Shoot ());
    }

    void OnDisable () {
        StopAllCoroutines ();
    }

    IEnumerator RotateBeam () {
        rotateLifetime = 0;
        myTransform.localEulerAngles = new Vector3(0,-rotateAngle,0);
        while (rotateLifetime < maxLifeTime) {
            myTransform.Rotate(Vector3.up, Time.deltaTime*coeff, Space.Self);
            rotateLifetime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator RotateBeamRandom () {
        rotateLifetime = 0;
        randomLifeTime = 0;
        Vector3 randomAngles = Vector3.zero;
        while (rotateLifetime < maxLifeTime) {
            // A new orientation, with each axis within ±rotateAngle, is picked about every 0.1
            // seconds and held between picks.
            if (randomLifeTime > 0.1f){
                randomLifeTime = 0;
                randomAngles = new Vector3(Random.Range(-rotateAngle,rotateAngle),Random.Range(-rotateAngle,rotateAngle),Random.Range(-rotateAngle,rotateAngle));
            }
            myTransform.localEulerAngles = randomAngles;
            randomLifeTime += Time.deltaTime;
            rotateLifetime += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator Shoot () {
        lifetime = 0;
        hitCoolDownTime = 0;
        beamPower = 0.1f;
        lr.startWidth = beamPower;
        lr.endWidth = beamPower;
        if (hitEffectStatic != null) {
            hitEffectStatic.gameObject.SetActive (false);
        }
        // A rotateAngle of zero or less leaves the beam's local rotation untouched.
        if (rotateAngle > 0)
        {
            if(randomRotation)
              StartCoroutine (RotateBeamRandom());
            else
              StartCoroutine (RotateBeam());
        }
        while (lifetime < warmUpLifetime*0.75f) {
            if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                lr.SetPosition (1, new Vector3 (0, 0, rcHit.distance));
            } else {
                lr.SetPosition (1, new Vector3 (0, 0, shootDistance));
            }
            lifetime += Time.deltaTime;
            yield return null;
        }
        if (camShakeCoeff > 0) {
            ShakeCamera ();
        }
        while (lifetime < warmUpLifetime) {
            // Linear ramp from 0 to maxBeamPower over the last quarter of warm-up. With
            // warmUpLifetime 0.4 and maxBeamPower 0.3, lifetime 0.35 gives (0.35 - 0.3) / 0.1 *
            // 0.3 = 0.15.
            beamPower = (lifetime - warmUpLifetime*0.75f) / (warmUpLifetime*0.25f) * maxBeamPower;
            lr.startWidth = beamPower;
            lr.endWidth = beamPower;
            if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                lr.SetPosition (1, new Vector3 (0, 0, rcHit.distance));
            } else {
                lr.SetPosition (1, new Vector3 (0, 0, shootDistance));
            }
            lifetime += Time.deltaTime;
            yield return null;
        }

        if (hitEffectStatic != null) {
            hitEffectStatic.gameObject.SetActive (true);
        }
        // Width is pinned to maxBeamPower because the last ramp frame ends just below it.
        beamPower = maxBeamPower;
        lr.startWidth = beamPower;
        lr.endWidth = beamPower;

        while (lifetime < maxLifeTime) {
            if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                lr.SetPosition (1, new Vector3 (0, 0, rcHit.distance));
                if (hitEffectStatic != null) {
                    hitEffectStatic.localPosition = new Vector3 (0, 0, rcHit.distance);
                }
                if (hitCoolDownTime > hetEverySeconds) {
                    // When damage is zero or less, or reduction is off, the coefficient stays 1.
                    if (damage > 0 && reduceDamageWithDistance)
                    {
                        // Damage is full within 60% of shootDistance, then falls linearly toward
                        // zero at shootDistance, with a floor of 0.1. With shootDistance 10, a hit
                        // at 8 gives (1 - 0.8) / 0.4 = 0.5, and a hit at 9.8 gives 0.05, raised to
                        // 0.1.
                        if (rcHit.distance / shootDistance < 0.6f) {
                            distanceDamageReduceCoeff = 1f;
                        } else {
                            distanceDamageReduceCoeff = (1 - rcHit.distance / shootDistance) / 0.4f;
                            distanceDamageReduceCoeff = distanceDamageReduceCoeff < 0.1f ? 0.1f : distanceDamageReduceCoeff;
                        }
                    }
                    else
                        distanceDamageReduceCoeff = 1f;
                    SetDamage (rcHit.collider, rcHit.point, distanceDamageReduceCoeff, false, false, false);
                    if (hitEffect != null) {
                        rotation = Quaternion.LookRotation (rcHit.normal);
                        hitEffect.Spawn (rcHit.point, rotation);
                    }
                    hitCoolDownTime = 0;
                }
            } else {
                lr.SetPosition (1, new Vector3 (0, 0, shootDistance));
                if (hitEffectStatic != null) {
                    hitEffectStatic.localPosition = new Vector3 (0, 0, shootDistance);
                }
            }
            hitCoolDownTime += Time.deltaTime;
            lifetime += Time.deltaTime;
            yield return null;
        }
        transform.gameObject.SetActive (false);
    }

    protected override void FindComponents () {
        base.FindComponents ();
        myTransform = GetComponent<Transform> ();
        lr = GetComponent<LineRenderer> ();
        // A negative damage value replaces layerMask with a fixed mask.
        if (damage < 0) {
            layerMask = 23297;
        }
    }
}
