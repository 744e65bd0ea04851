/*
 * Turns keyboard input into an aim angle and a kick-power meter for the current shot. Awake finds
 * the game and camera managers. Each Update uses them so input counts only while a shot is being
 * prepared and the camera is idle. Holding space sweeps the charge up and down and sends it to the
 * HUD. Releasing space asks the game manager for a kick.
 */
using UnityEngine;

public class FKInputs : MonoBehaviour {

    protected FKCameraManager cameraManager;
	protected float horizontalInput;
	protected float currentShootAngle;
	protected float shootCharge;
	protected float shootChargeAcc = 2.5f;
	protected float baseChargeSpeed = 0.68f;
	protected float maxChargeSpeed = 2.0f;
	protected float shootChargeSpeed;
	protected bool charging;
	protected GameObject managers;
	protected FKGameManager gameManager;
    protected float shootSign = 1;

	public float HorizontalInput
	{
		get { return horizontalInput; }		
	}

	public float CurrentShootAngle
	{
		get { return currentShootAngle; }
		set { currentShootAngle = value; }
	}

	public bool IsCharging
	{
		get { return charging; }
	}

	public float ShootCharge
	{
		get { return Mathf.Clamp01(shootCharge); }
	}


	void OnSetup(StageInfo kStageInfo)
	{				
		// A repeat shot keeps the angle last aimed with; otherwise the stage's start angle is
		// used.
		if (!gameManager.IsRepeatShot)
		{
            currentShootAngle = kStageInfo.StartShootAngle;
		}

		shootChargeSpeed = baseChargeSpeed;
        shootSign = 1;
	}

	void Awake()
	{
		managers = GameObject.Find("Managers");
		gameManager = managers.GetComponentInChildren<FKGameManager>();
        cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<FKCameraManager>();
    }

	void Start()
	{
		shootChargeSpeed = baseChargeSpeed;
	}

	void Update()
	{
		
		// Pausing mid-charge drops the charge to zero and tells the HUD, so space must be pressed
		// again after resuming.
		if (TimeManager.Instance.MasterSource.IsPaused)
		{
			if (charging)
			{
				shootCharge = 0;
				charging = false;
				gameManager.gameHUD.SendMessage("OnPowerCharging", shootCharge, SendMessageOptions.DontRequireReceiver);
			}
			return;
		}

        bool prepareShot = ((gameManager.GameState == FKGameManager.GameStates.PrepareShot) && (cameraManager.CamState == FKCameraManager.CamStates.idle));
        bool gameplayState = prepareShot;
		float dt = TimeManager.Instance.MasterSource.DeltaTime;

		if (gameManager.GameState == FKGameManager.GameStates.None)
		{
			return;
		}

        if (prepareShot)
        {
			horizontalInput = Input.GetAxis("Horizontal");
			// At full axis (1) and dt = 0.1 the angle moves 3.75, and the clamp then keeps it
			// within ±16.
			currentShootAngle += horizontalInput * dt * 37.5f;
			currentShootAngle = Mathf.Clamp(currentShootAngle, -16, 16);
		}
		else{
			// Any frame outside the prepare-shot state cancels the charge, which also blocks the
			// kick on release below.
			charging = false;
		}


		if (Input.GetKeyDown("space") && gameplayState) 
		{
            
			shootCharge = 0;
			charging = true;
		}
	
		if (charging) 
		{			
			// Going up, speed grows from 0.68 by 2.5 per second with no cap. Going down, it starts
			// at -2 and rises toward -1.2, where the clamp holds it.
			if (shootChargeSpeed>0)
			{
				shootChargeSpeed += (shootChargeAcc * dt);
			}
			else
			{
				shootChargeSpeed += (shootChargeAcc * dt);
				shootChargeSpeed = Mathf.Clamp(shootChargeSpeed,-maxChargeSpeed,-1.2f);
			}
			
			shootCharge += dt * shootChargeSpeed;

            // Charge may overshoot to 1.2 before turning. ShootCharge reports that overshoot as 1,
            // and the downward sweep restarts from 1.0.
            if ((shootCharge > 1.2f) && (shootSign>0))
            {
                shootCharge = 1.0f;
                shootSign = -1;
                shootChargeSpeed = -maxChargeSpeed;
            }

            if ((shootCharge < 0.0f) && (shootSign<0))
            {
                Debug.Log("BOTTOM REACHED");
                shootSign = 1;
                shootCharge = 0.0f;
                shootChargeSpeed = baseChargeSpeed;
            }

            gameManager.gameHUD.SendMessage("OnPowerCharging", shootCharge, SendMessageOptions.DontRequireReceiver);
		}

        // Only a release that ends a live charge plays the click and sends OnKickRequest.
        if (Input.GetKeyUp("space") && gameplayState && charging)
        {
            FKSoundsManager sounds = Manager<FKSoundsManager>.Get();
            sounds.PlayClickKickSnd();
            gameManager.SendMessage ("OnKickRequest");
			charging = false;
		}
	}
}
