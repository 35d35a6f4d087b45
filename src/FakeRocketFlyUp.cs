/*
 * Flies an object upward for maxLifeTime seconds, then recycles it. Each frame the coroutine
 * multiplies the speed by (1 + deltaTime), about e-fold per second, so a startSpeed of 10 reaches
 * about 27 after one second. It also turns 10 * deltaTime of the remaining rotation toward
 * straight up each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FakeRocketFlyUp : MonoBehaviour {

    public float maxLifeTime;
    float lifeTime;
    public float startSpeed = 10;
    float bulletSpeed = 10;
    Transform myTransform;
    Quaternion rotation;

    void Awake()
    {
        myTransform = transform;
        rotation = Quaternion.LookRotation(Vector3.up);
    }

    protected void OnEnable()
    {
        bulletSpeed = startSpeed;
        StartCoroutine(WaitForLock());
    }
    protected IEnumerator WaitForLock()
    {
        lifeTime = 0;
        while (lifeTime < maxLifeTime)
        {
            bulletSpeed = bulletSpeed * (1 + Time.deltaTime);
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation, rotation, Time.deltaTime * 10);
            myTransform.Translate(0, 0, bulletSpeed * Time.deltaTime, Space.Self);
            lifeTime = lifeTime + Time.deltaTime;
            yield return null;
        }
        gameObject.Recycle();
    }


    protected void OnDisable()
    {
        StopAllCoroutines();
    }
}
