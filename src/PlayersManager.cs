/*
 * Places and orients the players group for each stage, turns it as the shot direction changes, and
 * shows or hides the fake ball in response to messages.
 */
using UnityEngine;

public class PlayersManager : MonoBehaviour 
{
	protected GameObject door;
	
	public GameObject kicker;
	public GameObject holder;	
	
	public GameObject fakeBall;
	
	void Awake()
	{
		door = GameObject.FindGameObjectWithTag("Door");
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnSetup( StageInfo kStageInfo )
	{
		transform.position = kStageInfo.PlayerPosition;
		
		// The rotation from LookAt is replaced below by a level version.
		gameObject.transform.LookAt(door.transform.position);
		
		Vector3 relativePos = door.transform.position - transform.position;
		// Zeroing the height difference leaves only a turn around the vertical axis, so the
		// players never tilt up or down.
		relativePos.y = 0;
		
		Quaternion rotation = Quaternion.LookRotation(relativePos);
		transform.rotation = rotation;
	
	}
	
	//called when the first ball is ready to shoot
	void FirstBallReady()
	{
		HideFakeBall();
	}
	
	void OnReset()
	{
		ShowFakeBall();
	}
	
	void OnShoot()
	{
	}
	
	void HideFakeBall()
	{
		fakeBall.renderer.enabled = false;
	}

	void ShowFakeBall()
	{
		fakeBall.renderer.enabled = true;
	}
	
	void OnShootDirChanged( Vector3 newShootDir )
	{
		Quaternion rotation = Quaternion.LookRotation(newShootDir);
		
		gameObject.transform.rotation = rotation;
	}
	
	void FreezeAll()
	{
		Debug.Log("********************* freeze players");
		// Moves the players to a point below the scene.
		transform.position = new Vector3(0,-10,0);
	}

}
