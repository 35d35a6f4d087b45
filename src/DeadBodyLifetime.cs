/*
 * Gives a body a timed life after each enable. OnEnable re-enables every child collider, leaves
 * the rigidbody non-kinematic and starts LifeTime. LifeTime turns the colliders off after
 * maxPhysicsLifeTime and recycles the object at maxLifeTime. OnDisable stops the coroutine, and
 * lifeTime is a local, so the next enable restarts both timers from zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Время жизни трупа.
/// </summary>
public class DeadBodyLifetime : MonoBehaviour
{
    /// <summary>
    /// Максимальное время жизни физики трупа.
    /// </summary>
    public float maxPhysicsLifeTime = 1.5f;

    /// <summary>
    /// Максимальное время жизни трупа.
    /// </summary>
    public float maxLifeTime = 3f;


    Rigidbody rb;
    Collider[] allChildrenColliders;

    bool physicsIsOff;

    void Awake()
    {
        allChildrenColliders = GetComponentsInChildren<Collider>();
        rb = GetComponent<Rigidbody>();
    }

    void OnEnable()
    {
        setAlive();

        StartCoroutine(LifeTime());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    void setAlive()
    {
        foreach (Collider coll in allChildrenColliders)
            coll.enabled = true;

        rb.isKinematic = true;
        rb.isKinematic = false;

        physicsIsOff = false;
    }

    /// <summary>
    /// Отключение/уничтожение трупа по истечение времени жизни.
    /// </summary>
    IEnumerator LifeTime()
    {
        float lifeTime = 0f;

        while(lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;

            // With the defaults, colliders switch off on the first frame past 1.5 s and the object
            // recycles once 3 s have accumulated; physicsIsOff keeps the collider pass to a single
            // run.
            if (lifeTime > maxPhysicsLifeTime && !physicsIsOff)
            {
                physicsIsOff = true;
                foreach (Collider coll in allChildrenColliders)
                    coll.enabled = false;
            }

            yield return null;
        }

        gameObject.Recycle();
    }
}
