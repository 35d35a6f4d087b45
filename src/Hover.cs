/*
 * Makes an object bob up and down on a sine wave around startY. Update moves the target height,
 * then eases a NavMeshAgent's baseOffset toward it when an enabled agent exists, or eases the
 * transform's y otherwise. Objects without an agent take their current height as startY one frame
 * after being enabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class Hover : MonoBehaviour
{
    public bool hover=true;
    public float hoverSpeed=1;
    public float hoverDiap=0.5f;
    public float startY=1.2f;
    private float currentLerpTime;
    private NavMeshAgent navMeshAgent;
    private NetworkAgent networkAgent;
    private float offset;
    private float targetOffset;
    private Vector3 targetPosition;
    private Transform myTransform;

    void Awake()
    {
        myTransform = GetComponent<Transform>();
    }

    void OnEnable()
    {
        currentLerpTime = 0;
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        if (navMeshAgent == null)
        {
            StartCoroutine(startHover());
        }
    }

    void Update()
    {
        if (!hover)
        {
            return;
        }
        // This phase advances by hoverSpeed radians per second. It resets to 0 after one full
        // period, so it never grows without bound.
        currentLerpTime = currentLerpTime + Time.deltaTime * hoverSpeed;
        if (currentLerpTime > 2 * Mathf.PI)
        {
            currentLerpTime = 0;
        }

        // With hoverDiap 0.5 and startY 1.2, the target height swings between 0.7 and 1.7.
        offset = Mathf.Sin(currentLerpTime) * hoverDiap;
        targetOffset = startY + offset;

        if (navMeshAgent != null && navMeshAgent.enabled)
        {
            // Using Time.deltaTime as the lerp factor closes only a small part of the gap each
            // frame, so the height trails the sine target and smooths it.
            navMeshAgent.baseOffset = Mathf.Lerp(navMeshAgent.baseOffset, targetOffset, Time.deltaTime);
        }
        else
        {
            targetPosition = new Vector3(myTransform.position.x, targetOffset, myTransform.position.z);
            myTransform.position = Vector3.Lerp(myTransform.position, targetPosition, Time.deltaTime);
        }
    }

    /// <summary>
    /// Waits one frame so that anything placing the object on enable has already moved it before
    /// its height is read.
    /// </summary>
    IEnumerator startHover()
    {
        yield return null;
        startY = transform.position.y;
    }
}
