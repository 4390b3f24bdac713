using HutongGames.PlayMaker;

namespace privodex.fenvitix.fs
{
    /// <summary>
    /// The PlayMaker action that runs a LogicalFlowAction in its state: entering hands the step its FSM
    /// and this caller, and the step's GoNext sends the state's "Next" event.
    /// </summary>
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
