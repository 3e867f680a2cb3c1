using System;
using System.Drawing;

namespace StarDefender {
	/// <summary>
	/// One building: it goes up from 1 hit point to its maximum, then works while it is linked to
	/// power, sends its drones out (extractors and repair stations) or counts down to its next
	/// shot (cannons), and bursts into particles once it is killed.
	/// </summary>
	class GameObject {
		public int x;
		public int y;
		public int width;
		public int height;
		public Type type;
		public int state;
		public int hit_points;
		private int max_hit_points;
		public int remove;
		public bool connected;
		public int shot_range;
		public int shot_speed;
		public int shot_timer;
		public int mineral_cost;
		private int energy;
		private int scaleFactor;
		public Point[] exploding_points;
		private Point[] exploding_speeds;
		public int dying_size;
		public Drone[] child_objects = new Drone[0];

		public enum Type : int { SolarStation, EnergyRelay, Extractor, RepairStation, LaserCannon, RocketCannon, AtomicCannon };

		public class State {
			public const int Initial = 0, Normal = 1, Busy = 2, DyingState = 3;
		}

		/// <summary>
		/// An extractor's or repair station's drone: it flies from home to its goal and back a
		/// few pixels a frame.
		/// </summary>
		public class Drone {
			public double x;
			public double y;
			public int width;
			public int height;
			public int state = State.Normal;
			// The building a repair drone mends, or for an extractor's drone 0 once it has its asteroid; -1 for none.
			public int target = -1;
			public Point dest;

			/// <summary>
			/// Steps toward (to_x, to_y) and returns true once there.
			/// </summary>
			public bool MoveTo(int to_x, int to_y, int speed) {
				double dx = to_x - x;
				double dy = to_y - y;
				double d = Math.Sqrt(dx * dx + dy * dy);
				if (d <= speed) {
					x = to_x;
					y = to_y;
					return true;
				}
				x += dx * speed / d;
				y += dy * speed / d;
				return false;
			}
		}

		public GameObject() {
			scaleFactor = DefenderForm.GetInstance().GetScaleFactor();
		}

		public void SetType(Type t) {
			type = t;
			state = State.Initial;
			hit_points = 1;
			int drones = 0;
			if (type == Type.SolarStation) {
				max_hit_points = 100;
				mineral_cost = 200;
				energy = 150;
			}
			else if (type == Type.EnergyRelay) {
				max_hit_points = 40;
				mineral_cost = 10;
				energy = -5;
			}
			else if (type == Type.Extractor) {
				max_hit_points = 80;
				mineral_cost = 40;
				energy = -20;
				drones = 2;
			}
			else if (type == Type.RepairStation) {
				max_hit_points = 80;
				mineral_cost = 280;
				energy = -20;
				drones = 2;
			}
			else if (type == Type.LaserCannon) {
				max_hit_points = 80;
				mineral_cost = 90;
				energy = -20;
				shot_range = 100 * scaleFactor;
				shot_speed = 10;
			}
			else if (type == Type.RocketCannon) {
				max_hit_points = 100;
				mineral_cost = 140;
				energy = -30;
				shot_range = 150 * scaleFactor;
				shot_speed = 20;
			}
			else if (type == Type.AtomicCannon) {
				max_hit_points = 120;
				mineral_cost = 180;
				energy = -40;
				shot_range = 200 * scaleFactor;
				shot_speed = 35;
			}
			shot_timer = shot_speed;
			child_objects = new Drone[drones];
			for (int i = 0; i < drones; i++) {
				child_objects[i] = new Drone();
				child_objects[i].width = child_objects[i].height = 4 * scaleFactor;
				child_objects[i].x = GetHomeX();
				child_objects[i].y = GetHomeY();
			}
		}

		private int GetHomeX() {
			return x + width / 2 - 2 * scaleFactor;
		}

		private int GetHomeY() {
			return y + height / 2 - 2 * scaleFactor;
		}

		private bool IsWorking() {
			return state == State.Normal && connected;
		}

		/// <summary>
		/// Returns nonzero when the building has just been finished, so the form relinks the power
		/// network.
		/// </summary>
		public int AdvanceFrame() {
			if (state == State.DyingState) {
				for (int i = 0; i < exploding_points.Length; i++) {
					exploding_points[i].X += exploding_speeds[i].X;
					exploding_points[i].Y += exploding_speeds[i].Y;
				}
				dying_size--;
				if (dying_size < 0)
					remove = 1;
				return 0;
			}
			if (state == State.Initial) {
				hit_points++;
				if (hit_points >= max_hit_points) {
					hit_points = max_hit_points;
					state = State.Normal;
					return 1;
				}
				return 0;
			}
			if (!IsWorking()) return 0;
			shot_timer--;
			int speed = 3 * scaleFactor;
			DefenderForm df = DefenderForm.GetInstance();
			for (int i = 0; i < child_objects.Length; i++) {
				Drone d = child_objects[i];
				if (type == Type.Extractor) {
					// An idle drone flies to the nearest asteroid and mines it, then carries the
					// minerals home while busy.
					if (d.state == State.Normal) {
						if (d.target < 0) {
							d.dest = Map.GetInstance().FindClosesPoint(new Point(x + width / 2, y + height / 2), true);
							d.target = 0;
						}
						if (d.MoveTo(d.dest.X, d.dest.Y, speed)) {
							Map.GetInstance().AsteroidSubstractMinerals(Map.GetInstance().FindClosesAsteroidIndex(d.dest));
							d.state = State.Busy;
						}
					}
					else if (d.MoveTo(GetHomeX(), GetHomeY(), speed)) {
						df.AddMinerals(10);
						d.state = State.Normal;
						d.target = -1;
					}
				}
				else if (type == Type.RepairStation) {
					// A busy drone flies to its damaged building and mends it as long as the form
					// lets it; an idle one flies home and looks for the next.
					if (d.state == State.Busy) {
						if (d.MoveTo(d.dest.X, d.dest.Y, speed) && df.RepairGameObject(d.target, (int)d.x, (int)d.y) == 0)
							d.state = State.Normal;
					}
					else if (d.MoveTo(GetHomeX(), GetHomeY(), speed)) {
						d.target = df.FindDamagedObject();
						if (d.target >= 0) {
							d.dest = df.GetObjectPos(d.target);
							d.state = State.Busy;
						}
					}
				}
			}
			return 0;
		}

		public bool CanShot() {
			return shot_range > 0 && IsWorking() && shot_timer < 0;
		}

		/// <summary>
		/// Only the first call acts: the building bursts into 5 to 14 particles inside its box.
		/// </summary>
		public void Kill() {
			if (state == State.DyingState) return;
			state = State.DyingState;
			Random r = new Random();
			int count = r.Next(10) + 5;
			exploding_points = new Point[count];
			exploding_speeds = new Point[count];
			dying_size = width / 2;
			for (int i = 0; i < count; i++) {
				exploding_points[i] = new Point(x + r.Next(width), y + r.Next(height));
				exploding_speeds[i] = new Point(r.Next(6 * scaleFactor) - 3 * scaleFactor, r.Next(6 * scaleFactor) - 3 * scaleFactor);
			}
		}

		/// <summary>
		/// Adds one hit point to a built building; returns 0 once it is whole.
		/// </summary>
		public int Repair() {
			if (state != State.Normal || hit_points >= max_hit_points) return 0;
			hit_points++;
			return 1;
		}

		/// <summary>
		/// A built solar station gives its output; any other building takes its use while it is
		/// built and linked.
		/// </summary>
		public int GetEnergy() {
			if (state != State.Normal) return 0;
			if (type == Type.SolarStation || connected) return energy;
			return 0;
		}

		public int GetPX() { return x; }
		public int GetPY() { return y; }
		public int GetWidth() { return width; }
		public int GetHeight() { return height; }
		public int GetHitPoints() { return hit_points; }
		public int GetMaxHitPoints() { return max_hit_points; }
		public int GetState() { return state; }
		public Type GetObjectType() { return type; }
	}
}
