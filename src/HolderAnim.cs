/*
 * Drives the holder character's legacy Animation component through a nested state machine that
 * plays idle fidgets, a prepare move, happy and sad reactions, a half-time celebration and a
 * tackle. The parameterless On... handlers can be reached by name through Unity's SendMessage or
 * BroadcastMessage. They only switch the machine's state or set the kicking flag. Update then
 * ticks the machine each frame, and its state handlers play clips, start sounds and swap the
 * helmet objects. The machine exists only after OnStart, so Update does nothing before then.
 * Ball-ready and ball-hit prefabs are spawned at the holder's position and destroyed after 5.5
 * seconds.
 */
using UnityEngine;
using System;

using SBS.Core.FSM;
using SBS.Core;

public class HolderAnim : MonoBehaviour
{
    /// <summary>
    /// The head helmet is shown normally and the animated one only while tackled. OnEnable hides
    /// the animated one, and OnStart copies both references into the machine.
    /// </summary>
    public GameObject helmetAnimated,helmetOnHead;


    /// <summary>
    /// Prefabs that AddBallReadyEffect and AddBallHitEffect instantiate.
    /// </summary>
    public GameObject fxBallReadyEffect,fxBallHitEffect;
     
    
    /// <summary>
    /// Void is the starting state and has no-op handlers, so nothing plays until a message selects
    /// another state.
    /// </summary>
    public enum State {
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
        Sad3
    };
    
    /// <summary>
    /// Needs OnStart to have run first, since fsm is null until then.
    /// </summary>
    public State FSMState { get { return fsm.State; } }
    
    /// <summary>
    /// Each state gets enter, exec and exit handlers through AddState. The handlers share the
    /// timing fields and actionTaken, and each enter handler resets whichever of them it uses.
    /// </summary>
    protected class AnimationsFSM : Object<AnimationsFSM, State>
    {

        protected HolderAnim playerAnimComp;
        protected Animation playerAnim;
        /// <summary>
        /// Absolute master-clock time at which Idle plays its next random fidget.
        /// </summary>
        protected float nextRandomAnimTime = -1.0f;
        /// <summary>
        /// Idle reads this from the TimeManager master clock and pushes it forward to space out
        /// hurry-up gestures. Sad and Tackled store the handler's time argument instead.
        /// </summary>
        protected float stateEnterTime;
        /// <summary>
        /// Set once a state's main action has happened. Only OnTackledExec reads it, so that the
        /// tackle clip is released just once.
        /// </summary>
        protected bool actionTaken;
        protected FKGameManager gameManager;
        protected FKSoundsManager soundsManager;
        /// <summary>
        /// These stay null until OnStart assigns them after construction. Only the Tackled handlers
        /// use them.
        /// </summary>
        public GameObject helmetAnimated,helmetOnHead;

        public AnimationsFSM(HolderAnim _playerAnimComp, Animation _playerAnim)
        {
            playerAnimComp = _playerAnimComp;
            playerAnim = _playerAnim;
            
            Function nop = (AnimationsFSM self, float time) => { };
            
            AddState(State.Void, nop, nop, nop);
            AddState(State.Idle, this.OnIdleEnter, this.OnIdleExec, this.OnIdleExit);
            AddState(State.Prepare, this.OnPrepareEnter, this.OnPrepareExec, this.OnPrepareExit);
            AddState(State.Happy, this.OnHappyEnter, this.OnHappyExec, this.OnHappyExit);
            AddState(State.Happy2, this.OnHappy2Enter, this.OnHappy2Exec, this.OnHappy2Exit);
            AddState(State.Happy3, this.OnHappy3Enter, this.OnHappy3Exec, this.OnHappy3Exit);
            AddState(State.Happy4, this.OnHappy4Enter, this.OnHappy4Exec, this.OnHappy4Exit);
            AddState(State.Happy5, this.OnHappy5Enter, this.OnHappy5Exec, this.OnHappy5Exit);
            AddState(State.Happy6, this.OnHappy6Enter, this.OnHappy6Exec, this.OnHappy6Exit);
            AddState(State.HalfTime, this.OnHalfTimeEnter, this.OnHalfTimeExec, this.OnHalfTimeExit);
            AddState(State.Tackled, this.OnTackledEnter, this.OnTackledExec, this.OnTackledExit);
            
            AddState(State.Sad1, this.OnSad1Enter, this.OnSad1Exec, this.OnSad1Exit);
            AddState(State.Sad2, this.OnSad2Enter, this.OnSad2Exec, this.OnSad2Exit);
            AddState(State.Sad3, this.OnSad3Enter, this.OnSad3Exec, this.OnSad3Exit);
            
            // Both managers are looked up among the children of the object named "Managers". The
            // outer class finds its own game manager by the "GameManagers" tag.
            gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>() as FKGameManager;
            soundsManager = GameObject.Find("Managers").GetComponentInChildren<FKSoundsManager>() as FKSoundsManager;
            
            State = State.Void;
        }  

        public Animation PlayerAnim
        {
            get { return playerAnim; }
        }

        void OnIdleEnter(AnimationsFSM self, float time) {
            // Idle plays at half speed.
            playerAnim["holderIdle"].speed = .5f;
            playerAnim.Play("holderIdle");
            stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
            // The first fidget comes 1 to 5 seconds after entering. Entering at 20 s schedules it
            // between 21 and 25 s.
            nextRandomAnimTime = stateEnterTime + 1 + UnityEngine.Random.Range(0.0f, 4.0f);
        }
        
        void OnIdleExec(AnimationsFSM self, float time) {
            float currTime = TimeManager.Instance.MasterSource.TotalTime;
            
            // After more than 10 seconds in Idle during PrepareShot, a hurry-up gesture plays.
            // Setting stateEnterTime to now plus 3 makes the next one wait at least 13 more
            // seconds, for example from 30 s until after 43 s. The fidget schedule is also pushed
            // back by 3 to 7 seconds.
            if(currTime > stateEnterTime+10.0f && playerAnimComp.gameManager.GameState==FKGameManager.GameStates.PrepareShot)
            {
                nextRandomAnimTime += 3 + UnityEngine.Random.Range(0.0f, 4.0f);
                stateEnterTime = currTime + 3.0f;
                // The integer Range gives 0 to 99, so hurryUp wins on 51 to 99 (49%) and hurryUp2
                // on the rest (51%).
                if(UnityEngine.Random.Range(0, 100)>50)
                {
                    playerAnim.CrossFade("hurryUp");
                }
                else
                {
                    playerAnim.CrossFade("hurryUp2");
                }
            }
            
            // A pending kick takes priority over the random fidget timer. Both paths reschedule
            // the fidget.
            if(currTime > nextRandomAnimTime || playerAnimComp.kicking==true)
            {
                if(playerAnimComp.kicking==true)
                {
                    // After a kick, lookGoal is rewound so that it restarts from the beginning at
                    // double speed. The kicking flag is then cleared, so each kick triggers this
                    // only once.
                    playerAnim["lookGoal"].speed = 2.0f;
                    playerAnim.Rewind("lookGoal");
                    playerAnim.CrossFade("lookGoal");
                    playerAnimComp.kicking=false;
                }
                else
                {
                    playerAnim["lookGoal"].speed = 1.0f;
                    // The integer Range returns 0 or 1, so during PrepareShot lookGoal and
                    // fixHelmet are each chosen half the time. Outside PrepareShot it is always
                    // fixHelmet.
                    if(UnityEngine.Random.Range(0, 2) == 0 && playerAnimComp.gameManager.GameState==FKGameManager.GameStates.PrepareShot)
                    {
                        playerAnim.CrossFade("lookGoal");
                    }
                    else
                    {
                        playerAnim.CrossFade("fixHelmet");
                    }
                }
                // The delay is added to the old schedule, not to the current time. If a fidget due
                // at 25 s fires at 25.02 s, the next one is due between 27 and 31 s. A kick at 15
                // s moves a 25 s schedule to 27 to 31 s.
                nextRandomAnimTime += 2 + UnityEngine.Random.Range(0.0f, 4.0f);
            }
            
            
            // Each one-shot idle clip hands back to holderIdle once its normalized time reaches 1,
            // meaning one full play.
            if(playerAnim.IsPlaying("hurryUp2") && playerAnim["hurryUp2"].normalizedTime>=1.0f)
            {
                playerAnim.Stop("hurryUp2");
                playerAnim.Play("holderIdle");
            }
            
            if(playerAnim.IsPlaying("hurryUp") && playerAnim["hurryUp"].normalizedTime>=1.0f)
            {
                playerAnim.Stop("hurryUp");
                playerAnim.Play("holderIdle");
            }

            if(playerAnim.IsPlaying("lookGoal") && playerAnim["lookGoal"].normalizedTime>=1.0f)
            {
                playerAnim.Stop("holderIdle");
                playerAnim.Play("holderIdle");
            }
            
            if(playerAnim.IsPlaying("fixHelmet") && playerAnim["fixHelmet"].normalizedTime>=1.0f)
            {
                playerAnim.Stop("fixHelmet");
                playerAnim.Play("holderIdle");
            }
        }
        
        void OnIdleExit(AnimationsFSM self, float time) { }
        
        void OnHappyEnter(AnimationsFSM self, float time) {
            playerAnim["happy1_holder"].speed = 1.2f;
            playerAnim.Play("happy1_holder");
            actionTaken = false;
            
            soundsManager.PlayHappyAnimSnd(1);
        }
        
        void OnHappyExec(AnimationsFSM self, float time) {
            // Happy, Happy2, Sad1 and HalfTime all follow this pattern: once the intro clip has
            // played through, its "_stay" clip is started.
            if(playerAnim["happy1_holder"].normalizedTime>=1.0f)
            {
                actionTaken = true;
                
                playerAnim.Play("happy1_holder_stay");
            }
        }
        
        void OnHappyExit(AnimationsFSM self, float time) { }

        void OnHappy2Enter(AnimationsFSM self, float time) {
            playerAnim["happy2_holder"].speed = 1.2f;
            playerAnim.Play("happy2_holder");
            actionTaken = false;
            
            soundsManager.PlayHappyAnimSnd(2);
        }
        
        void OnHappy2Exec(AnimationsFSM self, float time) {
            if(playerAnim["happy2_holder"].normalizedTime>=1.0f)
            {
                actionTaken = true;
                
                playerAnim.Play("happy2_holder_stay");
            }
        }
        
        void OnHappy2Exit(AnimationsFSM self, float time) { }

        void OnHappy3Enter(AnimationsFSM self, float time) {
            playerAnim.Play("happy3_holder");
            actionTaken = false;
            
            soundsManager.PlayHappyAnimSnd(3);
        }
        
        void OnHappy3Exec(AnimationsFSM self, float time) {
            if(playerAnim["happy3_holder"].normalizedTime>=1.0f)
            {
                actionTaken = true;
                
                playerAnim.Play("happy3_holder_stay");
            }
        }
        
        void OnHappy3Exit(AnimationsFSM self, float time) { }

        void OnHappy4Enter(AnimationsFSM self, float time) {
            // Happy4 to Happy6, Sad2 and Sad3 play a single clip and have empty exec handlers, so
            // nothing follows it.
            playerAnim.Play("happy4_holder");
            actionTaken = false;
            
            soundsManager.PlayHappyAnimSnd(4);
        }
        
        void OnHappy4Exec(AnimationsFSM self, float time) { }
        
        void OnHappy4Exit(AnimationsFSM self, float time) { }

        void OnHappy5Enter(AnimationsFSM self, float time) {
            playerAnim.Play("happy5_holder");
            actionTaken = false;
            soundsManager.PlayHappyAnimSnd(5);
        }
        
        void OnHappy5Exec(AnimationsFSM self, float time) { }
        
        void OnHappy5Exit(AnimationsFSM self, float time) { }

        void OnHappy6Enter(AnimationsFSM self, float time) {
            playerAnim.Play("happy6_holder");
            actionTaken = false;
            
            soundsManager.PlayHappyAnimSnd(6);
        }
        
        void OnHappy6Exec(AnimationsFSM self, float time) { }
        
        void OnHappy6Exit(AnimationsFSM self, float time) { }

        void OnSad1Enter(AnimationsFSM self, float time) {
            // Stores the handler's time argument, not the master clock that Idle uses.
            stateEnterTime = time;
            playerAnim.Play("sad1_holder");
            actionTaken = false;
            
            soundsManager.PlaySadAnimSnd(1);
        }

        void OnSad1Exec(AnimationsFSM self, float time) {
            if(playerAnim["sad1_holder"].normalizedTime>=1.0f)
            {
                actionTaken = true;
                
                playerAnim.Play("sad1_holder_stay");
            }
        }
        
        void OnSad1Exit(AnimationsFSM self, float time) { }

        void OnSad2Enter(AnimationsFSM self, float time) {
            stateEnterTime = time;
            playerAnim.Play("sad2_holder");
            actionTaken = false;

            soundsManager.PlaySadAnimSnd(2);
        }

        void OnSad2Exec(AnimationsFSM self, float time) { }
        
        void OnSad2Exit(AnimationsFSM self, float time) { }

        void OnSad3Enter(AnimationsFSM self, float time) {
            stateEnterTime = time;
            playerAnim.Play("sad3_holder");
            actionTaken = false;
            
            soundsManager.PlaySadAnimSnd(3);
        }
        
        void OnSad3Exec(AnimationsFSM self, float time) { }
        
        void OnSad3Exit(AnimationsFSM self, float time) { }


        void OnPrepareEnter(AnimationsFSM self, float time) {
            // Sample applies the clip's first pose right away instead of waiting for the next
            // animation update.
            playerAnim.Play("prepare_holder");
            playerAnim["prepare_holder"].speed = 1.15f;
            playerAnim.Sample();
            actionTaken = false;
            
            (LevelRoot.Instance as LevelRoot).BroadcastMessage("ShowFakeBall");
            
            // The ball-ready effect is placed at the holder's horizontal position at a fixed
            // height of 0.025.
            Vector3 position = playerAnimComp.gameObject.transform.position;
            position.y = 0.025f;
            playerAnimComp.AddBallReadyEffect(position);
        }
        
        void OnPrepareExec(AnimationsFSM self, float time) {
            // Leaves for Idle once the clip passes this normalized-time fraction, before the clip
            // ends. It then broadcasts FirstBallReady. playerAnimComp.fsm is this same machine.
            if(playerAnim["prepare_holder"].normalizedTime>=0.80769f)
            {
                actionTaken = true;
                playerAnimComp.fsm.State=State.Idle;
                (LevelRoot.Instance as LevelRoot).BroadcastMessage("FirstBallReady");
            }
        }
        
        void OnPrepareExit(AnimationsFSM self, float time) { }

        void OnHalfTimeEnter(AnimationsFSM self, float time) {            
            // Reuses the Happy2 clips without playing the happy sound.
            playerAnim.Play("happy2_holder");
            actionTaken = false;
        }
        
        void OnHalfTimeExec(AnimationsFSM self, float time) {
            if(playerAnim["happy2_holder"].normalizedTime>=1.0f)
            {
                actionTaken = true;
                
                playerAnim.Play("happy2_holder_stay");
            }
        }
        
        void OnHalfTimeExit(AnimationsFSM self, float time) { }
        
        void OnTackledEnter(AnimationsFSM self, float time) {
            Debug.Log("ON Tackled ENTER");
            // The tackle clip fades in over 0.8 s while frozen at speed 0, so the blend holds its
            // starting pose.
            playerAnim.CrossFade("playerTackled", 0.8f);
            playerAnim["playerTackled"].speed = 0;
            
            stateEnterTime = time;
            actionTaken = false;
        }
        
        void OnTackledExec(AnimationsFSM self, float time) {
            // With entry at t = 3.0, the first tick after t = 3.85 starts the clip at normal speed
            // and swaps in the animated helmet. The actionTaken flag keeps this from repeating.
            if(!actionTaken && (time - stateEnterTime) > 0.85f) {
                actionTaken = true;
                playerAnim["playerTackled"].speed = 1;
                
                helmetOnHead.SetActive(false);
                helmetAnimated.SetActive(true);
            }   
        }
    
        void OnTackledExit(AnimationsFSM self, float time) {
            // Leaving Tackled always restores the head helmet, whichever state comes next.
            helmetOnHead.SetActive(true);
            helmetAnimated.SetActive(false);
        }
    }
    
    protected AnimationsFSM fsm;
    protected bool kicking;

    protected FKGameManager gameManager;
    
    void OnReset()
    {
        // Stops every clip but leaves the machine's state unchanged.
        fsm.PlayerAnim.Stop();
    }

    void OnFinished()
    {
        // Values 0 to 5 select Happy to Happy6. Any other value leaves the current state as it is.
        switch(gameManager.HappyAnimType)
        {
            case 0: fsm.State=State.Happy; break;
            case 1: fsm.State=State.Happy2; break;
            case 2: fsm.State=State.Happy3; break;
            case 3: fsm.State=State.Happy4; break;
            case 4: fsm.State=State.Happy5; break;
            case 5: fsm.State=State.Happy6; break;
        }
    }
    
    void OnHalfTimeCutScene()
    {
        fsm.State=State.HalfTime;
    }
    
    void OnTimeout()
    {
        // Values 0 to 2 select Sad1 to Sad3, and any other value changes nothing. OnNoBalls uses
        // the same mapping.
        switch(gameManager.SadAnimType)
        {
            case 0: fsm.State=State.Sad1; break;
            case 1: fsm.State=State.Sad2; break;
            case 2: fsm.State=State.Sad3; break;
        }
    }

    void OnNoBalls()
    {
        switch(gameManager.SadAnimType)
        {
            case 0: fsm.State=State.Sad1; break;
            case 1: fsm.State=State.Sad2; break;
            case 2: fsm.State=State.Sad3; break;
        }
    }
    
    void OnSetup(StageInfo kStageInfo)
    {
        // Returns to Idle and clears any kick not yet handled, so Idle does not play the post-kick
        // lookGoal.
        fsm.State=State.Idle;
        kicking = false;
    }
    
    void OnKick()
    {
        // Idle picks up the flag on its next tick. The hit effect spawns at a height of 0.275.
        kicking = true;
        Vector3 position = gameObject.transform.position;
        position.y = 0.275f;
        AddBallHitEffect(position);
    }
    
    void OnPrepareFirstShot()
    {
        fsm.State=State.Prepare;
    }
    
    void OnPlayerTackled()
    {
        fsm.State=State.Tackled;
    }

    void OnLevelStarted()
    {
        OnStart();
    }

    void Awake()
    {
    }
    
    void OnStart()
    {
        // animation is the legacy Component property that returns this object's Animation
        // component.
        fsm = new AnimationsFSM(this, animation);
        
        fsm.helmetAnimated=helmetAnimated;
        fsm.helmetOnHead=helmetOnHead;

        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
    }
    
    void Update()
    {
        // Process FSMs that need to be explicitly updated
        if(fsm!=null)
        {
            fsm.Update();
        }
    }
    
    
    void OnEnable()
    {
        // Keeps the animated helmet hidden until a tackle shows it.
        if(helmetAnimated!=null)
        {
            helmetAnimated.SetActive(false);
        }
    }
    
    public void AddBallReadyEffect(Vector3 position)
    {
        // Each call creates a new instance and schedules its destruction 5.5 seconds later, so
        // repeated calls can overlap.
        GameObject effect = Instantiate(fxBallReadyEffect) as GameObject;
        Transform tran = effect.transform;
        tran.position = position;
        
        Destroy(tran.gameObject, 5.5f);
    }
    
    public void AddBallHitEffect(Vector3 position)
    {
        GameObject effect = Instantiate(fxBallHitEffect) as GameObject;
        Transform tran = effect.transform;
        tran.position = position;
        
        Destroy(tran.gameObject, 5.5f);
    }
}
