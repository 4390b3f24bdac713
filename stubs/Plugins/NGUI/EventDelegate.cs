// Stand-in for NGUI's EventDelegate: a call wired in the Inspector (here by the scene builder), run as a list.
using System.Collections.Generic;

public class EventDelegate {
	public delegate void Callback();

	Callback call;

	public EventDelegate(Callback call) {
		this.call = call;
	}

	public static bool IsValid(List<EventDelegate> list) {
		return list != null && list.Count > 0;
	}

	public static void Execute(List<EventDelegate> list) {
		foreach (EventDelegate d in list.ToArray()) d.call();
	}
}
