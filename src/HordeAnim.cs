/*
 * Drives one horde runner. An inner state machine places it at a set distance from the ball, idles
 * it briefly, then runs it at the tracked player and tackles, or slows it to a halt once a kick is
 * requested. The outer message handlers reset flags and switch the machine's state. Update ticks
 * the machine and fades the looping run sound. The machine calls back into the component to start
 * and stop the dust particles and the run sound, and sends OnTackle to this same GameObject
 * partway through the tackle clip. OnStart creates the machine, so it has to run before the
 * handlers that use fsm without a null check.
 */
using System;
using DALTETEC.Core.FSM;
using UnityEngine;

public class HordeAnim : MonoBehaviour
{
    public GameObject ballAnimated;
    public GameObject fxDustEffect;
    public GameObject logo;
    public GameObject helmetAnimated;

    public AudioClip hordeRunClip;
    /// <summary>
    /// Created on the first StartDustEffect call and null until then, which is why the stop and
    /// clear methods return early on null.
    /// </summary>
    protected ParticleSystem dustEffect;
    /// <summary>
    /// Stays null when no hordeRunClip is assigned, and every sound method checks for that.
    /// </summary>
    protected AudioSource hordeRunSource;
    protected HordeController hordeController;

    protected AnimationsFSM fsm;
    protected bool kickRequested;
    protected bool playerTackled;
    /// <summary>
    /// A negative value means no fade is running. A positive value is the master time at which
    /// StopHordeRunSnd began the fade.
    /// </summary>
    protected float hordeRunStopTime = -1.0f;



    /// <summary>
    /// The distance from the ball at which each runner waits. HordeController also divides it by
    /// the stage's time-to-reach to get run speeds.
    /// </summary>
    public static float hordeDist = 15.0f;


    public enum State
    {
        /// <summary>
        /// Void has no-op callbacks, so parking the machine here freezes the runner wherever it is.
        /// </summary>
        Void = -1,
        Stay,
        Run,
        StopRun,
        StartPage,
        StartPageStay,
        Tackling
    }

    public State FSMState
    {
        get
        {
            return fsm.State;
        }
    }

    protected  void OnFinished()
    {
        fsm.State = State.Void;
    }

    protected void OnHalfTimeCutScene()
    {
    }

    protected void OnTimeout()
    {
    }

    protected void OnNoBalls()
    {
    }

    protected void OnDisable()
    {
        ClearDustEffect();
    }

    /// <summary>
    /// Entering Stay snaps the runner to its stay position and starts the idle countdown that leads
    /// into Run.
    /// </summary>
    protected void OnSetup()
    {
        ClearDustEffect();
        kickRequested = false;
        playerTackled = false;
        fsm.State = State.Stay;
    }

    protected void OnKickRequest()
    {
        // The machine's copy of the flag makes Run switch to StopRun. The component's copy stops
        // OnTackle from broadcasting a player tackle.
        kickRequested = true;
        fsm.KickRequested = kickRequested;
    }

    protected void OnTackle()
    {
        Debug.Log("********************************* HORDE OnTackle !!! ");

        // The broadcast goes out only when no kick was requested and no tackle has been recorded
        // here yet.
        if (!kickRequested && !playerTackled)
        {
            LevelRoot.Instance.BroadcastMessage( "OnPlayerTackled" );
        }

        // Each call raises the controller's shared height by 0.16, so later tacklers end up
        // higher: the first gets 0.16 and the second 0.32.
        fsm.TackleY =  hordeController.GetTackleY();
    }

    protected void OnPlayerTackled()
    {
        playerTackled = true;
    }

    protected void OnPrepareFirstShot()
    {
    }

    protected void FirstBallReady()
    {

    }

   /// <summary>
   /// Unlike the other handlers, this one tolerates a missing machine. It only stops the dust, so
   /// particles already emitted can finish instead of vanishing.
   /// </summary>
   protected void OnReset()
   {
        Debug.Log( "********************************* HORDE OnReset" );

       if (fsm != null)
           fsm.State = State.Void;

       kickRequested = false;
       playerTackled = false;
       StopDustEffect();
   }

    /// <summary>
    /// OnStart rebuilds the machine, dropping any previous state. A first visit plays the intro
    /// clip from its start, and later visits jump to its end pose.
    /// </summary>
    protected void OnStartPageStarted(bool firstTime)
    {
        Debug.Log("********************************* OnStartPageStarted " + gameObject.name);
      
        OnStart();

        if (true == firstTime)
            fsm.State = State.StartPage;
        else
            fsm.State = State.StartPageStay;
    }






    public void SetSpeed( float value )
    {
        fsm.speed = value;
    }

    public void SetTackledRot( Quaternion q )
    {
        fsm.TackledRot = q;
    }

    /// <summary>
    /// Only computes the stay position. The runner moves there when Stay is next entered.
    /// </summary>
    public void Place( Vector3 ballPos )
    {
        fsm.ComputeStayPos( ballPos );
    }

    public void HideBallAnimated()
    {
        ballAnimated.SetActive(false);
    }

    public void PlayHordeRunSnd()
    {
        if (hordeRunSource != null)
        {
            hordeRunSource.volume = 1;
            // Cancels any fade still running from a previous stop, so it cannot mute the new run.
            hordeRunStopTime = -1.0f;
            SoundsManager.Instance.PlaySource(hordeRunSource);
        }
    }

    /// <summary>
    /// Does not stop playback. It records the start time, and Update then fades the volume out.
    /// </summary>
    public void StopHordeRunSnd()
    {
        hordeRunStopTime = TimeManager.Instance.MasterSource.TotalTime;
    }

    public void StartDustEffect()
    {
        if (dustEffect == null)
        {
            // The prefab is instantiated once and parented at this runner's local origin. Later
            // calls reuse it.
            dustEffect = (Instantiate(fxDustEffect) as GameObject).GetComponent<ParticleSystem>();
            dustEffect.gameObject.transform.parent = this.transform;
            dustEffect.gameObject.transform.localPosition = Vector3.zero;
        }

        dustEffect.Play();
    }

    public void StopDustEffect()
    {
        if (dustEffect == null)
            return;

        dustEffect.Stop();
    }

    public void ClearDustEffect()
    {
        if (dustEffect == null)
            return;

        // Clear also removes particles already emitted, which StopDustEffect leaves to finish.
        dustEffect.Stop();
        dustEffect.Clear();
    }








    void Awake()
    {
        kickRequested = false;
        playerTackled = false;

        // Requires a HordeController on the parent, whose Start in turn calls OnStart on each
        // child.
        hordeController = transform.parent.gameObject.GetComponent<HordeController>();
        hordeRunSource = null;

        // Sets up a looping 3D source whose volume falls off linearly between 10 and 600 units.
        if (hordeRunClip != null)
        {
            hordeRunSource = gameObject.AddComponent<AudioSource>();
            hordeRunSource.volume = 1;
            hordeRunSource.playOnAwake = false;
            hordeRunSource.clip = hordeRunClip;
            hordeRunSource.loop = true;
            hordeRunSource.rolloffMode = AudioRolloffMode.Linear;
            hordeRunSource.minDistance = 10;
            hordeRunSource.maxDistance = 600;
            hordeRunSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
        }
        
    }

    public void OnStart()
    {
        // The machine records the current position as initialPos, and stay positions are derived
        // from it.
        fsm = new AnimationsFSM( this, animation, transform.position );
        fsm.Logo = logo;
    }

    void Update()
    {
        if ( fsm != null )
            fsm.Update();

        if (hordeRunStopTime > 0.0f && hordeRunSource != null)
        {
            // The volume falls linearly from 1 to 0 over about 1.33 seconds; for example, 0.5 s
            // after the stop it is 1 - 0.375 = 0.625. On reaching 0 the marker resets, so this
            // block stops running.
            hordeRunSource.volume = 1.0f - Mathf.Clamp01((TimeManager.Instance.MasterSource.TotalTime - hordeRunStopTime) * 0.75f);

            if (hordeRunSource.volume <= 0.0f)
            {
                hordeRunStopTime = -1.0f;
            }
        }
    }

    /// <summary>
    /// Hides the ball and helmet props each time the runner is enabled.
    /// </summary>
    void OnEnable()
    {
        ClearDustEffect();

        if (ballAnimated != null)
            ballAnimated.SetActive(false);

        if (helmetAnimated != null)
            helmetAnimated.SetActive(false);       
            
    }



    /// <summary>
    /// Each state registers enter, exec and exit callbacks in the constructor. The callbacks get a
    /// time value, which timed states compare against stateEnterTime.
    /// </summary>
    protected class AnimationsFSM : DALTETEC.Core.FSM.Object<AnimationsFSM, State>
    {
        protected HordeAnim playerAnimComp;
        protected Animation playerAnim;

        protected float stateEnterTime;
        /// <summary>
        /// A one-shot guard that states reset on enter, so an action fires once per visit.
        /// </summary>
        protected bool actionTaken;

        protected FKGameManager gameManager;
        protected Vector3 initialPos;
        protected Vector3 stayPos;

        protected Transform targetPlayer;
        /// <summary>
        /// The runner's own position, written to the transform every frame, so any other change to
        /// the transform is overwritten.
        /// </summary>
        protected Vector3 pos;

        /// <summary>
        /// Starts at 3 until SetSpeed overwrites it. StopRun decays it in place, so it stays low
        /// until SetSpeed is called again.
        /// </summary>
        public float speed = 1.0f;

        /// <summary>
        /// tackleY is the target height set by OnTackle, and tackleHeight eases toward it.
        /// </summary>
        protected float tackleY;
        protected bool kickRequested;
        protected GameObject logo;

        protected float tackleHeight;
        protected Vector3 tackledOffset;
        protected Quaternion tackledRot;

        public AnimationsFSM(HordeAnim _playerAnimComp, Animation _playerAnim, Vector3 _pos)
        {
            playerAnimComp = _playerAnimComp;
            playerAnim = _playerAnim;

            Function v = (_self, _time) => { return; };

            AddState(State.Void, v, v, v);
            AddState(State.Stay, OnStayEnter, OnStayExec, OnStayExit);
            AddState(State.Run, OnRunEnter, OnRunExec, OnRunExit );
            AddState(State.Tackling, OnTacklingEnter, OnTacklingExec, OnTacklingExit);
            AddState(State.StopRun, OnStopRunEnter, OnStopRunExec, OnStopRunExit);
            AddState(State.StartPage, OnStartPageEnter, OnStartPageExec, OnStartPageExit);
            AddState(State.StartPageStay, OnStartPageStayEnter, OnStartPageStayExec, OnStartPageStayExit);

            gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();
            initialPos = _pos;
            stayPos = initialPos;
            speed = 3.0f;

            GameObject go = GameObject.FindGameObjectWithTag("Players");

            if (go != null)
            {
                // Takes the second child of the second child of the object tagged Players. If no
                // such object exists, targetPlayer stays null, and Stay, Run and Tackling all read
                // it.
                targetPlayer = go.transform.GetChild(1).GetChild(1);
            }

            State = State.Void;
        }

        public float TackleY
        {
            set
            {
                tackleY = value;
            }
        }

        public GameObject Logo
        {
            set
            {
                logo = value;
            }
        }

        public Animation PlayerAnim
        {
            get
            {
                return playerAnim;
            }
        }

        public bool KickRequested
        {
            set
            {
                kickRequested = value;
            }
        }

        public Quaternion TackledRot
        {
            set
            {
                tackledRot = value;
            }
        }

        public void ComputeStayPos(Vector3 ballPos)
        {
            // Puts the runner hordeDist from the ball, on the ball-to-start line, then restores
            // the starting height. For example, with the ball at (0,0,10) and the start at
            // (0,0,40), the stay position is (0,0,25).
            stayPos = ballPos + (initialPos - ballPos ).normalized * HordeAnim.hordeDist;
            stayPos.y = initialPos.y;
        }

        private void OnStayEnter(AnimationsFSM self, float time)
        {
            Vector3 tranquilPos = targetPlayer.position;
            // Flattening the target to y = 0 keeps LookAt from tilting the runner.
            tranquilPos.y = 0.0f;

            pos = stayPos;
            playerAnim.gameObject.transform.position = pos;
            playerAnim.gameObject.transform.LookAt( tranquilPos );


            string anim = "hordeStay1";
            // Range(0, 100) returns 0 to 99, so the second idle clip is picked for values 51 to
            // 99, 49 times in 100.
            if ( UnityEngine.Random.Range( 0, 100 ) > 50 )
                anim = "hordeStay2";

            playerAnim.Play(anim);
            playerAnim[anim].normalizedTime = 0.0f;
            playerAnim[anim].speed = 1.0f;
            stateEnterTime = time;

            kickRequested = false;
        
        }

        private void OnStayExec(AnimationsFSM self, float time)
        {
            Vector3 tranquilPos = targetPlayer.position;
            tranquilPos.y = 0.0f;

            pos = stayPos;
            playerAnim.gameObject.transform.position = pos;
            playerAnim.gameObject.transform.LookAt( tranquilPos ); 

			// After 0.75 time units of idling, the runner starts running. This is Stay's only
			// exit.
			if ((time - stateEnterTime) > 0.75f)
				State = State.Run;


        }

        private void OnStayExit(AnimationsFSM self, float time)
        {

        }

        private void OnRunEnter(AnimationsFSM self, float time)
        {
            playerAnim.CrossFade("hordeRun", 1.0f);
            // Clip speed follows move speed; for example, speed 5 plays the run clip at 1.75.
            playerAnim["hordeRun"].speed = speed * 0.35f;

            stateEnterTime = time;
            actionTaken = false;

            playerAnimComp.StartDustEffect();

            playerAnimComp.PlayHordeRunSnd();
        }

        private void OnRunExec( AnimationsFSM self, float time )
        {
            float dt = TimeManager.Instance.MasterSource.DeltaTime;

            if (kickRequested)
            {
                State = State.StopRun;
                return;
            }

            Vector3 tranquilPos = targetPlayer.position;
            tranquilPos.y = 0.0f;

            Vector3 finalLook = tranquilPos - pos;

           
            float currDist = finalLook.magnitude;


			// Closing within 3 units starts the tackle, and Run's exit then stops the dust and
			// starts the sound fade.
			if (currDist < 3.0f && !kickRequested)
            {
                State = State.Tackling;
            }
            else
            {

                // Each frame moves speed × dt toward the target; for example, speed 5 at dt 0.02
                // moves 0.1 units.
                pos = pos + finalLook.normalized * speed * dt;
                playerAnim.gameObject.transform.position = pos;
                playerAnim.gameObject.transform.LookAt(tranquilPos);
            }
        }

        private void OnRunExit(AnimationsFSM self, float time)
        {
            playerAnimComp.StopDustEffect();
            playerAnimComp.StopHordeRunSnd();
        }

        private void OnStopRunEnter(AnimationsFSM self, float time)
        {
            playerAnim.CrossFade( "hordeStopRun", 1.0f );
            stateEnterTime = time;

            actionTaken = false;

            // Run's exit has just stopped the dust, so it is restarted here for the slide.
            playerAnimComp.StartDustEffect();
        }

        private void OnStopRunExec(AnimationsFSM self, float time)
        {
            float dt = TimeManager.Instance.MasterSource.DeltaTime;

            Vector3 tranquilPos = targetPlayer.position;
            tranquilPos.y = 0.0f;

            Vector3 finalLook = tranquilPos - pos;

            // Speed shrinks by the fraction dt × 2 each frame; for example, 5 at dt 0.02 becomes
            // 4.8. StopRun has no exit of its own, so the runner keeps creeping until a handler
            // sets another state.
            speed += (0.0f - speed) * dt * 2.0f;
            pos = pos + finalLook.normalized * speed * dt;

            playerAnim.gameObject.transform.position = pos;
            playerAnim.gameObject.transform.LookAt( tranquilPos );

            if (speed < 1.0f && !actionTaken )
            {
                actionTaken = true;
                playerAnimComp.StopDustEffect();
            }
        }

        private void OnStopRunExit(AnimationsFSM self, float time)
        {
            playerAnimComp.StopDustEffect();
        }

        private void OnTacklingEnter(AnimationsFSM self, float time)
        {
            actionTaken = false;
            playerAnim.CrossFade("hordeTackle");
            playerAnim["hordeTackle"].speed = 1.0f;

            tackleHeight = 0.0f;
            tackleY = 0.0f;

            // A random offset of up to 0.25 units in the target's local x and z keeps runners from
            // landing on the same spot.
            tackledOffset = new Vector3( UnityEngine.Random.Range( -0.25f, 0.25f ), 0.0f, UnityEngine.Random.Range( -0.25f, 0.25f ) );
        }

        private void OnTacklingExec(AnimationsFSM self, float time)
        {
            float dt = TimeManager.Instance.MasterSource.DeltaTime;

            // Rises at 8 units per second toward tackleY, which stays 0 until OnTackle sets it; a
            // target of 0.32 is reached in 0.04 s.
            tackleHeight = Mathf.MoveTowards( tackleHeight, tackleY, dt * 8.0f );

            Vector3 tranquilPos = targetPlayer.position;
            tranquilPos.y = 0.0f;

            Vector3 finalLook = tranquilPos - pos;

            float currDist = finalLook.magnitude;

            

            // Farther than 0.75 units, the runner closes at a fixed 5 units per second. Closer
            // than that, it eases onto its offset point and turns toward the rotation given by
            // SetTackledRot.
            if (currDist > 0.75f)
            {
                pos = pos + finalLook.normalized * 5.0f * dt;
                pos.y = tackleHeight;
                playerAnim.gameObject.transform.position = pos;
                playerAnim.gameObject.transform.LookAt(tranquilPos + Vector3.up * tackleHeight );
            }
            else
            {
                pos = Vector3.Lerp( pos, targetPlayer.transform.TransformPoint( tackledOffset ), dt * 5.0f );
                pos.y = tackleHeight;
                playerAnim.gameObject.transform.position = pos;

                playerAnim.gameObject.transform.rotation = Quaternion.Lerp(playerAnim.gameObject.transform.rotation, tackledRot, dt * 5.0f);
            }

           

            if (playerAnim["hordeTackle"].normalizedTime >= 0.25f && !actionTaken)
            {
                actionTaken = true;
                // playerAnim belongs to this runner's GameObject, so the message reaches
                // HordeAnim.OnTackle once the clip passes a quarter.
                playerAnim.gameObject.SendMessage("OnTackle");
            }
        }

        private void OnTacklingExit(AnimationsFSM self, float time)
        {

        }

        private void OnStartPageEnter(AnimationsFSM self, float time)
        {
            playerAnimComp.HideBallAnimated();

            Debug.Log("*** Horde OnStartPageRunEnter");
            playerAnim.Stop();
    
            playerAnim.Play("startPage");
            playerAnim["startPage"].speed = 1.0f;
           
            stateEnterTime = time;
            actionTaken = false;

            // The logo clip starts frozen at speed 0, and StartPage's exec releases it partway
            // through the intro clip.
            Animation _logoAnim = logo.GetComponent<Animation>();
            _logoAnim.animation["Take 001"].speed = 0.0f;
            _logoAnim.Play("Take 001");
        }

        private void OnStartPageExec(AnimationsFSM self, float time)
        {

            // Once past the threshold, this runs every frame, setting the same speed again.
            if (!actionTaken && playerAnim["startPage"].normalizedTime >= 0.5636f)
            {
                Animation _logoAnim = logo.GetComponent<Animation>();
                _logoAnim.animation["Take 001"].speed = 1.0f;
                actionTaken = false;
            }
        }

        private void OnStartPageExit(AnimationsFSM self, float time)
        {
            Debug.Log("OnStartPageRunExit");
        }

        private void OnStartPageStayEnter(AnimationsFSM self, float time)
        {
            playerAnimComp.HideBallAnimated();

            Debug.Log("*** Horde OnStartPageStayEnter");
            playerAnim.Stop();
            playerAnim.Play("startPage");

            // Freezes both the intro and the logo on their final frames, for later visits.
            playerAnim["startPage"].speed = 0.0f;
            playerAnim["startPage"].normalizedTime = 1.0f;

            Animation _logoAnim = logo.GetComponent<Animation>();
            _logoAnim.animation["Take 001"].speed = 0.0f;
            
            _logoAnim.Play("Take 001");
            _logoAnim.animation["Take 001"].normalizedTime = 1.0f;
        }

        private void OnStartPageStayExec(AnimationsFSM self, float time)
        {

        }

        private void OnStartPageStayExit(AnimationsFSM self, float time)
        {
            Debug.Log("OnStartPageStayExit");
        }

    }//End of AnimationsFSM class.



}//End of HordeAnim class.
