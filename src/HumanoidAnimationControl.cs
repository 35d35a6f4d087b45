/*
 * Feeds the Animator with movement and turning values read each frame from the root NetworkAgent,
 * and blends between a melee layer and hand/look IK. StartAction cuts IK to zero and turns the
 * melee layer fully on. StopAction sets targets so that Update raises IK back to 1 and lowers the
 * melee layer to 0. SetWeaponPose picks which right-hand target IK follows, and OnAnimatorIK
 * applies both hands and the look-at using ikWeight.
 */
using UnityEngine;

public class HumanoidAnimationControl : MonoBehaviour
{
    public bool isStatic;
    public bool ikActive = false;
    public Transform rightHandTargetUpper;
    public Transform rightHandTargetMiddle;
    public Transform rightHandTargetLower;
    public Transform lookObj = null;
    public Transform rotateGunSocket = null;

    private Transform rightHandTarget;
    private Transform leftHandTarget;
    private Animator animator;
    private NetworkAgent networkAgent;
    private float wpRotAngle;
    private float linearMovingSpeed;
    private float linearMovingSpeedFrameAgo;
    private float rotLocal;
    private float rotLocalFrameAgo;
    private float wpRotSpeed;
    private float ikWeight;
    private float meleeLayerWeight;
    private float targetIkWeight;
    private float targetMeleeLayerWeight;
    private float stwaitTime;
    private float meleeLayerWeightChangeTime;
    private float ikWeightChangeTime;
    private bool csCooldown;
    private Vector3 speed;
    private Vector3 newLookDir;
    private Vector3 posOneFrameAgo;
    private Vector3 movingSpeed;
    private Vector3 directionV3;
    private Vector3 directionV3FrameAgo;
    private int speedId;
    private int currentPoseId;
    private int directionIdX_f;
    private int directionIdY_f;
    private int meleeIdle_i;
    private int meleeHitType_i;
    private int meleeHitTrigger_t;
    private int meleeLayer;
    private int sign;
    private AvatarIKGoal rightHandGoal;
    private AvatarIKGoal leftHandGoal;
    /// <summary>
    /// Speed value written once in OnEnable for static characters. Update returns at once for
    /// those, so this value is never changed.
    /// </summary>
    private float staticSpeed = 0.5f;

    public float speedCoeff = 2;

    void OnEnable(){
		animator=GetComponent<Animator>();
        networkAgent = transform.root.GetComponent<NetworkAgent>();

        linearMovingSpeed=0;
        speedId = Animator.StringToHash("Speed");
        directionIdX_f = Animator.StringToHash("DirectionX_f");
        directionIdY_f = Animator.StringToHash("DirectionY_f");
        meleeHitType_i = Animator.StringToHash("MeleeHitType_i");
        meleeIdle_i = Animator.StringToHash("MeleeIdle");
        meleeHitTrigger_t = Animator.StringToHash("MeleeHitTrigger_t");
        meleeLayer = animator.GetLayerIndex("MeleeAttackLayer");

        if (isStatic)
        {
            animator.SetFloat(speedId, staticSpeed);
        }

		if(ikActive){
			rightHandTarget=rightHandTargetMiddle;
			// The left-hand target is always the first child of the current right-hand target, so
			// every right-hand target transform needs at least one child.
			leftHandTarget=rightHandTarget.GetChild(0);
			rightHandGoal=AvatarIKGoal.RightHand;
			leftHandGoal=AvatarIKGoal.LeftHand;
			ikWeight=1f;
		}
	}

	/// <summary>
	/// Poses 1, 2 and 3 select the upper, middle and lower targets. Any other id, or a pose whose
	/// target is null, keeps the previous target, but the id is still stored for StopAction.
	/// </summary>
	public void SetWeaponPose(int poseId){
		if(!ikActive){
			return;
		}
		currentPoseId=poseId;
		if(poseId==2 && rightHandTargetMiddle!=null){
			rightHandTarget=rightHandTargetMiddle;
		} else if(poseId==1 && rightHandTargetUpper!=null){
			rightHandTarget=rightHandTargetUpper;
		} else if(poseId==3 && rightHandTargetLower!=null){
			rightHandTarget=rightHandTargetLower;
		}
        leftHandTarget=rightHandTarget.GetChild(0);
    }

    public void StartAction(int _actionType, int _actionId)
    {
        animator.Play(meleeIdle_i);
        animator.SetInteger(meleeHitType_i, _actionId);
        animator.SetTrigger(meleeHitTrigger_t);
        // IK and melee weights are set at once rather than blended. The targets match the values,
        // so Update's blend checks stay idle until StopAction.
        ikWeight = 0;
        meleeLayerWeight = 1;
        targetIkWeight = 0;
        targetMeleeLayerWeight = 1;
        animator.SetLayerWeight(meleeLayer, meleeLayerWeight);
    }

    public void StopAction()
    {
        SetWeaponPose(currentPoseId);
        // The blend timers restart from zero so that the lerp factors in Update grow again from 0.
        ikWeightChangeTime = 0;
        meleeLayerWeightChangeTime = 0;
        targetIkWeight = 1;
        targetMeleeLayerWeight = 0;
    }

    void Update()
    {
        if (isStatic)
            return;
        // The stored value is last frame's speed, which is compared with the new one below.
        linearMovingSpeedFrameAgo = linearMovingSpeed;
        if (networkAgent != null)
        {
            linearMovingSpeed = networkAgent.LinearMovingSpeed;
            wpRotAngle = networkAgent.WpRotAngle;
            wpRotSpeed = networkAgent.WpRotSpeed;
            // Eases the move direction toward forward rotated by wpRotAngle around Y, at a factor
            // of deltaTime × 15 per frame.
            directionV3 = Vector3.Lerp(directionV3, Quaternion.Euler(new Vector3(0, wpRotAngle, 0)) * Vector3.forward, Time.deltaTime * 15);
        }

        // IK only blends upward and the melee layer only blends downward. The factor is elapsed
        // time / 1.5, so the blend speeds up and reaches its target at 1.5 s. At 0.75 s, for
        // example, each step covers half the remaining gap.
        if (ikWeight < targetIkWeight)
        {
            ikWeight = Mathf.Lerp(ikWeight, targetIkWeight, ikWeightChangeTime / 1.5f);
            ikWeightChangeTime += Time.deltaTime;
        }

        if (meleeLayerWeight > targetMeleeLayerWeight)
        {
            meleeLayerWeight = Mathf.Lerp(meleeLayerWeight, targetMeleeLayerWeight, meleeLayerWeightChangeTime / 1.5f);
            animator.SetLayerWeight(meleeLayer, meleeLayerWeight);
            meleeLayerWeightChangeTime += Time.deltaTime;
        }

        if (linearMovingSpeed == 0 && wpRotSpeed == 0)
        {
            animator.SetFloat(speedId, 0);
            return;
        }

        // Turning in place: a fixed sideways direction, and speed scaled from the turn rate, so 35
        // gives 0.5.
        if (linearMovingSpeed == 0 && wpRotSpeed != 0)
        {
            animator.SetFloat(directionIdX_f, 0.2f);
            animator.SetFloat(directionIdY_f, 0);
            animator.SetFloat(speedId, wpRotSpeed / 70);
            return;
        }

        // Parameters are written only when speed or direction changed. Speed is linear ×
        // speedCoeff / 5, so 5 with the default coefficient of 2 gives 2.
        if (linearMovingSpeed != linearMovingSpeedFrameAgo || directionV3 != directionV3FrameAgo)
        {
            animator.SetFloat(directionIdX_f, directionV3.x);
            animator.SetFloat(directionIdY_f, directionV3.z);
            animator.SetFloat(speedId, linearMovingSpeed * speedCoeff / 5);
            linearMovingSpeedFrameAgo = linearMovingSpeed;
            directionV3FrameAgo = directionV3;
        }
    }

    void OnAnimatorIK()
   	{
		// Testing the Animator as a bool uses Unity's check, which also catches a destroyed Animator.
		if (animator) 
		{
			if(ikActive)
			{
				// Every goal shares ikWeight, so StartAction's zero turns off look-at and both
				// hands together.
				if(lookObj!=null){
					animator.SetLookAtWeight(ikWeight);
					animator.SetLookAtPosition(lookObj.position);
				}
				if(rightHandTarget!=null){
					animator.SetIKPositionWeight(rightHandGoal,ikWeight);
					animator.SetIKPosition(rightHandGoal,rightHandTarget.position);
					animator.SetIKRotationWeight(rightHandGoal,ikWeight);
					animator.SetIKRotation(rightHandGoal,rightHandTarget.rotation);	

					animator.SetIKPositionWeight(leftHandGoal,ikWeight);
					animator.SetIKPosition(leftHandGoal,leftHandTarget.position);
					animator.SetIKRotationWeight(leftHandGoal,ikWeight);
					animator.SetIKRotation(leftHandGoal,leftHandTarget.rotation);
				}
			}else{
				animator.SetLookAtWeight(0f);
			}        
		}
	}
}
