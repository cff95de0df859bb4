/*
 * Prints a landscape, multi-page table of clients who have a discharge operation within the
 * filter's date range. PreloadData must run before printing: it clears and refills clients_ from a
 * join of clients with their discharge operations, sorted by last then first name, with the
 * operation's comment and date aliased as reason and dcdate. PrintPage then draws a title block
 * and as many client rows as fit on the page. The field currentClient acts as a cursor shared
 * across PrintPage calls, so each page resumes where the previous one stopped.
 */
using System;

using System.Data;
using System.Drawing;

namespace Reports
{
    public class DischargeReport : PrintReport
    {
        public DischargeReport() : base("Discharge Report")
        {
            doc_.DefaultPageSettings.Landscape = true;
        }

        DateTime from_;
        DateTime to_;

		/// <summary>
		/// Filled by PreloadData with one entry per matching discharge operation, so a client
		/// discharged twice in the range appears twice.
		/// </summary>
		Sql.BaseObject<DBObject>.List_t clients_ = new Sql.BaseObject<DBObject>.List_t();
public override bool PreloadData(IDbConnection conn)
        {
            clients_.Clear();

            from_ = Filter.DateFrom.Date;
            to_ = Filter.DateTo.Date;

			// The type placeholder gets the numeric value of the discharged operation type, and
			// SQL between keeps both ends of the date range.
			String sql = String.Format(
@"select o.comment as reason, o.date as dcdate,c.* from clients c inner join operations o on o.client = c.id where o.type = {2} and o.date between {0} and {1} order by c.lastname,c.firstname",
                SqlMacros.SqlValue(Filter.DateFrom),
                SqlMacros.SqlValue(Filter.DateTo),
                (int)OperationOld.Type.Discharged);

           return Sql.BaseObject<DBObject>.LoadList(SqlMacros.QueryCommand(sql, conn, null), clients_, null); 
        }

        String styleTitle = "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center";
        String styleBold = "fontFamily:Arial;fontSize:12;fontStyle:bold";
        String styleData = "fontFamily:Arial;fontSize:12";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Index into clients_ of the first client for the next page, carried from one PrintPage
        /// call to the next.
        /// </summary>
        int currentClient = 0;

        float rowHeight = 0.20f;
        float sepWidth = 0.3f;

        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            float y = page.Top;
            RepTable.Table table = new RepTable.Table();

            table.Location = new PointF(page.Left, y + 0.1f);
            table.Width = page.Width;
            table.margin = 0;

            RectangleF rect = new RectangleF();

            // Title
            RepTable.Table title = table.AddObjectRow(0, table.Rows.Count,
                new object[] {
                   "Sample Company, Inc.", styleTitle,
                   Company.Name.ToUpper(), styleTitle}, e.Graphics);

            title.Columns[1].AdjustWidthByCell(0, e.Graphics);

            table.Add(0, "Cease  Desist  Report", styleTitle);
            table.Add(0, " ", "");
            table.Add(0, " ", "");

            // Printing the title table first fills rect with its size, which is used below to work
            // out how much page height is left for client rows.
            table.Print(e.Graphics, ref rect);

            y += rect.Height + rect.Location.Y;

            // Client rows get 90% of the page height minus the title block.
            float h = page.Height * 0.9f - rect.Height;

            // Page one resets the cursor, so a second print or preview run starts again from the
            // first client.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            float rowHeight = 0.24f;

            // One row height is taken off for the header row. For example, h = 6.0 gives (6.0 -
            // 0.24) / 0.24 = 24 rows, then the count is capped at the clients left, so 30 clients
            // give 24 rows on page one and 6 on page two.
            int nrows = (int)((h - rowHeight) / rowHeight);
            if (nrows > clients_.Count - currentClient) nrows = clients_.Count - currentClient;

            // Sixteen columns and nrows data rows below the header row; text goes only in columns
            // 0, 2, 5, 8, 11 and 14.
            RepTable.Table discharges = table.AddTable(0, 4 * 4, nrows);
            discharges.Width = table.Width;

            
            discharges.Add(0, 0, "", styleBold);
			discharges.Add(2, 0, "Last Name", styleBold);
			discharges.Add(5, 0, "First Name", styleBold);
			discharges.Add(8, 0, "Medicaid", styleBold);
			discharges.Add(11, 0, "D/C Date", styleBold);
			discharges.Add(14, 0, "Reason", styleBold);

            discharges.Rows[0].Height = rowHeight;

            // The test holds for columns 0, 1 and every c with c % 3 == 2, that is 0, 1, 2, 5, 8,
            // 11 and 14; only these are fitted to their cells.
            for (int c = 0; c < discharges.Columns.Count; c++)
            {
                if (!(c % 3 != 2 && c != 1) || c == 0)
                    discharges.Columns[c].AdjustWidthByCell(0, e.Graphics);
            }


            for (int i = 0; i < nrows; i++)
            {
				DBObject client =  clients_[currentClient + i];

                // The row number counts across pages, so page two continues from the last number
                // on page one.
                discharges.Add(0, i + 1, (currentClient + i + 1).ToString(), styleData + ";align:center");
				discharges.Add(2, i + 1, client.getString("lastname"), styleData + ";align:center");
				discharges.Add(5, i + 1, client.getString("firstname"), styleData + ";align:center");				
				discharges.Add(8, i + 1, client.getString("medicaid"), styleData + ";align:center");

                discharges.Add(11, i + 1, DTime.ToMMddyyyy(client.getDate("dcdate"), "/"), styleData + ";align:center");
				discharges.Add(14, i + 1, client.getString("reason"), styleData);

                discharges.Rows[i + 1].Height = rowHeight;

                // Columns left empty above get a blank cell so that GetCell returns a cell for
                // every column before its borders are set.
                for (int c = 0; c < discharges.Columns.Count; c++)
                {
                    if (discharges.GetCell(c, i + 1) == null)
                        discharges.Add(c, i + 1, " ", "");

                    discharges.GetCell(c, i + 1).topBorderWidth = 0.01f;
                    discharges.GetCell(c, i + 1).bottomBorderWidth = 0.01f;

                    // Left borders go on column 0 and columns with c % 3 == 1 (1, 4, 7, 10, 13),
                    // and the last column adds a right border; only data rows get borders, not the
                    // header row.
                    if (c % 3 == 1 || c == 0)
                        discharges.GetCell(c, i + 1).leftBorderWidth = 0.01f;

                    if (c == discharges.Columns.Count - 1)
                        discharges.GetCell(c, i + 1).rightBorderWidth = 0.01f;

                    // Widths are fitted again for each data row, on the same columns as the
                    // header.
                    if (!(c % 3 != 2 && c != 1) || c == 0)
                        discharges.Columns[c].AdjustWidthByCell(i + 1, e.Graphics);
                }
            }

           

            table.Print(e.Graphics, ref rect);
      
            // While clients remain past this page, the cursor moves past the rows just printed and
            // another page is requested; otherwise HasMorePages stays false and printing ends.
            if (clients_.Count - currentClient > nrows)
            {
                currentClient += nrows;
                e.HasMorePages = true;
            }
        }
    }
}
