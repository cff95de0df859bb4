/*
 * Prints a landscape contact list of active clients in which each child takes two table rows: the
 * first pairs the mother and father with their phone numbers, the second the two emergency
 * contacts. On the first page PrintPage flattens every client into records_. Each later call
 * prints as many records as fit, starting at currentClient, and requests another page while
 * records remain. Paging counts records rather than clients, so a child's two rows can land on
 * different pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Sql;
using System.Drawing.Printing;
using System.Drawing;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Report.PrintService.Common;
using Table = RepTable.Table;

namespace Reports
{
    public class ClientsPhoneList : PrintReport
    {
        BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();
        Group group_ = null;
        DateTime dt_;

        string styleTitle = "fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        Pen pen = new Pen(Brushes.Black, 0.01f);

        /// <summary>
        /// Index into records_, not clients_, of the next record to print; it carries over between
        /// PrintPage calls.
        /// </summary>
        int currentClient = 0;
        /// <summary>
        /// Fixed row height, used both to size rows and to work out how many fit on a page.
        /// </summary>
        float rowHeight = .2f;
        float sepWidth = .3f;

        public ClientsPhoneList()
            :base("Client's phones")
        {
           
        }
        public ClientsPhoneList(Group g,BaseObject<ClientOld>.List_t clients,DateTime day)
            : this()
        {
            dt_ = day;
            group_ = g;
            ClientOld.FilterActive(clients, clients_, dt_);
            // Only this constructor switches to landscape; the parameterless one keeps the default
            // orientation.
            doc_.DefaultPageSettings.Landscape = true;
        }

        List<List<string>> records_ = new List<List<string>>();
        public override bool PreloadData(System.Data.IDbConnection conn)
        {
            // Loads the clients active on the filter's day into clients_, the list that page 1
            // turns into records.
            dt_ = Filter.Day.Date;

            return ClientOld.LoadActiveClients(dt_, conn, clients_);
        }

        public override void PrintPage(PrintPageEventArgs e)
        {
            // Records are rebuilt only when page 1 prints, so each print run starts from current
            // client data with currentClient at 0.
            if (currentPage_ == 1)
            {
                // Empty masked phone text; removing it turns an unfilled phone field into an empty
                // string, which then counts as missing.
                string schemePhone = "(   )   -";
                currentClient = 0;
                records_.Clear();
                foreach (ClientOld c in clients_)
                {
                    string[] rel = new string[] { c.getString("MotherName"), c.getString("FatherName"), c.getString("EmName1"), c.getString("EmName2") };
                    string[] home = new string[] { c.getString("MotherPhoneH"), c.getString("FatherPhoneH"), c.getString("EmPhone1H"), c.getString("EmPhone2H") };
                    // Emergency contacts have no work or cell number here, so only their home
                    // phone can appear.
                    string[] work = new string[] { c.getString("MotherPhoneW"), c.getString("FatherPhoneW"), "", "" };
                    string[] cell = new string[] { c.getString("MotherPhoneC"), c.getString("FatherPhoneC"), "", "" };

                    string[] homecode = new string[] { c.getString("MotherPhoneExtH"), c.getString("FatherPhoneExtH"), c.getString("EmPhoneExt1H"), c.getString("EmPhoneExt2H") };
                    string[] workcode = new string[] { c.getString("MotherPhoneExtW"), c.getString("FatherPhoneExtW"), c.getString("EmPhoneExt1W"), c.getString("EmPhoneExt2W") };
                    string[] cellcode = new string[] { c.getString("MotherPhoneExtC"), c.getString("FatherPhoneExtC"), "", "" };
                    // Mother and father get fixed relation words; emergency contacts use their
                    // stored relation.
                    string[] rels = new string[] { "mother", "father", c.getString("EmRel1"), c.getString("EmRel2") };

                    List<string> row = new List<string>();
                    row.Add(c.FullName);

                    for (int i = 0; i < rel.Length; ++i)
                    {
                        string h = home[i].Replace(schemePhone, "");
                        string w = work[i].Replace(schemePhone, "");
                        string cl = cell[i].Replace(schemePhone, "");

                        // A contact with no phone still fills its two columns with blanks, which
                        // keeps the next contact aligned.
                        if (h.Length <= 0 && w.Length <= 0 && cl.Length <= 0)
                        {
                            row.Add(" ");
                            row.Add(" ");
                        }
                        else
                        {
                            row.Add(rel[i] + (rels[i].Length > 0 ? " (" + rels[i] + ")" : ""));

                            // Each number is followed by its extension in brackets. E.g. an empty
                            // home and a cell "555-0101" with no extension give ", 555-0101[]",
                            // which the next two steps reduce to "555-0101".
                            string phones = h.Length > 0 ? h + "[" + homecode[i] + "]" : "";
                            if (cl.Length > 0)
                                phones += ", " + cl + "[" + cellcode[i] + "]";

                            // The work phone is added only when home or cell is missing, so at
                            // most two numbers appear per contact.
                            if (w.Length > 0 && (cl.Length == 0 || h.Length == 0))
                                phones += ", " + w + "[" + workcode[i] + "]";

                            // Removes empty extension brackets; the trim then drops the leading
                            // comma left behind when the home number was empty.
                            phones = phones.Replace("[]", "");
                            row.Add(phones.Trim(new char[] { ' ', '[', ']', ',' }));
                        }

                        // After the father (i == 1) the first row is closed, and a second row
                        // starts with an empty name cell for the emergency contacts.
                        if (i == 1)
                        {
                            records_.Add(row);

                            row = new List<string>();
                            row.Add("");
                        }
                        else if (i == rel.Length - 1)
                        {
                            records_.Add(row);
                        }
                    }
                }
            }

            Table table = new Table();
            table.Location = new PointF(page.Left, page.Top);
            table.Width = page.Width;

            RectangleF result = new RectangleF();
            table.margin = 0f;

            // Rows per page are the page height over the fixed row height, minus two for the title
            // and the column header.
            int rows = (int)(page.Height / rowHeight) - 2;
            table.AddObjectRow(0, table.Rows.Count,
                new object[] { "PHONES", "fontFamily:Arial;fontSize:14;fontStyle:bold", 
            group_ == null ? "All Groups" : group_.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center"
                               }, e.Graphics);

            Table table2 = table.AddTable(0, (6 + 1) * 1 + 2, 1);
            table2.Width = table.Width;

            table2.Add(0, 0, "Child's Name", styleBold);
            table2.Add(1, 0, "Name", styleBold);
            table2.Add(2, 0, "Phone", styleBold);
            table2.Add(3, 0, "Name", styleBold);
            table2.Add(4, 0, "Phone", styleBold);

            int start = currentClient;
            // Prints up to rows records from where the previous page stopped; the loop leaves
            // currentClient at the next unprinted record.
            for (; currentClient < start + rows && currentClient < records_.Count; ++currentClient)
            {
                var rec = records_[currentClient];
                int row = table2.Rows.Count;
                // The first cell is the child's name in bold, or empty on a child's second row.
                table2.Add(0, row, rec[0], styleBold);
                for (int i = 1; i < rec.Count; ++i)
                {
                    table2.Add(i, row, rec[i], style);
                }
            }

            // Every row, header included, gets the fixed height and a thin border, and each column
            // widens to fit its cell; absent cells are skipped.
            for (int i = 0; i < table2.Rows.Count; ++i)
            {
                table2.Rows[i].Height = rowHeight;
                for (int j = 0; j < table2.Columns.Count; ++j)
                {
                    table2.Columns[j].AdjustWidthByCell(i, e.Graphics);

                    RepTable.Table.Cell c = table2.GetCell(j, i);
                    if (c != null)
                        c.outerBorderWidth = 0.01f;
                }
            }

            table.Print(e.Graphics, ref result);

            // Another page is requested while records remain; on the last page HasMorePages keeps
            // its default false.
            if (currentClient < records_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
