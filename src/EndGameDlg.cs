/*
 * Game-over screen that shows the waves survived, enemy ships destroyed, buildings lost and the
 * final score over a decorative image. The caller gives it the score and, if needed, the
 * best-score flag or another image through the setters before showing it. OnPaint reads the wave,
 * kill and loss counts directly from DefenderForm at paint time, so they reflect the game's state
 * whenever the form repaints. Closing is done only from the Close menu item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace StarDefender {
    public class EndGameDlg : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private Font bigFont, mediumFont;
        private StringFormat strFormat;

        /// <summary>
        /// Set through SetScore; stays 0 until the caller sets it.
        /// </summary>
        private int score;
        private Bitmap back_bitmap;
        /// <summary>
        /// Used as a flag: any non-zero value adds the best-score line.
        /// </summary>
        private int best_result;

        /// <summary>
        /// Releases fonts and the string format; the background bitmap is released by the finalizer
        /// instead.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing) {
                bigFont.Dispose();
                mediumFont.Dispose();
                strFormat.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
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
            this.menuItem2.Text = "Close";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // EndGameDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "EndGameDlg";
            this.Text = "End game";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion

        public EndGameDlg() {
            InitializeComponent();
            bigFont = new Font("Arial", 24, FontStyle.Bold);
            mediumFont = new Font("Arial", 13);
            strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;            
            best_result = 0;
            // Loads the default background; SetBitmap can later replace it and disposes this one.
            back_bitmap = new Bitmap(DefenderForm.GetInstance().GetDataFolder() + "how_play_back.png");
        }

        /// <summary>
        /// Disposes whichever bitmap is held when the form is finalized.
        /// </summary>
        ~EndGameDlg() {
            if (back_bitmap != null) {
                back_bitmap.Dispose();
            }
        }

        public void SetScore(int s) {
            score = s;
        }

        public void SetBestResult(int b) {
            best_result = b;
        }

        /// <summary>
        /// Disposes the bitmap held so far, such as the one loaded in the constructor, and keeps b;
        /// the finalizer later disposes whichever bitmap is held at that point.
        /// </summary>
        public void SetBitmap(Bitmap b) {
            if (back_bitmap != null && back_bitmap != b) back_bitmap.Dispose();
            back_bitmap = b;
        }

        private void menuItem2_Click(object sender, EventArgs e) {
            Close();
        }         

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            // Draws the scaled image anchored to the bottom-right corner, as in the best-score
            // form; the form is not cleared first because OnPaintBackground is empty.
            g.DrawImage(back_bitmap, new Rectangle(this.Width - (back_bitmap.Width*DefenderForm.GetInstance().GetScaleFactor()), this.Height - (back_bitmap.Height*DefenderForm.GetInstance().GetScaleFactor()), back_bitmap.Width*DefenderForm.GetInstance().GetScaleFactor(), back_bitmap.Height*DefenderForm.GetInstance().GetScaleFactor()), new Rectangle(0, 0, back_bitmap.Width, back_bitmap.Height), GraphicsUnit.Pixel);
            SizeF fSize = g.MeasureString("Game over", bigFont);
            // Starts the title one fifth of the way down: 64 pixels on a form 320 pixels tall.
            int top = this.Height / 5;
            g.DrawString("Game over", bigFont, Brushes.Yellow, new Rectangle(0,top, this.Width, this.Height/2), strFormat);
            // Moves below the title with a 10 percent gap; a title 40 pixels high moves top from
            // 64 to 108.
            top += (int)(fSize.Height*1.1);
            // Builds the statistics from live DefenderForm counters, so they must not be reset
            // before this form has finished painting.
            string str = "You defended " + DefenderForm.GetInstance().GetWaveCount() +
                        " waves \nTotal enemy ship destroyed: " + DefenderForm.GetInstance().GetKills() +
                        "\nTotal building lost: " + DefenderForm.GetInstance().GetLost() + "\n\nTotal score: "+score;
            // Adds the best-score line only after SetBestResult has set a non-zero value.
            if (best_result != 0) {
                str += "\n\nThis is best score for this difficulty level!";
            }            
            g.DrawString(str, mediumFont, Brushes.Wheat, new Rectangle(0, top, this.Width, this.Height/2), strFormat);
        }

       

        /// <summary>
        /// Left empty so that the background is not erased before OnPaint draws.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {

        }
    }
}
