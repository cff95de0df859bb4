/*
 * Builds a paged table of active clients with one column per weekday, Monday first. Each cell
 * shows the client's visit count from a preloaded statistic, plus an "X" line when the client's
 * schedule marks that day. Preload must run before Create, because it fills both the per-client
 * counts and the number of times each weekday occurs in the period. Create divides one by the
 * other to print a rounded average row under its last page.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using TELBELIA.DomainModel.ChildCare;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.Report.PrintService.Common;
using static Sql;

namespace Reports
{
    public class ClientScheduleReport : TELBELIA.Report.PrintService.Common.Document
    {
        public override string Name { get { return "Client Schedule Report"; } }

        /// <summary>
        /// Per client Id, seven visit counts indexed Monday 0 through Sunday 6, matching the column
        /// order written by Create.
        /// </summary>
        Dictionary<uint, int[]> stat_ = new Dictionary<uint, int[]>();
        /// <summary>
        /// How many times each weekday (Monday 0 through Sunday 6) falls in the preloaded range;
        /// used as the divisor for the average row.
        /// </summary>
        int[] totalWeeks = new int[7];

        public void Preload(System.Data.IDbConnection conn, DateTime from,  DateTime to)
        {
            // Both ends are inclusive, so a Monday-to-Sunday range adds 1 to every slot.
            for (DateTime d = from; d <= to; d = d.AddDays(1))
            { 
                // !!! 0 -> Sunday
                int weekday = (int)(d.DayOfWeek + 6) % 7;
                totalWeeks[weekday]++;
            }

            stat_.Clear();
            stat_ = ClientVisitFacade.Instance.LoadWeekdayStatistic(conn, from, to);
        }

        BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();
        Group group_ = null;
        DateTime dt_;

        public ClientScheduleReport(Group g, BaseObject<ClientOld>.List_t clients, DateTime day)
        {
            dt_ = day;
            group_ = g;
            // Only clients active on the given day are copied into clients_.
            ClientOld.FilterActive(clients, clients_, dt_);
        }

        int onpage = 25;
        public override void Create()
        {
            int rows = 0;
            Page p = null;

            Style center = new Style();
            center = center.Center;

            // Total per weekday
            int[] total = new int[8];

            foreach (var client in clients_)
            {
                // A new page with its own header row starts before the first client and after
                // every 25 rows.
                if (rows >= onpage|| p == null)
                {
                    p = AddPage();
                    p.Table.Append("Name", "Birthday", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"
                        );
                    p.Table.SetColumnWidth(Table.Column.SizePolicy.Manual, 0, 1);
                    p.Table.SetBorder(RectangleStyle.Border.All, null, 0.01f);
                    rows = 0;
                }

                rows ++;

                string[] days = new string[7];
                string schedule = client.getString("schedule");
                for (int i = 0; i < 7; ++i)
                {
                    days[i] = "";
                    // A client with no statistics gets an empty count but can still show the
                    // schedule mark.
                    if (stat_.ContainsKey(client.Id))
                    {
                        days[i] = stat_[client.Id][i].ToString();
                        total[i] += stat_[client.Id][i];
                    }
                    // 0 -> monday
                    int day = (i + 1) % 7;
                    // Only a schedule of exactly seven characters is read; any other length shows
                    // no marks.
                    if (schedule.Length == 7 && schedule[day] == '1')
                    {
                        days[i] += "\nX";
                    }
                    
                }

                p.Table.Append(
                    client.FullName,
                    DTime.ToMMddyyyy(client.get("DBirth") as DTime, "/"),
                    days[0], center, days[1], center, days[2], center,
                    days[3], center, days[4], center, days[5], center, days[6], center);
                p.Table.SetBorder(p.Table.Rows.Count - 1, RectangleStyle.Border.All, 0.01f);
            }

            // With no clients no page exists, so no average row is added.
            if (p == null) return;
            int lastRow = p.Table.Rows.Count;
            p.Table.Add(0, lastRow, "Average", center.Resize(2f).Bold, 2);
            for (int i = 0; i < 7; ++i)
            {
                // Average is visits on that weekday divided by occurrences of that weekday; e.g.
                // 42 Monday visits over 4 Mondays gives 10.5, which Math.Round turns into 10
                // (rounding to even). Without Preload the divisor is 0 and the text becomes NaN or
                // Infinity.
                p.Table.Add(2 + i, lastRow, Math.Round((double)total[i] / totalWeeks[i]).ToString(), center.Center.Bold);
            }
            p.Table.SetBorder(lastRow, RectangleStyle.Border.All, 0.03f);
        }
    }
}
