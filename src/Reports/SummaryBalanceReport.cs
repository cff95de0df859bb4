/*
 * Builds a weekly summary of plan amounts, visits, amounts due and paid, payments by method and a
 * running client balance for a set of clients over a date range. The constructor loads each
 * client's pay information up front, so Create works only from list_. Create gathers every week
 * that has an invoice for any client and totals each week inside the range across all clients into
 * a row of strings. It then appends a total row and lays the rows out 50 to a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELBELIA.Report.PrintService.Common;

namespace Reports
{
    public class SummaryBalanceReport : TELBELIA.Report.PrintService.Common.Document
    {
        DateTime from_;
        DateTime to_;

		public override string Name {
			get {
				return "Summary Balance Report";
			}
		}
		/// <summary>
		/// One pay-info entry per client, in the order of the client list passed to the
		/// constructor.
		/// </summary>
		List<WeeklyInvoice.ClientPayInfo> list_ = new List<WeeklyInvoice.ClientPayInfo>();
		Sql.BaseObject<ClientOld>.List_t clients_ = new Sql.BaseObject<ClientOld>.List_t();




        /// <summary>
        /// Reload is called once per client here, before Create reads each client's Invoices.
        /// </summary>
        public SummaryBalanceReport(Sql.BaseObject<ClientOld>.List_t clients, DateTime from, DateTime to)
        {
            from_ = from;
            to_ = to;
            clients_ = clients;

			list_ = new List<WeeklyInvoice.ClientPayInfo>();
			foreach (ClientOld client in clients_)
            {
				WeeklyInvoice.ClientPayInfo clientInfo = new WeeklyInvoice.ClientPayInfo();
                clientInfo.client = client;
                clientInfo.Reload();
                list_.Add(clientInfo);
            }
        }


		Style styleTitle = new Style("fontFamily:Arial;fontSize:12;fontStyle:bold;align:center");
		Style style = new Style("fontFamily:Arial;fontSize:10");

        Style styleSmall = new Style("fontFamily:Arial;fontSize:8;align:center");

		Style styleBold = new Style("fontFamily:Arial;fontSize:9;fontStyle:bold");
		Style styleData = new Style("fontFamily:Arial;fontSize:10;fontStyle:bold");
		Style styleCheck = new Style("fontFamily:Arial;fontSize:9;fontStyle:bold;align:right");

		public override void Create()
        {
			List<List<String>> list = new List<List<String>>();

            List<DateTime> weeks = new List<DateTime>();

            // Weeks are collected from all clients without duplicates and sorted ascending, so
            // rows come out in date order even when clients' invoices cover different weeks.
            foreach (WeeklyInvoice.ClientPayInfo clientInfo in list_)
            {
                foreach (DateTime week in clientInfo.Invoices.Keys.ToList())
                {
                    if (!weeks.Contains(week))
                        weeks.Add(week);
                }     
            }
            weeks.Sort();

            float allBalance = 0;

			float allDue = 0;
			float allPaid = 0;

			float allPlan = 0;

			float allCheck = 0;
			float allCard = 0;
			float allCash = 0;
			float allCert = 0;

			int nVisits = 0;

            foreach (DateTime week in weeks)
            {
                 // Both ends are inclusive: a week equal to from_ or to_ is kept.
                 if ((week < from_) || (week > to_))
                    continue;

				float weekDue = 0;
				float weekPaid = 0;

				float weekCheck = 0;
				float weekCard = 0;
				float weekCash = 0;
				float weekCert = 0;


				float weekPlan = 0;

				int nclientVisits = 0;


                foreach (WeeklyInvoice.ClientPayInfo clientInfo in list_)
                {
                    // Clients with no invoice for this week add nothing to its totals.
                    WeeklyInvoice invoice = clientInfo.Invoices.ContainsKey(week) ? clientInfo.Invoices[week] : null;                                 

                    if (invoice == null)                    
                        continue;

					// payments
					foreach (DateTime key in clientInfo.Invoices.Payments.Keys)
					{
						// Every payment of the client is checked against this invoice, and only
						// those whose date range overlaps the invoice's range from Date to DateTo
						// are counted.
						foreach (WeeklyPayment p in clientInfo.Invoices.Payments[key])
						{
							if ((invoice == null) || (!DTime.HasIntersection(p.DateFrom, p.DateTo, new DTime(invoice.Date), new DTime(invoice.DateTo))))
								continue;
							// the part of the payment that went to this week
							float amount = invoice.ClientPayments.ContainsKey(p) ? invoice.ClientPayments[p] : invoice.PayerPayments.ContainsKey(p) ? invoice.PayerPayments[p] : 0;

							// Each amount goes to exactly one method: a non-empty cheque number
							// comes before the card flag, and card before credit, with anything
							// else counted as cash. The amount comes from the client payments
							// first, then payer payments, and is 0 if neither holds the payment.
							if (p.Cheque.Length > 0)
								weekCheck += amount;
							else if (p.Card)
								weekCard += amount;
							else  if (p.Credit)
								weekCert += amount;
							else
								weekCash += amount;
						}
					}

					// allBalance is never reset per week, so the Balance column is a running sum
					// through each week and the total row repeats the final value. For example,
					// weekly balances of 10 and 15 show 10, then 25.
					allBalance += invoice.BalanceClient;
					
					// Plan adds the registration plan and the week plan amounts, each only when
					// present.
					if (invoice.RegistrationPlan != null)
					{
						weekPlan += invoice.RegistrationPlan.Amount;
					}
					if (invoice.WeekPlan != null)
					{
						weekPlan += invoice.WeekPlan.Amount;
					}
					nclientVisits += invoice.Visits.Count;
					weekDue += invoice.DueClient;
					weekPaid += invoice.PaidClient;
                }

				allPlan += weekPlan;

				allDue += weekDue;
                allCheck += weekCheck;
                allCard += weekCard;
                allCash += weekCash;
                allCert += weekCert;

                allPaid += weekPaid;
                nVisits += nclientVisits;


				// Ten values in the column header's order; Due and Paid get a dollar sign here,
				// while the total row's values do not.
				List<String> datarow = new List<string>();

				datarow.Add(DTime.ToMMddyyyy(week, "/"));
                datarow.Add(weekPlan.ToString());
                datarow.Add(nclientVisits.ToString());
				datarow.Add("$" + weekDue.ToString());
                datarow.Add("$" + weekPaid.ToString());
                datarow.Add(weekCheck.ToString());
                datarow.Add(weekCard.ToString());
                datarow.Add(weekCash.ToString());
                datarow.Add(weekCert.ToString());
                datarow.Add(allBalance.ToString());

                list.Add(datarow);
            }

			// The total row is appended as the last data row, so it is paged like any other row.
			List<String> total = new List<String>();

            total.AddRange(new String[] { "Total", allPlan.ToString(), nVisits.ToString(), allDue.ToString(), allPaid.ToString(), 
                allCheck.ToString(), allCard.ToString(), allCash.ToString(), allCert.ToString(), allBalance.ToString() });
			list.Add(total);

            // print			
            int rowsPerPage = 50;
            int nPages = list.Count / rowsPerPage;
            if (list.Count % rowsPerPage > 0)
                nPages++;

			// Each step of 50 rows starts a page. For example, 120 rows give pages holding rows 0
			// to 49, 50 to 99 and 100 to 119, the last ending with the total row.
			for (int i = 0; i < list.Count; i += rowsPerPage)
			{
       
				Page page = AddPage();

				Table table = page.Table.AppendTable();
				table.Append(Company.Name, styleTitle.Resize(3));

				table = page.Table.AppendTable();
				// Pages.Count is read after AddPage, so it is the number of the page being built.
				table.Append("Payment Balance on " + DTime.IntervalText(from_, to_) + "  for all clients", styleTitle,
					"Page " + Pages.Count.ToString(), styleTitle.Italic);
				table.SetColumnWidth(Table.Column.SizePolicy.Auto, 0);

				table = page.Table.AppendTable();
				table.Append("Period", styleBold, "Plan", styleBold,
					 "Visits", styleBold, "Due", "Paid", "Check",  "Card", "Cash", "Credit", "Balance", styleBold);

				// Data rows go below the column header row, with table.Rows.Count giving the next
				// row index.
				for (int rowOffset = i; rowOffset < i + rowsPerPage && rowOffset < list.Count; rowOffset++)
				{
					List<String> datarow = list[rowOffset];
					int rowPos = table.Rows.Count;
					for (int colPos = 0; colPos < datarow.Count; colPos++)
					{
						table.Add(colPos, rowPos, datarow[colPos], style);
					}
				}

			

				// Every cell, header row included, gets a thin outer border.
				for (int row = 0; row < table.Rows.Count; row++)
				{
					for (int col = 0; col < table.Columns.Count; col++)
					{
						table.GetItem(col, row).CellStyle.outerBorderWidth_ = 0.01f;
					}
				}

				// Columns 0, 1, 2 and 5 (Period, Plan, Visits, Card) are set to size
				// automatically.
				table.SetColumnWidth(Table.Column.SizePolicy.Auto, 0, 1, 2, 5);
			}
							
        }
    }
}
