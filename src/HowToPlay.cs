/*
 * A maximized help window with a Close menu item. Every paint draws a background picture, scaled
 * up by the game's scale factor, into the bottom-right corner, then a centred title and the help
 * text over it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace StarDefender
{
    public class HowToPlay : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private Bitmap bitmap;
        private Font bigFont;
        private Font mediumFont;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The picture and fonts are made in the constructor, so they are released only on a
            // disposing call.
            if (disposing)
            {
                bitmap.Dispose();
                bigFont.Dispose();
                mediumFont.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            this.menuItem1.Text = " ";
            this.menuItem2.Text = "Close";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "HowToPlay";
            this.Text = "How to play";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        public HowToPlay()
        {
            InitializeComponent();
            bitmap = new Bitmap(DefenderForm.GetInstance().GetDataFolder() + "how_play_back.png");
            bigFont = new Font("Arial", 22, FontStyle.Bold);
            mediumFont = new Font("Arial", 10);
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int scale = DefenderForm.GetInstance().GetScaleFactor();
            Graphics g = e.Graphics;
            // The destination is the source size times the scale, anchored bottom-right: at scale
            // 2 a 100x80 picture is drawn 200x160 with its corner at Width-200, Height-160, using
            // the form's outer Width and Height.
            g.DrawImage(bitmap, new Rectangle(this.Width - (bitmap.Width * scale), this.Height - (bitmap.Height * scale), bitmap.Width * scale, bitmap.Height * scale), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            g.DrawString("How to play", bigFont, Brushes.Yellow, new Rectangle(0, 10 * scale, this.Width, this.Height / 5), format);
            string text = "Build solar stations for power, and energy relays to pass it on to your other buildings.\n\n" +
                          "Extractors send drones to mine the asteroids for minerals.\n\n" +
                          "Laser, rocket and atomic cannons shoot the waves of enemy ships.\n\n" +
                          "Repair stations mend damaged buildings.\n\n" +
                          "Tap a button, then tap the map to build. Drag to move the view; tap the minimap to jump there.";
            // The text starts one fifth of the way down, below the title's band, with 5-pixel
            // margins at each side.
            g.DrawString(text, mediumFont, Brushes.Wheat, new Rectangle(5, this.Height / 5, this.Width - 10, this.Height), format);
            // A new StringFormat is made on every paint and released here.
            format.Dispose();
        }
    }
}
