/*
 * Prints a paged weekly schedule grid of clients active on the filter day. Each page has a plain
 * header and a title row with the date and page number. Below them is a twelve-column table: name,
 * program, start time, days per week, Sunday-to-Saturday cells and a last column, followed by a
 * legend row. The program, start, days and day cells are written as blanks, so only names and
 * weekend shading appear. Each PrintPage call fits as many client rows as the remaining height
 * allows, starting at currentClient, then advances it and requests another page while clients
 * remain.
 */
using System;
using System.Linq;
using static Sql;
using System.Drawing.Printing;
using System.Drawing;
using TELBELIA.DomainModel.ChildCare;
using Table = RepTable.Table;

namespace Reports
{
    public class ClientsSchedule : PrintReport
    {
        DateTime dt_;

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            // Loads clients active on the filter day into clients_; the same date is printed in
            // the title row.
            dt_ = Filter.Day.Date;

            return ClientOld.LoadActiveClients(dt_, conn, clients_);
        }
        BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Position in clients_ of the first client on the current page; reset when page 1 prints.
        /// </summary>
        int currentClient = 0;
        float rowHeight = .2f;
        float sepWidth = .3f;

        public ClientsSchedule()
            : base("Client's Schedule")
        {

        }
        public ClientsSchedule(BaseObject<ClientOld>.List_t clients, DateTime dt)
            : this()
        {
            dt_ = dt;
            // Keeps only the clients from the given list that are active on dt.
            ClientOld.FilterActive(clients, clients_, dt);
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            // HEADER
            float y = page.Top;
            // PrintPlainHeader moves y below the header it draws, and the title table is placed
            // just under it.
            PrintPlainHeader(e, ref y);

            Table table = new Table();
            table.Location = new PointF(page.Left, y + 0.1f);
            table.Width = page.Width;

            RectangleF result = new RectangleF();
            table.margin = 0f;
            table.AddObjectRow(0, table.Rows.Count, 
                new object[] {
                    "Client's Week Schedule", styleBold,
                    DTime.ToMMddyyyy(dt_,"/"), styleBold,
                    "Page " + currentPage_,
                    style
                }, e.Graphics);
            table.Print(e.Graphics, ref result);
            y += result.Height + result.Location.Y;

            // Space left for the grid: 90% of the page height minus the title table's height.
            float restHeight = page.Height * 0.9f - result.Height;

            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            // This local shadows the field of the same name and value.
            float rowHeight = .2f;
            // Reserves four row heights for the double-height header and legend, then truncates;
            // e.g. restHeight 9.0 gives (9.0 - 0.8) / 0.2 = 41 rows, which are then capped by the
            // clients still unprinted.
            int rows = (int)((restHeight - 4*rowHeight) / rowHeight);
            if (rows > clients_.Count - currentClient)
                rows = clients_.Count - currentClient;

            Table table2 = table.AddTable(0, 12, rows);
            table2.Width = table.Width;

            table2.Add(0, 0, "Client's Name", styleBold);
            table2.Add(1, 0, "Program/\nLevel", styleBold);
            table2.Add(2, 0, "Schedule\nstart at", styleBold);
            table2.Add(3, 0, "Days/\nweek", styleBold);
            table2.Add(4, 0, "Sun", styleBold);
            table2.Add(5, 0, "Mon", styleBold);
            table2.Add(6, 0, "Tue", styleBold);
            table2.Add(7, 0, "Wed", styleBold);
            table2.Add(8, 0, "Thu", styleBold);
            table2.Add(9, 0, "Fri", styleBold);
            table2.Add(10, 0, "Sat", styleBold);
            table2.Add(11, 0, " ", styleBold);

            // Header labels span two lines, so the header row is double height.
            table2.Rows[0].Height = rowHeight * 2;
            for (int j = 0; j < table2.Columns.Count; ++j)
            {
                // Each column is widened to fit its header cell before any client rows are added.
                table2.GetCell(j, 0).outerBorderWidth = 0.01f;
                table2.Columns[j].AdjustWidthByCell(0, e.Graphics);
            }

            for (int i = 0; i < rows; ++i)
            {
                var client = clients_[currentClient + i];

                table2.Add(0, i + 1, client.FullName, style + ";align:center");
                table2.Add(1, i + 1, " ", style + ";align:center");
                table2.Add(2, i + 1, " ", style + ";align:center");
                string week = "";
                table2.Add(3, i + 1, week, style + ";align:center");
                for (int w = 0; w <= 6; ++w)
                {
                    string day = " ";
                    string list_style = style + ";align:center";
                    // A day cell with more than one character is shaded red; otherwise the Sunday
                    // (w = 0) and Saturday (w = 6) columns are shaded pink.
                    if ((day).Length > 1 )
                    {
                        list_style += ";cellBackColor:red";
                    }
                    else if (w == 0 || w == 6)
                        list_style += ";cellBackColor:pink";

                    table2.Add(4 + w, i + 1, day, list_style);
                }
                string schedule = "";
                table2.Add(11, i + 1, schedule, styleBold);
                table2.Rows[i + 1].Height = rowHeight;
                for (int j = 0; j < table2.Columns.Count; ++j)
                {
                    table2.GetCell(j, i + 1).outerBorderWidth = 0.01f;
                    table2.Columns[j].AdjustWidthByCell(i + 1, e.Graphics);
                }
            }

            // one more
            table2.Add(0, table2.Rows.Count, "'H' - PSS, '1' - 9am-2pm, '2' - 10am-3pm, '3' - 12pm-5pm\n'S' - Sunday Service, 'L'-Last Sunday Service, 'B' - Birthday Party Service", style);
            // The legend cell spans all columns and gets double height for its two lines of text.
            table2.GetCell(0, table2.Rows.Count - 1).ColSpan = table2.Columns.Count;
            table2.Rows[table2.Rows.Count - 1].Height = 2f * rowHeight;
            table.Print(e.Graphics, ref result);

            // currentClient advances only when more clients remain; after the last page it stays
            // at that page's first client until page 1 resets it.
            if (clients_.Count - currentClient > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }
}
