/*
 * Casts a short-lived lightning beam. Each frame until maxLifeTime it may turn toward a target,
 * raycasts forward for the beam length, applies damage and a hit effect every hetEverySeconds, and
 * moves hitEffectStatic to the end point. The visible bolt is redrawn on one LineRenderer at a
 * time, cycling through lineRenderers. When lockAngle is positive, FindNewTargetAdvanced
 * periodically picks the nearest visible enemy inside that cone around the parent's forward.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BeamLightning : Bullet {

    public float maxLifeTime = 0.3f;
    public float hetEverySeconds = 0.2f;
    public float renderLightningEverySec = 0.2f;
    public float searchTargetEverySec = 0.25f;
    public float lockAngle = 0;
    public LineRenderer[] lineRenderers;
    public Transform hitEffectStatic;
    private int curRendLrNum;
    
    
    /// <summary>
    /// Used only for the line-of-sight ray in CanSeeTarget; the damage ray uses layerMask.
    /// </summary>
    protected int hittableLayerMask = 22528;

    public int numberOfSegments = 12;// Affects how smooth the lightning bolt is.
    public float Randomness = 0.01f; // Affects how straight the line will be. 
    public float Radius = 10f;

    public Color startColor = Color.white;
    public Color endColor = Color.white;
    private float lifetime;
    private float hitCoolDownTime;
    private float renderLightningTime;
    private float searchTargetTime;
    private float timeSpan;
    private float distance;
    private float targetDistance;
    private LineRenderer lineRenderer;
    private RaycastHit hit;
    private Transform target;
    private Transform lightningTarget;
    private float hitDistance;
    private Vector3 endPoint;
    private RaycastHit rcHit;
    private Quaternion rotation;

    protected List<SearchableCharacter> scTemp = new List<SearchableCharacter>();

    private Transform parentTransform; 
    protected override void FindComponents ()
    {
        base.FindComponents ();
        myTransform = transform;
        parentTransform = myTransform.parent;
        // Each bolt is written in local space, so it follows the beam's transform along local z.
        for (int i = 0; i < lineRenderers.Length; i++)
        {
            lineRenderer = lineRenderers[i];
            lineRenderer.useWorldSpace = false;
            lineRenderer.startColor = startColor;
            lineRenderer.endColor = endColor;
        }
    }

    void OnEnable () {
        StopAllCoroutines ();
        StartCoroutine (Lightning());
    }

    IEnumerator Lightning () {
        lifetime = 0;
        hitCoolDownTime = 0;
        renderLightningTime = 0;
        curRendLrNum = 0;
        while (lifetime < maxLifeTime) {
            if(lightningTarget != null)
            {
               // The angle is measured from the parent's forward. A target that drifts outside
               // lockAngle snaps the beam back to the parent's facing instead of being followed.
               if (Mathf.Abs(Vector3.Angle(parentTransform.forward, lightningTarget.position - myTransform.position)) > lockAngle)
                {
                    myTransform.localRotation = Quaternion.identity;
                } else 
                {
                    myTransform.rotation = Quaternion.LookRotation(lightningTarget.position - myTransform.position);
                }
            } else
                myTransform.localRotation = Quaternion.identity;
 
            if (Physics.Raycast (myTransform.position, myTransform.forward, out rcHit, shootDistance, layerMask)) {
                //Render and find distances
                if (hitCoolDownTime > hetEverySeconds) {

                        SetDamage (rcHit.collider, rcHit.point, 1f, false, false, false);
                    if (hitEffect != null) {
                        rotation = Quaternion.LookRotation (rcHit.normal);
                        hitEffect.Spawn (rcHit.point, rotation);
                    }
                    hitCoolDownTime = 0;
                }
                hitDistance = rcHit.distance;
            } else {
                hitDistance = shootDistance;
            }
            if (hitEffectStatic != null) {
                    hitEffectStatic.localPosition = new Vector3 (0, 0, hitDistance);
            }
            
            // Only one renderer is redrawn per interval. With three renderers at 0.2 seconds, each
            // bolt keeps its shape for 0.6 seconds while the others change.
            if(renderLightningTime > renderLightningEverySec){
                RenderLightning(lineRenderers[curRendLrNum], hitDistance);
                curRendLrNum ++;
                if(curRendLrNum >= lineRenderers.Length)
                   curRendLrNum = 0; 
                renderLightningTime = 0;
            }
            // With lockAngle zero no search runs, and lightningTarget keeps whatever it held.
            if(lockAngle > 0)
            {
                if(searchTargetTime > searchTargetEverySec)
                {
                   lightningTarget = FindNewTargetAdvanced();
                   searchTargetTime = 0; 
                } 
            }
            
            timeSpan = Time.deltaTime;
            renderLightningTime += timeSpan;
            searchTargetTime += timeSpan;
            hitCoolDownTime += timeSpan;
            lifetime += timeSpan;
            yield return null;
        }
        transform.gameObject.SetActive (false);
    }

    private void RenderLightning(LineRenderer lr, float dist)
    {
        // Interior points lie on a parabola through both ends: a = pos.x·(t/2 - t²/(2·dist)) is
        // zero at t = 0 and t = dist and peaks at pos.x·dist/8 midway. With dist 8 and pos.x 4, t
        // = 4 gives -4 + 8 = 4. Point 0 is not written here.
        Vector2 pos = Random.insideUnitCircle * Radius;

        lr.positionCount = numberOfSegments;

        //compute the rest of the lightning positions
        for (int i = 1; i < (numberOfSegments - 1); i++)
        {
            // A zero distance would divide by zero below, so it is treated as 1.
            dist = dist != 0 ? dist : 1;
            float t = i * dist / (numberOfSegments - 1);

            float a = -pos.x * t * t / (2 * dist) + t * pos.x / 2;
            float b = -pos.y * t * t / (2 * dist) + t * pos.y / 2;

            // Add noise
            lr.SetPosition(i, new Vector3(a + Random.Range(Randomness,-Randomness), b + Random.Range(Randomness,-Randomness), t));
        }

        lr.SetPosition(numberOfSegments - 1, new Vector3(0, 0, dist));
    }
    /// <summary>
    /// Skips this transform, candidates whose scTeamId equals playerId, those farther than
    /// shootDistance + 1, those outside lockAngle and those not visible, then keeps the nearest.
    /// Because targetDistance starts at shootDistance, a candidate between shootDistance and
    /// shootDistance + 1 is never picked, so null can return even when scTemp is not empty.
    /// </summary>
    protected Transform FindNewTargetAdvanced()
    {
        targetDistance = shootDistance;
        target = null;
        scTemp.Clear();
        foreach (SearchableCharacter sc in CharacterStats.searhableCharacters) {
            if (sc.scTransform == transform)
                continue;
            if (sc.scTeamId == playerId)
                continue;
            if (Vector3.Distance (sc.scTransform.position, myTransform.position) > shootDistance+1)
                continue;
            if (Mathf.Abs (Vector3.Angle (parentTransform.forward, sc.scTransform.position - myTransform.position)) > lockAngle)
                continue;
            if (CanSeeTarget (sc.scTransform))
                scTemp.Add (sc);
        }
        if (scTemp.Count == 0)
           return null;
        foreach (SearchableCharacter sc in scTemp) {
            distance = Vector3.Distance (sc.scTransform.position, myTransform.position);
            if (distance < targetDistance) {
                targetDistance = distance;
                target = sc.scTransform;
            }
        }
        return target;
    }
    /// <summary>
    /// Returns true only when the first collider hit within shootDistance + 1 belongs to the
    /// target's own transform; anything in between blocks the view.
    /// </summary>
    protected bool CanSeeTarget (Transform targetTransform) {
        Vector3 rayDirection = targetTransform.position - myTransform.position;
        if (Physics.Raycast (myTransform.position, rayDirection, out hit, shootDistance + 1, hittableLayerMask))
        {
            if (hit.transform == targetTransform)
                return true;
        }
        return false;
    }

    void OnDisable () {
        StopAllCoroutines ();
    }
}
