/*
 * Loads stage definitions for each game type from stage XML, keeps the selected stage, and
 * reshuffles stage order and wind. Awake parses the XML: from the game manager's text asset at
 * once, or in debug builds through a coroutine that fetches an external file, with xmlReady false
 * until it finishes. Update holds the level-started message back until that flag is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FKLevelsManager : MonoBehaviour
{
	public Transform[] veryClosePositions;
	public Transform[] closePositions;
	public Transform[] midPositions;
	public Transform[] farPositions;
	public Transform[] veryFarPosition;
	
	/// <summary>
	/// Stage lists keyed by the game type cast to uint; list order is the play order, which
	/// ShuffleLevels rearranges in place.
	/// </summary>
	private Dictionary
	
<uint, List
	
<StageInfo>> m_kStages;
	private StageInfo m_pCurrentStageInfo;

	protected int sameWindCount = 0;
	protected int prevWindIdx = 0;
	
	protected bool firstFrame = true;
	protected bool secondFrame = false;
	protected bool sendLevelStartedMsg = false;
	protected bool xmlReady = false;

	public void LoadStage(FKGameManager.GameTypes eGameType, int iStageIndex)
	{
		List
	
<StageInfo> kTempList;
		
		m_kStages.TryGetValue((uint)eGameType, out kTempList);
		
		// Stage indices are one-based: index 1 picks element 0.
		m_pCurrentStageInfo = kTempList[iStageIndex - 1];
	}
	
	public StageInfo GetStageInfo()
	{
		return m_pCurrentStageInfo;
	}
	
	public int GetMaxLevel(FKGameManager.GameTypes eGameType)
	{
		List
	
<StageInfo> kTempList;
		
		m_kStages.TryGetValue((uint)eGameType, out kTempList);
		
		return kTempList.Count;
	}

	private void InitializeLevels()
	{
		sameWindCount = 0;
		prevWindIdx = 0;
		
		string strLevelList = string.Empty;

		// Non-debug parsing is synchronous, so the table is ready at once; the debug branch clears
		// this until LoadXmls finishes.
		xmlReady = true;
		
		if (FKGameManager.DEBUG_VERSION)
		{
			xmlReady = false;

			LoadExternalXmls();
		}
		else
		{
			GameObject _gameManagers = GameObject.FindGameObjectWithTag("GameManagers");
			FKGameManager _fkGameManager = _gameManagers.GetComponent
	
<FKGameManager>();
			strLevelList = _fkGameManager.StageInfoXML.text;
			m_kStages = XMLLoader.LoadStageXML(this, strLevelList);
		}
	}

	private void LoadExternalXmls()
	{
		StartCoroutine(LoadXmls());
	}

	IEnumerator LoadXmls()
	{
		WWW levelListWWW = new WWW(DALTETEC.Core.CoreUtils.GetFullPath("Xml/pro_kicker2_stages.xml", true));
		yield return levelListWWW;
		
		yield return new WaitForEndOfFrame();
		
		Debug.Log("*************** LoadXmls COMPLETEEEED");
		
		m_kStages = XMLLoader.LoadStageXML(this, levelListWWW.text);

		xmlReady = true;
	}

	void Awake()
	{
		InitializeLevels();
	}

	public void Shuffle
	
<T>(List
	
<T> list) {
    	System.Random rng = new System.Random();
    	int n = list.Count;
    	// Fisher–Yates shuffle: each pass swaps position n with a random index in 0..n, so every
    	// order is equally likely.
    	while (n > 1) {
        	n--;
        	int k = rng.Next(n + 1);
			T value = list[k];
        	list[k] = list[n];
        	list[n] = value;
    	}
	}
	
	public void ShuffleLevels()
	{
		List
	
<StageInfo> kTempList;
		
		m_kStages.TryGetValue((uint)Manager
	
<FKGameManager>.Get().GameType, out kTempList);
		
		// Tutorial stages keep their order but still get fresh wind below.
		if (Manager<FKGameManager>.Get().GameType != FKGameManager.GameTypes.TUTORIAL)
			Shuffle<StageInfo>(kTempList);
		
		for (int i = 0; i < kTempList.Count; i++)
		{
			// Integer Random.Range excludes its upper bound, so wind directions are 1 to 5.
			kTempList[i].WindDirection = UnityEngine.Random.Range(1, 6);
		}
	}
	
	void Start()
	{
		LevelRoot.Instance.BroadcastMessage("FreezeAll");
	}

	void Update()
	{
		if (sendLevelStartedMsg)
		{
			if (firstFrame)
			{
				firstFrame = false;
				secondFrame = true;

				LevelRoot.Instance.BroadcastMessage("Freeze");
			}

			// Runs once: the level-started message waits here, frame after frame, until the stage
			// XML has been parsed, then secondFrame is cleared.
			if(secondFrame && xmlReady)
			{
				GameObject _gameManagers = GameObject.FindGameObjectWithTag("GameManagers");
				_gameManagers.SendMessage("OnLevelStarted_Managers", new StartLevelMessage(0, false));
									
				secondFrame = false;
			}
			
		}
		
	}
}
