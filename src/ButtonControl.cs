using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace StarDefender {
	/// <summary>
	/// A build button drawn by the form into its own back buffer: the building's image with its
	/// cost on top, framed while selected. The form hit-tests it with Contains.
	/// </summary>
	class ButtonControl {
		Bitmap bitmap;
		Point pos;
		Size size;
		int value = -1;
		bool selected;
		Pen select_pen;
		SolidBrush font_brush;
		Font font;
		ImageAttributes attr = new ImageAttributes();

		public ButtonControl() {
			select_pen = new Pen(Color.Yellow, 2);
			font = new Font("Tahoma", 7, FontStyle.Regular);
			font_brush = new SolidBrush(Color.White);
		}

		public void SetSize(int w, int h) {
			size = new Size(w, h);
		}

		public Size GetSize() {
			return size;
		}

		public void SetPos(int x, int y) {
			pos = new Point(x, y);
		}

		public Point GetPos() {
			return pos;
		}

		/// <summary>
		/// Loads the image; its top-left pixel becomes the transparent colour.
		/// </summary>
		public void SetBitmap(String b) {
			bitmap = new Bitmap(b);
			Color TranspColor = bitmap.GetPixel(0, 0);
			attr.SetColorKey(TranspColor, TranspColor);
		}

		public void SetValue(int v) {
			value = v;
		}

		/// <summary>
		/// True when the tap at x, y falls on the button.
		/// </summary>
		public bool Contains(int x, int y) {
			return new Rectangle(pos, size).Contains(x, y);
		}

		public void Select() {
			selected = true;
		}

		public void Unselect() {
			selected = false;
		}

		public void Draw(Graphics g) {
			Rectangle r = new Rectangle(pos, size);
			g.DrawImage(bitmap, r, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, attr);
			if (value >= 0)
				g.DrawString(value.ToString(), font, font_brush, r);
			if (selected)
				g.DrawRectangle(select_pen, new Rectangle(pos.X + 1, pos.Y + 1, size.Width - 2, size.Height - 2));
		}
	}
}
