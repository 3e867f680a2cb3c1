/*
 * A custom-painted push button. Each paint draws either the on or off bitmap stretched over the
 * client area, optionally with the top-left pixel's colour keyed out, or a plain grey box, and
 * then centres the text on top. Mouse down and up flip is_pushed and invalidate, so the pushed
 * look follows the press.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace StarDefender {
	class gButton : System.Windows.Forms.Control {
		Bitmap offBmp;
		Bitmap onBmp;
		int is_pushed;
		Pen pen;
		SolidBrush back_brush;
		SolidBrush font_brush;
		Font font;
		int transparent;
		Color TranspColor;
		ImageAttributes attr = new ImageAttributes();
		/// <summary>
		/// These pen, brushes and font are used whenever no bitmaps are set and for the text label.
		/// </summary>
		public gButton() {
			pen = new Pen(Color.Gray);
			back_brush = new SolidBrush(Color.FromArgb(30, 30, 30));
			font = new Font("Tahoma", 12, FontStyle.Regular);
			font_brush = new SolidBrush(Color.LightGray);
		}

		public void SetFont(Font f) {
			font = f;
		}

		/// <summary>
		/// A value of 1 turns on colour keying of the bitmaps; any other value draws them opaque.
		/// </summary>
		public void SetTransparent(int t) {
			transparent = t;
		}

		/// <summary>
		/// This overload loads both images from file paths. OnPaint tests only offBmp, so both
		/// images are expected to be given together.
		/// </summary>
		public void SetBitmaps(String on, String off) {
			offBmp = new Bitmap(off);
			onBmp = new Bitmap(on);
		}
		public void SetBitmaps(Bitmap on, Bitmap off) {
			offBmp = off;
			onBmp = on;
		}

		protected override void OnPaint(PaintEventArgs e) {
			SizeF TextSize = e.Graphics.MeasureString(this.Text, font);
			if (offBmp != null) {
				if (transparent == 1) {
					if (is_pushed == 0) {
						// The pixel at (0,0) is taken as the background colour. Passing it as both
						// low and high key makes only that exact colour transparent.
						TranspColor = offBmp.GetPixel(0, 0);
						attr.SetColorKey(TranspColor, TranspColor);
						e.Graphics.DrawImage(offBmp, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), 0, 0, offBmp.Width, offBmp.Height, GraphicsUnit.Pixel, attr);
					}
					else {
						TranspColor = onBmp.GetPixel(0, 0);
						attr.SetColorKey(TranspColor, TranspColor);
						e.Graphics.DrawImage(onBmp, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), 0, 0, onBmp.Width, onBmp.Height, GraphicsUnit.Pixel, attr);
					}

				}
				else {
					if (is_pushed == 0)
						e.Graphics.DrawImage(offBmp, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), new Rectangle(0,0,offBmp.Width, offBmp.Height), GraphicsUnit.Pixel);
					else
						e.Graphics.DrawImage(onBmp, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height), new Rectangle(0,0,onBmp.Width, onBmp.Height), GraphicsUnit.Pixel);

				}
			} else {
				if (is_pushed == 0) {
					e.Graphics.FillRectangle(back_brush, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));
					// Width-1 and height-1 keep the one-pixel border inside the client area,
					// because DrawRectangle extends one pixel past its size.
					e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1));
				} else {
					e.Graphics.FillRectangle(Brushes.Gray, new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height));
					e.Graphics.DrawRectangle(Pens.Black, new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1));
				}
			}
			// The measured text size centres the label on the control's full Width and Height.
			e.Graphics.DrawString(this.Text, font, this.font_brush, this.Width / 2 - TextSize.Width / 2, this.Height / 2 - TextSize.Height / 2);

		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);
			is_pushed = 0;
			Invalidate();
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
			is_pushed = 1;
			Invalidate();
		}
		/// <summary>
		/// Left empty so nothing is erased before OnPaint. OnPaint then covers the area itself,
		/// except for pixels a key colour leaves unpainted.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
		}
	}
}
