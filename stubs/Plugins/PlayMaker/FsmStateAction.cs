// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmStateAction: the base of the actions a state runs.
using UnityEngine;

namespace HutongGames.PlayMaker {
	public class FsmStateAction {
		internal bool finished;

		public Fsm Fsm { get; internal set; }
		public FsmState State { get; internal set; }

		public GameObject Owner {
			get { return Fsm.Owner.gameObject; }
		}

		public virtual void OnEnter() {
		}

		public virtual void OnUpdate() {
		}

		public virtual void OnExit() {
		}

		// Once every action of the state has finished, the state's "FINISHED" transition (if any) is taken.
		public void Finish() {
			finished = true;
			Fsm.Finished(State);
		}
	}
}
