/*
 * An enemy ship: SetType picks a polygon shape scaled by the form's scale factor; the ship turns
 * toward and flies to a destination, can fire at a target in range, and after Kill breaks into
 * drifting particles until removed. Move advances the state each tick and reports whether a redraw
 * is needed. Draw rotates the shape about its centre (Rotate), shifts it to screen coordinates
 * (MoveOffset) and paints it. Draw also counts down shot_timer, so reloading advances per frame
 * drawn. Shot rearms the timer after CanShot finds it expired, and callers read remove to discard
 * the ship.
 */
using System;
using System.Drawing;

namespace StarDefender {
	class AttackerObject {
		public double px;
		public double py;
		public int width;
		public int height;
		public double dest_x;
		public double dest_y;
		/// <summary>
		/// A value of -1 means no target, and CanShot refuses to fire while either coordinate is
		/// negative.
		/// </summary>
		public double target_x;
		public double target_y;
		public Type type;
		public int hit_points;
		private int drawing_off_x;
		private int drawing_off_y;
		public int angle;
		public int dest_angle;
		private double speed;
		private Point[] points;
		private Point[] drawing_points;
		private SolidBrush yellow;
		private SolidBrush orange;
		private SolidBrush blue;
		private SinCosTable sinCosTable;
		private int scaleFactor;
		private int shoot_range;
		private int shot_speed = 10;
		/// <summary>
		/// Counts down once per drawn frame; firing is allowed only while it is below zero.
		/// </summary>
		private int shot_timer;
		/// <summary>
		/// 0 while flying, 1 after Kill; Move and Draw branch on this value.
		/// </summary>
		public int exploding;
		private Point[] exploding_points;
		private Point[] exploding_speeds;
		public int dying_time;
		public int dying_size = 10;
		public int remove;

		private SolidBrush object_color;
		private Pen object_pen;
		private SolidBrush explode_color;

		public enum Type : int { Scout, SmallDestroyer, Destroyer, Cruiser, BattleShip };

		/// <summary>
		/// All three must hold: the target is closer than shoot_range, the heading is within 5
		/// units of dest_angle, and shot_timer has run below zero.
		/// </summary>
		public bool CanShot() {
			if (target_x < 0 || target_y < 0) return false;
			double dx = target_x - px;
			double dy = target_y - py;
			double d =System.Math.Sqrt(dx * dx + dy * dy);
			if (d < shoot_range && System.Math.Abs(dest_angle - angle) < 5 && shot_timer < 0)
				return true;
			return false;
		}

		/// <summary>
		/// Spawns 5 to 14 particles, since r.Next(10) + 5 gives 5..14. They are scattered inside
		/// the bounding box around px and py, and each gets a velocity in [-3*scale, 3*scale) per
		/// axis. Example: a scale-1 Scout of width 10 gets dying_size 5, which Move lowers to -1 on
		/// the sixth tick and then sets remove.
		/// </summary>
		public void Kill() {
			exploding = 1;
			Random r = new Random(); 
			int count = r.Next(10) + 5;
			exploding_points = new Point[count];
			exploding_speeds = new Point[count];
			dying_size = width / 2;
			for (int i = 0; i < count; i++) {
				exploding_points[i] = new Point((int)(px - width / 2 + r.Next(width)), (int)(py - height / 2 + r.Next(height)));
				exploding_speeds[i] = new Point(r.Next(6 * scaleFactor) - 3 * scaleFactor, r.Next(6 * scaleFactor) - 3 * scaleFactor);
			}
		}

		public AttackerObject() {
			yellow = new SolidBrush(Color.Yellow);
			orange = new SolidBrush(Color.Orange);
			blue = new SolidBrush(Color.Blue);
			sinCosTable = SinCosTable.GetInstance();
			// scaleFactor must be read before SetType runs, because SetType multiplies the shape,
			// speed and range by it.
			scaleFactor = DefenderForm.GetInstance().GetScaleFactor();
			shot_timer = 10000;
			target_x = target_y = -1;
			// The default Scout shape means points and drawing_points exist before any other
			// SetType call.
			SetType(Type.Scout);
		}

		/// <summary>
		/// The point arrays are rebuilt on each call, so the in-place scaling below never
		/// compounds. Example: a Destroyer at scale 2 ends with width 28, height 44, speed 6 and
		/// range 420.
		/// </summary>
		public void SetType(Type t) {
			type = t;
			angle = 0;
			if (type == Type.Scout) {
				points = new Point[3];
				drawing_points = new Point[3];
				points[0] = new Point(5, 0);
				points[1] = new Point(0, 10);
				points[2] = new Point(10, 10);
				speed = 5 * scaleFactor;
				shoot_range = 80 * scaleFactor;
				shot_speed = 10;
				hit_points = 20;
				dying_time = 100;
				object_color = new SolidBrush(Color.Yellow);
			}
			else if (type == Type.SmallDestroyer) {
				points = new Point[4];
				drawing_points = new Point[4];
				points[0] = new Point(5, 0);
				points[1] = new Point(0, 14);
				points[2] = new Point(5, 10);
				points[3] = new Point(10, 14);
				speed = 4 * scaleFactor;
				shoot_range = 150 * scaleFactor;
				shot_speed = 10;
				hit_points = 40;
				dying_time = 150;
				object_color = new SolidBrush(Color.Yellow);
			}
			else if (type == Type.Destroyer) {
				points = new Point[4];
				drawing_points = new Point[4];
				points[0] = new Point(7, 0);
				points[1] = new Point(0, 22);
				points[2] = new Point(7, 14);
				points[3] = new Point(14, 22);
				speed = 3 * scaleFactor;
				shoot_range = 210 * scaleFactor;
				shot_speed = 14;
				hit_points = 60;
				dying_time = 200;
				object_color = new SolidBrush(Color.OrangeRed);
			}
			else if (type == Type.Cruiser) {
				points = new Point[5];
				drawing_points = new Point[5];
				points[0] = new Point(5, 0);
				points[1] = new Point(10, 14);
				points[2] = new Point(10, 25);
				points[3] = new Point(0, 25);
				points[4] = new Point(0, 14);
				speed = 2 * scaleFactor;
				shoot_range = 270 * scaleFactor;
				shot_speed = 16;
				hit_points = 100;
				dying_time = 230;
				object_color = new SolidBrush(Color.White);
				object_pen = new Pen(Color.Red, 3f);
			}
			else if (type == Type.BattleShip) {
				points = new Point[6];
				drawing_points = new Point[6];
				points[0] = new Point(8, 0);
				points[1] = new Point(16, 10);
				points[2] = new Point(16, 30);
				points[3] = new Point(8, 24);
				points[4] = new Point(0, 30);
				points[5] = new Point(0, 10);
				speed = 1 * scaleFactor;
				shoot_range = 330 * scaleFactor;
				shot_speed = 20;
				hit_points = 160;
				dying_time = 260;
				object_color = new SolidBrush(Color.LightGreen);
			}
			width = 0;
			height = 0;
			// Each type's new points are scaled in place; width and height become the scaled
			// bounding box.
			for (int i = 0; i < drawing_points.Length; i++) {
				points[i].X *= scaleFactor;
				points[i].Y *= scaleFactor;
				if (points[i].X > width) width = points[i].X;
				if (points[i].Y > height) height = points[i].Y;

			}
			// The first shot must wait shot_speed drawn frames.
			shot_timer = shot_speed;
		}

		public Type GetAttackerType() {
			return type;
		}

		public void SetPos(int x, int y) {
			px = x;
			py = y;
		}

		public int GetPx() {
			return (int)px;
		}

		public int GetPy() {
			return (int)py;
		}

		/// <summary>
		/// Rotates each base point about the bounding-box centre by angle, using x·cos − y·sin and
		/// x·sin + y·cos. The result is written into drawing_points, which MoveOffset then adds to,
		/// so Rotate must run first.
		/// </summary>
		public void Rotate() {
			int center_x = width / 2;
			int center_y = height / 2;
			for (int i = 0; i < drawing_points.Length; i++) {
				drawing_points[i].X = points[i].X - center_x;
				drawing_points[i].Y = points[i].Y - center_y;
				double x = drawing_points[i].X;
				double y = drawing_points[i].Y;
				drawing_points[i].X = (int)(x * sinCosTable.Cos(angle) - y * sinCosTable.Sin(angle));
				drawing_points[i].Y = (int)(x * sinCosTable.Sin(angle) + y * sinCosTable.Cos(angle));
				drawing_points[i].X += center_x;
				drawing_points[i].Y += center_y;
			}
		}

		public void SetDrawingOffset(int x, int y) {
			drawing_off_x = x;
			drawing_off_y = y;
		}

		/// <summary>
		/// Shifts the rotated shape so its centre lands on (px, py) minus the drawing offset.
		/// </summary>
		public void MoveOffset() {
			for (int i = 0; i < drawing_points.Length; i++) {
				drawing_points[i].X += (int)px - drawing_off_x - width / 2;
				drawing_points[i].Y += (int)py - drawing_off_y - height / 2;
			}
		}

		public void SetDestPos(int x, int y) {
			dest_x = x;
			dest_y = y;
		}

		/// <summary>
		/// The turn rate per tick is speed / scaleFactor * 8 angle units: 40 for a Scout, 8 for a
		/// BattleShip. A smaller remaining difference snaps straight to dest_angle. Position then
		/// steps along the current heading as in AttackerBullet, snapping to the destination when
		/// within one speed.
		/// </summary>
		public int Move() {
			int need_redraw = 0;
			if (exploding == 0) {
				dest_angle = DefenderForm.GetInstance().CalcAngle(new Point((int)px, (int)py), new Point((int)dest_x, (int)dest_y));
				if (System.Math.Abs(dest_angle - angle) > speed / scaleFactor * 8) {
					if (dest_angle > angle)
						angle += (int)speed / scaleFactor * 8;
					else
						angle -= (int)speed / scaleFactor * 8;
					need_redraw = 1;
				}
				else if (dest_angle != angle) {
					angle = dest_angle;
					need_redraw = 1;
				}
				double dx = speed * sinCosTable.Sin(angle);
				double dy = -speed * sinCosTable.Cos(angle);
				if (px != dest_x) {
					if (System.Math.Abs(dest_x - px) >= speed) {
						px += dx;
					} else {
						px = dest_x;
					}
					need_redraw = 1;
				}
				if (py != dest_y) {
					if (System.Math.Abs(dest_y - py) >= speed) {
						py += dy;
					}
					else {
						py = dest_y;
					}
					need_redraw = 1;
				}
				return need_redraw;
			}
			else if (exploding == 1) {
				// While exploding, particles drift by their fixed velocities. The ship is removed
				// once either dying_size or dying_time drops below zero.
				for (int i = 0; i < exploding_points.Length; i++) {
					exploding_points[i].X += exploding_speeds[i].X;
					exploding_points[i].Y += exploding_speeds[i].Y;
					need_redraw = 1;
				}
				dying_size--;
				dying_time--;
				if (dying_time < 0 || dying_size < 0)
					remove = 1;
			}
			return need_redraw;
		}

		public void Draw(Graphics g) {
			if (object_color == null) return;
			if (exploding == 0) {
				Rotate();
				MoveOffset();
				// Skips painting when the first vertex lies outside a -50..800 window. This return
				// also skips the shot_timer countdown, so an off-screen ship does not reload.
				if (drawing_points[0].X + 50 < 0 || drawing_points[0].X > 800
					|| drawing_points[0].Y + 50 < 0 || drawing_points[0].Y > 800)
					return;
				if (type == Type.Scout) {
					g.FillPolygon(object_color, drawing_points);
				}
				else if (type == Type.SmallDestroyer) {
					g.FillPolygon(object_color, drawing_points);
				}
				else if (type == Type.Destroyer) {
					g.FillPolygon(object_color, drawing_points);
				}
				else if (type == Type.Cruiser) {
					// The Cruiser's outline is drawn first and then filled over, leaving only the
					// outer part of the 3-pixel red stroke visible.
					g.DrawPolygon(object_pen, drawing_points);
					g.FillPolygon(object_color, drawing_points);
				}
				else if (type == Type.BattleShip) {
					g.FillPolygon(object_color, drawing_points);
				}
				shot_timer--;
			}
			if (exploding == 1) {
				if (explode_color == null) explode_color = new SolidBrush(Color.OrangeRed);
				for (int i = 0; i < exploding_points.Length; i++) {
					// Particles are circles whose diameter is dying_size, so they shrink as Move
					// lowers it.
					g.FillEllipse(explode_color, new Rectangle(exploding_points[i].X - drawing_off_x, exploding_points[i].Y - drawing_off_y, dying_size, dying_size));
				}
			}
		}

		/// <summary>
		/// Rearms only an expired timer; calling it at any other time changes nothing.
		/// </summary>
		public void Shot() {
			if (shot_timer < 0)
				shot_timer = shot_speed;
		}
	}
}
