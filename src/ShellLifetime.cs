/*
 * Gives a pooled shell a short physics flight. Each enable clears its old velocity and starts a
 * timer coroutine. One frame later, the coroutine kicks the shell with a randomised local impulse
 * and recycles it after maxLifeTime seconds. Disabling stops the timer.
 */
using UnityEngine;
using System.Collections;

public class ShellLifetime : MonoBehaviour
{
    private Rigidbody rb;
    private Vector3 dir;
    private float lifetime;

    public float maxLifeTime = 1f;
    public float force = 0.2f;

    private void  Awake ()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void  OnEnable ()
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        StartCoroutine (LifeTime ());
    }


    private void OnDisable()
    {
        //stop coroutine when recycled
        StopAllCoroutines();
    }

    private IEnumerator  LifeTime ()
    {
        yield return null;
        // With force 0.2, x and y each land between 0.16 and 0.24, and z is 0.02.
        dir = new Vector3(force * Random.Range(0.8f, 1.2f),
            force * Random.Range(0.8f, 1.2f),
            force * 0.1f);
        rb.AddRelativeForce(dir, ForceMode.Impulse);
        lifetime = 0;

        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }

        gameObject.Recycle();
    }
}
