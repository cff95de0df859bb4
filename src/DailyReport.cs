/*
 * Builds a one-page table of payments for a whole calendar month. The constructor moves the given
 * date back to the first of its month, works out the month's last day, and loads the payments in
 * that range. Create sorts each payment into one of six payment-type buckets per date and into
 * running totals. It then writes one row for every day of the month and a bold totals row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELBELIA.Report.PrintService.Common;

public class DailyReport: Document
{
    DateTime dt, to;
    public override string Name
    {
        get
        {
            return "Daily Report";
        }
    }
    Sql.BaseObject<WeeklyPayment>.List_t pays_ = new Sql.BaseObject<WeeklyPayment>.List_t();
    public DailyReport(DateTime date, System.Data.IDbConnection conn)
    {
        // Moves back to day 1: for a date on day 17, adding 1 - 17 = -16 days lands on day 1. The
        // next line adds a month and subtracts one day to reach the month's last day, which is the
        // inclusive upper bound for the load and the row loop.
        dt = date.AddDays(1 - date.Day);
        to = dt.AddMonths(1).AddDays(-1);
        WeeklyPayment.LoadList(conn, dt, to, pays_);
    }
    public override void Create()
    {
        var page = this.AddPage();
        var style = new Style();
        var tot = new float[6];
        var map = new Dictionary<DateTime, float[]>();
        foreach (WeeklyPayment p in pays_)
        {
            // Only dates that have payments get an array; the row loop below reads a missing date
            // as all zeros.
            if (!map.ContainsKey(p.Date)) map[p.Date] = new float[6];
            // Bucket indexes follow the header column order: 0 check, 1 direct deposit, 2 cash, 3
            // card, 4 credit, 5 CAPS. Cash is the default when no marker matches, and the earlier
            // tests win, so a payment with both a cheque number and the Card flag counts as a
            // check.
            int type = 2;
            if (p.Cheque.Length > 0)
            {
                type = 0;
            }
            else if (p.Direct.Length > 0)
            {
                type = 1;
            }
            else if (p.Credit)
            {
                type = 4;
            }
            else if (p.CAPS)
            {
                type = 5;
            }
            else if (p.Card)
            {
                type = 3;
            }
            tot[type] += p.Amount;
            map[p.Date][type] += p.Amount;
        }
        var tb = page.Table.AppendTable();
        tb.Append("Date", "Check", "Direct Deposit", "Cash", "Card", "DORVOLIA Credit", "CAPS");
        // Walks every day from the first to the last of the month inclusive, so days without
        // payments still get a row with blank cells.
        for (DateTime d = dt; d <= to; d = d.AddDays(1))
        {
            float check = map.ContainsKey(d) ? map[d][0] : 0f;
            float direct = map.ContainsKey(d) ? map[d][1] : 0f;
            float cash = map.ContainsKey(d) ? map[d][2] : 0f;
            float card = map.ContainsKey(d) ? map[d][3] : 0f;
            float credit = map.ContainsKey(d) ? map[d][4] : 0f;
            float caps = map.ContainsKey(d) ? map[d][5] : 0f;
            // Only positive sums are printed with a dollar sign; a zero or negative sum leaves the
            // cell empty. Each row gets a thin bottom border.
            tb.Append(DTime.ToMMddyyyy(d, "/"), check > 0 ? "$" + check.ToString() : "", direct > 0 ? "$" + direct.ToString() : "", cash > 0 ? "$" + cash.ToString() : "", card > 0 ? "$" + card.ToString() : "", credit > 0 ? "$" + credit.ToString() : "", caps > 0 ? "$" + caps.ToString() : "");
            tb.SetBorder(tb.Rows.Count-1, RectangleStyle.Border.Bottom, .01f);
        }
        // Each cell text in the totals row is followed by style.Bold, so the whole row is bold.
        tb.Append("Total:", style.Bold, tot[0] > 0 ? "$" + tot[0].ToString() : "", style.Bold, tot[1] > 0 ? "$" + tot[1].ToString() : "", style.Bold, tot[2] > 0 ? "$" + tot[2].ToString() : "", style.Bold, tot[3] > 0 ? "$" + tot[3].ToString() : "", style.Bold, tot[4] > 0 ? "$" + tot[4].ToString() : "", style.Bold, tot[5] > 0 ? "$" + tot[5].ToString() : "", style.Bold);
    }
}
