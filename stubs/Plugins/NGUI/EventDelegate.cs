// Stand-in for NGUI's EventDelegate: a call wired in the Inspector (here by the scene builder), run as a list.
using System.Collections.Generic;

public class EventDelegate {
	public delegate void Callback();

	Callback call;

	public EventDelegate(Callback call) {
		this.call = call;
	}

	public static bool IsValid(List<EventDelegate> list) {
		if (list != null)
			foreach (EventDelegate d in list)
				if (d != null && d.call != null) return true;
		return false;
	}

	public static void Execute(List<EventDelegate> list) {
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
			if (d != null && d.call != null) d.call();
	}
}
