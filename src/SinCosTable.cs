using System;

namespace StarDefender {
	/// <summary>
	/// Sine and cosine of whole degrees, looked up in 360-entry tables; any int angle, negative
	/// or past 359, is folded into 0 to 359 first.
	/// </summary>
	class SinCosTable {
		private double[] sin_table = new double[360];
		private double[] cos_table = new double[360];
		private static SinCosTable instance;

		public static SinCosTable GetInstance() {
			return instance;
		}

		public SinCosTable() {
			for (int i = 0; i < 360; i++) {
				sin_table[i] = Math.Sin(i * Math.PI / 180);
				cos_table[i] = Math.Cos(i * Math.PI / 180);
			}
			instance = this;
		}

		private int Fold(int angle) {
			angle %= 360;
			if (angle < 0) angle += 360;
			return angle;
		}

		public double Sin(int angle) {
			return sin_table[Fold(angle)];
		}

		public double Cos(int angle) {
			return cos_table[Fold(angle)];
		}
	}
}
