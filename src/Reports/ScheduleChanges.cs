/*
 * Prints one blank schedule-change form per client. Each form has the client's name on an
 * underlined line, a blank for the first visit, and a 21-line grid for writing dates, weekly
 * frequency and days. PreloadData takes the clients from the filter's selection; PrintPage prints
 * the client at currentClient and advances it while more remain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using TELBELIA.DomainModel;
using RepTable;
using static Sql;

namespace Reports
{
	public class ScheduleChanges
			: PrintReport
	{
		public ScheduleChanges() : base( "Schedule Changes" ) {}
		/// <summary>
		/// Starts with a single client; PreloadData replaces the list with the filter's selection.
		/// </summary>
		public ScheduleChanges( ClientOld c )
		{
			clients_.Add( c );
		}

		public override bool PreloadData( IDbConnection conn )
		{
			clients_ = Filter.SelectedClients;
			return true;
		}

		private BaseObject<ClientOld>.List_t clients_ = new BaseObject<ClientOld>.List_t();

		private Pen pen = new Pen( Brushes.Black, 0.01F );
		private float dy = 0.2F;
		private int currentClient = 0;
		private int currentRecord = 0;

		private string styleTitle = "fontFamily:Arial;fontSize:14;";
		private string styleSimple = "fontFamily:Arial;fontSize:12";
		private string styleData = "fontFamily:Arial;fontSize:12;fontStyle:bold";

		public override void PrintPage( PrintPageEventArgs e )
		{
			float y = page.Top;
			float h = 0.25f;

			if( currentPage_ == 1 )
			{
				currentClient = 0;
			}

			if( currentClient < clients_.Count)
			{
				ClientOld client = clients_[currentClient];

				RepTable.Table t = new RepTable.Table();
				t.Location = new PointF( page.Left, y+0.1f );
				t.Width = page.Width;
				t.margin = 0;

				RectangleF r;

				// Blank rows push the title down the page.
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				t.Add( 0, "Schedule changes", styleTitle + ";align:center" );
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );
				Table tt = t.AddTable( 0, 1, 1 );
				tt.Width = t.Width*0.8F;
				tt.Add( 0, 0, client.FullName, styleData );
				tt = t.AddTable( 0, 1, 1 );
				tt.Width = t.Width;
				tt.Add( 0, 0, " ", "" );
				tt.Width = t.Width*0.8F;
				tt.bottomBorderWidth = 0.01F;
				t.Add( 0, " ", "" );
				tt = t.AddTable( 0, 2, 1 );
				tt.Width = t.Width*0.8F;
				tt.Add( 0, 0, "First visit to ADH service is scheduled for", styleSimple );
				tt.Add( 1, 0, "      ", styleSimple );
				tt.Columns[0].AdjustWidthByCell( 0, e.Graphics );
				tt.GetCell( 1, 0 ).bottomBorderWidth = 0.01F;
				t.Add( 0, " ", "" );
				t.Add( 0, " ", "" );

				List<List<string>> lines = new List<List<string>>();
				lines.Add( new List<string>( new string[]
					{ "", "Date", "Frequency", " ",
					  "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"
					} ) );
				int rowNumber = 0;
				// Builds a header plus 20 data rows numbered from 1.
				while( lines.Count < 21 )
				{
					rowNumber++;
					List<string> r1 = new List<string>();
					r1.Add( rowNumber.ToString() );
					r1.AddRange( new string[]{" ", " ", " x Week", " ", " ", " ", " ", " ", " ", " "} );
					lines.Add( r1 );
				}

				tt = t.AddTable( 0, 11, lines.Count );
				tt.Width = t.Width;
				tt.outerBorderWidth = 0.01F;
				for( int lc = 0; lc < lines.Count; lc++ )
				{
					for( int l = 0; l < tt.Columns.Count; l++ )
					{
						// The header has no cell at column 3, because the Frequency header in
						// column 2 is spanned over it below.
						if( lc == 0 && l == 3 )
						{
							continue;
						}
						string st = styleSimple;
						if( lc == 0 ) st += ";align:center";
						else if( lc > 0 && l != 3 && l != 0 )
						{
							st = styleData;
							if( l == 1 )
							{
								st += ";fontStyle:bold;align:right";
							}
							else if( l == 2 )
							{
								st += ";align:right";
							}
							else if( l > 3 )
								st += ";align:center";
						}
						tt.Add( l, lc, lines[lc][l], st );
						// Date and frequency cells in data rows get only a bottom line to write
						// on; every other cell is fully outlined.
						if( lc > 0 && (l == 2 || l == 3) )
							tt.GetCell( l, lc ).bottomBorderWidth = 0.01F;
						else
							tt.GetCell( l, lc ).outerBorderWidth = 0.01F;
						// Only the number, date and frequency columns are widened to fit their
						// widest text.
						if( l == 1 || l == 3 || l == 0 || l == 2 )
							tt.Columns[l].AdjustWidthByCell( lc, e.Graphics );
					}
					tt.Rows[lc].Height = h;
				}
				tt.GetCell( 2, 0 ).ColSpan = 2;

				t.Print( e.Graphics, out r );
			}
			// Requests another page only while more than one client remains from the current one:
			// with 3 clients, the pages print clients 0, 1 and 2 and then stop.
			if( clients_.Count - currentClient > 1 )
			{
				currentClient++;
				e.HasMorePages = true;
			}
		}
	}
}
