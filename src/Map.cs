/*
 * Holds the asteroid field of a world sized from the form's scale factor, plus the viewport offset
 * and minimap size that drawing needs. Generate builds the field and needs SetDataDir first, since
 * bitmap paths are built from strDataDir; StartVP then centres the view on the first asteroid.
 * SetScreenSize must run before DrawMiniMap, which scales world positions into the corner box it
 * sizes. The nearest-asteroid lookups skip asteroids with no minerals, and RemoveDeadAsteroids
 * refills and moves those instead of deleting them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace StarDefender
{
	class Map
	{
		List<Asteroid> asteroidList = new List<Asteroid>();
		int width, height;
		int vpx, vpy;
		int screen_w, screen_h;
		int minimapW, minimapH;

		string strDataDir;

		/// <summary>
		/// Set by each constructor call, so GetInstance returns the most recently built map.
		/// </summary>
		static Map instance;

		public static Map GetInstance()
		{
			return instance;
		}

		 
		public Map()
		{
			// With scale factor 2 the world is 3000 by 4200.
			width = DefenderForm.GetInstance().GetScaleFactor()*1500;
			height = DefenderForm.GetInstance().GetScaleFactor()*2100;
			instance = this;
		}

		public int FindClosesAsteroidIndex(Point p)
		{
			// Squared distance, so only asteroids closer than 3000 units can win; if none
			// qualifies, index 0 is returned.
			double dist = 9000000;
			int closes = 0;
			for(int i = 0;i<asteroidList.Count;i++)
			{
				double curr_dist = (p.X - asteroidList[i].GetPX()) * (p.X - asteroidList[i].GetPX()) +
					(p.Y - asteroidList[i].GetPY()) * (p.Y - asteroidList[i].GetPY());
				if (curr_dist < dist && asteroidList[i].GetMinerals()>0)
				{
					dist = curr_dist;
					closes = i;
				}
			}

			return closes;
		}
		
		public void AsteroidSubstractMinerals(int index)
		{
			// An index at or past the end is ignored; each call takes 10 minerals.
			if (asteroidList.Count > index)
			{
				asteroidList[index].SetMinerals(asteroidList[index].GetMinerals() - 10);
			}
		}

		/// <summary>
		/// Same search as FindClosesAsteroidIndex, but returns a position. With add_random the
		/// point lands in the middle half of the asteroid's box: for a width of 64, X gains 16 to
		/// 47.
		/// </summary>
		public Point FindClosesPoint(Point p, bool add_random)
		{
			double dist = 9000000;
			int closes = 0;
			for (int i = 0; i < asteroidList.Count; i++)
			{
				double curr_dist = (p.X - asteroidList[i].GetPX()) * (p.X - asteroidList[i].GetPX()) +
					(p.Y - asteroidList[i].GetPY()) * (p.Y - asteroidList[i].GetPY());
				if (curr_dist < dist && asteroidList[i].GetMinerals() > 0)
				{
					dist = curr_dist;
					closes = i;
				}
			}
			Point res = new Point(asteroidList[closes].GetPX(), asteroidList[closes].GetPY());
			if (add_random)
			{
				Random r = new Random();
				res.X += r.Next(asteroidList[closes].GetWidth() / 2) + asteroidList[closes].GetWidth() / 4;
				res.Y += r.Next(asteroidList[closes].GetHeight() / 2) + asteroidList[closes].GetHeight() / 4;
			}
			return res;
		}

		public void Draw(Graphics g)
		{
			// The viewport is negated and passed as each asteroid's drawing offset.
			Point p = new Point(-vpx, -vpy);
			for (int i = 0; i < asteroidList.Count; i++)
			{
				asteroidList[i].Draw(g, p);
			}
		}

		/// <summary>
		/// Tests a world-space box against every asteroid's box and stops at the first hit.
		/// </summary>
		public Boolean CheckAsteroidsIntersection(int x, int y, int w, int h)
		{
			for(int i = 0;i<asteroidList.Count;i++)
			{
				int astX1 = asteroidList[i].GetPX();
				int astX2 = asteroidList[i].GetPX()+asteroidList[i].GetWidth();
				int astY1 = asteroidList[i].GetPY();
				int astY2 = asteroidList[i].GetPY() + asteroidList[i].GetHeight();

				// The box hits when it shares any area with the asteroid, also when it encloses it;
				// touching its edge counts as no hit.
				if(x < astX2 && x+w > astX1 &&
					y < astY2 && y+h > astY1)
				{
					return true;
				}
			}
			return false;
		}

		public void DrawMiniMap(Graphics g)
		{
			// World coordinates scale by minimapW/width: with width 3000 and minimapW 200, world x
			// 1500 maps to 100, plus the 2-pixel margin.
			int viewport_width = (int)((float)screen_w / width * minimapW);
			int viewport_x = (int)((float)vpx / width * minimapW);				
			int viewport_height = (int)((float)screen_h / height * minimapH);
			int viewport_y = (int)((float)vpy / height * minimapH);

			// The minimap sits 2 pixels in from the left and bottom edges of the screen.
			g.FillRectangle(Brushes.Black, new Rectangle(2, (screen_h-2)-minimapH, minimapW, minimapH));
			g.DrawRectangle(Pens.Wheat, new Rectangle(2, (screen_h-2)-minimapH, minimapW, minimapH));

			for (int i = 0; i < asteroidList.Count; i++)
			{				
				int x = (int)((double)asteroidList[i].GetPX() / width * minimapW+2);
				int y = (int)((screen_h-2)-minimapH+((double)asteroidList[i].GetPY() / height * minimapH));
				g.FillRectangle(Brushes.White, new Rectangle(x,y, DefenderForm.GetInstance().GetScaleFactor(),DefenderForm.GetInstance().GetScaleFactor()));
			}

			
			int sc = DefenderForm.GetInstance().GetScaleFactor();
			int obj_count = DefenderForm.GetInstance().GetGameObjectCount();
			// Game objects show as green dots twice the scale factor wide; attackers show as red
			// squares one scale factor wide.
			SolidBrush b = new SolidBrush(Color.FromArgb(50,255,50));
			DefenderForm df = DefenderForm.GetInstance();
			for (int i = 0; i < obj_count; i++)
			{
				Point p = df.GetGameObjectPos(i);
				int x = (int)((double)p.X / width * minimapW+2);
				int y = (int)((screen_h - 2) - minimapH + ((double)p.Y / height * minimapH));
				g.FillEllipse(b, new Rectangle(x, y, sc*2, sc*2));
			}
			b.Dispose();
			
			obj_count = DefenderForm.GetInstance().GetAttackerCount();
			for (int i = 0; i < obj_count; i++)
			{
				Point p = df.GetAttackerPos(i);
				int x = (int)((double)p.X / width * minimapW+2);
				int y = (int)((screen_h - 2) - minimapH + ((double)p.Y / height * minimapH));
				g.FillRectangle(Brushes.Red, new Rectangle(x, y, sc, sc));
			}
			

			// The white frame marks the part of the world the screen currently shows.
			Rectangle current_vp = new Rectangle(2+viewport_x, screen_h-minimapH-2+viewport_y, viewport_width, viewport_height);
			g.DrawRectangle(Pens.White, current_vp);
		}		
		
		public void SetDataDir(string s)
		{
			strDataDir = s;
		}
		
		public void RemoveDeadAsteroids()
		{
							
			Random r = new Random();
			for(int i = 0;i<asteroidList.Count;i++)
			{
				if(asteroidList[i].GetMinerals() <= 0)
				{
					// Depleted asteroids respawn in the middle half of the map with 1000 to 10999
					// minerals.
					asteroidList[i].SetLocation(r.Next(width / 2) + width / 4, r.Next(height / 2) + height / 4);
					asteroidList[i].SetMinerals(r.Next(10000)+1000);
				}
			}
		}

		public List<Asteroid> GetAsteroidList()
		{
			return asteroidList;
		}

		/// <summary>
		/// The first asteroid sits at the map centre, and 35 more are added, for 36 in all.
		/// </summary>
		public void Generate()
		{
			Random r = new Random();
			int to_gen = 35;
			Asteroid ast = new Asteroid();
			ast.SetLocation(width / 2, height / 2);
			int astType = r.Next(10)+1;
			ast.SetBitmap(strDataDir + "a"+astType.ToString()+".png");
			asteroidList.Add(ast);

			// from_idx to to_idx spans the asteroids added in the last round. Each of them spawns
			// one new asteroid, so each round has one parent and the field grows as a chain.
			int from_idx = 0;
			int to_idx = 1;

			while(to_gen >0)
			{				
				int offset_mul = 4;
				for (int j = from_idx; j < to_idx; j++)
				{
					Asteroid ast2 = new Asteroid();
					int x = -1;
					int y = -1;
					int loop = 0;
					// Setting x to -1 forces another try.
					while (x < 0 || x > width || y < 0 || y > height)
					{
						// With offset_mul 4, the offset runs from -width/8 up to just under
						// width/8.
						int ax = r.Next(width/offset_mul) - width / (offset_mul*2);
						int ay = r.Next(height / offset_mul) - height / (offset_mul*2);
						x = asteroidList[j].GetPX() + ax;
						y = asteroidList[j].GetPY() + ay;
						loop++;
						// The first 14 tries reject points outside the inner 80% of the map, or
						// points that put a corner of the new asteroid strictly inside an existing
						// one.
						if (loop < 15)
						{
							if (x < (int)(width * 0.1) || x > (int)(width * 0.9) || y < (int)(height * 0.1) || y > (int)(height * 0.9))
							{
								x = -1;
							}
							else
							{
								for (int i = 0; i < asteroidList.Count; i++)
								{
									int astW = asteroidList[i].GetWidth();
									int astH = asteroidList[i].GetHeight();
									int astX = asteroidList[i].GetPX();
									int astY = asteroidList[i].GetPY();
									int thisW = ast2.GetWidth();
									int thisH = ast2.GetHeight();
									if (x > astX && x < astX + astW && y > astY && y < astY + astH)
									{
										x = -1;
									}
									if (x + thisW > astX && x + thisW < astX + astW && y > astY && y < astY + astH)
									{
										x = -1;
									}
									if (x > astX && x < astX + astW && y + thisH > astY && y + thisH < astY + astH)
									{
										x = -1;
									}
									if (x + thisW > astX && x + thisW < astX + astW && y + thisH > astY && y + thisH < astY + astH)
									{
										x = -1;
									}
								}
							}
						}
						else
						{							
							// From the 15th try on, a point anywhere in the middle half of the map
							// is taken without any overlap check.
							x = width / 2 + r.Next(width / 2) - width / 4;
							y = height / 2 + r.Next(height / 2) - height / 4;
						}
					}


					ast2.SetLocation(x,y);
					int ast2Type = r.Next(14)+1;
					ast2.SetBitmap(strDataDir + "a"+ast2Type.ToString()+".png");
					asteroidList.Add(ast2);
					to_gen--;
				}
				offset_mul++;
				from_idx = to_idx;
				to_idx = asteroidList.Count;
			}
		}

		public void ClearAsteroids()
		{
			asteroidList.Clear();
		}
				
		public int GetVPX()
		{
			return vpx;
		}

		public int GetVPY()
		{
			return vpy;
		}

		public void SetVP(int x, int y)
		{
			vpx = x;
			vpy = y;
		}
		public void ResetContent()
		{
			asteroidList.Clear();
		}
		
		public void StartVP()
		{
			// Needs at least one asteroid; it centres the screen on the first one.
			SetVP(asteroidList[0].GetPX()-screen_w/2, asteroidList[0].GetPY() - screen_h / 2);
		}

		public int GetWidth()
		{
			return width;
		}
		public int GetHeight()
		{
			return height;
		}
		
		public void SetSize(int w, int h)
		{
			width = w;
			height = h;
		}

		public void SetScreenSize(int w, int h)
		{
			screen_h = h;
			screen_w = w;
			// In landscape the minimap is w/5 by h/3.8, so a 1000 by 760 screen gets 200 by 200.
			// In portrait the divisors swap.
			if (w > h)
			{
				minimapW = (int)(w / 5.0);
				minimapH = (int)(h / 3.8);
			}
			else
			{
				minimapW = (int)(w / 3.8);
				minimapH = (int)(h / 5.0);
			}
		}

		public int GetMinimapW()
		{
			return minimapW;
		}

		public int GetMinimapH()
		{
			return minimapH;
		}
	}
}
