/*
 * Produces a landscape monthly report of one child's daily pickup sign records, with ten days per
 * page. It is built the same way as the drop-off report, but it loads records with a final
 * argument of 0 and shows each day's latest time as Sign out. The constructor keeps the latest
 * record of each calendar day. Create turns those records into lines, resolves the pickup persons
 * and the client name, and draws a title table and a bordered grid on each page. A signature image
 * column is added when NeedSign is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELBELIA.Report.PrintService.Common;
using TELBELIA.DomainModel;
using System.Drawing;
using System.Globalization;
using System.Data;
using TELBELIA.Persistence.ChildCare;
using CMN;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence;

namespace Reports
{
    public class MonthlyPickupReport : Document
    {
        public override string Name
        {
            get { return "Monthly Pickup Report"; }
        }
        Dictionary<DateTime, Sign> signs;
        private uint clientId = 0;
        private string clientName = "";
    
        bool NeedSign;

        public MonthlyPickupReport(IDbConnection conn, DateTime date, uint client, bool needSign)
        {
            this.dt = date;
            this.clientId = client;
            this.NeedSign = needSign;
            var startOfMonth = new DateTime(date.Date.Year, date.Date.Month, 1);
            var startOfNextMonth = startOfMonth.AddMonths(1);
            // Records from day 1 of the month up to day 1 of the next are grouped by date, keeping
            // the latest of each day. A day with records at 17:05 and 17:40 keeps 17:40.
            signs = SignFacade.Instance.LoadByClient(conn, startOfMonth, startOfNextMonth, client, 0)
                .GroupBy(x => x.DateRec.Date)
                .ToDictionary(
                    x => x.Key, 
                    x => x.OrderBy(s => s.DateRec).Last());
        }

        public class Line
        {
            public string Day, Weekday, SignOut, Name, Relationship;
            /// <summary>
            /// Returns null for a missing signature. Otherwise it decodes the Base64 bytes and
            /// copies the image into a fresh Bitmap, so the result outlives the closed stream.
            /// </summary>
            public Image OutImage
            {
                get
                {
                    if (OutSignature == "" || OutSignature == null)
                        return null;
                    var imageBytes = Convert.FromBase64String(OutSignature);
                    var ms = new MemoryStream(imageBytes);
                    Image res;
                    using (var read = Image.FromStream(ms)) res = new Bitmap(read);
                    ms.Close();
                    return res;
                }
            }
            public string OutSignature = "";

        }

        DateTime dt;
        /// <summary>
        /// Each sign becomes one line. A missing PickupPersonId leaves the name and relationship
        /// empty; otherwise the loaded person's IsParent picks "Parent" or "Guardian".
        /// </summary>
        private List<Line> CreateLines()
        {
            var conn = Adapt.Open;
            var res = new List<Line>();
            foreach (var sign in signs)
            {
                Line line = new Line();
                line.Day = sign.Key.Day.ToString();
                line.Weekday = sign.Key.Date.DayOfWeek.ToString();
                // Times use the hr-HR long time pattern, not the current culture.
                line.SignOut = sign.Value.DateRec.ToString("T", CultureInfo.CreateSpecificCulture("hr-HR"));               
                if(NeedSign) line.OutSignature = sign.Value.Signature;
                if (sign.Value.PickupPersonId == null)
                {
                    line.Name = line.Relationship = "";
                }
                else
                {
                    var pickupPerson = TELBELIA.Persistence.ChildCare.PickupPersonFacade.LoadById(conn, sign.Value.PickupPersonId.Value)
                        .FirstOrDefault();
                    line.Name = pickupPerson.Name;
                    line.Relationship = pickupPerson.IsParent ? "Parent" : "Guardian";
                }
                res.Add(line);
            }
            return res;
        }

        public override void Create()
        {
            var conn = Adapt.Open;
            Landscape = true;
            var styleS   = new Style();
            var styleVC  = styleS.VCenter;
            var styleH   = styleS.Center.Bold.Resize(4).VCenter;
            var styleTC  = styleS.Bold.Center.VCenter;
            var styleR   = styleS.Right.VCenter;
            var styleTR  = styleS.Right.Bold;


            var lines = CreateLines();
            // With no records, the method returns before any page is added.
            if (lines.Count == 0) return;
            // Pages hold ten lines each: 12 lines give pages of 10 and 2.
            const int linesPerPage = 10;
            var lst = new List<Line[]>();
            while (lines.Any())
            {
                var arr = lines.Take(linesPerPage).ToArray();
                lst.Add(arr);
                lines.RemoveRange(0, arr.Length);
            }
            Table table = null;         
            // The month name comes from the current culture, while the times use hr-HR.
            var monthname = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(dt.Month) + " " + dt.Year;            
            var client = ClientFacade.GetById(clientId, conn);
            clientName = client == null ? "" : client.LastName + " " + client.FirstName;
            foreach (Line[] arr in lst)
            {
                var pg = AddPage();
                
                
                table = pg.Table.AppendTable();
                table.Append("Pickup information for "+ clientName+" on "+ monthname, styleH);

                table.Append("\n");

                // The second table replaces the title table in table, so the header, data rows and
                // borders below apply to the grid only.
                table = pg.Table.AppendTable();

                table.Append("Day", styleTC, "Weekday", styleTC, "Sign out", styleTC, "Parent/Guardian", styleTC, "Relationship", styleTC);
                // The signature header goes to column 5 of header row 0.
                if (NeedSign)
                    table.Add(5, 0, "Signature", styleTC);

                int i = 0;

                table.SetColumnWidth(Table.Column.SizePolicy.Auto);
                if (NeedSign)
                    table.SetColumnWidth(1.6f, Table.Column.SizePolicy.Inches, 5);
                table.SetColumnWidth(Table.Column.SizePolicy.Expand, 0);

                foreach (Line line in arr)
                {
                    // Data rows start at row 1, below the header.
                    ++i;
                    table.Add(0, i, line.Day, styleR.Center, line.Weekday, styleR.Center, line.SignOut, styleR.Center, line.Name, styleR.Center, line.Relationship, styleR.Center);
                    if (NeedSign)
                    {
                        var img = new Img(line.OutImage)
                        {
                            WidthPolicy = Item.SizePolicy.Conform, 
                            HeightPolicy = Item.SizePolicy.Conform
                        };
                        table.Add(5, i, img);                      
                    }
                }
                // Every cell of the grid gets a 0.01 outer border, and every row a height of 0.5.
                for(var r= 0; r < table.Rows.Count; r++)
                {
                    for (var j = 0; j < table.Columns.Count; j++)
                    {
                        table.GetItem(j, r).CellStyle.outerBorderWidth_ = 0.01f;
                    }
                    table.Rows[r].Height = 0.5f;
                }
            }
        }

    }

}
