/*
 * Prints a numbered list of clients active today whose parental agreement date is missing or
 * earlier than 30 days from today. PreloadData loads all clients, filters them and builds text
 * rows in records_. PrintPage prints a dated title and as many rows as fit, continuing from
 * currentClient on later pages until every row is printed.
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
    public class ParentalAgreementReport : PrintReport
    {
        Sql.BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        public ParentalAgreementReport()
            : base("Parental Agreement with Child Care Facility")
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

        /// <summary>
        /// Index of the first record on the current page; reset on page 1 and advanced after each
        /// page that is not the last.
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
            // Loads the whole clients table and keeps only clients active today.
            ClientOld.FilterActive(clientsStatus, clients_, DateTime.Now.Date);
            records_.Clear();

            int index = 0;
            foreach (var client in clients_)
            {
                var agreement = client.getDate("agreementdate");
                // The null check runs first, so .Date is read only from an existing value. Every
                // past date is listed, a date 29 days ahead is listed, and 30 or more days ahead
                // is not.
                if (agreement == null || agreement.Date < DateTime.Now.Date.AddDays(30))
                {
                    List<string> row = new List<string>();
                    index++;
                    row.Add(index.ToString());
                    row.Add(client.FullName);
                    // The stored agreement date fills the column headed Expiration Date, padded
                    // with spaces.
                    row.Add(" " + DTime.ToMMddyyyy(agreement, "/") + " ");
                    records_.Add(row);
                }
            }

            // Returns true even when no client is listed.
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
            table.AddObjectRow(0, table.Rows.Count, new object[] { "PARENTAL AGREEMENTS WITH CHILD CARE FACILITY REPORT on " + DTime.ToMMddyyyy(DateTime.Now.Date, "/"), styleBold, "page " + currentPage_, style }, e.Graphics);
            table.Print(e.Graphics, ref result);
            y = result.Bottom;
            float restHeight = page.Height - y;
            if (currentPage_ == 1)
            {
                currentClient = 0;
            }

            float rowHeight = .2f;
            // One row height is kept for the header; the result is truncated, then capped by the
            // rows still left.
            int rows = (int)((restHeight - rowHeight) / rowHeight);
            if (rows > records_.Count - currentClient)
                rows = records_.Count - currentClient;

            Table table2 = table.AddTable(0, 3, rows);
            table2.Width = table.Width;

            table2.Add(0, 0, "#", styleBold);
            table2.Add(1, 0, "Client's Name", styleBold);
            table2.Add(2, 0, "Expiration Date", styleBold);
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

            // More pages are requested only while records remain after this page's rows.
            if (records_.Count - currentClient > rows)
            {
                currentClient += rows;
                e.HasMorePages = true;
            }
        }
    }
}
