/*
 * Shows a maximized about screen with the game title, a demo notice, the remaining play time and
 * one gButton that opens a download site in a browser. The constructor takes a site from the
 * private enum, labels the button to match and registers the form as the shared instance. OnPaint
 * draws the text from top to bottom into an off-screen bitmap, moves the button to the running
 * vertical offset, then copies the bitmap to the screen. DefenderForm.GetInstance() must already
 * exist when this form is built, because the constructor, OnPaint and the Close item all ask it
 * for the expiration manager.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;

namespace StarDefender {
    public class AboutForm : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuItem1;
        private MenuItem menuItem2;

        /// <summary>
        /// Both fonts belong to this form and are disposed in Dispose and again in the finalizer.
        /// </summary>
        private Font bfont = new Font("Tahoma", 24f, FontStyle.Bold);
        private Font nfont = new Font("Tahoma", 13f, FontStyle.Regular);
        private string mTitle = "Asteroid Defender";

        /// <summary>
        /// Selects both the button label and the URL opened on click; the two if-chains in the
        /// constructor and in linkClicked must stay in step when a value is added.
        /// </summary>
        private enum WebSite {
            Sellavex = 0,
            Handango = 1,
            Handster = 2,
            PDATopSoft = 3,
            PocketGear = 4,
            YouPark = 5,
            GetJar = 6,
            PocketLand = 7,
            Softonic = 8
        };

        private gButton sellavexUrlBtn;

        /// <summary>
        /// Fixed to the first enum value in the constructor, so the final else branch of each chain
        /// is the one that runs.
        /// </summary>
        private WebSite site;
        /// <summary>
        /// backBitmap is the paint buffer, sized to the form and rebuilt on resize;
        /// backgroundBitmap is only stored by SetBackBitmap.
        /// </summary>
        private Bitmap backBitmap,backgroundBitmap;

        /// <summary>
        /// Set by the constructor to the most recently created form, and never reset on close, so
        /// GetInstance can return a closed form.
        /// </summary>
        private static AboutForm instance;

        /// <summary>
        /// Disposes the fonts and the paint buffer only on an explicit Dispose, not when called
        /// from finalization.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            if (disposing) {
                bfont.Dispose();
                nfont.Dispose();
                backBitmap.Dispose();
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
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Location = new System.Drawing.Point(0, 0);
            this.Menu = this.mainMenu1;
            this.Name = "AboutForm";
            this.Text = "AboutForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Returns null until the first AboutForm has been constructed.
        /// </summary>
        public static AboutForm GetInstance() {
            return instance;
        }

        public AboutForm() {
            InitializeComponent();
            // Sized from Width and Height after InitializeComponent so the buffer matches the
            // maximized form.
            backBitmap = new Bitmap(this.Width,this.Height);
            instance = this;
            site = WebSite.Sellavex;
            sellavexUrlBtn = new gButton();          
            if (site == WebSite.Handango) {
                sellavexUrlBtn.Text = "www.handango.com";
            } else if (site == WebSite.Handster) {
                sellavexUrlBtn.Text = "www.handster.com";
            } else if (site == WebSite.PDATopSoft) {
                sellavexUrlBtn.Text = "www.pdatopsoft.com";
            } else if (site == WebSite.PocketGear) {
                sellavexUrlBtn.Text = "www.pocketgear.com";
            } else if (site == WebSite.YouPark) {
                sellavexUrlBtn.Text = "http://youpark.com";
            } else if (site == WebSite.GetJar) {
                sellavexUrlBtn.Text = "http://getjar.com";
            } else if (site == WebSite.PocketLand) {
                sellavexUrlBtn.Text = "http://pocketland.net";
            } else if (site == WebSite.Softonic) {
                sellavexUrlBtn.Text = "www.softonic.com";
            } else {
                sellavexUrlBtn.Text = "www.sellavex.pl";
            }            

            // Sizes the button from the shorter side so it fits in portrait and in landscape; for
            // a 240 by 320 form it is 204 by 36 pixels.
            int short_side = this.Width;
            if (this.Width > this.Height) short_side = this.Height;
            sellavexUrlBtn.Size = new Size((int)(short_side*0.85), (int)(short_side*0.15));          
            // The button's location is set only in OnPaint, so it sits at its default position
            // until the first paint.
            this.Controls.Add(sellavexUrlBtn);
            sellavexUrlBtn.Click += new EventHandler(this.linkClicked);
            // Checks play time as soon as the screen opens; menuItem2_Click repeats the check when
            // the screen closes.
            DefenderForm.GetInstance().GetExpirationManager().CheckExpirationTime();
        }

        /// <summary>
        /// Repeats the disposal in Dispose and also disposes the button; calling Dispose on a font
        /// or bitmap that is already disposed has no effect.
        /// </summary>
        ~AboutForm() {
            bfont.Dispose();
            nfont.Dispose();
            backBitmap.Dispose();
            sellavexUrlBtn.Dispose();
        }

        /// <summary>
        /// Returns the button label, which is the shortened form of the address that linkClicked
        /// opens.
        /// </summary>
        public string GetWebSite() { return sellavexUrlBtn.Text; }

        /// <summary>
        /// Maps the same enum value to a full URL with its scheme and passes it to a browser as a
        /// command-line argument.
        /// </summary>
        public void linkClicked(object sender, EventArgs e) {
            string url = null;
            if (site == WebSite.Handango) {
                url = "http://www.handango.com";
            } else if (site == WebSite.Handster) {
                url = "http://www.handster.com";
            } else if (site == WebSite.PDATopSoft) {
                url = "http://pdatopsoft.com";
            } else if (site == WebSite.PocketGear) {
                url = "http://pocketgear.com";
            } else if (site == WebSite.YouPark) {
                url = "http://youpark.com";
            } else if (site == WebSite.GetJar) {
                url = "http://getjar.com";
            } else if (site == WebSite.PocketLand) {
                url = "http://pocketland.net";
            } else if (site == WebSite.Softonic) {
                url = "http://www.Softonic.com";
            } else {
                url = "http://www.sellavex.pl";
            }

            // Tries one browser executable under \windows first, and starts the other one if
            // starting the first throws for any reason.
            try {
                System.Diagnostics.Process.Start(@"\windows\Opera9.exe", url);
            } catch (Exception) {
                System.Diagnostics.Process.Start(@"\windows\iexplore.exe", url);
            }
        }

        /// <summary>
        /// Only stores the reference; the form does not dispose it.
        /// </summary>
        public void SetBackBitmap(Bitmap b) {
            backgroundBitmap = b;
        }

        /// <summary>
        /// Replaces the buffer with one of the new size so that OnPaint does not draw into an image
        /// of the old dimensions.
        /// </summary>
        protected override void OnResize(EventArgs e) {
            if (backBitmap != null) {
                backBitmap.Dispose();
                backBitmap = new Bitmap(this.Width,this.Height);
            }
        }

        /// <summary>
        /// Draws into backBitmap when it exists, otherwise directly onto the screen; the last line
        /// always draws backBitmap to the screen.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            Graphics g;
            if (backBitmap != null) {
                g = Graphics.FromImage(backBitmap);
            } else {
                g = e.Graphics;
            }
            // Clears the whole area to black, because OnPaintBackground does nothing and stale
            // pixels would otherwise remain.
            g.FillRectangle(Brushes.Black,new Rectangle(0,0,this.Width,this.Height));
            int horizontal = 0;
            // Landscape layout: the title takes one line of height instead of two, and only the
            // neutral label is shown.
            if (this.Width > this.Height) horizontal = 1;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            SizeF size = g.MeasureString(mTitle, bfont);
            // The title rectangle is twice the text height so a wrapped title on a narrow screen
            // still fits.
            g.DrawString(mTitle, bfont, Brushes.Yellow, new Rectangle(0, 20, this.Width, (int)size.Height*2), format);
            // Portrait reserves two title heights; with a title 40 pixels high, top is 100 in
            // portrait and 60 in landscape.
            int top = 20 + (int)size.Height;
            if (horizontal == 0) top += (int)size.Height;
            if (DefenderForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
                g.DrawString("(Demo version)", nfont, Brushes.LightGray, new Rectangle(0, top, this.Width, 40),format);
            }
            // Adds a fixed 35 pixels for the demo line whether or not that line is drawn, so the
            // button stays in the same place in both modes.
            top += 35;
            if (horizontal == 0) {
                size = g.MeasureString("See more at:", nfont);
                if (DefenderForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
                    g.DrawString("Buy full version at:", nfont, Brushes.LightGray, new Rectangle(0, top, this.Width, 50), format);
                } else {
                    g.DrawString("See more at:", nfont, Brushes.LightGray, new Rectangle(0, top, this.Width, 50), format);
                }
                top += 15;
            } else {
                size = g.MeasureString("See more at:", nfont);
                g.DrawString("See more at:", nfont, Brushes.LightGray, new Rectangle(0, top, this.Width, 50), format);
            }
            // The label height comes from "See more at:" even when the demo text is drawn; the two
            // strings use the same font and almost the same height.
            top += (int)size.Height;
            // Centres the button horizontally; changing Location in OnPaint can cause another
            // paint, but the values are the same each time.
            sellavexUrlBtn.Location = new Point(this.Width/2-sellavexUrlBtn.Width/2, top);
            // The time message starts 10 pixels below the button's actual bottom edge.
            top = sellavexUrlBtn.Top + sellavexUrlBtn.Height + 10;
            if (DefenderForm.GetInstance().GetExpirationManager().IsDemoVersion()) {
                DefenderForm f = DefenderForm.GetInstance();
                Brush redBrush = Brushes.Red;
                Rectangle rect = new Rectangle(0, top, this.Width, 80);
                if (g != null && nfont != null && redBrush != null && f != null) {
                    // A negative minute count means the demo time is over; the message only
                    // reports this, and closing is left to the expiration manager.
                    if (f.GetExpirationManager().GetMinutesLeft() >= 0) {
                        g.DrawString("You can play this game for " + f.GetExpirationManager().GetMinutesLeft() + " minutes", nfont, redBrush, rect, format);
                    } else {
                        g.DrawString("Game expired, and will close now", nfont, redBrush, rect, format);
                    }
                }
            }
            format.Dispose();
            // Disposes only the Graphics created for the buffer; the one passed in e belongs to
            // the caller.
            if (g != e.Graphics) g.Dispose();
            // Copies the finished buffer in one step to avoid flicker.
            e.Graphics.DrawImage(backBitmap, 0, 0); 
        }

        /// <summary>
        /// Left empty so that no background is erased before OnPaint, which paints the full area
        /// itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {

        }

        /// <summary>
        /// Checks expiration again and clears DefenderForm.aboutShown before closing, which lets
        /// the about screen be opened again.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e) {
            DefenderForm.GetInstance().GetExpirationManager().CheckExpirationTime();
            DefenderForm.GetInstance().aboutShown = 0;
            this.Close();
        }
    }
}
