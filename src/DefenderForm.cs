/*
 * Runs the whole game in one form: a main menu of difficulty buttons, and a play mode in which the
 * player places buildings on a scrolling map while waves of attacker ships fly in from its edges.
 * Two Windows Forms timers drive it. The frame timer fires every 40 ms, calls AdvanceFrame while a
 * game runs and then repaints. The wave timer sends the next wave once the field is empty.
 * AdvanceFrame sums energy, steps buildings, ships and both bullet lists, applies damage, removes
 * finished objects and checks for the end of the game. Defender bullets hold their target ship's
 * list index, so every ship removal must renumber them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;


namespace StarDefender
{

	public class DefenderForm : System.Windows.Forms.Form
	{

        /// <summary>
        /// Flag bits for SHFullScreen. Each show/hide pair uses its own bits, so several flags can
        /// be ORed into one call; the shown code passes only SHFS_HIDETASKBAR.
        /// </summary>
        public const uint SHFS_SHOWTASKBAR              =   0x0001 ;
        public const uint SHFS_HIDETASKBAR              =   0x0002;
        public const uint SHFS_SHOWSIPBUTTON            =   0x0004;
        public const uint SHFS_HIDESIPBUTTON            =   0x0008;
        public const uint SHFS_SHOWSTARTICON            =   0x0010;
        public const uint SHFS_HIDESTARTICON            =   0x0020;

        /// <summary>
        /// P/Invoke into the Windows Mobile shell library. InitUI(GameUI) calls it with the form's
        /// window handle to hide the taskbar.
        /// </summary>
        [DllImport("AYGShell.dll")]
        private static extern int SHFullScreen(IntPtr hwndRequester, uint dwState);

        private ExpirationManager expirationManager;
        /// <summary>
        /// Passed to ExpirationManager in the constructor. IsDemoVersion returns this field, while
        /// frameTimerTick asks the manager instead.
        /// </summary>
        private bool demoVersion = true;
        /// <summary>
        /// Set to 1 by frameTimerTick the first time the demo About dialog opens, so it is shown
        /// once per run. It is public, so other classes can read or reset it.
        /// </summary>
        public int aboutShown = 0;
        /// <summary>
        /// Off-screen buffer the size of the client area, recreated in OnResize. OnPaint draws a
        /// whole frame into it and then copies it to the screen in one call.
        /// </summary>
        private Bitmap m_backBitmap;
        private Bitmap menu_back_bitmap;
        /// <summary>
        /// Building images indexed 0 to 6 in the order InitBitmaps loads them; DrawGameObjects maps
        /// each building type to the same index.
        /// </summary>
        private Bitmap[] gameObjectBitmaps;
        private Font smallFont, mediumFont, bigFont;
        private StringFormat strCenter;
        private SolidBrush messageFontBrush;
        private bool paused = false;
        private string strAppDir;
        private string strDataDir;
        private string strSaveDir;
        /// <summary>
        /// MainMenu shows the menu buttons, Game runs AdvanceFrame and DrawGame, and EndGame, set
        /// by CheckEndGame, stops both until ExitToMenu or StartGame changes it.
        /// </summary>
        enum GameState { MainMenu, Game, EndGame };
        private GameState gameState;
        private System.Windows.Forms.Timer frameTimer;
        private System.Windows.Forms.Timer wavesTimer;
        /// <summary>
        /// Message log of four slots with the newest at index 0; null marks an empty slot.
        /// AddMessage fills it and StartGame empties it.
        /// </summary>
        private string[] messages;
        private Color[] messages_color;
        enum GameUI { MainMenu, Game };
        /// <summary>
        /// Chosen by the game buttons in OnMouseUp. While it is none, taps on the map place
        /// nothing.
        /// </summary>
        enum BuildMode { none, energyRelay, solarStation, repairStation, extractor,
                         laserCannon, rocketCannon, atomicCannon };
        private BuildMode buildMode;
        private int kills;
        private int lost;
        /// <summary>
        /// False at the start of each game and set by the first paid placement; CheckEndGame does
        /// nothing until it is true.
        /// </summary>
        private bool build_started;
        private SolidBrush gray_brush = new SolidBrush(Color.LightGray);
        private SolidBrush blue_brush, green_brush, light_green_brush, red_brush;
        private SolidBrush yellow_brush, game_back_brush;
        private Pen blue_pen, green_pen, gray_pen, connection_pen;
        private System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
        /// <summary>
        /// Lookup table used by AttackerFindTarget with the whole-degree angles that CalcAngle
        /// returns.
        /// </summary>
        private SinCosTable sincostable;

        /// <summary>
        /// 1 is easy, 2 medium and 3 hard, set by the menu buttons. It picks the wave-size range in
        /// SendAttackerWave and the score table in CheckEndGame.
        /// </summary>
        private int difficulty = 1;
        private int level_num = 1;
        private List<GameObject> gameObjects = new List<GameObject>();
        private List<AttackerObject> attackerObjects = new List<AttackerObject>();
        private List<AttackerBullet> attackerBullets = new List<AttackerBullet>();
        private List<DefenderBullet> defenderBullets = new List<DefenderBullet>();
        private gButton hardModeBtn, easyModeBtn, mediumModeBtn;
        private gButton continueGameBtn, bestScoresBtn;
        /// <summary>
        /// Minerals are spent on buildings and on repairs. Energy is not carried between frames:
        /// AdvanceFrame rebuilds it each frame as the sum of every building's GetEnergy.
        /// </summary>
        private long minerals, energy;
        private Map map;
        /// <summary>
        /// Set once in the constructor to 1 or 2 from the client size. It multiplies button, pen
        /// and font-area sizes, bullet speed, the connection radius and the tap tolerance.
        /// </summary>
        private int scaleFactor;
        private bool is_landscape;
        private ButtonControl energyRelayBtn, laserCannonBtn, rocketCannonBtn, 
                              solarStationBtn, atomicCannonBtn, extractorBtn, cancelBtn;

        private ButtonControl repairBtn;
        /// <summary>
        /// Stays 40 until a game starts, when it becomes half the minimap height; it is also the
        /// base edge length of new buildings.
        /// </summary>
        private int btnSize = 40;
        /// <summary>
        /// Line segments rebuilt from scratch by CalculateNewConnections; they are only drawn.
        /// </summary>
        private List<Connection> connectionList = new List<Connection>();
        /// <summary>
        /// Set by the constructor and returned by GetInstance, so other classes can reach the live
        /// form without holding a reference.
        /// </summary>
        private static DefenderForm instance;
        /// <summary>
        /// Reset to 0 by StartGame and incremented before each wave is built, so the first wave is
        /// wave 1.
        /// </summary>
        private int waveCount;
        private int donotshowabout;
        

        /// <summary>
        /// Last pointer position during a drag. OnMouseMove pans by the change from it and then
        /// stores the new position.
        /// </summary>
        private int m_startPanningX, m_startPanningY;
        /// <summary>
        /// Position at press time. OnMouseUp places a building only if the release lies within 6 ×
        /// scaleFactor of it, so a drag that pans the map does not also build.
        /// </summary>
        private int mouseXDown;
        private int mouseYDown;

        // The game is laid out in the client area. On the phone the soft-key menu lay outside the
        // form, but Mono counts its menu bar and borders in the form's size.
        private new int Width { get { return ClientSize.Width; } }
        private new int Height { get { return ClientSize.Height; } }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuExit;
        private System.Windows.Forms.MenuItem menuExitToMenu;
        private System.Windows.Forms.MenuItem menuAbout;
        private System.Windows.Forms.MenuItem menuHowToPlay;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuSoundEnable;

        public ExpirationManager GetExpirationManager()
        {
            return expirationManager;
        }

        public bool IsDemoVersion()
        {
            return demoVersion;
        }

        public int GetWaveCount()
        {
            return waveCount;
        }

        public int GetKills()
        {
            return kills;
        }

        public int GetLost()
        {
            return lost;
        }

        /// <summary>
        /// Spawns one wave. The ship count is waveCount times a random factor, ships start just
        /// around the map edge, and their type follows the wave number. Every ship then picks a
        /// target, and the wave timer is switched off until AdvanceFrame sees the field cleared.
        /// </summary>
        public void SendAttackerWave()
        {
            // A fresh generator each call, seeded by the runtime's default.
            Random ran_gen = new Random();
            // One random anchor per wave. Each ship spreads up to 399 units along its chosen edge
            // from this anchor.
            int ran_px = ran_gen.Next(map.GetWidth());
            int ran_py = ran_gen.Next(map.GetHeight());
            waveCount++;
            // Next(n) returns 0..n-1, so the factor is 7..10 on easy, 9..13 on medium and 12..17
            // on hard. For example, wave 3 on medium with Next(5) returning 2 gives 3 × 11 = 33
            // ships.
            int wave_limit = waveCount * (ran_gen.Next(4) + 7);
            if (difficulty == 2)
                wave_limit = waveCount * (ran_gen.Next(5) + 9);
            if (difficulty == 3)
                wave_limit = waveCount * (ran_gen.Next(6) + 12);

            for (int i = 0; i < wave_limit; i++)
            {
                AttackerObject ao = new AttackerObject();
                // 0 is the top edge, 1 the bottom, 2 the left and 3 the right. The coordinate
                // across the edge is edge ±50, so a ship may start up to 50 units outside the map.
                int dir = ran_gen.Next(4);
                if (dir == 0)
                    ao.SetPos(ran_px + ran_gen.Next(400), ran_gen.Next(100) - 50);
                if (dir == 1)
                    ao.SetPos(ran_px + ran_gen.Next(400), map.GetHeight() + ran_gen.Next(100) - 50);
                if (dir == 2)
                    ao.SetPos(ran_gen.Next(100) - 50, ran_py + ran_gen.Next(400));
                if (dir == 3)
                    ao.SetPos(map.GetWidth() + ran_gen.Next(100) - 50, ran_py + ran_gen.Next(400));
                // Wave types cycle with period 4: wave 1 Scout, 2 SmallDestroyer, 3 Cruiser, 4
                // Destroyer, 5 Scout again.
                if (waveCount % 4 == 0)
                    ao.SetType(AttackerObject.Type.Destroyer);
                else
                    if (waveCount % 4 == 1)
                    ao.SetType(AttackerObject.Type.Scout);
                else
                        if (waveCount % 4 == 2)
                    ao.SetType(AttackerObject.Type.SmallDestroyer);
                else
                            if (waveCount % 4 == 3)
                    ao.SetType(AttackerObject.Type.Cruiser);

                attackerObjects.Add(ao);
            }
            // All ships retarget, including any left from earlier, not only the new ones.
            for (int i = 0; i < attackerObjects.Count; i++)
                AttackerFindTarget(i);
            // AdvanceFrame re-enables this timer only once attackerObjects is empty, so the next
            // wave comes 10 seconds after the last ship is gone.
            wavesTimer.Enabled = false;
            AddMessage("Enemy ships detected: wave " + waveCount + ", " + wave_limit + " ships", Color.Red);
        }


        /// <summary>
        /// Scans gameObjects in list order; placement appends and removal keeps order, so older
        /// buildings are found first.
        /// </summary>
        public int FindDamagedObject()
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                // Returns the first built building below full health, or -1 when there is none.
                if (gameObjects[i].GetHitPoints() < gameObjects[i].GetMaxHitPoints() && gameObjects[i].GetState() == GameObject.State.Normal)
                    return i;

            }
            return -1;
        }

        /// <summary>
        /// Returns (0,0) for an out-of-range index instead of throwing, unlike GetGameObjectPos.
        /// </summary>
        public Point GetObjectPos(int i)
        {
            if (i >= 0 && i < gameObjects.Count)
                return new Point(gameObjects[i].GetPX(), gameObjects[i].GetPY());
            return new Point(0, 0);
        }

        /// <summary>
        /// Points ship i at its nearest building. With no buildings, target_x and target_y become
        /// -1 and dest_x and dest_y are left as they were. Callers pass an index below
        /// attackerObjects.Count.
        /// </summary>
        public void AttackerFindTarget(int i)
        {
            if (attackerObjects.Count == 0)
                return;
            if (gameObjects.Count == 0)
            {
                attackerObjects[i].target_x = -1;
                attackerObjects[i].target_y = -1;
                return;
            }

            // Distance is measured from the ship to the building's top-left corner, not its
            // centre. For a ship at (0,0) and buildings at (30,40) and (100,0), the distances are
            // 50 and 100, so the first is chosen. Buildings with no hit points are skipped, but if
            // every building has none, target_obj_i stays 0 and the first building is used.
            double min_dist = 5000000;

            int target_obj_i = 0;
            for (int j = 0; j < gameObjects.Count; j++)
            {
                double dist = Math.Sqrt((gameObjects[j].x - attackerObjects[i].px) * (gameObjects[j].x - attackerObjects[i].px) +
                                 (gameObjects[j].y - attackerObjects[i].py) * (gameObjects[j].y - attackerObjects[i].py));
                if (dist < min_dist && gameObjects[j].GetHitPoints() > 0)
                {
                    min_dist = dist;
                    target_obj_i = j;
                }
            }

            // The target is the building's centre. dest starts there and is then shifted.
            attackerObjects[i].dest_x = gameObjects[target_obj_i].x + gameObjects[target_obj_i].width / 2;
            attackerObjects[i].dest_y = gameObjects[target_obj_i].y + gameObjects[target_obj_i].height / 2;
            attackerObjects[i].target_x = attackerObjects[i].dest_x;
            attackerObjects[i].target_y = attackerObjects[i].dest_y;
            // The shift along the approach heading is twice the building's width horizontally and
            // twice its height vertically, so dest_x and dest_y differ from target_x and target_y.
            // AddBullet aims at the target, not at dest.
            int angle = CalcAngle(new Point((int)attackerObjects[i].px, (int)attackerObjects[i].py),
                                    new Point((int)attackerObjects[i].dest_x, (int)attackerObjects[i].dest_y));
            int offset_x = (int)(gameObjects[target_obj_i].width * 2 * sincostable.Sin(angle));
            int offset_y = (int)(-gameObjects[target_obj_i].height * 2 * sincostable.Cos(angle));
            attackerObjects[i].dest_x += offset_x;
            attackerObjects[i].dest_y += offset_y;


        }

        /// <summary>
        /// Returns a whole-degree heading from p1 to p2, measured clockwise from screen-up
        /// (decreasing Y): 0 is up, 90 right, 180 down and 270 left. For example, (0,0) to (10,-10)
        /// takes the first branch: asin(10/14.14) is 45°, so the result is 90 − 45 = 45. The result
        /// is truncated toward zero.
        /// </summary>
        public int CalcAngle(Point p1, Point p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            double r = Math.Sqrt(dx * dx + dy * dy);
            // Right half, including straight up and straight down. Up-right uses 90 minus the
            // angle above the horizontal; right and down-right use 180 minus the angle from
            // vertical. Straight right gives 180 − 90 = 90.
            if (p2.X >= p1.X)
            {
                if (p1.Y > p2.Y)
                {
                    double angle = Math.Asin((p1.Y - p2.Y) / r);
                    return (int)(90 - angle * 180 / Math.PI);
                }
                if (p2.Y > p1.Y || p2.X > p1.X)
                {
                    double angle = Math.Asin((p2.X - p1.X) / r);
                    return (int)(180 - angle * 180 / Math.PI);
                }
            }
            // Left half. Up-left gives 270 plus the angle above the horizontal; left and down-left
            // give 180 plus the angle from vertical. Straight left reaches the else branch with
            // asin(1), giving 270.
            if (p2.X < p1.X)
            {
                if (p1.Y > p2.Y)
                {
                    double angle = Math.Asin(Math.Abs(p1.Y - p2.Y) / r);
                    return (int)(270 + angle * 180 / Math.PI);
                }
                else
                {
                    double angle = Math.Asin(Math.Abs(p2.X - p1.X) / r);
                    return (int)(180 + angle * 180 / Math.PI);
                }
            }
            // This is reached only when the two points coincide.
            return 0;
        }
    
        /// <summary>
        /// Creates the five main-menu buttons, each 180 × 30 times scaleFactor, and adds them to
        /// the form. OnResize positions them once they exist, and ShowUI controls which are
        /// visible.
        /// </summary>
        public void InitUI()
        {
            hardModeBtn = new gButton();
            hardModeBtn.Text = "Hard";
            hardModeBtn.Size = new System.Drawing.Size(180 * scaleFactor, 30 * scaleFactor);

            hardModeBtn.Click += new EventHandler(hardModeBtnClick);
            Controls.Add(hardModeBtn);

            easyModeBtn = new gButton();
            easyModeBtn.Text = "Easy";
            easyModeBtn.Size = new System.Drawing.Size(180 * scaleFactor, 30 * scaleFactor);
            easyModeBtn.Click += new EventHandler(easyModeBtnClick);
            Controls.Add(easyModeBtn);

            mediumModeBtn = new gButton();
            mediumModeBtn.Text = "Medium";
            mediumModeBtn.Size = new System.Drawing.Size(180 * scaleFactor, 30 * scaleFactor);
            mediumModeBtn.Click += new EventHandler(mediumModeBtnClick);
            Controls.Add(mediumModeBtn);

            continueGameBtn = new gButton();
            continueGameBtn.Text = "Continue last game";
            continueGameBtn.Size = new System.Drawing.Size(180 * scaleFactor, 30 * scaleFactor);
            continueGameBtn.Click += new EventHandler(continueGameBtnClick);
            Controls.Add(continueGameBtn);

            bestScoresBtn = new gButton();
            bestScoresBtn.Text = "Best scores";
            bestScoresBtn.Size = new System.Drawing.Size(180 * scaleFactor, 30 * scaleFactor);
            bestScoresBtn.Click += new EventHandler(bestScoresBtnClick);
            Controls.Add(bestScoresBtn);
        
        
        }

        /// <summary>
        /// Sets paused for the lifetime of the modal dialog, so frame ticks that arrive while it is
        /// open neither advance nor repaint.
        /// </summary>
        public void bestScoresBtnClick(object sender, EventArgs e)
        {
            PlayModule.GetInstance().Play(strDataDir + "click.wav");
            paused = true;
            BestScoreForm best_scores_form = new BestScoreForm();
            best_scores_form.ShowDialog();
            paused = false;
        }


        /// <summary>
        /// difficulty must be set before StartGame, because the first wave and the saved score read
        /// it. ShowUI(1) hides every menu button.
        /// </summary>
        public void easyModeBtnClick(object sender, EventArgs e)
        {
            PlayModule.GetInstance().Play(strDataDir + "click.wav");
            difficulty = 1;
            ShowUI(1);
            StartGame();
        }

        public void hardModeBtnClick(object sender, EventArgs e)
        {
            PlayModule.GetInstance().Play(strDataDir + "click.wav");
            difficulty = 3;
            ShowUI(1);
            StartGame();
        
        }
        
        public void continueGameBtnClick(object sender, EventArgs e)
        {
        }

        public void mediumModeBtnClick(object sender, EventArgs e)
        {
            PlayModule.GetInstance().Play(strDataDir + "click.wav");
            difficulty = 2;
            ShowUI(1);
            StartGame();
        }

        public string GetDataFolder()
        {
            return strDataDir;
        }


        /// <summary>
        /// Hides all five buttons, then shows four of them for 0. Any other value leaves them all
        /// hidden.
        /// </summary>
        public void ShowUI(int menu)
        {
            hardModeBtn.Hide();
            easyModeBtn.Hide();
            mediumModeBtn.Hide();
            continueGameBtn.Hide();
            bestScoresBtn.Hide();

            if (menu == 0)
            {
                hardModeBtn.Show();
                easyModeBtn.Show();
                mediumModeBtn.Show();
                bestScoresBtn.Show();
            }
           
        }

        /// <summary>
        /// The order of steps matters. InitializeComponent must come first because CheckSound sets
        /// the menu check mark. Paths must be set before InitBitmaps and Map use strDataDir. The
        /// scale factor and orientation read the client size that InitializeComponent set.
        /// </summary>
        public DefenderForm()
		{
            InitializeComponent();
            instance = this;

            // Folder of the executable's first module. The data and save folders end with a
            // separator, so callers append a bare file name, as in strDataDir + "click.wav".
            strAppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            strDataDir = strAppDir + Path.DirectorySeparatorChar + "data" + Path.DirectorySeparatorChar;
            strSaveDir = strAppDir + Path.DirectorySeparatorChar + "save" + Path.DirectorySeparatorChar;
            gameState = GameState.MainMenu;

            expirationManager = new ExpirationManager(demoVersion);
            
            CheckSound();
            sincostable = new SinCosTable();
            scaleFactor = 1;
            // Either side over 400 doubles everything. A 480×640 client gets 2; the designer's
            // 240×294 gets 1.
            if (Width > 400 || Height > 400)
                scaleFactor = 2;
            is_landscape = false;
            // OnResize recomputes orientation on later size changes; scaleFactor is not recomputed
            // there.
            if (Width > Height)
                is_landscape = true;
            InitBitmaps();
            // With GameUI.MainMenu this only hides the taskbar; the game buttons are built later
            // by StartGame.
            InitUI(GameUI.MainMenu);
            InitTimers();
            mediumFont = new Font("Tahoma", 8, FontStyle.Bold);
            mediumFont = new Font("Tahoma", 14, FontStyle.Bold);
            mediumFont = new Font("Tahoma", 24, FontStyle.Bold);
            strCenter = new StringFormat();
            strCenter.Alignment = StringAlignment.Center;
            
            map = new Map();
            map.SetDataDir(strDataDir);
            smallFont = new Font("Tahoma", 7, FontStyle.Regular);
            mediumFont = new Font("Tahoma", 11, FontStyle.Bold);
            bigFont = new Font("Tahoma", 32, FontStyle.Bold);
            strCenter = new StringFormat();
            strCenter.Alignment = StringAlignment.Center;
            // Both arrays have four slots; AddMessage shifts the two in step, so a message and its
            // colour keep the same index.
            messages = new string[4];
            messages_color = new Color[4];
            messageFontBrush = new SolidBrush(Color.Wheat);
            blue_brush = new SolidBrush(Color.Blue);
            green_brush = new SolidBrush(Color.Green);
            light_green_brush = new SolidBrush(Color.LightGreen);
            red_brush = new SolidBrush(Color.Red);
            yellow_brush = new SolidBrush(Color.Yellow);
            game_back_brush = new SolidBrush(Color.Black);
            
            blue_pen = new Pen(Color.Blue, 2 * scaleFactor);
            green_pen = new Pen(Color.Green, 2 * scaleFactor);
            gray_pen = new Pen(Color.Gray);
            connection_pen = new Pen(Color.Wheat, 1 * scaleFactor);
            
            // The menu buttons are created after the drawing resources, and ShowUI(0) makes the
            // first screen the menu.
            InitUI();
            ShowUI(0);
            
        }

        public void SetMinerals(int m)
        {
            minerals = m;
        }

        /// <summary>
        /// minerals is a long, so the int argument widens; a negative argument subtracts.
        /// </summary>
        public void AddMinerals(int m)
        {
            minerals += m;
        }


        /// <summary>
        /// Pushes m in as the newest entry at slot 0 and shifts older ones down. Once all four
        /// slots are full, the oldest is dropped. After A, B, C, D and E, the slots hold E, D, C,
        /// B.
        /// </summary>
        public void AddMessage(string m, Color msg_col)
        {
            if (messages[0] == null)
            {
                messages[0] = m;
                messages_color[0] = msg_col;
                return;
            }
            if (messages[1] == null)
            {
                messages[1] = messages[0];
                messages[0] = m;
                messages_color[1] = messages_color[0];
                messages_color[0] = msg_col;
                return;
            }
            if (messages[2] == null)
            {
                messages[2] = messages[1];
                messages[1] = messages[0];
                messages[0] = m;
                messages_color[2] = messages_color[1];
                messages_color[1] = messages_color[0];
                messages_color[0] = msg_col;
                return;
            
            }
            messages[3] = messages[2];
            messages[2] = messages[1];
            messages[1] = messages[0];
            messages[0] = m;
            messages_color[3] = messages_color[2];
            messages_color[2] = messages_color[1];
            messages_color[1] = messages_color[0];
            messages_color[0] = msg_col;
        }

        /// <summary>
        /// Always hides the taskbar first. For GameUI.Game it builds the eight in-game buttons at
        /// btnSize. Each call creates new buttons, so any earlier selection is discarded, and
        /// GameBtnLayout must run afterwards to give them positions.
        /// </summary>
        private void InitUI(GameUI ui)
        {
            SHFullScreen(Handle, SHFS_HIDETASKBAR);
            if (ui == GameUI.Game)
            {
                // map is null only during the constructor; from StartGame, btnSize is taken from
                // the freshly generated minimap.
                if (map != null)
                {
                    btnSize = map.GetMinimapH() / 2;
                }
                energyRelayBtn = new ButtonControl();
                energyRelayBtn.SetSize(btnSize, btnSize);
                energyRelayBtn.SetValue(10);
                energyRelayBtn.SetBitmap(strDataDir + "energy_relay.png");
                
                laserCannonBtn = new ButtonControl();
                laserCannonBtn.SetSize(btnSize, btnSize);
                laserCannonBtn.SetValue(90);
                laserCannonBtn.SetBitmap(strDataDir + "laser_cannon.png");

                rocketCannonBtn = new ButtonControl();
                rocketCannonBtn.SetSize(btnSize, btnSize);
                rocketCannonBtn.SetValue(140);
                rocketCannonBtn.SetBitmap(strDataDir + "rocket_cannon.png");

                solarStationBtn = new ButtonControl();
                solarStationBtn.SetSize(btnSize, btnSize);
                solarStationBtn.SetValue(200);
                solarStationBtn.SetBitmap(strDataDir + "solar_station.png");

                extractorBtn = new ButtonControl();
                extractorBtn.SetSize(btnSize, btnSize);
                extractorBtn.SetValue(40);
                extractorBtn.SetBitmap(strDataDir + "extractor.png");

                atomicCannonBtn = new ButtonControl();
                atomicCannonBtn.SetSize(btnSize, btnSize);
                atomicCannonBtn.SetValue(180);
                atomicCannonBtn.SetBitmap(strDataDir + "atomic_cannon.png");


                cancelBtn = new ButtonControl();
                cancelBtn.SetSize(btnSize, btnSize);
                cancelBtn.SetBitmap(strDataDir + "cancel.png");

                repairBtn = new ButtonControl();
                repairBtn.SetSize(btnSize, btnSize);
                repairBtn.SetValue(280);
                repairBtn.SetBitmap(strDataDir + "repair.png");


            }

        }

        /// <summary>
        /// Index order here is the contract DrawGameObjects relies on: 0 solar station, 1 energy
        /// relay, 2 extractor, 3 repair, 4 laser, 5 rocket, 6 atomic. The Bitmap constructor throws
        /// if a file is missing.
        /// </summary>
        private void InitBitmaps()
        {
            gameObjectBitmaps = new Bitmap[7];
            gameObjectBitmaps[0] = new Bitmap(strDataDir + "solar_station.png");
            gameObjectBitmaps[1] = new Bitmap(strDataDir + "energy_relay.png");
            gameObjectBitmaps[2] = new Bitmap(strDataDir + "extractor.png");
            gameObjectBitmaps[3] = new Bitmap(strDataDir + "repair.png");
            gameObjectBitmaps[4] = new Bitmap(strDataDir + "laser_cannon.png");
            gameObjectBitmaps[5] = new Bitmap(strDataDir + "rocket_cannon.png");
            gameObjectBitmaps[6] = new Bitmap(strDataDir + "atomic_cannon.png");
            menu_back_bitmap = new Bitmap(strDataDir + "menu_back.png");

        }

        /// <summary>
        /// The frame timer runs from start-up, even on the menu, so the menu is repainted too. The
        /// wave timer starts disabled and is turned on by AdvanceFrame.
        /// </summary>
        private void InitTimers()
        {
            frameTimer = new System.Windows.Forms.Timer();
            // 40 ms gives about 25 ticks per second; all movement speeds are per tick.
            frameTimer.Interval = 40;
            frameTimer.Enabled = true;
            frameTimer.Tick += new System.EventHandler(frameTimerTick);

            wavesTimer = new System.Windows.Forms.Timer();
            wavesTimer.Interval = 10000;
            wavesTimer.Enabled = false;
            wavesTimer.Tick += new System.EventHandler(wavesTimerTick);
           

        }

        /// <summary>
        /// Each tick first handles the one-time demo About dialog, then advances the game if one is
        /// running, then requests a repaint. Nothing happens while paused is set.
        /// </summary>
        private void frameTimerTick(object sender, EventArgs e)
        {
            if (sender == frameTimer && !paused)
            {
                if (expirationManager.IsDemoVersion() && aboutShown == 0 && donotshowabout == 0)
                {
                    // Both flags are set before ShowDialog because timer ticks keep arriving
                    // through the dialog's message loop; the check above then stops a second
                    // dialog from opening.
                    aboutShown = 1;
                    donotshowabout = 1;
                    AboutForm af = new AboutForm();

                    // The expiry value is read before the dialog opens. Cancelling with no time
                    // left closes the form; any other combination carries on.
                    int expTime = expirationManager.CheckExpirationTime();
                    if (af.ShowDialog() == DialogResult.Cancel)
                    {
                        if (expTime <= 0)
                            Exit();
                    }
                }
                if (gameState == GameState.Game)
                {
                    AdvanceFrame();
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Fires 10 seconds after being enabled. SendAttackerWave disables it again, so each enable
        /// yields exactly one wave.
        /// </summary>
        private void wavesTimerTick(object sender, EventArgs e)
        {
            if (sender == wavesTimer)
            {
                if (gameState == GameState.Game)
                {
                    SendAttackerWave();
                }
            }
        }

        /// <summary>
        /// One simulation step. It proceeds in this order: energy, buildings, the wave timer, ships
        /// and their shots, building shots, defender bullets, attacker bullets, then removal of
        /// finished objects and the end check. Removals happen last, so the index-based loops above
        /// see stable lists.
        /// </summary>
        public void AdvanceFrame()
        {
            energy = 0;
            for (int i = 0; i < gameObjects.Count; i++)
                energy += gameObjects[i].GetEnergy();

            int changed = 0;
            // With total energy at or below zero, only dying buildings and solar stations step, so
            // explosions still finish and stations keep producing. Each AdvanceFrame result is
            // ORed into changed.
            for (int i = 0; i < gameObjects.Count; i++)
            {
                if (gameObjects[i].GetState() == GameObject.State.DyingState ||
                    gameObjects[i].GetObjectType() == GameObject.Type.SolarStation || energy > 0)
                {
                    if (energy <= 0 && gameObjects[i].GetState() == GameObject.State.DyingState)
                        changed |= gameObjects[i].AdvanceFrame();
                    else
                        changed |= gameObjects[i].AdvanceFrame();
                }
            }
            
            // A nonzero result from any building means the power network must be rebuilt.
            if (changed != 0)
            {
                CalculateNewConnections();
            }

            if (gameState == GameState.Game )
            {
                // Waves start only after the field is empty and at least one building exists, so a
                // fresh game stays quiet until the first placement. Leftover bullets are cleared
                // as the countdown begins.
                if (attackerObjects.Count == 0 && !wavesTimer.Enabled && gameObjects.Count > 0)
                {
                    wavesTimer.Enabled = true;
                    attackerBullets.Clear();
                    defenderBullets.Clear();
                }
            }
            for (int i = 0; i < attackerObjects.Count; i++)
            {
                // A zero return from Move makes the ship choose a target again.
                if (attackerObjects[i].Move() == 0)
                {
                    AttackerFindTarget(i);
                }

                if (attackerObjects[i].CanShot())
                {
                    AddBullet(i);
                }
            }

            // The viewport offset is used here only to decide whether the laser sound plays.
            int off_x = map.GetVPX();
            int off_y = map.GetVPY();

            for (int i = 0; i < gameObjects.Count; i++)
            {
                // A building that can fire and has non-negative total energy shoots at the first
                // ship in list order that is within shot_range and not exploding. The break limits
                // it to one shot per frame. Range is measured between the two objects' positions
                // with no centring.
                if (gameObjects[i].CanShot() && energy >= 0)
                {
                    for (int j = 0; j < attackerObjects.Count; j++)
                    {
                        double dist = (attackerObjects[j].GetPx() - gameObjects[i].GetPX()) * (attackerObjects[j].GetPx() - gameObjects[i].GetPX()) +
                                       (gameObjects[i].GetPY() - attackerObjects[j].GetPy()) * (gameObjects[i].GetPY() - attackerObjects[j].GetPy());
                        double real_dist = Math.Sqrt(dist);
                        if (real_dist < gameObjects[i].shot_range && attackerObjects[j].exploding == 0)
                        {
                            // Resetting shot_timer to shot_speed is what makes CanShot return
                            // false again for the next frames.
                            gameObjects[i].shot_timer = gameObjects[i].shot_speed;
                            DefenderBullet db = new DefenderBullet();
                            // Bullets start at the building's centre and aim at the ship's current
                            // position.
                            db.start_x = gameObjects[i].GetPX() + gameObjects[i].GetWidth() / 2;
                            db.start_y = gameObjects[i].GetPY() + gameObjects[i].GetHeight() / 2;
                            db.target_x = attackerObjects[j].GetPx();
                            db.target_y = attackerObjects[j].GetPy();
                            // The sound plays only when the muzzle is inside the visible client
                            // area.
                            if (db.start_x - off_x > 0 && db.start_x - off_x < Width &&
                                db.start_y - off_y > 0 && db.start_y - off_y < Height)
                                PlayModule.GetInstance().Play(strDataDir + "laser.wav");
                            // The bullet remembers its ship by list index. The removal loop at the
                            // end renumbers it, and -1 means the ship is gone.
                            db.attacker_index = j;
                            if (gameObjects[i].GetObjectType() == GameObject.Type.LaserCannon)
                                db.SetType(DefenderBullet.Type.LaserBullet);
                            if (gameObjects[i].GetObjectType() == GameObject.Type.RocketCannon)
                                db.SetType(DefenderBullet.Type.Rocket);
                            if (gameObjects[i].GetObjectType() == GameObject.Type.AtomicCannon)
                                db.SetType(DefenderBullet.Type.AtomicBullet);
                            defenderBullets.Add(db);
                            break;
                        }
                    }
                }
            
            
            }

            // Homing: every frame the bullet's target follows its ship's new position. A bullet
            // with index -1 keeps its last target point.
            for (int i = 0; i < defenderBullets.Count; i++)
            {
                int attacker_index = defenderBullets[i].attacker_index;
                if (attacker_index >= 0 && attacker_index < attackerObjects.Count)
                {
                    defenderBullets[i].target_x = attackerObjects[attacker_index].GetPx();
                    defenderBullets[i].target_y = attackerObjects[attacker_index].GetPy();
                    
                }
                defenderBullets[i].Move();
            }
            // Reverse order so RemoveAt does not skip the element that slides into slot i. Damage
            // is applied only when a bullet finishes (remove == 1), and only if its ship still
            // exists.
            for (int i = defenderBullets.Count - 1; i >= 0; i--)
            {
                if (defenderBullets[i].remove == 1)
                {
                    int attacker_index = defenderBullets[i].attacker_index;
                    if (attacker_index >= 0 && attacker_index < attackerObjects.Count)
                    {
                        attackerObjects[attacker_index].hit_points -= defenderBullets[i].GetDamage();

                        // Only a result strictly below zero kills; a ship left at exactly 0 keeps
                        // flying. KillAttacker starts the ship's own kill sequence, and the ship
                        // leaves the list later, when its remove flag is 1.
                        if (attackerObjects[attacker_index].hit_points < 0)
                            KillAttacker(attacker_index);
                    }
                    defenderBullets.RemoveAt(i);
                }
            
            }

            for (int i = 0; i < attackerBullets.Count; i++)
            {
                attackerBullets[i].Move();
                int px = (int)attackerBullets[i].px;
                int py = (int)attackerBullets[i].py;

                // Bullets leaving the map's bounds are dropped without hitting anything.
                if (px < 0 || py < 0 || px > map.GetWidth() || py > map.GetHeight())
                    attackerBullets[i].remove = 1;
                else
                {
                    for (int j = 0; j < gameObjects.Count; j++)
                    {
                        int w = gameObjects[j].GetWidth();
                        int h = gameObjects[j].GetHeight();
                        int x = gameObjects[j].GetPX();
                        int y = gameObjects[j].GetPY();

                        // Strict bounds, so a bullet on a building's edge misses. Placement
                        // forbids overlapping buildings, so a bullet point lies strictly inside at
                        // most one.
                        if (px > x && px < x + w &&
                            py > y && py < y + h)
                        {
                            attackerBullets[i].remove = 1;
                            gameObjects[j].hit_points -= attackerBullets[i].damage;
                            // Every ship retargets after a hit, because AttackerFindTarget skips
                            // buildings with no hit points left.
                            for (int k = 0; k < attackerObjects.Count; k++)
                            {
                                AttackerFindTarget(k);
                            }

                        }
                        // Any building at or below zero is sent into Kill; it leaves the list only
                        // once its remove flag is 1.
                        if (gameObjects[j].GetHitPoints() <= 0)
                            gameObjects[j].Kill();
                    }
                }

            }

            // clean up GameObjects
            int remove_live_count = 0;
            // Each removed building counts as lost. The network is rebuilt afterwards because a
            // lost relay or station can cut power to others.
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                if (gameObjects[i].remove == 1)
                {
                    gameObjects.RemoveAt(i);
                    remove_live_count++;
                    lost++;

                }

            }
            if (remove_live_count > 0)
            {
                CalculateNewConnections();
            }

            // clean up AttackerBullets
            for (int i = attackerBullets.Count - 1; i >= 0; i--)
            {
                // Reverse order for the same RemoveAt reason as above.
                if (attackerBullets[i].remove == 1)
                    attackerBullets.RemoveAt(i);
            }

            // clean up AttackerObjects
            for (int i = attackerObjects.Count - 1; i >= 0; i--)
            {
                if (attackerObjects[i].remove == 1)
                {
                    // For example, with ships A, B, C and B removed at i = 1: a bullet on C moves
                    // from 2 to 1, a bullet on B becomes -1, and a bullet on A stays 0.
                    attackerObjects.RemoveAt(i);
                    // Bullets stay on their ships: later indices move down one, and a bullet at
                    // the removed ship loses its target.
                    for (int j = 0; j < defenderBullets.Count; j++)
                        if (defenderBullets[j].attacker_index >= i)
                            defenderBullets[j].attacker_index = defenderBullets[j].attacker_index == i ? -1 : defenderBullets[j].attacker_index - 1;
                    // Every ship removed from the list counts as a kill, whatever set its remove
                    // flag.
                    kills++;
                }
            }

            map.RemoveDeadAsteroids();

            // Runs after cleanup, so a frame that removes the last building ends the game in that
            // same frame.
            CheckEndGame();
        }

        /// <summary>
        /// Score is waves times 10 plus kills; wave 5 with 120 kills scores 170. The state is set
        /// to EndGame before the modal dialog, so ticks during it stop advancing the game. Cancel
        /// returns to the menu; any other result leaves the form in EndGame.
        /// </summary>
        public void CheckEndGame()
        {
            // The end check is armed only once the first building is placed, so a fresh game with
            // no buildings does not end at once.
            if (build_started == true && gameObjects.Count == 0)
            {
                gameState = GameState.EndGame;
                int score = GetWaveCount() * 10 + GetKills();
                EndGameDlg end_game_dlg = new EndGameDlg();
                end_game_dlg.SetScore(score);
                end_game_dlg.SetBestResult(BestScoreManager.GetInstance().SaveScores(difficulty, score));

                if (end_game_dlg.ShowDialog() == DialogResult.Cancel)
                {
                    ExitToMenu();
                    Invalidate();
                }
            }
        }


        public void KillAttacker(int index)
        {
            attackerObjects[index].Kill();
        }

        /// <summary>
        /// The bullet starts at the ship, aims at the ship's target point (the building centre, not
        /// the shifted dest), copies its heading and moves 10 × scaleFactor per step. Its type
        /// mirrors the ship's type. Shot() is called last, after the bullet is queued.
        /// </summary>
        public void AddBullet(int attacker_index)
        {
			int off_x = map.GetVPX();
			int off_y = map.GetVPY();
            int i = attacker_index;
            AttackerBullet ab = new AttackerBullet();
            ab.px = attackerObjects[i].px;
            ab.py = attackerObjects[i].py;
            // The sound plays only when the ship is on screen.
            if (ab.px - off_x > 0 && ab.py - off_y > 0 && ab.px - off_x < this.Width && ab.py - off_y < this.Height)
                PlayModule.GetInstance().Play(strDataDir + "shoot.wav");
            ab.dest_x = (int)attackerObjects[i].target_x;
            ab.dest_y = (int)attackerObjects[i].target_y;
            ab.angle = attackerObjects[i].angle;
            ab.speed = 10 * scaleFactor;
            if (attackerObjects[i].GetAttackerType() == AttackerObject.Type.Scout)
                ab.SetType(AttackerBullet.Type.ScoutBullet);
            if (attackerObjects[i].GetAttackerType() == AttackerObject.Type.SmallDestroyer)
                ab.SetType(AttackerBullet.Type.SmallDestroyerBullet);
            if (attackerObjects[i].GetAttackerType() == AttackerObject.Type.Destroyer)
                ab.SetType(AttackerBullet.Type.DestroyerBullet);
            if (attackerObjects[i].GetAttackerType() == AttackerObject.Type.Cruiser)
                ab.SetType(AttackerBullet.Type.CruiserBullet);
            if (attackerObjects[i].GetAttackerType() == AttackerObject.Type.BattleShip)
                ab.SetType(AttackerBullet.Type.BattleShipBullet);
            attackerBullets.Add(ab);
            attackerObjects[i].Shot();
        }

        public static DefenderForm GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Each call costs one mineral and returns the building's Repair result. It returns 0
        /// without charging when the index is invalid or no minerals are left. minerals is checked
        /// for &gt; 0, so it never goes below zero here.
        /// </summary>
        public int RepairGameObject(int index, int child_x, int child_y)
        {
            if (index >= 0 && index < gameObjects.Count)
            {
                if (minerals > 0)
                {
                    minerals--;
                    return (gameObjects[index].Repair());
                }
            }
            return 0;
        }

        /// <summary>
        /// Resets everything for a new game. The lists are emptied before the map is regenerated,
        /// so no object refers to old asteroids. btnSize is read from the new map's minimap before
        /// InitUI builds the game buttons and GameBtnLayout places them. The wave timer is not
        /// started here; AdvanceFrame starts it after the first building.
        /// </summary>
        public void StartGame()
        {
            if (map != null)
                map.ClearAsteroids();
            gameObjects.Clear();
            attackerBullets.Clear();
            attackerObjects.Clear();
            defenderBullets.Clear();
            connectionList.Clear();

            map.Generate();
            if (map != null)
                map.SetScreenSize(Width, Height);
            kills = 0;
            lost = 0;
            build_started = false;
            gameState = GameState.Game;

            btnSize = map.GetMinimapH() / 2;

            messages[0] = null;
            messages[1] = null;
            messages[2] = null;
            messages[3] = null;
            buildMode = BuildMode.none;
            energy = 0;
            // Starting funds. The placement code deducts each building's mineral_cost from this.
            minerals = 2000;
            InitUI(GameUI.Game);
            GameBtnLayout();
            map.StartVP();
            waveCount = 0;
            
        }

        private void menuExit_Click(object sender, EventArgs e)
        {
            Exit();
        }

        public void Exit()
        {
            Close();
        }

        /// <summary>
        /// Draws the three newest messages, each in its own colour. Rows are 1.1 × the text height
        /// and stack upward, row j sitting j + 1 rows above the bottom edge. With a text height of
        /// 10, row 0's top is 11 px up and row 1's is 22 px up. In portrait the bottom edge is the
        /// top of the minimap; in landscape it is the screen bottom, right of the minimap.
        /// </summary>
        public void DrawMessages(Graphics g)
        {
            for (int j = 0; j < 3; j++)
            {
                SizeF str_size = g.MeasureString(messages[0], smallFont);

                messageFontBrush.Color = messages_color[j];

                if (!is_landscape)
                    g.DrawString(messages[j], smallFont, messageFontBrush,
                                               new Rectangle(2, Height - map.GetMinimapH() - (int)(str_size.Height * 1.1 * (j + 1)), Width,
                                               (int)(str_size.Height * 1.1)));
                else
                    g.DrawString(messages[j], smallFont, messageFontBrush,
                                               new Rectangle(map.GetMinimapW() + 7, Height - (int)(str_size.Height * 1.1 * (j + 1)), Width,
                                               (int)(str_size.Height * 1.1)));
            }

        }

        public int GetScaleFactor()
        {
            return scaleFactor;
        }


        /// <summary>
        /// Converts world to screen by subtracting the viewport offset and skips buildings entirely
        /// off screen. Dying buildings are drawn as grey circles at their explosion points, without
        /// that visibility test.
        /// </summary>
        public void DrawGameObjects(Graphics g)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                if (gameObjects[i].GetState() != GameObject.State.DyingState)
                {
                    int px = gameObjects[i].x - map.GetVPX();
                    int py = gameObjects[i].y - map.GetVPY();
                    int obj_w = gameObjects[i].width;
                    int obj_h = gameObjects[i].height;
                    if (px + obj_w >= 0 && py + obj_h >= 0 && px <= Width && py <= Height)
                    {
                        int j = 0;
                        if (gameObjects[i].type == GameObject.Type.SolarStation)
                            j = 0;
                        if (gameObjects[i].type == GameObject.Type.EnergyRelay)
                            j = 1;
                        if (gameObjects[i].type == GameObject.Type.Extractor)
                            j = 2;
                        if (gameObjects[i].type == GameObject.Type.RepairStation)
                            j = 3;
                        if (gameObjects[i].type == GameObject.Type.LaserCannon)
                            j = 4;
                        if (gameObjects[i].type == GameObject.Type.RocketCannon)
                            j = 5;
                        if (gameObjects[i].type == GameObject.Type.AtomicCannon)
                            j = 6;
                        // The top-left pixel's colour is made transparent, so each image's
                        // background colour must sit in that corner.
                        Color transparent = gameObjectBitmaps[j].GetPixel(0, 0);
                        attr.SetColorKey(transparent, transparent);
                    	g.DrawImage(gameObjectBitmaps[j],
			            new Rectangle(px, py, obj_w, obj_h), 
			            0, 0,			// upper-left corner of source rectangle
				        gameObjectBitmaps[j].Width,	    // width of source rectangle
				        gameObjectBitmaps[j].Height,   // height of source rectangle
			            GraphicsUnit.Pixel, attr);

                        // The bar width is proportional to health: a 30-pixel building at 40% gets
                        // a 12-pixel yellow bar. Above 50% it is green, above 25% yellow,
                        // otherwise red. The grey outline always spans the full width.
                        double r = (double)gameObjects[i].GetHitPoints() / gameObjects[i].GetMaxHitPoints();
                        int w = (int)(r * gameObjects[i].width);
                        if (r > 0.5)
                            g.FillRectangle(green_brush, new Rectangle(px, py - 4 * scaleFactor, w, 3 * scaleFactor));
                        else
                            if (r <= 0.5 && r > 0.25)
                            g.FillRectangle(yellow_brush, new Rectangle(px, py - 4 * scaleFactor, w, 3 * scaleFactor));
                        else
                                g.FillRectangle(red_brush, new Rectangle(px, py - 4 * scaleFactor, w, 3 * scaleFactor));
                        g.DrawRectangle(gray_pen, new Rectangle(px, py - 4 * scaleFactor, gameObjects[i].width, 3 * scaleFactor));
                        // Extractor child objects are filled blue while Busy and outlined
                        // otherwise. Both extractors and repair stations draw children only in the
                        // Normal state.
                        if (gameObjects[i].type == GameObject.Type.Extractor && gameObjects[i].state == GameObject.State.Normal)
                        {
                            for (int kk = 0; kk < gameObjects[i].child_objects.Length; kk++)
                            {
                                if (gameObjects[i].child_objects[kk].state == GameObject.State.Busy)
                                {
                                    g.FillEllipse(blue_brush, new Rectangle((int)gameObjects[i].child_objects[kk].x - map.GetVPX(), (int)gameObjects[i].child_objects[kk].y - map.GetVPY(),
                                                                            gameObjects[i].child_objects[kk].width,
                                                                            gameObjects[i].child_objects[kk].height));
                                }
                                else
                                {
                                    g.DrawEllipse(blue_pen, new Rectangle((int)gameObjects[i].child_objects[kk].x - map.GetVPX(), (int)gameObjects[i].child_objects[kk].y - map.GetVPY(),
                                                                            gameObjects[i].child_objects[kk].width,
                                                                            gameObjects[i].child_objects[kk].height));
                                }
                            }
                        }
                        if (gameObjects[i].type == GameObject.Type.RepairStation && gameObjects[i].state == GameObject.State.Normal)
                        {
                            for (int kk = 0; kk < gameObjects[i].child_objects.Length; kk++)
                            {
                                g.FillEllipse(light_green_brush, new Rectangle((int)gameObjects[i].child_objects[kk].x - map.GetVPX(), (int)gameObjects[i].child_objects[kk].y - map.GetVPY(),
                                                                        gameObjects[i].child_objects[kk].width,
                                                                        gameObjects[i].child_objects[kk].height));
                                g.DrawEllipse(green_pen, new Rectangle((int)gameObjects[i].child_objects[kk].x - map.GetVPX(), (int)gameObjects[i].child_objects[kk].y - map.GetVPY(),
                                                                        gameObjects[i].child_objects[kk].width,
                                                                        gameObjects[i].child_objects[kk].height));
                            }
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < gameObjects[i].exploding_points.Length; j++)
                    {
                        int x = gameObjects[i].exploding_points[j].X - map.GetVPX();
                        int y = gameObjects[i].exploding_points[j].Y - map.GetVPY();
                        int s = gameObjects[i].dying_size;
                        g.FillEllipse(gray_brush, new Rectangle(x, y, s, s));
                    }
                }

            }
        }

        /// <summary>
        /// Culling tests only the ship's position point, so a ship whose point is just off screen
        /// is not drawn even if part of it would show.
        /// </summary>
        public void DrawAttackerObjects(Graphics g)
        {
            int off_x = map.GetVPX();
            int off_y = map.GetVPY();
            for (int i = 0; i < attackerObjects.Count; i++)
            {
                if (attackerObjects[i].px - off_x >= 0 &&
                    attackerObjects[i].py - off_y >= 0 &&
                    attackerObjects[i].px - off_x <= Width &&
                    attackerObjects[i].py - off_y <= Height)
                {
                    attackerObjects[i].SetDrawingOffset(off_x, off_y);
                    attackerObjects[i].Draw(g);
                }
            }
        }

        public void DrawAttackerBullets(Graphics g)
        {
            int off_x = map.GetVPX();
            int off_y = map.GetVPY();
            for (int i = 0; i < attackerBullets.Count; i++)
            {
                if (attackerBullets[i].px - off_x >= 0 &&
                    attackerBullets[i].py - off_y >= 0 &&
                    attackerBullets[i].px - off_x <= Width &&
                    attackerBullets[i].py - off_y <= Height)
                {
                    attackerBullets[i].SetDrawingOffset(off_x, off_y);
                    attackerBullets[i].Draw(g);
                }
            }
        }

        /// <summary>
        /// Defender bullets are drawn without any on-screen test.
        /// </summary>
        public void DrawDefenderBullets(Graphics g)
        {
            int off_x = map.GetVPX();
            int off_y = map.GetVPY();
            for (int i = 0; i < defenderBullets.Count; i++)
            {
                defenderBullets[i].SetDrawingOffset(off_x, off_y);
                defenderBullets[i].Draw(g);
            }
        }

        public void DrawConnections(Graphics g)
        {
            for (int i = 0; i < connectionList.Count; i++)
            {
                g.DrawLine(connection_pen, connectionList[i].p1.X - map.GetVPX(), connectionList[i].p1.Y - map.GetVPY(),
                                           connectionList[i].p2.X - map.GetVPX(), connectionList[i].p2.Y - map.GetVPY());
            }

        }

        /// <summary>
        /// No bounds check: an invalid index throws from the List indexer, unlike GetObjectPos.
        /// </summary>
        public Point GetGameObjectPos(int i)
        {
            return new Point(gameObjects[i].GetPX(), gameObjects[i].GetPY());
        }

        public int GetGameObjectCount()
        {
            return gameObjects.Count;
        }

        public int GetAttackerCount()
        {
            return attackerObjects.Count;
        }

        public Point GetAttackerPos(int i)
        {
            return new Point((int)attackerObjects[i].px, (int)attackerObjects[i].py);
        }


        /// <summary>
        /// Draws back to front: background, map, power lines, buildings, ships, bullets, then the
        /// minimap and the interface over them. Later layers hide earlier ones.
        /// </summary>
        public void DrawGame(Graphics g)
        {
            g.FillRectangle(game_back_brush, new Rectangle(0, 0, Width, Height));
            map.Draw(g);
            DrawConnections(g);
            DrawGameObjects(g);
            DrawAttackerObjects(g);
            DrawAttackerBullets(g);
            DrawDefenderBullets(g);
            map.DrawMiniMap(g);
            
            // Three lines of status text in a band 50 × scaleFactor high at the top-left.
            g.DrawString("Minerals: " + minerals.ToString() + "\nEnergy: " + energy + "\nKills: " + kills.ToString(),
                         mediumFont, Brushes.White, new Rectangle(0, 0, Width, 50 * scaleFactor));
	        energyRelayBtn.Draw(g);
            
		    solarStationBtn.Draw(g);
	        laserCannonBtn.Draw(g);
            rocketCannonBtn.Draw(g);
            atomicCannonBtn.Draw(g);
            extractorBtn.Draw(g);
            cancelBtn.Draw(g);
            repairBtn.Draw(g);
            DrawMessages(g);
            // At or below 0 energy an orange "no power" notice is shown; from 1 to 100 a grey "low
            // power" one.
            if (energy <= 100)
            {
                if (energy <= 0)
                {
                    g.DrawString("No power!\n\nBuild solar station and energy relays\nWith no power cannon will not shot. ",
                                                  mediumFont, Brushes.Orange,
                                                  new Rectangle(0, Height / 10, Width, 2 * Height / 3), strCenter);
                }
                else
                {
                    g.DrawString("Low power!\n\nBuild solar station and energy relays\nWith no power cannon will not shot. ",
                                           mediumFont, Brushes.LightGray,
                                           new Rectangle(0, Height / 10, Width, 2 * Height / 3), strCenter);
                }
            }

        }


        /// <summary>
        /// The menu image is anchored to the bottom-right corner and scaled by scaleFactor. The
        /// title sits in the top third.
        /// </summary>
        public void DrawMainMenu(Graphics g)
        {
            g.FillRectangle(game_back_brush, new Rectangle(0, 0, Width, Height));
            g.DrawImage(menu_back_bitmap,
                        new Rectangle(Width - menu_back_bitmap.Width * scaleFactor,
                                      Height - menu_back_bitmap.Height * scaleFactor,
                                      menu_back_bitmap.Width * scaleFactor,
                                      menu_back_bitmap.Height * scaleFactor),
                        new Rectangle(0, 0, menu_back_bitmap.Width, menu_back_bitmap.Height), GraphicsUnit.Pixel);
            g.DrawString("Asteroid Defender", bigFont, yellow_brush,
                                              new Rectangle(0, 10 * scaleFactor, Width, Height / 3), strCenter);

        }


		/// <summary>
		/// Draws into the back buffer and copies it in one DrawImage. In EndGame neither drawer
		/// runs, so the last game frame stays on screen behind the dialog. m_backBitmap must
		/// already exist, which OnResize guarantees.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		    Graphics g = Graphics.FromImage(m_backBitmap);
            if (gameState == GameState.Game)
                DrawGame(g);
            if (gameState == GameState.MainMenu)
                DrawMainMenu(g);
		    g.Dispose();
		    e.Graphics.DrawImage(m_backBitmap, 0, 0);
		}

		/// <summary>
		/// Left empty so the system does not erase the window before each buffered copy.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{

		}

        /// <summary>
        /// Portrait: two rows to the right of the minimap, 1-pixel gaps; the bottom row holds
        /// solar, relay, extractor and repair, and the row above holds laser, rocket, atomic and
        /// cancel. Landscape: two columns from the top-left, with solar, relay, extractor and
        /// repair on the left and laser, rocket, atomic and cancel on the right. It returns early
        /// until a game has created the buttons.
        /// </summary>
        public void GameBtnLayout()
        {
            if (solarStationBtn == null)
                return;
            if (!is_landscape)
            {
                solarStationBtn.SetPos(map.GetMinimapW() + 4, Height - btnSize - 1);
                laserCannonBtn.SetPos(map.GetMinimapW() + 4, solarStationBtn.GetPos().Y - laserCannonBtn.GetSize().Height - 1);

                energyRelayBtn.SetPos(solarStationBtn.GetPos().X + 1 + solarStationBtn.GetSize().Width, solarStationBtn.GetPos().Y);
                rocketCannonBtn.SetPos(solarStationBtn.GetPos().X + 1 + solarStationBtn.GetSize().Width, solarStationBtn.GetPos().Y - laserCannonBtn.GetSize().Height - 1);

                extractorBtn.SetPos(energyRelayBtn.GetPos().X + 1 + energyRelayBtn.GetSize().Width, energyRelayBtn.GetPos().Y);
                atomicCannonBtn.SetPos(energyRelayBtn.GetPos().X + 1 + energyRelayBtn.GetSize().Width, energyRelayBtn.GetPos().Y - atomicCannonBtn.GetSize().Height - 1);

                repairBtn.SetPos(extractorBtn.GetPos().X + 1 + extractorBtn.GetSize().Width, extractorBtn.GetPos().Y);
                cancelBtn.SetPos(atomicCannonBtn.GetPos().X + 1 + atomicCannonBtn.GetSize().Width, atomicCannonBtn.GetPos().Y);
            }
            else
            {
                //landscape
                solarStationBtn.SetPos(0, 0);
                energyRelayBtn.SetPos(0, solarStationBtn.GetPos().Y + solarStationBtn.GetSize().Height + 1);
                extractorBtn.SetPos(0, energyRelayBtn.GetPos().Y + energyRelayBtn.GetSize().Height + 1);

                laserCannonBtn.SetPos(solarStationBtn.GetSize().Width + 1, 0);
                rocketCannonBtn.SetPos(solarStationBtn.GetSize().Width + 1, solarStationBtn.GetPos().Y + solarStationBtn.GetSize().Height + 1);
                atomicCannonBtn.SetPos(solarStationBtn.GetSize().Width + 1, energyRelayBtn.GetPos().Y + energyRelayBtn.GetSize().Height + 1);

                repairBtn.SetPos(0, extractorBtn.GetPos().Y + extractorBtn.GetSize().Height + 1);
                cancelBtn.SetPos(solarStationBtn.GetSize().Width + 1, repairBtn.GetPos().Y);

            }

        }

        /// <summary>
        /// Recreates the back buffer at the new client size and re-detects orientation. It stacks
        /// the menu buttons in a centred column: easy, medium, hard, best scores, 1.1 × button
        /// height apart (33 px for 30-pixel buttons). The column starts a third of the way down,
        /// plus 40 × scaleFactor in portrait.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (m_backBitmap != null)
                m_backBitmap.Dispose();
            m_backBitmap = new Bitmap(Width, Height);
            is_landscape = false;
            if (Width > Height)
                is_landscape = true;
            
            if (map != null)
                map.SetScreenSize(Width, Height);

            if (hardModeBtn != null)
            {
                int x = Width / 2 - hardModeBtn.Width / 2;
                int y = Height / 3 + 40 * scaleFactor;
                if (Width > Height)
                    y = Height / 3;
                easyModeBtn.Location = new Point(x, y);
                y += (int)(easyModeBtn.Height * 1.1);
                mediumModeBtn.Location = new Point(x, y);
                y += (int)(easyModeBtn.Height * 1.1);
                hardModeBtn.Location = new Point(x, y);
                y += (int)(easyModeBtn.Height * 1.1);
                bestScoresBtn.Location = new Point(x, y);
                y += (int)(easyModeBtn.Height * 1.1);
            }
            if (energyRelayBtn != null)
            {
                GameBtnLayout();
            }

        
        
        }

        /// <summary>
        /// The press position is always stored for the tap test in OnMouseUp; the panning anchor
        /// only during a game.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            mouseXDown = e.X;
            mouseYDown = e.Y;
            if (gameState == GameState.Game)
            {
                m_startPanningX = e.X;
                m_startPanningY = e.Y;
            }
        }


 
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Unlike the phone's stylus, a mouse moves without a press: only a drag pans.
            if (gameState == GameState.Game && e.Button != MouseButtons.None)
            {
                // && binds before ||, so this reads: portrait and above the minimap strip, or
                // landscape and right of the minimap.
                if (e.Y < Height - map.GetMinimapH() && !is_landscape || (is_landscape && e.X > map.GetMinimapW()))
                {
                    int new_x = map.GetVPX();
                    int new_y = map.GetVPY();
                    // The view moves opposite to the drag at twice its distance: dragging 10 px
                    // right moves the viewport 20 px left. Each axis is clamped to 0 .. map size
                    // minus screen size.
                    new_x -= (e.X - m_startPanningX) * 2;
                    m_startPanningX = e.X;
                    if (new_x < 0)
                        new_x = 0;
                    if (new_x > map.GetWidth() - Width)
                        new_x = map.GetWidth() - Width;
                    new_y -= (e.Y - m_startPanningY) * 2;
                    m_startPanningY = e.Y;

                    if (new_y < 0)
                        new_y = 0;
                    if (new_y > map.GetHeight() - Height)
                        new_y = map.GetHeight() - Height;
                    map.SetVP(new_x, new_y);
                    Invalidate();
                }
            }
			// Pointing over the minimap, inset 5 px from the bottom-left corner, jumps the
			// viewport to that map spot.
			if( e.Y > Height - map.GetMinimapH())
			{
				int bmp_w = map.GetMinimapW();
				int bmp_h = map.GetMinimapH();
				if( e.Y > Height - 5 - bmp_h && e.Y < Height - 5  &&
					e.X > 5 && e.X < 5 + bmp_w )
				{
				    
					int mm_x = e.X - 5;
					int mm_y = e.Y - ( Height - 5 - bmp_h );
					// The click fraction, minus half the visible width fraction, centres the view
					// horizontally. With a 100-pixel minimap, a 1000-unit map and a 240-pixel
					// screen, a click at 50 gives 0.5 − 0.12 = 0.38, so new_x is 380 and the view
					// spans 380..620 around 500. Vertically a quarter of the visible fraction is
					// subtracted instead.
					float ratio_x = (float)mm_x/bmp_w - (float)Width/map.GetWidth() / 2;
					float ratio_y = (float)mm_y/bmp_h - (float)Height/map.GetHeight() / 4 ;

					int new_x = (int)(map.GetWidth() * ratio_x);
					int new_y = (int)(map.GetHeight() * ratio_y);
					if( new_x < 0 ) new_x = 0;
					if( new_x > map.GetWidth() - Width ) new_x = map.GetWidth() - Width;
					if( new_y < 0 ) new_y = 0;
					// The vertical limit allows an extra minimap height beyond the
					// map-minus-screen bound used by panning.
					if( new_y > map.GetHeight() - Height + map.GetMinimapH() ) new_y = map.GetHeight() - Height + map.GetMinimapH();
					map.SetVP(new_x, new_y);
				}
			}

        }

        public void UnselectButtons()
        {
            energyRelayBtn.Unselect();
            solarStationBtn.Unselect();
            laserCannonBtn.Unselect();
            atomicCannonBtn.Unselect();
            extractorBtn.Unselect();
            repairBtn.Unselect();
            rocketCannonBtn.Unselect();
            cancelBtn.Unselect();
        }

        /// <summary>
        /// Rebuilds the power network. Distances are measured centre to centre, within 100 ×
        /// scaleFactor. Solar stations are always connected and link every other non-solar,
        /// non-dying building in range. The passes below then spread power out from connected
        /// relays.
        /// </summary>
        public void CalculateNewConnections()
        {
            int conn_radius = 100 * scaleFactor;

            connectionList.Clear();
            for (int i = 0; i < gameObjects.Count; i++)
                gameObjects[i].connected = false;
            for (int i = 0; i < gameObjects.Count; i++)
            {
                if (gameObjects[i].type == GameObject.Type.SolarStation)
                {
                    gameObjects[i].connected = true;
                    for (int j = 0; j < gameObjects.Count; j++)
                    {
                        if (i != j && gameObjects[j].type != GameObject.Type.SolarStation && gameObjects[j].GetState() != GameObject.State.DyingState)
                        {
                            // For example, a station centred at (0,0) links a relay at (80,0)
                            // here. A cannon at (150,0) is 150 away, so it waits for the relay
                            // pass, where it is only 70 from the relay.
                            int dx = gameObjects[j].GetPX() + gameObjects[j].width / 2 - (gameObjects[i].GetPX() + gameObjects[i].width / 2);
                            int dy = gameObjects[j].GetPY() + gameObjects[j].height / 2 - (gameObjects[i].GetPY() + gameObjects[i].height / 2);
                            double dist = Math.Sqrt(dx * dx + dy * dy);
                            if (dist < conn_radius)
                            {
                                Connection conn = new Connection();
                                conn.p1.X = gameObjects[i].GetPX() + gameObjects[i].width / 2;
                                conn.p1.Y = gameObjects[i].GetPY() + gameObjects[i].height / 2;
                                conn.p2.X = gameObjects[j].GetPX() + gameObjects[j].width / 2;
                                conn.p2.Y = gameObjects[j].GetPY() + gameObjects[j].height / 2;
                                gameObjects[j].connected = true;

                                connectionList.Add(conn);
                            }

                        }
                    }

                }
            }
            // Connected relays pass power on over repeated passes until a pass adds no link. A
            // chain such as solar station, relay, relay, cannon may need several passes. Each new
            // link marks one more object as connected, and connected objects are skipped, so the
            // number of passes is bounded by the object count.
            bool end = false;
            while (!end)
            {
                int connections = connectionList.Count;
                for (int i = 0; i < gameObjects.Count; i++)
                {
                    if (gameObjects[i].type == GameObject.Type.EnergyRelay && gameObjects[i].connected)
                    {
                        for (int j = 0; j < gameObjects.Count; j++)
                        {
                            // Only buildings not yet connected are linked here, so each gets at
                            // most one relay line. Buildings still in Initial state are skipped in
                            // this pass, though the solar pass above does not skip them.
                            if (!gameObjects[j].connected && i != j && gameObjects[j].GetState() != GameObject.State.Initial && gameObjects[j].GetState() != GameObject.State.DyingState)
                            {
                                int dx = gameObjects[j].GetPX() + gameObjects[j].width / 2 - (gameObjects[i].GetPX() + gameObjects[i].width / 2);
                                int dy = gameObjects[j].GetPY() + gameObjects[j].height / 2 - (gameObjects[i].GetPY() + gameObjects[i].height / 2);
                                double dist = Math.Sqrt(dx * dx + dy * dy);
                                if (dist < conn_radius)
                                {
                                    Connection conn = new Connection();
                                    conn.p1.X = gameObjects[i].GetPX() + gameObjects[i].width / 2;
                                    conn.p1.Y = gameObjects[i].GetPY() + gameObjects[i].height / 2;
                                    conn.p2.X = gameObjects[j].GetPX() + gameObjects[j].width / 2;
                                    conn.p2.Y = gameObjects[j].GetPY() + gameObjects[j].height / 2;
                                    gameObjects[j].connected = true;

                                    connectionList.Add(conn);
                                }

                            }
                        }
                    }

                }
                // A pass that adds no line means no more buildings can be reached.
                if (connectionList.Count == connections)
                {
                    end = true;
                    return;
                }
            }
        }

		/// <summary>
		/// Handles a tap during a game. Button hit tests choose the build mode, which stays
		/// selected after building, so repeated taps keep placing the same kind. A placement then
		/// needs a selected mode, a release in the play area 10 px clear of the minimap, and a
		/// short tap.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{

            if (gameState == GameState.Game)
            {
                if (energyRelayBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    energyRelayBtn.Select();
                    AddMessage("Energy relay selected", Color.Wheat);
                    buildMode = BuildMode.energyRelay;
                }
                if (solarStationBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    solarStationBtn.Select();
                    AddMessage("Solar station selected", Color.Wheat);
                    buildMode = BuildMode.solarStation;
                }
                if (laserCannonBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    laserCannonBtn.Select();
                    AddMessage("Laser cannon selected", Color.Wheat);
                    buildMode = BuildMode.laserCannon;
                }
                if (rocketCannonBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    rocketCannonBtn.Select();
                    AddMessage("Rocket cannon selected", Color.Wheat);
                    buildMode = BuildMode.rocketCannon;
                }
                if (atomicCannonBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    atomicCannonBtn.Select();
                    AddMessage("Atomic cannon selected", Color.Wheat);
                    buildMode = BuildMode.atomicCannon;
                }
                if (extractorBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    extractorBtn.Select();
                    AddMessage("Extractor selected", Color.Wheat);
                    buildMode = BuildMode.extractor;
                }
                // Cancel clears the mode but, unlike the others, selects no button.
                if (cancelBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    AddMessage("Selection canceled", Color.Wheat);
                    buildMode = BuildMode.none;
                }
                if (repairBtn.Contains(e.X, e.Y))
                {
                    UnselectButtons();
                    repairBtn.Select();
                    AddMessage("Repair station selected", Color.Wheat);
                    buildMode = BuildMode.repairStation;
                }


                if ((buildMode != BuildMode.none) && ((!is_landscape && e.Y < Height - map.GetMinimapH() - 10) || (is_landscape && e.X > map.GetMinimapW() + 10)))
                {
                    double dist = Math.Sqrt((mouseXDown - e.X) * (mouseXDown - e.X) + (mouseYDown - e.Y) * (mouseYDown - e.Y));
                    if (dist < scaleFactor * 6)
                    {

                        // The building's edge is btnSize divided by ratio: relays half size,
                        // extractors ÷1.5, cannons ÷1.2, stations and repair full size. With
                        // btnSize 40, that gives 20, 26, 33 and 40 pixels.
                        GameObject go = new GameObject();
                        float ratio = 1;
                        if (buildMode == BuildMode.energyRelay)
                            ratio = 2f;
                        if (buildMode == BuildMode.extractor)
                            ratio = 1.5f;
                        if (buildMode == BuildMode.atomicCannon || buildMode == BuildMode.laserCannon || buildMode == BuildMode.rocketCannon)
                            ratio = 1.2f;

                        // The rectangle is centred on the tap and converted to map coordinates by
                        // adding the viewport offset. A relay with btnSize 40 sits 10 px up and
                        // left of the tap.
                        go.x = e.X + map.GetVPX() - (int)(btnSize / (ratio * 2));
                        go.y = e.Y + map.GetVPY() - (int)(btnSize / (ratio * 2));
                        go.width = (int)(btnSize / ratio);
                        go.height = (int)(btnSize / ratio);

                        
                        // Placement stops at the first failing check, and nothing is charged for a
                        // rejected tap.
                        if (map.CheckAsteroidsIntersection(go.x, go.y, go.width, go.height))
                        {
                            AddMessage("Cannot put building on asteroid", Color.Red);
                            return;
                        }
                        // Overlap is tested by checking whether the new rectangle and an existing
                        // building share any area; touching edges is allowed.
                        for (int c = 0; c < gameObjects.Count; c++)
                        {
                            int x1 = gameObjects[c].GetPX();
                            int x2 = gameObjects[c].GetPX() + gameObjects[c].GetWidth();
                            int y1 = gameObjects[c].GetPY();
                            int y2 = gameObjects[c].GetPY() + gameObjects[c].GetHeight();
                            if (go.x < x2 && go.x + go.width > x1 && go.y < y2 && go.y + go.height > y1)
                            {
                                AddMessage("Cannot put on another building", Color.Red);
                                return;
                            }
                        }
                        // The type is set before mineral_cost is read, so the cost compared next
                        // belongs to the chosen type.
                        if (buildMode == BuildMode.solarStation)
                            go.SetType(GameObject.Type.SolarStation);
                        if (buildMode == BuildMode.atomicCannon)
                            go.SetType(GameObject.Type.AtomicCannon);
                        if (buildMode == BuildMode.energyRelay)
                            go.SetType(GameObject.Type.EnergyRelay);
                        if (buildMode == BuildMode.extractor)
                            go.SetType(GameObject.Type.Extractor);
                        if (buildMode == BuildMode.laserCannon)
                            go.SetType(GameObject.Type.LaserCannon);
                        if (buildMode == BuildMode.repairStation)
                            go.SetType(GameObject.Type.RepairStation);
                        if (buildMode == BuildMode.rocketCannon)
                            go.SetType(GameObject.Type.RocketCannon);
                        // After a paid placement, the network is rebuilt and every ship retargets,
                        // since the new building may now be nearest.
                        if (minerals >= go.mineral_cost)
                        {
                            minerals -= go.mineral_cost;
                            gameObjects.Add(go);
                            build_started = true;
                            CalculateNewConnections();
                            for (int c = 0; c < attackerObjects.Count; c++)
                                AttackerFindTarget(c);
                        }
                        else
                            AddMessage("No minerals, build extractor", Color.Red);
                    }
                }
            }
		}

        private void menuExitToMenu_Click(object sender, EventArgs e)
        {
            ExitToMenu();
        }

        /// <summary>
        /// Only stops waves and switches state. The game lists stay as they are until StartGame
        /// clears them, and the frame timer stops advancing because the state is no longer Game.
        /// </summary>
        private void ExitToMenu()
        {
            wavesTimer.Enabled = false;
            ShowUI(0);
            gameState = GameState.MainMenu;
        }

        /// <summary>
        /// Writes a single Int32, the asteroid count, to game.sav in the data folder.
        /// FileMode.Create replaces any earlier file.
        /// </summary>
        public void SaveGame()
        {
            FileStream fs = new FileStream(strDataDir + "game.sav", FileMode.Create);
            BinaryWriter w = new BinaryWriter(fs);
            w.Write(map.GetAsteroidList().Count);
            w.Close();


        }

        /// <summary>
        /// Reads back the one Int32 that SaveGame writes. FileMode.Open throws if the file does not
        /// exist.
        /// </summary>
        public void LoadGame()
        {
            BinaryReader r = new BinaryReader(new FileStream(strDataDir + "game.sav", FileMode.Open));

            int as_count = r.ReadInt32();
            r.Close();


        }

        /// <summary>
        /// Paused while the modal help dialog is open; it is cleared afterwards whatever the dialog
        /// returns.
        /// </summary>
        private void menuHowToPlay_Click(object sender, EventArgs e)
        {
            HowToPlay help_dialog = new HowToPlay();
            paused = true;
            if (help_dialog.ShowDialog() == DialogResult.Cancel)
            {
                paused = false;
            }
            paused = false;
        }

        /// <summary>
        /// Flips the sound state, mirrors it in the menu check mark and stores it in the registry
        /// straight away.
        /// </summary>
        private void menuSoundEnable_Click(object sender, EventArgs e)
        {
            if (PlayModule.GetInstance().IsSoundEnabled())
            {
                menuSoundEnable.Checked = false;
                PlayModule.GetInstance().DisableSound();
                SaveSoundSettings();
            }
            else
            {
                menuSoundEnable.Checked = true;
                PlayModule.GetInstance().EnableSound();
                SaveSoundSettings();
            }
        }

        /// <summary>
        /// Opens or creates the key under HKEY_LOCAL_MACHINE\Software and stores 1 or 0, which
        /// CheckSound reads at start-up.
        /// </summary>
        public void SaveSoundSettings()
        {
            string reg_key_name = @"Software\SellaVex\StDef1";
            Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_key_name);
            if (PlayModule.GetInstance().IsSoundEnabled())
                RK.SetValue("sound_enabled", 1);
            else
                RK.SetValue("sound_enabled", 0);
            RK.Close();

        }

        /// <summary>
        /// Must run after InitializeComponent because it sets menuSoundEnable. A missing key makes
        /// OpenSubKey return null, and a missing value makes the cast fail. Either error lands in
        /// the catch block, which creates the key with sound on.
        /// </summary>
        public void CheckSound()
        {
            string reg_key_name = @"Software\SellaVex\StDef1";
            try
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_key_name);
                if ((int)RK.GetValue("sound_enabled") == 0)
                {
                    PlayModule.GetInstance().DisableSound();
                    menuSoundEnable.Checked = false;
                }
                else
                {
                    PlayModule.GetInstance().EnableSound();
                    menuSoundEnable.Checked = true;
                }
                RK.Close();
            }
            catch (Exception)
            {
                Microsoft.Win32.RegistryKey RK = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(reg_key_name);
                RK.SetValue("sound_enabled", 1);
                PlayModule.GetInstance().EnableSound();
                menuSoundEnable.Checked = true;
                RK.Close();
            }

        }


        /// <summary>
        /// Repaints after the dialog closes, since the frame timer may be paused or not yet
        /// repainting.
        /// </summary>
        private void menuAbout_Click(object sender, EventArgs e)
        {
            AboutForm af = new AboutForm();
            af.ShowDialog();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu bar: a blank left entry and a "Menu" entry with About, How to play,
        /// Enable sound, Exit to menu and Exit; items titled "-" are separators. The form opens
        /// maximized, so the real client size reaches the game through OnResize.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.menuHowToPlay = new System.Windows.Forms.MenuItem();
            this.menuSoundEnable = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuExitToMenu = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = " ";
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuAbout);
            this.menuItem2.MenuItems.Add(this.menuHowToPlay);
            this.menuItem2.MenuItems.Add(this.menuSoundEnable);
            this.menuItem2.MenuItems.Add(this.menuItem6);
            this.menuItem2.MenuItems.Add(this.menuExitToMenu);
            this.menuItem2.MenuItems.Add(this.menuItem7);
            this.menuItem2.MenuItems.Add(this.menuExit);
            this.menuItem2.Text = "Menu";
            // 
            // menuAbout
            // 
            this.menuAbout.Text = "About";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // menuHowToPlay
            // 
            this.menuHowToPlay.Text = "How to play";
            this.menuHowToPlay.Click += new System.EventHandler(this.menuHowToPlay_Click);
            // 
            // menuSoundEnable
            // 
            this.menuSoundEnable.Text = "Enable sound";
            this.menuSoundEnable.Click += new System.EventHandler(this.menuSoundEnable_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "-";
            // 
            // menuExitToMenu
            // 
            this.menuExitToMenu.Text = "Exit to menu";
            this.menuExitToMenu.Click += new System.EventHandler(this.menuExitToMenu_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Text = "-";
            // 
            // menuExit
            // 
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.menuExit_Click);
            // 
            // DefenderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "DefenderForm";
            this.Text = "Asteroid Defender 1.0";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }
	}
}
