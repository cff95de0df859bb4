/*
 * Builds two printable landscape documents from data loaded beforehand. AttendanceReportNEW is
 * filled by Init with a month, an optional group, the clients and their visits. Its Create then
 * lays out one sheet per 30 clients, with a grid of day columns marking visits, holds and
 * scheduled weekdays. It keeps per-day counts across all pages so the last sheet can end with a
 * totals row. SignInReport needs PreloadData before Create: it finds the Monday of the filter's
 * week and loads active clients with their latest records per day, and Create prints a
 * Monday-to-Friday sheet of 12 clients per page with times and signature images.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using TELBELIA.Persistence;
using TELBELIA.DomainModel;
using TELBELIA.DomainModel.ChildCare;

using static Sql;
using System.Data;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Report.PrintService;
using TELBELIA.Report.PrintService.Common;

namespace Reports
{
    public class AttendanceReportNEW : TELBELIA.Report.PrintService.Common.Document
    {
        /// <summary>
        /// First and last day of the report month, set by Init; Create walks from dt1 through dt2
        /// inclusive to make one column per day.
        /// </summary>
        private DateTime dt1, dt2;

        public override string Name { get { return "Attendance"; } }

        private List<ClientOld> clients_ = new List<ClientOld>();
        private ClientVisitStorage visits_ = new ClientVisitStorage();

        /// <summary>
        /// Visit count per day of month, keyed by day number; Create fills it across all pages and
        /// reads it after the page loop to write the totals row on the last page.
        /// </summary>
        private Dictionary<int, int> daycounts = new Dictionary<int, int>();
        private int month_ = 0;
        private int year_ = 0;
        private Group group_ = null;

        /// <summary>
        /// When true, only visits flagged as afterschool are shown and counted.
        /// </summary>
        private bool afterschool = false;

        public AttendanceReportNEW()
        {
        }

        /// <summary>
        /// Must run before Create, which reads every field set here. dt2 is one month after the 1st
        /// minus a day, so for a 30-day month it is the 30th, and for February in a leap year the
        /// 29th.
        /// </summary>
        public void Init(Group g, int year, int month, List<ClientOld> clients, ClientVisitStorage visits, bool showAfterschool = false)
        {
            afterschool = showAfterschool;

            month_ = month;
            year_ = year;
            group_ = g;

            visits_ = visits;
            dt1 = new DateTime(year, month, 1);
            dt2 = dt1.AddMonths(1).AddDays(-1);

            clients_ = clients;
        }

        public void PreloadData(List<ClientOld> clients) { }
        /// <summary>
        /// Maps a day-of-month number to its date in year_/month_, so day 1 gives the 1st of the
        /// month.
        /// </summary>
        private DateTime DayDate(int day) { return new DateTime(year_, month_, 1).AddDays(day - 1); }
        private bool IsWeekEnd(int day)
        {
            var DoW = DayDate(day).DayOfWeek;
            return DoW == DayOfWeek.Saturday || DoW == DayOfWeek.Sunday;
        }
        private int currentClient = 0;

        public override void Create()
        {
            Landscape = true;

            var conn = CMN.Adapt.Open;

            Style style = new Style();
            var styleTop = style.VCenter;
            var styleTitle = style.Center.Bold.Resize(4.0f).VCenter;
            var styleDate = style.Bold.Center.VCenter;
            var styleRight = style.Right.VCenter;
            var styleData = style.Center.VCenter;
            var styleWeekend = styleTop.Center.BackColor(Color.Pink);
            var styleChecked = styleTop.Center.BackColor(Color.LightGray);
            styleData.FontSize = 8;

            // clients per page
            var CPP = 30;
            var pages = new List<ClientOld[]>();
            // Clients are sorted by last name then first name before paging, so the running row
            // numbers follow that order across pages.
            var actives = clients_.OrderBy(l => l.LastName).ThenBy(x => x.FirstName).ToList();
            // Splits the sorted list into chunks of CPP, so 65 clients give pages of 30, 30 and 5.
            // RemoveRange uses the real chunk length, so the loop ends exactly when the list is
            // empty.
            while (actives.Any())
            {
                var temp = actives.Take(CPP).ToArray();
                pages.Add(temp);
                actives.RemoveRange(0, temp.Length);
            }


            Table table = null;
            int pageNum = 1;
            int rowNum = 1;
            foreach (var cls in pages)
            {
                // Each page gets two tables: a heading table with the page number and month, then
                // the grid table that takes the client rows and, on the last page, the totals.
                var page = this.AddPage();
                int clientNum = 0;
                table = page.Table.AppendTable();
                table.Append(new object[]
                {
                " ", " " , "Page "+ pageNum , styleTop.Right
                });
                // The month heading uses the US English "Y" pattern (month and year), so it does
                // not depend on the machine's culture.
                table.Append(new object[]
                {
                    "Sunny Meadow School ", styleDate, 
                    "ATTENDANCE", styleDate, 
                    dt1.ToString("Y", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")), styleDate.Right
                }
                );
                table.Append(new object[] { "\n" });

                table = page.Table.AppendTable();
                pageNum++;
                // Grid columns 0 to 2 hold row number, last name and first name. Day columns start
                // at 3, so day d sits at column d + 2, which the totals row relies on.
                int columnNum = 3;
                table.Add(1, 0, "Child's name", styleDate);
                // clientNum is still 0 here, so this spans the row 0 header cell over the last and
                // first name columns.
                table.GetItem(1, clientNum).ColSpan = 2;
                for (var x = dt1; x <= dt2; x = x.AddDays(1))
                {
                    // The header label is columnNum - 2, giving 1 for column 3 and so on up to the
                    // month's last day.
                    table.Add(columnNum, 0, new object[] { (columnNum - 2).ToString(), styleTop.Center });
                    columnNum++;
                }
                // After the day loop columnNum is 3 plus the days in the month, which is the Total
                // column; for a 31-day month that is column 34.
                table.Add(columnNum, 0, "Total", styleDate);
                foreach (var cl in cls)
                {
                    // clientNum is the row within this page's grid, where row 0 is the header.
                    // rowNum is the running number printed in column 0 and keeps counting across
                    // pages.
                    clientNum++;
                    columnNum = 3;
                    int clientTotal = 0;
                    var schedule = cl.Schedule;

                    var num = rowNum.ToString();
                    var ln = cl.LastName;
                    var fn = cl.FirstName;

                    // 0, 1, 2 BYLINE columns
                    table.Add(0, clientNum, new object[] {
                        num, styleRight.Center,
                        ln, styleRight.Left,
                        fn, styleRight.Left,
                    });
                    for (var x = dt1; x <= dt2; x = x.AddDays(1))
                    {
                        // Every day of the month gets a key even when nobody attends, so the
                        // totals row reaches every day column.
                        if (!daycounts.ContainsKey(x.Day))
                            daycounts[x.Day] = 0;

                        var visit = visits_.Get(cl.Id, x);
                        // In afterschool mode a visit without the afterschool flag is treated as
                        // no visit, so it neither shows an X nor adds to any count.
                        if (afterschool && visit != null && !visit.Afterschool)
                            visit = null;

                        var holded = ClientHoldFacade.Instance.OnHold(conn, cl.Id, x);
                        // With no group, or a group whose Id is 0, every client counts as in the
                        // group. Otherwise membership is checked per day, so days outside the
                        // group stay blank.
                        var inScheduledGroup = (group_ == null || group_.Id == 0) ? true : ClientGroupFacade.Instance.InGroup(conn, cl.Id, group_.Id, x);
                        var dataToShow = " ";
                        // Outside the group the cell stays blank and nothing is counted, even if a
                        // visit exists. A visit wins over a hold: "X" adds to the client's and the
                        // day's totals, while "G" only marks a hold on a day without a visit.
                        if(inScheduledGroup)
                        {
                            if (visit != null) // is visit
                            {
                                clientTotal++;
                                daycounts[x.Day]++;
                                dataToShow = "X";
                            }
                            else if (holded)
                            {
                                dataToShow = "G";
                            }
                        }

                        Style st;
                        // Weekends are always pink, whatever the schedule says.
                        if (x.DayOfWeek == DayOfWeek.Saturday || x.DayOfWeek == DayOfWeek.Sunday)
                            st = styleWeekend;
                        else
                        {
                            // schedule Sunday .. Saturday
                            var isScheduled = schedule.Length == 7 && schedule[(int)x.DayOfWeek] == '1';
                            // The schedule must be exactly 7 characters indexed by DayOfWeek with
                            // Sunday at 0, so "0111110" shades Monday to Friday. Any other length
                            // leaves every weekday unshaded.
                            if (isScheduled)
                                st = styleChecked;
                            else
                                st = styleTop.Center;
                        }

                        table.Add(columnNum, clientNum, new object[] { dataToShow, st });
                        columnNum++;
                    }
                    // The per-client total counts only that client's X cells for the month.
                    table.Add(columnNum, clientNum, new object[] { clientTotal.ToString(), styleDate.Center });
                    rowNum++;
                }
                table.SetBorder(RectangleStyle.Border.All, null, 0.01f);
                table.SetColumnWidth(0.3f, Table.Column.SizePolicy.ImageAndFix, new int[] { 0 });
                table.SetColumnWidth(1.1f, Table.Column.SizePolicy.ImageAndFix, new int[] { 1 });
                table.SetColumnWidth(1.3f, Table.Column.SizePolicy.ImageAndFix, new int[] { 2 });
                // columnNum still holds the Total column index set by the last client row of this
                // page.
                table.SetColumnWidth(0.6f, Table.Column.SizePolicy.ImageAndFix, new int[] { columnNum });
                table.SetRowHeight(0.23f, Table.Row.SizePolicy.ImageAndFix);

                // Set after the general row height so the header row gets the shorter 0.18
                // instead.
                table.SetRowHeight(0.18f, Table.Row.SizePolicy.ImageAndFix, new int[]
                {
                        0
                });
            }
            // With no clients no page or table exists, so the totals row is skipped.
            if (table == null)
                return;
            // Row count is the index of the next free row, so totals go just below the last client
            // of the last page. Column count minus one is the Total column.
            var lastRowNumber = table.Rows.Count;
            var lastColumnNumber = table.Columns.Count;
            table.Add(2, lastRowNumber, "Total", styleDate);
            var totals = 0;
            // daycounts covers every client on every page, so this single row on the last page
            // carries the month's totals per day, with zero days printed blank. Day d goes to
            // column 2 + d, matching the day header.
            foreach (var day in daycounts.Keys)
            {
                table.Add(2 + day, lastRowNumber, new object[] { (daycounts[day] > 0) ? daycounts[day].ToString() : " ", styleDate.Center });
                totals += daycounts[day];
            }
            // The sum of all day counts, which equals the sum of every client total.
            table.Add(lastColumnNumber - 1, lastRowNumber, new object[] { (totals > 0) ? totals.ToString() : " ", styleDate.Center });
            table.SetBorder(RectangleStyle.Border.All, null, 0.01f);
        }
    }

    public class SignInReport : TELBELIA.Report.PrintService.Common.Document, IReportWithFilter
    {
        /// <summary>
        /// One printed row: running number, first and last name on two lines, and the client id
        /// used to look up that client's entries in signs and checkIn.
        /// </summary>
        public class Line
        {
            public string Number;
            public string Name;
            public uint ClientId;
            /// <summary>
            /// Decodes OutSignature from Base64 into an image and returns null for an empty or null
            /// string. The image is copied into a new Bitmap so the stream can be closed, since an
            /// image read from a stream depends on that stream staying open.
            /// </summary>
            public Image OutImage
            {
                get
                {
                    if (OutSignature == "" || OutSignature == null) return null;
                    var imageBytes = Convert.FromBase64String(OutSignature);
                    var ms = new System.IO.MemoryStream(imageBytes);
                    Image i;
                    using (var read = Image.FromStream(ms)) i = new Bitmap(read);
                    ms.Close();
                    return i;
                }
            }
            public string OutSignature = "";
        }

        private DateTime dt_;

        /// <summary>
        /// Per client id and calendar day, the latest record loaded with a last argument of 0.
        /// Create prints its time as the second line of a day cell and draws its Signature as the
        /// image.
        /// </summary>
        Dictionary<uint, Dictionary<DateTime, TELBELIA.DomainModel.ChildCare.Sign>> signs = new Dictionary<uint, Dictionary<DateTime, TELBELIA.DomainModel.ChildCare.Sign>>();
        /// <summary>
        /// Same shape as signs, built from records loaded with a last argument of 1. Create prints
        /// its time as the first line of a day cell.
        /// </summary>
        Dictionary<uint, Dictionary<DateTime, TELBELIA.DomainModel.ChildCare.Sign>> checkIn = new Dictionary<uint, Dictionary<DateTime, TELBELIA.DomainModel.ChildCare.Sign>>();

        private BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

        private SignInReportType type_;

        /// <summary>
        /// Same decoding as Line.OutImage, but on the report's own OutSignature field. Create sets
        /// that field for each cell just before reading this property.
        /// </summary>
        public Image OutImage
        {
            get
            {
                if (OutSignature == "" || OutSignature == null) return null;
                var imageBytes = Convert.FromBase64String(OutSignature);
                var ms = new System.IO.MemoryStream(imageBytes);
                Image i;
                using (var read = Image.FromStream(ms)) i = new Bitmap(read);
                ms.Close();
                return i;
            }
        }
        public string OutSignature = "";
        /// <summary>
        /// Index into clients_ used while building lines. PreloadData resets it to 0, and Create
        /// advances it to the end.
        /// </summary>
        private int currentClient = 0;

        public Action BeforePrint { get; set; }

        public SignInReport(SignInReportType type)
        {
            this.type_ = type;
        }
        /// <summary>
        /// The title depends on the report type; any type other than PreK and Caps gives an empty
        /// name.
        /// </summary>
        public override string Name { get { return type_ == SignInReportType.PreK ? "NEW! Check In/Out (PRE-KEY)" : ((type_ == SignInReportType.Caps) ? "NEW! Check In/Out (CAPS)" : ""); } }
        public bool IsExternalExport { get { return false; } }
        public void Export()
        {
        }

        private ReportFilter filter_ = new ReportFilter();
        public ReportFilter Filter { get { return filter_; } set { filter_ = value; } }
        /// <summary>
        /// Must run before Create. It loads clients active over the Monday-to-Friday week
        /// containing Filter.Day, stores their records, and keeps only the clients matching the
        /// report type. It returns the load result, and clients_ is cleared even when loading
        /// fails.
        /// </summary>
        public bool PreloadData(System.Data.IDbConnection conn)
        {
            currentClient = 0;
            dt_ = Filter.Day.Date;
            // AddDays(1 - DayOfWeek) moves to Monday: a Wednesday (3) goes back 2 days, and a
            // Sunday (0) goes forward 1 day to the next Monday. Starting from Date keeps midnight,
            // so the day keys built below match.
            dt_ = dt_.AddDays(1 - (int)dt_.DayOfWeek); // monday
            var clients = new BaseObject<ClientOld>.List_t();
            bool res = ClientOld.LoadActiveClients(dt_, dt_.AddDays(4), conn, clients);
            clients_.Clear();
            if (res)
            {
                foreach (var c in clients)
                {
                    // Records are grouped by calendar day and only the latest of each day is kept,
                    // so several records on one day print as one.
                    var csigns = TELBELIA.Persistence.ChildCare.SignFacade.Instance.LoadByClient(conn, dt_, dt_.AddDays(4), c.Id, 0)
                        .GroupBy(x => x.DateRec.Date).ToDictionary(x => x.Key, x => x.OrderBy(s => s.DateRec).Last());
                    var ins = TELBELIA.Persistence.ChildCare.SignFacade.Instance.LoadByClient(conn, dt_, dt_.AddDays(4), c.Id, 1)
    .GroupBy(x => x.DateRec.Date).ToDictionary(x => x.Key, x => x.OrderBy(s => s.DateRec).Last());
                    // Records are stored before the type filter, so every active client has
                    // entries in both dictionaries, including clients that are not shown.
                    signs[c.Id] = csigns;
                    checkIn[c.Id] = ins;
                    switch (type_)
                    {
                        case SignInReportType.Caps:
                            // continue moves to the next client in the foreach, so filtered
                            // clients are never added. Caps keeps only IsCaps clients, PreK keeps
                            // only clients in group 4 at the week's Monday, and any other type
                            // keeps everyone.
                            if (!c.IsCaps) continue;
                            break;
                        case SignInReportType.PreK:
                            if (!c.InGroup(4, dt_)) continue;
                            break;
                    }
                    clients_.Add(c);

                }
            }
            return res;
        }

        public override void Create()
        {
            Landscape = true;

            Style style = new Style();
            var styleTop = style.VCenter;
            var styleTitle = style.Center.Bold.Resize(4.0f).VCenter;
            var styleDate = style.Bold.Center.VCenter;
            var styleRight = style.Right.VCenter;
            var styleData = style.Center.VCenter;
            styleData.FontSize = 8;

            var element = new Line();
            var lines = new List<Line>();

            // Builds one Line per selected client, numbered from 1 in clients_ order, with the
            // trimmed first and last name on separate lines.
            while (currentClient < clients_.Count)
            {
                element = new Line();
                element.Number = (currentClient + 1).ToString();
                element.Name = clients_[currentClient].FirstName.Trim() + "\n" + clients_[currentClient].LastName.Trim();
                element.ClientId = clients_[currentClient].Id;
                lines.Add(element);
                currentClient++;
            }

            // clients per page
            var CPP = 12; // 3*4

            // Splits the lines into chunks of 12 per page; 25 clients give pages of 12, 12 and 1.
            var pages = new List<Line[]>();
            while (lines.Any())
            {
                var temp = lines.Take(CPP).ToArray();
                pages.Add(temp);
                lines.RemoveRange(0, temp.Length);
            }

            Table table = null;

            foreach (var ls in pages)
            {
                var page = this.AddPage();
                table = page.Table.AppendTable();
                table.Append(new object[]
                {
                    "SUNNY MEADOW SCHOOL", styleTitle
                }
                );
                table.Append(new object[] { "\n" });

                // Grid layout: column 0 is the number and column 1 the name. Weekday i (0 for
                // Monday) takes column 2 + 2i for times and 3 + 2i for the signature, so Friday
                // ends at column 11. Row 0 holds dates spanning both columns, row 1 the labels,
                // and clients start at row 2.
                table = page.Table.AppendTable();
                int columnNum = 2;
                for (int i = 0; i <= 4; i++)
                {
                    var dt = dt_.AddDays(i);
                    // Dates use US English month names so the header does not depend on the
                    // machine's culture.
                    var date = dt.ToString("MMMM", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + " " + dt.Day.ToString() + " " + dt.Year.ToString();
                    table.Add(columnNum, 0, new object[] { date, styleRight.Center });
                    table.GetItem(columnNum, 0).ColSpan = 2;
                    columnNum += 2;
                }
                columnNum = 2;


                for (var i = 0; i <= 4; i++)
                {
                    var tdIn = "Check in" + "\n" + "Check out";
                    var tdName = "Signature";

                    table.Add(columnNum, 1, new object[] { tdIn, styleData.Center, tdName, styleData.Center });

                    columnNum += 2;
                }


                // Starts at 1 and is incremented before use, so the first client lands in row 2
                // below the two header rows.
                int rowNum = 1;
                foreach (var c in ls)
                {
                    rowNum++;
                    var num = c.Number;
                    var name = c.Name;
                    table.Add(/*column*/ 0, /*row*/ rowNum, new object[] { num, styleRight.Center, name, styleRight.Center });

                    columnNum = 2;
                    for (var i = 0; i <= 4; i++)
                    {
                        // For Caps the cells hold underscore lines to fill in by hand; other types
                        // show recorded times and signatures.
                        if (type_ != SignInReportType.Caps)
                        {
                            string tdIn = " ";

                            Img tdOut = null;

                            // dt_ is at midnight, so dt_ + i matches the day keys built from
                            // DateRec.Date.
                            var dt = dt_.AddDays(i);
                            // Indexing checkIn by client id works because PreloadData stored an
                            // entry for every client in clients_. Times are formatted with the
                            // hr-HR long time pattern.
                            if (checkIn[c.ClientId].ContainsKey(dt))
                                tdIn = checkIn[c.ClientId][dt].DateRec.ToString("T",
                                    System.Globalization.CultureInfo.CreateSpecificCulture("hr-HR"));

                            // With a record in signs, the cell shows the check-in time (or a
                            // blank) with that record's time below it, and the signature image
                            // fills the next cell.
                            if (signs[c.ClientId].ContainsKey(dt))
                            {
                                tdIn = tdIn + "\n" + signs[c.ClientId][dt].DateRec.ToString("T",
                                    System.Globalization.CultureInfo.CreateSpecificCulture("hr-HR"));
                                // OutSignature is shared state: it is set here and read through
                                // OutImage on the next step, so each cell decodes its own
                                // signature.
                                OutSignature = signs[c.ClientId][dt].Signature;
                                table.Add(columnNum, rowNum, new object[] { tdIn, styleData });

                                Image outImage = OutImage;
                                if (outImage != null)
                                {
                                    tdOut = new Img(outImage);
                                    tdOut.WidthPolicy = Item.SizePolicy.Percent100InCell;
                                    tdOut.HeightPolicy = Item.SizePolicy.Percent100InCell;
                                    table.Add(columnNum + 1, rowNum, new object[] { tdOut });
                                }
                                else
                                {
                                    table.Add(columnNum + 1, rowNum, new object[] { " " });
                                }
                            }
                            else
                            {
                                // Without a record in signs, only the check-in time, if any, is
                                // shown and the signature cell is blank.
                                table.Add(columnNum, rowNum, new object[] { tdIn, styleData, " " });
                                table.Add(columnNum + 1, rowNum, new object[] { " " });
                            }
                        }
                        else // days for Caps - EMPTY
                        {
                            table.Add(columnNum, rowNum,
                                new object[] { "________" + "\n" + "   ", styleRight.Center });
                            table.Add(columnNum + 1, rowNum,
                                new object[] { "____________" + "\n" + "   ", styleRight.Center });
                        }
                        columnNum += 2;
                    }
                }
                table.SetBorder(RectangleStyle.Border.All, null, 0.01f);
                // Columns 0, 1 and the time columns size automatically, and signature columns get
                // a fixed 1.0. The later calls then override columns 1 and 0 with fixed widths of
                // 1.6 and 0.3.
                table.SetColumnWidth(Table.Column.SizePolicy.Auto,
                    new int[] { 0, 1, 2, 4, 6, 8, 10 });
                table.SetColumnWidth(1.0f, Table.Column.SizePolicy.ImageAndFix,
                    new int[] { 3, 5, 7, 9, 11 });
                table.SetColumnWidth(1.6f, Table.Column.SizePolicy.ImageAndFix, 1);
                table.SetColumnWidth(0.3f, Table.Column.SizePolicy.ImageAndFix, 0);
                // Every filled cell, headers included, gets a thin border, and every row gets the
                // same 0.5 height, so the header rows are as tall as the client rows.
                for (var i = 0; i < table.Rows.Count; i++)
                {
                    for (var j = 0; j < table.Columns.Count; j++)
                    {
                        if (table.GetItem(j, i) != null)
                            table.GetItem(j, i).CellStyle.outerBorderWidth_ = 0.01f;
                    }
                    table.Rows[i].Height = 0.5f;
                }
            }
        }
    }
}
