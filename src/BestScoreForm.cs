/*
 * Shows the saved best score for each difficulty over a decorative image. The constructor loads
 * the image from DefenderForm's data folder and asks BestScoreManager to read the scores from
 * storage. OnPaint builds the score text in the order easy, medium, hard. A negative score counts
 * as no score, and when all three are missing a single message is shown instead.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;

namespace StarDefender
{
    public class BestScoreForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private Bitmap bitmap;
        private Font bigFont;
        private Font mediumFont;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The bitmap and fonts are released only on an explicit Dispose; the finalizer below
            // covers forms that are never disposed.
            if (disposing)
            {
                bitmap.Dispose();
                bigFont.Dispose();
                mediumFont.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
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
            // BestScoreForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "BestScoreForm";
            this.Text = "BestScoreForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion

        public BestScoreForm()
        {
            InitializeComponent();
            // Requires DefenderForm.GetInstance() to be set, and the data folder path must end in
            // a separator because the file name is appended directly.
            bitmap = new Bitmap(DefenderForm.GetInstance().GetDataFolder() + "how_play_back.png");
            bigFont = new Font("Arial", 22, FontStyle.Bold);
            mediumFont = new Font("Arial", 13);
            // Scores are read once, when the form is built, so OnPaint only reads values already
            // loaded.
            BestScoreManager.GetInstance().ReadScores();
        }

        /// <summary>
        /// Releases the fonts and bitmap when the form is finalized without being disposed.
        /// </summary>
        ~BestScoreForm()
        {
            if (bitmap != null)
            {
                bitmap.Dispose();
            }
            bigFont.Dispose();
            mediumFont.Dispose();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Whole-number scale factor used for both the image and the title's top margin.
            int scale = DefenderForm.GetInstance().GetScaleFactor();
            Graphics g = e.Graphics;
            // Anchors the scaled image to the bottom-right corner: with a 240 by 320 form, a 100
            // by 80 image and scale 2, it covers (40,160) to (240,320).
            g.DrawImage(bitmap,new Rectangle(this.Width-(bitmap.Width * scale),this.Height-(bitmap.Height*scale),bitmap.Width*scale,bitmap.Height*scale),new Rectangle(0,0,bitmap.Width,bitmap.Height),GraphicsUnit.Pixel);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;                        
            // The title takes the top third of the form; the scores start at Height/3 below it.
            g.DrawString("Best scores\nAsteroid Defender", bigFont, Brushes.Yellow, new Rectangle(0, 10*scale, this.Width, this.Height/3), format);
            string result = "";
            // Only scores of 0 or more are listed, so a negative value stands for a missing entry.
            if (BestScoreManager.GetInstance().GetEasyScore() >= 0)
            {
                result += "Easy mode:\n"+BestScoreManager.GetInstance().GetEasyScore()+"\n\n";
            }
            if (BestScoreManager.GetInstance().GetMediumScore() >= 0)
            {
                result += "Medium mode:\n" + BestScoreManager.GetInstance().GetMediumScore() + "\n\n";
            }
            if (BestScoreManager.GetInstance().GetHardScore() >= 0)
            {
                // The last entry has no trailing blank lines because nothing is added after it.
                result += "Hard mode score:\n" + BestScoreManager.GetInstance().GetHardScore();
            }
            // Happens only when all three scores are negative.
            if (result == "")
            {
                result = "No saved scores";
            }
            g.DrawString(result,mediumFont,Brushes.Wheat,new Rectangle(0,this.Height/3,this.Width,this.Height),format);
            format.Dispose();
        }

    }
}
