/*
 * Drives one balloon-carried obstacle through a small state machine. It waits briefly at its start
 * point, plays a lift-off clip with a tornado effect, eases up to a set height, then keeps swaying
 * on sine paths while turning to face a target player on the horizontal plane only. When hit, the
 * balloon object is hidden and the carrier falls with capped acceleration back to its start
 * height. The nested AnimationsFSM keeps the motion state in pos, stateEnterTime and its flags,
 * writes pos to the animated object, and then re-places the balloon through a fixed local offset.
 * OnStart must run before Update, FSMState or any setter, since it creates the machine.
 */
using UnityEngine;
using SBS.Core.FSM;
using SBS.Math;

public class BalloonAnim : MonoBehaviour 
{
	public enum State
	{
		Void = -1,
        Stay,
		Fly,
		FlyLoop,
		BalloonHit,
		BallHit
	};

    /// <summary>
    /// In FlyLoop only NONE, HORIZONTAL and VERTICAL move the object; any other value holds it
    /// where the climb left it.
    /// </summary>
    public enum BallonAnimationType
    {
        NONE,
		STAY,
		HORIZONTAL,
        VERTICAL,
		ELLIPSE,
		CIRCULAR,
		RANDOM
    }
	
	#region Unity variables
	public GameObject ballAnimated;
	public GameObject balloon;
	public GameObject fxTornadoEffect;
	#endregion
	
	#region code variables

    protected class AnimationsFSM : Object<AnimationsFSM, State>
    {

        protected BalloonAnim playerAnimComp;
        protected Animation playerAnim;
        /// <summary>
        /// Reference point for elapsed time; it is reset on entering Stay and Fly, when the
        /// lift-off clip ends, and for NONE when the loop begins.
        /// </summary>
        protected float stateEnterTime;
		
        protected bool actionTaken;

        protected FKGameManager gameManager;
		protected Transform targetPlayer;

		protected Vector3 initialPos;
		/// <summary>
		/// Working position that persists across states, so a fall starts from wherever the flight
		/// left the object.
		/// </summary>
		protected Vector3 pos;
		protected float flyHeight;
        protected BallonAnimationType flyMovementType;
		protected float flyMovementSpeed;
		protected GameObject balloon;

        /// <summary>
        /// flying turns true once the lift-off clip has finished; before that Fly only turns the
        /// object in place.
        /// </summary>
        protected bool flying;
        protected bool landed;
        /// <summary>
        /// Downward speed while falling, capped at 10.
        /// </summary>
        protected float fallVel;

        public float speed = 1.0f;

        public AnimationsFSM(BalloonAnim _playerAnimComp, Animation _playerAnim, Vector3 _pos)
        {
            playerAnimComp = _playerAnimComp;
            playerAnim = _playerAnim;

            // Void gets empty callbacks so the machine can sit idle until OnSetup or OnReset moves
            // it into Stay.
            Function voidDel = delegate(AnimationsFSM a, float b) { };
            AddState(State.Void, voidDel, voidDel, voidDel);
            AddState(State.Stay, OnStayEnter, OnStayExec, OnStayExit);
            AddState(State.Fly, OnFlyEnter, OnFlyExec, OnFlyExit);
            AddState(State.FlyLoop, OnFlyLoopEnter, OnFlyLoopExec, OnFlyLoopExit);
            AddState(State.BalloonHit, OnBalloonHitEnter, OnBalloonHitExec, OnBalloonHitExit);

			gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();

			GameObject playersGO = GameObject.FindGameObjectWithTag("Players");
			// Depends on the scene layout: the target is the second child of the second child of
			// the object tagged Players.
			targetPlayer = playersGO.transform.GetChild(1).GetChild(1);

			initialPos = _pos;

			speed = 1.0f;

			State = State.Void;
        }

        public Animation PlayerAnim { get { return playerAnim; } }
		public Vector3 InitialPos { set { initialPos = value; } }
		public float FlyHeight { set { flyHeight = value; } }
        public BallonAnimationType FlyMovementType { set { flyMovementType = value; } }
		public float FlyMovementSpeed { set { flyMovementSpeed = value; } }
		public GameObject Balloon { set { balloon = value; } }

        void UpdateBalloon()
		{
			// The offset is local to the animated object, so the balloon follows both its position
			// and its rotation.
			balloon.transform.position = playerAnim.gameObject.transform.TransformPoint(new Vector3(0.0917585f, 1.0360718f, -0.321947f));
		}

        void OnStayEnter(AnimationsFSM self, float time)
        {
			pos = initialPos;
			playerAnim.gameObject.transform.position = pos;

            playerAnim.Play("balloonStay");
            // Playing at speed 0 from normalized time 0 holds the stay clip on its first frame.
            playerAnim["balloonStay"].normalizedTime = 0;
			playerAnim["balloonStay"].speed = 0;

            stateEnterTime = time;
        }
        
        void OnStayExec(AnimationsFSM self, float time)
        {
			UpdateBalloon();

			// After 0.1 time units in Stay the machine moves on to Fly.
			if(time - stateEnterTime > 0.1f)
				State = State.Fly;
        }
        
        void OnStayExit(AnimationsFSM self, float time)
        {
        }

		void OnFlyEnter(AnimationsFSM self, float time)
		{
			playerAnim.CrossFade("balloonStayToFly", 0.5f);
			playerAnim["balloonStayToFly"].speed = 1f;

			stateEnterTime = time;
            actionTaken = false;
            flying = false;

			// pos still equals initialPos here, so the tornado spawns at the start point.
			playerAnimComp.StartTornadoEffect(pos);
		}
		
		void OnFlyExec(AnimationsFSM self, float time)
		{
			Vector3 dir = targetPlayer.position - pos;
			dir.y = 0;

            if (!flying)
            {
				playerAnim.gameObject.transform.LookAt(pos + dir);

                // When the clip reaches its end, the clock restarts so the climb below begins from
                // zero elapsed time.
                if (playerAnim["balloonStayToFly"].normalizedTime >= 1)
                {
                    flying = true;
					stateEnterTime = time;
                    playerAnim.CrossFade("balloonFlyLoop", 1f);
                }
                
				UpdateBalloon();
                return;
            }

			float currTime = time - stateEnterTime;
			float transitionTime = 2f;
			if (currTime > transitionTime)
			{
				State = State.FlyLoop;

				if(flyMovementType == BallonAnimationType.NONE)
				{
					// For NONE the reset makes the loop's sine terms start at 0, so the loop
					// continues from initialPos plus flyHeight, where the climb ended.
					stateEnterTime = time;
				}
			}
			else
			{
				// Height rises from initialPos by flyHeight scaled by an ease-in-out factor of the
				// elapsed time over the 2-unit transition.
				pos = this.initialPos + (Vector3.up * flyHeight) * SBSEasing.EaseInOutQuad(currTime > transitionTime ? transitionTime : currTime, 0f, 1f, transitionTime);

		        switch(flyMovementType)
		        {
					case BallonAnimationType.HORIZONTAL:
					{
						// Adds a forward sway of amplitude 1 and a vertical bob of 0.25 at three
						// quarters of the frequency.
						pos += Vector3.forward * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed)
							+  Vector3.up * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed * 0.75f) * 0.25f;

						playerAnim.gameObject.transform.position = pos;
					}
					break;

					case BallonAnimationType.VERTICAL:
					{
						pos += Vector3.up * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed)
							+  Vector3.forward * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed * 0.75f) * 0.25f;

						playerAnim.gameObject.transform.position = pos;
					}
					break;
				}

				playerAnim.gameObject.transform.position = pos;
			}

			// Direction is recomputed from the updated pos and flattened so LookAt turns the
			// object only around the vertical axis.
			dir = targetPlayer.position - pos;
			dir.y = 0;
			playerAnim.gameObject.transform.LookAt(pos + dir);

			UpdateBalloon();
		}
		
		void OnFlyExit(AnimationsFSM self, float time)
		{
		}

		void OnFlyLoopEnter(AnimationsFSM self, float time)
		{
            actionTaken = false;
		}
		
		void OnFlyLoopExec(AnimationsFSM self, float time)
		{
            // Example: SetFlyMovementSpeed(4) gives flyMovementSpeed 2, so HORIZONTAL sways ±2.5
            // forward with a period of about 3.14 and bobs ±0.25 with a period of about 4.19.
            switch(flyMovementType)
            {
				case BallonAnimationType.NONE:
				{
					// A slow idle drift: ±1 vertically with a period of about 31.4, plus ±0.25
					// forward.
					pos = this.initialPos + (Vector3.up * flyHeight)
						+  Vector3.up * Mathf.Sin((time - stateEnterTime) * 0.2f)
						+ Vector3.forward * (Mathf.Sin((time - stateEnterTime) * 0.25f) * 0.25f);

					playerAnim.gameObject.transform.position = pos;
				}
				break;
				case BallonAnimationType.HORIZONTAL:
				{
					pos = this.initialPos + (Vector3.up * flyHeight) + Vector3.forward * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed) * 2.5f
						+ Vector3.up * (Mathf.Sin((time - stateEnterTime) * flyMovementSpeed * 0.75f) * 0.25f);

					playerAnim.gameObject.transform.position = pos;
				}
				break;

				case BallonAnimationType.VERTICAL:
				{
					pos = this.initialPos + (Vector3.up * flyHeight) + Vector3.up * Mathf.Sin((time - stateEnterTime) * flyMovementSpeed) * 2.5f
						+ Vector3.forward * (Mathf.Sin((time - stateEnterTime) * flyMovementSpeed * 0.75f) * 0.25f);

					playerAnim.gameObject.transform.position = pos;
				}
				break;
			}

			Vector3 dir = targetPlayer.position - pos;
			dir.y = 0;
			playerAnim.gameObject.transform.LookAt(pos + dir);

			UpdateBalloon();
		}
		
		void OnFlyLoopExit(AnimationsFSM self, float time)
		{
		}

		void OnBalloonHitEnter(AnimationsFSM self, float time)
		{
			// The balloon is hidden, and UpdateBalloon is not called while falling.
			balloon.SetActive(false);
			playerAnim.CrossFade("balloonFall", 1f);

			landed = false;
			fallVel = 0f;
		}
		
		void OnBalloonHitExec(AnimationsFSM self, float time)
		{
			// The fall uses the TimeManager delta rather than the time argument.
			float dt = TimeManager.Instance.MasterSource.DeltaTime;
			// Example: with dt 0.02 the first frame gives fallVel 0.1962 and a drop of about
			// 0.0039; the cap of 10 is reached after about 1.02 time units.
			fallVel += dt * 9.81f;
			if(fallVel > 10f)
				fallVel = 10f;
			pos -= Vector3.up * fallVel * dt;

            // The fall stops at the start height, and landed is set only once.
            if (pos.y < initialPos.y)
            {
                pos.y = initialPos.y;
                if (!landed)
                {
                    landed = true;
                }
            }
			playerAnim.gameObject.transform.position = pos;
		}
		
		void OnBalloonHitExit(AnimationsFSM self, float time)
		{
		}
	}
	
	// FSM
	protected AnimationsFSM fsm;
	
	#endregion
	
	
	#region public methods

	public void HideBallAnimated()
	{
		ballAnimated.SetActive(false);
	}

	public State FSMState
	{
		get { return fsm.State; }
	}

	/// <summary>
	/// Called to notify the animations when the game starts
	/// </summary>
	private void OnSetup()
	{
		// OnSetup and OnReset both re-enter Stay, which puts the object back at initialPos, and
		// both show the balloon again.
		fsm.State = State.Stay;
		balloon.SetActive(true);
	}
	
	/// <summary>
	/// Called to notify the animations when the race is asked to reset
	/// </summary>
	private void OnReset()
	{
		fsm.State = State.Stay;
		balloon.SetActive(true);
	}

	private void OnBalloonHit()
	{
		fsm.State = State.BalloonHit;
	}

	public void SetInitialPos(Vector3 pos)
	{
		fsm.InitialPos = pos;
	}

	public void SetFlyHeight(float value)
	{
		fsm.FlyHeight = value;
	}

    public void SetFlyMovementType(BallonAnimationType flyMovementType)
    {
		fsm.FlyMovementType = flyMovementType;
    }

    public void SetFlyMovementSpeed(float value)
    {
		// The speed is halved, so a value of 4 becomes 2 radians per time unit in the sine terms.
		fsm.FlyMovementSpeed = value * 0.5f;
    }

	public void StartTornadoEffect(Vector3 position)
	{
		GameObject fxGO = Instantiate(fxTornadoEffect) as GameObject;
		Transform fx = fxGO.transform;
		fx.position = position;
		// Each spawned effect removes itself after 3.5 seconds.
		Destroy(fx.gameObject, 3.5f);
	}

	#endregion
	
	
	
	#region Unity


	private void Awake()
	{
	}

	/// <summary>
	/// Starts this instance.
	/// </summary>
	public void OnStart()
	{
		// Uses the legacy animation component, with the current position as the default
		// initialPos.
		fsm = new AnimationsFSM(this, animation, transform.position);
		fsm.Balloon = balloon;
	}

	private void Update()
	{
		fsm.Update();
	}

	/// <summary>
	/// The balloon's visibility follows this component's enabled state; the null check covers an
	/// unassigned balloon.
	/// </summary>
	private void OnEnable()
	{
		if(balloon != null)
		{
			balloon.SetActive(true);
		}
	}
	
	private void OnDisable()
	{
		if(balloon != null)
		{
			balloon.SetActive(false);
		}
	}
	
	#endregion
}
