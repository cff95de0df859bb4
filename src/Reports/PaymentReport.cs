/*
 * Prints a landscape weekly payments grid for clients active in the filter's date range,
 * optionally limited to the filter's groups. PreloadData widens the range to whole Sunday-started
 * weeks, loads and filters the clients into clients_, and generates each client's weekly invoices
 * into invoices_. PrintPage then reads those fields page by page. Each page lists day numbers
 * across the top, then one row per client with a seven-day cell per week showing the due and paid
 * sums, and a paid/due total. The grand total row appears only after the last client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using TELBELIA.DomainModel;
using TELBELIA.Persistence.ChildCare;
using RepTable;
using static Sql;

namespace Reports
{
	public class PaymentReport
			: PrintReport
	{
		/// <summary>
		/// Must run before printing, because PrintPage reads dt_, weeks_, clients_, invoices_ and
		/// groupText_ set here. Returns the client loader's result; invoices are generated only
		/// when it succeeds, but clients_ is rebuilt either way.
		/// </summary>
		public override bool PreloadData( IDbConnection conn )
		{
			uint[] groups = Filter.Groups;
			// An empty group filter means every group; otherwise the header lists the group names
			// joined by commas.
			groupText_ = "";
			if( groups.Length == 0 )
			{
				groupText_ = "All Groups";
			}
			else
			{
				foreach( uint gid in groups )
				{
					if( groupText_.Length > 0 ) groupText_ += ", ";
					groupText_ += GroupFacade.FindName( gid );
				}
			}

			dt_ = Filter.DateFrom.Date;
			// DayOfWeek counts from Sunday as 0, so subtracting it moves dt_ back to the Sunday on
			// or before DateFrom; a Wednesday start moves back 3 days.
			dt_ = dt_.AddDays( -(int)dt_.DayOfWeek );
			// Counts weeks from that Sunday, including a partial last week: if DateTo is 17 days
			// later, 17/7 + 1 = 3 weeks, so the 21-day window reaches past DateTo.
			weeks_ = (Filter.DateTo.Date - dt_).Days/7 + 1;

			invoices_.Clear();
			paidAmount.Clear();
			BaseObject<ClientOld>.List_t clients = new BaseObject<ClientOld>.List_t();
			bool rval = ClientOld.LoadActiveClients( dt_, dt_.AddDays( 7*weeks_ ), conn, clients );
			clients_.Clear();
			foreach( ClientOld c in clients )
			{
				// Filter by group if necessary
				if( groups.Length == 0 )
				{
					clients_.Add( c );
				}
				else
				{
					// A client is kept if it is in any selected group during the window; break
					// stops at the first match so the client is not added twice.
					foreach( uint gid in groups )
					{
						if( c.InGroup( gid, dt_, dt_.AddDays(7*weeks_) ) )
						{
							clients_.Add( c );
							break;
						}
					}
				}
			}

			if( rval == true )
			{
				//заполняем осноные параметры
				foreach(ClientOld client in clients_)
				{
					// Invoices are generated up to the window's end and keyed by date; PrintPage
					// looks each one up by its week's Sunday.
					WeeklyInvoice.DateDict_t invoices = WeeklyInvoice.DateDict_t.Generate(
						dt_.AddDays(7*weeks_), client );
					paidAmount[client.Id] = 0;
					invoices_.Add( client.Id, invoices );
					foreach( WeeklyInvoice wi in invoices.Values )
					{
						paidAmount[client.Id] -= wi.Amount;
					}
				}
			}
			return rval;
		}

		public PaymentReport() : base( "Payment Report" )
		{
			doc_.DefaultPageSettings.Landscape = true;
		}

		/// <summary>
		/// Day numbers are 1-based: day 1 is the window's starting Sunday.
		/// </summary>
		private DateTime DayDate( int day )
		{
			return dt_.AddDays( day-1 );
		}

		private bool IsWeekEnd( int day )
		{
			DayOfWeek dow = DayDate( day ).DayOfWeek;
			return dow == DayOfWeek.Saturday || dow == DayOfWeek.Sunday;
		}


		private string styleTitle = "fontFamily:Arial;fontSize:12;" +
			"fontStyle:bold;align:center";

		private string style = "fontFamily:Arial;fontSize:10";
		private string styleSmall = "fontFamily:Arial;fontSize:8;align:center";
		private string styleBold = "fontFamily:Arial;fontSize:9;fontStyle:bold";
		private string styleData = "fontFamily:Arial;fontSize:10;fontStyle:bold";
		private string styleCheck = "fontFamily:Arial;fontSize:9;fontStyle:bold;align:right";

		private Pen pen = new Pen( Brushes.Black, 0.01F );
		/// <summary>
		/// Index of the next client to print; it persists between pages so each page resumes where
		/// the last one stopped.
		/// </summary>
		private int currentClient = 0;
		private float rowHeight = 0.3F;
		private float sepWidth = 0.3f;

		private int weeks_ = 4;
		private BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();
		protected System.Collections.Generic.Dictionary<uint, WeeklyInvoice.DateDict_t> invoices_ =
			new System.Collections.Generic.Dictionary<uint, WeeklyInvoice.DateDict_t>();
		private Dictionary<uint, double> paidAmount = new Dictionary<uint, double>();
		private DateTime dt_;

		/// <summary>
		/// Grand totals summed across all pages; reset on page 1 and printed after the last client.
		/// </summary>
		double totalPaid = 0;
		double totalNeed = 0;

		private string groupText_ = "";

		public override void PrintPage( PrintPageEventArgs e )
		{
			// Page 1 restarts the client cursor and totals, so a new print run starts from the
			// first client.
			if( currentPage_ == 1 )
			{
				currentClient = 0;

				totalPaid = 0;
				totalNeed = 0;
			}

			RepTable.Table t = new RepTable.Table();
			t.Location = new PointF( page.Left, page.Top );
			t.Width = page.Width;
			t.margin = 0;

			RectangleF r;

			Table tt;

			float usedHeight = 0;

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ "Page " + currentPage_.ToString(), style + ";align:right" }, e.Graphics );
			tt.Rows[0].AdjustHeightByCell( 0, e.Graphics );
			usedHeight += tt.Rows[0].Height;

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[] { Company.Name, "fontFamily:Arial;fontSize:14;fontStyle:bold",
				                            "PAYMENTS", "fontFamily:Arial;fontSize:14;fontStyle:bold",
				                            groupText_, "fontFamily:Arial;fontSize:14;fontStyle:bold;align:center",
				                            DTime.ToMMddyyyy( dt_, "/" ) + "-" + DTime.ToMMddyyyy( dt_.AddDays(7*weeks_), "/" ),
				                            "fontFamily:Arial;fontSize:14;fontStyle:bold;align:right"
				             }, e.Graphics );
			tt.Rows[0].AdjustHeightByCell( 1, e.Graphics );
			tt.Rows[0].Height += rowHeight;
			usedHeight += tt.Rows[0].Height;

			// Height left for grid rows after the two header rows, with one row height held back.
			float rmd = page.Height - usedHeight - rowHeight;

			// Columns 0 to 2 hold the index, last name and first name; the day and Total columns
			// are appended after them.
			Table table = t.AddTable( 0, t.Rows.Count, 3, 1 );

			table.Width = t.Width;

			float ty = 0;

			table.Add( 1, 0, "Child's name", styleBold );
			table.GetCell( 1, 0 ).ColSpan = 2;

			for( DateTime d = dt_;
			     d < dt_.AddDays(7*weeks_); d = d.AddDays(1) )
			{
				string stl = style + ";align:center";
				// dn is 1-based, so the first Sunday lands in column 3, after the name columns;
				// with 4 weeks the days fill columns 3 to 30.
				int dn = (d-dt_).Days + 1;
				if( d.DayOfWeek == DayOfWeek.Saturday
				    || d.DayOfWeek == DayOfWeek.Sunday )
				{
					stl += ";cellBackColor:pink";
				}
				table.Add( 2 + dn, 0, d.Day.ToString(), stl );
			}

			// Read after the day headers exist, so Total becomes the first column past the last
			// day.
			int coltot = table.Columns.Count;
			table.Add( coltot, 0, "Total", styleBold );
			table.Columns[coltot].AdjustWidthByCell( 0, e.Graphics );

			table.Rows[0].Height = rowHeight;
			ty += rowHeight;

			// Имя клиента
			table.Columns[1].AdjustWidthByCell( 0, e.Graphics );

			while( ty < rmd && currentClient < clients_.Count )
			{
				// Клиент
				int rc = table.Rows.Count;
				ClientOld c = clients_[currentClient];
				table.Add( 0, rc, (currentClient + 1).ToString(), style );
				table.Add( 1, rc, c.LastName, style );
				table.Add( 2, rc, c.FirstName, style );
				table.GetCell( 1, rc ).outerBorderWidth = 0.01F;
				table.GetCell( 2, rc ).outerBorderWidth = 0.01F;
				table.Columns[1].AdjustWidthByCell( rc, e.Graphics );
				table.Columns[2].AdjustWidthByCell( rc, e.Graphics );
				table.Rows[rc].Height = rowHeight;

				// Платежи
				double tpaid = 0;
				double tneed = 0;

				for( int w = 0; w < weeks_; w++ )
				{
					DateTime wd = dt_.AddDays( 7*w );
					// Both a missing client entry and a missing week give null, which prints as an
					// empty gray cell.
					WeeklyInvoice invoice = invoices_.ContainsKey( c.Id ) && invoices_[c.Id].ContainsKey( wd )
					                        ? invoices_[c.Id][wd] : null;
					string stt = " ";
					string stl = "align:left";
					if( invoice != null )
					{
						stt = "due: " + (invoice.DueClient + invoice.DuePayer).ToString();
						stt = stt + ", paid: " + (invoice.PaidClient + invoice.PaidPayer).ToString();
						tneed += invoice.DueClient + invoice.DuePayer;
						tpaid += invoice.PaidClient + invoice.PaidPayer;
						// The color follows the combined payer and client balance: positive is
						// green, negative is yellow, zero with nothing due is gray, and zero with
						// something due is left uncolored.
						if( invoice.BalancePayer + invoice.BalanceClient > 0 )
						{
							stl += ";cellBackColor:lightgreen";
						}
						else if( invoice.BalancePayer + invoice.BalanceClient < 0 )
						{
							stl += ";cellBackColor:yellow";
						}
						else if( invoice.DuePayer + invoice.DueClient <= 0 )
						{
							stl += ";cellBackColor:lightgray";
						}
					}
					else
					{
						stl += ";cellBackColor:lightgray";
					}
					// Week w starts at column 3 + 7w and spans 7 columns, so it sits under that
					// week's Sunday-to-Saturday day numbers.
					table.Add( 3 + w*7, rc, stt, stl );
					table.GetCell( 3 + w*7, rc ).outerBorderWidth = 0.01F;
					table.GetCell( 3 + w*7, rc ).ColSpan = 7;
				}

				// Shows one number when paid equals due, otherwise paid/due, such as 150/200 for
				// 150 paid of 200 due.
				table.Add( coltot, rc, tpaid == tneed ? tneed.ToString()
					: string.Format( "{0}/{1}", tpaid, tneed ), styleBold );
				table.Columns[coltot].AdjustWidthByCell( rc, e.Graphics );
				currentClient++;
				ty += rowHeight;

				totalNeed += tneed;
				totalPaid += tpaid;
			}
			// Reached only on the page that prints the last client, so the grand total appears
			// once.
			if (currentClient >= clients_.Count)
			{
				int rc = table.Rows.Count;
				table.Add( 2, rc, "Total", styleBold );
				table.Add( coltot, rc, totalPaid == totalNeed ? totalNeed.ToString()
					: string.Format( "{0}/{1}", totalPaid, totalNeed ), styleBold );
				table.Columns[coltot].AdjustWidthByCell( rc, e.Graphics );
			}

			t.Print( e.Graphics, out r );

			if( currentClient < clients_.Count )
			{
				e.HasMorePages = true;
			}
		}

	}

}
