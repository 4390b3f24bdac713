// Stand-in for PlayMaker's HutongGames.PlayMaker.FsmStateAction: the base of the actions a state runs.
namespace HutongGames.PlayMaker {
	public class FsmStateAction {
		public Fsm Fsm { get; internal set; }

		public virtual void OnEnter() {
		}

		public virtual void OnUpdate() {
		}

		public virtual void OnExit() {
		}
	}
}
