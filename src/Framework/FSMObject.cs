using System.Collections.Generic;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// State machine whose states are enter/exec/exit handlers; T is the derived machine itself.
	/// </summary>
	public class Object<T, S> where T : Object<T, S>
	{
		public delegate void Function(T self, float time);

		private Dictionary<S, Function[]> states = new Dictionary<S, Function[]>();
		private Function[] current;
		private S state;

		protected void AddState(S state, Function enter, Function exec, Function exit)
		{
			states[state] = new Function[] { enter, exec, exit };
		}

		// Setting runs the old state's exit, then the new state's enter, even when they are the same.
		public S State
		{
			get { return state; }
			set
			{
				float time = TimeManager.Instance.MasterSource.TotalTime;
				if (current != null)
					current[2]((T)this, time);
				state = value;
				current = states[value];
				current[0]((T)this, time);
			}
		}

		public void Update()
		{
			if (current != null)
				current[1]((T)this, TimeManager.Instance.MasterSource.TotalTime);
		}
	}
}

namespace SBS.Core.FSM
{
	// The framework's other name for the same state machine.
	public class Object<T, S> : DALTETEC.Core.FSM.Object<T, S> where T : Object<T, S> { }
}
