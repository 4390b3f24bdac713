// Stand-in for the Unity engine's coroutines (WaitForSeconds, WaitForEndOfFrame, Coroutine, AsyncOperation) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame {
	}

	public class AsyncOperation {
		internal bool isDone;
	}

	public sealed class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;      // what the routine last yielded
		internal int frame;        // the frame it yielded in
		internal double until;     // scaled time a WaitForSeconds ends
		internal bool done, stopped;

		internal Coroutine() {
		}
	}

	internal static class Coroutines {
		internal static List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { routine = routine, owner = owner };
			running.Add(c);
			Advance(c);
			return c;
		}

		// Runs to the next yield; a finished routine at once resumes the routines waiting for it.
		static void Advance(Coroutine c) {
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Engine.Error(e.ToString());
				more = false;
			}
			if (c.stopped) return;
			if (!more) {
				c.done = true;
				running.Remove(c);
				foreach (var w in running.ToArray()) if (!w.stopped && ReferenceEquals(w.wait, c)) Advance(w);
				return;
			}
			c.wait = c.routine.Current;
			c.frame = Engine.frame;
			if (c.wait is WaitForSeconds s) c.until = Time.now + s.seconds;
		}

		// After Update: routines that yielded in an earlier frame and whose wait is over.
		internal static void Tick() {
			foreach (var c in running.ToArray()) {
				if (c.stopped || c.wait is WaitForEndOfFrame || c.frame >= Engine.frame) continue;
				bool ready = c.wait switch {
					WaitForSeconds _ => Time.now >= c.until,
					Coroutine k => k.done,
					AsyncOperation a => a.isDone,
					_ => true
				};
				if (ready) Advance(c);
			}
		}

		internal static void EndOfFrame() {
			foreach (var c in running.ToArray()) if (!c.stopped && c.wait is WaitForEndOfFrame) Advance(c);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine) {
			foreach (var c in running.ToArray()) if (ReferenceEquals(c.owner, owner) && ReferenceEquals(c.routine, routine)) Stop(c);
		}

		internal static void StopAll(MonoBehaviour owner) {
			for (int i = running.Count - 1; i >= 0; i--) if (ReferenceEquals(running[i].owner, owner)) Stop(running[i]);
		}

		// A routine waiting for a stopped one waits for ever, as in Unity.
		static void Stop(Coroutine c) {
			c.stopped = true;
			running.Remove(c);
		}
	}
}
