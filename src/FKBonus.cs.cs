/*
 * Places one bonus pickup on the door from the stage data and shows or hides its model on a timer.
 * OnSetupBonus computes an anchor point and broadcasts it, so the activated target can store it in
 * the bonus manager. It then schedules a show 0.1 s later, and Update moves the pickup to the
 * stored anchor. Target or back-plane hits schedule a hide, while a direct ball collision hides it
 * at once and reports the bonus type to the game manager.
 */
using UnityEngine;

public class FKBonus : MonoBehaviour {

	public FKBonusManager.BonusTypes bonusType;
	
	public GameObject gfxMdl;

	/// <summary>
	/// A value of -1 means nothing is pending; a positive value is a master-clock time after which
	/// Update acts.
	/// </summary>
	protected float showTime = -1;
	protected float unshowTime = -1;
	
	protected FKGameManager gameManager;
	protected FKBonusManager bonusManager;
	
	private float doorWidth;
	private float doorHeight;
	private Vector3 doorPos;
	
	void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<FKGameManager>();
	}
	
	void OnSetupBonus(StageInfo stageInfo) {
		
		FKBonusManager.BonusTypes stageBonusType = stageInfo.BonusType;
		
		if (bonusType == stageBonusType) {

			// TargetPosition is a 0..1 fraction of the door: x=0.5 is the door centre in z, y=1
			// keeps doorPos height and y=0 is one full door height above it. Example: x=1, y=0
			// gives doorPos + (0.45, doorHeight, 0.5*doorWidth).
			Vector3 bonusAnchorPos = doorPos + new Vector3(0f, (1f - stageInfo.TargetPosition.y) * doorHeight,
			    (stageInfo.TargetPosition.x - 0.5f)
			    * doorWidth) + Vector3.right * 0.45f;
			
			Debug.Log("SetBonusAnchorPos " + bonusAnchorPos);
			
			LevelRoot.Instance.gameObject.BroadcastMessage("SetBonusAnchorPos", bonusAnchorPos);
			
			showTime = TimeManager.Instance.MasterSource.TotalTime + .1f;
		} else {
			this.transform.position = new Vector3(0, 0, 0);
			showTime = -1;
			gfxMdl.SetActive(false);
		}
		
		unshowTime = -1;
	}

	void OnCollision(FKBall.BallCollisionData ballCollisionData)
	{
		gfxMdl.SetActive(false);
		this.transform.position = new Vector3(0, 0, 0);
			
		gameManager.SendMessage("OnBonusHit", bonusType);
	}
	
	void OnTargetHit()
	{
		unshowTime = TimeManager.Instance.MasterSource.TotalTime + .1f;
	}
	
	void OnBackPlaneHit()
	{
		unshowTime = TimeManager.Instance.MasterSource.TotalTime + .1f;
	}
	
	void FreezeAll()
	{
		gfxMdl.SetActive(false);
	}
	
	void Awake()
	{
		bonusManager = GameObject.FindGameObjectWithTag("BonusManager").GetComponent<FKBonusManager>();
	
		GameObject door = GameObject.FindGameObjectWithTag("backgroundDoor");
		doorWidth = door.collider.bounds.size.z;
		doorHeight = door.collider.bounds.size.y;
		GameObject posDoor = GameObject.FindGameObjectWithTag("Door");
		doorPos = posDoor.transform.position;
	}
	
	void OnDisable()
	{
		unshowTime = -1;
	}
	
	// Update is called once per frame
	void Update () {

		// Show is checked before hide, so if both are due in the same frame the hide waits for a
		// later frame.
		if (showTime > 0 && TimeManager.Instance.MasterSource.TotalTime > showTime)
        {
            showTime = -1;
            
	        this.transform.position = bonusManager.BonusAnchorPos;
	        gfxMdl.SetActive(true);
        }
		else if (unshowTime > 0 && TimeManager.Instance.MasterSource.TotalTime > unshowTime)
        {
            unshowTime = -1;
            
	        gfxMdl.SetActive(false);
		    this.transform.position = new Vector3(0, 0, 0);
        }
	}
}
