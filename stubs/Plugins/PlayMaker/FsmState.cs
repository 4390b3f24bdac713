// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmState: a named state, its actions and its transitions.
using System.Collections.Generic;

namespace HutongGames.PlayMaker {
	public class FsmState {
		public string Name { get; private set; }
		internal FsmStateAction[] Actions;
		// event name -> target state name
		internal Dictionary<string, string> transitions = new Dictionary<string, string>();

		internal FsmState(string name, FsmStateAction[] actions) {
			Name = name;
			Actions = actions;
		}
	}
}
