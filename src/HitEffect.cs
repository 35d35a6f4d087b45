/*
 * Plays a hit or explosion effect each time its object is enabled. It can play its sound at a
 * random pitch, raise a static camera-shake event and snap the object to navmesh height. When
 * maxLifeTime is positive, it hands the object to Recycle after that many seconds. Subclasses can
 * extend the component lookup and the lifetime coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HitEffect : MonoBehaviour
{

    public float maxLifeTime;
    protected float lifetime;
    public float cameraShakeCoeff;
    public delegate void ExplosionCameraShake(Vector3 position, float coeff);
    /// <summary>
    /// Static, so a listener subscribes once for every effect. It is raised only when
    /// cameraShakeCoeff is positive and a listener exists.
    /// </summary>
    public static event ExplosionCameraShake OnExplosionCameraShake;

    public bool randomSoundPitch;

    public bool spawnAtGroundLevel;

    AudioSource audioEffect;

    void Awake()
    {
        FindComponents();
    }

    public virtual void Recharge()
    {
        lifetime = 0.0f;
    }

    void OnEnable()
    {
        if (SettingsManager.enableSounds && audioEffect != null)
        {
            if (randomSoundPitch)
            {
                // The pitch varies by up to 15 percent either way, between 0.85 and 1.15.
                audioEffect.pitch = Random.Range(0.85f, 1.15f);
            }
            audioEffect.Play();
        }

        if(cameraShakeCoeff > 0.0f && OnExplosionCameraShake != null)
        {
            OnExplosionCameraShake(transform.position, cameraShakeCoeff);
        }

        if(maxLifeTime > 0.0f)
        {
		    StartCoroutine(Shoot());
        }

        if (spawnAtGroundLevel)
        {
            UnityEngine.AI.NavMeshHit navMeshHit;
            Transform trans = transform;
            // Searches within 500 units of the spawn point and takes only the height from the hit,
            // so x and z stay where the effect was placed.
            if (UnityEngine.AI.NavMesh.SamplePosition(trans.position, out navMeshHit, 500.0f, UnityEngine.AI.NavMesh.AllAreas))
            {
                trans.position = new Vector3(trans.position.x, navMeshHit.position.y, trans.position.z);
            }
            else
            {
                Debug.LogError("Could not find position on NavMesh!");
            }
        }
    }

    void OnDisable()
    {
        // Stopping the timer here means a re-enabled effect counts its lifetime from zero again.
        StopAllCoroutines();
    }

	protected virtual void FindComponents ()
    {
        audioEffect = GetComponent<AudioSource>();
    }

    protected virtual IEnumerator Shoot()
    {
        lifetime = 0.0f;
        while (lifetime < maxLifeTime)
        {
            lifetime += Time.deltaTime;
            yield return null;
        }
        gameObject.Recycle();
    }
}
