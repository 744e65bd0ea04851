/*
 * Drives the camera's state machine from game messages, mapping each event to a CamStates value
 * written to the FiniteStateMachine on the same object. Awake caches that machine and the
 * CameraInterpolator and CameraStates components, so the handlers rely on Awake having run. A
 * tackle sets a flag that changes how running out of balls ends, and OnSetup clears it.
 * StartInterpolation captures the current pose before switching state, so the interpolator blends
 * from where the camera was.
 */
using UnityEngine;

using DALTETEC.Game;
using DALTETEC.Utils;
using DALTETEC.Game.Management;

public class FKCameraManager : Manager<FKCameraManager> {
	
	public enum CamStates
    {
		idle,
        wait,
        follow,
        endShot,
        happy,
		slideshow,
		freeze,
		halfTime,
		prepare,
		tackled,
		finishTackled,
    }
	
	protected FiniteStateMachine camFsm;
	
    protected Vector3 cameraSourceOffsetTo;
    protected Vector3 cameraSourceOffsetStartInterp;
    protected float smoothSourceOffsetInterpolationTime;

    protected Vector3 cameraTargetOffsetTo;
    protected Vector3 cameraTargetOffsetStartInterp;
    protected float smoothTargetOffsetInterpolationTime;
    
    protected bool smoothCameraInterp;
    
    protected CameraInterpolator cameraInterpolator;
	
	protected float smoothSourceOffsetTimer = -1;
    protected float smoothTargetOffsetTimer = -1;

    protected float lastCamChangeTime = -1f;
    
    protected CameraStates cameraStates;
    
    protected bool playerTackled;
    
    public class ShakeData {
        
        public float time;
        public float duration;
        public float intensity;
        public bool progressive;
        
        public ShakeData(float _time, float _duration, float _intensity, bool _progressive)
        {
            time = _time;
            duration = _duration;
            intensity = _intensity;
            progressive = _progressive;
        }
    }
    
    public CamStates CamState
    {
        // Casts the machine's integer state back to the enum, relying on the enum order matching
        // the integers stored by the setters below.
        get { return (CamStates)camFsm.State; }
    }

    public void StartShake(ShakeData shakeData)
    {
        // Delivered by message to any component on this object that has a StartCamShake method.
        gameObject.SendMessage("StartCamShake", shakeData);
    }
	
	void Awake()
	{
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
		cameraInterpolator = gameObject.GetComponent<CameraInterpolator>();
        cameraStates = gameObject.GetComponent<CameraStates>();
	}
	
	void OnStartCam()
    {
    }
	
    void OnFinishCamera()
    {
    }
	
	void OnIdleCamera ()
	{
		camFsm.State = (int)CamStates.idle;
	}
	
	/// <summary>
	/// Assigns wait and then follow in one call; only follow remains as the state once this
	/// returns.
	/// </summary>
	void OnKick ()
	{
		camFsm.State = (int)CamStates.wait;
		camFsm.State = (int)CamStates.follow;
	}
	
	void OnEndShot ()
	{
		((CameraInterpolator)cameraInterpolator).SendMessage("ResetRace");
		camFsm.State = (int)CamStates.endShot;
	}
	
	void OnKickRequest ()
	{
		camFsm.State = (int)CamStates.wait;
	}
	
	void OnStartSlideShow ()
	{
		Debug.Log("ON START SLIDE SHOW" + camFsm);
		camFsm.State = (int)CamStates.slideshow;
		cameraStates.SendMessage("StartSlideShow");
	}
	
	/// <summary>
	/// Sets the slideshow state without sending StartSlideShow to CameraStates.
	/// </summary>
	void Freeze ()
	{
		camFsm.State = (int)CamStates.slideshow;
	}
	
	void OnFinished ()
	{
		camFsm.State = (int)CamStates.happy;
	}
	
	void OnHalfTimeCutScene ()
	{
		camFsm.State = (int)CamStates.halfTime;
	}
	
	void OnTimeout ()
	{
		OnFinished();
	}
	
	/// <summary>
	/// After a tackle the camera ends in finishTackled; otherwise it ends like a finished level, in
	/// the happy state.
	/// </summary>
	void OnNoBalls ()
	{
        if (playerTackled)
        {
            camFsm.State = (int)CamStates.finishTackled;
        }
        else
        {
		    OnFinished();
        }
	}
	
	void OnPrepareFirstShot ()
	{
        camFsm.State = (int)CamStates.prepare;
        // StartInterpolation overwrites prepare with idle right away, blending over 0.4 s from the
        // pose captured at this moment.
        StartInterpolation(CamStates.idle, .4f);
	}
    
    void OnSetup ()
    {
        playerTackled = false;
    }
    
    void OnPlayerTackled ()
    {
        playerTackled = true;
        
        camFsm.State = (int)CamStates.tackled;
        // The shake starts now and lasts 0.7 s at intensity 2.5, with progressive set.
        StartShake(new ShakeData(TimeManager.Instance.MasterSource.TotalTime, .7f, 2.5f, true));
    }
	
	void OnStartCamera ()
	{
		Debug.Log("cam state " + camFsm.State);
		// Resets only when the machine is not already in its start state.
		if (camFsm.State != camFsm.startState) {
			camFsm.State = camFsm.startState;	
		}
    }

    void OnLevelStarted()
    {	
    }
	
	/// <summary>
	/// The pose is read before the state switch, so the blend starts from where the camera stood
	/// under the previous state.
	/// </summary>
	public void StartInterpolation(CamStates camState, float interTime)
	{
		// Save source cam transform states
		Vector3 sourcePos = this.gameObject.transform.position;
		Quaternion sourceRot = this.gameObject.transform.rotation;
		
		// Switch state
		camFsm.State = (int)camState;
		
		// Pass to interpolator
		cameraInterpolator.StartInterpolation(sourcePos, sourceRot, interTime);
	}
}
