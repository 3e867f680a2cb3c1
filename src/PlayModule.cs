using System;
using System.Media;

namespace StarDefender {
	/// <summary>
	/// Plays the game's WAV sounds while sound is enabled.
	/// </summary>
	class PlayModule {
		private static PlayModule instance;
		private bool sound_enabled = true;

		public static PlayModule GetInstance() {
			if (instance == null)
				instance = new PlayModule();
			return instance;
		}

		/// <summary>
		/// Starts the sound and returns at once, so the frame is not held up.
		/// </summary>
		public void Play(string path) {
			if (sound_enabled)
				new SoundPlayer(path).Play();
		}

		public void EnableSound() {
			sound_enabled = true;
		}

		public void DisableSound() {
			sound_enabled = false;
		}

		public bool IsSoundEnabled() {
			return sound_enabled;
		}
	}
}
