// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): coroutines and Invoke; messages are sent by Engine.
using System.Collections;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		// Runs the routine up to its first yield; an inactive object cannot start one (an error, as in Unity).
		public Coroutine StartCoroutine(IEnumerator routine) {
			if (destroyed || !go.activeInHierarchy) {
				Engine.Error("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine) {
			Coroutines.Stop(this, routine);
		}

		public void StopAllCoroutines() {
			Coroutines.StopAll(this);
		}

		// Calls the method (private or inherited too) after time seconds of scaled time, unless this is destroyed first.
		public void Invoke(string methodName, float time) {
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, at = Time.now + time, frame = Engine.frame });
		}
	}
}
