/*
 * Lists active clients whose immunization certificate date is missing or falls before two weeks
 * from today, printing a running number, name and date across as many pages as needed. PreloadData
 * loads and filters the clients once and stores ready-made text rows in records_. PrintPage prints
 * a title line with the page number, then fills the rest of the page with those rows.
 * currentClient remembers where the next page starts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using static Sql;
using TELBELIA.Report.PrintService.Common;

namespace Reports { 

    public class ImmunizationReport : PrintReport {
        /// <summary>
        /// clients_ holds only the active clients; records_ holds one three-string row (number,
        /// name, date) per listed client.
        /// </summary>
        BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();
        List<List<string>> records_ = new List<List<string>>();

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        public ImmunizationReport() : base("Immunization Report") {}
        //--
        int currentClient = 0;
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;
        //--
        public override bool PreloadData(System.Data.IDbConnection conn) {
            // Both lists are cleared first, so PreloadData can run again without duplicating
            // entries. All clients are loaded with select * and then narrowed by FilterActive, for
            // today's date, into clients_.
            clients_.Clear();
            var cs = new BaseObject<ClientOld>.List_t();
            BaseObject<ClientOld>.LoadList(
                SqlMacros.QueryCommand("select * from clients", conn)
                , cs, ClientOld.ClientMemberInitializer.Initializer
            );
            ClientOld.FilterActive(cs, clients_, DateTime.Now.Date);
            //--
            records_.Clear();
            int index = 0;
            foreach(var c in clients_) {
                var d = c.getDate("immdate");
                // The cutoff is today plus 14 days: a date 10 days away is listed and one 20 days
                // away is not. A client with no date is always listed.
                if (d == null || d.Date < DateTime.Now.Date.AddDays(14)) {
                    List<string> row = new List<string>();
                    // index counts listed clients only, so the numbers run 1, 2, 3 with no gaps
                    // for skipped clients.
                    index++;
                    row.Add(index.ToString());
                    row.Add(c.FullName);
                    row.Add(" " + DTime.ToMMddyyyy(d, "/") + " ");
                    records_.Add(row);
                }
            }
            return true;
        }
        public override void PrintPage(PrintPageEventArgs e) {
            float y = page.Top;
            //--
            RepTable.Table rt = new RepTable.Table();
            rt.Location = new PointF(page.Left, y + 0.1f);
            rt.Width = page.Width;
            rt.margin = 0;
            RectangleF lastbounds = new RectangleF();
            rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "CERTIFICATE OF IMMUNIZATION REPORT on " + 
                DTime.ToMMddyyyy(DateTime.Now.Date, "/"), styleBold,
                "page " + currentPage_.ToString(), style
            }, e.Graphics);
            rt.Print(e.Graphics, ref lastbounds);
            //--
            y = lastbounds.Bottom;
            // Space left below the title row, available for the table.
            float restHeight = page.Height - y;
            //--
            if (currentPage_ == 1) {
                // Page 1 resets the position, so a repeated print run starts again from the first
                // record.
                currentClient = 0;
            }
            float rowHeight = 0.2f;
            // One row is reserved for the column headings, and the int cast drops any fraction:
            // 9.0 left gives (9.0 − 0.2) / 0.2, about 44 rows. The count is then capped at the
            // records still unprinted, for example 6 when 50 records exist and 44 are done.
            int maxl = (int)((restHeight - rowHeight) / rowHeight);
            if (maxl > records_.Count - currentClient) maxl = records_.Count - currentClient;
            RepTable.Table t = rt.AddTable(0, 3, maxl);
            t.Width = rt.Width;
            t.Add(0, 0, "#", styleBold);
            t.Add(1, 0, "Client's Name", styleBold);
            t.Add(2, 0, "Expiration Date", styleBold);
            t.Rows[0].Height = rowHeight;
            // Each column is fitted cell by cell, so it ends as wide as its widest text, heading
            // included.
            for (int n = 0; n < t.Columns.Count; n++) {
                t.GetCell(n, 0).outerBorderWidth = 0.01f;
                t.Columns[n].AdjustWidthByCell(0, e.Graphics);
            }
            for (int k = 0; k < maxl; k++) {
                var rec = records_[currentClient + k];
                for(int n = 0; n < rec.Count; n++) {
                    t.Add(n, k + 1, rec[n], style);
                    t.GetCell(n, k + 1).outerBorderWidth = 0.01f;
                    t.Columns[n].AdjustWidthByCell(k+1, e.Graphics);
                }
                t.Rows[k + 1].Height = rowHeight;
            }
            rt.Print(e.Graphics, ref lastbounds);
            // While records remain past this page, the position advances by the rows just printed
            // and another page is requested; otherwise printing stops after this page.
            if (records_.Count - currentClient > maxl) {
                currentClient += maxl;
                e.HasMorePages = true;
            }
        }
    }
}
