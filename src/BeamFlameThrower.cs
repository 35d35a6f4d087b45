/*
 * Runs a forward flame for maxLifeTime seconds after each enable. Every time hitCoolDownTime
 * passes hetEverySeconds it raycasts along the forward axis and hands any hit to SetDamage with
 * coefficient 1. SetFlame switches emission between the rate read in FindComponents and zero, and
 * emission is cut for the last half second before the object deactivates itself.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BeamFlameThrower : Bullet {
    public ParticleSystem flamePs;
    public float maxLifeTime = 1f;
    public float hetEverySeconds = 0.2f;
    private float lifetime;
    private float hitCoolDownTime;
    private float startEmRate;
    private ParticleSystem.EmissionModule emissionModule;

    private RaycastHit rcHit;

    private Transform hittedObject;
    private string hittedObjectName;

    private bool flameIsActive;

    protected override void FindComponents () {
        base.FindComponents ();
        myTransform = GetComponent<Transform> ();
        flamePs = GetComponent<ParticleSystem> ();
        emissionModule = flamePs.emission;
        // The rate has to be read before SetFlame(false) sets it to zero, or later activations
        // would restore zero.
        startEmRate = emissionModule.rateOverTime.constant;
        SetFlame (false);
    }

    void OnEnable () {
        StopAllCoroutines ();
        StartCoroutine (Shoot ());
    }

    void OnDisable () {
        StopAllCoroutines ();
    }

    IEnumerator Shoot () {
        lifetime = 0;
        // Re-enabling resets both timers here, so each activation starts a full cycle.
        hitCoolDownTime = 0;
        SetFlame (true);
        while (lifetime < maxLifeTime) {
            if (hitCoolDownTime > hetEverySeconds) {
                if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                    SetDamage (rcHit.collider, rcHit.point, 1f, false, false, false);
                }
                hitCoolDownTime = 0;
            }
            // With maxLifeTime 1, emission stops on the first frame past lifetime 0.5, and
            // flameIsActive stops it being set again every frame; a maxLifeTime under 0.5 cuts the
            // flame on the first frame.
            if (maxLifeTime - lifetime < 0.5f && flameIsActive) {
                SetFlame (false);
            }
            hitCoolDownTime += Time.deltaTime;
            lifetime += Time.deltaTime;
            yield return null;
        }
        transform.gameObject.SetActive (false);
    }

    void SetFlame (bool flameActive) {
        if (flamePs == null) {
            return;
        }
        if (flameActive) {
            emissionModule.rateOverTime = startEmRate;
            flameIsActive = true;
        } else {
            emissionModule.rateOverTime = 0f;
            flameIsActive = false;
        }
    }
}
