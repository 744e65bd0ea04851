using UnityEngine;

/// <summary>
/// The Root object of a scene; the level's messages are broadcast from it.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public static LevelRoot Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	// Puts the Managers object and the UI manager's object under this Root, so they receive its broadcasts.
	public void Initialize()
	{
		GameObject.FindGameObjectWithTag("Managers").transform.parent = transform;
		Manager<UIManager2>.Get().transform.parent = transform;
	}
}
