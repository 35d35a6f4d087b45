/*
 * Turns touch-axis and gamepad input into movement of the transform, yaw of the lower body
 * (battlePlatform) toward the travel direction, turret (weaponPlatform) aim in twin-stick or
 * third-person style, and fire, weapon-slot and ability commands sent to WeaponManager and
 * AbilitiesManager. Awake gathers components, and OnEnable starts FindNetworkAgent, which after
 * two frames decides local control, subscribes to game events and initializes the weapon manager.
 * Until an agent is found, Update treats the player as local. A local player writes both platform
 * rotations to the NetworkAgent, while a remote copy reads them back, eases toward them and
 * follows the agent's active weapon number.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerController : MonoBehaviour
{
	public bool physicsDriven = false;

	private float playerSpeed = 2f;
	
	public float MaxSpeed
	{
		get {return maxPlayerSpeed;}
	}

	/// <summary>
	/// Taken from the NavMeshAgent speed in FindComponents and scaled by IncreasePlayerSpeed.
	/// </summary>
	private float maxPlayerSpeed;
	public float PlayerSpeed
	{
		get {return playerSpeed;}
		set {playerSpeed = value;}
	}

	[SerializeField] private bool useGamepad = false;

	[SerializeField] private bool thirdPersonMode = false;
	[SerializeField] private bool actionRunning = false;
	public bool ActionRunning 
	{
		get {return actionRunning;}
		set {actionRunning = value;}
	}
	/// <summary>
	/// Scales each movement step; Moving caps it at 1, and FindComponents starts it at 1.
	/// </summary>
	private float actionMovingSpeedCoeff;
	public float ActionMovingSpeedCoeff 
	{
		get {return actionMovingSpeedCoeff;}
		set {actionMovingSpeedCoeff = value;}
	}
	
	private float direction_x = 0;
	private float direction_z = 0;

	/// <summary>
	/// Stays true until FindNetworkAgent decides, and becomes false when the object has no
	/// NetworkAgent.
	/// </summary>
	private bool localControl = true;

	private float look_x;
	private float look_z;
	Vector3 lookDirection = new Vector3(0f,0f,0f);

	private Quaternion weaponPlatformRotation = Quaternion.identity;
	private Quaternion battlePlatformRotation = Quaternion.identity;

	public float rotationSmoothCoef = 25f;

	[SerializeField] private bool shootingIntentionManual = false;
	[SerializeField] private bool shootingIntentionGamepad = false;
	[SerializeField] private bool shootingIntentionAuto = false;

	[SerializeField] private bool shooting = false;
	public bool IsShooting
	{
		get {return shooting;}
	}

	/// <summary>
	/// Stick vectors shorter than this become zero and longer ones are normalized: (0.2, 0.1) has
	/// length 0.22 and gives zero, while (0.3, 0.3) has length 0.42 and gives (0.71, 0.71).
	/// </summary>
	private float joystickDeadzone = 0.25f;

	public float rotationSpeedX = 0.5f;

	private Transform LookControlHorizontal;

	private Transform weaponPlatform;
	private Transform battlePlatform;
	private Transform bonusField;
	private Transform radar;   

	private CharacterStats characterStats;

	private Vector3 currentPos;
	private Vector3 speed;
	private Vector3 goToPos;

	private Vector3 newLookDir;

	private Vector3 oneFrameAgo;

	private NavMeshAgent nma;
	private Rigidbody rb;
	private NetworkAgent networkAgent;

	private CollisionChecker collisionChecker;
	private WeaponManager weaponManager;

	private HumanoidAnimationControl humanoidAnimationControl;
	private AbilitiesManager abilitiesManager;

	private bool turnToMoveDirectionCooldown = false;
	private bool turnToMoveDirection = false;
	private bool controlStarted = false;

	private Vector2 joystickInput;

	public float linearMovingSpeed;

	[SerializeField] private int activeVeaponNum = 0;
	/// <summary>
	/// Starts at 999, so the first remote frame whose agent weapon number differs from it calls
	/// WeaponChange.
	/// </summary>
	private int lastActiveVeaponNum = 999;

	private Shooter shooterScript;
	private Transform myTransform;

	void Awake()
	{
		FindComponents();
	}

	/// <summary>
	/// Handle kept so Moving can stop the pending turn-to-move-direction timer when look input
	/// returns.
	/// </summary>
	private Coroutine canTurnToMoveDirection;
	void Start()
	{
		SetLookSensSetting(SettingsManager.lookSensitivity);
	}

	private float controlX;
	private float lookX;
	private float lastLookX;

	private float lookXjoy;
	private float lastLookXjoy;

	private float lookXtouch;
	private float lookXtouchPrev;

	private Vector3 controlDirectionV3;
	private Vector3 autoAimDirectionV3;
	private Vector3 resultDirectionV3;

	private Quaternion qWPhorizontal;

	void Update()
	{	
		if(networkAgent == null)
		{
			Moving();

			if(thirdPersonMode)
				TurningThirdPerson();
			else
				Turning();

			Shooting();	
		}
		else
		{
			if(localControl)
			{
				Moving();

				if(thirdPersonMode)
					TurningThirdPerson();
				else
					Turning();

				Shooting();

				if(battlePlatform != null)
					networkAgent.BattlePlatformRotation = battlePlatformRotation;

				if(weaponPlatform != null)
					networkAgent.WeaponPlatformRotation = weaponPlatformRotation;
			}
			else
			{
				// Remote copies never read input; they ease toward the networked rotations at
				// factor deltaTime times 25, about 0.42 per frame at 60 fps.
				battlePlatformRotation = networkAgent.BattlePlatformRotation;
				weaponPlatformRotation = networkAgent.WeaponPlatformRotation;

				if(battlePlatform != null)
					battlePlatform.rotation = Quaternion.Lerp(battlePlatform.rotation, battlePlatformRotation, Time.deltaTime * 25f);

				if(weaponPlatform != null)
					weaponPlatform.rotation = Quaternion.Lerp(weaponPlatform.rotation, weaponPlatformRotation, Time.deltaTime * 25f);
				

				activeVeaponNum = networkAgent.ActiveVeaponNum;

				// Calls WeaponChange only when the networked number changes, not every frame.
				if(lastActiveVeaponNum != activeVeaponNum)
				{
					WeaponChange(activeVeaponNum);
					lastActiveVeaponNum = activeVeaponNum;
				}
			}
		}
	}

	void PhysicsMoving()
	{
		//get player direction
		direction_x = CrossPlatformInputManager.GetAxisRaw("Horizontal");
		direction_z = CrossPlatformInputManager.GetAxisRaw("Vertical");

		//forming direction and movement speed
		speed = new Vector3(direction_x, 0, direction_z);
		if(linearMovingSpeed <= playerSpeed)
			rb.AddForce(speed * Mathf.Pow(playerSpeed,2), ForceMode.Force);

		linearMovingSpeed = ((myTransform.position - oneFrameAgo).magnitude)/Time.deltaTime;
		oneFrameAgo = myTransform.position;
	}

	private Vector2 moveInputDirection;
	private Vector3 direction;
	/// <summary>
	/// Virtual axes win; only when both are exactly zero is the gamepad read, with its vertical
	/// axis negated so the stick and the touch axis share a sign.
	/// </summary>
	void Moving()
	{
		//MOVEMENT
		//get player direction
		direction_x = CrossPlatformInputManager.GetAxisRaw("Horizontal");
		direction_z = CrossPlatformInputManager.GetAxisRaw("Vertical");
		
		//Gamepad maneuvering
		if(direction_x == 0 && direction_z == 0)
		{
			joystickInput = new Vector2(Input.GetAxisRaw("Horizontal"), -Input.GetAxis("Vertical"));
			
			if(joystickInput.magnitude < joystickDeadzone)
				joystickInput = Vector2.zero;
			else
				joystickInput = joystickInput.normalized;

			direction_x = joystickInput.x;
			direction_z = joystickInput.y;

			if(Mathf.Abs(direction_x) + Mathf.Abs(direction_z) > 0.1f)
				useGamepad = true;
		}

		moveInputDirection = new Vector2(direction_x, direction_z);
		// Diagonal input (1, 1) has length 1.41 and becomes (0.71, 0.71), so diagonals are no
		// faster.
		if(moveInputDirection.magnitude > 1)
			moveInputDirection = moveInputDirection.normalized;

		// Eases toward the input at a rate of 5 per second, so starts and stops ramp instead of
		// snapping.
		direction = Vector3.Lerp(direction, new Vector3(moveInputDirection.x, 0, moveInputDirection.y), Time.deltaTime * 5);

		currentPos = myTransform.position;

		//forming movement direction and movement speed
		speed = thirdPersonMode? Quaternion.Euler(new Vector3(0,weaponPlatform.rotation.eulerAngles.y,0)) * direction : direction;

		if(actionMovingSpeedCoeff > 1)
			actionMovingSpeedCoeff = 1;

		// The lerp moves the player a fraction of one step each frame: input length 1, coefficient
		// 1, playerSpeed 2 and deltaTime 0.02 move it 0.04 units that frame, or 2 units per
		// second.
		goToPos = currentPos + speed * actionMovingSpeedCoeff;

		myTransform.position = Vector3.Lerp(currentPos, goToPos, Time.deltaTime * playerSpeed);

		battlePlatform.forward = Vector3.Lerp(battlePlatform.forward, speed.normalized,Time.deltaTime * playerSpeed * 2f);

		//time to align turret with legs
		if(look_x == 0 && look_z == 0 && !thirdPersonMode)
		{
			if(!turnToMoveDirectionCooldown && !turnToMoveDirection && controlStarted)
				canTurnToMoveDirection = StartCoroutine(CanTurnToMoveDirection());

			if(turnToMoveDirection || !controlStarted)

				weaponPlatform.forward = Vector3.Lerp(weaponPlatform.forward, speed.normalized, Time.deltaTime * playerSpeed);
				
		}
		else
		{
			// Any look input cancels a pending or finished alignment, so the turret obeys the aim
			// stick again.
			turnToMoveDirection = false;
			if(turnToMoveDirectionCooldown)
				StopCoroutine(canTurnToMoveDirection);

			turnToMoveDirectionCooldown = false;
		}

		// Measured from the actual displacement since the previous frame, not from the input.
		linearMovingSpeed = ((myTransform.position - oneFrameAgo).magnitude)/Time.deltaTime;
		oneFrameAgo = myTransform.position;

		battlePlatformRotation = battlePlatform.rotation;
	}

	/// <summary>
	/// For two seconds the turret is held at the last aimed direction, then turnToMoveDirection
	/// lets Moving swing it toward travel.
	/// </summary>
	IEnumerator CanTurnToMoveDirection()
	{
		turnToMoveDirectionCooldown = true;

		float timeToTurn = 0;
		while(timeToTurn < 2f)
		{
			weaponPlatform.rotation = Quaternion.FromToRotation(Vector3.forward, newLookDir);
			timeToTurn += Time.deltaTime;
			yield return null;
		}

		turnToMoveDirection = true;
		turnToMoveDirectionCooldown = false;
	}

	/// <summary>
	/// An unchanged touch axis since the last frame means no drag, so the gamepad is read; its
	/// per-frame delta equals the stick value, giving controlX = stick × 4 × rotationSpeedX, e.g.
	/// 0.5 × 4 × 0.5 = 1 degree per frame. A touch drag uses the axis change times rotationSpeedX
	/// instead.
	/// </summary>
	void TurningThirdPerson()
	{
		lookXtouchPrev = lookX;
		lookX = CrossPlatformInputManager.GetAxisRaw("HorizontalLook");
		
		lookXtouch = lookX;

		if(lookXtouchPrev - lookXtouch == 0)
		{
			joystickInput = new Vector2(Input.GetAxisRaw("HorizontalLook"), 0);
			lookXjoy = lookXjoy + joystickInput.x; 
			controlX = (lookXjoy - lastLookXjoy) * 4 * rotationSpeedX;
			lastLookXjoy = lookXjoy;
			
			if(lookXjoy > 0)
				useGamepad = true;
		}
		else
		{
			controlStarted = true;
			controlX = (lookX - lastLookX) * rotationSpeedX;
			lastLookX = lookX;
		}

		controlDirectionV3 = new Vector3(0,controlX,0);
		autoAimDirectionV3 = Vector3.zero;
		// Accumulates absolute yaw across frames, so every control delta adds to the heading
		// rather than replacing it.
		resultDirectionV3 += controlDirectionV3 + autoAimDirectionV3;

		// Slerp clamps its factor at 1, so with a coefficient of 25 any frame at or above 0.04 s
		// snaps straight to the target yaw.
		LookControlHorizontal.rotation = Quaternion.Slerp(LookControlHorizontal.rotation, 
														  Quaternion.Euler(0, resultDirectionV3.y, 0), 
														  rotationSmoothCoef * Time.deltaTime);

		qWPhorizontal = Quaternion.LookRotation(LookControlHorizontal.forward, LookControlHorizontal.up);

		weaponPlatform.rotation = qWPhorizontal;

		weaponPlatformRotation = weaponPlatform.rotation;
	}

	/// <summary>
	/// Twin-stick aiming: the look stick direction sets the turret rotation directly, and the
	/// stick's length decides manual fire.
	/// </summary>
	void Turning()
	{
		//ROTATION
		look_x = CrossPlatformInputManager.GetAxisRaw("HorizontalLook");
		look_z = CrossPlatformInputManager.GetAxisRaw("VerticalLook");

		//Gamepad
		if(look_x == 0 && look_z == 0)
		{
			joystickInput = new Vector2(Input.GetAxisRaw("HorizontalLook"), -Input.GetAxis("VerticalLook"));
			if(joystickInput.magnitude < joystickDeadzone)
				joystickInput = Vector2.zero;
			else
				joystickInput = joystickInput.normalized;
			
			look_x = joystickInput.x;
			look_z = joystickInput.y;
		}
		else
			controlStarted = true;

		if(look_x != 0 || look_z != 0)
		{
			// Keeps newLookDir off exact straight-back input, where FromToRotation from
			// Vector3.forward has no unique rotation axis.
			if(Mathf.Abs(look_x) < 0.01f)
				look_x = 0.01f;

			if(Mathf.Abs(look_x) >= 0.1f || Mathf.Abs(look_z) >= 0.1f)
			{
				newLookDir = new Vector3(look_x, 0, look_z);
				weaponPlatform.rotation = Quaternion.FromToRotation(Vector3.forward, newLookDir);
			}

			// Stick length at least 0.6 means fire: (0.5, 0.3) has length 0.58 and does not fire,
			// while (0.5, 0.4) has length 0.64 and fires.
			if(Mathf.Pow(Mathf.Pow(look_x,2) + Mathf.Pow(look_z,2),0.5f) >= 0.6f)
				shootingIntentionManual = true;
			else
				shootingIntentionManual = false;
		}
		else
		{
			shootingIntentionManual = false;
		}

		weaponPlatformRotation = weaponPlatform.rotation;
	}
	
	/// <summary>
	/// Gamepad buttons are read only after gamepad movement has set useGamepad; firing is requested
	/// when any of the manual, auto or gamepad intentions is set.
	/// </summary>
	void Shooting()
	{
		if(useGamepad)
		{
			if(Input.GetButtonDown("Fire3"))
				WeaponChange(WeaponManager.WeaponType.Primary);

			if(Input.GetButtonDown("Fire1"))
				WeaponChange(WeaponManager.WeaponType.Explosive);

			if(Input.GetButtonDown("Fire2"))
				WeaponChange(WeaponManager.WeaponType.Energy);

			if(Input.GetButtonDown("Jump"))
				DroneModeControl.SwitchDroneModeRemote();

			if(Input.GetButtonDown("Fire4"))
				WeaponSpecialFire(2);

			if(Input.GetButtonDown("Fire5"))
				WeaponSpecialFire(1);

			if(Input.GetButtonDown("Fire6"))
				WeaponSpecialFire(3);

			if(Input.GetAxisRaw("Fire7") > 0)
				shootingIntentionGamepad = true;
			else
				shootingIntentionGamepad = false;
		}
		else
		{
			shootingIntentionGamepad = false;
		}

		StartFire(shootingIntentionManual || shootingIntentionAuto || shootingIntentionGamepad);
	}
	
	/// <summary>
	/// Contact reported by the collision checker or a running action suppress fire, and
	/// WeaponManager is called only when the state flips, so it sees start and stop edges rather
	/// than a per-frame signal.
	/// </summary>
	private void StartFire(bool fire)
	{		
		if(collisionChecker.IsInContact || actionRunning)
			fire = false;

		if(shooting != fire)
		{
			shooting = fire;
			weaponManager.StartFire(fire);
		}
	}

	/// <summary>
	/// Weapons are hidden for the action and shown again in StopAction, and only when a humanoid
	/// animation controller was found.
	/// </summary>
	public void StartAction(int _actionType, int _actionId)
	{
		if(humanoidAnimationControl != null)
		{
			humanoidAnimationControl.StartAction(_actionType, _actionId);
			weaponManager.ShowWeapons(false);
		}
	}

	public void StopAction()
	{
		if(humanoidAnimationControl != null)
		{
			humanoidAnimationControl.StopAction();
			weaponManager.ShowWeapons(true);
		}
	}

	public void RecieveAmmoPack()
	{
		if(localControl)
		{
			weaponManager.RecieveAmmoPack();

			if(bonusField != null)
			{	
				// Deactivating then reactivating the bonus field re-runs whatever happens on its
				// activation, even if it was already active.
				bonusField.gameObject.SetActive(false);
				bonusField.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Boosts compound and reset the current speed to the new maximum: from 3.5, two calls with 0.2
	/// give 4.2 and then 5.04.
	/// </summary>
	public void IncreasePlayerSpeed(float _coeff)
	{
		maxPlayerSpeed *= 1 + _coeff;
		playerSpeed = maxPlayerSpeed;
	}

	public void Repair()
	{
		if(localControl)
			characterStats.Repair();
	}

	/// <summary>
	/// This overload leaves activeVeaponNum unchanged; the slot overload below reads the new number
	/// back from WeaponManager.
	/// </summary>
	public void WeaponChange(int weaponNum)
	{
		weaponManager.WeaponChange(weaponNum);
	}

	public void WeaponChange(WeaponManager.WeaponType weaponSlot)
	{
		weaponManager.WeaponChange(weaponSlot);
		activeVeaponNum = weaponManager.ActiveWeaponNum;
	}

	/// <summary>
	/// Ability 3 is refused only for a local player in contact; other types and remote players
	/// always reach AbilitiesManager.
	/// </summary>
	public void WeaponSpecialFire(int _weaponSpecialType)
	{
		if(_weaponSpecialType == 3)
			if(collisionChecker.IsInContact && localControl)
				return;

		abilitiesManager.UseAbility(_weaponSpecialType);
	}

	private void SetLookSensSetting(float _sense)
	{
		// Maps sensitivity linearly: 0 gives 0.25 and 1 gives 0.75.
		rotationSpeedX = 0.25f + _sense * 0.5f;
	}
	/// <summary>
	/// Waits two frames before reading the NetworkAgent; without one, the player counts as not
	/// locally controlled.
	/// </summary>
	IEnumerator FindNetworkAgent()
	{
		yield return null;
		yield return null;

		networkAgent = GetComponent<NetworkAgent>();
		if(networkAgent != null)
			localControl = networkAgent.LocalControl;
		else
			localControl = false;

		if(localControl)
		{
			SubscribeEvents();

			PerksManager perksManager = GetComponent<PerksManager>();
			perksManager.Initialize();

			abilitiesManager.InitializeLocal();
		}
		else
		{
			// Non-local copies have their NavMeshAgent disabled and firing forced off, and they
			// subscribe to no input or game events.
			nma.enabled = false;
		}

		if(!localControl)
			StartFire(false);

		weaponManager.InitializePlayerWeaponManager(localControl, true, false);
	}

	/// <summary>
	/// Entering third person seeds the pivot, the accumulated yaw and lastLookX from the current
	/// turret heading and touch axis, so the first TurningThirdPerson frame adds no jump.
	/// </summary>
	private void SetThirdPersonMode(bool _activate)
	{
		thirdPersonMode = _activate;
		shootingIntentionManual = false;

		if(thirdPersonMode)
		{
			LookControlHorizontal.rotation = Quaternion.Euler(0,weaponPlatform.rotation.eulerAngles.y,0);
			lastLookX = CrossPlatformInputManager.GetAxisRaw("HorizontalLook");
			resultDirectionV3 = new Vector3(0, LookControlHorizontal.rotation.eulerAngles.y,0);
		}
	}

	// The fire button's own intention: in twin-stick mode Turning rewrites the manual one every frame.
	public void WeaponFireAuto(bool fire)
	{
		shootingIntentionAuto = fire;
	}

	/// <summary>
	/// Runs on every enable; OnDisable stops the coroutine and removes the handlers, so each enable
	/// leaves at most one subscription.
	/// </summary>
	void OnEnable()
	{
		StartCoroutine(FindNetworkAgent());

		SetThirdPersonMode(SettingsManager.enableThirdPersonMode);
	}

	public void MoveForward()
	{
		// Moves 0.1 units along world z, whatever the player is facing.
		myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y ,myTransform.position.z + 0.1f);
	}

	void OnDisable()
	{
		StopAllCoroutines();

		GameManager.OnRecieveBonus -= RecieveAmmoPack;
		GameManager.OnRepair -= Repair;

		ButtonsListener.OnPlayerWeaponFireAuto -= WeaponFireAuto;

		SettingsManager.OnThirdPersonModeChange -= SetThirdPersonMode;
		SettingsManager.OnLookSensSettingsChange -= SetLookSensSetting;
	}

	private void SubscribeEvents()
	{
		GameManager.OnRecieveBonus += RecieveAmmoPack;
		GameManager.OnRepair += Repair;

		ButtonsListener.OnPlayerWeaponFireAuto += WeaponFireAuto;
		SettingsManager.OnThirdPersonModeChange += SetThirdPersonMode;
		SettingsManager.OnLookSensSettingsChange += SetLookSensSetting;
	}

	/// <summary>
	/// Speeds come from the NavMeshAgent, so the object needs one; transforms and helpers come from
	/// ComponentFinder, and the radar is switched on when present.
	/// </summary>
	private void FindComponents()
	{
		myTransform = transform;

		abilitiesManager = GetComponent<AbilitiesManager>();

		nma = GetComponent<NavMeshAgent>();
		maxPlayerSpeed = nma.speed;
		playerSpeed = maxPlayerSpeed;

		ComponentFinder compFinder = GetComponent<ComponentFinder>();

		bonusField = compFinder.BonusField();
		weaponPlatform = compFinder.WeaponPlatform();
		battlePlatform = compFinder.BattlePlatform();
		LookControlHorizontal = compFinder.LookControlHorizontal;
		radar = compFinder.Radar();
 		collisionChecker = compFinder.CollisionChecker().GetComponent<CollisionChecker>();
		humanoidAnimationControl = compFinder.HumanAnimControl();
		weaponManager = GetComponent<WeaponManager>();

		actionMovingSpeedCoeff = 1f;

		shooting = false;

		if(radar != null)
			radar.gameObject.SetActive(true);

		characterStats = transform.GetComponent<CharacterStats>();
		rb = transform.GetComponent<Rigidbody>();
	}
} //class
