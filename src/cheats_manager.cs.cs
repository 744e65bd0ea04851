/*
 * Debug keys that force an outcome while a shot is being prepared. K marks the ball as a target
 * hit, broadcasts OnTargetHit and stops the ball; H reports the ball lost, broadcasts OnMissed and
 * stops it.
 */
using UnityEngine;

public class CheatsManager : MonoBehaviour {
	
	void Update() { HandleCheats(); }
	void HandleCheats()
	{
		// Runs every frame; both checks read this one fetched manager for the game state.
		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// Boss target
        if (gameManager.GameState == FKGameManager.GameStates.PrepareShot && Input.GetKeyDown(KeyCode.K))
        {
            Manager<FKGameManager>.Get().Ball.HitType = FKBall.HitTypes.target;
            LevelRoot.Instance.BroadcastMessage("OnTargetHit", true, SendMessageOptions.DontRequireReceiver);
            Manager<FKGameManager>.Get().SendMessage("OnBallStopped");
        }

        // Boss lost
        if (gameManager.GameState == FKGameManager.GameStates.PrepareShot && Input.GetKeyDown(KeyCode.H))
        {
            Manager<FKGameManager>.Get().SendMessage("OnBallLost");
            LevelRoot.Instance.BroadcastMessage("OnMissed", SendMessageOptions.DontRequireReceiver);
            Manager<FKGameManager>.Get().SendMessage("OnBallStopped");
        }
	}
}
