/*
 * Creates the shared managers from a prefab when none exist yet. It parents them under "Root", and
 * on the first frame broadcasts "Freeze" across the level.
 */
using UnityEngine;

public class ManagersAdder : MonoBehaviour 
{
	protected bool firstFrame = true;
	protected bool secondFrame;	
	
	protected bool sendLevelStartedMsg;
	
	protected GameObject managerAddedGo;
	
	public GameObject managersSrc;
	
	void Awake()
	{
		// The managers are only created when TimeManager has no instance, so loading another level
		// does not duplicate them.
		if( null == TimeManager.Instance )
		{ 	
			GameObject managerGo = (GameObject) Instantiate(managersSrc);
			managerGo.name = "Managers";
			managerGo.transform.parent = GameObject.Find("Root").transform;	
			
			sendLevelStartedMsg = true;
		}
	}
	
	void Update () 
	{	
		if( sendLevelStartedMsg )
		{		
			if( firstFrame )
			{
				firstFrame=false;
				secondFrame=true;

				LevelRoot.Instance.BroadcastMessage("Freeze");
			}
			if( secondFrame ){
				secondFrame=false;	
			}
		}
	}
}
