using UnityEngine;

/// <summary>
/// Component state machine: states are names, and entering, running and leaving state N sends
/// On{stateNames[N]}Enter/Exec/Exit(time) to the object's behaviours.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public string[] stateNames;
	public int startState;

	private int state = -1;

	public int State
	{
		get { return state; }
		set
		{
			float time = TimeManager.Instance.MasterSource.TotalTime;
			if (state >= 0)
				SendMessage("On" + stateNames[state] + "Exit", time, SendMessageOptions.DontRequireReceiver);
			state = value;
			SendMessage("On" + stateNames[state] + "Enter", time, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void ForceUpdate()
	{
		if (state >= 0)
			SendMessage("On" + stateNames[state] + "Exec", TimeManager.Instance.MasterSource.TotalTime, SendMessageOptions.DontRequireReceiver);
	}

	void Start()
	{
		if (state < 0)
			State = startState;
	}
}
