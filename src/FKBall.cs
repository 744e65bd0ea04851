/*
 * Drives one ball through a kick: OnSetup places and freezes it, OnKick releases it with an
 * impulse plus a force spread over later physics steps, and FixedUpdate sweeps its path for
 * targets and decides when it has stopped. Most entry points are Unity messages received by name
 * (OnSetup, OnKick, OnReset and others). Results go out the same way, as LevelRoot broadcasts or
 * SendMessage calls to the managers. lastKickTime doubles as the in-flight flag: -1 means no kick
 * is live, and FixedUpdate sets it back to -1 when the ball stops. hitType, hasHitTarget and
 * commented keep Update and FixedUpdate from classifying the same kick again.
 */
using UnityEngine;

public class FKBall : MonoBehaviour

{
	/// <summary>
	/// Particle prefab that StartFireEffect instantiates on first use and reuses afterwards.
	/// </summary>
	public GameObject fxFireEffect;
	/// <summary>
	/// Clip played in a loop by the audio source created in Awake.
	/// </summary>
	public AudioClip kickFiredSnd;
	/// <summary>
	/// Layer bits for Targets, balloon and balloonPlayer, built in Start and used to filter the
	/// sweep in FixedUpdate.
	/// </summary>
	protected int targetsMask;
	/// <summary>
	/// Ball position at the end of the previous physics step; the sweep runs from here to the
	/// current position.
	/// </summary>
	protected Vector3 prevPos = new Vector3();
	/// <summary>
	/// Set once a target or back plane is hit; it stops further sweeps until OnSetup clears it.
	/// </summary>
	protected bool hasHitTarget;
	protected HitTypes hitType = HitTypes.nothing;
	
	
	protected FKGameManager gameManager;
	
	/// <summary>
	/// Set by AddCommentary so Update classifies a miss only once per kick.
	/// </summary>
	protected bool commented;
	protected bool onGround;
	protected TrailRenderer trailRenderer;
	protected FKSoundsManager soundsManager;
	protected StageInfo stageInfo;
	protected ParticleSystem fireEffect;
	protected AudioSource fireSource;
	protected GameObject door;
	protected Vector3 shootDir;
	
	/// <summary>
	/// Payload sent with the OnCollision message to the object that was hit; the flags tell which
	/// kind of hit it was.
	/// </summary>
	public class BallCollisionData
	{
		public RaycastHit hit;
		public bool perfect;
		public bool bonus;
		public bool background;
	}
	
	/// <summary>
	/// Broadcast payload for OnKick, which reads power, windForce and shootDir from it.
	/// </summary>
	public class KickData
	{
		public float angle;
		public float power;
		public Vector3 windForce;
		public Vector3 shootDir;
	}
	
	
	/// <summary>
	/// Time of the last kick on the TimeManager master clock, or -1 while no kick is in flight.
	/// </summary>
	protected float lastKickTime = -1;
	public enum HitTypes
	{
		nothing = 0,
		target,
		backPlane,
		balloonPlayer
	}
	
	public HitTypes HitType { get  { return hitType; }  set { hitType = value; } }

	/// <summary>
	/// True whenever no kick is live: before the first kick and after FixedUpdate has declared the
	/// ball stopped.
	/// </summary>
	public bool IsGrounded
	{
		get
		{
			return lastKickTime < 0.0f;
		}
	}

	/// <summary>
	/// Elevation in degrees added to the shot direction, and the scale that kick power multiplies.
	/// </summary>
	protected float shootAngle = 45f;
	protected float shootMagnitude = 155;

	/// <summary>
	/// Waits 80 frames, then broadcasts a half-power, windless kick along the camera's shoot
	/// direction.
	/// </summary>
	System.Collections.IEnumerator TestKick()
	{
		for(int i=0; i<80; i++)
			yield return new WaitForEndOfFrame();

		FKBall.KickData testKick = new FKBall.KickData();
		testKick.power = 0.5f;
		testKick.angle = 0;
		testKick.windForce = new Vector3(0,0,0);
		testKick.shootDir = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraStates>().ShootDir;
		LevelRoot.Instance.BroadcastMessage("OnKick", testKick);
	}

	/// <summary>
	/// Places the ball at the player's spot, 0.17 above the ground, frozen and without collision
	/// until kicked, and clears the per-kick flags. Its forward axis faces the door horizontally,
	/// and FixedUpdate pushes at a point behind the ball along that axis. The door is looked up in
	/// Awake, so this message has to arrive after Awake.
	/// </summary>
	void OnSetup(StageInfo kStageInfo)
	{
		stageInfo = kStageInfo;
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		collider.enabled = false;
		transform.position = new Vector3(kStageInfo.PlayerPosition.x, 0.17f, kStageInfo.PlayerPosition.z);
		Vector3 doorDir = door.transform.position - transform.position;
		doorDir.y = 0;
		Quaternion parallelDir = Quaternion.LookRotation(doorDir);
		transform.rotation = parallelDir;
		prevPos = transform.position;
		hasHitTarget = false;
		hitType = HitTypes.nothing;
		lastKickTime = -1;
		commented = false;
		onGround = false;
		trailRenderer.enabled = false;
		this.renderer.enabled = true;
		this.renderer.castShadows = true;
		
		// A combo above 3 starts the ball burning, and a burning ball pops balloons instead of
		// bouncing off them.
		if (gameManager.ComboCounter > 3)
		{ 
			StartFireEffect();
		}
		else
		{
			ClearFireEffect();
		}
	}
	
	/// <summary>
	/// Hides and freezes the ball without clearing the per-kick flags; OnSetup restores them.
	/// </summary>
	void OnReset () {

		this.collider.enabled = false;
		this.renderer.enabled = false;
		this.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		
		
	}

	protected UnityEngine.Vector3 kickForce;

	/// <summary>
	/// The delayed part of the kick is applied while currentFrameForce counts from 0 to 15, which
	/// is 16 physics steps; -1 means idle.
	/// </summary>
	protected int totFrameToAppyForce = 15;
	protected int currentFrameForce = -1;

	/// <summary>
	/// Splits the kick: 35% goes out at once as an impulse, and 65% becomes a force held over the
	/// following steps.
	/// </summary>
	void OnKick(KickData kickData)	//Shooting
	{
		soundsManager.SendMessage("PlayKickBall");

		trailRenderer.enabled = true;
		rigidbody.constraints = RigidbodyConstraints.None;
		collider.enabled = true;
		
		constantForce.force = kickData.windForce;
		
		Vector3 shootDir = kickData.shootDir;
		
		// The axis Cross(dir, up) is horizontal and perpendicular to the shot, so this lifts the
		// direction by 45 degrees; forward gives an axis of -X and a result of about (0, 0.71,
		// 0.71).
		shootDir =  Quaternion.AngleAxis(shootAngle, Vector3.Cross(shootDir, Vector3.up) ) * shootDir.normalized;
		
		// Example: power 0.5 gives a vector of length 0.5 * 155 = 77.5.
		shootDir *= kickData.power * shootMagnitude;
		
		rigidbody.AddForce(shootDir * 0.35f, ForceMode.Impulse);
		
		// The force is sized so that 15 steps of Time.fixedDeltaTime add up to the remaining 65%;
		// for length 77.5 that is 50.375 / (fixedDeltaTime * 15).
		kickForce = shootDir  * 0.65f / (Time.fixedDeltaTime * totFrameToAppyForce);
		
		currentFrameForce = 0;
		
		
		// Starts the clock that the 0.8 s and 1 s checks in Update and FixedUpdate measure
		// against.
		lastKickTime = TimeManager.Instance.MasterSource.TotalTime;
		
		this.renderer.castShadows = false;
	}

	/// <summary>
	/// The fire audio source is added here so it exists before any OnSetup calls StartFireEffect.
	/// </summary>
	void Awake()
	{
		door = GameObject.FindGameObjectWithTag("Door");
		trailRenderer = gameObject.GetComponent<TrailRenderer>();
		fireSource = gameObject.AddComponent<AudioSource>();
		fireSource.playOnAwake = false;
		fireSource.volume = 1;
		fireSource.loop = true;
		fireSource.clip = kickFiredSnd;
	}
	
	/// <summary>
	/// Only hides the ball and disables its collider; the rigidbody constraints stay as they are.
	/// </summary>
	void FreezeAll()
	{
		this.renderer.enabled = false;
		this.collider.enabled = false;
	}
	void FirstBallReady()
	{
		this.renderer.enabled = true;
	}
	
	void OnPrepareFirstShot()
	{
		this.renderer.enabled = false;
	}
	
	void Start()
	{
		// Combines the three layer bits so one sweep tests all of them.
		targetsMask = (1<<LayerMask.NameToLayer("Targets")) 
					  | (1<<LayerMask.NameToLayer("balloon")) 
					  | (1<<LayerMask.NameToLayer("balloonPlayer"));

		gameManager = GameObject.Find("Managers").GetComponentInChildren<FKGameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKSoundsManager>();
		prevPos = transform.position;
	}

	/// <summary>
	/// Judges misses each frame, but only while a kick is live and nothing has been hit or
	/// commented yet.
	/// </summary>
	void Update()
	{
		if (fireEffect != null && fireEffect.isPlaying)
		{
			fireEffect.transform.position = transform.position;
		}
		if (lastKickTime < 0.0f || hitType != HitTypes.nothing || commented)
		{
			return;
		}
		// Once the ball is more than 0.6 past the door's x toward negative x, its z decides the
		// miss: beyond ±9 is wide, beyond ±3.5 is left or right, and anything else counts as
		// short. For example, z = 5 gives missRight and z = -12 gives missWideLeft.
		float doorX = door.transform.position.x;
		if (transform.position.x < doorX - 0.6f)
		{
			if (transform.position.z > 3.5)
			{
				if (transform.position.z > 9)
				{
					AddCommentary(BallCommentType.missWideRight);
				}
				else
				{
					AddCommentary(BallCommentType.missRight);
				}
			}
			else if (transform.position.z < -3.5)
			{
				if (transform.position.z < -9)
				{
					AddCommentary(BallCommentType.missWideLeft);
				}
				else
				{
					AddCommentary(BallCommentType.missLeft);
				}
			}
			else
			{
				AddCommentary(BallCommentType.tooShort);
			}
			return;
		}
		else
		{
			// Before the ball reaches the door, it is called short if it is still below height 1
			// after 0.8 s.
			float totalTime = TimeManager.Instance.MasterSource.TotalTime;
			if (totalTime - lastKickTime > 0.8f)
			{
				if (transform.position.y < 1)
				{
					AddCommentary(BallCommentType.tooShort);
				}
			}
		}
	}
	
	/// <summary>
	/// Creates the fire particles on first use, then restarts them together with the looping fire
	/// sound.
	/// </summary>
	public void StartFireEffect()
	{
		if (fireEffect == null)
		{
			fireEffect = (Instantiate(fxFireEffect) as GameObject).GetComponent<ParticleSystem>();
		}
		fireEffect.Play();
		SoundsManager.Instance.PlaySource(fireSource);
    }
	
	public void StopFireEffect()
	{
		if (fireEffect == null)
		{
			return;
		}
		fireEffect.Stop();
		fireSource.Stop();
    }
	
	/// <summary>
	/// Unlike StopFireEffect, this also removes particles already emitted.
	/// </summary>
	public void ClearFireEffect()
	{
		if (fireEffect == null)
		{
			return;
		}
		fireEffect.Stop();
		fireEffect.Clear();
		fireSource.Stop();
    }
    
	public enum BallCommentType
	{
		hitTarget = 0,
		hitBackPlane,
		hitPost,
		missLeft,
		missRight,
		missWideLeft,
		missWideRight,
		tooShort
	};
	
	/// <summary>
	/// Marks the kick as commented, then turns the result into a sound or a broadcast; target and
	/// back-plane hits are only logged.
	/// </summary>
	private void AddCommentary(BallCommentType commentType)
	{
		commented = true;
		Debug.Log("comment type"+commentType);
		switch (commentType)
		{
			case BallCommentType.hitTarget:
				break;
			case BallCommentType.hitBackPlane:
				break;
			case BallCommentType.hitPost:
				soundsManager.SendMessage("PlayCrowdBallOut");
				break;
			case BallCommentType.missLeft:
				LevelRoot.Instance.BroadcastMessage("OnMissed");
				break;
			case BallCommentType.missRight:
				LevelRoot.Instance.BroadcastMessage("OnMissed");
				break;
			case BallCommentType.missWideLeft:
				LevelRoot.Instance.BroadcastMessage("OnMissed");
				break;
			case BallCommentType.missWideRight:
				LevelRoot.Instance.BroadcastMessage("OnMissed");
				break;
			case BallCommentType.tooShort:
				LevelRoot.Instance.BroadcastMessage("OnMissedShort");
				break;
		}
		
	}
	
	public GameObject fxPerfectExplosion;
	/// <summary>
	/// Each explosion is spawned at the given point and destroyed after 5.5 s.
	/// </summary>
	public void AddPerfectExplosion(Vector3 position)
	{
		Transform fxPerfectHitTransform = (Instantiate(fxPerfectExplosion) as GameObject).transform;
		fxPerfectHitTransform.position = position;
		GameObject.Destroy( fxPerfectHitTransform.gameObject, 5.5f);
	}
	
	public GameObject fxBackExplosion;
	public void AddBackExplosion(Vector3 position)
	{
		Transform fxBackHitTransform = (Instantiate(fxBackExplosion) as GameObject).transform;
		fxBackHitTransform.position = position;
		GameObject.Destroy( fxBackHitTransform.gameObject, 5.5f);
	}
	
	public GameObject fxGoodExplosion;
	public void AddGoodExplosion(Vector3 position)
	{
		Transform fxGoodHitTransform = (Instantiate(fxGoodExplosion) as GameObject).transform;
		fxGoodHitTransform.position = position;
		GameObject.Destroy( fxGoodHitTransform.gameObject, 5.5f);
	}

	/// <summary>
	/// Classifies every hit of one sweep, then acts on the strongest result in this order: player
	/// balloon, target, back plane, balloon. Bonus objects get OnCollision right away, inside the
	/// loop. A later hit of the same kind overwrites an earlier one, so the last target in the
	/// array is the one scored.
	/// </summary>
	void OnTargetCollision(RaycastHit[] hits)
	{
		BallCollisionData data = new BallCollisionData();

		RaycastHit backPlaneHit = new RaycastHit();
		RaycastHit targetHit = new RaycastHit();
		bool target = false;
		bool backplane = false;
		bool balloon = false;
		bool balloonPlayer = false;

		foreach (RaycastHit hit in hits)
		{
			if(hit.collider.gameObject.CompareTag("balloonPlayer"))
			{
				balloonPlayer = true;
			}
			else if(hit.collider.name.Equals("baloon"))
			{
				balloon = true;
			}
			else if(hit.collider.name.Contains("Bonus"))
			{
				data.hit = hit;
				data.bonus = true;
				hit.collider.gameObject.SendMessage("OnCollision", data);
			}
			else if(hit.collider.name.Contains("BackTargetPlane"))
			{
				backplane = true;
				backPlaneHit = hit;
				data.hit = backPlaneHit;
				data.background = true;
			}
			else
			{
				target = true;
				targetHit = hit;
			}
		}
		
		if(balloonPlayer)
		{
			// Stops the ball dead; hasHitTarget stays false, so later sweeps can still report
			// hits.
			hitType = HitTypes.balloonPlayer;

			rigidbody.velocity = Vector3.zero;
			LevelRoot.Instance.BroadcastMessage("OnBalloonPlayerHit",SendMessageOptions.DontRequireReceiver);
		}
		else if(target || backplane)
		{

			if(target)
			{	
				// A hit is perfect if it lies within a radius of the target's centre, measured in
				// y and z only: 1 for FULL, 1.5 for HALF, 2 for QUART. For example, a hit 1.2 away
				// is perfect on HALF but only good on FULL. Any other type is never perfect.
				bool perfect = false;
				FKTarget targetScript = targetHit.collider.gameObject.GetComponent<FKTarget>();
				Vector3 distance = targetScript.gameObject.transform.position - targetHit.point;
				distance.x = 0;
				
				float magnitude = distance.magnitude;
				if (targetScript.targetType == StageInfo.TargetShapeType.FULL)
				{
	                perfect = (magnitude <= 1f);
				}
				else if (targetScript.targetType == StageInfo.TargetShapeType.HALF)
				{
					perfect = (magnitude <= 1.5f);
				}
				else if (targetScript.targetType == StageInfo.TargetShapeType.QUART)
				{
					perfect = (magnitude <= 2f);
				}
				hitType = HitTypes.target;
				if (perfect)
				{
					AddPerfectExplosion(targetHit.point);
				}
				else
				{
					AddGoodExplosion(targetHit.point);
				}
				LevelRoot.Instance.BroadcastMessage("OnTargetHit", perfect, SendMessageOptions.DontRequireReceiver);
				
				data.hit = targetHit;
				data.perfect = perfect;
				
				targetHit.collider.gameObject.SendMessage("OnCollision", data);
			}
			else
			{
				hitType = HitTypes.backPlane;
				
				AddBackExplosion(backPlaneHit.point);
				LevelRoot.Instance.BroadcastMessage("OnBackPlaneHit",SendMessageOptions.DontRequireReceiver);
				
				backPlaneHit.collider.gameObject.SendMessage("OnCollision", data);
			}
			
			// Halves the speed and, through hasHitTarget, stops further sweeps for this kick.
			rigidbody.velocity = rigidbody.velocity * 0.5f;
			
			hasHitTarget = true;
		}
		else if( balloon )
		{
			// A burning ball pops the balloon and keeps its speed; otherwise the ball rebounds at
			// 15% of its speed.
			if( fireEffect != null && fireEffect.isPlaying)
			{
				soundsManager.PlayBalloonExplosionSnd(); //BALLOON EXPLODE SOUND
				LevelRoot.Instance.BroadcastMessage("OnBalloonHit",SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				rigidbody.velocity = -rigidbody.velocity * 0.15f;
			
				soundsManager.PlayBalloonBouncingSnd(); //BALLOON ELASTIC SOUND
			}
		}
	}
	
	
	
	/// <summary>
	/// A pole plays a sound on every contact, but it counts as a post commentary only after the
	/// ball has already hit something.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if ( collision.collider.name.Contains("Pole"))
		{
			soundsManager.SendMessage("PlayPost");
			if (hitType != HitTypes.nothing)
			{
				AddCommentary(BallCommentType.hitPost);
			}
		}
		
	}

	/// <summary>
	/// Nothing runs while the game is paused, not even the prevPos update.
	/// </summary>
	void FixedUpdate () 
	{
		if( gameManager.GameState == FKGameManager.GameStates.PAUSED)
			return;

		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		if(currentFrameForce >= 0)
		{
			// Pushes at a point 0.05 behind the centre along the ball's forward axis, which can
			// also add spin; the counter returns to -1 after its 16th step.
			rigidbody.AddForceAtPosition( kickForce, transform.TransformPoint(Vector3.forward*-0.05f), ForceMode.Force);
			currentFrameForce++;
			
			if(currentFrameForce > totFrameToAppyForce)
			{
				currentFrameForce = -1;
			}
		}
		if (!hasHitTarget)
		{
			RaycastHit[] hits;
			Vector3 pos = transform.position;
			Vector3 distance = pos - prevPos;
			float magnitude = distance.magnitude;
			float radius = 0.16f;
			// Sweeps a sphere of radius 0.16 along this step's movement, which catches targets
			// crossed between two steps.
			hits = Physics.SphereCastAll(prevPos, radius, distance, magnitude, targetsMask);
			if (hits.Length > 0)
			{
				OnTargetCollision(hits);
			}
			
		}
		
		// After 0.8 s, a ball below height 0.5 has its wind force switched off.
		if (totalTime - lastKickTime > 0.8f && lastKickTime > 0.0f)
		{
			if (transform.position.y < 0.5f)
			{
				constantForce.force *= 0.0f;
				onGround = true;
			}
		}
		
		// After 1 s, a slow ball (speed 0.5 or less) or a low one (below 0.6) ends the kick. The
		// manager is told the ball stopped, and also that it was lost when nothing was hit.
		// Resetting lastKickTime keeps these checks from firing again.
		if(lastKickTime > 0.0f && totalTime - lastKickTime > 1)
		{
			if (rigidbody.velocity.magnitude <= 0.5f || transform.position.y < 0.6f)
			{
				gameManager.SendMessage("OnBallStopped");
				
				lastKickTime = -1;
				if (hitType == HitTypes.nothing)
				{
					gameManager.SendMessage("OnBallLost");
				}
			}
		}
		// This must stay last so the next sweep starts where this step ended.
		prevPos = transform.position;
	}
}
