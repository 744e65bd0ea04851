/*
 * Positions a target shape on the door from stage data, spins its texture while active, and breaks
 * it into pieces when the ball hits. Awake indexes the child pieces by the number after the last
 * underscore in their names, records their rest transforms, and sorts them into "good" and
 * "perfect" lists. OnSetup places and rotates the matching target and parks the others at y=-50;
 * BACKGROUND is always placed. OnCollision hides the mesh and gives pieces rigidbodies with an
 * outward push, while ResetPieces and OnReset restore the recorded transforms. StartActivation
 * begins a staggered scale-and-tint sequence that then hands over to a fade.
 */
using UnityEngine;
using System.Collections.Generic;

using DALTETEC.Math;
using DALTETEC.Utils;
using DALTETEC.Game;
using DALTETEC.UI;

public class FKTarget : MonoBehaviour {

    public Transform bonusAnchor;
	public StageInfo.TargetShapeType targetType;
	
	public Vector3[] positions;
    protected int nextPosIndex = -1;
    
    [HideInInspector]
    public GameObject pieces;
    /// <summary>
    /// Rest transform per piece, indexed by the name number minus one, used to put pieces back
    /// after they fly off.
    /// </summary>
    protected DALTETECMatrix4x4[] piecesTransforms;

    protected float startTime;
    protected int posIndex;
    
    protected FKGameManager gameManager;
    protected FKBonusManager bonusManager;
    
    protected bool activated;
    protected float speed;
    
    public float textureRotationSpeed = 90f;
    
    protected GameObject[] piecesRef;
    protected List<GameObject> perfectPiecesRef;
    protected List<GameObject> goodPiecesRef;
    
    protected bool activatingPieces;
    protected bool fadingPieces;
    /// <summary>
    /// Per-piece start time and duration, filled first for activation and then overwritten for
    /// fading.
    /// </summary>
    protected float[] activationTimes, durations;
    
    /// <summary>
    /// Accumulated texture rotation, reset to zero on each activation.
    /// </summary>
    protected float shiftValue;
    
    private float doorWidth;
    private float doorHeight;
    private Vector3 doorPos;
	
	void StartActivation() {
		
		shiftValue = 0f;
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		float n = piecesRef.Length;
		for (int i = 0; i < piecesRef.Length; i++) {
			
			// Pieces start at zero scale with a fully transparent tint and unrotated texture, so
			// they stay invisible until their start time.
			piecesRef[i].transform.localScale = Vector3.zero;
			piecesRef[i].renderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
			piecesRef[i].renderer.material.SetMatrix("_Transform", Matrix4x4.identity); 
			
			// The fraction runs from 0 up to just under 1 over the pieces. The start delay grows
			// from 0 toward n*0.05 s and the duration shrinks from 0.5 toward 0.15 s, so later
			// pieces start later and grow faster.
			float index = (float) i / (float) n;
			
			activationTimes[i] = t + DALTETECEasing.EaseNone(index, 0f, n * 0.05f, 1f);
			durations[i] = DALTETECEasing.EaseNone(index, 0.5f, -0.35f, 1f);
		}
		
		renderer.material.SetColor("_TintColor", new Color(0f, 0f, 0f, 0f));
		renderer.material.SetMatrix("_Transform", Matrix4x4.identity); 
		
		activatingPieces = true;
	}
	
	void StartFading() {
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		for (int i = 0; i < piecesRef.Length; i++) {
			
			activationTimes[i] = t;
			durations[i] = 0.5f;
		}
		
		fadingPieces = true;
	}
	
	void ActivatePieces() {
		
		if (!activatingPieces) {
			return;
		}
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		
		int i = 0;
		int n = durations.Length;
		int finishedCount = 0;
		for (; i < n; i++) {
			
			float elapsedTime = t - activationTimes[i];
			// Pieces whose start time has not come are skipped and are not counted as finished.
			if (elapsedTime < 0) {
				continue;
			}
			
			// Normalised progress is clamped to 0..1 for the easing, but the raw value decides
			// completion.
			elapsedTime = elapsedTime / durations[i];
			
			float scale = DALTETECEasing.EaseInOutCubic(Mathf.Clamp01(elapsedTime), 0f, 1f, 1f);
			piecesRef[i].transform.localScale = new Vector3(scale, scale, scale);
			
			// Pieces end at a tint of 3 in every channel, the value the fade starts from.
			scale = scale * 3f;
			piecesRef[i].renderer.material.SetColor("_TintColor", new Color(scale, scale, scale, scale));
			
			if (elapsedTime >= 1f) {
				finishedCount += 1;
			}
	    }
		
		// Activation ends only when every piece has reached progress 1; fading then starts for all
		// pieces at once, and the end message needs no receiver.
		if (n == finishedCount) {
			
			activatingPieces = false;
			StartFading();

            gameObject.SendMessage("OnActivationEnded", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void FadePieces()
	{
		if (!fadingPieces) {
			return;
		}
		
		float t = TimeManager.Instance.MasterSource.TotalTime;
		
		int i = 0;
		int n = durations.Length;
		int finishedCount = 0;
		for (; i < n; i++) {
			
			float elapsedTime = t - activationTimes[i];
			if (elapsedTime < 0f) {
				continue;
			}
			
			elapsedTime = elapsedTime / durations[i];
			
			// The tint eases out from 3 down to 0.7 (3 - 2.3) over each piece's 0.5 s.
			float alpha = DALTETECEasing.EaseOutQuad(Mathf.Clamp01(elapsedTime), 3f, -2.3f, 1f);
			piecesRef[i].renderer.material.SetColor("_TintColor", new Color(alpha, alpha, alpha, alpha));
			if (elapsedTime >= 1f) {
				finishedCount += 1;
			}
		}
		
		if (n == finishedCount) {
			fadingPieces = false;
		}
	}
	
	void ShiftTexture(float dt)
	{
		switch (targetType) {
		
		case StageInfo.TargetShapeType.QUART:
		case StageInfo.TargetShapeType.HALF:
		case StageInfo.TargetShapeType.FULL:
			
			// shiftValue grows by textureRotationSpeed per unit of master delta time. It is
			// applied to every piece and to the target itself as a rotation about the texture
			// centre (0.5, 0.5); other shapes are left unchanged.
			shiftValue += dt * textureRotationSpeed;
			
			foreach (GameObject pieceRef in piecesRef) {
				pieceRef.renderer.material.SetMatrix("_Transform", Overlay.RotateAroundPivot(shiftValue, new Vector2(.5f, .5f)));
			}
			
			renderer.material.SetMatrix("_Transform", Overlay.RotateAroundPivot(shiftValue, new Vector2(.5f, .5f)));
			
			break;
			
		default:
			break;
		}
	}

	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
	}
	
	void ResetPieces() {
		
		for (int i = 0; i < pieces.transform.childCount; i++) {
			Transform child = pieces.transform.GetChild(i);
			
			// Piece names must end in "_N" with N counting from 1, so "piece_3" maps to index 2. A
			// name without a numeric suffix throws in int.Parse, and a number beyond the child
			// count throws on the array index.
			int k = int.Parse(child.name.Substring(child.name.LastIndexOf('_') + 1)) - 1;
			
	        Destroy(child.gameObject.rigidbody);
			
			child.localPosition = piecesTransforms[k].position;
			child.localRotation = piecesTransforms[k].rotation;
		}
		
		// Pieces stay hidden until a collision shows them.
		pieces.SetActive(false);
	}
	
	void OnSetup(StageInfo kStageInfo) {
		
		// BACKGROUND ignores the stage's target type and is always reset and shown at the door
		// position.
		if (targetType == StageInfo.TargetShapeType.BACKGROUND) {
			ResetPieces();
			
			GetComponent<MeshRenderer>().enabled = true;
			
			this.transform.position = doorPos;
			
		} else if (kStageInfo.TargetType == targetType)
        {
			ResetPieces();
			
            GetComponent<MeshRenderer>().enabled = true;
			
		    // Same door mapping as the bonus anchor, but 0.1 in front instead of 0.45. Example:
		    // TargetPosition (0.5, 1) lands at doorPos + (0.1, 0, 0).
		    this.transform.position = doorPos + new Vector3(0, (1f - kStageInfo.TargetPosition.y)
		        * doorHeight, (kStageInfo.TargetPosition.x - 0.5f)
		        * doorWidth) + Vector3.right * .1f;
		
		    speed = 0;
		    
		    activated = true;
		    
		    // The Rotate calls below build on the identity.
		    transform.rotation = Quaternion.identity;
		    // Only exact corner values choose a rotation: (1,0) gives -90, (0,0) gives 180 and
		    // (0,1) gives 90 about x. (1,1) and every other position keep the identity.
		    if (targetType == StageInfo.TargetShapeType.FULL)
		    {
				
		        if (kStageInfo.TargetPosition.x == 1f && kStageInfo.TargetPosition.y == 0f)
		        {
		            transform.Rotate(-90, 0, 0);
		        }
		        else if (kStageInfo.TargetPosition.x == 0f && kStageInfo.TargetPosition.y == 0f)
		        {
		            transform.Rotate(180, 0, 0);
		        }
		        else if (kStageInfo.TargetPosition.x == 0f && kStageInfo.TargetPosition.y == 1f)
		        {
		            transform.Rotate(90, 0, 0);;
		        }
				
		    } else if (targetType == StageInfo.TargetShapeType.HALF)
		    {
				// A y of 0 turns the shape 180 about z, and a y of 1 keeps the identity. Any other
				// y turns it 270 about x when x is above 0.5 and -270 otherwise.
				bool check = false;
		        if (kStageInfo.TargetPosition.y == 0f)
		        {
					check = true;
		            transform.Rotate(0, 0, -180);
		        }
		        if (kStageInfo.TargetPosition.y == 1f)
		        {
					check = true;
		            transform.Rotate(0, 0, 0);
		        }
				if (!check)
				{
			        if (kStageInfo.TargetPosition.x > 0.5f)
			        {
			            transform.Rotate(270, 0, 0);
			        }
			        else
			        {
			            transform.Rotate(-270, 0, 0);
			        }
				
				}
		    }
        } else
		{
		    // Non-matching targets are parked at y=-50 and deactivated, which stops texture
		    // spinning and makes SetBonusAnchorPos ignore them.
		    this.transform.position = new Vector3(0, -50, 0);
		    activated = false;
			pieces.SetActive(false);
			
		    GetComponent<MeshRenderer>().enabled = false;
		}
	}

    void OnBackPlaneHit()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    void OnTargetHit()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

    void OnCollision(FKBall.BallCollisionData ballCollisionData)
    {
		RaycastHit hit = ballCollisionData.hit;
		
		GetComponent<MeshRenderer>().enabled = false;
		pieces.SetActive(true);
		
		if (targetType == StageInfo.TargetShapeType.BACKGROUND) {
			// background activation
			
			for (int i = 0; i < pieces.transform.childCount; i++) {
				
				GameObject obj = pieces.transform.GetChild(i).gameObject;
				
				// Rigidbodies are added on each hit and removed again by ResetPieces or OnReset.
				obj.AddComponent<Rigidbody>();
				obj.rigidbody.mass = Random.Range(5f, 15f);
				obj.rigidbody.inertiaTensor = new Vector3(1f, 1f, 2f) * obj.rigidbody.mass * .5f;
				
				// The force points away from a spot 0.25 right of the hit point and falls linearly
				// from 3900 at distance 0 to nothing at 20 units or more. Example: a piece 5 units
				// away gets 3900*15/20 = 2925 along the unit direction.
				Vector3 val = hit.point + Vector3.right * .25f - obj.rigidbody.position;
		        float mag = val.magnitude;
		        float val2 = 1f / mag;
		        Vector3 dir = -val * val2;
		        Vector3 centre = hit.point;
		        dir *= 3900 * Mathf.Max(0, 20 - mag) / 20;
		        
		        obj.rigidbody.AddForceAtPosition(dir, centre);
			}
			
		} else {
			
			List<GameObject> activateList, guidanceList;
			// A perfect hit launches the "perfect" pieces and hides the "good" ones; any other hit
			// does the reverse. Pieces in neither list are left as they are.
			if (ballCollisionData.perfect) {
				activateList = perfectPiecesRef;
				guidanceList = goodPiecesRef;
			} else {
				activateList = goodPiecesRef;
				guidanceList = perfectPiecesRef;
			}
			
			for (int i = 0; i < activateList.Count; i++) {
				
				activateList[i].SetActive(true);
				
				GameObject obj = activateList[i];
				
				obj.AddComponent<Rigidbody>();
				obj.rigidbody.mass = Random.Range(5f, 15f);
				obj.rigidbody.inertiaTensor = new Vector3(1f, 1f, 2f) * obj.rigidbody.mass * .5f;
				
				Vector3 val = hit.point + Vector3.right * .25f - obj.rigidbody.position;
		        float mag = val.magnitude;
		        float val2 = 1f / mag;
		        Vector3 dir = -val * val2;
		        Vector3 centre = hit.point;
		        dir *= 3900 * Mathf.Max(0, 20 - mag) / 20;
				
		        obj.rigidbody.AddForceAtPosition(dir, centre);
			}
			
			for (int i = 0; i < guidanceList.Count; i++) {
				guidanceList[i].SetActive(false);
			}
		}
    }
    
    void SetBonusAnchorPos(Vector3 pos)
    {
        // Only a target with activated set, which OnSetup sets for the one matching the stage,
        // stores the broadcast position in the shared bonus manager.
        if (activated)
        {
            bonusManager.BonusAnchorPos = pos;
        }
    }
	
	void FreezeAll()
	{
		this.transform.position = new Vector3(0, -50, 0);
	}
	
	/// <summary>
	/// Unlike ResetPieces, this leaves the pieces active and checks for a rigidbody before
	/// destroying it.
	/// </summary>
	void OnReset() {
		this.transform.position = new Vector3(0, -50, 0);
		activated = false;
		
		pieces.SetActive(true);
		for (int i = 0; i < pieces.transform.childCount; i++) {
			
			Transform child = pieces.transform.GetChild(i);
			if (child.gameObject.rigidbody != null) {
	        	Destroy(child.gameObject.rigidbody);
			}
			
			int k = int.Parse(child.name.Substring(child.name.LastIndexOf('_') + 1)) - 1;
			
			child.localPosition = piecesTransforms[k].position;
			child.localRotation = piecesTransforms[k].rotation;
		}
	}
	
	void Awake()
	{
		bonusManager = GameObject.FindGameObjectWithTag("BonusManager").GetComponent<FKBonusManager>();
		
		GameObject door = GameObject.FindGameObjectWithTag("backgroundDoor");
		doorWidth = door.collider.bounds.size.z;
		doorHeight = door.collider.bounds.size.y;
		GameObject posDoor = GameObject.FindGameObjectWithTag("Door");
		doorPos = posDoor.transform.position;
		
		// Without pieces the piece arrays and lists stay null, so the piece-handling methods need
		// pieces assigned.
		if (pieces == null) {
			return;	
		}
		
		piecesTransforms = new DALTETECMatrix4x4[pieces.transform.childCount];
		piecesRef = new GameObject[pieces.transform.childCount];
		activationTimes = new float[piecesRef.Length];
		durations = new float[piecesRef.Length];
		perfectPiecesRef = new List<GameObject>();
		goodPiecesRef = new List<GameObject>();
		
		for (int i = 0; i < pieces.transform.childCount; i++) {
			
			Transform child = pieces.transform.GetChild(i);
			
			int k = int.Parse(child.name.Substring(child.name.LastIndexOf('_') + 1)) - 1;
			
	        piecesTransforms[k] = DALTETECMatrix4x4.TRS(child.localPosition, child.localRotation, Vector3.one);
			piecesRef[k] = child.gameObject;
			
			// "good" is tested first, so a name containing both words counts as good.
			if (child.name.Contains("good")) {
				goodPiecesRef.Add(child.gameObject);
			} else if (child.name.Contains("perfect")) {
				perfectPiecesRef.Add(child.gameObject);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Inactive targets skip texture rotation entirely.
		if (!activated) {
			return;
		}

        ShiftTexture(TimeManager.Instance.MasterSource.DeltaTime);
	}
}
