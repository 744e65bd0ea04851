/*
 * Runs the unlock notice popup. SetUnlockType picks the localized message for the unlocked mode
 * and starts a 180-frame countdown. When the countdown ends, Update resets inputLayer to 0 and
 * pops the popup.
 */
using UnityEngine;

public class PopupUnlock : MonoBehaviour {
    public enum UnlockType : int
    {
       PRO_UNLOCKED
      ,SURVIVAL_UNLOCKED
      ,TIMEATTACK_UNLOCKED
      ,PRO_AND_TIMEATTACK_UNLOCKED
    }

	//--------------------------------------------------
	public UITextField TextFieldUnlocked;
    /// <summary>
    /// Call this before Update runs. Otherwise m_iTimer is still 0, the first decrement takes it to
    /// -1, and the popup closes at once.
    /// </summary>
    public void SetUnlockType(UnlockType eType)
    {
        m_iTimer = (180);

		FKGameManager gameManager = Manager<FKGameManager>.Get();
		
		// localize text
        if (eType == UnlockType.PRO_UNLOCKED)
        {
			gameManager.Localization.AddTranslationText(TextFieldUnlocked
            , "{unlocked_pro}");
        }else if(eType == UnlockType.SURVIVAL_UNLOCKED){
			gameManager.Localization.AddTranslationText(TextFieldUnlocked
            , "{unlocked_survival}");
        }else if(eType == UnlockType.TIMEATTACK_UNLOCKED){
			gameManager.Localization.AddTranslationText(TextFieldUnlocked
            , "{unlocked_timettack}");
		}else if(eType == UnlockType.PRO_AND_TIMEATTACK_UNLOCKED){
			gameManager.Localization.AddTranslationText(TextFieldUnlocked
            , "{unlocked_pro_timeattack}");
        }
	}
	//--------------------------------------------------
	private int m_iTimer; // 3 seconds
	//--------------------------------------------------
	private void Update () {
		
		if( (--m_iTimer) <= 0 )
		{
			// Input returns to layer 0 along with the pop, matching the highscores back path.
			Manager<UIManager2>.Get().inputLayer = 0;
			Manager<UIManager2>.Get().PopPopup();
			m_iTimer = -1;
		}
		
	}
}
