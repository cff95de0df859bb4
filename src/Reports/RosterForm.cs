/*
 * Prints a food program participant roster made of a fixed form header, a nine-column grid of 25
 * participant rows per page, and footnotes. PreloadData sets the report month in dt_ and loads all
 * clients into clients_. On page 1, PrintPage turns every enrollment period of each client that
 * overlaps the span from the most recent August to the end of the report month into a text record,
 * one record per period. Each page then repeats the header and prints the next 25 records, padding
 * with blank rows. It requests another page while records remain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using RepTable;
using static Sql;

namespace Reports
{
	public class RosterForm : PrintReport
	{
		/// <summary>
		/// Sets the day and the client list directly; PreloadData, when run, overwrites dt_ and
		/// loads clients into clients_.
		/// </summary>
		public RosterForm( BaseObject<ClientOld>.List_t clients, DateTime day ) : this()
		{
			dt_ = day;
			clients_ = clients;
		}

		DateTime dt_;
		private BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();
		/// <summary>
		/// Each record holds nine strings, one per grid column: name, birth date, two blank check
		/// columns, date entered, date exited, and the F, R and P marks.
		/// </summary>
		private System.Collections.Generic.List<List<string>> records_
			= new List<List<string>>();

		private string styleRef = "fontFamily:Arial;fontSize:8;fontStyle:bold";
		private string a14b = "fontFamily:Arial;fontSize:14;fontStyle:bold";
		private string tnr14b = "fontFamily:Times New Roman;fontSize:14;fontStyle:bold";
		private string tnr12 = "fontFamily:Times New Roman;fontSize:12";
		private string a11b = "fontFamily:Arial;fontSize:11;fontStyle:bold";
		private string a11 = "fontFamily:Arial;fontSize:11";
		private string a9 = "fontFamily:Arial;fontSize:9";
		private string a9b = "fontFamily:Arial;fontSize:9;fontStyle:bold";
		private string a10bi = "fontFamily:Arial;fontSize:10;fontStyle:bold,italic";
		private string a10b = "fontFamily:Arial;fontSize:10;fontStyle:bold";
		private string a10 = "fontFamily:Arial;fontSize:10";
		private string a12b = "fontFamily:Arial;fontSize:12;fontStyle:bold";
		private string a12 = "fontFamily:Arial;fontSize:12";
		private string center = ";align:center";

		private Pen pen = new Pen( Brushes.Black, 0.01F );
		/// <summary>
		/// Index of the next record to print; it advances once per grid row, blank rows included,
		/// so it passes records_.Count on the last page.
		/// </summary>
		private int currentRecord = 0;
		private float rowHeight = 0.2F;
		private float sepWidth = 0.3f;

		public RosterForm() : base( "Roster Form" ) {}

		public override bool PreloadData( IDbConnection conn )
		{
			dt_ = Filter.Month.Date;

			return ClientOld.LoadAllClients( conn, clients_ );
		}

		public override void PrintPage( PrintPageEventArgs e )
		{
			// Records are built only on page 1; later pages reuse them and continue from
			// currentRecord.
			if( currentPage_ == 1 )
			{
				currentRecord = 0;
				records_.Clear();

				// С августа
				DateTime ds = dt_.Date;
				// Steps back one month at a time until August, keeping the day of month: a March
				// report starts from the previous August, and an August report starts from itself.
				while( ds.Month != 8 )
				{
					ds = ds.AddMonths(-1);
				}
				// The day before the same day of the next month; for the first of March this gives
				// the 31st of March.
				DateTime de = dt_.AddMonths(1).AddDays( -1 );

				foreach( ClientOld client in clients_ )
				{
					// Eligibility is taken as of the span's last day and applies to every period
					// row of that client.
					OperationOld.Type et = client.Eligibility( de );
					bool first = true;

					System.Collections.Generic.List<DTime[]> ss = new List<DTime[]>();
					// Pairs operations into periods in the order they are stored: Enrolled opens a
					// period with no end, Discharged closes the most recently opened one, and a
					// Discharged before any Enrolled is ignored.
					foreach( OperationOld o in client.Operations )
					{
						if( o.OperationType == OperationOld.Type.Enrolled )
						{
							ss.Add( new DTime[]{ new DTime( o.Date ), null } );
						}
						else if( o.OperationType == OperationOld.Type.Discharged )
						{
							if( ss.Count > 0 )
							{
								ss[ss.Count-1][1] = new DTime( o.Date );
							}
						}
						else
						{
							continue;
						}
					}
					foreach( DTime[] ps in ss )
					{
						DTime s = null;
						DTime end = null;
						// Both branches require that the period does not end before ds. The first
						// takes periods begun by ds and the second periods begun by de; since ds
						// is never after de, together they keep every period that overlaps ds
						// through de.
						if( ps[0].Date <= ds
						    && (ps[1] == null || ps[1].Date >= ds) )
						{
							s = ps[0];
							end = ps[1];
						}
						else if( ps[0].Date <= de
						         && (ps[1] == null || ps[1].Date >= ds) )
						{
							s = ps[0];
							end = ps[1];
						}
						if( s != null )
						{
							List<string> record = new List<string>();
							// Only a client's first printed period shows the name; later periods
							// of the same client show a blank name.
							record.Add( first ? client.FullName : " " );
							record.Add( DTime.ToMMddyyyy(client.getDate("DBirth"), "/") );
							record.Add( " " );
							record.Add( " " );
							record.Add( DTime.ToMMddyyyy(s, "/") );
							record.Add( DTime.ToMMddyyyy(end, "/") );
							record.Add( et == OperationOld.Type.EligibilityF ? ("V") : " " );
							record.Add( et == OperationOld.Type.EligibilityR ? ("V") : " " );
							record.Add( et == OperationOld.Type.EligibilityP ? ("V") : " " );
							records_.Add( record );
							first = false;
						}
					}
				}
			}
			RepTable.Table t = new RepTable.Table();
			t.Location = new PointF( page.Left/2, page.Top/3 );
			t.Width = page.Width;
			t.margin = 0;

			RectangleF r;

			// Grid rows per page; also the divisor for the page count.
			int rows = 25;

			string t1 = "Child Care Center Roster of Food Program Participants";
			string t2 = DataModel.Months.MonthNames[dt_.Month-1] + " " + dt_.Year.ToString();
			string t3 = "Child and Adult Care Food Program";
			string t4 = "Please check the type of program for this roster:";
			string t5 = "Facility Name: "+Company.Name;
			string t6 = "Instructions:  When preparing for the new fiscal year, which begins in October of each year, each facility must create a new roster.  The names of participants on the initial roster for each fiscal year should be in alphabetical order of last name for all participants that are enrolled for care as of the date that the roster is created.  After the initial roster is created, newly enrolled participants should be added to the end of the roster.  Each facility MUST maintain the roster by exiting participants when they disenroll and entering new participants as they enroll.  The roster at a minimum MUST be updated at the first of every month prior to claim submission since the roster is used to establish the number of participants in each income category, and if a for profit facility, to establish if the facility qualifies to claim for the month. ";

			Table tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ t1,		a14b + center }, e.Graphics );

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ t3,		tnr14b + center,
				              t2,	   tnr14b + center
				             }, e.Graphics );

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ t4,      a11b
				             }, e.Graphics );

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ "__ Child Care Center  \t __ Outside School Hours Center    __ Emergency/Homeless Shelter", a11 }, e.Graphics );
			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ "__ Head Start \t\t     __ At Risk After School Care Snack Program", a11 }, e.Graphics );

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ "Facility Name: ", a11b,
				                            Company.Name, a14b
				             }, e.Graphics, true);

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ "Address: ", a11b,
				                            Company.Address + ", "+ Company.City + ", "+ Company.State + ", "+ Company.Zip, a14b
				             }, e.Graphics, true);

			tt = t.AddObjectRow( 0, t.Rows.Count,
				new object[]{ t6, a9b }, e.Graphics );
			tt.Columns[0].Width = t.Width;
			tt.Rows[0].AdjustHeightByCell( 0, e.Graphics);

			// Рисуем таблицу
			Table table = t.AddTable( 0, t.Rows.Count, 9, rows + 4 );
			table.Width = t.Width;

			table.Columns[1].Width = 0.95f;
			table.Columns[2].Width = 0.60f;
			table.Columns[3].Width = 0.90000004f;
			table.Columns[4].Width = 0.95f;
			table.Columns[5].Width = 0.95f;
			table.Columns[6].Width = 0.37666667F;
			table.Columns[7].Width = 0.37666667F;
			table.Columns[8].Width = 0.37666667F;

			table.Add( 0, 1, "Name of Adult", a12b + center );
			table.GetCell( 0, 1 ).RowSpan = 3;
			table.Add( 1, 1, "Age", a12b + center );
			table.GetCell( 1, 1 ).RowSpan = 3;

			// Check only one
			table.Add( 2, 1, "Check only one", a10bi + center );
			table.GetCell( 2, 1 ).ColSpan = 2;
			// Nested two-row tables stack the header captions and put a small reference number in
			// their last column that matches footnotes 1 to 3 under the grid.
			Table tb = table.AddTable( 2, 2, 3, 2 );
			table.GetCell( 2, 2 ).RowSpan = 2;
			tb.Width = 0.6F;
			tb.Add( 1, 0, "Title", a10b );
			tb.GetCell( 1, 0 ).ColSpan = 2;
			tb.Add( 1, 1, "XX", a10b );
			tb.Add( 2, 1, "1", styleRef );
			tb.Rows[0].AdjustHeightByCell( 1, e.Graphics );
			tb.Rows[1].AdjustHeightByCell( 1, e.Graphics );
			tb.Columns[0].Width = 0.1f;
			tb.Columns[1].AdjustWidthByCell( 1, e.Graphics );

			tb = table.AddTable( 3, 2, 3, 2 );
			table.GetCell( 3, 2 ).RowSpan = 2;
			tb.Width = 0.90000004f;
			tb.Add( 1, 0, "Pre-K", a10b );
			tb.GetCell( 1, 0 ).ColSpan = 2;
			tb.Add( 1, 1, "Category", a10b );
			tb.Add( 2, 1, "2", styleRef );
			tb.Rows[0].AdjustHeightByCell( 1, e.Graphics );
			tb.Rows[1].AdjustHeightByCell( 1, e.Graphics );
			tb.Columns[0].Width = 0.0f;
			tb.Columns[1].AdjustWidthByCell( 1, e.Graphics );

			table.Add( 4, 1, "Date\nEntered", a12b + center );
			table.GetCell( 4, 1 ).RowSpan = 3;
			table.Add( 5, 1, "Date\nExited", a12b + center );
			table.GetCell( 5, 1 ).RowSpan = 3;
			tb = table.AddTable( 6, 1, 3, 2 );
			table.GetCell( 6, 1 ).RowSpan = 2;
			table.GetCell( 6, 1 ).ColSpan = 3;
			tb.Width = 1.13f;
			tb.Add( 1, 0, "Category of", a10b );
			tb.GetCell( 1, 0 ).ColSpan = 2;
			tb.Add( 1, 1, "Eligibility", a10b );
			tb.Add( 2, 1, "3", styleRef );
			tb.Rows[0].AdjustHeightByCell( 1, e.Graphics );
			tb.Rows[1].AdjustHeightByCell( 1, e.Graphics );
			tb.Columns[0].Width = 0.0f;
			tb.Columns[1].AdjustWidthByCell( 1, e.Graphics );

			// F, R and P sit under the spanned eligibility caption and line up with the last three
			// record fields.
			table.Add( 6, 3, "F", a12b + center );
			table.Add( 7, 3, "R", a12b + center );
			table.Add( 8, 3, "P", a12b + center );

			List<int> vertBoldLines = new List<int>( new int[]{0,1,2,3,4,5} );
			// Thick 0.03 borders frame the header block. In rows 1 to 3 each cell gets bottom,
			// left and right lines. Row 0 gets a top line, left lines except at column 3 and the
			// last two columns, and a right line on the cell that reaches the last column.
			for( int c = 0; c < table.Columns.Count; c++ )
			{
				table.Add( c, 0, " ", "" );
				for( int i = 0; i < 4; i++ )
				{
					Table.Cell cell = table.GetCell( c, i );
					if( cell != null )
					{
						if( i > 0 )
						{
							cell.bottomBorderWidth = 0.03f;
							cell.rightBorderWidth = 0.03f;
							cell.leftBorderWidth = 0.03f;
						}
						else
						{
							cell.topBorderWidth = 0.03f;
							if( c != 3 && c < table.Columns.Count - 2 )
								cell.leftBorderWidth = 0.03f;
							if( c + cell.ColSpan == table.Columns.Count )
								cell.rightBorderWidth = 0.03f;
						}
					}
				}
			}

			table.Rows[0].Height = 0.2F;
			table.Rows[1].Height = 0.18F;
			table.Rows[2].Height = 0.23F;
			table.Rows[3].Height = 0.23F;

			// Always prints 25 rows; rows past the end of records_ are blank, so every page's grid
			// has the same height.
			for( int r1 = 0; r1 < rows; r1++ )
			{
				for( int c = 0; c < table.Columns.Count; c++ )
				{
					string s = " ";
					string st = a12;
					if( currentRecord < records_.Count )
					{
						s = records_[currentRecord][c];
						// Rows whose exit-date text is not empty are shaded gray.
						if( records_[currentRecord][5].Length > 0 )
						{
							st += ";cellBackColor:lightgray";
						}
					}
					table.Add( c, r1+4, s, st );
					table.GetCell( c, r1+4 ).outerBorderWidth = 0.01F;
				}
				table.Rows[r1+4].Height = 0.23F;
				currentRecord++;
			}

			// Ceiling of records divided by rows: 60 records give 2 full pages with a remainder of
			// 10, so 3 pages.
			int tp = records_.Count/rows;
			if( records_.Count%rows > 0 ) tp++;

			Table tc = table.AddObjectRow( 0, table.Rows.Count,
				new object[]{ "1", styleRef,
				              "For-profit centers must maintain documentation for all children that receive Title XX funds.", a9
				             }, e.Graphics );
			tc.Columns[0].AdjustWidthByCell( 0, e.Graphics );
			tc.Rows[0].Height = 0.16F;

			tc = table.AddObjectRow( 0, table.Rows.Count,
				new object[]{ "2", styleRef,
				              "Children that qualify for Pre-K Category I, but are not on DFCS Form 69 or 77.", a9
				             }, e.Graphics );
			tc.Columns[0].AdjustWidthByCell( 0, e.Graphics );
			tc.Rows[0].Height = 0.16F;

			tc = table.AddObjectRow( 0, table.Rows.Count,
				new object[]{ "3", styleRef,
				              "Resident children in Emergency Shelters and children enrolled in an eligible At Risk After School Snack Program are automatically", a9
				             }, e.Graphics );
			tc.Columns[0].AdjustWidthByCell( 0, e.Graphics );
			tc.Rows[0].Height = 0.16F;

			// Finishes the sentence of footnote 3 and prints the current page number out of the
			// total.
			tc = table.AddObjectRow( 0, table.Rows.Count,
				new object[]{
				              "in the “Free” eligibility category.", styleRef,
				              string.Format( "Page ___{0}__of__{1}",
					              currentPage_, tp), a9 + ";align:right"
				             }, e.Graphics );
			tc.Rows[0].Height = 0.16F;

			table.AddRowSpace( 0.1F );

			// The revised date shown is the day before dt_.
			tt = table.AddObjectRow( 0, table.Rows.Count,
				new object[]{ "Child Care Center Roster (Nutrition Form 8) ",
				                            tnr12 + ";fontColor:gray",
				                            "Revised "+DTime.ToMMddyyyy( dt_.AddDays(-1), "/" ),
				                            tnr12 + ";align:right;fontColor:gray"
										 }, e.Graphics );

			t.Print( e.Graphics, out r );

			if( currentRecord < records_.Count )
			{
				e.HasMorePages = true;
			}
		}

	}
}
