/*
 * Prints a landscape monthly attendance grid. The constructor keeps only clients active during the
 * month and, when a group with a nonzero Id is given, in that group. PrintPage then draws a page
 * number, a title row and a table with one row per client and one column per day, plus a Total
 * column. PrintPage runs once per printed page, and currentClient and daycounts carry over between
 * calls, so each page resumes at the next unprinted client while the per-day totals keep
 * accumulating. The totals row is added only on the page that prints the last client.
 */
using System;
using System.Collections.Generic;

using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;

namespace Reports
{
    public class AttendanceReport: PrintReport
    {
        int month_ = 0, year_ = 0;
        Group group_ = null;
        Sql.BaseObject<ClientOld>.List_t clients_ = new Sql.BaseObject<ClientOld>.List_t();
        ClientVisitStorage visits_ = new ClientVisitStorage();
        public AttendanceReport (Group g, int year, int month, Sql.BaseObject<ClientOld>.List_t clients, ClientVisitStorage visits, bool showAfterschool = false)
        {
            afterschool = showAfterschool;
            month_ = month;
            year_ = year;
            group_ = g;
            visits_ = visits;
            DateTime start = new DateTime(year, month, 1);
            // finish is the last day of the month: the first of the month plus one month minus one
            // day, so for a 30-day month it falls on day 30.
            DateTime finish = start.AddMonths(1).AddDays(-1);
            foreach (ClientOld c in clients)
            {
                // A null group or a group with Id 0 means all groups, so only the activity check
                // applies.
                if (c.IsActive(start, finish) && (group_ == null || group_.Id == 0 || c.InGroup(group_.Id, start, finish)))
                {
                    clients_.Add(c);
                }

            }

            doc_.DefaultPageSettings.Landscape = true;
        }

        DateTime DayDate(int day)
        {
            // day is 1-based: day 1 is the first of the month, and day 10 adds nine days.
            return new DateTime(year_, month_, 1).AddDays(day-1);
        }
        
        bool IsWeekEnd (int day)
        {
            DayOfWeek dow = DayDate (day).DayOfWeek;
            return dow == DayOfWeek.Saturday || dow == DayOfWeek.Sunday;
        }
        /// <summary>
        /// Index into clients_ of the next client to print; it persists between PrintPage calls so
        /// pages continue the list.
        /// </summary>
        int currentClient = 0;
        
        float rowHeight = 0.2f;
        float sepWidth = 0.3f;
        string styleTitle ="fontFamily:Arial;fontSize:12;fontStyle:bold;align:center";
        string style = "fontFamily:Arial;fontSize:10";
        string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
        string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
        string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
        string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";
        bool afterschool = false;
        System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Brushes.Black, 0.01f);
        /// <summary>
        /// Maps day of month to the number of counted visits by all clients printed so far, for the
        /// final totals row.
        /// </summary>
        Dictionary<int, int> daycounts = new Dictionary<int,int>();
        public override void PrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Starting again at page 1 clears the progress state, so a second print run doesn't
            // begin at the end of the list or add to old totals.
            if (currentPage_ == 1)
            {
                currentClient = 0;
                daycounts.Clear();
            }

            RepTable.Table table = new RepTable.Table();
            table.Location = new System.Drawing.PointF(page.Left, page.Top);
            table.Width = page.Width;
            table.margin = 0f;
            System.Drawing.RectangleF tableBounds = new System.Drawing.RectangleF();
            float yHeight = 0;

            RepTable.Table row;
            row = table.AddObjectRow(0,table.Rows.Count, 
                   new object[]{"Page "+currentPage_.ToString(), style + ";align:right"}
                , e.Graphics);
            row.Rows[0].AdjustHeightByCell(0, e.Graphics);
            yHeight += row.Rows[0].Height;
            row = table.AddObjectRow(0,table.Rows.Count,
                new object[]{Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold", 
                        "ATTENDANCE","fontFamily:Arial;fontSize:14;fontStyle:bold",
                        group_ == null ? "All Groups" : group_.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center",
                      DataModel.Months.MonthNames[month_-1]+", "+year_.ToString(),"fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"}    
                , e.Graphics);
            row.Rows[0].AdjustHeightByCell(1, e.Graphics);
            row.Rows[0].Height += rowHeight;
            yHeight += row.Rows[0].Height;

            // Vertical space left for the grid after the two header rows, with one extra rowHeight
            // held back.
            float maxHeight = page.Height-yHeight-rowHeight;
            // names and days            
            RepTable.Table t = table.AddTable(0,table.Rows.Count,3,1);
            t.Width = table.Width;  
            float tHeight = 0;
            // Column layout: 0 is the row number, 1 the last name, 2 the first name, and day d
            // sits in column 2+d. The name header spans columns 1 and 2.
            t.Add(1,0,"Child's name", styleBold); t.GetCell(1, 0).ColSpan = 2;
            DateTime dayDate = new DateTime(year_,month_,1);
            string dayStyle = style + ";align:center";
            while (dayDate.Month == month_)
            {
                t.Add (2 + dayDate.Day, 0, dayDate.Day.ToString(), dayStyle);
                dayDate=dayDate.AddDays(1);
            }
            // Read after the day headers are added, so Total lands just past the last day column,
            // which depends on the month's length.
            int totalColumn = t.Columns.Count;
            t.Add(totalColumn, 0, "Total", styleBold);
            t.Columns[totalColumn].AdjustWidthByCell(0, e.Graphics);
            
            t.Rows[0].Height = rowHeight;
            tHeight += rowHeight;
            t.Columns[1].AdjustWidthByCell(0, e.Graphics);
            // The height is checked before each row is added, so rows keep coming until the
            // running height reaches maxHeight or the clients run out.
            while(tHeight < maxHeight && currentClient<clients_.Count)
            {
                int row1 = t.Rows.Count;
                ClientOld c = clients_[currentClient];
                string sched = c.getString("schedule");
                t.Add(0,row1, (currentClient+1).ToString(), style);
                t.Add(1,row1, c.LastName, style );
                t.Add(2,row1, c.FirstName, style);
                System.Diagnostics.Debug.Print(c.FullName);
                t.GetCell(1, row1).outerBorderWidth = 0.01f;
                t.GetCell(2, row1).outerBorderWidth = 0.01f;
                t.Columns[1].AdjustWidthByCell(row1, e.Graphics);
                t.Columns[2].AdjustWidthByCell(row1, e.Graphics);
                dayDate=new DateTime(year_,month_,1);
                int total = 0;
                while (dayDate.Month == month_)
                {
                    if (!daycounts.ContainsKey(dayDate.Day))
                        daycounts[dayDate.Day] = 0;
                    string st = style + ";align:center";
                    if (dayDate.DayOfWeek == DayOfWeek.Saturday || dayDate.DayOfWeek == DayOfWeek.Sunday)
                    {
                        st += ";cellBackColor:pink";
                    }
                    else
                    {
                        // The schedule must be exactly 7 characters, indexed by DayOfWeek with
                        // Sunday as 0. For example, "0111110" shades Monday to Friday. Any other
                        // length gives no shading.
                        bool scheduled = sched.Length == 7 && sched[(int)dayDate.DayOfWeek] == '1';
                        if (scheduled)
                            st += ";cellBackColor:lightgray";
                    }
                    ClientVisit cv = visits_.Get(c.Id, dayDate);
                    // In after-school mode, a visit not flagged Afterschool is treated as no
                    // visit.
                    if (afterschool && cv != null && !cv.Afterschool)
                        cv = null;
                    bool OnHold = c.OnHold(dayDate);
                    bool InGroup = group_ == null || group_.Id == 0 || c.InGroup(group_.Id, dayDate);
                    
                    string content = " ";
                    // On days outside group membership the cell stays blank and nothing is
                    // counted. A visit (X) takes priority over on-hold (G).
                    if (InGroup)
                    {
                        if (cv != null)
                        {
                            total++;
                            daycounts[dayDate.Day]++;
                            content = "X";
                        }
                        else if (OnHold)
                        {
                            content = "G";
                        }
                    }
                    t.Add(2 + dayDate.Day,row1,
                        content
                        , st);
                    t.GetCell(2+dayDate.Day, row1).outerBorderWidth = 0.01f;
                    t.Rows[row1].Height = rowHeight;
                    dayDate=dayDate.AddDays(1);
                }
                // A zero total prints as a blank, not "0".
                t.Add(totalColumn, row1, total > 0 ? total.ToString() : " ", styleBold + ";align:center");
                t.GetCell(totalColumn, row1).outerBorderWidth = 0.01f;
                currentClient++;
                tHeight += rowHeight;
            }
            // The totals row goes only on the page where the last client has been placed. Each
            // daycounts key is a day number, so column 2+key lines up with that day's header.
            if (currentClient >= clients_.Count)
            {
                int row1 = t.Rows.Count;
                t.Add(2, row1, "Total", styleBold);
                int tot = 0;
                foreach (int key in daycounts.Keys)
                {
                    tot += daycounts[key];
                    t.Add(2 + key, row1, daycounts[key] > 0 ? daycounts[key].ToString() : " ", styleBold + ";align:center");
                    t.GetCell(2 + key, row1).outerBorderWidth = 0.01f;
                }
                t.Add(totalColumn, row1, tot > 0 ? tot.ToString() : " ", styleBold + ";align:center");
                t.GetCell(totalColumn, row1).outerBorderWidth = 0.01f;
            }
            table.Print (e.Graphics, ref tableBounds);

            // Clients remain, so another page is requested and the next PrintPage call resumes at
            // currentClient.
            if (currentClient < clients_.Count)
            {
                e.HasMorePages = true;
            }
        }
    }
}
