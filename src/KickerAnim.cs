/*
 * Plays the kicker's legacy animation clips through a nested state machine. The outer component's
 * private handlers each switch the machine to one state, and the happy and sad variants are picked
 * by index from the game manager. Each state's enter handler starts a clip. Some exec handlers
 * watch the clip's normalized time to fire a one-shot event at a set point: the shot, the
 * start-page kick, or the tackle dust. The machine exists only after OnStart runs. The dust effect
 * has its own timer, checked in Update.
 */
using System;
using UnityEngine;
using DALTETEC.Core.FSM;

public class KickerAnim : MonoBehaviour
{
    /// <summary>
    /// Void is the empty starting state. The Happy and Sad variants are chosen by number in
    /// OnFinished, OnTimeout and OnNoBalls.
    /// </summary>
    public enum State
    {
        Void = -1,
        Idle,
        Kick,
        Happy,
        Happy2,
        Happy3,
        Happy4,
        Happy5,
        Happy6,
        HalfTime,
        Prepare,
        Tackled,
        Sad1,
        Sad2,
        Sad3,
        StartPage,
        StartPageStay,
    }

    /// <summary>
    /// Optional objects hidden in OnEnable; unassigned ones are skipped.
    /// </summary>
    public GameObject ballAnimated;
    public GameObject helmetAnimated;
    public GameObject fxTackledDustEffect;

    protected FKGameManager gameManager;

    public KickerAnim.State FSMState
    {
        get { return fsm.State; }
    }

    protected AnimationsFSM fsm;
    protected ParticleSystem tackledDustEffect;
    /// <summary>
    /// TotalTime at which the dust effect last started, or -1 while it is stopped. Update checks it
    /// only while it is positive.
    /// </summary>
    protected float tackledDustEffectTimer = -1.0f;

    /// <summary>
    /// Each state has enter, exec and exit handlers registered in the constructor. The handlers
    /// drive the Animation component passed in and call back into the owning KickerAnim.
    /// </summary>
    protected class AnimationsFSM : FSM.Object<AnimationsFSM, KickerAnim.State>
    {
        protected KickerAnim playerAnimComp;
        protected Animation playerAnim;
        protected float stateEnterTime;
        /// <summary>
        /// Reset by every enter handler so that the point-in-clip events below fire at most once
        /// per entry.
        /// </summary>
        protected bool actionTaken;
        protected FKGameManager gameManager;
        protected bool tackledEffectStarted;
        protected Vector3 pos;
        public AnimationsFSM(KickerAnim _playerAnimComp, Animation _playerAnim, Vector3 _pos)
        {
            playerAnimComp = _playerAnimComp;
            playerAnim = _playerAnim;

            // Void does nothing on enter, exec or exit, so the kicker shows no clip until a
            // handler picks a real state.
            FSM.Object<AnimationsFSM, KickerAnim.State>.Function noOP = (  sel, t) => {};
            AddState(KickerAnim.State.Void, noOP, noOP, noOP);

            AddState(KickerAnim.State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
            AddState(KickerAnim.State.Prepare, OnPrepareEnter, OnPrepareExec, OnPrepareExit);
            AddState(KickerAnim.State.Kick, OnKickEnter, OnKickExec, OnKickExit);
            AddState(KickerAnim.State.Tackled, OnTackledEnter, OnTackledExec, OnTackledExit);

            AddState(KickerAnim.State.Happy, OnHappyEnter, OnHappyExec, OnHappyExit);
            AddState(KickerAnim.State.Happy2, OnHappy2Enter, OnHappy2Exec, OnHappy2Exit);
            AddState(KickerAnim.State.Happy3, OnHappy3Enter, OnHappy3Exec, OnHappy3Exit);
            AddState(KickerAnim.State.Happy4, OnHappy4Enter, OnHappy4Exec, OnHappy4Exit);
            AddState(KickerAnim.State.Happy5, OnHappy5Enter, OnHappy5Exec, OnHappy5Exit);
            AddState(KickerAnim.State.Happy6, OnHappy6Enter, OnHappy6Exec, OnHappy6Exit);

            AddState(KickerAnim.State.HalfTime, OnHalfTimeEnter, OnHalfTimeExec, OnHalfTimeExit);

            AddState(KickerAnim.State.Sad1, OnSad1Enter, OnSad1Exec, OnSad1Exit);
            AddState(KickerAnim.State.Sad2, OnSad2Enter, OnSad2Exec, OnSad2Exit);
            AddState(KickerAnim.State.Sad3, OnSad3Enter, OnSad3Exec, OnSad3Exit);

            AddState(KickerAnim.State.StartPage, OnStartPageEnter, OnStartPageExec, OnStartPageExit);
            AddState(KickerAnim.State.StartPageStay, OnStartPageStayEnter, OnStartPageStayExec, OnStartPageStayExit);

            // Found here by object name, while the outer component finds its own by the
            // GameManagers tag.
            gameManager = (GameObject.Find("Managers")).GetComponentInChildren<FKGameManager>();
            pos = _pos;

            State = KickerAnim.State.Void;
        }


        public Animation PlayerAnim
        {
            get { return playerAnim; }
        }

        //-------IDLE STATE
        private void OnIdleEnter(AnimationsFSM self, float time)
        {
            // Idle is the kick clip frozen at its first frame, with speed 0 and time 0. Entering
            // Kick from Idle therefore plays the clip from its start.
            playerAnim.Play("kick");
            playerAnim["kick"].normalizedTime = 0.0f;
            playerAnim["kick"].speed = 0.0f;
        }

        private void OnIdleExec(AnimationsFSM self, float time)
        {
        }

        private void OnIdleExit(AnimationsFSM self, float time)
        {
        }

        //-------KICK STATE
        private void OnKickEnter(AnimationsFSM self, float time)
        {
            Debug.Log("ON KICK ENTER");
            playerAnim.Play("kick");
            playerAnim["kick"].speed = 1.1f;
            stateEnterTime = time;
            actionTaken = false;
        }

        private void OnKickExec(AnimationsFSM self, float time)
        {
            // The shot leaves at 73 percent of the kick clip. With speed 1.1, a one-second clip
            // reaches that point after about 0.66 s. The latch limits OnShoot to one broadcast per
            // entry.
            float actionTime = 0.73f;
            if (playerAnim["kick"].normalizedTime >= actionTime && !actionTaken)
            {
                actionTaken = true;

                LevelRoot.Instance.BroadcastMessage("OnShoot");
            }
        }

        private void OnKickExit(AnimationsFSM self, float time)
        {
        }


        //-------TACKLED STATE

        private void OnTackledEnter(AnimationsFSM self, float time)
        {
            FKSoundsManager sounds = Manager<FKSoundsManager>.Get();
            sounds.PlayTackledSnd();
            Debug.Log("ON Tackled ENTER");
            playerAnim.Play("tackled");

            playerAnim["tackled"].speed = 1.1f;
            stateEnterTime = time;
            actionTaken = false;
            tackledEffectStarted = false;
        }

        private void OnTackledExec(AnimationsFSM self, float time)
        {
            // The dust starts 30 percent into the tackle clip. The outer component creates it on
            // first use and stops it 2.75 seconds later.
            if (!tackledEffectStarted && playerAnim["tackled"].normalizedTime >= 0.30f)
            {
                tackledEffectStarted = true;
                playerAnimComp.StartTackledDustEffect();
            }
        }

        private void OnTackledExit(AnimationsFSM self, float time)
        {
        }


        //----HAPPY STATE
        private void OnHappyEnter(AnimationsFSM self, float time)
        {
            actionTaken = false;
            playerAnim["happy1_kicker"].speed = 1.2f;
            playerAnim.Play("happy1_kicker");
        }

        private void OnHappyExec(AnimationsFSM self, float time)
        {
            // Once the one-shot clip has reached its end, the matching held-pose clip is played.
            // Happy2, Happy3 and HalfTime follow the same pattern with their own clip names.
            if ((playerAnim["happy1_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
                playerAnim.Play("happy1_kicker_stay");                
            }
        }

        private void OnHappyExit(AnimationsFSM self, float time)
        {
        }


        //----HAPPY2 STATE
        private void OnHappy2Enter(AnimationsFSM self, float time)
        {
            playerAnim["happy2_kicker"].speed = 1.2f;
            playerAnim.Play("happy2_kicker");
            actionTaken = false;
        }

        private void OnHappy2Exec(AnimationsFSM self, float time)
        {
            if ((playerAnim["happy2_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
                playerAnim.Play("happy2_kicker_stay");
            }
        }

        private void OnHappy2Exit(AnimationsFSM self, float time)
        {
        }

        //-----HAPPY3 STATE
        private void OnHappy3Enter(AnimationsFSM self, float time)
        {
            playerAnim.Play("happy3_kicker");
            actionTaken = false;
        }

        private void OnHappy3Exec(AnimationsFSM self, float time)
        {
            if ((playerAnim["happy3_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
                playerAnim.Play("happy3_kicker_stay");
            }
        }

        private void OnHappy3Exit(AnimationsFSM self, float time)
        {
        }

        //----HAPPY4 STATE
        private void OnHappy4Enter(AnimationsFSM self, float time)
        {
            // Happy4, Happy5 and Happy6 only start their clip; their exec handlers add no
            // follow-up pose.
            playerAnim.Play("happy4_kicker");
            actionTaken = false;
        }

        private void OnHappy4Exec(AnimationsFSM self, float time)
        {
        }

        private void OnHappy4Exit(AnimationsFSM self, float time)
        {
        }

        //----HAPPY5 STATE
        private void OnHappy5Enter(AnimationsFSM self, float time)
        {
            playerAnim.Play("happy5_kicker");
            actionTaken = false;
        }

        private void OnHappy5Exec(AnimationsFSM self, float time)
        {
        }

        private void OnHappy5Exit(AnimationsFSM self, float time)
        {
        }

        //----HAPPY6 STATE
        private void OnHappy6Enter(AnimationsFSM self, float time)
        {
            playerAnim.Play("happy6_kicker");
            actionTaken = false;
        }

        private void OnHappy6Exec(AnimationsFSM self, float time)
        {
        }

        private void OnHappy6Exit(AnimationsFSM self, float time)
        {
        }


        private void OnSad1Enter(AnimationsFSM self, float time)
        {
            stateEnterTime = time;
            playerAnim.Play("sad1_kicker");
            actionTaken = false;
        }

        private void OnSad1Exec(AnimationsFSM self, float time)
        {
            if ((playerAnim["sad1_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
                // Sad1 crossfades into its held pose over 0.25 seconds, where the happy states
                // switch instantly.
                playerAnim.CrossFade("sad1_kicker_stay",0.25f);
            }
        }

        private void OnSad1Exit(AnimationsFSM self, float time)
        {
        }

        private void OnSad2Enter(AnimationsFSM self, float time)
        {
            stateEnterTime = time;
            // Sad2 and Sad3 play a single clip with no follow-up pose.
            playerAnim.Play("sad2");
            actionTaken = false;
        }

        private void OnSad2Exec(AnimationsFSM self, float time)
        {
        }

        private void OnSad2Exit(AnimationsFSM self, float time)
        {
        }

        private void OnSad3Enter(AnimationsFSM self, float time)
        {
            stateEnterTime = time;
            playerAnim.Play("sad3");
            actionTaken = false;
        }

        private void OnSad3Exec(AnimationsFSM self, float time)
        {
        }

        private void OnSad3Exit(AnimationsFSM self, float time)
        {
        }

        private void OnHalfTimeEnter(AnimationsFSM self, float time)
        {
            // Half time reuses the second happy clip and its held pose.
            playerAnim.Play("happy2_kicker");
            actionTaken = false;
        }

        private void OnHalfTimeExec(AnimationsFSM self, float time)
        {
            if ((playerAnim["happy2_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
                playerAnim.Play("happy2_kicker_stay");
            }
        }

        private void OnHalfTimeExit(AnimationsFSM self, float time)
        {
        }

        private void OnPrepareEnter(AnimationsFSM self, float time)
        {
            playerAnim.Play("prepare_kicker");
            // Sample applies the prepare clip's pose at once, instead of waiting for the next
            // animation update.
            playerAnim.Sample();
            actionTaken = false;
        }

        private void OnPrepareExec(AnimationsFSM self, float time)
        {
            // Here the latch only marks that the prepare clip has finished; no message is sent.
            if ((playerAnim["prepare_kicker"].normalizedTime >= 1.0d))
            {
                actionTaken = true;
            }
        }

        private void OnPrepareExit(AnimationsFSM self, float time)
        {
        }

        //=== Start Page Started Stages

        private void OnStartPageEnter(AnimationsFSM self, float time)
        {
            Debug.Log("*** Kicker OnStartPageRunEnter");
            // Stop clears any clip left playing by an earlier state before the start-page clip
            // begins at normal speed.
            playerAnim.Stop();
            playerAnim.Play("startPage");
            playerAnim["startPage"].speed = 1.0f;
            stateEnterTime = time;
            actionTaken = false;

        }

        private void OnStartPageExec(AnimationsFSM self, float time)
        {
            // At 15 percent of the clip, OnStartPageKick is broadcast from the level root, once
            // per entry.
            if (!actionTaken && playerAnim["startPage"].normalizedTime > 0.15f)
            {
                actionTaken = true;
                LevelRoot.Instance.BroadcastMessage("OnStartPageKick");
            }
        }

        private void OnStartPageExit(AnimationsFSM self, float time)
        {
        }

        private void OnStartPageStayEnter(AnimationsFSM self, float time)
        {
            Debug.Log("*** Kicker OnStartPageStayEnter");
            // The stay state shows the start-page clip frozen at its final frame. A return visit
            // shows the end pose without replaying the kick or broadcasting OnStartPageKick.
            playerAnim.Stop();
            playerAnim.Play("startPage");
            playerAnim["startPage"].speed = 0.0f;
            playerAnim["startPage"].normalizedTime = 1.0f;
            stateEnterTime = time;
            actionTaken = false;
        }

        private void OnStartPageStayExec(AnimationsFSM self, float time)
        {
        }

        private void OnStartPageStayExit(AnimationsFSM self, float time)
        {
            Debug.Log("OnStartPageStayExit");
        }


    }
    /// <summary>
    /// Maps HappyAnimType 0 to 5 onto Happy through Happy6, so 2 selects Happy3; any other value
    /// leaves the current state unchanged.
    /// </summary>
    private void OnFinished()
    {
        Debug.Log("gameManager.HappyAnimType " + gameManager.HappyAnimType);
        switch (gameManager.HappyAnimType)
        {
            case 0:
                fsm.State = KickerAnim.State.Happy;
                break;
            case 1:
                fsm.State = KickerAnim.State.Happy2;
                break;
            case 2:
                fsm.State = KickerAnim.State.Happy3;
                break;
            case 3:
                fsm.State = KickerAnim.State.Happy4;
                break;
            case 4:
                fsm.State = KickerAnim.State.Happy5;
                break;
            case 5:
                fsm.State = KickerAnim.State.Happy6;
                break;
        }
    }

    private void OnHalfTimeCutScene()
    {
        fsm.State = KickerAnim.State.HalfTime;
    }

    /// <summary>
    /// SadAnimType 0, 1 or 2 picks Sad1, Sad2 or Sad3, and other values keep the current state.
    /// OnNoBalls below uses the same mapping.
    /// </summary>
    private void OnTimeout()
    {
        switch (gameManager.SadAnimType)
        {
            case 0:
                fsm.State = KickerAnim.State.Sad1;
                break;
            case 1:
                fsm.State = KickerAnim.State.Sad2;
                break;
            case 2:
                fsm.State = KickerAnim.State.Sad3;
                break;
        }
    }

    private void OnNoBalls()
    {
        switch (gameManager.SadAnimType)
        {
            case 0:
                fsm.State = KickerAnim.State.Sad1;
                break;
            case 1:
                fsm.State = KickerAnim.State.Sad2;
                break;
            case 2:
                fsm.State = KickerAnim.State.Sad3;
                break;
        }
    }

    /// <summary>
    /// This handler and the ones after it dereference fsm, so OnLevelStarted or OnStartPageStarted
    /// must already have run OnStart.
    /// </summary>
    private void OnSetup(StageInfo kStageInfo)
    {
        fsm.State = KickerAnim.State.Idle;
    }

    private void OnKickRequest()
    {
        fsm.State = KickerAnim.State.Kick;
    }

    private void OnPrepareFirstShot()
    {
        fsm.State = KickerAnim.State.Prepare;
    }

    private void OnPlayerTackled()
    {
        fsm.State = KickerAnim.State.Tackled;
    }

    private void OnLevelStarted()
    {
        OnStart();
    }

    /// <summary>
    /// OnStart rebuilds the machine. The first visit then plays the start-page kick, while later
    /// visits jump straight to its frozen end pose.
    /// </summary>
    private void OnStartPageStarted(bool firstTime)
    {
        Debug.Log("********************************* OnStartPageStarted " + gameObject.name );
        OnStart();
        if (firstTime)
        {
            fsm.State = KickerAnim.State.StartPage;
        }
        else
        {
            fsm.State = KickerAnim.State.StartPageStay;
        }
    }

    /// <summary>
    /// Creates the particle system from the prefab on first use and parents it to the kicker at a
    /// fixed local offset. It then replays the effect and stamps the start time that Update
    /// compares against.
    /// </summary>
    public void StartTackledDustEffect()
    {
        if (tackledDustEffect == null)
        {
            tackledDustEffect = ((GameObject)Instantiate(fxTackledDustEffect)).GetComponent<ParticleSystem>();
            tackledDustEffect.gameObject.transform.parent = transform;
            tackledDustEffect.gameObject.transform.localPosition = new Vector3(-2.073085f, 0, -3.502952f);
        }

        tackledDustEffect.Play();
        tackledDustEffectTimer = TimeManager.Instance.MasterSource.TotalTime;
    }

    /// <summary>
    /// Setting the timer back to -1 stops Update from calling this again. Returns early if the
    /// effect was never created.
    /// </summary>
    public void StopTackledDustEffect()
    {
        if (tackledDustEffect == null)
        {
            return;
        }
        tackledDustEffect.Stop();
        tackledDustEffectTimer = -1.0f;
    }

    void Awake()
    {
    }

    /// <summary>
    /// Each call discards the previous machine and its state and builds a new one in Void. It first
    /// finds the game manager by tag.
    /// </summary>
    private void OnStart()
    {
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
        fsm = new AnimationsFSM(this, animation, transform.position);
    }

    void Update()
    {
        // fsm is null until OnStart runs, so Update can run safely before then.
        if (fsm != null )
        {
            fsm.Update();
        }
        
        // For example, dust started at TotalTime 10 is stopped on the first frame after TotalTime
        // passes 12.75.
        if (tackledDustEffectTimer > 0)
        {
            if (TimeManager.Instance.MasterSource.TotalTime - tackledDustEffectTimer > 2.75f)
            {
                StopTackledDustEffect();
            }
        }

    }

    /// <summary>
    /// Hides the animated ball and helmet each time the component is enabled.
    /// </summary>
    void OnEnable()
    {
        if (ballAnimated != null)
        {
            ballAnimated.SetActive(false);
        }

        if (helmetAnimated != null)
        {
            helmetAnimated.SetActive(false);
        }
    }
}
