/*
 * Builds a one-page emergency information form for one child from a ClientOld record. Each field
 * is read by key through getString or getDate and laid out as label/value rows in the page table.
 * The constructor only stores the record and sets printing, and Create does all the layout. Labels
 * use the plain 11-point style and values the bold italic data style. Most optional values pass
 * through NA so that blanks print as "N/A". The form ends with consent text and signature lines.
 */
using TELBELIA.Report.PrintService.Common;
using TELBELIA.DomainModel;
using System.Drawing;

namespace Reports
{
    public class ChildInformationReport1 : Document
    {
        public override string Name
        {
            get { return "Child Information Report"; }
        }

        /// <summary>
        /// Each style is built from a semicolon-separated key:value string. Data values are bold
        /// italic at 12 points, so they stand apart from the 11-point labels.
        /// </summary>
        Style styleTitle = new Style("fontName:Arial;fontSize:16;fontStyle:bold,italic");        
        Style styleAddress = new Style("fontName:Arial;fontSize:10;fontStyle:bold,italic");
        Style styleSimple = new Style("fontName:Arial;fontSize:11");
        Style styleData = new Style("fontName:Arial;fontSize:12;fontStyle:bold,italic");

        Pen pen = new Pen(Brushes.Black, 0.01f);
        ClientOld client_ = null;
        public ChildInformationReport1(ClientOld c)
        {
            client_ = c;
            // Requests one-sided printing for this form.
            Duplex = System.Drawing.Printing.Duplex.Simplex;
      
        }
        /// <summary>
        /// Only an exact empty string becomes "N/A". A null passes through unchanged, and
        /// whitespace such as " " prints as it is.
        /// </summary>
        public string NA(string s)
        {
            return s == "" ? "N/A" : s;
        }
        public override void Create()
        {
            Page page = AddPage();
            page.Table.AppendRow("EMERGENCY INFORMATION", styleTitle.Center);
            page.Table.AppendRow("Child's Name:", styleSimple, client_.FullName, styleData, "Birthday:", styleSimple.Right, 
                DTime.ToMMddyyyy(client_.getDate("DBirth"), "/"), styleData);
            // City, State and Zip are joined with ", " and do not go through NA, so a record with
            // no city gives a value that begins with ", ".
            page.Table.AppendRow("Home Address:", styleSimple, client_.getString("Address"), styleData, 
                Table.Column.SizePolicy.Expand, " ", "Room#", styleSimple, Table.Column.SizePolicy.Expand, client_.getString("Room"), styleData, client_.getString("City") + ", " + client_.getString("State") + ", " + client_.getString("Zip"), 
                styleData, Table.Column.SizePolicy.Expand);
            page.Table.AppendRow("Father's Name:", styleSimple, NA(client_.getString("FatherName")), styleData).ColumnsAutosize();
            page.Table.AppendRow("Contact Information:", styleSimple.Bold);
            // Each parent's contacts take two rows of label/value pairs, home and mobile then work
            // and e-mail, with columns autosized to their content.
            page.Table.AppendRow("Father:", "home:", NA(client_.getString("FatherPhoneH")), styleData, "mobile:", NA(client_.getString("FatherPhoneC")), styleData).ColumnsAutosize();
            page.Table.AppendRow(" ", "work:", NA(client_.getString("FatherPhoneW")), styleData, "e-mail:", NA(client_.getString("FatherEmail")), styleData).ColumnsAutosize();
            page.Table.AppendRow("Mother's Name:", styleSimple, NA(client_.getString("MotherName")), styleData).ColumnsAutosize();
            page.Table.AppendRow("Mother:", "home:", NA(client_.getString("MotherPhoneH")), styleData, "mobile:", NA(client_.getString("MotherPhoneC")), styleData).ColumnsAutosize();
            page.Table.AppendRow(" ", "work:", NA(client_.getString("MotherPhoneW")), styleData, "e-mail:", NA(client_.getString("MotherEmail")), styleData).ColumnsAutosize();

            page.Table.AppendRow("Alternate Emergency Contact Person(s):", styleSimple.Bold);
            page.Table.AppendRow("Name:", styleSimple, NA(client_.getString("EmName1")), styleData, ", PHONE (H):", styleSimple, NA(client_.getString("EmPhone1H")), styleData).ColumnsAutosize();
            page.Table.AppendRow("Name:", styleSimple, NA(client_.getString("EmName2")), styleData, ", PHONE (H):", styleSimple, NA(client_.getString("EmPhone2H")), styleData).ColumnsAutosize();

            page.Table.AppendRow("Medical Information (allergies to medication, food, other substances, etc):", styleSimple);
            // The allergy text takes a row of its own under its heading instead of sharing one
            // with a label.
            page.Table.AppendRow(NA(client_.getString("allergies")), styleData);
            page.Table.AppendRow("Hospital Preference:", styleSimple, NA(client_.getString("hospital")), styleData);
            page.Table.AppendRow("Child's Doctor:", styleSimple, NA(client_.getString("pcp")), styleData, "Phone:", NA(client_.getString("pcp_phone")), styleData);
            // The consent text carries an embedded line break, and its column is fixed at 6.5
            // inches instead of autosized.
            page.Table.AppendRow("I agree that the operator may authorize the physician of his/her choice to provide emergency medical care in the event\nthat neither I, my spouse, alternate contact(s), nor my child's doctor can be located immediately.").SetColumnWidth(6.5f, Table.Column.SizePolicy.Inches);
            
            // Two blank lines separate the consent paragraph from the signature rows.
            page.Table.AppendRow("\n\n");            
            page.Table.AppendRow("Parent's Signature:", styleSimple, "________________________", "Date:", "____________________").ColumnsAutosize();
            page.Table.AppendRow("Operator's Signature:", styleSimple, "______________________", "Date:", "____________________").ColumnsAutosize();
            // The row height call comes last, after every row exists on the page table.
            page.Table.SetRowHeight(0.40f, Table.Row.SizePolicy.Inches);
        }
        


    }
}
