/*
 * Defines two printable reports over active clients, each built in two phases. PreloadData loads
 * every client, keeps those active today, and turns the ones matching a date rule into numbered
 * text rows in records_. PrintPage then prints a title row with today's date and page number, plus
 * as many records as fit, continuing from currentClient and requesting pages while records remain.
 * FreeEligibilityCheck lists clients whose current eligibility is type F and older than 40 days.
 * ExpiredEligibilityCheck lists clients whose latest F, P or R eligibility is missing or reaches
 * its one-year end within 30 days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELBELIA.Report.PrintService.Common;
using static Sql;
using System.Drawing.Printing;
using System.Drawing;
using Table = RepTable.Table;

namespace Reports
{
    public class FreeEligibilityCheck : PrintReport
    {
        /// <summary>
        /// Active clients, cleared and refilled by each PreloadData call.
        /// </summary>
        Sql.BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        public FreeEligibilityCheck()
            : base("Free Eligibility Check")
        {
        }

        /// <summary>
        /// One row per listed client: running number, full name, and the eligibility date padded
        /// with spaces.
        /// </summary>
        List<List<string>> records_ = new List<List<string>>();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Index in records_ of the first row on the current page; reset to 0 when page 1 prints.
        /// </summary>
        int currentClient = 0;
        float rowHeight = .2f;
        float sepWidth = .3f;

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            clients_.Clear();
            Sql.BaseObject<ClientOld>.List_t clientsStatus = new BaseObject<ClientOld>.List_t();
            Sql.BaseObject<ClientOld>.LoadList(
                SqlMacros.QueryCommand("select * from clients", conn),
                clientsStatus, ClientOld.ClientMemberInitializer.Initializer
                );
            // Loads the whole clients table and keeps only those active today.
            ClientOld.FilterActive(clientsStatus, clients_, DateTime.Now.Date);
            records_.Clear();

            // Numbers count listed clients only, so they stay consecutive even when clients are
            // skipped.
            int index = 0;
            foreach (var client in clients_)
            {
                // Takes the eligibility operation in effect today; clients without one, or whose
                // type is not F, are left out.
                OperationOld eligibility = client.EligibilityOperation(DateTime.Now.Date);
                if (eligibility != null && 
                    eligibility.OperationType == OperationOld.Type.EligibilityF)
                {
                    // Strictly older than 40 days: a date 41 days before today is listed, one
                    // exactly 40 days before is not.
                    if (eligibility.Date < DateTime.Now.Date.AddDays(-40))
                    {
                        List<string> row = new List<string>();
                        index++;
                        row.Add(index.ToString());
                        row.Add(client.FullName);
                        row.Add(" " + DTime.ToMMddyyyy(eligibility.Date, "/") + " ");
                        records_.Add(row);
                    }
                }
            }

            // Returns true whether or not any rows were found.
            return true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float y = page.Top;

            Table table = new Table();
            table.Location = new PointF(page.Left, y + 0.1f);
            table.Width = page.Width;

            RectangleF result = new RectangleF();
            table.margin = 0f;
            table.AddObjectRow(0, table.Rows.Count, new object[] { "ELIGIBILITY FREE REPORT on " + DTime.ToMMddyyyy(DateTime.Now.Date, "/"), styleBold, "page " + currentPage_, style }, e.Graphics);
            table.Print(e.Graphics, ref result);
            y = result.Bottom;
            // The height left below the title row decides how many rows fit.
            float restHeight = page.Height - y;
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            float rowHeight = .2f;
            // One row height is kept for the column header. E.g. a remaining height of 10.2 gives
            // (10.2 - 0.2) / 0.2 = 50 rows, truncated toward zero, then capped by the records
            // left.
            int rows = (int)((restHeight - rowHeight) / rowHeight);
            if (rows > records_.Count - currentClient)
                rows = records_.Count - currentClient;

            Table table2 = table.AddTable(0, 3, rows);
            table2.Width = table.Width;

            table2.Add(0, 0, "#", styleBold);
            table2.Add(1, 0, "Client's Name", styleBold);
            table2.Add(2, 0, "Eligibility F Date", styleBold);
            table2.Rows[0].Height = rowHeight;
            for (int j = 0; j < table2.Columns.Count; ++j)
            {
                table2.GetCell(j, 0).outerBorderWidth = 0.01f;
                table2.Columns[j].AdjustWidthByCell(0, e.Graphics);
            }

            for (int i = 0; i < rows; ++i)
            {
                // Record cell k goes into column k, and that column widens to fit it.
                var rec = records_[currentClient + i];
                for (int k = 0; k < rec.Count; ++k)
                {
                    table2.Add(k, i + 1, rec[k], style);
                    table2.GetCell(k, i + 1).outerBorderWidth = 0.01f;
                    table2.Columns[k].AdjustWidthByCell(i + 1, e.Graphics);
                }
                table2.Rows[i + 1].Height = rowHeight;
            }

            table.Print(e.Graphics, ref result);

            // Moves the start to the next unprinted record and asks for another page only when
            // records remain beyond this page.
            if (records_.Count - currentClient > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }

    /// <summary>
    /// Uses the same two-phase flow and page layout as FreeEligibilityCheck; only the selection
    /// rule and the columns differ.
    /// </summary>
    public class ExpiredEligibilityCheck : PrintReport
    {
        Sql.BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        public ExpiredEligibilityCheck()
            : base("Expired Eligibility Check")
        {
        }

        List<List<string>> records_ = new List<List<string>>();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        int currentClient = 0;
        float rowHeight = .2f;
        float sepWidth = .3f;

        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            clients_.Clear();
            Sql.BaseObject<ClientOld>.List_t clientsStatus = new BaseObject<ClientOld>.List_t();
            Sql.BaseObject<ClientOld>.LoadList(
                SqlMacros.QueryCommand("select * from clients", conn),
                clientsStatus, ClientOld.ClientMemberInitializer.Initializer
                );
            ClientOld.FilterActive(clientsStatus, clients_, DateTime.Now.Date);
            records_.Clear();

            int index = 0;
            foreach (var client in clients_)
            {
                // Picks the latest eligibility of type F, P or R by date; OrderBy keeps equal
                // dates in their original order, so the last of those wins.
                var e = client.Operations.Where(x => x.OperationType == OperationOld.Type.EligibilityF ||
                    x.OperationType == OperationOld.Type.EligibilityP || 
                    x.OperationType == OperationOld.Type.EligibilityR)
                    .OrderBy(d => d.Date).LastOrDefault();

                // Eligibility is counted as lasting one year, and a client is skipped when that
                // end falls more than 30 days after today. E.g. an operation 340 days old ends
                // about 25 days ahead and is listed; one 300 days old ends about 65 days ahead and
                // is skipped. Clients with no eligibility, or with an end already passed, are
                // listed.
                if (e != null && e.Date.AddYears(1) > DateTime.Today.AddDays(30))
                {
                    continue;
                }

                List<string> row = new List<string>();
                index++;
                row.Add(index.ToString());
                row.Add(client.FullName);
                // Clients without any eligibility show NONE and an empty date.
                if (e == null)
                {
                    row.Add("NONE");
                    row.Add(" ");
                }
                else
                {
                    // Strips the shared prefix from the type name, so EligibilityF prints as F.
                    row.Add(e.OperationType.ToString().Replace("Eligibility",""));
                    // Shows the computed end date, one year after the operation, not the operation
                    // date itself.
                    row.Add(" " + DTime.ToMMddyyyy(e.Date.AddYears(1), "/") + " ");
                }
                records_.Add(row);
            }

            return true;
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            float y = page.Top;

            Table table = new Table();
            table.Location = new PointF(page.Left, y + 0.1f);
            table.Width = page.Width;

            RectangleF result = new RectangleF();
            table.margin = 0f;
            table.AddObjectRow(0, table.Rows.Count, new object[] { "EXPIRED ELIGIBILITY REPORT on " + DTime.ToMMddyyyy(DateTime.Now.Date, "/"), styleBold, "page " + currentPage_, style }, e.Graphics);
            table.Print(e.Graphics, ref result);
            y = result.Bottom;
            float restHeight = page.Height - y;
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            float rowHeight = .2f;
            int rows = (int)((restHeight - rowHeight) / rowHeight);
            if (rows > records_.Count - currentClient)
                rows = records_.Count - currentClient;

            Table table2 = table.AddTable(0, 3, rows);
            table2.Width = table.Width;

            // Each record holds four cells (number, name, type, end date), matching these four
            // header labels.
            table2.Add(0, 0, "#", styleBold);
            table2.Add(1, 0, "Client's Name", styleBold);
            table2.Add(2, 0, "Eligibility", styleBold);
            table2.Add(3, 0, "Expiration Date", styleBold);
            table2.Rows[0].Height = rowHeight;
            for (int j = 0; j < table2.Columns.Count; ++j)
            {
                table2.GetCell(j, 0).outerBorderWidth = 0.01f;
                table2.Columns[j].AdjustWidthByCell(0, e.Graphics);
            }

            for (int i = 0; i < rows; ++i)
            {
                var rec = records_[currentClient + i];
                for (int k = 0; k < rec.Count; ++k)
                {
                    table2.Add(k, i + 1, rec[k], style);
                    table2.GetCell(k, i + 1).outerBorderWidth = 0.01f;
                    table2.Columns[k].AdjustWidthByCell(i + 1, e.Graphics);
                }
                table2.Rows[i + 1].Height = rowHeight;
            }

            table.Print(e.Graphics, ref result);

            if (records_.Count - currentClient > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }
}
