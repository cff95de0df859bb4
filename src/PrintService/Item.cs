// Item, a cell of a document table (text or check box), and Img, a picture cell.
using System;
using System.Drawing;

namespace TELBELIA.Report.PrintService.Common
{
    /// <summary>
    /// A table cell that holds text, or a check box when Check is set. NaturalWidth and Measure
    /// give the width and height it wants in inches. Draw paints it into a rectangle given in
    /// inches, padding included.
    /// </summary>
    public class Item
    {
        public enum SizePolicy { Fixed, Percent100InCell, Conform }

        /// <summary>
        /// Inner padding in inches on each side; each size and draw routine adds or removes twice
        /// these.
        /// </summary>
        protected const float PadX = 0.03f;
        protected const float PadY = 0.015f;

        public SizePolicy WidthPolicy = SizePolicy.Conform;
        public SizePolicy HeightPolicy = SizePolicy.Conform;
        public int ColSpan = 1;
        public int RowSpan = 1;
        public RectangleStyle CellStyle = new RectangleStyle();
        internal Style Style = new Style();
        public string Text = "";
        public bool? Check = null;

        /// <summary>
        /// A 1x1 bitmap surface, created on first measure, that every item shares for measuring
        /// text only.
        /// </summary>
        static Graphics meter_ = null;

        internal Item()
        {
        }

        internal Item(string text)
        {
            Text = text ?? "";
        }

        internal Item(bool check)
        {
            Check = check;
        }

        // size of a text in inches, wrapped at width (0: not wrapped)
        protected SizeF MeasureText(string text, float width)
        {
            if (meter_ == null)
            {
                meter_ = Graphics.FromImage(new Bitmap(1, 1));
                meter_.PageUnit = GraphicsUnit.Pixel;
            }
            // The font is made with 1000 as its argument and the wrap width is multiplied by 1000,
            // and the sizes are divided by 1000 below to give inches.
            using (Font font = Style.CreateFont(1000f))
            {
                SizeF size;
                if (width > 0) size = meter_.MeasureString(text, font, new SizeF(width * 1000f, 1000000f), Style.CreateFormat());
                else size = meter_.MeasureString(text, font);
                // mono's lines are measured shorter than it draws them: count lines, take the font's line height
                float line = meter_.MeasureString("X", font).Height;
                // The measured height is rounded to whole lines, with at least one: 2.8 lines
                // gives 3 lines of the font's line height.
                float lines = (float)Math.Max(1, Math.Round(size.Height / line));
                return new SizeF(size.Width / 1000f, lines * font.GetHeight(meter_) / 1000f);
            }
        }

        // width wanted without wrapping, in inches
        internal virtual float NaturalWidth()
        {
            // A check box asks for 0.8 of one text line's height, plus padding.
            if (Check != null) return MeasureText("X", 0).Height * 0.8f + 2 * PadX;
            if (Text.Length == 0) return 2 * PadX;
            // Text asks for its unwrapped width, the padding and 0.02 inch more.
            return MeasureText(Text, 0).Width + 2 * PadX + 0.02f;
        }

        // height wanted in a cell of the given width
        internal virtual float Measure(float width)
        {
            if (Check != null) return MeasureText("X", 0).Height + 2 * PadY;
            if (Text.Length == 0) return 2 * PadY;
            // The wrap width is the cell less its padding, but never below 0.05 inch, so a
            // zero-width cell still measures.
            return MeasureText(Text, Math.Max(width - 2 * PadX, 0.05f)).Height + 2 * PadY;
        }

        protected void Fill(Graphics g, RectangleF r)
        {
            // Color.Empty means no background, so nothing is filled.
            if (Style.Background == Color.Empty) return;
            using (Brush b = new SolidBrush(Style.Background))
            {
                g.FillRectangle(b, r);
            }
        }

        // g draws in inches
        internal virtual void Draw(Graphics g, RectangleF r)
        {
            Fill(g, r);
            RectangleF inner = new RectangleF(r.X + PadX, r.Y + PadY, r.Width - 2 * PadX, r.Height - 2 * PadY);
            if (Check != null)
            {
                // The box is 0.7 of a line high, placed by Align and set 0.2 of its size below the
                // top.
                float s = MeasureText("X", 0).Height * 0.7f;
                float x = inner.X;
                if (Style.Align == StringAlignment.Center) x = inner.X + (inner.Width - s) / 2;
                if (Style.Align == StringAlignment.Far) x = inner.Right - s;
                float y = inner.Y + s * 0.2f;
                using (Pen pen = new Pen(Color.Black, 0.01f))
                {
                    g.DrawRectangle(pen, x, y, s, s);
                    if (Check.Value)
                    {
                        // Both diagonals draw an X in a checked box.
                        g.DrawLine(pen, x, y, x + s, y + s);
                        g.DrawLine(pen, x + s, y, x, y + s);
                    }
                }
            }
            else if (Text.Length > 0)
            {
                // in device pixels: mono rounds the layout rectangle to whole units and misplaces scaled text
                // placed here, not by mono, which leaves out lines that do not fit whole
                float h = MeasureText(Text, inner.Width).Height;
                float y = inner.Y;
                // The measured text block is placed by VAlign; Near keeps it at the top.
                if (Style.VAlign == StringAlignment.Center) y += (inner.Height - h) / 2;
                if (Style.VAlign == StringAlignment.Far) y += inner.Height - h;
                StringFormat sf = Style.CreateFormat();
                // Near, because the vertical place is already set in y.
                sf.LineAlignment = StringAlignment.Near;
                float dx = g.DpiX, dy = g.DpiY;
                System.Drawing.Drawing2D.GraphicsState state = g.Save();
                // After scaling by 1/dpi one unit is a device pixel, so the coordinates below are
                // inches times dpi, and the font is made with dy to match.
                g.ScaleTransform(1f / dx, 1f / dy);
                using (Font font = Style.CreateFont(dy))
                {
                    // The layout is 0.01 inch taller than measured, so the last line fits whole.
                    g.DrawString(Text, font, Brushes.Black, new RectangleF(inner.X * dx, y * dy, inner.Width * dx, (h + 0.01f) * dy), sf);
                }
                // Undoes the scaling, leaving g in inches for the next cell.
                g.Restore(state);
            }
        }
    }

    /// <summary>
    /// A picture cell that asks for size only under the Fixed policy and fits its picture into the
    /// rectangle it is given.
    /// </summary>
    public class Img : Item
    {
        public Image Image;

        public Img(Image image)
        {
            Image = image;
        }

        internal override float NaturalWidth()
        {
            if (Image == null || WidthPolicy != SizePolicy.Fixed) return 2 * PadX;
            // Pixels divided by the image's horizontal dpi give inches: 300 pixels at 150 dpi
            // gives 2 inches, plus padding.
            return Image.Width / Image.HorizontalResolution + 2 * PadX;
        }

        // a fixed picture keeps its proportions at the cell's width; others take the cell as it comes
        internal override float Measure(float width)
        {
            if (Image == null || HeightPolicy != SizePolicy.Fixed) return 2 * PadY;
            // A 400x200 picture in a 2.06-inch cell is 2 inches wide inside, so 1 inch high, and
            // 1.03 with padding.
            return (width - 2 * PadX) * Image.Height / Image.Width + 2 * PadY;
        }

        internal override void Draw(Graphics g, RectangleF r)
        {
            Fill(g, r);
            RectangleF inner = new RectangleF(r.X + PadX, r.Y + PadY, r.Width - 2 * PadX, r.Height - 2 * PadY);
            if (Image == null || inner.Width <= 0 || inner.Height <= 0) return;
            // With both policies set to Percent100InCell, the picture is stretched to the inner
            // rectangle and loses its proportions.
            if (WidthPolicy == SizePolicy.Percent100InCell && HeightPolicy == SizePolicy.Percent100InCell)
            {
                g.DrawImage(Image, inner);
                return;
            }
            // Otherwise the picture is scaled evenly, up or down, to fit and is centred. A 400x200
            // picture in a 2x2-inch area scales by 0.005 to 2x1 and sits 0.5 inch down.
            float scale = Math.Min(inner.Width / Image.Width, inner.Height / Image.Height);
            float w = Image.Width * scale;
            float h = Image.Height * scale;
            g.DrawImage(Image, new RectangleF(inner.X + (inner.Width - w) / 2, inner.Y + (inner.Height - h) / 2, w, h));
        }
    }
}
