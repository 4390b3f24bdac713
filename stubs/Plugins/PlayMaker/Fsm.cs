// Stand-in for PlayMaker's HutongGames.PlayMaker.Fsm: named states, events that follow the active state's
// transitions, and the per-frame update of the active state's actions.
using System.Collections.Generic;

namespace HutongGames.PlayMaker {
	public class Fsm {
		List<FsmState> states = new List<FsmState>();

		public PlayMakerFSM Owner { get; private set; }
		internal FsmState ActiveState { get; private set; }
		public FsmState PreviousActiveState { get; private set; }

		internal Fsm(PlayMakerFSM owner) {
			Owner = owner;
		}

		internal void AddState(string name, FsmStateAction[] actions) {
			foreach (FsmStateAction a in actions) a.Fsm = this;
			states.Add(new FsmState(name, actions));
		}

		internal FsmState GetState(string name) {
			FsmState s = states.Find(x => x.Name == name);
			if (s == null) throw new KeyNotFoundException("no FSM state " + name);
			return s;
		}

		internal void Start() {
			if (states.Count > 0) Enter(states[0]);
		}

		// Follows the active state's transition for the event; an event it has none for is dropped.
		public void Event(string eventName) {
			string to;
			if (ActiveState != null && ActiveState.transitions.TryGetValue(eventName, out to)) Enter(GetState(to));
		}

		public void GotoPreviousState() {
			if (PreviousActiveState != null) Enter(PreviousActiveState);
		}

		// Events raised while a state is being left are dropped; an event raised in an action's OnEnter
		// leaves the new state at once, and its later actions are not entered.
		void Enter(FsmState next) {
			FsmState old = ActiveState;
			ActiveState = null;
			if (old != null)
				foreach (FsmStateAction a in old.Actions) a.OnExit();
			PreviousActiveState = old;
			ActiveState = next;
			foreach (FsmStateAction a in next.Actions) {
				if (ActiveState != next) return;
				a.OnEnter();
			}
		}

		internal void Update() {
			FsmState s = ActiveState;
			if (s == null) return;
			foreach (FsmStateAction a in s.Actions) {
				if (ActiveState != s) return;
				a.OnUpdate();
			}
		}
	}
}
