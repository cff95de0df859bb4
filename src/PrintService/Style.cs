// Style (font, alignment, background) and RectangleStyle (cell borders) of the document engine.
using System;
using System.Drawing;

namespace TELBELIA.Report.PrintService.Common
{
    /// <summary>
    /// The modifier properties and methods below return a changed copy and leave the style they are
    /// called on as it is, so one base style can be derived from many times.
    /// </summary>
    public class Style
    {
        internal string FontName = "Arial";
        public float FontSize = 10f;
        internal FontStyle FontStyle = FontStyle.Regular;
        internal StringAlignment Align = StringAlignment.Near;
        internal StringAlignment VAlign = StringAlignment.Near;
        internal Color Background = Color.Empty;

        public Style()
        {
        }

        // "fontName:Arial;fontSize:12;fontStyle:bold,italic;align:center"
        public Style(string text)
        {
            foreach (string part in text.Split(';'))
            {
                int i = part.IndexOf(':');
                if (i < 0) continue;
                string key = part.Substring(0, i).Trim();
                // Keys match case-sensitively while values are lower-cased; the font name alone is
                // read again from the part, with its case kept.
                string value = part.Substring(i + 1).Trim().ToLower();
                switch (key)
                {
                    case "fontName":
                    case "fontFamily":
                        FontName = part.Substring(i + 1).Trim();
                        break;
                    case "fontSize":
                        float size;
                        // The invariant culture makes "10.5" parse the same whatever the system's
                        // decimal separator; an unparsable size keeps the previous one.
                        if (float.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size)) FontSize = size;
                        break;
                    case "fontStyle":
                        foreach (string s in value.Split(','))
                        {
                            // Flags are OR-ed onto the current style, so fontStyle only adds
                            // flags; unknown words are ignored.
                            if (s.Trim() == "bold") FontStyle |= FontStyle.Bold;
                            if (s.Trim() == "italic") FontStyle |= FontStyle.Italic;
                            if (s.Trim() == "underline") FontStyle |= FontStyle.Underline;
                        }
                        break;
                    case "align":
                        if (value == "center") Align = StringAlignment.Center;
                        else if (value == "right" || value == "far") Align = StringAlignment.Far;
                        else Align = StringAlignment.Near;
                        break;
                    case "valign":
                        if (value == "center") VAlign = StringAlignment.Center;
                        else if (value == "bottom" || value == "far") VAlign = StringAlignment.Far;
                        break;
                }
            }
        }

        Style Copy()
        {
            // A shallow copy is enough because every field is a string, number, enum or Color.
            return (Style)MemberwiseClone();
        }

        public Style Bold { get { Style s = Copy(); s.FontStyle |= FontStyle.Bold; return s; } }
        public Style Italic { get { Style s = Copy(); s.FontStyle |= FontStyle.Italic; return s; } }
        public Style Center { get { Style s = Copy(); s.Align = StringAlignment.Center; return s; } }
        public Style Right { get { Style s = Copy(); s.Align = StringAlignment.Far; return s; } }
        public Style Left { get { Style s = Copy(); s.Align = StringAlignment.Near; return s; } }
        public Style VCenter { get { Style s = Copy(); s.VAlign = StringAlignment.Center; return s; } }

        // font size grown by f points
        public Style Resize(float f)
        {
            Style s = Copy();
            // Resize(2) on a 10-point style gives 12 points; a negative f shrinks it.
            s.FontSize += f;
            return s;
        }

        public Style Size(float size)
        {
            Style s = Copy();
            s.FontSize = size;
            return s;
        }

        public Style BackColor(Color color)
        {
            Style s = Copy();
            s.Background = color;
            return s;
        }

        // in pixels of the resolution given: mono measures and draws text in pixels whatever the page unit
        internal Font CreateFont(float dpi)
        {
            // Points become pixels at the given resolution: 12 points at 200 dpi is 12 * 200 / 72
            // ≈ 33.3 pixels.
            return new Font(FontName, FontSize * dpi / 72f, FontStyle, GraphicsUnit.Pixel);
        }

        internal StringFormat CreateFormat()
        {
            StringFormat sf = new StringFormat();
            sf.Alignment = Align;
            sf.LineAlignment = VAlign;
            return sf;
        }
    }

    // borders of a cell, in inches
    public class RectangleStyle
    {
        [Flags]
        public enum Border { Top = 1, Bottom = 2, Left = 4, Right = 8, All = 15 }

        /// <summary>
        /// A minimum width for every side: Draw uses the larger of it and the side's own width.
        /// </summary>
        public float outerBorderWidth_ = 0f;
        float top, bottom, left, right;

        internal void SetBorder(Border border, float width)
        {
            // Only the sides in the flag set change; All (15) sets all four.
            if ((border & Border.Top) != 0) top = width;
            if ((border & Border.Bottom) != 0) bottom = width;
            if ((border & Border.Left) != 0) left = width;
            if ((border & Border.Right) != 0) right = width;
        }

        internal void Draw(Graphics g, RectangleF r)
        {
            DrawLine(g, Math.Max(outerBorderWidth_, top), r.Left, r.Top, r.Right, r.Top);
            DrawLine(g, Math.Max(outerBorderWidth_, bottom), r.Left, r.Bottom, r.Right, r.Bottom);
            DrawLine(g, Math.Max(outerBorderWidth_, left), r.Left, r.Top, r.Left, r.Bottom);
            DrawLine(g, Math.Max(outerBorderWidth_, right), r.Right, r.Top, r.Right, r.Bottom);
        }

        static void DrawLine(Graphics g, float width, float x1, float y1, float x2, float y2)
        {
            // A side whose width is zero draws nothing.
            if (width <= 0f) return;
            using (Pen pen = new Pen(Color.Black, width))
            {
                g.DrawLine(pen, x1, y1, x2, y2);
            }
        }
    }
}
