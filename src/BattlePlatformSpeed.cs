using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives animator speed, track speed and move particles from the root network agent's linear
/// speed.
/// </summary>
public class BattlePlatformSpeed : MonoBehaviour
{
    public float coefficient = 0.9f;

    public bool isStatic;
    public bool animMultipleStates;
    public int walkAnimType;

    private int speedId;
    private Transform battlePlatform;
    private NetworkAgent networkAgent;
    private TankTrackControl tankTrackControl;
    private GameObject moveParticles;
    private Animator animator;
    private bool ownerPlayer;
    private float linearSpeed; //current conmponents speed
    private float stwaitTime;
    
    private float checkSpeedCdTime = 0.25f;
    private float checkSpeedCurTime;

    private void Awake()
    {
        //catch the animator component
        animator = GetComponent<Animator>();

        //find the battle patform

        //catch the component finder script from itself
        ComponentFinder cf = GetComponent<ComponentFinder>();
        if (cf != null)
        {
            //if it exists - catch tank platform with it and to the "BattlePlatform" cache
            battlePlatform = cf.BattlePlatform();
        }
        else
        {
            //if no componnet - find the platform by name
            battlePlatform = transform.Find("BattlePlatform");
        }

        // The agent sits on the root object, not on this child.
        networkAgent = transform.root.gameObject.GetComponent<NetworkAgent>();
        tankTrackControl = GetComponent<TankTrackControl>();

        //if no network agent - robot
        if (networkAgent == null)
        {
            // With no agent there is no speed to read, so the object is treated as static and the
            // speed loop never runs.
            isStatic = true;
        }

        if (battlePlatform != null)
        {
            foreach (Transform child in battlePlatform)
            {
                // Only the first child named MovingDust or Engine is used.
                if (child.name == "MovingDust" || child.name == "Engine")
                {
                    moveParticles = child.gameObject;
                    break;
                }
            }
        }
    }
    
    private void OnEnable()
    {
        if (animator != null)
        {
            speedId = Animator.StringToHash("Speed");
            if (walkAnimType != 0)
            {
                animator.SetInteger("WalkType", walkAnimType);
            }
            if (isStatic)
            {
                if (animMultipleStates)
                {
                    animator.SetFloat(speedId, 0);
                }
                else
                {
                    animator.speed = 0;
                }
            }
            else if (animMultipleStates)
            {
                animator.SetFloat(speedId, 0);
            }
            else
            {
                animator.speed = 0;
            }
        }

        if (!isStatic)
        {
            StartCoroutine(CheckSpeedCor());
        }
        else if (moveParticles != null)
        {
            moveParticles.gameObject.SetActive(false);
        }
        
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    //cor that check speed of world object (based on network agent components etc)
    private IEnumerator CheckSpeedCor()
    {
        while (true)
        {
            checkSpeedCurTime = 0;
            // Animator and tracks are only updated every 0.25 s.
            while (checkSpeedCurTime < checkSpeedCdTime)
            {
                checkSpeedCurTime += Time.deltaTime;
                // With factor deltaTime*100 the value reaches the target within a frame at 100 fps
                // or lower.
                linearSpeed = Mathf.Lerp(linearSpeed, networkAgent.LinearMovingSpeed, Time.deltaTime*100f);

                yield return null;
            }
            CheckSpeed();
        }
    }

    //applies current speed to animator, tracks and particles
    private void CheckSpeed()
    {
        if (animator != null)
        {
            if (animMultipleStates)
            {
                //if this animator used to two states
                float animSpeed = linearSpeed;
                if (linearSpeed < 1.01f)
                {
                    animSpeed = 0.99f;
                }

                animator.SetFloat(speedId, animSpeed * coefficient);
            }
            else
            {
                //if single state animator
                animator.speed = linearSpeed * coefficient;
            }
        }

        if (tankTrackControl != null)
        {
            tankTrackControl.Speed = linearSpeed;
        }

        //particles
        if (moveParticles != null)
        {
            //start
            if (linearSpeed > 0.15f)
            {
                if (!moveParticles.activeSelf)
                {
                    moveParticles.SetActive(true);
                }
            }
            else //stop with dealy
            {
                if (moveParticles.activeSelf)
                {
                    // May start again on each check while the particles are still active.
                    StartCoroutine(DisableMoveParticles());

                }
            }

        }
    }
    
    //particles need some time to finish emitting 
    private IEnumerator DisableMoveParticles()
    {
        // Its own timer, so the speed loop's countdown is left alone.
        float disableCurTime = 0;
        while (disableCurTime < checkSpeedCdTime)
        {

            disableCurTime += Time.deltaTime;

            yield return null;
        }
        // Left on if the platform has sped up again meanwhile.
        if (linearSpeed <= 0.15f)
        {
            moveParticles.gameObject.SetActive(false);
        }

    }
}
