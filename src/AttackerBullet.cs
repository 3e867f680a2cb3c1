/*
 * A bullet that flies from its position toward a fixed destination, stepping along a heading taken
 * from the shared sine/cosine table, and is drawn as a 4-by-4 square. SetType sets its colour and
 * damage. Move advances it each tick and sets remove once it has stayed still for more than three
 * moves.
 */
using System;
using System.Drawing;

namespace StarDefender {
	class AttackerBullet {
		public class Type {
			public const int ScoutBullet = 0, SmallDestroyerBullet = 1, DestroyerBullet = 2, CruiserBullet = 3, BattleShipBullet = 4;
		}
		public int type;
		public double px;
		public double py;
		public int dest_x;
		public int dest_y;
		public int angle;
		public int speed;
		public int drawing_off_x;
		public int drawing_off_y;
		private SinCosTable sinCosTable;
		public int remove;
		public int moved;
		public int damage;
		private SolidBrush brush;
		/// <summary>
		/// Starts from white with damage 1, so a type value with no branch keeps those defaults.
		/// Each known type then overrides both.
		/// </summary>
		public void SetType(int t) {
			type = t;
			brush = new SolidBrush(Color.White);
			damage = 1;
			if (type == Type.ScoutBullet) {
				brush = new SolidBrush(Color.White);
				damage = 2;
			}
			if (type == Type.SmallDestroyerBullet) {
				brush = new SolidBrush(Color.Yellow);
				damage = 4;
			}
			if (type == Type.DestroyerBullet){
				brush = new SolidBrush(Color.LightGreen);
				damage = 5;
			}
			if (type == Type.CruiserBullet) {
				brush = new SolidBrush(Color.LightBlue);
				damage=7;
			}
			if (type == Type.BattleShipBullet) {
				brush = new SolidBrush(Color.Red);
				damage=9;
			}
		}
		public AttackerBullet(){
			sinCosTable = SinCosTable.GetInstance();
			remove = 0;
			moved = 0;
			damage = 1;
		}

		public void Draw(Graphics g) {
			// Subtracting the drawing offset turns world coordinates into screen coordinates.
			g.FillRectangle(brush, new Rectangle((int)px - drawing_off_x, (int)py - drawing_off_y, 4, 4));
		}

		/// <summary>
		/// Each axis steps by its heading component until it is within one speed of the
		/// destination, then snaps there; example: speed 10, px 95, dest_x 100 gives px = 100. The
		/// step follows angle, not the line to the destination, so the axes only converge when
		/// angle aims there. Angle 0 moves toward negative y.
		/// </summary>
		public void Move() {
			double dx = speed * sinCosTable.Sin(angle);
			double dy = -speed * sinCosTable.Cos(angle);
			moved++;
			if (px != dest_x) {
				if (System.Math.Abs(dest_x - px) >= speed)
					px += dx;
				else
					px = dest_x;
				moved = 0;
			}
			if (py != dest_y) {
				if (System.Math.Abs(dest_y - py) >= speed)
					py += dy;
				else
					py = dest_y;
				moved = 0;
			}
			if (moved > 3) remove = 1;
		}
		public void SetDrawingOffset(int x, int y) {
			drawing_off_x = x;
			drawing_off_y = y;
		}
	}
}
