/*
 * Drives a jointed rover by setting each wheel's ConfigurableJoint drive. Update turns the latest
 * throttle event into a target wheel spin (inputThrottle) and a force cap (maxTorque). FixedUpdate
 * scales that cap by damage, gear ratio and torque curve, and writes it into all four joints.
 * Throttle arrives through EventManager callbacks and is cleared every Update, so it has to be
 * sent again each frame. Reset coroutines freeze every rigidbody, detach the car's joint, move the
 * car, and then reattach and release it about a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerCar1 : MonoBehaviour
{
	public GameObject frontSusp;
	public GameObject rearSusp;
	public GameObject FrontLeftWheel;
	public GameObject FrontRightWheel;
	public GameObject RearLeftWheel;
	public GameObject RearRightWheel;
	
	private ConfigurableJoint FrontLeftLimit;
	private ConfigurableJoint FrontRightLimit;
	private ConfigurableJoint RearLeftLimit;
	private ConfigurableJoint RearRightLimit;
	
	public Transform CenterOfGravity;
	
	public AnimationCurve throttleResponseCurve;
	public AnimationCurve TorqueCurve;
	public float EngineTorque = 230f;
	public float MaxSpeed = 230f;
	public float MaxEngineRPM = 3000;
	public float MinEngineRPM = 1000;
	public float BrakeStrength = 0.5f;
	public float[] GearRatioForTorque;
	public float[] GearRatioForSpeed;
	public float[] GearRatioForRPM;
	public LayerMask chassisLayer;
	
	/// <summary>
	/// Starts true, so until a Paused(false) event Update gives the wheels a zero target at full
	/// EngineTorque, which holds them still.
	/// </summary>
	private bool paused = true;
	
	private float EngineRPM = 0.0f;
	private int CurrentGear = 0;
	private float torque;
	
	/// <summary>
	/// Holds the wheel indices reported since the last physics step, because FixedUpdate clears it
	/// first. ResetVehicle reads it to choose the points charged.
	/// </summary>
	private List<int> wheelsInContact = new List<int>();
	
	private float inputThrottle = 0;
	private float currentThrottle = 0;
	private float maxTorque = 0;
	
	private Vector3 carPos;
	
	/// <summary>
	/// Start sets both statics to the car's first position. SetSpawn events move spawnPosition, and
	/// OnNextTrack sets it back to startPosition.
	/// </summary>
	public static Vector3 spawnPosition;
	public static Vector3 startPosition;
	
	private List<GameObject> wheels;
	
	/// <summary>
	/// Indices follow the wheels list order: front right, front left, rear right, rear left.
	/// </summary>
	private Vector3[] suspensionPositions = new Vector3[4];
	private Vector3[] lastSuspensionPositions = new Vector3[4];
	public AudioSource suspensionSqueak;
	
	private Rigidbody[] children;
	private List<Quaternion> childrenRotation;
	private List<Vector3> childrenLocation;
	
	public static bool winchBrake = false;
	
	private bool shouldReverse = false;
	/// <summary>
	/// Set to 0 for one frame whenever the throttle drops below the previous frame's value, which
	/// cuts maxTorque to zero for that frame.
	/// </summary>
	private float torqueModifier = 0;
	
	private float previousThrottle = 0;
	
	public GameObject smoke;
	private ParticleSystem smokePart;
	private Quaternion smokeStartRot;
	
	public GameObject fire;
	private ParticleSystem firePart;
	private Quaternion fireStartRot;
	
	private bool isTurnedAround = false;
	
	private int damageTotal = 0;
	
	private float lastSuspensionDistance;
	private float suspensionDistance;
	
	bool isFinished = false;
	
	private float frVelocity;
	private float flVelocity;
	private float rrVelocity;
	private float rlVelocity;
	private float wheelVelocityAvg;
	
	void OnEnable()
	{
		EventManager.OnFinished += Finished;
		EventManager.OnSetSpawn += SetSpawn;
		EventManager.OnThrottle += Throttle;
		EventManager.OnReverse += Reverse;
		EventManager.OnReset += Reset;
		EventManager.OnResetPressed += ResetVehicle;
		EventManager.OnWheelsInContact += WheelsInContact;
		EventManager.OnPaused += Paused;
		EventManager.OnNextTrack += OnNextTrack;
		EventManager.OnDamage += OnDamage;
	}
	
	void OnDisable()
	{
		EventManager.OnFinished -= Finished;
		EventManager.OnSetSpawn -= SetSpawn;
		EventManager.OnThrottle -= Throttle;
		EventManager.OnReverse -= Reverse;
		EventManager.OnReset -= Reset;
		EventManager.OnResetPressed -= ResetVehicle;
		EventManager.OnWheelsInContact -= WheelsInContact;
		EventManager.OnPaused -= Paused;
		EventManager.OnNextTrack -= OnNextTrack;
		EventManager.OnDamage -= OnDamage;
	}
	
	void Start()
	{
		rigidbody.centerOfMass = CenterOfGravity.localPosition;
		

		children = gameObject.GetComponentsInChildren<Rigidbody> ();
		
		FrontLeftLimit = FrontLeftWheel.GetComponent<ConfigurableJoint> ();
		FrontRightLimit = FrontRightWheel.GetComponent<ConfigurableJoint> ();
		RearLeftLimit = RearLeftWheel.GetComponent<ConfigurableJoint> ();
		RearRightLimit = RearRightWheel.GetComponent<ConfigurableJoint> ();
		
		// Raises the physics engine's cap on wheel spin so that the drive targets can reach
		// MaxSpeed.
		FrontLeftWheel.rigidbody.maxAngularVelocity = MaxSpeed;
		FrontRightWheel.rigidbody.maxAngularVelocity = MaxSpeed;
		RearLeftWheel.rigidbody.maxAngularVelocity = MaxSpeed;
		RearRightWheel.rigidbody.maxAngularVelocity = MaxSpeed;
		
		// carRot keeps the starting rotation so that both reset paths can restore it.
		spawnPosition = startPosition = transform.position;
		carRot = transform.localRotation;
		
		SetTuning();
		
		wheels = new List<GameObject>();
		
		wheels.Add(FrontRightWheel);
		wheels.Add(FrontLeftWheel);
		wheels.Add(RearRightWheel);
		wheels.Add(RearLeftWheel);
		
		suspensionSqueak.volume = 0.2f;
		
		smokePart = smoke.GetComponent<ParticleSystem>();
		firePart = fire.GetComponent<ParticleSystem>();
		
		smokeStartRot = smoke.transform.localRotation;
		fireStartRot = fire.transform.localRotation;
		
		// If the car's own joint has no connected body, the wheel drives are removed and their X
		// rotation is locked.
		if (GetComponent<ConfigurableJoint>().connectedBody == null)
		{
			LockWheels();
		}
	}

	void OnNextTrack()
	{
		SetSpawn(startPosition);
		
		isFinished = false;
		EventManager.FirePaused(true);
		paused = true;
		SetTuning();
		// Passing true makes the reset skip the point charge.
		StartCoroutine(IEReset(true));
		
	}
	
	void Update()
	{
		// Eases the camera distance toward speed/15, clamped to 1..2. For example, 22.5 m/s gives
		// a target of 1.5, approached at a rate of 0.75 per second.
		SmoothFollowStatic.distanceModifier = Mathf.Lerp(SmoothFollowStatic.distanceModifier, Mathf.Clamp((rigidbody.velocity.magnitude/15.0F), 1.0F, 2.0F), (0.75F * Time.deltaTime));
		
		for (int i = 0; i < 4; i++)
		{
			suspensionPositions[i] = wheels[i].transform.localPosition;
		}	
		
		// suspensionDistance becomes the largest single-wheel movement this frame. The squeak
		// plays when it falls by more than 0.0095 from the last frame, for example from 0.02 to
		// 0.005, which is a sudden stop of suspension travel.
		suspensionDistance = 0;
		
		for (int i = 0 ; i < 4; i++)
		{
			suspensionDistance = Mathf.Max(suspensionDistance, Vector3.Distance(suspensionPositions[i], lastSuspensionPositions[i]));
			lastSuspensionPositions[i] = suspensionPositions[i];
		}
		
		if (lastSuspensionDistance - suspensionDistance > 0.0095f)
		{
			suspensionSqueak.Play();
		}
		
		lastSuspensionDistance = suspensionDistance;
		
		bool isThrottleDown = false;
		
		carPos = transform.position;
		
		if (currentThrottle < previousThrottle)
		{
			torqueModifier = 0;
		}
		else
		{
			torqueModifier = 1;
		}
		
		if (!isFinished && !paused)
		{
			if (currentThrottle > 0 && EngineRPM < MaxEngineRPM + 500) 
			{
				// The sign is negative, so FixedUpdate takes its inputThrottle < 0 branch. For
				// example, a throttle of 0.5 gives a target of -100.
				inputThrottle = -(currentThrottle * 200);
				maxTorque = EngineTorque * torqueModifier;
				
				isThrottleDown = true;
			} 
			else if (currentThrottle < 0 || winchBrake) 
			{
				isThrottleDown = false;
				
				inputThrottle = 0;
				// With inputThrottle at 0, FixedUpdate targets zero spin, so maxTorque acts as
				// brake force. A throttle of -1 with BrakeStrength 0.5 gives 10. A winch brake
				// with no throttle gives 0.
				maxTorque = -(currentThrottle * BrakeStrength * 20);
			}
			else
			{
				isThrottleDown = false;
				
				inputThrottle = 0;
				// Coasting keeps a small force holding the wheels toward zero spin.
				maxTorque = 0.5f;
			}
			
			// Reverse is one-shot. Once the rear-right spin is above -25, one frame of full-torque
			// positive target is applied and the flag clears. Until then the flag stays set, and
			// FixedUpdate skips gearing.
			if (shouldReverse)
			{
				if (rrVelocity > -25)
				{
					shouldReverse = false;
					
					inputThrottle = 20;
					maxTorque = EngineTorque;
					
					isThrottleDown = true;
				}
			}
		}
		else
		{
			inputThrottle = 0;
			maxTorque = EngineTorque;
		}
		
		previousThrottle = currentThrottle;
		
		// Cleared so that a missed throttle event reads as zero on the next frame, which also
		// zeroes torqueModifier there.
		currentThrottle = 0;
		
		EngineStatus eStatus;
		
		eStatus.rpm = EngineRPM;
		eStatus.isThrottleDown = isThrottleDown;
		
		EventManager.FireSetRPM(eStatus);
		
		// Writing the saved start rotation as the world rotation each frame keeps the emitters
		// from tilting with the car.
		fire.transform.rotation = fireStartRot;
		smoke.transform.rotation = smokeStartRot;
	}
	
	private void OnDamage(int damage)
	{
		// The total is clamped to 0..100, so negative damage repairs. Smoke starts above 30 and
		// fire above 65. At 80, fire speed is 2.8 and smoke speed is 0.4.
		damageTotal += damage;
		damageTotal = Mathf.Clamp(damageTotal, 0, 100);
		
		Debug.Log("damage: " + damageTotal);
		
		if (damageTotal > 65)
		{
			firePart.enableEmission = true;
		}
		else
		{
			firePart.enableEmission = false;
		}
		
		if (damageTotal > 30)
		{
			smokePart.enableEmission = true;
		}
		else 
		{
			smokePart.enableEmission = false;
		}
		
		firePart.startSpeed = damageTotal / 100.0f * 3.5f;
		smokePart.startSpeed = damageTotal / 100.0f * 0.5f;
	}
	
	/// <summary>
	/// JointDrive is a struct, so a new one is built. It copies mode, spring and damper and
	/// replaces only the force cap.
	/// </summary>
	JointDrive ChangeMaximumForce(JointDrive jd, float maxForce)
	{
		JointDrive newjd = new JointDrive();
		
		newjd.maximumForce = maxForce;
		newjd.mode = jd.mode;
		newjd.positionDamper = jd.positionDamper;
		newjd.positionSpring = jd.positionSpring;
		
		return newjd;
	}
	
	void FixedUpdate()
	{
		// Scales by (120 - damage) percent, clamped to 10..100. Damage 20 or less gives full
		// torque, 60 gives 60%, and 100 gives 20%.
		float damagedTorque = maxTorque * Mathf.Clamp(120 - damageTotal, 10, 100) / 100.0f; 
		
		ClearWheelsInContact();
		
		frVelocity = FrontRightWheel.rigidbody.angularVelocity.x;
		flVelocity = FrontLeftWheel.rigidbody.angularVelocity.x;
		rrVelocity = RearRightWheel.rigidbody.angularVelocity.x;
		rlVelocity = RearLeftWheel.rigidbody.angularVelocity.x;
		
		// Only the rear-right wheel's spin magnitude is used for the speed and the RPM.
		wheelVelocityAvg = Mathf.Abs(rrVelocity);
		
		// For example, |rr| = 10 with a ratio of 1 gives 10 * 150 + 500 = 2000 RPM. Zero spin
		// gives 500.
		EngineRPM = wheelVelocityAvg / GearRatioForRPM[CurrentGear] * 150f + 500;

		ShiftGears();
		
		if (shouldReverse)
		{
			torque = damagedTorque;
		}
		else
		{
			// Without reverse, torque = damagedTorque * gear ratio * TorqueCurve(RPM /
			// MaxEngineRPM).
			torque = damagedTorque * GearRatioForTorque[CurrentGear] * TorqueCurve.Evaluate(Mathf.Abs(EngineRPM)/ MaxEngineRPM);
		}
		
		RearRightLimit.angularXDrive = ChangeMaximumForce(RearRightLimit.angularXDrive, torque);
		RearLeftLimit.angularXDrive = ChangeMaximumForce(RearLeftLimit.angularXDrive, torque);
		FrontRightLimit.angularXDrive = ChangeMaximumForce(FrontRightLimit.angularXDrive, torque);
		FrontLeftLimit.angularXDrive = ChangeMaximumForce(FrontLeftLimit.angularXDrive, torque);
		
		// Set when there is input, the rear-left spin is under 5 and the body speed is under 0.5.
		// Each wheel then gets a torque push: 500 when facing forward, 100 otherwise.
		bool isRollingBackwardWhenStopped = false;
		int forwardForceWhenStopped = 500; 
		
		if (inputThrottle != 0)
		{
			if (Mathf.Abs(rlVelocity) < 5)
			{
				if (rigidbody.velocity.magnitude < 0.5f)
				{
					isRollingBackwardWhenStopped = true;
				}
			}
			
			// In each branch, one wheel is driven at inputThrottle and the other three target the
			// magnitude of a reference wheel's spin, so they follow it. The driven wheel and its
			// reference change with facing and input sign.
			if (Vector3Extensions.IsFacingForward(transform))
			{
				if (inputThrottle < 0)
				{
					FrontLeftLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rlVelocity), 0, 0);
					FrontRightLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rlVelocity), 0, 0);
					
					RearLeftLimit.targetAngularVelocity = new Vector3(inputThrottle, 0, 0);
					RearRightLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rlVelocity), 0, 0);
					
					if (isRollingBackwardWhenStopped)
					{
						RearRightWheel.rigidbody.AddTorque(Vector3.right * forwardForceWhenStopped);
						RearLeftWheel.rigidbody.AddTorque(Vector3.right * forwardForceWhenStopped);
						FrontRightWheel.rigidbody.AddTorque(Vector3.right * forwardForceWhenStopped);
						FrontLeftWheel.rigidbody.AddTorque(Vector3.right * forwardForceWhenStopped);
					}
					
				}
				else
				{
					RearLeftLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					RearRightLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					
					FrontLeftLimit.targetAngularVelocity = new Vector3(inputThrottle, 0, 0);
					FrontRightLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					
					if (isRollingBackwardWhenStopped)
					{
						RearRightWheel.rigidbody.AddTorque(Vector3.right * -forwardForceWhenStopped);
						RearLeftWheel.rigidbody.AddTorque(Vector3.right * -forwardForceWhenStopped);
						FrontRightWheel.rigidbody.AddTorque(Vector3.right * -forwardForceWhenStopped);
						FrontLeftWheel.rigidbody.AddTorque(Vector3.right * -forwardForceWhenStopped);
					}
				}
			}
			else
			{
				if (inputThrottle < 0)
				{
					FrontLeftLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rrVelocity), 0, 0);
					FrontRightLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rrVelocity), 0, 0);
					
					RearLeftLimit.targetAngularVelocity = new Vector3(-Mathf.Abs(rrVelocity), 0, 0);
					RearRightLimit.targetAngularVelocity = new Vector3(inputThrottle, 0, 0);
					
					if (isRollingBackwardWhenStopped)
					{
						RearRightWheel.rigidbody.AddTorque(Vector3.right * -100f);
						RearLeftWheel.rigidbody.AddTorque(Vector3.right * -100f);
						FrontRightWheel.rigidbody.AddTorque(Vector3.right * -100f);
						FrontLeftWheel.rigidbody.AddTorque(Vector3.right * -100f);
					}
				}
				else
				{
					RearLeftLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					RearRightLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					
					FrontLeftLimit.targetAngularVelocity = new Vector3(inputThrottle, 0, 0);
					FrontRightLimit.targetAngularVelocity = new Vector3(Mathf.Abs(flVelocity), 0, 0);
					
					if (isRollingBackwardWhenStopped)
					{
						RearRightWheel.rigidbody.AddTorque(Vector3.right * 100f);
						RearLeftWheel.rigidbody.AddTorque(Vector3.right * 100f);
						FrontRightWheel.rigidbody.AddTorque(Vector3.right * 100f);
						FrontLeftWheel.rigidbody.AddTorque(Vector3.right * 100f);
					}
				}
			}
		}
		else
		{			
			FrontLeftLimit.targetAngularVelocity = new Vector3(0, 0, 0);
			FrontRightLimit.targetAngularVelocity = new Vector3(0, 0, 0);
			
			RearLeftLimit.targetAngularVelocity = new Vector3(0, 0, 0);
			RearRightLimit.targetAngularVelocity = new Vector3(0, 0, 0);
		}
	}

	void ClearWheelsInContact()
	{
		wheelsInContact.Clear();
	}
	
	/// <summary>
	/// RPM uses the same formula as FixedUpdate. For example, at |rr| = 30 with ratios {1,2,3} and
	/// a max of 3000, gear 0 gives 5000 and gear 1 gives 2750, so it shifts to gear 1.
	/// </summary>
	void ShiftGears()
	{
		int gear = CurrentGear;
		
		if (EngineRPM >= MaxEngineRPM)
		{
			// At or over the max RPM, it searches from gear 0 upward for the first gear that would
			// be under the max. If none qualifies, the gear stays the same.
			for (int i = 0; i < GearRatioForRPM.Length; i++)
			{
				
				float nextRPM = wheelVelocityAvg / GearRatioForRPM[i] * 150f + 500;
				if (nextRPM < MaxEngineRPM)
				{
					gear = i;
					break;
				}
			}
			
			CurrentGear = gear;
		}
		else if (EngineRPM <= MinEngineRPM)
		{
			// At or under the min RPM, it searches from the top gear downward for the first gear
			// that would be over the min.
			for (int i = GearRatioForRPM.Length - 1; i >= 0; i--)
			{
				
				float nextRPM = wheelVelocityAvg / GearRatioForRPM[i] * 150f + 500;
				
				if (nextRPM > MinEngineRPM)
				{
					gear = i;
					break;
				}
			}
			
			CurrentGear = gear;
		}
		
		// Below 700 RPM, meaning |rr| / ratio * 150 < 200, it always falls back to gear 0.
		if (EngineRPM < 700)
		{
			CurrentGear = 0;
		}
	}
	
	public void SetTuning()
	{
		// Tuning is looked up by LevelManager.LevelToLoad.
		TuningValues t = SaveManager.GetTuning(LevelManager.LevelToLoad);
		
		SoftJointLimit j;
		j = new SoftJointLimit();
		
		j.spring = t.frontStiffness;
		j.damper = t.frontDampening;
		frontSusp.GetComponent<ConfigurableJoint>().linearLimit = j;
		
		// The angular Z limit gets double the stiffness and 1.33 times the damping of the linear
		// limit. Because the struct is copied on assignment, reusing j is harmless.
		j.spring = (t.frontStiffness * 2);
		j.damper = (t.frontDampening * 1.33f);
		frontSusp.GetComponent<ConfigurableJoint>().angularZLimit = j;
		
		j.spring = t.rearStiffness;
		j.damper = t.rearDampening;
		rearSusp.GetComponent<ConfigurableJoint>().linearLimit = j;
		
		j.spring = (t.rearStiffness * 2f);
		j.damper = (t.rearDampening * 1.33f);
		rearSusp.GetComponent<ConfigurableJoint>().angularZLimit = j;
	}
	
	public void Reset()
	{
		StartCoroutine(IEReset(false));
	}
	
	IEnumerator IEReset(bool isNextTrack)
	{
		if (!isNextTrack)
		{
			EventManager.FireAddPoints(10);
		}
		
		// The car, its parent and every child rigidbody go kinematic, and the joint is detached,
		// so the move is not fought by physics or the holder joint.
		rigidbody.isKinematic = true;
		transform.parent.rigidbody.isKinematic = true;
		
		foreach (Rigidbody child in children)
		{
			child.isKinematic = true;
		}
		
		inputThrottle = 0.00001f;
		maxTorque = BrakeStrength;
		
		GetComponent<ConfigurableJoint>().connectedBody = null;
		
		yield return new WaitForSeconds(0.5f);
		
		// The car moves to spawnPosition with its starting rotation after a 0.5 s wait, and is
		// reattached after another 0.5 s.
		transform.parent.transform.position = spawnPosition;
		transform.position = spawnPosition;
		transform.localRotation = carRot;
		
		yield return new WaitForSeconds(0.5f);
		
		GetComponent<ConfigurableJoint>().connectedBody = GameObject.Find("Vehicle Holder").rigidbody;
		
		// Gear 0 and 500 RPM match the formula's value at zero wheel spin.
		CurrentGear = 0;
		
		EngineRPM = 500;
		
		foreach (Rigidbody child in children)
		{
			child.isKinematic = false;
			child.velocity = Vector3.zero;
		}
		
		rigidbody.isKinematic = false;
		transform.parent.rigidbody.isKinematic = false;
		
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	
	public void ResetVehicle()
	{
		StartCoroutine(IEResetVehicle());
	}
	
	IEnumerator IEResetVehicle()
	{
		// The charge is 5 points with three or more wheels in contact and not facing forward, 2
		// points with three or more facing forward, and 10 points otherwise.
		if (wheelsInContact.Count >= 3)
		{
			if (!Vector3Extensions.IsFacingForward(transform))
			{
				EventManager.FireAddPoints(5);
			}
			else
			{
				EventManager.FireAddPoints(2);
			}
		}
		else
		{
			EventManager.FireAddPoints(10);
		}
		
		rigidbody.isKinematic = true;
		transform.parent.rigidbody.isKinematic = true;
		
		foreach (Rigidbody child in children)
		{
			child.isKinematic = true;
		}
		
		inputThrottle = 0.00001f;
		maxTorque = BrakeStrength;
		
		GetComponent<ConfigurableJoint>().connectedBody = null;
		
		yield return new WaitForSeconds(0.5f);
		
		// The parent moves to carPos from the last Update, 1.5 units higher and 2 units back on z
		// when z is above -45.
		int setBack = 0;
		
		if (transform.position.z > -45)
		{
			setBack = -2;
		}
		
		transform.parent.transform.position = carPos + new Vector3(0, 1.5f, setBack);
		transform.localRotation = carRot;
		
		yield return new WaitForSeconds(0.5f);
		
		GetComponent<ConfigurableJoint>().connectedBody = GameObject.Find("Vehicle Holder").rigidbody;
		
		CurrentGear = 0;
		
		EngineRPM = 500;
		
		foreach (Rigidbody child in children)
		{
			child.isKinematic = false;
			child.velocity = Vector3.zero;
		}
		
		rigidbody.isKinematic = false;
		transform.parent.rigidbody.isKinematic = false;
		
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
	}
	
	public void SetSpawn(Vector3 position)
	{
		spawnPosition = position;
	}
	
	void WheelsInContact(int contact)
	{
		// Duplicate reports within one physics step are ignored, so Count is the number of
		// distinct wheels.
		if (!wheelsInContact.Contains(contact))
		{
			wheelsInContact.Add(contact);
		}
	}
	
	void Paused(bool isPaused)
	{
		paused = isPaused;
		
		// Every pause change removes all rigidbody constraints.
		rigidbody.constraints = RigidbodyConstraints.None;
	}
	
	void Throttle(float value)
	{
		// The raw input is shaped by throttleResponseCurve before Update uses it.
		currentThrottle = throttleResponseCurve.Evaluate(value);
	}
	
	void Reverse()
	{
		shouldReverse = true;
	}
	
	Quaternion carRot;
	
	public void Finished()
	{
		isFinished = true;
	}
	
	public IEnumerator IEFinished()
	{
		yield return new WaitForSeconds(1.0f);
		
		isFinished = true;
	}
	
	public void LockWheels()
	{
		JointDrive jd = new JointDrive();
		
		// Mode None removes the joint drive, and the locked X motion stops each wheel from
		// spinning.
		jd.mode = JointDriveMode.None;
		
		FrontLeftWheel.GetComponent<ConfigurableJoint>().angularXDrive = jd;
 		FrontRightWheel.GetComponent<ConfigurableJoint>().angularXDrive = jd;
		RearLeftWheel.GetComponent<ConfigurableJoint>().angularXDrive = jd;
		RearRightWheel.GetComponent<ConfigurableJoint>().angularXDrive = jd;
		
		FrontLeftWheel.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Locked;
 		FrontRightWheel.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Locked;
		RearLeftWheel.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Locked;
		RearRightWheel.GetComponent<ConfigurableJoint>().angularXMotion = ConfigurableJointMotion.Locked;
	}
}
