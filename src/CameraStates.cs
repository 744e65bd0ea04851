/*
 * Drives a game camera through a set of modes, each written as Enter, Exec and Exit methods taking
 * a time value, which place it from the ball, the players' transform or the door. LateUpdate first
 * undoes last frame's shake, ticks the FiniteStateMachine fetched in Start, then adds a smoothed
 * random shake scheduled by StartCamShake. Modes share stateEnterTime and actionTaken to time
 * one-off actions, and shootDir, which the idle setup computes and the wait and follow modes move
 * along. Awake finds the ball, players, door and inputs, but the game and sound managers are only
 * fetched in OnLevelStarted, which must run before any mode that uses them.
 */
using UnityEngine;
using DALTETEC.Math;

public class CameraStates : MonoBehaviour 
{		
	#region CAMERA_DESIGNER_PARAMETERS
	public Vector3 IdleSourceOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 IdleTargetOffset = new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 IdlePivot 		= new Vector3(0.0f, 0.0f, 0.0f);

	public Vector3 FollowSourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 FollowTargetOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 FollowPivot 			= new Vector3(0.0f, 0.0f, 0.0f);

	public Vector3 FollowSourceOffsetKen 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 FollowTargetOffsetKen 	= new Vector3(0.0f, 0.0f, 0.0f);
	
	public Vector3 happySourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 happyTargetOffset 	= new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// The half-time mode pairs this source offset with happyTargetOffset as its look target.
	/// </summary>
	public Vector3 halfTimeSourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	
	public Vector3 prepareSourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 prepareTargetOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	
	public Vector3 tackledSourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 tackledTargetOffset 	= new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// End offsets that the tackled mode blends toward after its cut; see OnTackledCameraExec.
	/// </summary>
	public Vector3 tackledSourceOffsetTo 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 tackledTargetOffsetTo 	= new Vector3(0.0f, 0.0f, 0.0f);
	
	public Vector3 finishTackledSourceOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	public Vector3 finishTackledTargetOffset 	= new Vector3(0.0f, 0.0f, 0.0f);
	
	// Follow camera parameter
	public float followMinDistanceFromDoor = 10.0f;
	public float followMinHeightFromDoor = 1.0f;
	public float followMaxLateralDistanceFromDoor = 4.0f;
	
	/// <summary>
	/// followSpeed and followAcceleration are overwritten at runtime by OnFollowCameraEnter and
	/// OnFollowCameraExec; Awake keeps the starting followSpeed in originalFollowSpeed.
	/// </summary>
	public float followAcceleration = 10.0f;
	public float followSpeed = 10.0f;
	
	public float followTargetAcceleration = 10.0f;
	public float followTargetSpeed = 10.0f;
	#endregion
	
	#region PROTECTED_MEMBERS
	protected FiniteStateMachine camFsm;
	
	protected float originalFollowSpeed;
	
	protected GameObject ball;
	protected GameObject players;
	protected GameObject door;
	
	protected FKBall ballScript;
	
	protected Vector3 shootDir;
	protected Vector3 prevShootDir;
	
	protected FKInputs inputs;
	protected FKLevelsManager levelsManager;
	protected FKGameManager gameManager;
	
	protected float endCamFollowSpeed;
	
	protected Vector3 worldSource;
	protected Vector3 worldTarget;
	
	protected float sourceMaxVel;
	protected float targetMaxVel;
	
	/// <summary>
	/// Latches true once the ball's vertical velocity goes negative and stays so until
	/// OnFollowCameraEnter clears it; it gates the minimum height rule in SetupFollowCamera.
	/// </summary>
	protected bool ballIsGoingDown;
	
	/// <summary>
	/// Order of the four clip suffixes the slideshow plays, chosen in OnSlideshowCameraEnter;
	/// slideShowIdx indexes it and wraps around.
	/// </summary>
	protected int[] slideShowCameras;
	protected int slideShowIdx;
	
	protected FKSoundsManager soundsManager;
	
	/// <summary>
	/// Held false until StartSlideShow, so OnSlideshowCameraExec does nothing while the clips are
	/// frozen at speed zero.
	/// </summary>
	protected bool canStart;
	
	protected bool interfacePlayPressed;
	
	// CAMERA SHAKE	
	protected Vector3	noise;
	protected bool		noiseProgressive;
	/// <summary>
	/// Master clock time when the current mode was entered; -1 after OnReset, which the happy and
	/// finish tackled reward checks treat as not entered.
	/// </summary>
	protected float 	stateEnterTime = -1;
	/// <summary>
	/// Master clock time at which the current shake ends; the shake applies while TotalTime is at
	/// or below it.
	/// </summary>
	protected float 	noiseTimer = -1;
	protected float 	noiseIntensity = 1.0f;
	protected float 	noiseDuration = 1.0f;
	// The rotation LateUpdate left, with and without the shake.
	protected Quaternion shakenRotation;
	protected Quaternion steadyRotation;
	
	/// <summary>
	/// Camera pose at the moment the tackled mode began, held for its first half second.
	/// </summary>
	protected Vector3 tackledCamPosEnter;
	protected Quaternion tackledCamRotEnter;
	#endregion

	#region public
	
	public Vector3 ShootDir
	{
		get { return shootDir; }
	}
	
	/// <summary>
	/// Clears the shake state so no shake runs until StartCamShake schedules one.
	/// </summary>
	private void ResetNoise()
	{
		noise = Vector3.zero;
		noiseTimer = -1;
		noiseIntensity = 1.0f;
		noiseDuration = 1.0f;
		noiseProgressive = false;
	}
	
	/// <summary>
	/// A new shake is dropped only when it starts before the current one ends and is weaker;
	/// otherwise it replaces the current one outright. Example: a shake of intensity 2 ending at
	/// 5.0 ignores one arriving at time 4 with intensity 1, but takes one with intensity 3, which
	/// then ends at 4 plus its own duration.
	/// </summary>
	public void StartCamShake(FKCameraManager.ShakeData shakeData)
	{
		if(shakeData.time - noiseTimer < 0.0f && shakeData.intensity < noiseIntensity)
			return;
		
		noiseTimer = shakeData.time + shakeData.duration;
		noiseIntensity = shakeData.intensity;
		noiseProgressive = shakeData.progressive;
		noiseDuration = shakeData.duration;
	}
	#endregion
	
	
	#region Camera setup functions
	/// <summary>
	/// ballfactor weights the ball's z in the follow look point, actionTaken marks a mode's one-off
	/// step as done, and rotationSmooth scales the follow Slerp rate.
	/// </summary>
	protected float ballfactor;
	protected float lookAtZ;
	protected bool actionTaken;
	protected float rotationSmooth;
	
	/// <summary>
	/// Snaps the camera to the idle pose with no damping, and stores worldSource and worldTarget,
	/// which SetupFollowCamera uses as its previous pose.
	/// </summary>
	protected void SetupIdleCamera()
	{
		//ORIENTATION REFERENTIAL
		Vector3 newShootDir = (door.transform.position - ball.transform.position);
		// Flattening before normalizing keeps shootDir horizontal whatever the height difference
		// between ball and door.
		newShootDir.y = 0;
		newShootDir.Normalize();
		// Turns the aim about the vertical axis by the player's current shoot angle, in degrees as
		// Quaternion.Euler takes them.
		newShootDir = Quaternion.Euler(0,inputs.CurrentShootAngle,0) * newShootDir;
		
		shootDir = newShootDir;
		
		// Cross(up, forward) gives the right axis, so the frame is right, up and shoot direction;
		// the offsets below are expressed in it.
		Vector3 x = Vector3.Cross(Vector3.up, shootDir);
		
		DALTETECMatrix4x4 mat = new DALTETECMatrix4x4();
		mat.xAxis = x;
		mat.yAxis = Vector3.up;
		mat.zAxis = shootDir;
		// The pivot is itself an offset in the same frame, carried onto the ball.
		mat.position = ball.transform.position + mat * IdlePivot;
		
		//SOURCE AND TARGET
		worldSource = mat * IdleSourceOffset;
		worldTarget = mat * IdleTargetOffset;
		
		//SET CAMERA
		transform.position = worldSource;
		transform.LookAt(worldTarget);
	}
	
	/// <summary>
	/// Works out a desired source and target, pushes them out of zones near the door, then moves
	/// the stored pose toward them at limited speed. The local worldSource and worldTarget shadow
	/// the fields; the this. forms are the damped pose kept between calls.
	/// </summary>
	protected void SetupFollowCamera()
	{
		//ORIENTATION REFERENTIAL
		Vector3 z = shootDir;
		
		Vector3 x = Vector3.Cross(Vector3.up, z);
		
		DALTETECMatrix4x4 mat = new DALTETECMatrix4x4();
		mat.xAxis = x;
		mat.yAxis = Vector3.up;
		mat.zAxis = z;		

		// interpolatin on the pivot
		float t = DALTETECEasing.EaseInQuad(TimeManager.Instance.MasterSource.TotalTime - stateEnterTime, 0.0f, 1.0f, 1.0f);
		// Blend factor from the idle to the follow pivot and target, driven by time since
		// stateEnterTime and clamped so it holds at 1 once reached.
		t = Mathf.Clamp01(t);

		mat.position = ball.transform.position + mat * Vector3.Lerp(IdlePivot, FollowPivot, t);
		
		//SOURCE AND TARGET
		Vector3 worldSource = mat * FollowSourceOffset;
		
		Vector3 worldTarget = mat * Vector3.Lerp(IdleTargetOffset, FollowTargetOffset, t);
		
		//ENSURE MINIMUM DISTANCE AND HEIGHT
		Vector3 worldSourceToDoor = door.transform.position - worldSource;
		// MultiplyVector drops translation, so this is the door's offset from the source along the
		// right, up and shoot axes.
		Vector3 worldSourceToDoorPlayerRef = mat.inverseFast.MultiplyVector(worldSourceToDoor);
		
		// Too close along the shot: slide source and target back together. Example: with a minimum
		// of 10 and the door 6 ahead, both move back 4.
		if(worldSourceToDoorPlayerRef.z < followMinDistanceFromDoor)
		{
			worldTarget -= worldSource;
			worldSource -= shootDir * (followMinDistanceFromDoor - worldSourceToDoorPlayerRef.z);
			worldTarget = worldSource + worldTarget;
		}
			
		if (!ballIsGoingDown)
			ballIsGoingDown = ball.rigidbody.velocity.y < 0.0f;
		
		// Once the ball is falling, keep the source at least followMinHeightFromDoor above the
		// door. Example: door 0.5 above the source with a minimum of 1 raises the source by 1.5,
		// leaving the door 1 below it.
		if (ballIsGoingDown)
		if(worldSourceToDoorPlayerRef.y > -followMinHeightFromDoor)
		{
			worldTarget -= worldSource;
			worldSource += mat.yAxis * (worldSourceToDoorPlayerRef.y + followMinHeightFromDoor);
			worldTarget = worldSource + worldTarget;
		}
		
		//ENSURE MAXIMUM LATERAL DISTANCE
		float sl = Mathf.Abs(worldSourceToDoorPlayerRef.x);
		if(sl > followMaxLateralDistanceFromDoor)
		{
			worldTarget -= worldSource;
			worldSource += mat.xAxis * (worldSourceToDoorPlayerRef.x >= 0.0f ? worldSourceToDoorPlayerRef.x - followMaxLateralDistanceFromDoor : worldSourceToDoorPlayerRef.x + followMaxLateralDistanceFromDoor);
			worldTarget = worldSource + worldTarget;		
		}
		
		//HANDLE USEFUL INFOS
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Speed caps ramp toward followSpeed and followTargetSpeed at their accelerations,
		// starting from zero when OnFollowCameraEnter resets them.
		sourceMaxVel = Mathf.MoveTowards(sourceMaxVel, followSpeed, dt * followAcceleration);
		targetMaxVel = Mathf.MoveTowards(targetMaxVel, followTargetSpeed, dt * followTargetAcceleration);
		
		//DAMPING
		Vector3 worldSourceDir = (this.worldTarget - this.worldSource).normalized;
		// The source moves toward the desired one by at most sourceMaxVel per second.
		this.worldSource = Vector3.MoveTowards(this.worldSource, worldSource, dt * sourceMaxVel);
		 
        Vector3 worldTargetDir = (worldTarget - worldSource).normalized;
        
        // Rotation from the previous look direction to the desired one, as an angle about their
        // cross product.
        DALTETECAngleAxis d = new DALTETECAngleAxis(DALTETECVector3.Angle(worldSourceDir, worldTargetDir), DALTETECVector3.Cross(worldSourceDir, worldTargetDir));
		
		// Parallel or opposite directions give a near-zero axis, and the angle may come back NaN;
		// both mean no turn this frame.
		if(float.IsNaN(d.angle) || d.axis.sqrMagnitude < DALTETECMath.Epsilon)
		{
			d.axis.Set(0.0f, 0.0f, 0.0f);
			d.angle = 0.0f;
		}
		else
		{
			d.axis.Normalize();
			// The turn is capped at targetMaxVel per second, in the units DALTETECVector3.Angle
			// returns.
			d.angle = Mathf.Min(targetMaxVel * dt, d.angle);
		}
		
        worldTargetDir = DALTETECQuaternion.AngleAxis(d.angle, d.axis) * worldSourceDir;
		
		// The stored target sits one unit from the source along the damped direction, not at the
		// desired target's distance.
		this.worldTarget = this.worldSource + worldTargetDir;
		
		//SET CAMERA
		transform.position = this.worldSource;
		transform.LookAt(this.worldTarget);
	}
	#endregion
	
	#region Events
	/// <summary>
	/// Setting stateEnterTime to -1 blocks the happy and finish tackled rewards until those modes
	/// are entered again.
	/// </summary>
	private void OnReset()
	{
		animation.Stop();
		stateEnterTime = -1;
		canStart = false;
	}
	
	private void OnInterfacePlayPressed()
	{
		interfacePlayPressed = true;
	}
	#endregion
	
	#region Slide show camera events
	/// <summary>
	/// Picks one of four clip orders (integer Random.Range excludes 4), freezes every clip at speed
	/// zero and samples the first, so the camera holds that clip's first frame until
	/// StartSlideShow.
	/// </summary>
	public void OnSlideshowCameraEnter(float time)
	{
		Debug.Log("SlideShowCamera enter");
		animation.Stop();
		canStart = false;
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		
		switch(Random.Range(0, 4))
		{
			case 0:
				slideShowCameras = new int[]{1, 2, 3, 4};
			break;
			case 1:
				slideShowCameras = new int[]{3, 4, 2, 1};
			break;
			case 2:
				slideShowCameras = new int[]{2, 3, 1, 4};
			break;
			case 3:
				slideShowCameras = new int[]{4, 2, 3, 1};
			break;
		}
		
		slideShowIdx = 0;
		animation["camera_anim_1"].speed = 0.0f;
		animation["camera_anim_2"].speed = 0.0f;
		animation["camera_anim_3"].speed = 0.0f;
		animation["camera_anim_4"].speed = 0.0f;
		animation.Play("camera_anim_"+slideShowCameras[slideShowIdx]);
		animation.Sample();
		
		interfacePlayPressed = false;
	}
	
	/// <summary>
	/// Unfreezes all clips at 0.6 speed, restarts the current clip, starts the intro sound and lets
	/// Exec advance.
	/// </summary>
	private void StartSlideShow()
	{
		animation["camera_anim_1"].speed = 0.6f;
		animation["camera_anim_2"].speed = 0.6f;
		animation["camera_anim_3"].speed = 0.6f;
		animation["camera_anim_4"].speed = 0.6f;
		animation.Play("camera_anim_"+slideShowCameras[slideShowIdx]);
		soundsManager.SendMessage("PlayIntro");
		canStart = true;
	}
	
	public void OnSlideshowCameraExec(float time)
	{
		if(!canStart || TimeManager.Instance.MasterSource.IsPaused) return;
		
		// When a clip finishes, the next one in the order plays, wrapping to the first, so the
		// slideshow loops; nothing advances while the clock is paused.
		if(animation["camera_anim_"+slideShowCameras[slideShowIdx]].normalizedTime >= 1.0f)
		{
			slideShowIdx++;
			if(slideShowIdx >= slideShowCameras.Length)
			{
				slideShowIdx = 0;
			}
			
			animation.Play("camera_anim_"+slideShowCameras[slideShowIdx]);
		}
	}
	
	public void OnSlideshowCameraExit(float time)
	{
		animation.Stop();
	}
	#endregion
	
	#region Idle camera events
	public void OnIdleCameraEnter(float time)
	{
		gameManager.FlashesSpeed = FKGameManager.StadiumFlashesSpeed.NORMAL;
		gameManager.FlashesCategory = FKGameManager.StadiumFlashesCategory.VIEWZONE_ONLY;
		Debug.Log("OnIdleCameraEnter");
		SetupIdleCamera();
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	/// <summary>
	/// Re-running the setup each frame keeps the view on the ball and door as the shoot angle
	/// changes.
	/// </summary>
	public void OnIdleCameraExec(float time)
	{
		SetupIdleCamera();
	}
	
	public void OnIdleCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Wait camera events
	public void OnWaitCameraEnter(float time)
	{
		Debug.Log("OnWaitCameraEnter");
	}
	
	/// <summary>
	/// Drifts back against shootDir at 0.07 units per second; after 2 seconds that is 0.14 units.
	/// </summary>
	public void OnWaitCameraExec(float time)
	{
		float d = TimeManager.Instance.MasterSource.DeltaTime;
		transform.position = transform.position - shootDir * d * 0.07f;
	}
	
	public void OnWaitCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Freeze camera events
	public void OnFreezeCameraEnter(float time)
	{
		Debug.Log("Freeze camera enter");
	}
	
	public void OnFreezeCameraExec(float time)
	{
		
	}
	
	public void OnFreezeCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Prepare camera events
	public void OnPrepareCameraEnter(float time)
	{
		Debug.Log("ON PREPARE CAMERA" + players.transform.position);
		animation.Stop();
	
		// Offsets are in the players' local space via TransformPoint; the position is set once
		// here and Exec only re-aims.
		transform.position = players.transform.TransformPoint(prepareSourceOffset);
		transform.LookAt(players.transform.TransformPoint(prepareTargetOffset));
		
		soundsManager.SendMessage("PlayCrowdCombo", 1);
		soundsManager.SendMessage("FadeIntro");
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
	}
	
	public void OnPrepareCameraExec(float time)
	{
		transform.LookAt(players.transform.TransformPoint(prepareTargetOffset));
	}
	
	public void OnPrepareCameraExit(float time)
	{
		Debug.Log("OnPrepareCameraExit");
	}
	#endregion
	
	#region Tackled camera events
	public void OnTackledCameraEnter(float time)
	{
		gameManager.FlashesSpeed = FKGameManager.StadiumFlashesSpeed.SUPER;
		gameManager.FlashesCategory = FKGameManager.StadiumFlashesCategory.ALL_STADIUM;
		Debug.Log("ON OnTackledCameraEnter CAMERA");
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
		
		tackledCamPosEnter = transform.position;
		tackledCamRotEnter = transform.rotation;
	}
	
	/// <summary>
	/// Compares the time argument with stateEnterTime, which comes from TotalTime, so both must
	/// come from the same clock.
	/// </summary>
	public void OnTackledCameraExec(float time)
	{
		if(!actionTaken)
		{
			// For the first half second the entry pose is forced back each frame; then a single
			// cut to the tackled offsets sets actionTaken.
			if(time-stateEnterTime > 0.5f)
			{
				actionTaken = true;
				transform.position = players.transform.TransformPoint(tackledSourceOffset);
				transform.LookAt(players.transform.TransformPoint(tackledTargetOffset));
			}
			else
			{
				transform.position = tackledCamPosEnter;
				transform.rotation = tackledCamRotEnter;
			}
			return;
		}
		
		// The blend runs from 0.75 s to about 2.29 s after entry, since 1/0.65 is about 1.54 s.
		// Example: 1.5 s gives 0.4875.
		float t = ((time - stateEnterTime) - 0.75f) * 0.65f;
		t = Mathf.Clamp01(t);
		Vector3 sourceT = Vector3.Lerp(tackledSourceOffset, tackledSourceOffsetTo, t);
		Vector3 targetT = Vector3.Lerp(tackledTargetOffset, tackledTargetOffsetTo, t);
		transform.position = players.transform.TransformPoint(sourceT);
		transform.LookAt(players.transform.TransformPoint(targetT));
	}
	
	public void OnTackledCameraExit(float time)
	{
		Debug.Log("OnTackledCameraExit");
	}
	#endregion
	
	#region Follow camera events
	/// <summary>
	/// Overwrites followSpeed and followAcceleration, so the follow move starts at 2.15, speeding
	/// up by 7.2 per second squared, whatever the inspector values.
	/// </summary>
	public void OnFollowCameraEnter(float time)
	{
		gameManager.FlashesSpeed = FKGameManager.StadiumFlashesSpeed.SUPER;
		gameManager.FlashesCategory = FKGameManager.StadiumFlashesCategory.VIEWZONE_ONLY;
		Debug.Log("OnFollowCameraEnter");
		ballIsGoingDown = false;
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Zero caps make SetupFollowCamera's damping start from rest.
		sourceMaxVel = 0.0f;
		targetMaxVel = 0.0f;
		
		
		followSpeed = originalFollowSpeed;
		followSpeed = 2.15f;
		
		ballfactor = 1.0f;
		
		followAcceleration = 7.2f;
		
		lookAtZ = -1;
		
		actionTaken = false;
		rotationSmooth = 0.5f;
	}
	
	/// <summary>
	/// Moves the camera along shootDir, climbing 0.315 per unit forward, then eases its rotation
	/// toward a point between door and ball.
	/// </summary>
	public void OnFollowCameraExec(float time)
	{
		float d = TimeManager.Instance.MasterSource.DeltaTime;

		Vector3 ballDir = door.transform.position - transform.position;
		ballDir.y = 0;
		float distFromDoor = ballDir.magnitude;
		
		// Within 23 units of the door horizontally, braking starts and the rotation rate decays to
		// zero in about 3.3 s.
		if(distFromDoor < 23)
		{
			ballfactor = Mathf.Max(ballfactor, 0.0f);
			
			if(!actionTaken)
			{
				actionTaken = true;
				
				// A constant deceleration of v squared over 13 stops the camera after 6.5 units
				// along shootDir. Example: speed 5 gives about 1.92 per second squared, stopping
				// in about 2.6 s.
				followAcceleration = -((followSpeed*followSpeed) / 13f);
			}
			
			rotationSmooth -= d*0.15f;
			rotationSmooth = Mathf.Max(rotationSmooth, 0);
		}
		
		followSpeed += followAcceleration*d;
		// The clamp ends braking at zero rather than reversing, and caps speed at 10.
		followSpeed = Mathf.Clamp(followSpeed, 0, 10);
		
		float decY = 0.315f;
		transform.position = transform.position + (shootDir*d*followSpeed) + Vector3.up*d*followSpeed*decY;
		
		Vector3 targetLookAt = door.transform.position;
		// The look point takes the door's x, a z pulled toward the ball by ballfactor and scaled
		// by 0.95, and a height from door and ball scaled by 0.8 but never below the door.
		targetLookAt.z = (door.transform.position.z + ball.transform.position.z*ballfactor)*0.95f;
		targetLookAt.y = (door.transform.position.y + ball.transform.position.y)*0.8f;
		
		targetLookAt.y = Mathf.Max(door.transform.position.y, targetLookAt.y);
		
		Quaternion rotation = Quaternion.LookRotation(targetLookAt - transform.position);
		// Slerp by d times rotationSmooth turns only a fraction of the way each frame; once
		// rotationSmooth reaches zero the view stops turning.
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, d * rotationSmooth);
	}
	
	/// <summary>
	/// Applies one last partial turn toward a point halfway in z and y between door and ball, with
	/// the height forced to 5 when near the door.
	/// </summary>
	public void OnFollowCameraExit(float time)
	{
		gameManager.FlashesSpeed = FKGameManager.StadiumFlashesSpeed.LOW;
		gameManager.FlashesCategory = FKGameManager.StadiumFlashesCategory.VIEWZONE_ONLY;
		float d = TimeManager.Instance.MasterSource.DeltaTime;
		
		Vector3 ballDir = door.transform.position - transform.position;
		ballDir.y = 0;
		float distFromDoor = ballDir.magnitude;

		Vector3 targetLookAt = door.transform.position;
		targetLookAt.z = (door.transform.position.z + ball.transform.position.z*ballfactor)*0.5f;
		targetLookAt.y = (door.transform.position.y + ball.transform.position.y)*0.5f;
		if(distFromDoor < 23)
		{
			targetLookAt.y = 5;
		}

		Quaternion rotation = Quaternion.LookRotation(targetLookAt - transform.position);
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, d * rotationSmooth);
	}
	#endregion
	
	#region End shot camera events
	public void OnEndShotCameraEnter(float time)
	{
		Debug.Log("OnEndCameraEnter");
		endCamFollowSpeed = 8.0f;
	}
	
	/// <summary>
	/// Glides along the current facing, slowing from 8 by 2 per second, so it stops after 4 s,
	/// having covered about 16 units.
	/// </summary>
	public void OnEndShotCameraExec(float time)
	{
		float d = TimeManager.Instance.MasterSource.DeltaTime;
		endCamFollowSpeed = Mathf.Max(endCamFollowSpeed - d*2.0f, 0);
		transform.position = transform.position + transform.forward*d*endCamFollowSpeed;
	}
	
	public void OnEndShotCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Happy camera events
	public void OnHappyCameraEnter(float time)
	{
		transform.position = players.transform.TransformPoint(happySourceOffset);
		transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
		
		FKGameManager gm = Manager<FKGameManager>.Get();
		// In time attack games this also starts a fade in through the game manager's fader.
		if(gm.GameType == FKGameManager.GameTypes.TIME_ATTACK)
		{
			gm.fader.StartFadeIn(1.0f, 1.0f);
		}
	}
	
	public void OnHappyCameraExec(float time)
	{
		float _time = TimeManager.Instance.MasterSource.TotalTime;
		transform.position = players.transform.TransformPoint(happySourceOffset);
		transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
		
		// The reward fires once, 3.2 s after entry; the stateEnterTime > 0 check skips it after
		// OnReset's -1.
		if(_time - stateEnterTime > 3.2f && !actionTaken && stateEnterTime > 0)
		{
			actionTaken = true;
			gameManager.ShowReward();
		}
	}
	
	public void OnHappyCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Finish Tackled camera events
	public void OnFinishTackledCameraEnter(float time)
	{
		transform.position = players.transform.TransformPoint(finishTackledSourceOffset);
		transform.LookAt(players.transform.TransformPoint(finishTackledTargetOffset));
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
	}
	
	public void OnFinishTackledCameraExec(float time)
	{
		float _time = TimeManager.Instance.MasterSource.TotalTime;
		transform.position = players.transform.TransformPoint(finishTackledSourceOffset);
		transform.LookAt(players.transform.TransformPoint(finishTackledTargetOffset));
		
		// Same one-off reward after 3.2 s as the happy mode, seen from the finish tackled offsets.
		if(_time - stateEnterTime > 3.2f && !actionTaken && stateEnterTime > 0)
		{
			actionTaken = true;
			gameManager.ShowReward();
		}
	}
	
	public void OnFinishTackledCameraExit(float time)
	{
		
	}
	#endregion
	
	#region Half time camera events
	public void OnHalfTimeCameraEnter(float time)
	{
		transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
		// The half-time view reuses happyTargetOffset as its look target.
		transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
		
		soundsManager.SendMessage("PlayCrowdCombo", 1);
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
	}
	
	public void OnHalfTimeCameraExec(float time)
	{
		float _time = TimeManager.Instance.MasterSource.TotalTime;
		transform.position = players.transform.TransformPoint(halfTimeSourceOffset);
		transform.LookAt(players.transform.TransformPoint(happyTargetOffset));
		
		// After 3.2 s, asks the game manager once for a new shot via SendMessage with false.
		if(_time - stateEnterTime > 3.2f && !actionTaken)
		{
			actionTaken = true;
			
			gameManager.SendMessage("NewShot", false);
		}
	}
	
	public void OnHalfTimeCameraExit(float time)
	{
		
	}
	#endregion
	
	

	
	

	#region UNITY_START_UPDATE
	void Awake()
	{
		ball = GameObject.FindGameObjectWithTag("Ball");
		ballScript = ball.GetComponent<FKBall>();
		players = GameObject.FindGameObjectWithTag("Players");
		door = GameObject.FindGameObjectWithTag("Door");
		// The FKInputs component must sit on this camera's parent object.
		inputs = gameObject.transform.parent.GetComponent<FKInputs>();
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<FKLevelsManager>();
		// Captured before any follow mode overwrites followSpeed.
		originalFollowSpeed = followSpeed;
		
		ResetNoise();
	}
	
	// Use this for initialization
	void Start () 
	{
		// The state machine lives on the same object; LateUpdate ticks it every frame.
		this.camFsm = gameObject.GetComponent<FiniteStateMachine>();
	}
	
	void LateUpdate()
	{
		// A state that does not set the rotation each frame starts again from the unshaken view.
		if(transform.rotation.Equals(shakenRotation))
			transform.rotation = steadyRotation;
		// Modes run after the shake is undone, so they see the steady rotation.
		camFsm.ForceUpdate();
		
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float dt = TimeManager.Instance.MasterSource.DeltaTime;
		
		bool applyNoise = false;
				
		// The shake stays active until TotalTime passes noiseTimer.
		if(totalTime - noiseTimer <= 0)
			applyNoise = true;
		
		
		if(applyNoise)
		{
			float noiseFactor = 1.0f;
			
			// Progressive shakes fade linearly to zero. Example: a duration of 2 ending at 10
			// gives a factor of 0.5 at time 9.
			if(noiseProgressive)
				noiseFactor = (noiseTimer - totalTime)/noiseDuration;
			
			Vector3 tmpNoise;
			
			tmpNoise = new Vector3();
			tmpNoise.x = Random.Range(-noiseIntensity,noiseIntensity);
			tmpNoise.y = Random.Range(-noiseIntensity,noiseIntensity);
			tmpNoise.z = Random.Range(-noiseIntensity,noiseIntensity);
			tmpNoise *= noiseFactor;
			
			// The random target is approached at dt times 3.5, capped at 1, which smooths the
			// jitter; without a shake the noise decays at dt times 5.
			noise = Vector3.Lerp(noise, tmpNoise, DALTETECMath.Min(dt * 3.5f, 1.0f));
		}
		else
		{
			noise = Vector3.Lerp(noise, Vector3.zero, DALTETECMath.Min(dt * 5.0f, 1.0f));
		}
		
		// Keep the pose without shake, so the next frame can restore it if no mode sets the
		// rotation.
		steadyRotation = transform.rotation;
		// Noise offsets a point 10 units ahead, so 1 unit sideways tilts the view by about 5.7
		// degrees.
		transform.LookAt(transform.position + (transform.forward * 10.0f) + noise);
		shakenRotation = transform.rotation;
	}
	
	void OnLevelStarted()
	{
		// Both managers come from the object tagged GameManagers; modes that set flashes or play
		// sounds need this to have run.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
		gameManager.FlashesSpeed = FKGameManager.StadiumFlashesSpeed.NORMAL;
		gameManager.FlashesCategory = FKGameManager.StadiumFlashesCategory.ALL_STADIUM;
	}
	#endregion
	
	#region UNITY_END_UPDATE
	#endregion
}
