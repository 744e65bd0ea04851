/*
 * Runs a short-lived reminder popup that localizes its text on wake and closes itself by counting
 * frames.
 */
using UnityEngine;

public class PopupReminder : MonoBehaviour {
	public GameObject TextField_Remind;
	//--------------------------------------------------
	private int m_iTimer;
	//--------------------------------------------------
	private void Awake ()
	{
		m_iTimer = (100);

		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localize text
		gameManager.Localization.AddTranslationText(TextField_Remind.GetComponent<UITextField>()
		                                             , "{tutorial_target}");

	}
	//--------------------------------------------------
	private void Update () {
		
		// The counter starts at 100 and drops by one per Update, so the pop happens on the 100th
		// frame; how long that takes depends on frame rate.
		if( (--m_iTimer) <= 0 )
		{
			Manager<UIManager2>.Get().PopPopup();
			m_iTimer = -1;
		}
		
	}
}
