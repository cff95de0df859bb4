/*
 * Prints a weekly check-in sheet through the printing framework's page callback. PreloadData finds
 * the Monday of the filter's week and keeps the active clients that match the report type.
 * PrintPage then draws a title, a two-row header of five days with check-in, check-out and
 * signature columns, and as many blank client rows as fit the page. currentClient carries the
 * position between calls, and HasMorePages asks for another page while clients remain.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

using TELBELIA.Persistence;
using TELBELIA.DomainModel;

using RepTable;
using static Sql;
using System.Data;
using TELBELIA.Report.PrintService;
using TELBELIA.Report.PrintService.Common;

namespace Reports
{
    public class CheckInReport : PrintReport
    {
        /// <summary>
        /// Selects which active clients are printed: PreK keeps group 4 members, Caps keeps IsCaps
        /// clients, and OtherThenPreK keeps everyone not in group 4.
        /// </summary>
        public enum Types
        {
            PreK,
            Caps,
            OtherThenPreK
        }

        private DateTime dt_;

        private BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        private Types type_;

        private string styleTitle = "fontFamily:Arial;fontSize:18;fontStyle:bold;margin:10px;align:right";
        private string style = "fontFamily:Arial;fontSize:12;valign:center;align:center;margin:10px";
        private string styleSmall = "fontFamily:Arial;fontSize:8;valign:center;align:center;margin:10px";
        private string styleBold = "fontFamily:Arial;fontSize:14;fontStyle:bold;valign:center;align:center;backColor:#bbbbbb;margin:10px";
        private string styleData = "fontFamily:Arial;fontSize:10;valign:center;align:center;margin:0px";
        private string styleCheck = "fontFamily:Arial;fontSize:22;valign:center;align:center;margin:15px;left-right-border";

        private Pen pen = new Pen(Color.FromArgb(255, 191, 191, 191), 0.1f);

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            dt_ = Filter.Day.Date;
            // Moves back 1 - DayOfWeek days to Monday: a Friday (5) goes back 4 days, and a Sunday
            // (0) goes forward 1 day to the next Monday.
            dt_ = dt_.AddDays(1 - (int)dt_.DayOfWeek); // monday
            var clients = new BaseObject<ClientOld>.List_t();
            bool res = ClientOld.LoadActiveClients(dt_, dt_.AddDays(4), conn, clients);
            clients_.Clear();
            if (res)
            {
                foreach (var c in clients)
                {
                    // continue skips the client in the foreach, so a client is added only after
                    // passing the check for its type.
                    switch (type_)
                    {
                        case Types.Caps:
                            if (!c.IsCaps) continue;
                            break;
                        case Types.PreK:
                            if (!c.InGroup(4, dt_)) continue;
                            break;
                        case Types.OtherThenPreK:
                            if (c.InGroup(4, dt_)) continue;
                            break;
                    }
                    clients_.Add(c);
                }
            }
            return res;
        }
        private DateTime DayDate(int day) { return dt_.AddDays(day - 1); }
        private bool IsWeekEnd(int day)
        {
            var DoW = DayDate(day).DayOfWeek;
            return DoW == DayOfWeek.Saturday || DoW == DayOfWeek.Sunday;
        }

        private int currentClient;

        private float rowHeight = 0.3f;
        private float sepWidth;

        public override void PrintPage(PrintPageEventArgs e)
        {
            // The first page restarts the client index, so printing the document again starts from
            // the first client.
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }
            RepTable.Table root = new RepTable.Table();
            root.Location = new PointF(page.Left, page.Top);
            root.Width = page.Width;
            root.margin = 0;

            var rect = new RectangleF();
            float curHeight = 0;
            // Title row with Company.Name in capitals; its height is fitted to the text, then
            // padded by one rowHeight.
            var table = root.AddObjectRow(0, root.Rows.Count, new object[] { Company.Name.ToUpper(), "fontFamily:Arial;fontSize:14;fontStyle:bold" }, e.Graphics);
            table.Rows[0].AdjustHeightByCell(1, e.Graphics);
            table.Rows[0].Height += rowHeight;
            curHeight += table.Rows[0].Height;
            // h is the height left for the grid, keeping one rowHeight spare below the title.
            float h = page.Height - curHeight - rowHeight;

            // 18 columns: 0 is the number, 1 the last name and 2 the first name. Day i (0 for
            // Monday) uses columns 3(i + 1) to 3(i + 1) + 2 for check in, check out and signature,
            // so Friday ends at column 17.
            table = root.AddTable(0, root.Rows.Count, 18, 2);
            table.Width = root.Width;

            for (var i = 0; i <= 4; i++)
            {
                var dt = dt_.AddDays(i);
                // Month names are indexed from 0, while DateTime.Month starts at 1.
                table.Add(3 * (i + 1), 0, DataModel.Months.MonthNames[dt.Month - 1], styleSmall);
                table.Columns[3 * (i + 1)].AdjustWidthByCell(0, e.Graphics);

                table.Add(3 * (i + 1) + 1, 0, dt.Day.ToString(), styleSmall);
                table.Add(3 * (i + 1) + 2, 0, dt.Year.ToString(), styleSmall);

                // Draws a box around each day's three header cells: a left border on the first, a
                // right border on the last, and top and bottom borders on all three.
                table.GetCell(3 * (i + 1), 0).leftBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1), 0).topBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1), 0).bottomBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1) + 1, 0).topBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1) + 1, 0).bottomBorderWidth = 0.02f;

                table.GetCell(3 * (i + 1) + 2, 0).topBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1) + 2, 0).bottomBorderWidth = 0.02f;
                table.GetCell(3 * (i + 1) + 2, 0).rightBorderWidth = 0.02f;

                table.Add(3 * (i + 1), 1, "Check in", styleSmall);
                table.Add(3 * (i + 1) + 1, 1, "Check out", styleSmall);
                table.Add(3 * (i + 1) + 2, 1, "Signature", styleSmall);
                for (int j = 0; j < 3; j++)
                    table.GetCell(3 * (i + 1) + j, 1).outerBorderWidth = 0.01f;
                table.Columns[3 * (i + 1)].AdjustWidthByCell(1, e.Graphics);
                table.Columns[3 * (i + 1) + 1].AdjustWidthByCell(1, e.Graphics);
                table.Columns[3 * (i + 1) + 2].AdjustWidthByCell(1, e.Graphics);
            }

            table.Rows[0].Height = rowHeight;
            table.Rows[1].Height = rowHeight;
            // Subtracts the two header rows so t counts only client rows.
            h -= 2 * rowHeight;

            // print records
            int t = (int)(h / rowHeight);
            // t is how many rows fit: h of 6.1 with rowHeight 0.3 gives 20 after truncation. Each
            // pass adds one client and stops when the page is full or clients run out.
            while (t > 0 && currentClient < clients_.Count)
            {
                int r = table.Rows.Count;
                table.Add(0, r, (currentClient + 1).ToString(), style);
                // Last name goes to column 1 and first name to column 2.
                table.Add(2, r, clients_[currentClient].FirstName.Trim(), style);
                table.Add(1, r, clients_[currentClient].LastName.Trim(), style);
                table.Columns[0].AdjustWidthByCell(r, e.Graphics);
                table.Columns[1].AdjustWidthByCell(r, e.Graphics);
                table.Columns[2].AdjustWidthByCell(r, e.Graphics);
                // Columns 3 onward get a blank cell so every day cell exists and can take a
                // border.
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    if (i > 2)
                        table.Add(i, r, " ", "");
                    table.GetCell(i, r).outerBorderWidth = 0.01f;
                }
                table.Rows[r].Height = rowHeight;
                t--;
                currentClient++;
            }

            // add left and right borders
            for (int i = 0; i <= 5; i++)
            {
                // i runs from 0 to 5 over the six three-column groups (names, then five days).
                // Each group gets a left border at its first column and a right border at its
                // last, in every row that has those cells.
                for (int j = 0; j < table.Rows.Count; j++)
                {
                    if (table.GetCell(i * 3, j) != null)
                        table.GetCell(i * 3, j).leftBorderWidth = 0.02f;
                    if (table.GetCell(i * 3 + 2, j) != null)
                        table.GetCell(i * 3 + 2, j).rightBorderWidth = 0.02f;
                }
            }

            root.Print(e.Graphics, ref rect);

            // currentClient now points past the last printed row, so the next call continues from
            // there; HasMorePages makes the framework call PrintPage again.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
