// A one-time fade of a renderer's material: runonce takes its alpha from `from` to `to` in `time`
// seconds, then the component disables itself; clear puts it back at `from`.
using UnityEngine;

namespace TorraLor
{
	public class changeALPHA_once : MonoBehaviour
	{
		public float from = 0f;
		public float to = 1f;
		public float time = 0.5f;
		float elapsed;
		bool running;

		public void clear()
		{
			running = false;
			elapsed = 0;
			setAlpha(from);
		}

		public void runonce()
		{
			running = true;
			elapsed = 0;
		}

		void Update()
		{
			if (!running)
				return;
			elapsed += Time.deltaTime;
			float k = Mathf.Clamp01(elapsed / time);
			setAlpha(from + (to - from) * k);
			if (k >= 1)
			{
				running = false;
				enabled = false;
			}
		}

		void setAlpha(float a)
		{
			Material m = GetComponent<Renderer>().material;
			Color c = m.color;
			c.a = a;
			m.color = c;
		}
	}
}
