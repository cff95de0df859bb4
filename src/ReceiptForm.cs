/*
 * Prints child-care payment receipts, five to a page. Each payment becomes a bordered table with
 * provider, date received, payer, amount, payment method, optional registration and service-period
 * lines, and a signature line. Payments come from a single object, a supplied list, or a load by
 * date; payments loaded by date are all marked as covering services.
 */
using System;
using System.Linq;
using TELBELIA.Report.PrintService.Common;

public class ReceiptForm: Document
{
    public override string Name
    {
        get
        {
            return "Receipt";
        }
    }
    Sql.BaseObject<WeeklyPayment>.List_t pays_ = new Sql.BaseObject<WeeklyPayment>.List_t();
    /// <summary>
    /// Receipts per page.
    /// </summary>
    int onpage = 5;
    public ReceiptForm(WeeklyPayment pay)
    {
        pays_.Add(pay);
    }
    public ReceiptForm(Sql.BaseObject<WeeklyPayment>.List_t pays)
    {
        // Keeps the caller's list itself, so later changes to it show up in Create.
        pays_ = pays;
    }
    public ReceiptForm(DateTime date, System.Data.IDbConnection conn)
    {
        WeeklyPayment.LoadList(conn, date, pays_);
        foreach (WeeklyPayment pay in pays_)
        {
            // Setting Services makes every receipt loaded by date print its service-period line.
            pay.Services = true;
        }
    }
    public override void Create()
    {
        var N = pays_.Count / onpage;
        if (pays_.Count % onpage > 0) N++;
        // The outer loop steps by onpage; 12 payments give pages starting at 0, 5 and 10, and the
        // inner bound stops the last page after 2 receipts.
        for (int i = 0; i < pays_.Count; i += onpage)
        {
            var page = AddPage();
            var style = new Style();
            for (int j = i; j < i + onpage && j < pays_.Count; j++)
            {
                var pay = pays_[j];
                var tb = page.Table.AppendTable();
                tb.CellStyle.outerBorderWidth_ = .01f;
                tb.Append("RECEIPT FOR CHILD CARE SERVICES", style.Size(14).Bold, 5);
                tb.Append("Provider/Business Name:", style.Bold, Company.Name, style, "", "Date Received:", style.Bold.Right, DTime.ToMMddyyyy(pay.Date, "/"), style);
                tb.Append("Received From:", style.Bold, pay.ClientName, 4);
                tb.Append("Amount:", style.Bold, "$" + pay.Amount.ToString(), 4);
                // The method is chosen in this order: a cheque number, then Card, then Credit,
                // otherwise Cash.
                tb.Append("Paid By:", style.Bold, pay.Cheque.Length > 0 ? "Check #" + pay.Cheque : pay.Card ? "Card" : pay.Credit ? "DORVOLIA Credit" : "Cash", 4);
                if (pay.Registration)
                {
                    tb.Append("For Child Care Services Registration Fee ", style.Bold, 5);
                }
                if (pay.Services)
                {
                    tb.Append("For Child Care Services: ", style.Bold, "from " + DTime.ToMMddyyyy(pay.DateFrom, "/") + " to " + DTime.ToMMddyyyy(pay.DateTo, "/"));
                }
                tb.Append("___________________________________________________Provider Signature_______________Date", style, 5);
                tb.Append("\n", 5);
                // Columns 0, 1, 3 and 4 size themselves to their content.
                tb.SetColumnWidth(Table.Column.SizePolicy.AUTO, 0, 1, 3, 4);
                // An empty line keeps consecutive receipts apart on the page.
                page.Table.Append("\n");
            }
        }
    }
}
