/*
 * Builds a one-page child information sheet for a single client. The sheet has a header block with
 * the company's name, street, city line, phone and fax, and the client's photo beside it when one
 * exists. Below that come labelled rows of personal, eligibility, address, birth, allergy,
 * emergency-contact and living-arrangement data, then blank lines for update reviews. The company
 * header and photo come from shared sources; every other value is read from the client passed to
 * the constructor. Create appends rows to the page table from top to bottom, so the order of the
 * AppendRow calls is the printed order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;

using static Sql;
using TELBELIA.Report.PrintService.Common;

namespace Reports
{
    public class ChildInformationReport : Document
    {
        public override string Name { get { return "Child Information Report"; } }
        /// <summary>
        /// Set once by the constructor; Create dereferences it throughout without a null check, so
        /// the report needs a non-null client.
        /// </summary>
        private ClientOld client_ = null;
        private Style styleTitle = new Style("fontName:Arial;fontSize:12;fontStyle:bold,italic");
        private Style styleAddress = new Style("fontName:Arial;fontSize:10;fontStyle:bold,italic");
        private Style styleSimple = new Style("fontName:Arial;fontSize:11");
        private Style styleData = new Style("fontName:Arial;fontSize:12;fontStyle:bold,italic");
        private Pen pen = new Pen(Brushes.Black, 0.01f);

        public ChildInformationReport(ClientOld c)
        {
            client_ = c;
            // Printing is set to one side of the sheet.
            Duplex = Duplex.Simplex;
        }
        
        public override void Create()
        {
            // The header goes into a nested table appended to the page table; everything after it
            // is added directly to p.Table as rows.
            Page p = AddPage();
            Table rt = p.Table.AppendTable();
            // Head
            rt.Add(0, 0, Company.Name.ToUpper(), styleTitle);
            rt.Add(0, 1, Company.Address, styleAddress);
            rt.Add(0, 2, Company.City + ", " + Company.State + " " + Company.Zip, styleAddress);
            rt.Add(0, 3, "Phone: " + Company.Phone, styleAddress);
            rt.Add(0, 4, "Fax: " + Company.Fax, styleAddress);
            // Column 0 now holds the five header lines in rows 0 to 4. This empty cell in column 1
            // leaves a gap before the photo.
            rt.Add(1, 0, "");
            // Picture
            var img = ChildPicture.Get(client_.Id);
            // With no photo, the header keeps only the company column and the gap, and all of its
            // columns are auto-sized below.
            if (img != null)
            { 
                // Pixel size divided by DPI gives the image size in inches; an image 600 pixels
                // wide and 800 high at 100 DPI is 6 inches wide by 8 high.
                var heightInches = img.Height / img.VerticalResolution;
                var widthInches = img.Width / img.HorizontalResolution;
                var w2 = 2.0f;
                var img2 = new Img(img);
                img2.WidthPolicy = Item.SizePolicy.Fixed;
                img2.HeightPolicy = Item.SizePolicy.Fixed;
                var tab2 = rt.AddTable(2, 0);
                tab2.Add(0, 0, img2);
                tab2.Width = 2;
                tab2.SetColumnWidth(w2, Table.Column.SizePolicy.Fixed, 0);
                // The box is a fixed 2 inches wide, and its height keeps the image's aspect ratio:
                // 2 × 8 / 6 ≈ 2.67 inches for the example above. The fixed size policies on the
                // image, column and row hold these sizes.
                tab2.Height = w2 * heightInches / widthInches;
                tab2.SetRowHeight(w2 * heightInches / widthInches, Table.Row.SizePolicy.Fixed, 0);
                // Spanning the five header rows places the photo beside the whole company block
                // rather than beside its first line.
                rt.GetItem(2, 0).RowSpan = 5;
                rt.Add(3, 0, "");
                // An empty cell in column 3 with a fixed 1-inch width follows the photo column.
                rt.SetColumnWidth(1.0f, Table.Column.SizePolicy.Fixed, 3);
            }
            rt.SetColumnWidth(Table.Column.SizePolicy.Auto);
            // Table
            p.Table.AppendRow("INFORMATION", styleTitle);
            p.Table.AppendRow(" ");
            p.Table.AppendRow(" ");

            p.Table.AppendRow("CLIENT'S NAME:", styleSimple, Table.Column.SizePolicy.Auto,
                client_.FullName, styleData, " ");
            // EnrollDates is called twice with today's date. Element 0 is printed as the enroll
            // date and element 1 as the discharge date, both passed through DTime.ToMMddyyyy with
            // "/".
            p.Table.AppendRow("ENROLL DATE:", styleSimple, Table.Column.SizePolicy.Auto,
                DTime.ToMMddyyyy(client_.EnrollDates(DateTime.Now.Date)[0], "/"), styleData, " ",
                "DISCHARGE DATE:", styleSimple, Table.Column.SizePolicy.Auto,
                DTime.ToMMddyyyy(client_.EnrollDates(DateTime.Now.Date)[1], "/"), styleData, " "
                );
            // The sex cells are bool values, true for the matching option. A stored Sex of 1 makes
            // the Male cell true, 2 makes the Female cell true, and any other value leaves both
            // false.
            p.Table.AppendRow("AGE: ", styleSimple, Table.Column.SizePolicy.Auto,
                client_.AgeOnDate(DateTime.Now).ToString(), styleData, "  ",
                "   SEX: ", styleSimple, Table.Column.SizePolicy.Auto,
                (client_.getUInt("Sex") == 1), styleSimple, Table.Column.SizePolicy.Auto, " Male", styleSimple, Table.Column.SizePolicy.Auto, " ",
                (client_.getUInt("Sex") == 2), styleSimple, Table.Column.SizePolicy.Auto, " Female", styleSimple, Table.Column.SizePolicy.Auto,
                " ", 
                "  RACE: ", styleSimple,
                client_.RaceName, styleData, " "
                );

            // With no eligibility operation for today the cell is a single space. Otherwise the
            // type name prints with "Eligibility " removed, so "Eligibility Full" prints as
            // "Full".
            var eo = client_.EligibilityOperation(DateTime.Now.Date);
            var immDate = client_.getDate("immdate");
            p.Table.AppendRow("CERTIFICATE OF IMMUNIZATION:", styleSimple, Table.Column.SizePolicy.Auto,
                DTime.ToMMddyyyy(immDate, "/"), styleData, " ",
                "ELIGIBILITY:", styleSimple, (eo == null?" ":eo.TypeName.Replace("Eligibility ", "")), styleData, " "
                );
            // A blank row with a thin bottom border draws a separator line; the same pattern
            // closes the birth/SSN block below.
            p.Table.AppendRow(" ").BorderBottom(0.01f);

            p.Table.AppendRow("CLIENT'S ADDRESS:", styleSimple, Table.Column.SizePolicy.Auto,
                client_.getString("Address"), styleData, Table.Column.SizePolicy.Auto, " ",
                "Room#", styleSimple, Table.Column.SizePolicy.Auto,
                client_.getString("Room"), styleData, Table.Column.SizePolicy.Auto, " "
            );
            // Counting each text with its style as one cell, the indices left out of
            // ColumnsAutosize (2, 7 and 10) are the spacer strings, so only labels and values are
            // fitted to their text.
            p.Table.AppendRow("CITY:", styleSimple,
                client_.getString("City"), styleData, " ",
                "STATE:", styleSimple,
                client_.getString("State"), styleData, "  ZIP:", styleSimple,
                client_.getString("Zip"), styleData, " ",
                "COUNTY:", styleSimple, client_.CountyName, styleData, " "
            ).ColumnsAutosize(0, 1, 3, 4, 5, 6, 8, 9);

            // Only the last four characters of SSNReport are kept, behind a ***-**- prefix:
            // "123456789" becomes "***-**-6789". A value of four characters or fewer is printed
            // unchanged.
            var ss = client_.SSNReport;
            if(ss.Length > 4) ss = "***-**-" + ss.Substring(ss.Length-4);
            p.Table.AppendRow("DATE OF BIRTH:", styleSimple,
                DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), styleData, " ",
                "SSN:", styleSimple,
                ss, styleData, " "
            ).ColumnsAutosize(0, 1, 3, 4);
            p.Table.AppendRow(" ").BorderBottom(0.01f);

            p.Table.AppendRow(" ");

            p.Table.AppendRow("ALLERGIES:", styleSimple,
                client_.getString("allergies"), styleData, " "
            ).ColumnsAutosize(0, 1);
          
            p.Table.AppendRow(" ");
            //EMERGENCY CONTACTS
            p.Table.AppendRow("EMERGENCY CONTACTS", styleTitle);

            // Each phone is built as the number followed by its extension in brackets. The Trim
            // calls then strip spaces, commas, dashes, parentheses and brackets from both ends, so
            // an empty extension leaves just the number, and a contact with neither prints an
            // empty cell.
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
            pFW = pFW.Trim(new char[] {' ', ',', '-', '(', ')', '[', ']' });
            pMC = pMC.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
            pMH = pMH.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
            pMW = pMW.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
            pCP1H = pCP1H.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
            pCP2H = pCP2H.Trim(new char[] { ' ', ',', '-', '(', ')', '[', ']' });
            // Father and mother each get a name/email row followed by a row of cell, home and work
            // phones. The two emergency contacts get one row each, holding a name, home phone and
            // email.
            p.Table.AppendRow("Father:", styleSimple, client_.getString("FatherName"), styleData, ", EMAIL:", 
                styleSimple, client_.getString("FatherEmail"), styleData
            ).ColumnsAutosize();

            p.Table.AppendRow("PHONE (C):", styleSimple, pFC, styleData, ", PHONE (H):",
                styleSimple, pFH, styleData, ", PHONE (W):",
                styleSimple, pFW, styleData
            ).ColumnsAutosize();
            p.Table.AppendRow("Mother:", styleSimple, client_.getString("MotherName"), styleData, ", EMAIL:",
                styleSimple, client_.getString("MotherEmail"), styleData
            ).ColumnsAutosize();
            p.Table.AppendRow("PHONE (C):", styleSimple, pMC, styleData, ", PHONE (H):",
                styleSimple, pMH, styleData, ", PHONE (W):",
                styleSimple, pMW, styleData
            ).ColumnsAutosize();
            p.Table.AppendRow("NAME:", styleSimple, client_.getString("EmName1"), styleData, ", PHONE (H):",
                styleSimple, pCP1H, styleData, ", EMAIL:",
                styleSimple, client_.getString("EmEmail1"), styleData
            ).ColumnsAutosize();
            p.Table.AppendRow("NAME:", styleSimple, client_.getString("EmName2"), styleData, ", PHONE (H):",
                styleSimple, pCP2H, styleData, ", EMAIL:",
                styleSimple, client_.getString("EmEmail2"), styleData
            ).ColumnsAutosize();

            p.Table.AppendRow(" ");
            p.Table.AppendRow("Child's Living Arrangements:", styleSimple,
                client_.LivingArrangementText, styleData
            ).ColumnsAutosize();


            p.Table.AppendRow(" ");
            // A centered heading built from the data style, followed by four cells of underscores
            // as blank lines to fill in.
            p.Table.AppendRow("INFORMATION UPDATES/REVIEWS:", styleData.Center).ColumnsAutosize();
            p.Table.AppendRow("_______________", styleData, "_______________", styleData,
                "_______________", styleData, "_______________", styleData);
        }
    }
}
