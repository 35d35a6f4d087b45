/*
 * A mine that arms half a second after being enabled. It then detonates when an enemy networked
 * unit touches its trigger, or when its ten-second lifetime runs out. Enabling starts two
 * coroutines: one raises the armed flag, the other sets the team-based material and turns on the
 * NavMeshAgent a frame later, then counts down the lifetime. Detonation disarms the mine, plays
 * the jump and raises the body; Explode then damages nearby colliders with distance falloff and
 * recycles the object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;


public class BulletMine : Bullet
{
    public float explosionRadius;
    public Transform mineBody;
    public GameObject jumpEffect;
    public AudioSource jumpSuound;

    public Renderer myRenderer;
    public Material allyMaterial;
    public Material enemyMaterial;
    public Material hiddenMaterial;

    Vector3 mineStartPos;
    Vector3 mineEndPos;

    float maxLifeTime = 10.0f;
    float lifeTime;
    float maxTimeBeforeArm = 0.5f;
    float timeBeforeArm;


    float damageReduceDist;

    Collider[] colliders;

    bool armed;
    bool isAlly;

    NavMeshAgent navMeshAgent;

    int maxHits;
    int hits;

    int hittableLayerMask = 22528;

   
    /// <summary>
    /// The agent stays off from setup until LifeTime enables it one frame after each enable, and
    /// OnDisable turns it off again.
    /// </summary>
    protected override void FindComponents()
    {
        base.FindComponents();

        navMeshAgent = GetComponent<NavMeshAgent>();
        navMeshAgent.enabled = false;
    }
    

    void OnEnable()
    {
        myTransform = transform;

        armed = false;
        jumpEffect.SetActive(false);

        // Both coroutines run side by side, and OnDisable stops them, so a reused mine restarts
        // its timers here.
        StartCoroutine(WaitForArming());
        StartCoroutine(LifeTime());

        mineStartPos = Vector3.zero;
        // The jump target is 1.5 units above the body's resting local position.
        mineEndPos = new Vector3(mineStartPos.x, mineStartPos.y + 1.5f, mineStartPos.z);
        mineBody.localPosition = mineStartPos;
    }


    IEnumerator WaitForArming()
    {
        timeBeforeArm = 0f;

        while (timeBeforeArm < maxTimeBeforeArm)
        {
            timeBeforeArm += Time.deltaTime;
            yield return null;
        }


        armed = true;
    }


    IEnumerator LifeTime()
    {
        lifeTime = 0.0f;

        // Waiting one frame places the team check and the agent start after OnEnable rather than
        // inside it.
        yield return null;

        isAlly = PlayerId == PlayerSpawner.TeamId;
        ChangeMaterial(false);
        navMeshAgent.enabled = true;

        while (lifeTime < maxLifeTime)
        {
            lifeTime += Time.deltaTime;
            yield return null;
        }


        // A timed-out mine goes through the same jump as a triggered one.
        StartCoroutine(Detonation());
    }


    void ChangeMaterial(bool detonated)
    {
        if (myRenderer == null) return;

        // Enemy mines show hiddenMaterial until they detonate and enemyMaterial after, while ally
        // mines show allyMaterial in both states.
        if (!isAlly)
        {
            myRenderer.material = detonated ? enemyMaterial : hiddenMaterial;
        }
        else
        {
            myRenderer.material = allyMaterial;
        }
    }


    IEnumerator Detonation()
    {
        // Clearing armed stops the trigger handlers from starting a second detonation while this
        // one runs.
        armed = false;
        ChangeMaterial(true);
        jumpEffect.SetActive(true);
        if (SettingsManager.enableSounds)
        {
            jumpSuound.Play();
        }

        // timeBeforeArm and maxTimeBeforeArm are reused here as the 0.5 s jump timer.
        timeBeforeArm = 0f;
        // Moving body up and down
        while (timeBeforeArm < maxTimeBeforeArm)
        {
            timeBeforeArm += Time.deltaTime;
            // The factor is sin((t/0.5)^(1/3)). At t = 0.5 it is sin(1) ≈ 0.84, so the body ends
            // about 1.26 units up. The cube root front-loads the rise: at t = 0.0625 the factor is
            // already sin(0.5) ≈ 0.48.
            mineBody.localPosition = Vector3.Lerp(mineStartPos, mineEndPos, Mathf.Sin(Mathf.Pow(timeBeforeArm / maxTimeBeforeArm, 1f / 3f)));
            yield return null;
        }

        jumpEffect.SetActive(false);

        Explode();
    }


    void Explode()
    {
        // Explosion effect
        hitEffectPrefab.Spawn(mineBody.position, mineBody.rotation);

        // Detect direct hits and calculate damages
        colliders = null;
        colliders = Physics.OverlapSphere(transform.position, explosionRadius, hittableLayerMask);

        // Set damage
        maxHits = 5;
        hits = 0;
        foreach (Collider col in colliders)
        {

            // Falloff uses the collider's root position. With explosionRadius 4, a root 1 unit
            // away gives 0.75. A root beyond the radius, possible when only part of the collider
            // overlaps, gives a negative value that is clamped to 0.
            damageReduceDist = 1f - (Vector3.Distance(col.transform.root.position, myTransform.position) / explosionRadius);
            damageReduceDist = Mathf.Max(0f, damageReduceDist);

            SetDamage(col, myTransform.position, damageReduceDist, false, false, false);

            hits++;

            // The check follows the increment, so the loop stops only after a sixth collider has
            // been damaged.
            if (hits > maxHits)
            {
                break;
            }
        }

        // Disable missle
        DisableBullet();
    }


    protected override void DisableBullet()
    {
        base.DisableBullet();
        gameObject.Recycle();
    }


    void OnTriggerStay(Collider other)
    {
        // Stay repeats the Enter check every physics step, so an enemy already inside the trigger
        // when arming finishes still sets the mine off.
        if (!armed) return;

        // A collider counts only if its root carries a NetworkAgent whose TeamId differs from this
        // bullet's PlayerId; own-team units and objects without a NetworkAgent are ignored.
        networkAgent = other.transform.root.GetComponent<NetworkAgent>();

        // Determine if the bullet is hittable
        if (networkAgent != null && networkAgent.TeamId != PlayerId)
        {
            isHittable = true;
        }
        else
        {
            isHittable = false;
        }

        if (!isHittable) return;

        StartCoroutine(Detonation());
    }


    void OnTriggerEnter(Collider other)
    {
        // This applies the same rule as OnTriggerStay, for the step in which a collider first
        // enters.
        if (!armed) return;

        networkAgent = other.transform.root.GetComponent<NetworkAgent>();

        // Determine if the bullet is hittable
        if (networkAgent != null && networkAgent.TeamId != PlayerId)
        {
            isHittable = true;
        }
        else
        {
            isHittable = false;
        }

        if (!isHittable) return;

        StartCoroutine(Detonation());
    }


    void OnDisable()
    {
        armed = false;
        // Stopping coroutines here ends any lifetime count or jump in progress when the mine is
        // turned off.
        StopAllCoroutines();
        navMeshAgent.enabled = false;
    }

}
