/*
 * Tracks remaining demo minutes in the local-machine registry. CheckExpirationTime loads the
 * count, writes 60 when the key or value cannot be read, and returns -1 once the count is
 * negative. In demo mode a one-minute timer decrements the count and writes it back on each tick.
 * Once it drops below zero, the tick shows the about dialog unless it is already open, and exits
 * if that dialog is cancelled.
 */
using System;
using Microsoft.Win32;

namespace StarDefender {
	public class ExpirationManager {
		private int minutesLeft;
		private bool demoVersion;
		private bool expired;

		private System.Windows.Forms.Timer expTimer = new System.Windows.Forms.Timer();
		string reg_key = @"Software\SellaVex\StDef1";

		/// <summary>
		/// The timer starts at once, so CheckExpirationTime should run before the first tick,
		/// otherwise the count starts from zero.
		/// </summary>
		public ExpirationManager(bool dv) {
			expTimer.Interval = 1000 * 60;
			expTimer.Enabled = true;
			expTimer.Tick += new EventHandler(this.expTimer_Tick);
			demoVersion = dv;
		}

		public void expTimer_Tick(object sender, EventArgs e) {
			if (demoVersion == false) return;
			if (sender == expTimer) {
				minutesLeft--;
				RegistryKey regKey = Registry.LocalMachine.CreateSubKey(reg_key);
				regKey.SetValue("minutesLeft", minutesLeft);
				regKey.Close();

				if (minutesLeft < 0 && DefenderForm.GetInstance().aboutShown == 0) {
					AboutForm f = new AboutForm();
					if (f.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
						DefenderForm.GetInstance().Exit();
				}
			}
		}

		public int CheckExpirationTime() {
			try {
				RegistryKey regKey = Registry.LocalMachine.OpenSubKey(reg_key);
				// Read under the name the tick writes: Mono's registry tells value names apart by
				// case.
				minutesLeft = (int) regKey.GetValue("minutesLeft");
				regKey.Close();
			}
			catch (Exception) {
				RegistryKey regKey = Registry.LocalMachine.CreateSubKey(reg_key);
				regKey.SetValue("minutesLeft", 60);
				minutesLeft = 60;
				regKey.Close();
			}
			if (minutesLeft < 0)
				return -1;
			return minutesLeft;
		}

		public bool IsDemoVersion() { return demoVersion;}
		public int GetMinutesLeft() { return minutesLeft;}
		public bool IsExpired() {return expired;}
	}
}
