/*
 * Prepares the balloon obstacles under this object. On Start it creates each child's BalloonAnim
 * state machine and hides the child. On stage setup it either places, configures and shows the
 * children, or keeps them hidden. Children tagged balloonStartPositions are skipped in every pass,
 * and every other child must carry a BalloonAnim.
 */
using UnityEngine;

public class BalloonController : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			//get child
			GameObject child = transform.GetChild(i).gameObject;
			if(!child.CompareTag("balloonStartPositions"))
			{
				// OnStart runs before deactivation, so the machine exists before Update can run
				// once the child is shown again.
				child.GetComponent<BalloonAnim>().OnStart();
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}

	void OnSetup(StageInfo kStageInfo)
	{
		// A value above 0 enables the balloons, and its integer part picks the start point: 2.0
		// and 2.7 both select child index 2; a value of 0 or less keeps them hidden.
		if(kStageInfo.BalloonObstaclePositionType > 0f)
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				//get child
				GameObject child = transform.GetChild(i).gameObject;
				if(!child.CompareTag("balloonStartPositions"))
				{
					// Activating first triggers BalloonAnim.OnEnable, which shows the balloon
					// object.
					child.SetActive(true);

					BalloonAnim balloon = child.GetComponent<BalloonAnim>();
					balloon.SetInitialPos(GameObject.FindGameObjectWithTag("balloonStartPositions").transform.GetChild((int)kStageInfo.BalloonObstaclePositionType).transform.position);
					balloon.SetFlyHeight(kStageInfo.BalloonHeight);
                    balloon.SetFlyMovementType(kStageInfo.BallonAnimation);
					balloon.SetFlyMovementSpeed(kStageInfo.BalloonMovementSpeed);
					balloon.HideBallAnimated();
				}
			}
		}
		else
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				//get child
				GameObject child = transform.GetChild(i).gameObject;
				if(!child.CompareTag("balloonStartPositions"))
				{
					child.SetActive(false);
				}
			}
		}
	}
}
