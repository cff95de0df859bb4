// RepTable: PrintReport's grid of styled cells (text, check boxes, nested tables) laid out in inches on a Graphics.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RepTable
{
    /// <summary>
    /// Cells are kept in cells_ by row, then column. A line may be shorter than Columns and holds
    /// null where no cell was set. Columns and rows either have a given size (fixed_) or derive one
    /// from the table's width or their cells each time they are read; only a cell's font is cached.
    /// </summary>
    public class Table
    {
        public class Column
        {
            private Table table_;
            private int index_;
            /// <summary>
            /// width_ counts only while fixed_ is set; the Width setter sets both.
            /// </summary>
            internal float width_ = 0;
            internal bool fixed_ = false;

            public Column(Table table, int index)
            {
                table_ = table;
                index_ = index;
            }
            // A column whose width was never given shares what the given ones leave of the table's width.
            public float Width
            {
                get
                {
                    // This is evaluated on every read, so adding or sizing other columns changes
                    // the width of this one.
                    return fixed_ ? width_ : table_.AutoColumnWidth();
                }
                set
                {
                    width_ = value;
                    fixed_ = true;
                }
            }
            // Widens the column (never narrows it) so that the cell in the given row fits on one line.
            public void AdjustWidthByCell(int row, Graphics g)
            {
                Cell cell = table_.GetCell(index_, row);
                if (cell == null)
                {
                    return;
                }
                float need = cell.ContentWidth();
                // A spanning cell asks of this column only what the other spanned columns do not
                // already give: 3 inches of content over three columns whose next two are 1 inch
                // each leaves 1 inch here.
                for (int c = index_ + 1; c < index_ + cell.ColSpan && c < table_.Columns.Count; c++)
                {
                    need -= table_.Columns[c].Width;
                }
                // The setter marks the column as given, so after this call it no longer shares the
                // table's leftover width. A given 2 inches with a need of 1.5 stays 2.
                Width = Math.Max(fixed_ ? width_ : 0, need);
            }
        }

        public class Row
        {
            private Table table_;
            private int index_;
            internal float height_ = 0;
            internal bool fixed_ = false;

            public Row(Table table, int index)
            {
                table_ = table;
                index_ = index;
            }
            // A row whose height was never given is as high as its highest cell.
            public float Height
            {
                get
                {
                    // The height is recomputed from the cells on every read.
                    return fixed_ ? height_ : table_.AutoRowHeight(index_);
                }
                set
                {
                    height_ = value;
                    fixed_ = true;
                }
            }
            // Makes the row as high as the cell's text, wrapped only where the cell's columns have given widths.
            public void AdjustHeightByCell(int col, Graphics g)
            {
                Cell cell = table_.GetCell(col, index_);
                if (cell == null)
                {
                    return;
                }
                // If any spanned column has no given width, the text is measured with width 0,
                // which means no wrapping.
                bool given = true;
                for (int c = col; c < col + cell.ColSpan && c < table_.Columns.Count; c++)
                {
                    given = given && table_.Columns[c].fixed_;
                }
                // As with columns, the setter makes the row's height given, and a given height is
                // never lowered here.
                Height = Math.Max(fixed_ ? height_ : 0, cell.ContentHeight(given ? table_.CellWidth(col, cell.ColSpan) : 0));
            }
        }

        // A cell holds a text, a check box or a nested table; Report.cs's BaseElement parses its style.
        public class Cell : BaseElement
        {
            public string Text = "";
            public Table Table = null;
            /// <summary>
            /// A non-null Check makes the cell a check box and a non-null Table makes it a nested
            /// table. Table is tested first in ContentWidth, ContentHeight and Print.
            /// </summary>
            public bool? Check = null;
            public int ColSpan = 1;
            public int RowSpan = 1;
            /// <summary>
            /// Border widths in inches, drawn by the owning table after all cells' content.
            /// </summary>
            public float topBorderWidth = 0;
            public float bottomBorderWidth = 0;
            public float leftBorderWidth = 0;
            public float rightBorderWidth = 0;
            private Table owner_;
            /// <summary>
            /// CellFont builds this on first use and keeps it, so style changes made after that do
            /// not alter the font.
            /// </summary>
            private Font font_ = null;

            public Cell(Table owner, string text, string style)
                : base(style)
            {
                owner_ = owner;
                Text = text == null ? "" : text;
            }
            public float outerBorderWidth
            {
                get
                {
                    // The largest of the four sides; the setter gives all four the same width.
                    return Math.Max(Math.Max(topBorderWidth, bottomBorderWidth), Math.Max(leftBorderWidth, rightBorderWidth));
                }
                set
                {
                    topBorderWidth = bottomBorderWidth = leftBorderWidth = rightBorderWidth = value;
                }
            }
            // fontFamily or fontName, fontSize, fontStyle "bold", "italic" or "bold,italic".
            public Font CellFont
            {
                get
                {
                    if (font_ == null)
                    {
                        // fontName is used only when fontFamily is absent; otherwise
                        // FontFamilyName from BaseElement decides.
                        string family = Has("fontName") && !Has("fontFamily") ? getString("fontName") : FontFamilyName;
                        FontStyle fs = FontStyle.Regular;
                        string st = getString("fontStyle");
                        if (st != null)
                        {
                            // Case is ignored here, and only bold and italic are recognized.
                            foreach (string s in st.ToLower().Split(','))
                            {
                                if (s.Trim() == "bold") fs |= FontStyle.Bold;
                                if (s.Trim() == "italic") fs |= FontStyle.Italic;
                            }
                        }
                        // The size is in points; MeasureText and DrawText read SizeInPoints, so
                        // the Graphics' unit does not change the size.
                        font_ = new Font(family, FontSize, fs, GraphicsUnit.Point);
                    }
                    return font_;
                }
            }
            // margin:10px (1/96 in) or inches, else the table's margin; top and bottom get half of it.
            public float Padding
            {
                get
                {
                    string m = getString("margin");
                    if (m == null)
                    {
                        return owner_.margin;
                    }
                    m = m.Trim().ToLower();
                    if (m.EndsWith("px"))
                    {
                        // 10px becomes 10 / 96 ≈ 0.104 inch.
                        return Global.ToSingle(m.Substring(0, m.Length - 2)) / 96f;
                    }
                    // Otherwise the value is inches with an optional "in" suffix: "0.05in" is
                    // passed to Global.ToSingle as "0.05".
                    return Global.ToSingle(m.Replace("in", ""));
                }
            }
            public Color GetColor(string name, Color def)
            {
                string s = getString(name);
                if (s == null || s.Trim().Length == 0)
                {
                    return def;
                }
                try
                {
                    // A color that cannot be parsed falls back to the default instead of throwing.
                    return ColorTranslator.FromHtml(s.Trim());
                }
                catch (Exception)
                {
                    return def;
                }
            }
            // align, and no wrapping when the text fits on one line in the width (0: any width).
            public StringFormat Format(float width)
            {
                StringFormat fmt = new StringFormat();
                // align is matched case-sensitively; any other value, or none, keeps Near.
                switch (getString("align"))
                {
                    case "center":
                        fmt.Alignment = StringAlignment.Center;
                        break;
                    case "right":
                    case "far":
                        fmt.Alignment = StringAlignment.Far;
                        break;
                }
                fmt.FormatFlags = StringFormatFlags.NoClip;
                // NoWrap is set when there is no width limit, when the text has no space or tab to
                // break at, or when its one-line width fits with 0.02 inch of slack. A 1.01-inch
                // text in 1.0 inch still stays on one line.
                if (width <= 0 || Text.IndexOfAny(new char[] { ' ', '\t' }) < 0 || MeasureText(Text, CellFont, 0, fmt).Width <= width + 0.02f)
                {
                    fmt.FormatFlags |= StringFormatFlags.NoWrap;
                }
                return fmt;
            }
            public float ContentWidth()
            {
                if (Table != null)
                {
                    // A nested table without a width of its own reports only the sum of its given
                    // column widths; its auto columns add nothing.
                    return Table.width_ > 0 ? Table.width_ : Table.FixedWidth();
                }
                if (Check != null)
                {
                    // A check box is a square as high as one line, so its width is that height
                    // plus padding on both sides.
                    return MeasureText("V", CellFont, 0, Format(0)).Height + 2 * Padding;
                }
                // Padding on both sides plus 0.01 inch: a 1.2-inch text with 0.03 padding needs
                // 1.27.
                return MeasureText(Text, CellFont, 0, Format(0)).Width + 2 * Padding + 0.01f;
            }
            public float ContentHeight(float width)
            {
                if (Table != null)
                {
                    return Table.TotalHeight();
                }
                // The text area is the width less padding on both sides, but at least 0.01.
                // Because 0 means no limit in MeasureText, a very narrow cell still wraps.
                float w = width > 0 ? Math.Max(width - 2 * Padding, 0.01f) : 0;
                // Only one Padding is added in height: half goes above and half below, matching
                // the inner rectangle in Print.
                return MeasureText(Check != null ? "V" : Text, CellFont, w, Format(w)).Height + Padding;
            }
            public override SizeF HintSize(Graphics g, SizeF area)
            {
                return new SizeF(ContentWidth(), ContentHeight(area.Width));
            }
            // Draws the background and the content into the cell's rectangle.
            public override void Print(Graphics g, RectangleF rec, ref RectangleF real)
            {
                // real is always the full cell rectangle.
                real = rec;
                Color back = GetColor("cellBackColor", Color.Empty);
                if (back != Color.Empty)
                {
                    using (Brush b = new SolidBrush(back))
                        g.FillRectangle(b, rec);
                }
                if (Table != null)
                {
                    // The nested table gets the cell's width, which Draw uses when the table has
                    // no width of its own; the cell's padding does not apply to it.
                    Table.Draw(g, rec.X, rec.Y, rec.Width);
                    return;
                }
                float pad = Padding;
                // Padding is applied in full on the left and right but halved on the top and
                // bottom, as in ContentHeight.
                RectangleF inner = new RectangleF(rec.X + pad, rec.Y + pad / 2, Math.Max(rec.Width - 2 * pad, 0.01f), Math.Max(rec.Height - pad, 0.01f));
                if (Check != null)
                {
                    // a box as high as a line, marked V when checked
                    float side = MeasureText("V", CellFont, 0, Format(0)).Height;
                    using (Pen pen = new Pen(Color.Black, 0.01f))
                        g.DrawRectangle(pen, inner.X, inner.Y, side, side);
                    if (Check == true)
                    {
                        StringFormat cf = new StringFormat();
                        cf.Alignment = StringAlignment.Center;
                        using (Font bold = new Font(CellFont, FontStyle.Bold))
                            DrawText(g, "V", bold, Brushes.Black, new RectangleF(inner.X, inner.Y, side, side), cf);
                    }
                    return;
                }
                StringFormat fmt = Format(inner.Width);
                SizeF sz = MeasureText(Text, CellFont, inner.Width, fmt);
                float dy = 0;
                // valign is matched case-sensitively; without it the text sits at the top.
                if (getString("valign") == "center")
                {
                    // An inner height of 0.5 with a 0.2-inch text gives dy = 0.15.
                    dy = (inner.Height - sz.Height) / 2;
                }
                else if (getString("valign") == "bottom")
                {
                    dy = inner.Height - sz.Height;
                }
                // backColor fills only the band the text takes, while cellBackColor fills the
                // whole cell.
                Color tback = GetColor("backColor", Color.Empty);
                if (tback != Color.Empty)
                {
                    using (Brush b = new SolidBrush(tback))
                        g.FillRectangle(b, inner.X, inner.Y + dy, inner.Width, sz.Height);
                }
                // The layout rectangle is at least as tall as the text, so text taller than the
                // cell is not cut off by AddString's layout box.
                RectangleF tr = new RectangleF(inner.X, inner.Y + dy, inner.Width, Math.Max(inner.Height, sz.Height));
                using (Brush b = new SolidBrush(GetColor("fontColor", Color.Black)))
                    DrawText(g, Text, CellFont, b, tr, fmt);
            }
        }

        public PointF Location = new PointF(0, 0);
        /// <summary>
        /// The default cell padding in inches, used when a cell has no margin style.
        /// </summary>
        public float margin = 0.03f;
        public float topBorderWidth = 0;
        public float bottomBorderWidth = 0;
        public float leftBorderWidth = 0;
        public float rightBorderWidth = 0;
        public List<Row> Rows = new List<Row>();
        public List<Column> Columns = new List<Column>();
        private List<List<Cell>> cells_ = new List<List<Cell>>();
        /// <summary>
        /// The table's own width, 0 for none. Draw sets it to the cell's width for the time of
        /// drawing and then restores it.
        /// </summary>
        internal float width_ = 0;
        /// <summary>
        /// AddTable sets this and parentCell_; a nested table without its own width uses them to
        /// take the width of its holding cell.
        /// </summary>
        private Table parent_ = null;
        private Cell parentCell_ = null;

        public Table()
        {
        }
        public Table(int cols, int rows)
        {
            // Grow takes the highest index, so cols and rows are counts: Table(3, 2) makes three
            // columns and two rows and no cells.
            Grow(cols - 1, rows - 1);
        }
        // A nested table without a width of its own is as wide as its cell.
        public float Width
        {
            get
            {
                if (width_ > 0)
                {
                    return width_;
                }
                if (parent_ != null)
                {
                    // ColumnOf finds the holding cell's column by searching the parent's lines.
                    return parent_.CellWidth(parent_.ColumnOf(parentCell_), parentCell_.ColSpan);
                }
                // A top-level table without a width is as wide as its given columns alone, which
                // leaves auto columns 0 wide.
                return FixedWidth();
            }
            set
            {
                width_ = value;
            }
        }
        public float outerBorderWidth
        {
            get
            {
                return Math.Max(Math.Max(topBorderWidth, bottomBorderWidth), Math.Max(leftBorderWidth, rightBorderWidth));
            }
            set
            {
                topBorderWidth = bottomBorderWidth = leftBorderWidth = rightBorderWidth = value;
            }
        }
        private void Grow(int col, int row)
        {
            // Rows and cells_ grow together, so a row index is valid in both; a negative index
            // adds nothing in that dimension.
            while (Columns.Count <= col)
            {
                Columns.Add(new Column(this, Columns.Count));
            }
            while (Rows.Count <= row)
            {
                Rows.Add(new Row(this, Rows.Count));
                cells_.Add(new List<Cell>());
            }
        }
        public Cell GetCell(int col, int row)
        {
            // Positions out of range and positions never set both give null.
            if (row < 0 || row >= cells_.Count || col < 0 || col >= cells_[row].Count)
            {
                return null;
            }
            return cells_[row][col];
        }
        private int ColumnOf(Cell cell)
        {
            foreach (List<Cell> line in cells_)
            {
                int c = line.IndexOf(cell);
                if (c >= 0)
                {
                    return c;
                }
            }
            // A cell that is not found counts as being in column 0.
            return 0;
        }
        // Sets the cell at (col, row), growing the grid.
        public Cell Add(int col, int row, string text, string style)
        {
            // A cell already at this position is replaced; positions skipped in the line stay
            // null.
            Grow(col, row);
            List<Cell> line = cells_[row];
            while (line.Count <= col)
            {
                line.Add(null);
            }
            line[col] = new Cell(this, text, style);
            return line[col];
        }
        // Appends a row whose cell runs from col to the last column.
        public Cell Add(int col, string text, string style)
        {
            Cell cell = Add(col, Rows.Count, text, style);
            // In a table of 4 columns, Add(1, ...) gets ColSpan 3. Add has already grown the
            // columns past col, so the span is at least 1.
            cell.ColSpan = Math.Max(1, Columns.Count - col);
            return cell;
        }
        public Table AddTable(int col, int row, int cols, int rows)
        {
            Table t = new Table(cols, rows);
            t.parent_ = this;
            // The holding cell is empty and has an empty style; its Table field makes it draw the
            // nested table.
            t.parentCell_ = Add(col, row, "", "");
            t.parentCell_.Table = t;
            return t;
        }
        // Appends a row holding a table that runs from col to the last column.
        public Table AddTable(int col, int cols, int rows)
        {
            Table t = AddTable(col, Rows.Count, cols, rows);
            t.parentCell_.ColSpan = Math.Max(1, Columns.Count - col);
            return t;
        }
        // Puts a one-row table of {value, style, ...} (a bool is a check box) at (col, row), running to the
        // last column; fit makes each of its columns as wide as its content.
        public Table AddObjectRow(int col, int row, object[] values, Graphics g, bool fit)
        {
            // values come in pairs of value and style: 5 values make 3 columns, and the last value
            // has no style.
            Table t = AddTable(col, row, (values.Length + 1) / 2, 1);
            t.parentCell_.ColSpan = Math.Max(1, Columns.Count - col);
            for (int i = 0; i < values.Length; i += 2)
            {
                // A bool gets empty text, and a missing style becomes empty.
                Cell cell = t.Add(i / 2, 0, values[i] is bool ? "" : Convert.ToString(values[i]), i + 1 < values.Length ? Convert.ToString(values[i + 1]) : "");
                if (values[i] is bool)
                {
                    cell.Check = (bool)values[i];
                }
                if (fit)
                {
                    // Each column is fitted as its cell is added, so it is sized from that one
                    // cell.
                    t.Columns[i / 2].AdjustWidthByCell(0, g);
                }
            }
            return t;
        }
        public Table AddObjectRow(int col, int row, object[] values, Graphics g)
        {
            return AddObjectRow(col, row, values, g, false);
        }
        public void AddRowSpace(float height)
        {
            // Grow(-1, n) adds one row and no columns; the row's line of cells stays empty.
            Grow(-1, Rows.Count);
            Rows[Rows.Count - 1].Height = height;
        }

        internal float FixedWidth()
        {
            float w = 0;
            foreach (Column c in Columns)
            {
                w += c.fixed_ ? c.width_ : 0;
            }
            return w;
        }
        internal float AutoColumnWidth()
        {
            int n = 0;
            foreach (Column c in Columns)
            {
                if (!c.fixed_) n++;
            }
            // Width 6 with given columns of 1 and 2 and two auto columns gives (6 - 3) / 2 = 1.5
            // each. With no leftover width, or no auto column, the result is 0.
            float rest = Width - FixedWidth();
            return (n > 0 && rest > 0) ? rest / n : 0;
        }
        internal float CellWidth(int col, int span)
        {
            float w = 0;
            for (int c = col; c < col + span && c < Columns.Count; c++)
            {
                // The widths of the spanned columns are summed, stopping at the last column.
                w += Columns[c].Width;
            }
            return w;
        }
        // Positions hidden under another cell's ColSpan or RowSpan.
        private bool[,] Covered()
        {
            bool[,] cov = new bool[Rows.Count, Columns.Count];
            for (int r = 0; r < cells_.Count; r++)
            {
                for (int c = 0; c < cells_[r].Count; c++)
                {
                    Cell cell = cells_[r][c];
                    // A cell lying under another cell's span is skipped, so its own span covers
                    // nothing.
                    if (cell == null || cov[r, c]) continue;
                    for (int rr = r; rr < r + cell.RowSpan && rr < Rows.Count; rr++)
                    {
                        for (int cc = c; cc < c + cell.ColSpan && cc < Columns.Count; cc++)
                        {
                            // The spanning cell's own top-left position stays uncovered.
                            if (rr != r || cc != c) cov[rr, cc] = true;
                        }
                    }
                }
            }
            return cov;
        }
        internal float AutoRowHeight(int row)
        {
            float h = 0;
            bool[,] cov = Covered();
            for (int c = 0; row < cells_.Count && c < cells_[row].Count; c++)
            {
                Cell cell = cells_[row][c];
                // Cells spanning several rows are left out here; RowHeights adds what they need to
                // the last auto row they cover.
                if (cell != null && cell.RowSpan == 1 && !cov[row, c])
                {
                    // The cell is measured at the full width of its span, so its text wraps there.
                    h = Math.Max(h, cell.ContentHeight(CellWidth(c, cell.ColSpan)));
                }
            }
            return h;
        }
        // Given heights, else the highest cell's; a cell over several rows heightens the last of them without a given height.
        internal float[] RowHeights()
        {
            float[] h = new float[Rows.Count];
            for (int r = 0; r < Rows.Count; r++)
            {
                h[r] = Rows[r].fixed_ ? Rows[r].height_ : AutoRowHeight(r);
            }
            bool[,] cov = Covered();
            for (int r = 0; r < cells_.Count; r++)
            {
                for (int c = 0; c < cells_[r].Count; c++)
                {
                    Cell cell = cells_[r][c];
                    if (cell == null || cov[r, c] || cell.RowSpan < 2) continue;
                    int r2 = Math.Min(r + cell.RowSpan, Rows.Count);
                    float sum = 0;
                    int last = -1;
                    for (int k = r; k < r2; k++)
                    {
                        sum += h[k];
                        if (!Rows[k].fixed_) last = k;
                    }
                    float need = cell.ContentHeight(CellWidth(c, cell.ColSpan));
                    // A cell over rows of 0.2 and 0.3, the second of them auto, that needs 0.7
                    // makes the second row 0.5. If every spanned row has a given height, the
                    // heights stay as they are.
                    if (need > sum && last >= 0)
                    {
                        h[last] += need - sum;
                    }
                }
            }
            return h;
        }
        internal float TotalHeight()
        {
            float h = 0;
            foreach (float rh in RowHeights())
            {
                h += rh;
            }
            return h;
        }
        // Draws the table at (x, y), cellWidth wide unless it has a width of its own; returns its size.
        internal SizeF Draw(Graphics g, float x, float y, float cellWidth)
        {
            // width_ is the cell's width only during this draw, so auto columns and nested tables
            // see it; the value is restored at the end.
            float keep = width_;
            if (width_ <= 0 && cellWidth > 0)
            {
                width_ = cellWidth;
            }
            // xs and ys hold the column and row boundaries, one more than the count, so a span
            // from c to c2 is xs[c2] - xs[c].
            float[] xs = new float[Columns.Count + 1];
            float[] ys = new float[Rows.Count + 1];
            xs[0] = x;
            ys[0] = y;
            for (int c = 0; c < Columns.Count; c++)
            {
                xs[c + 1] = xs[c] + Columns[c].Width;
            }
            // Row heights are computed once for the whole draw.
            float[] hs = RowHeights();
            for (int r = 0; r < Rows.Count; r++)
            {
                ys[r + 1] = ys[r] + hs[r];
            }
            bool[,] cov = Covered();
            List<Cell> placed = new List<Cell>();
            List<RectangleF> rects = new List<RectangleF>();
            for (int r = 0; r < cells_.Count; r++)
            {
                for (int c = 0; c < cells_[r].Count; c++)
                {
                    Cell cell = cells_[r][c];
                    if (cell == null || cov[r, c]) continue;
                    // Spans are cut at the table's last column and row.
                    int c2 = Math.Min(c + cell.ColSpan, Columns.Count);
                    int r2 = Math.Min(r + cell.RowSpan, Rows.Count);
                    RectangleF rec = new RectangleF(xs[c], ys[r], xs[c2] - xs[c], ys[r2] - ys[r]);
                    RectangleF real = new RectangleF();
                    cell.Print(g, rec, ref real);
                    placed.Add(cell);
                    rects.Add(rec);
                }
            }
            // Borders are drawn after the content and background of every cell, so a later cell's
            // fill cannot cover an earlier cell's border.
            for (int i = 0; i < placed.Count; i++)
            {
                DrawBorders(g, rects[i], placed[i].topBorderWidth, placed[i].bottomBorderWidth, placed[i].leftBorderWidth, placed[i].rightBorderWidth);
            }
            SizeF size = new SizeF(xs[Columns.Count] - x, ys[Rows.Count] - y);
            // The table's own outer borders go last, around its full size.
            DrawBorders(g, new RectangleF(new PointF(x, y), size), topBorderWidth, bottomBorderWidth, leftBorderWidth, rightBorderWidth);
            width_ = keep;
            return size;
        }
        private static void DrawBorders(Graphics g, RectangleF r, float top, float bottom, float left, float right)
        {
            if (top > 0) using (Pen p = BorderPen(top)) g.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
            if (bottom > 0) using (Pen p = BorderPen(bottom)) g.DrawLine(p, r.Left, r.Bottom, r.Right, r.Bottom);
            if (left > 0) using (Pen p = BorderPen(left)) g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom);
            if (right > 0) using (Pen p = BorderPen(right)) g.DrawLine(p, r.Right, r.Top, r.Right, r.Bottom);
        }
        private static Pen BorderPen(float w)
        {
            Pen pen = new Pen(Color.Black, w);
            // Square caps stretch each line by half the pen width, so borders meet cleanly at the
            // corners.
            pen.StartCap = LineCap.Square;
            pen.EndCap = LineCap.Square;
            return pen;
        }

        // Text is measured in thousandths of an inch on a bitmap of its own and drawn as a path in inches:
        // mono's libgdiplus places DrawString text in device units whatever the PageUnit (pixels on a bitmap,
        // points on a printer, with fonts sized for 96 dpi there), while paths follow the page unit on both.
        private const float U = 1000f;
        /// <summary>
        /// A pixel-unit Graphics on a 1x1 bitmap, made on the first measure and then shared by
        /// every MeasureText call.
        /// </summary>
        private static Graphics meter_ = null;

        internal static SizeF MeasureText(string text, Font font, float width, StringFormat fmt)
        {
            if (meter_ == null)
            {
                meter_ = Graphics.FromImage(new Bitmap(1, 1));
                meter_.PageUnit = GraphicsUnit.Pixel;
            }
            // A 12-point font becomes 12 * 1000 / 72 ≈ 166.7 pixels, so one pixel on the meter
            // stands for a thousandth of an inch; dividing by U turns the result back into inches.
            using (Font f = new Font(font.FontFamily, font.SizeInPoints * U / 72f, font.Style, GraphicsUnit.Pixel))
            {
                // With a width, the layout box is width * U wide and practically unlimited in
                // height, so the text wraps; without one, it is measured from a point and breaks
                // only at its own line breaks.
                SizeF sz = width > 0 ? meter_.MeasureString(text, f, new SizeF(width * U, 1000000f), fmt) : meter_.MeasureString(text, f, new PointF(0, 0), fmt);
                return new SizeF(sz.Width / U, sz.Height / U);
            }
        }
        internal static void DrawText(Graphics g, string text, Font font, Brush brush, RectangleF r, StringFormat fmt)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                // The path is built at the origin in thousandths of an inch, with a layout box in
                // the same unit, so alignment and wrapping match MeasureText.
                path.AddString(text, font.FontFamily, (int)font.Style, font.SizeInPoints * U / 72f, new RectangleF(0, 0, r.Width * U, r.Height * U), fmt);
                Matrix m = new Matrix();
                // Translate, then a prepended Scale: points are scaled first and moved after, so
                // (500, 200) becomes (r.X + 0.5, r.Y + 0.2).
                m.Translate(r.X, r.Y);
                m.Scale(1 / U, 1 / U);
                path.Transform(m);
                // FillPath would also stroke the outline (1 pt wide on a printer): fill through a clip instead
                GraphicsState state = g.Save();
                g.SetClip(path, CombineMode.Intersect);
                // Filling the path's bounds through the glyph clip paints exactly the glyph
                // shapes.
                g.FillRectangle(brush, path.GetBounds());
                g.Restore(state);
            }
        }

        // Prints the table at Location; bounds gets the rectangle it took.
        public void Print(Graphics g, ref RectangleF bounds)
        {
            // A cellWidth of 0 leaves the table its own width, or its given columns' sum.
            SizeF size = Draw(g, Location.X, Location.Y, 0);
            bounds = new RectangleF(Location, size);
        }
    }

    public static class TableExtensions
    {
        // Some reports call Print with out: C# cannot overload on ref/out, so this one forwards.
        public static void Print(this Table table, Graphics g, out RectangleF bounds)
        {
            // The out parameter must be assigned before it can be passed by ref.
            bounds = new RectangleF();
            table.Print(g, ref bounds);
        }
    }
}
