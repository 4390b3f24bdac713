// The fitness games' sound: background music and effect clips on two AudioSources, as the settings allow.
using UnityEngine;

namespace QUARORIO_GAME1
{
	public class soundControl : MonoBehaviour
	{
		public static soundControl instance;
		public AudioSource bgm;
		public AudioSource effect;
		public AudioClip[] bgClips;
		public AudioClip[] effectClips;

		soundControl()
		{
			instance = this;
		}

		void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}

		public void playBgSound(int i)
		{
			if (!GameConfig.enableBGM)
				return;
			bgm.clip = bgClips[i];
			bgm.Play();
		}

		// Loading sends this when the game's scene is in: its music, clip 1, starts.
		void playback1()
		{
			playBgSound(1);
		}

		public void PauseBGM()
		{
			bgm.Pause();
		}

		public void ResumeBGM()
		{
			bgm.UnPause();
		}

		public void playEffectSound(int i)
		{
			if (!GameConfig.enableSE)
				return;
			effect.clip = effectClips[i];
			effect.Play();
		}
	}
}
