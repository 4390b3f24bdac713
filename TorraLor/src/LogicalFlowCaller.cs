using HutongGames.PlayMaker;

namespace privodex.fenvitix.fs
{
	// The PlayMaker action that runs a LogicalFlowAction in its state: entering hands the step its FSM and
	// this caller; the step's GoNext sends the FSM the event "Next".
	public class LogicalFlowCaller : FsmStateAction
	{
		public LogicalFlowAction target;

		public LogicalFlowCaller(LogicalFlowAction target)
		{
			this.target = target;
		}

		public override void OnEnter()
		{
			target.fsmTarget = Fsm.Owner;
			target.currentCaller = this;
			target.OnEnter();
		}

		public override void OnUpdate()
		{
			target.OnUpdate();
		}

		public override void OnExit()
		{
			target.OnExit();
		}

		public void GoNext()
		{
			Fsm.Event("Next");
		}
	}
}
