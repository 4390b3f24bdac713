using UnityEngine;
using privodex.fenvitix.fs;

// A step of the game's flow, run by the PlayMaker state that holds it (through LogicalFlowCaller):
// OnEnter, OnUpdate each frame and OnExit come from that state; GoNext moves the flow on.
public class LogicalFlowAction : MonoBehaviour
{
	public PlayMakerFSM fsmTarget;
	public LogicalFlowCaller currentCaller;

	public virtual void OnEnter()
	{
	}

	public virtual void OnUpdate()
	{
	}

	public virtual void OnExit()
	{
	}

	public void GoNext()
	{
		currentCaller.GoNext();
	}
}
