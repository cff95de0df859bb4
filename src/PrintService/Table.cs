// Table of the document engine: a grid of items (text, pictures, nested tables) laid out in inches.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TELBELIA.Report.PrintService.Common
{
    /// <summary>
    /// A spanning cell is stored once, at its first column, and the slots it covers stay null.
    /// Layout fills colW, rowH, layoutW and layoutH, which Draw, CellWidth, CellHeight and Breaks
    /// read, so Layout has to run first, directly or through Measure; it recurses into nested
    /// tables through MeasureCell.
    /// </summary>
    public class Table : Item
    {
        public class Column
        {
            public enum SizePolicy { Manual, Optimal, AUTO, Auto, Fixed, ImageAndFix, Expand, Inches }
            /// <summary>
            /// Null counts as flexible in Layout while no column is Expand, and as content-sized
            /// once one is.
            /// </summary>
            internal SizePolicy? Policy = null;
            /// <summary>
            /// Read only for Fixed, ImageAndFix and Inches columns, in NaturalColumns.
            /// </summary>
            internal float Width = 0f;
        }

        public class Row
        {
            public enum SizePolicy { Fixed, ImageAndFix, Inches }
            /// <summary>
            /// Null and Inches make Height a floor in Layout; Fixed and ImageAndFix make it the row
            /// height whatever the content.
            /// </summary>
            internal SizePolicy? Policy = null;
            // the least height, or with a policy the height
            public float Height = 0f;
            /// <summary>
            /// Indexed by column; may be shorter than Columns and holds null for empty or covered
            /// slots.
            /// </summary>
            public List<Item> Cells = new List<Item>();
        }

        public List<Column> Columns = new List<Column>();
        public List<Row> Rows = new List<Row>();
        // wanted size of the whole table, 0 = by its content
        public float Width = 0f;
        /// <summary>
        /// If larger than the laid-out rows, Layout adds the difference to the last row.
        /// </summary>
        public float Height = 0f;

        /// <summary>
        /// Filled by Layout and empty until the first Layout.
        /// </summary>
        float[] colW = new float[0];
        float[] rowH = new float[0];
        float layoutW, layoutH;

        /// <summary>
        /// Grows Columns and Rows so both indices exist, but pads only the given row's cell list
        /// with null; new columns and rows have no policy.
        /// </summary>
        void Ensure(int col, int row)
        {
            while (Columns.Count <= col) Columns.Add(new Column());
            while (Rows.Count <= row) Rows.Add(new Row());
            List<Item> cells = Rows[row].Cells;
            while (cells.Count <= col) cells.Add(null);
        }

        void Put(int col, int row, Item item)
        {
            // A span below 1 counts as 1, so ColSpan 3 put at column 2 makes sure column 4 exists.
            Ensure(col + Math.Max(item.ColSpan, 1) - 1, row + Math.Max(item.RowSpan, 1) - 1);
            Rows[row].Cells[col] = item;
        }

        public Item GetItem(int col, int row)
        {
            // Out-of-range positions, including columns past a short row, give null instead of
            // throwing.
            if (row < 0 || row >= Rows.Count || col < 0 || col >= Rows[row].Cells.Count) return null;
            return Rows[row].Cells[col];
        }

        // a string starts a cell, a Style styles the cell before it, an int is its column span,
        // a column SizePolicy sizes its column, an Item is a cell, a bool a check box
        public void Add(int col, int row, params object[] values)
        {
            // The cell that later Style, int and SizePolicy values apply to; such values before
            // the first cell are ignored.
            Item last = null;
            int lastCol = col;
            foreach (object v in values)
            {
                if (v is Style)
                {
                    if (last != null) last.Style = (Style)v;
                }
                else if (v is int)
                {
                    if (last != null)
                    {
                        last.ColSpan = (int)v;
                        // Widens the columns and this row's cell list to cover the new span.
                        Ensure(lastCol + last.ColSpan - 1, row);
                    }
                }
                else if (v is Column.SizePolicy)
                {
                    // Columns[lastCol] exists because Put ensured it when last was placed.
                    if (last != null) Columns[lastCol].Policy = (Column.SizePolicy)v;
                }
                else
                {
                    Item item;
                    if (v is Item) item = (Item)v;
                    else if (v is bool) item = new Item((bool)v);
                    else item = new Item(v == null ? "" : v.ToString());
                    // The next cell goes right after the previous one's span: Add(0, r, "A", 2,
                    // "B") puts A at column 0 spanning 2 columns and B at column 2.
                    if (last != null) lastCol += last.ColSpan;
                    Put(lastCol, row, item);
                    last = item;
                }
            }
        }

        public void Append(params object[] values)
        {
            Add(0, Rows.Count, values);
        }

        public Table AddTable(int col, int row)
        {
            Table table = new Table();
            Put(col, row, table);
            return table;
        }

        public Table AppendTable()
        {
            return AddTable(0, Rows.Count);
        }

        // a row of its own columns
        public Table AppendRow(params object[] values)
        {
            // The values go into a nested table in column 0 of a new row, so their widths are
            // worked out apart from the outer columns.
            Table row = AppendTable();
            row.Append(values);
            return row;
        }

        public Table BorderBottom(float width)
        {
            // Sets the border on this table's own CellStyle, which Draw paints when this table is
            // a cell of another table, and not on its cells.
            CellStyle.SetBorder(RectangleStyle.Border.Bottom, width);
            return this;
        }

        public Table ColumnsAutosize(params int[] cols)
        {
            // Auto is neither fixed nor Expand, so Layout keeps these columns at their content
            // width.
            SetColumnWidth(Column.SizePolicy.Auto, cols);
            return this;
        }

        // no columns given: all columns
        public Table SetColumnWidth(Column.SizePolicy policy, params int[] cols)
        {
            // Width is set to 0, so a fixed-policy column set through this overload gets no width.
            return SetColumnWidth(0f, policy, cols);
        }

        public Table SetColumnWidth(float width, Column.SizePolicy policy, params int[] cols)
        {
            // An empty or null list means every existing column; no column is created.
            if (cols == null || cols.Length == 0)
            {
                cols = new int[Columns.Count];
                for (int i = 0; i < cols.Length; i++) cols[i] = i;
            }
            foreach (int c in cols)
            {
                // Also creates row 0 if the table has none and pads its cells up to column c.
                Ensure(c, 0);
                Columns[c].Policy = policy;
                Columns[c].Width = width;
            }
            return this;
        }

        // no rows given: all rows
        public void SetRowHeight(float height, Row.SizePolicy policy, params int[] rows)
        {
            if (rows == null || rows.Length == 0)
            {
                rows = new int[Rows.Count];
                for (int i = 0; i < rows.Length; i++) rows[i] = i;
            }
            foreach (int r in rows)
            {
                // Creates rows up to r and gives row r at least one cell slot.
                Ensure(0, r);
                Rows[r].Policy = policy;
                Rows[r].Height = height;
            }
        }

        // the cells of a row
        public void SetBorder(int row, RectangleStyle.Border border, float width)
        {
            SetBorder(border, new int[] { row }, width);
        }

        // the cells of the rows given, null: of all rows
        public void SetBorder(RectangleStyle.Border border, int[] rows, float width)
        {
            for (int r = 0; r < Rows.Count; r++)
            {
                // Rows outside the list are skipped, and indices past the last row change nothing.
                if (rows != null && Array.IndexOf(rows, r) < 0) continue;
                foreach (Item item in Rows[r].Cells)
                {
                    if (item != null) item.CellStyle.SetBorder(border, width);
                }
            }
        }

        // the cells of a row in the columns given, each with the borders given
        public void SetBorder(int row, int[] cols, RectangleStyle.Border[] borders, float width)
        {
            // Columns out of range and covered slots give null from GetItem and are skipped.
            foreach (int c in cols)
            {
                Item item = GetItem(c, row);
                if (item == null) continue;
                foreach (RectangleStyle.Border b in borders) item.CellStyle.SetBorder(b, width);
            }
        }

        static bool IsFixed(Column c)
        {
            return c.Policy == Column.SizePolicy.Fixed || c.Policy == Column.SizePolicy.ImageAndFix || c.Policy == Column.SizePolicy.Inches;
        }

        /// <summary>
        /// Fixed columns take their Width; the others take the widest NaturalWidth of a
        /// single-column cell. Cells spanning columns are left out, so cells 1.2 and 2 wide plus a
        /// 5-wide spanning cell give 2.
        /// </summary>
        float[] NaturalColumns()
        {
            float[] nat = new float[Columns.Count];
            for (int c = 0; c < Columns.Count; c++)
            {
                if (IsFixed(Columns[c])) nat[c] = Columns[c].Width;
            }
            foreach (Row row in Rows)
            {
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    Item item = row.Cells[c];
                    if (item == null || item.ColSpan > 1 || IsFixed(Columns[c])) continue;
                    nat[c] = Math.Max(nat[c], item.NaturalWidth());
                }
            }
            return nat;
        }

        internal override float NaturalWidth()
        {
            if (Width > 0) return Width;
            float w = 0;
            foreach (float f in NaturalColumns()) w += f;
            return w;
        }

        // column widths and row heights for the width at hand
        internal void Layout(float width)
        {
            if (Width > 0) width = Width;
            int nc = Columns.Count;
            float[] nat = NaturalColumns();
            bool hasExpand = false;
            foreach (Column c in Columns)
            {
                if (c.Policy == Column.SizePolicy.Expand) hasExpand = true;
            }
            // fixed columns keep their width, sized ones their content, flexible ones share what is left
            colW = new float[nc];
            bool[] flex = new bool[nc];
            float fixedW = 0, sizedW = 0, flexW = 0;
            int nflex = 0;
            // Every column starts at its content width and goes to one sum: fixed, flexible
            // (Expand, or no policy while nothing is Expand) or sized (any other policy, or no
            // policy beside an Expand column).
            for (int c = 0; c < nc; c++)
            {
                colW[c] = nat[c];
                if (IsFixed(Columns[c])) fixedW += nat[c];
                else if (Columns[c].Policy == Column.SizePolicy.Expand || (Columns[c].Policy == null && !hasExpand))
                {
                    flex[c] = true;
                    flexW += nat[c];
                    nflex++;
                }
                else sizedW += nat[c];
            }
            // Width 10 with fixed 2, sized 3 and two flexible columns of 1 leaves rest 3, so each
            // flexible column becomes 2.5 and the total is 10.
            float rest = width - fixedW - sizedW - flexW;
            if (rest >= 0)
            {
                for (int c = 0; c < nc; c++)
                {
                    // Without flexible columns nothing is added, the division never runs, and the
                    // table stays narrower than width.
                    if (flex[c]) colW[c] += rest / nflex;
                }
            }
            else if (sizedW + flexW > 0)
            {
                // All non-fixed columns shrink by one factor: width 5, fixed 2 and 6 for the rest
                // give k 0.5. If the fixed columns alone exceed width, k is 0.
                float k = Math.Max(width - fixedW, 0) / (sizedW + flexW);
                for (int c = 0; c < nc; c++)
                {
                    if (!IsFixed(Columns[c])) colW[c] *= k;
                }
            }
            layoutW = 0;
            foreach (float w in colW) layoutW += w;

            // row heights by the cells of one row, then grown for cells spanning rows
            int nr = Rows.Count;
            rowH = new float[nr];
            for (int r = 0; r < nr; r++)
            {
                Row row = Rows[r];
                float h = 0;
                for (int c = 0; c < row.Cells.Count; c++)
                {
                    Item item = row.Cells[c];
                    if (item == null) continue;
                    // Every cell is measured at its spanned width, which also lays out nested
                    // tables, but only single-row cells set this row's height.
                    float ih = MeasureCell(item, CellWidth(c, item.ColSpan));
                    if (item.RowSpan <= 1) h = Math.Max(h, ih);
                }
                if (row.Policy == null || row.Policy == Row.SizePolicy.Inches) h = Math.Max(h, row.Height);
                else if (!float.IsNaN(row.Height)) h = row.Height; // NaN: worked out from a picture without resolution (mono's new Bitmap)
                rowH[r] = h;
            }
            for (int r = 0; r < nr; r++)
            {
                for (int c = 0; c < Rows[r].Cells.Count; c++)
                {
                    Item item = Rows[r].Cells[c];
                    if (item == null || item.RowSpan <= 1) continue;
                    int last = Math.Min(r + item.RowSpan, nr) - 1;
                    float ih = MeasureCell(item, CellWidth(c, item.ColSpan));
                    float have = 0;
                    for (int i = r; i <= last; i++) have += rowH[i];
                    // Missing height goes only to the last spanned row, and only without a forcing
                    // policy: a two-row cell 3 high over rows of 1 and 1 makes the second row 2.
                    // Rows go top down, so this growth counts for later spans.
                    if (ih > have && (Rows[last].Policy == null || Rows[last].Policy == Row.SizePolicy.Inches)) rowH[last] += ih - have;
                }
            }
            layoutH = 0;
            foreach (float h in rowH) layoutH += h;
            // A table without rows keeps its content height.
            if (Height > layoutH && nr > 0)
            {
                rowH[nr - 1] += Height - layoutH;
                layoutH = Height;
            }
        }

        /// <summary>
        /// A nested table is laid out at the cell width, which also sets its column widths and row
        /// heights for its own Draw and Breaks.
        /// </summary>
        static float MeasureCell(Item item, float width)
        {
            Table t = item as Table;
            if (t == null) return item.Measure(width);
            t.Layout(width);
            return t.layoutH;
        }

        float CellWidth(int col, int span)
        {
            float w = 0;
            // A span below 1 counts as 1, and the sum stops at the last column; CellHeight does
            // the same with rows.
            for (int c = col; c < col + Math.Max(span, 1) && c < colW.Length; c++) w += colW[c];
            return w;
        }

        float CellHeight(int row, int span)
        {
            float h = 0;
            for (int r = row; r < row + Math.Max(span, 1) && r < rowH.Length; r++) h += rowH[r];
            return h;
        }

        internal override float Measure(float width)
        {
            Layout(width);
            return layoutH;
        }

        internal float LayoutHeight
        {
            get { return layoutH; }
        }

        // after Layout: contents first, borders over them
        internal override void Draw(Graphics g, RectangleF r)
        {
            // Fills the laid-out size from r's corner, not r itself.
            if (Style.Background != Color.Empty)
            {
                using (Brush b = new SolidBrush(Style.Background))
                {
                    g.FillRectangle(b, r.X, r.Y, layoutW, layoutH);
                }
            }
            // Every cell's content is drawn before any CellStyle, so no neighbour drawn later
            // covers a border.
            for (int pass = 0; pass < 2; pass++)
            {
                float y = r.Y;
                for (int row = 0; row < Rows.Count; row++)
                {
                    float x = r.X;
                    List<Item> cells = Rows[row].Cells;
                    for (int c = 0; c < colW.Length; c++)
                    {
                        Item item = c < cells.Count ? cells[c] : null;
                        if (item != null)
                        {
                            RectangleF cell = new RectangleF(x, y, CellWidth(c, item.ColSpan), CellHeight(row, item.RowSpan));
                            if (pass == 0) item.Draw(g, cell);
                            else item.CellStyle.Draw(g, cell);
                        }
                        // x moves one column at a time, also past null and covered slots, so each
                        // cell starts at its own column.
                        x += colW[c];
                    }
                    y += rowH[row];
                }
            }
        }

        // the heights at which a page may end: between rows, and between the rows of a table alone in its row
        internal void Breaks(float top, List<float> breaks)
        {
            // Each row adds its bottom edge. A row whose one non-null cell is a nested table
            // spanning one row first adds that table's row bottoms: from top 1, a row 0.5 high and
            // then a row holding a table with rows of 1 and 1 give 1.5, 2.5, 3.5 and 3.5.
            float y = top;
            for (int row = 0; row < Rows.Count; row++)
            {
                Table inner = null;
                int n = 0;
                foreach (Item item in Rows[row].Cells)
                {
                    if (item == null) continue;
                    n++;
                    inner = item as Table;
                }
                if (n == 1 && inner != null && inner.RowSpan <= 1) inner.Breaks(y, breaks);
                y += rowH[row];
                breaks.Add(y);
            }
        }
    }
}
