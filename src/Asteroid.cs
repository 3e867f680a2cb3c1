/*
 * Holds the data for a drawable asteroid and a simple Star record. An asteroid loads its image
 * from a file path, treats the top-left pixel's colour as transparent and scales its size by
 * DefenderForm's scale factor. It gets a random mineral count, and Draw renders it shifted by a
 * view offset with that count printed on top.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace StarDefender {
    class Star {
        public int x, y;
        public Color color;
        public Pen pen;
    }

    class Asteroid {
        private int minerals;
        private int px, py; // position
        /// <summary>
        /// Drawn size in screen pixels, set in SetBitmap, not the size of the source image.
        /// </summary>
        private int width, height; // for zoom
        private Bitmap m_bitmap;
        private ImageAttributes attr;
        private Color TranspColor;
        private Font smallFont;
        private SolidBrush fontBrush;
        // One generator for all asteroids: ones loaded in the same instant still get their own counts.
        private static Random r = new Random();

        public int GetPX() { return px; }
        public int GetPY() { return py; }

        public Asteroid() {
            attr = new ImageAttributes();
            smallFont = new Font("Verdana", 6, FontStyle.Regular);
            fontBrush = new SolidBrush(Color.Wheat);
        }

        public int GetMinerals() {
            return minerals;
        }

        /// <summary>
        /// Clamps negative values to zero, so mining past the last unit leaves 0.
        /// </summary>
        public void SetMinerals(int m) {
            minerals = m;
            if (minerals < 0) minerals = 0;
        }

        /// <summary>
        /// Must run before Draw and before GetWidth or GetHeight, which are zero until then. Each
        /// call loads a new bitmap and draws a new mineral count between 1000 and 10999.
        /// </summary>
        public void SetBitmap(string b) {
            m_bitmap = new Bitmap(b);
            TranspColor = m_bitmap.GetPixel(0, 0);
            attr.SetColorKey(TranspColor, TranspColor);
            // A quarter of the image size times the scale factor: a 64-pixel image with factor 2
            // is drawn 32 pixels wide. The multiplication comes first, so integer division
            // truncates only once.
            width = DefenderForm.GetInstance().GetScaleFactor() * m_bitmap.Width/4;
            height = DefenderForm.GetInstance().GetScaleFactor() * m_bitmap.Height/4;
            minerals = r.Next(10000) + 1000;
        }

        /// <summary>
        /// offset converts world position to screen position; the mineral count is drawn inside the
        /// asteroid's own rectangle and wraps to fit it.
        /// </summary>
        public void Draw(Graphics g, Point offset) {
            g.DrawImage(m_bitmap, new Rectangle(px+offset.X, py+offset.Y, width, height), 0, 0, m_bitmap.Width, m_bitmap.Height, GraphicsUnit.Pixel, attr);
            g.DrawString(minerals.ToString(), smallFont, fontBrush, new Rectangle(px + offset.X, py + offset.Y, width, height));
        }

        public void SetLocation(int x, int y) {
            px = x;
            py = y;
        }

        public int GetWidth() {
            return width;
        }

        public int GetHeight() {
            return height;
        }

    }
}
