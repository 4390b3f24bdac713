// Stand-in for PlayMaker's PlayMakerFSM: the component that runs one state machine (HutongGames.PlayMaker.Fsm).
// The scene builder lays out the graph with AddState and AddTransition; the first state added is the start state.
using HutongGames.PlayMaker;
using UnityEngine;

public class PlayMakerFSM : MonoBehaviour {
	public Fsm Fsm { get; }

	PlayMakerFSM() {
		Fsm = new Fsm(this);
	}

	public string ActiveStateName {
		get { return Fsm.ActiveState != null ? Fsm.ActiveState.Name : ""; }
	}

	public void AddState(string name, params FsmStateAction[] actions) {
		Fsm.AddState(name, actions);
	}

	public void AddTransition(string from, string eventName, string to) {
		Fsm.GetState(from).transitions[eventName] = to;
	}

	public void SendEvent(string eventName) {
		Fsm.Event(eventName);
	}

	void Start() {
		Fsm.Start();
	}

	void Update() {
		Fsm.Update();
	}
}
