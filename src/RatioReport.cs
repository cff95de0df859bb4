/*
 * Builds a landscape report that sets, per day and per group, the number of visiting children
 * beside the staff counts recorded at 10 and 12 o'clock. The constructor tallies visiting active
 * clients into per-date, per-group counts. Create then reads those counts and the supplied daily
 * ratios to lay out two tables, one per time slot, each with a row for every day from the start to
 * the end date.
 */
using TELBELIA.Report.PrintService.Common;
using Style = TELBELIA.Report.PrintService.Common.Style;
using System;
using TELBELIA.Report;
using TELBELIA.Persistence.ChildCare;
using TELBELIA.DomainModel.ChildCare;
using System.Collections.Generic;

public class RatioReport : Document
{
    public override string Name
    {
        get
        {
            return "Ratio Report";
        }
    }
    private DateTime from_;
    private DateTime to_;
    private RatioOld.Daily ratios_ = new RatioOld.Daily();
    /// <summary>
    /// Visit counts keyed by date, then by group id 1 to 6.
    /// </summary>
    private Dictionary<DateTime, Dictionary<uint, int>> total = new Dictionary<DateTime, Dictionary<uint, int>>();
    private ClientOld.List_t clients_ = new ClientOld.List_t();

    public RatioReport(DateTime from, DateTime to, RatioOld.Daily ratios, ClientVisitStorage visits, ClientOld.List_t clients)
    {
        from_ = from;
        to_ = to;
        ratios_ = ratios;
        clients_ = clients;

        foreach (ClientOld c in clients_)
        {
            if (!c.IsActive(from_, to_)) continue;
            if (!visits.HasClient(c.Id)) continue;
            foreach (DateTime d in visits.Dates(c.Id))
            {
                // Every date a client visited gets zeroed counters for all six groups, even dates
                // outside the range, because the range check comes after this step.
                if (!total.ContainsKey(d))
                {
                    total[d] = new Dictionary<uint, int>();
                    for (uint g = 1U; g <= 6U; g++) total[d][g] = 0;
                }
                if (d < from_ || d > to_) continue;
                ClientVisit visit = visits.Get(c.Id, d);
                if (visit == null) continue;
                // A client who is in several groups on a date counts once in each of them.
                for (uint g = 1U; g <= 6U; g++) if (c.InGroup(g, d)) total[d][g]++;
            }
        }

        Landscape = true;
    }

    public override void Create()
    {
        Style style = new Style();
        TELBELIA.Report.PrintService.Common.Page page = AddPage();
        page.Table.AppendRow("Daily Ratio Check on " + DTime.IntervalText(from_, to_));
        // Two passes: i = 0 gives the 10 AM table using Staff10, and i = 1 gives the 12 PM table
        // using Staff12.
        for (int i = 0; i < 2; i++) {
            Table table = page.Table.AppendTable();
            table.Add(0, 0, DTime.ToPM_AM_Time(TimeSpan.FromHours(10 + i * 2)));
            table.Add(0, 1, " ", 2);

            // Day rows start at row 2, because rows 0 and 1 hold group names and column captions.
            int l = 2;
            for (DateTime d = from_; d <= to_; d = d.AddDays(1)) {
                table.Add(l, 1, d.DayOfWeek.ToString().Substring(0, 3));
                table.Add(l, 2, d.Day.ToString());
                l++;
            }

            table.SetBorder(1, RectangleStyle.Border.Right, 0.01f);
            table.SetBorder(2, RectangleStyle.Border.Right, 0.01f);

            int k = 3;
            foreach (Group group in GroupFacade.Groups) {
                // Only groups with ids up to 4 get columns, two each: children at k and staff at k
                // + 1.
                if (group.Id > 4U) continue;
                table.Add(0, k, group.Name);
                table.Add(1, k, "#Children");
                table.Add(1, k + 1, "#Staff");
                l = 2;
                table.SetBorder(k, RectangleStyle.Border.Right, 0.01f);
                table.SetBorder(k + 1, RectangleStyle.Border.Right, 0.01f);
                for (DateTime d = from_; d <= to_; d = d.AddDays(1)) {
                    // A missing date or group counts as 0, and a count of 0 is printed blank.
                    int c = total.ContainsKey(d) ? total[d].ContainsKey(group.Id) ? total[d][group.Id] : 0 : 0;
                    string ds = c == 0 ? "" : c.ToString();
                    // Group 6 counts are appended to group 1, so counts of 5 and 2 print as "5+2",
                    // and 0 and 2 print as "+2".
                    if (group.Id == 1 && total.ContainsKey(d) && total[d].ContainsKey(6) && total[d][6] > 0) ds += "+" + total[d][6].ToString();
                    table.Add(l, k, ds, style.Center);
                    RatioOld ratio = ratios_.Get(d, group.Id);
                    // Trimming leading zeros makes a zero staff count print blank.
                    String st = ratio == null ? "" : i == 0 ? ratio.Staff10.ToString().TrimStart('0') : ratio.Staff12.ToString().TrimStart('0');
                    table.Add(l, k + 1, st, style.Center);
                    table.SetBorder(k, new int[] { l }, new RectangleStyle.Border[] { default(RectangleStyle.Border), RectangleStyle.Border.Left, RectangleStyle.Border.Top }, 0.01f);
                    table.SetBorder(k + 1, new int[] { l }, new RectangleStyle.Border[] { default(RectangleStyle.Border), RectangleStyle.Border.Left, RectangleStyle.Border.Bottom }, 0.01f);
                    l++;
                }
                k += 2;
            }

            table.SetColumnWidth(Table.Column.SizePolicy.Optimal, 0, 1);
        }
    }
}
