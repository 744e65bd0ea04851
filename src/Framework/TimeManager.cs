using UnityEngine;

/// <summary>
/// Game clock: advances by the engine's frame time unless paused.
/// </summary>
public class TimeSource
{
	private bool isPaused;

	public float TotalTime { get; private set; }
	public float DeltaTime { get; private set; }

	// Pausing also stops the engine's scaled time (and physics).
	public bool IsPaused
	{
		get { return isPaused; }
		set
		{
			isPaused = value;
			Time.timeScale = value ? 0.0f : 1.0f;
		}
	}

	public void Advance(float dt)
	{
		DeltaTime = isPaused ? 0.0f : dt;
		TotalTime += DeltaTime;
	}
}

/// <summary>
/// Lives on the Managers object, which survives level loads. Instance also tells ManagersAdder the
/// managers exist.
/// </summary>
public class TimeManager : MonoBehaviour
{
	public static TimeManager Instance { get; private set; }

	private TimeSource masterSource = new TimeSource();

	public TimeSource MasterSource
	{
		get { return masterSource; }
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		masterSource.Advance(Time.deltaTime);
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
