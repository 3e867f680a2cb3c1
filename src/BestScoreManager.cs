using System;
using Microsoft.Win32;

namespace StarDefender {
	/// <summary>
	/// The best score of each difficulty, kept in the registry beside the game's other settings;
	/// -1 means none is saved.
	/// </summary>
	class BestScoreManager {
		private static BestScoreManager instance;
		private string reg_key = @"Software\SellaVex\StDef1";
		private string[] value_names = { "easy_score", "medium_score", "hard_score" };
		private int[] scores = { -1, -1, -1 };

		public static BestScoreManager GetInstance() {
			if (instance == null)
				instance = new BestScoreManager();
			return instance;
		}

		public void ReadScores() {
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(reg_key);
			for (int i = 0; i < scores.Length; i++) {
				object v = null;
				if (regKey != null)
					v = regKey.GetValue(value_names[i]);
				scores[i] = v == null ? -1 : (int)v;
			}
			if (regKey != null)
				regKey.Close();
		}

		public int GetEasyScore() { return scores[0]; }
		public int GetMediumScore() { return scores[1]; }
		public int GetHardScore() { return scores[2]; }

		/// <summary>
		/// Difficulty is 1 easy, 2 medium, 3 hard. Stores the score and returns 1 when it beats that
		/// level's best or none is saved; else returns 0.
		/// </summary>
		public int SaveScores(int difficulty, int score) {
			ReadScores();
			int i = difficulty - 1;
			if (scores[i] >= 0 && score <= scores[i])
				return 0;
			RegistryKey regKey = Registry.LocalMachine.CreateSubKey(reg_key);
			regKey.SetValue(value_names[i], score);
			regKey.Close();
			scores[i] = score;
			return 1;
		}
	}
}
