/*
 * Prints a client emergency information sheet by drawing directly on the print graphics inside
 * PrintPage, using plain style-spec strings. Each call builds a RepTable tree: a company header
 * table, then, only when currentPage_ is 1, client rows, a birth/SSN table, allergies, emergency
 * contacts, living arrangements and blank review lines. Most rows are appended with AddObjectRow
 * from alternating text and style values. Their columns are then widened to the measured text with
 * AdjustWidthByCell, which needs e.Graphics, so layout happens during printing. The whole tree,
 * header included, is drawn by the single rt.Print call inside the page-1 branch.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using static Sql;
using TELBELIA.Report.PrintService.Common;

namespace Reports { 
    //CLIENT EMERGENCY INFORMA
    public class ClientEmergencyInformation : PrintReport {
        /// <summary>
        /// Set by the constructor and dereferenced without a null check while printing, so it must
        /// not be null.
        /// </summary>
        private ClientOld client_ = null;

        /// <summary>
        /// Style specs are key:value strings handed to the table with each cell; styleData is
        /// extended later with ";align:center" for the review heading.
        /// </summary>
        string styleTitle = "fontName:Arial;fontSize:12;fontStyle:bold,italic";
        string styleAddress = "fontName:Arial;fontSize:10;fontStyle:bold,italic";
        string styleSimple = "fontName:Arial;fontSize:11";
        string styleData = "fontName:Arial;fontSize:12;fontStyle:bold,italic";

        /// <summary>
        /// Current top edge used by both Rec helpers.
        /// </summary>
        float y = 0;
        Pen pen = new Pen(Brushes.Black, 0.01f);
        float dy = 0.1f;

        /// <summary>
        /// Duplex is set on the print document's printer settings, so pages print single-sided.
        /// </summary>
        public ClientEmergencyInformation(ClientOld c) {client_ = c;
            doc_.PrinterSettings.Duplex = Duplex.Simplex;
        }
        //--
        RectangleF Rec(float x, float width) {
            // Returns a rectangle offset x from the page's left edge at the current y, with the
            // page's full height; the one-argument overload below uses the full page width.
            return new RectangleF(page.Left + x, y, width, page.Height);
        }
        RectangleF Rec(float x) {
            return Rec(x, page.Width);
        }
        //--
        public override void PrintPage(PrintPageEventArgs e) {

            // The root table starts at the top-left of the printable page, spans its full width
            // and has no margin; every other table and row hangs off it.
            RepTable.Table rt = new RepTable.Table();
            rt.Location = new PointF(page.Left, page.Top);
            rt.Width = page.Width;
            rt.margin = 0;

            RectangleF lastbounds = new RectangleF();
            // The header's cells occupy columns 0–1 and rows 0–3: the upper-cased company name in
            // column 0, and street, city line, phone and fax in column 1.
            RepTable.Table t1 = rt.AddTable(0, 2, 4);
            t1.Width = rt.Width;
            t1.Add(0, 0, Company.Name.ToUpper(), styleTitle);
            t1.Add(1, 0, Company.Address, styleAddress);
            t1.Add(1, 1, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
            t1.Add(1, 2, "Phone: " + Company.Phone, styleAddress);
            t1.Add(1, 3, "Fax: " + Company.Fax, styleAddress);
            // Column 1 is fitted against each row in turn, so it ends up as wide as the widest
            // address line. Every row is fixed at 0.25, giving the block a height of 1.0.
            for (int i = 0; i < t1.Rows.Count; i++) {
                t1.Columns[1].AdjustWidthByCell(i, e.Graphics);
                t1.Rows[i].Height = 0.25f;
            }

            // The name spans all four rows, so it stands as one cell beside the address lines.
            t1.GetCell(0, 0).RowSpan = 4;
            //--
            if (currentPage_ == 1) {
                // Only page 1 gets content, and only this branch calls rt.Print, so the header
                // built above is not drawn on any other page.
                rt.Add(0, "INFORMATION", styleTitle);
                rt.Add(0, " ", "");
                rt.Add(0, " ", "");

                // AddObjectRow appends a row at the current end of rt (rt.Rows.Count), built from
                // alternating text and style values, and returns the nested table holding it. A
                // text paired with "" has an empty style spec.
                RepTable.Table t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "CLIENT'S NAME:", styleSimple, 
                client_.FullName, styleData, " ", ""
                }, e.Graphics);

                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "ENROLL DATE:", styleSimple, 
                DTime.ToMMddyyyy(client_.EnrollDates(DateTime.Now.Date)[0], "/"), styleData, " ", "", 
                "DISCHARGE DATE:", styleSimple, 
                DTime.ToMMddyyyy(client_.EnrollDates(DateTime.Now.Date)[1], "/"), styleData, " ", ""
                }, e.Graphics);
                // Every cell of the row is fitted to its measured text, so labels and dates sit
                // close together instead of sharing the width evenly.
                for (int i = 0; i < t.Columns.Count; i++) {
                    t.Columns[i].AdjustWidthByCell(0, e.Graphics);
                }

                // Booleans mark the sex options: a Sex of 1 makes the Male cell true, 2 the Female
                // cell, and any other value neither.
                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "AGE: ", styleSimple, 
                client_.AgeOnDate(DateTime.Now).ToString(), styleData, "  ",  "", 
                " ", "", 
                "   SEX: ", styleSimple, 
                (client_.getUInt("Sex") == 1), styleSimple, " Male", styleSimple, " ", "", 
                 (client_.getUInt("Sex") == 2), styleSimple, " Female", styleSimple, " ", "",
                "  RACE: ", styleSimple,
                client_.RaceName, styleData
                }, e.Graphics);
                for (int i = 0; i < t.Columns.Count; i++) {
                    t.Columns[i].AdjustWidthByCell(0, e.Graphics);
                }

                // With no eligibility operation for today the cell is a single space; otherwise
                // "Eligibility " is removed from the type name.
                var eo = client_.EligibilityOperation(DateTime.Now.Date);
                var immDate = client_.getDate("immdate");
                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                    "CERTIFICATE OF IMMUNIZATION:", styleSimple, 
                    DTime.ToMMddyyyy(immDate, "/"), styleData, " ", "",
                    "ELIGIBILITY:", styleSimple, (eo == null?" ":eo.TypeName.Replace("Eligibility ", "")), styleData, " ", ""
                    }, e.Graphics);
                for(int i = 0; i < t.Columns.Count; i++) {
                    t.Columns[i].AdjustWidthByCell(0, e.Graphics);
                }

                // A blank row with a 0.01 bottom border draws a horizontal rule under the block
                // above.
                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{" ", ""}, e.Graphics);
                t.bottomBorderWidth = 0.01f;

                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "CLIENT'S ADDRESS:", styleSimple, client_.getString("Address"), styleData, " ", "",
                "Room#", styleSimple, client_.getString("Room"), styleData
                }, e.Graphics);
                // Column 2, the spacer after the address, is the only one not fitted to its text
                // and keeps the table's default width.
                for(int i = 0; i < t.Columns.Count; i++) {
                    if(i != 2)
                        t.Columns[i].AdjustWidthByCell(0, e.Graphics);
                }

                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "CITY:", styleSimple, client_.getString("City"), styleData, " ", "",
                "STATE:", styleSimple, client_.getString("State"), styleData, "  ZIP:", styleSimple, client_.getString("Zip"), styleData, " ", "",
                "COUNTY:", styleSimple, client_.CountyName, styleData, " ", ""
                }, e.Graphics);
                // Columns 2, 6 and 9 keep their default width; every other column is fitted to its
                // text.
                for(int i = 0; i < t.Columns.Count; i++) {
                    switch(i) {
                    case 2: case 6: case 9: break;
                    default: t.Columns[i].AdjustWidthByCell(0, e.Graphics); break;
                    }
                }

                // Birth date and SSN go into an explicit table filled from a flat array rather
                // than through AddObjectRow.
                string[] arr = new string[]{
                    "DATE OF BIRTH:", DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), " ",
                    "SSN:", client_.SSNReport
                };
                t = rt.AddTable(0, 5, 2);
                t.Width = rt.Width;
                for(int i = 0; i < arr.Length; i++) {
                    // i % Columns.Count and i / Columns.Count turn the array index into a column
                    // and a row. With the five columns requested, all five entries land in row 0,
                    // and columns 1 and 4, the two values, get styleData.
                    int x = i % t.Columns.Count, y = i / t.Columns.Count;
                    t.Add(x, y, arr[i], (x == 1 || x == 4 || x == 7 ? styleData : styleSimple));
                    t.Columns[x].AdjustWidthByCell(y, e.Graphics);
                }
                // This is set after the fitting loop, so the spacer column is forced to 1.0
                // whatever width was measured for it.
                t.Columns[2].Width = 1.0f;

                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{" ", ""}, e.Graphics);
                t.bottomBorderWidth = 0.01f;

                rt.Add(0, " ", "");

                t = rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                    "ALLERGIES:", styleSimple, client_.getString("allergies"), styleData, " ", ""
                }, e.Graphics);
                // Only the label and the allergy text are fitted; the trailing spacer keeps its
                // default width.
                t.Columns[0].AdjustWidthByCell(0, e.Graphics);
                t.Columns[1].AdjustWidthByCell(0, e.Graphics);

                rt.Add(0, " ", "");
                //EMERGENCY CONTACTS
                rt.Add(0, "EMERGENCY CONTACTS", styleTitle);
                rt.Add(0, " ", "");

                // Table
                t = rt.AddTable(0, 7, 4);
                t.Width = rt.Width;
                // Each phone is the number plus its extension in brackets. The Trim calls strip
                // spaces, commas, dashes, parentheses and brackets from both ends, so an empty
                // extension leaves just the number, and an empty contact gives an empty cell.
                string pFC = client_.getString("FatherPhoneC") + "[" + client_.getString("FatherPhoneExtC") + "]";
                string pFH = client_.getString("FatherPhoneH") + "[" + client_.getString("FatherPhoneExtH") + "]";
                string pFW = client_.getString("FatherPhoneW") + "[" + client_.getString("FatherPhoneExtW") + "]";

                string pMC = client_.getString("MotherPhoneC") + "[" + client_.getString("MotherPhoneExtC") + "]";
                string pMH = client_.getString("MotherPhoneH") + "[" + client_.getString("MotherPhoneExtH") + "]";
                string pMW = client_.getString("MotherPhoneW") + "[" + client_.getString("MotherPhoneExtW") + "]";

                string pCP1H = client_.getString("EmPhone1H") + "[" + client_.getString("EmPhoneExt1H") + "]";
                string pCP2H = client_.getString("EmPhone2H") + "[" + client_.getString("EmPhoneExt2H") + "]";
                pFC = pFC.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pFH = pFH.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pFW = pFW.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pMC = pMC.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pMH = pMH.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pMW = pMW.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pCP1H = pCP1H.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                pCP2H = pCP2H.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
                // Contact rows pass true as an extra argument to AddObjectRow and get no
                // AdjustWidthByCell pass, unlike the client rows above.
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "Father:", styleSimple, client_.getString("FatherName"), styleData, ", EMAIL:",
                styleSimple, client_.getString("FatherEmail"), styleData
            }, e.Graphics, true);
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "PHONE (C):", styleSimple, pFC, styleData, ", PHONE (H):",
                styleSimple, pFH, styleData, ", PHONE (W):",
                styleSimple, pFW, styleData
            }, e.Graphics, true);
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "Mother:", styleSimple, client_.getString("MotherName"), styleData, ", EMAIL:",
                styleSimple, client_.getString("MotherEmail"), styleData
            }, e.Graphics, true);
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "PHONE (C):", styleSimple, pMC, styleData, ", PHONE (H):",
                styleSimple, pMH, styleData, ", PHONE (W):",
                styleSimple, pMW, styleData
            }, e.Graphics, true);
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "NAME:", styleSimple, client_.getString("EmName1"), styleData, ", PHONE (H):",
                styleSimple, pCP1H, styleData, ", EMAIL:",
                styleSimple, client_.getString("EmEmail1"), styleData
            }, e.Graphics, true);
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "NAME:", styleSimple, client_.getString("EmName2"), styleData, ", PHONE (H):",
                styleSimple, pCP2H, styleData, ", EMAIL:",
                styleSimple, client_.getString("EmEmail2"), styleData
            }, e.Graphics, true);

                rt.Add(0, " ", "");
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "Child's Living Arrangements:", styleSimple,
                client_.LivingArrangementText, styleData
            }, e.Graphics);


                rt.Add(0, " ", "");

                // Appending ";align:center" to the data style centers this heading.
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "INFORMATION UPDATES/REVIEWS:", styleData + ";align:center"
                }, e.Graphics);
                // Four cells of underscores serve as blank lines to fill in.
                rt.AddObjectRow(0, rt.Rows.Count, new object[]{
                "_______________", styleData, "_______________", styleData,
                "_______________", styleData, "_______________", styleData,
                }, e.Graphics);
                // One Print call draws the whole tree, from the header through the review lines,
                // starting at the root table's location; lastbounds is passed by ref.
                rt.Print(e.Graphics, ref lastbounds);
            }
        }
    }
}
