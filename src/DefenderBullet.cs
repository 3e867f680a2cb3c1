/*
 * Moves a cannon shot in a straight line toward a fixed target point and draws it as a filled
 * circle. SetType must run before Move and Draw, since it sets the speed, size and brush. The
 * first Move copies the start point into the double position that later steps build on.
 */
using System;
using System.Drawing;

namespace StarDefender {
	/// <summary>
	/// A cannon's shot: it starts at start_x/start_y and flies toward target_x/target_y by its
	/// speed each frame; once within one step it sets remove, which the form reads as a hit.
	/// </summary>
	class DefenderBullet {
		public int start_x;
		public int start_y;
		public int target_x;
		public int target_y;
		public int attacker_index;
		public int remove;
		/// <summary>
		/// Kept as doubles so that fractional steps add up instead of being cut off each frame.
		/// </summary>
		private double px;
		private double py;
		private bool started;
		private int speed;
		private int damage;
		private int size;
		private int drawing_off_x;
		private int drawing_off_y;
		private SolidBrush brush;

		public enum Type : int { LaserBullet, Rocket, AtomicBullet };

		public void SetType(Type t) {
			int scaleFactor = DefenderForm.GetInstance().GetScaleFactor();
			if (t == Type.LaserBullet) {
				speed = 12 * scaleFactor;
				damage = 6;
				size = 3 * scaleFactor;
				brush = new SolidBrush(Color.Cyan);
			}
			else if (t == Type.Rocket) {
				speed = 9 * scaleFactor;
				damage = 15;
				size = 4 * scaleFactor;
				brush = new SolidBrush(Color.Orange);
			}
			else {
				speed = 7 * scaleFactor;
				damage = 30;
				size = 6 * scaleFactor;
				brush = new SolidBrush(Color.Magenta);
			}
		}

		public int GetDamage() {
			return damage;
		}

		public void Move() {
			if (!started) {
				px = start_x;
				py = start_y;
				started = true;
			}
			double dx = target_x - px;
			double dy = target_y - py;
			double d = Math.Sqrt(dx * dx + dy * dy);
			// For example, from 0,0 toward 30,40 at speed 12, d is 50, so the shot moves to 7.2,
			// 9.6. Once d is 12 or less, it lands exactly on the target.
			if (d <= speed) {
				px = target_x;
				py = target_y;
				remove = 1;
			}
			else {
				px += dx * speed / d;
				py += dy * speed / d;
			}
		}

		public void SetDrawingOffset(int x, int y) {
			drawing_off_x = x;
			drawing_off_y = y;
		}

		public void Draw(Graphics g) {
			g.FillEllipse(brush, new Rectangle((int)px - drawing_off_x - size / 2, (int)py - drawing_off_y - size / 2, size, size));
		}
	}
}
