/*
 * Drives the start menu. On page entry it locks or unlocks the Pro, Survival and Time Attack
 * entries from PlayerData counters, registers localized labels, and turns off the colliders of
 * every active child button. Click handlers play a click through the sound manager, then either
 * start a game of the matching type or open a browser window. Hover handlers for locked entries
 * show a shared tooltip beside the lock icon, using an offset measured once in Awake, and a
 * hover-out handler hides it again.
 */
using UnityEngine;

using System.Xml.Serialization;

public class StartPage : MonoBehaviour
{
    // Buttons
    public Button ButtonCollege;
    public Button ButtonPro;
    public Button ButtonSurvival;
    public Button ButtonTimeAttack;
    public Button ButtonMoregames;

    public Button ButtonProInvisible;
    public Button ButtonSurvivalInvisible;
    public Button ButtonTimeAttackInvisible;

    public GameObject LockPro;
    public GameObject LockSurvival;
    public GameObject LockTimeAttack;

    public GameObject LockTooltip;
    public UITextField LockText;

    /// <summary>
    /// Local-space position of the tooltip's first grandchild, measured in Awake and subtracted
    /// from a lock icon's position in ShowTooltip.
    /// </summary>
    private Vector3 m_kToolTipOffset = new Vector3();

    // Init
    private void Awake()
    {
        FKGameManager gm = Manager<FKGameManager>.Get();

        // The tooltip must have a first child that itself has a child for this lookup to succeed.
        Transform t = LockTooltip.transform.GetChild(0).GetChild(0);

        // Transform base
        m_kToolTipOffset = LockTooltip.transform.InverseTransformPoint(t.position);
        LockTooltip.gameObject.SetActive(false);

        gm.UiLoaded();
    }
	
	/// <summary>
	/// A counter of zero or below counts as locked: survivalUnlocked = 0 shows LockSurvival and its
	/// invisible hover button and sets ButtonSurvival to Disabled, while 1 hides both and sets it
	/// to Normal.
	/// </summary>
	void SetupButtons ()
    {
        // Pro
        LockPro.gameObject.SetActive(PlayerData.mediumUnlocked <= 0);
        ButtonProInvisible.gameObject.SetActive(PlayerData.mediumUnlocked <= 0);

        // Survival
        LockSurvival.gameObject.SetActive(PlayerData.survivalUnlocked <= 0);
        ButtonSurvivalInvisible.gameObject.SetActive(PlayerData.survivalUnlocked <= 0);

        // TimeAttack
        LockTimeAttack.gameObject.SetActive(PlayerData.timeAttackUnlocked <= 0);
        ButtonTimeAttackInvisible.gameObject.SetActive(PlayerData.timeAttackUnlocked <= 0);

        if (PlayerData.mediumUnlocked > 0)
         {
             ButtonPro.State = Button.StateType.Normal;
         }
         else
         {
             ButtonPro.State = Button.StateType.Disabled;
         }
 
         if (PlayerData.survivalUnlocked > 0)
         {
             ButtonSurvival.State = Button.StateType.Normal;
         }
         else
         {
            ButtonSurvival.State = Button.StateType.Disabled;
         }
 
         if (PlayerData.timeAttackUnlocked > 0)
         {
             ButtonTimeAttack.State = Button.StateType.Normal;
         }
         else
         {
             ButtonTimeAttack.State = Button.StateType.Disabled;
         }

		if (PlayerData.mediumUnlocked > 0)
		{
			ButtonPro.State = Button.StateType.Normal;
		}
		else
		{
			ButtonPro.State = Button.StateType.Disabled;
		}
		
		if (PlayerData.survivalUnlocked > 0)
		{
			ButtonSurvival.State = Button.StateType.Normal;
		}
		else
		{
			ButtonSurvival.State = Button.StateType.Disabled;
		}
		
		if (PlayerData.timeAttackUnlocked > 0)
		{
			ButtonTimeAttack.State = Button.StateType.Normal;
		}
		else
		{
			ButtonTimeAttack.State = Button.StateType.Disabled;
		}
        
        FKGameManager gm = Manager<FKGameManager>.Get();
        
        gm.Localization.AddTranslationText(ButtonCollege.GetTextField(), "{play_college}");
        gm.Localization.AddTranslationText(ButtonPro.GetTextField(), "{play_pro}");
        gm.Localization.AddTranslationText(ButtonTimeAttack.GetTextField(), "{play_timeattack}");
        gm.Localization.AddTranslationText(ButtonSurvival.GetTextField(), "{play_survival}");
        gm.Localization.AddTranslationText(ButtonMoregames.GetTextField(), "{moregames}");

	}
    
    public void SetupColliders()
    {
       
    }

    /// <summary>
    /// Order matters: button states are set first, then every active child button, unlocked or not,
    /// has its collider switched off until EnableButtonsColliders runs.
    /// </summary>
    private void OnEnterStartPage(UIPage kPage)
    {
        Debug.Log("[ UI ] : ---------------------------- > StartPage::OnEnterStartPage");

        SetupButtons();
        SetupColliders();
        
        DisableButtonsColliders();
    }

    private void OnExitStartPage(UIPage kPage)
    {
        Debug.Log("[ UI ] : ---------------------------- > StartPage::OnExitStartPage");

        // Every component under LevelRoot's object with an OnStartPageEnded method receives the
        // message; with DontRequireReceiver, none having it raises no error.
        LevelRoot.Instance.BroadcastMessage("OnStartPageEnded", SendMessageOptions.DontRequireReceiver);
    }

    // UI callbacks 
    private void OnNorronorButtonClick(Button kButton)
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        // Each click handler first plays the click sound by message to the sound manager, then
        // acts.
        sm.SendMessage("PlayClick");

        Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
    }
      
    private void OnCollegeButtonClick(Button kButton) 
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        sm.SendMessage("PlayClick");

        FKGameManager gm = Manager<FKGameManager>.Get();

        gm.StartGame(FKGameManager.GameTypes.EASY);
    }
    
    private void OnProButtonClick(Button kButton)
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        sm.SendMessage("PlayClick");
        
        FKGameManager gm = Manager<FKGameManager>.Get();

        gm.StartGame(FKGameManager.GameTypes.MEDIUM);
    }
    
    private void OnTimeAttackButtonClick(Button kButton)
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        sm.SendMessage("PlayClick");
        
        FKGameManager gm = Manager<FKGameManager>.Get();

        gm.StartGame(FKGameManager.GameTypes.TIME_ATTACK);
    }
    
    private void OnSurvivalButtonClick(Button kButton)
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        sm.SendMessage("PlayClick");
        
        FKGameManager gm = Manager<FKGameManager>.Get();

        gm.StartGame(FKGameManager.GameTypes.SURVIVAL);
    }
    
    private void OnMoreGamesButtonClick(Button kButton)
    {
        FKSoundsManager sm = Manager<FKSoundsManager>.Get();
        
        sm.SendMessage("PlayClick");
		
		Application.ExternalEval("window.open('http://www.norronor.com','_blank')");
    }

    /// <summary>
    /// Hover handlers show the tooltip only while the matching counter is zero or below; an
    /// unlocked entry returns at once, leaving the tooltip as it is.
    /// </summary>
    private void OnProOver(Button kButton)
    {
        if (PlayerData.mediumUnlocked > 0)
        {
            return;
        }

        ShowTooltip("{unlock_pro}", kButton);
    }

    private void OnSurvivalOver(Button kButton)
    {
        if (PlayerData.survivalUnlocked > 0)
        {
            return;
        }

        ShowTooltip("{unlock_survival}", kButton);
    }

    private void OnTimeAttackOver(Button kButton)
    {
        if (PlayerData.timeAttackUnlocked > 0)
        {
            return;
        }

        ShowTooltip("{unlock_timettack}", kButton);
    }

    /// <summary>
    /// Only the three invisible hover buttons move the tooltip; for any other button it is shown
    /// where it last stood, still with the given text.
    /// </summary>
    public void ShowTooltip(string strText, Button kButton)
    {
        LockTooltip.gameObject.SetActive(true);

        // Keeps the tooltip's own depth so only x and y follow the lock icon.
        float z = LockTooltip.gameObject.transform.position.z;

        if (kButton == ButtonProInvisible)
        {
            // Subtracting the stored offset puts the grandchild on the lock icon when the tooltip
            // is unrotated and unscaled: offset (0, 1, 0) and lock at (5, 2, 0) place the tooltip
            // at (5, 1, z), so its grandchild lands at (5, 2).
            Vector3 v = (LockPro.transform.position - m_kToolTipOffset);

            LockTooltip.gameObject.transform.position = new Vector3(v.x, v.y, z);
        }
        else if (kButton == ButtonTimeAttackInvisible)
        {
            Vector3 v = (LockTimeAttack.transform.position - m_kToolTipOffset);

            LockTooltip.gameObject.transform.position = new Vector3(v.x, v.y, z);
        }
        else if (kButton == ButtonSurvivalInvisible)
        {
            Vector3 v = (LockSurvival.transform.position - m_kToolTipOffset);

            LockTooltip.gameObject.transform.position = new Vector3(v.x, v.y, z);
        }

        FKGameManager gm = Manager<FKGameManager>.Get();

        gm.Localization.AddTranslationText(LockText, strText);
    }

    /// <summary>
    /// Clearing the text before hiding means the next ShowTooltip starts from an empty field.
    /// </summary>
    private void OnButtonOutHideTooltip(Button kButton)
    {
        LockText.text = string.Empty;

        LockTooltip.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only buttons whose own GameObject is active are changed; each gets its collider enabled
    /// exactly when its state is not Disabled, so locked entries stay unclickable.
    /// </summary>
    public void EnableButtonsColliders()
    {
        Button[] buttons = GetComponentsInChildren<Button>();

        foreach (Button button in buttons)
        {
            if (button.gameObject.activeSelf)
            {
                button.gameObject.collider2D.enabled = (button.State != Button.StateType.Disabled);
            }
        }
    }
    
    /// <summary>
    /// Skips inactive buttons just as EnableButtonsColliders does, so their colliders keep whatever
    /// setting they had.
    /// </summary>
    public void DisableButtonsColliders()
    {
        Button[] buttons = GetComponentsInChildren<Button>();
        
        foreach (Button button in buttons)
        {
            if (button.gameObject.activeSelf)
            {
                button.gameObject.collider2D.enabled = false;
            }
        }
    }
}
