/*
 * Plays the referee's legacy animation clips through a small state machine with Idle, TargetHit
 * and TargetMiss. The machine is built in Start and enters Idle at once, and Update steps it every
 * frame. Idle alternates randomly chosen idle clips with timed variation clips. The private
 * handlers switch the machine to a hit or miss reaction and back to Idle.
 */
using System;
using UnityEngine;
using DALTETEC.Core.FSM;

public class RefereeAnim : MonoBehaviour {

	public enum State
	{
		Void = -1,
		Idle,		
		TargetHit,
		TargetMiss,

	}	

	public RefereeAnim.State FSMState
	{
		get { return fsm.State; }
	}
	
	protected AnimationsFSM fsm;

	protected class AnimationsFSM : FSM.Object<AnimationsFSM, RefereeAnim.State>
	{
		protected RefereeAnim playerAnimComp;
		protected Animation playerAnim;
		protected float stateEnterTime;
		/// <summary>
		/// Always 1 or 2. It selects the idle clip and its _variation clip by name.
		/// </summary>
		protected int currentIdleIdx = 1;

		public AnimationsFSM(RefereeAnim _playerAnimComp, Animation _playerAnim)
		{
			playerAnimComp = _playerAnimComp;
			playerAnim = _playerAnim;

			FSM.Object<AnimationsFSM, RefereeAnim.State>.Function noOP = (  sel, t) => {};
			AddState(RefereeAnim.State.Void, noOP, noOP, noOP);

			AddState(RefereeAnim.State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(RefereeAnim.State.TargetHit, OnTargetHitEnter, OnTargetHitExec, OnTargetHitExit);
            AddState(RefereeAnim.State.TargetMiss, OnTargetMissEnter, OnTargetMissExec, OnTargetMissExit);

			State = RefereeAnim.State.Idle;
		}	

		public Animation PlayerAnim
		{
			get { return playerAnim; }
		}

        //-------IDLE STATE
		private void OnIdleEnter(AnimationsFSM self, float time)
		{			
			// Integer Random.Range excludes its upper bound, so this picks idle1 or idle2. Speed
			// falls between 0.72 and 1.02, and the first variation is due 2 to 7 seconds after the
			// current TotalTime.
			currentIdleIdx = UnityEngine.Random.Range(1,3);
			playerAnim["idle"+currentIdleIdx].speed = 0.72f + UnityEngine.Random.Range(0.0f,0.3f);
			playerAnim.Play("idle"+currentIdleIdx);	
			stateEnterTime = TimeManager.Instance.MasterSource.TotalTime + 1.0f + UnityEngine.Random.Range(1.0f,6.0f);
		}

		private void OnIdleExec(AnimationsFSM self, float time)
		{			
			// Once the deadline passes, the next one is set 6 to 11 seconds ahead and the
			// variation clip crossfades in.
			if (time > stateEnterTime)
			{
				stateEnterTime = TimeManager.Instance.MasterSource.TotalTime + 5.0f + UnityEngine.Random.Range(1.0f,6.0f);
				playerAnim.CrossFade("idle"+currentIdleIdx+"_variation");
			}

			// When the variation ends, its time is reset to 0 so this test does not fire again
			// next frame. A fresh random idle then crossfades in.
			if (playerAnim["idle"+currentIdleIdx+"_variation"].normalizedTime >= 1.0f)
			{
				playerAnim["idle"+currentIdleIdx+"_variation"].normalizedTime = 0;
				currentIdleIdx = UnityEngine.Random.Range(1,3);
				playerAnim["idle"+currentIdleIdx].speed = 0.72f + UnityEngine.Random.Range(0.0f,0.3f);
				playerAnim.CrossFade("idle"+currentIdleIdx);
			}
		}

		private void OnIdleExit(AnimationsFSM self, float time)
		{			
		}

		//-------TARGETMISS STATE

		private void OnTargetMissEnter(AnimationsFSM self, float time)
		{
			playerAnim.CrossFade("targetMiss");
			// Reactions play at a random speed between 0.72 and 1.40. With no exec logic, they
			// hold until another handler changes state.
			playerAnim["targetMiss"].speed = 0.72f + UnityEngine.Random.Range(0.0f,0.68f);
			stateEnterTime = time;	
		}

		private void OnTargetMissExec(AnimationsFSM self, float time)
		{			
		}

		private void OnTargetMissExit(AnimationsFSM self, float time)
		{
		}


		//-------TARGETHIT STATE
		private void OnTargetHitEnter(AnimationsFSM self, float time)
		{
			playerAnim.CrossFade("targetHit");
			playerAnim["targetHit"].speed = 0.72f + UnityEngine.Random.Range(0.0f,0.68f);
			stateEnterTime = time;	
		}

		private void OnTargetHitExec(AnimationsFSM self, float time)
		{			
		}

		private void OnTargetHitExit(AnimationsFSM self, float time)
		{
		}
		
	}

	private void OnSetup(StageInfo kStageInfo)
	{
		fsm.State = RefereeAnim.State.Idle;
	}

	/// <summary>
	/// Any hit, perfect or not, plays the same reaction; both miss handlers below share the miss
	/// reaction.
	/// </summary>
	private void OnTargetHit(bool perfect)
	{        
        fsm.State = RefereeAnim.State.TargetHit;
	}

    private void OnMissed()
    {        
        fsm.State = RefereeAnim.State.TargetMiss;
    }

    private void OnMissedShort()
    {
        fsm.State = RefereeAnim.State.TargetMiss;
    }

    private void OnIdle()
    {
        fsm.State = RefereeAnim.State.Idle;
    }

	void Awake()
	{
	}

	/// <summary>
	/// The handlers would find fsm unset if a message arrived before Start. Update has no null
	/// check because it relies on Start having run.
	/// </summary>
	void Start()
	{
		Animation anim = animation;
		fsm = new AnimationsFSM(this, anim);
	}

	void Update()
	{
		fsm.Update();
	}
}
