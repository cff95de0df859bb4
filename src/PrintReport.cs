/*
 * Drives System.Drawing printing for reports. A PrintDocument shared by a print dialog and a
 * preview dialog raises BeginPrint, PrintPage and EndPrint, and each page ends up in the virtual
 * PrintPage(e) that subclasses override. Depending on flags, a page is drawn straight to the
 * printer, rendered to a bitmap kept for a PDF save dialog, collected as a JPEG saved after the
 * last page, or drawn to a bitmap and turned upside down. BeginPrint resets counters and print
 * records. EndPrint, outside preview, writes the records to the database one transaction each.
 * Helpers measure and draw styled strings, checkboxes, company headers and a review footer.
 * ReportFilter keeps references to form controls and reads their values when asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using static Sql;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing.Imaging;
using TELBELIA.Report.PrintService.Common;

public class PrintReport: IReportWithFilter
{       
    /// <summary>
    /// Style strings are semicolon-separated key:value pairs parsed by LineString.
    /// </summary>
    protected const string SHStyle_Title = "fontFamily:Arial;fontSize:18;fontStyle:bold";
    protected const string SHStyle_Address = "fontFamily:Arial;fontSize:14;fontStyle:bold";
    protected const string SHPlain_Title = "fontFamily:Arial;fontSize:14;fontStyle:bold";
    protected const string SHPlain_Address = "fontFamily:Arial;fontSize:11;fontStyle:bold";
    /// <summary>
    /// Subclasses override this to load data before printing; the parameterless overload supplies
    /// the connection from CMN.Adapt.Open.
    /// </summary>
    public virtual bool PreloadData(System.Data.IDbConnection conn) { return true;  }
    public bool PreloadData() { return PreloadData(CMN.Adapt.Open); }
	/// <summary>
	/// Resolution handed to PdfService.SaveWithDialog together with the page images.
	/// </summary>
	public int DPI = 72;
	/// <summary>
	/// Takes its starting value from PdfService.SaveReportsToPdf when the report object is created.
	/// </summary>
	public bool PrintToPdf = PdfService.SaveReportsToPdf;
	/// <summary>
	/// Page bitmaps for PDF output; cleared on page 1 of each non-preview PDF run.
	/// </summary>
	private List<Image> pageImages_ = new List<Image>();
	public bool PrintToImage = false;
    /// <summary>
    /// Together with ImageSavePath, these decide where JPEG pages go. If either is null on page 1,
    /// a save dialog fills both in, and they keep those values for later runs.
    /// </summary>
    public string ImagePrefixe = null;
    public string ImageSavePath = null;
    ReportFilter filter_ = new ReportFilter();
    public ReportFilter Filter { 
        get { return filter_; } 
        set { filter_ = value; }
    }
    protected string name_ = "";
    /// <summary>
    /// Reset in BeginPrint. currentPage_ is increased at the start of each PrintPage, so the first
    /// page is 1, which is the numbering RotatedPages uses.
    /// </summary>
    protected int currentPage_ = 0;
    protected int currentRow_ = 0;
    protected float currentY = 0;
    protected float currentX = 0;
    public string Name { get { return name_; } }    
    protected PrintDocument doc_ = new PrintDocument();
    protected PrintPreviewDialog preview_ = new PrintPreviewDialog();
    protected PrintDialog dialog_ = new PrintDialog();
    public bool Landscape { 
        get { return doc_.DefaultPageSettings.Landscape; }     
        set { doc_.DefaultPageSettings.Landscape = value; }    
    }
    BaseObject<PrintRecord>.List_t printRecords_ = new BaseObject<PrintRecord>.List_t();
    /// <summary>
    /// Page numbers (from 1) that are printed turned by 180 degrees. This applies only in real
    /// printing, and only when neither PDF nor image mode is on.
    /// </summary>
    public List<int> RotatedPages = new List<int>();
    List<Bitmap> images_ = new List<Bitmap>();
    /// <summary>
    /// Margin bounds in inches, recomputed on each page and used by the header and footer helpers.
    /// </summary>
    protected RectangleF page = new RectangleF();
    /// <summary>
    /// Vertical spacing in inches used by PrintStandartHeader.
    /// </summary>
    private float dy = 0.2f;
    public bool ExternalExport = false;
    public PrintReport(): this("") { }
    /// <summary>
    /// The dialog and the preview share the one PrintDocument, so both raise the same event
    /// handlers. Margins of 50 hundredths of an inch give half an inch on each side.
    /// </summary>
    public PrintReport(string name)
    {
        name_ = name;
        dialog_.Document = doc_;
        preview_.Document = doc_;
        doc_.PrintPage += new PrintPageEventHandler(doc__PrintPage);
        doc_.BeginPrint += new PrintEventHandler(doc__BeginPrint);
        doc_.EndPrint += new PrintEventHandler(doc__EndPrint);
        dialog_.PrinterSettings.PrintToFile = false;   
        doc_.DefaultPageSettings.Margins.Left = 50;
        doc_.DefaultPageSettings.Margins.Top = 50;
        doc_.DefaultPageSettings.Margins.Right = 50;
        doc_.DefaultPageSettings.Margins.Bottom = 50;
    }
    /// <summary>
    /// Records gathered while pages print; doc__EndPrint stores them after a real print.
    /// </summary>
    protected void AddPrintRecord(string type, uint printId, string printCode)
    {
        printRecords_.Add(new PrintRecord(type, printId, printCode)); 
    }
    protected void AddPrintRecord(string type, uint printId)
    {
        AddPrintRecord(type, printId,"");
    }
    public BaseObject<PrintRecord>.List_t PrintRecords {
        get { return printRecords_; }
    }
    public virtual void BeforeEndPrint()
    {
    }
    /// <summary>
    /// In preview nothing is stored, so previewing a report creates no print records.
    /// </summary>
    void doc__EndPrint(object sender, PrintEventArgs e)
    {
        if (!doc_.PrintController.IsPreview)
        {
            BeforeEndPrint();
            var Recs = this.PrintRecords;
            if (Recs.Count > 0)
            {
                // One connection serves all records. Each record gets its own transaction, so a
                // failing record is rolled back and its message shown while the others still
                // commit. Records with an empty type, or with both a zero id and an empty code,
                // are skipped.
                var conn = CMN.Adapt.Open;
                var msg = "";
                foreach (var rec in Recs)
                    if (rec.Type.Length > 0 && (rec.PrintId > 0 || rec.PrintCode.Length > 0))
                    {
                        var trans = CMN.DB.BeginTransaction(conn);
                        if (rec.Create(conn, trans, ref msg))
                        {
                            trans.Commit();
                        }
                        else
                        {
                            trans.Rollback();
                            MessageBox.Show(msg);
                        }
                    }
            }
        }
			// In PDF mode, the images collected by doc__PrintPage go to the save dialog when at
			// least one page was rendered, and the event is then marked as cancelled.
			if(this.PrintToPdf &&!doc_.PrintController.IsPreview)
			{
				if(this.pageImages_.Any()) {
					PdfService.SaveWithDialog(this.pageImages_, this.Name, this.DPI, true);
				}
				e.Cancel = true;
			}
    }
    void doc__BeginPrint(object sender, PrintEventArgs e)
    {
        // Resetting here restarts page numbering for every run, so printing after a preview counts
        // from page 1 again.
        currentPage_ = 0;
        currentRow_ = 0;
        printRecords_.Clear();
    }

    void doc__PrintPage(object sender, PrintPageEventArgs e)
    {
        currentPage_++;
        var g = e.Graphics;
        g.PageUnit = GraphicsUnit.Inch;
        // MarginBounds are in hundredths of an inch, and PageUnit is now Inch, so each value is
        // divided by 100; a left margin of 50 becomes 0.5.
        page = new RectangleF(e.MarginBounds.Left / 100f, e.MarginBounds.Top / 100f, e.MarginBounds.Width / 100f, e.MarginBounds.Height / 100f);

        // The branches are checked in order: PDF beats image export, which beats rotation. Preview
        // always falls through to the plain PrintPage(e).
        if(this.PrintToPdf && !doc_.PrintController.IsPreview) {
            
            if(currentPage_ == 1) pageImages_.Clear();
            bool turn = e.PageSettings.Landscape && e.PageBounds.Width < e.PageBounds.Height; // mono does not turn PageBounds
            // When landscape is requested but the bounds are still portrait, width and height are
            // swapped; for example, 850 x 1100 becomes an 1100 x 850 bitmap.
            var pageImage = new Bitmap(
                        turn ? e.PageBounds.Height : e.PageBounds.Width,
                        turn ? e.PageBounds.Width : e.PageBounds.Height,
                        e.Graphics);
            // PageBounds are in hundredths of an inch. At 100 dpi one pixel is one hundredth, so
            // 850 pixels measure 8.5 inches and drawing in inches lines up with the page.
            pageImage.SetResolution(100, 100);
            var pg = Graphics.FromImage(pageImage);
            pg.PageUnit = GraphicsUnit.Inch;
            pg.Clear(Color.White);
            // This overload wraps pg in new event args and copies HasMorePages back, so paging
            // continues while the pages go to bitmaps.
            PrintPage(e, pg);
            pg.Save();
            pg.Dispose();
            pageImages_.Add(pageImage);
        }
       else if (PrintToImage &&!doc_.PrintController.IsPreview)
        {
            if(currentPage_ == 1) {
                images_.Clear();
            }
            // The dialog is shown only on page 1. If the user cancels it, path and prefix stay
            // null and no page images are kept for this run.
            if (currentPage_ == 1 && (ImageSavePath == null || ImagePrefixe == null))
            {
                var save = new SaveFileDialog();
                save.Filter = "JPEG Images | *.jpg";
                if (save.ShowDialog() == DialogResult.OK)
                {
                    var fi = new FileInfo(save.FileName);
                    ImageSavePath = fi.Directory.FullName;
                    // The prefix is the chosen file name with ".jpg" removed; the page suffix and
                    // the extension are added back when saving.
                    ImagePrefixe = fi.Name.Replace(".jpg","");
                }
            }
            if (ImageSavePath != null && ImagePrefixe != null)
            {
                Bitmap currentPage = new Bitmap(
                                e.PageBounds.Width,
                                e.PageBounds.Height,
                                e.Graphics);
                currentPage.SetResolution(100, 100);
                Graphics pg = Graphics.FromImage(currentPage);
                pg.PageUnit = GraphicsUnit.Inch;
                pg.Clear(Color.White);
                PrintPage(e, pg);
                pg.Dispose();
                images_.Add(currentPage);
            }
        }
        else if (RotatedPages.Contains(currentPage_) && !doc_.PrintController.IsPreview)
        {
            // Draws the page onto an offscreen bitmap, turns the bitmap by 180 degrees, and draws
            // it back onto the printer graphics.
            Bitmap currentPage = new Bitmap(
                            e.PageBounds.Width,
                            e.PageBounds.Height,
                            e.Graphics);
            currentPage.SetResolution(100, 100);
            Graphics pg = Graphics.FromImage(currentPage);
            pg.PageUnit = GraphicsUnit.Inch;
            pg.Clear(Color.White);
            PrintPage(e, pg);
            currentPage.RotateFlip(RotateFlipType.Rotate180FlipNone);
            // Target size in inches, matching the Inch page unit: 850 pixels / 100 dpi = 8.5
            // inches. The source rectangle takes the whole bitmap in pixels.
            var imageRect = new RectangleF(
                0,
                0,
                currentPage.Width / currentPage.HorizontalResolution,
                currentPage.Height / currentPage.VerticalResolution);
            var imgSourceTo = new RectangleF(0, 0, currentPage.Width, currentPage.Height);
            e.Graphics.DrawImage(currentPage, imageRect, imgSourceTo, GraphicsUnit.Pixel);
            e.Graphics.Flush();            
            pg.Dispose();
            currentPage.Dispose();
        }
        else
        {
            // Normal path: the subclass draws directly onto the printer or preview graphics.
            PrintPage(e);         
        }
        // After the last page, images are written into ImageSavePath. A single page is saved as
        // prefix.jpg; several pages become prefix_page_1.jpg, prefix_page_2.jpg and so on.
        if (!e.HasMorePages && PrintToImage && !doc_.PrintController.IsPreview)
        {
            if (images_.Count > 0)
            {
                for (int k = 0; k < images_.Count; k++)
                {
                    images_[k].Save(ImageSavePath + "\\" + ImagePrefixe + (images_.Count == 1 ? "" : "_page_" + (k + 1)) + ".jpg", ImageFormat.Jpeg);
                }
            }
        }
    }
    /// <summary>
    /// Measures the text from a point origin with no layout width, so it gives the unwrapped size,
    /// in the graphics' current page unit (inches during printing).
    /// </summary>
    public SizeF GetSize(PrintPageEventArgs e, string text, string style)
    {
        LineString ls = new LineString(text, style);
        StringFormat sf = new StringFormat();
        using (Font font = ls.Font)
            return e.Graphics.MeasureString(ls.Text, font, new PointF(), sf);
    }
    /// <summary>
    /// Draws as well as measures, using the full overload with onlysize false.
    /// </summary>
    public virtual void PrintString(
        PrintPageEventArgs e, string text, string style, RectangleF rect, ref SizeF size)
    {
        PrintString(e, text, style, rect, ref size, false);
    }
    /// <summary>
    /// Centers the mark and text within rect: x = left + (rect.Width - content width) / 2. For a
    /// 4-inch rect and 1 inch of content, x is left + 1.5. PrintCheckBox then sets realRect's size
    /// again, based on the width of "V".
    /// </summary>
    public void PrintCentralCheckBox(PrintPageEventArgs e,
        bool check, string text, string style,
        RectangleF rect, 
        ref RectangleF realRect, bool onlySize, Pen pen)
    {
        string st = style + ";fontStyle:bold"; 
        SizeF chsize = GetSize(e, "X", st);
        SizeF tsize = GetSize(e, text, style);
        realRect.Size = new SizeF(chsize.Width + tsize.Width, tsize.Height);

        float x = rect.Left + (rect.Width - realRect.Width) / 2;
        PrintCheckBox(e, x, check, text, style, rect, ref realRect, onlySize, pen);
    }
    /// <summary>
    /// A checked box prints a bold "V" inside a square whose side is the text height; an unchecked
    /// box prints "_" in the plain style. The label starts one text height right of x. Only
    /// realRect's size is set, never its location. With onlySize nothing is drawn.
    /// </summary>
    public void PrintCheckBox(PrintPageEventArgs e, float x, 
        bool check, string text, string style,
        RectangleF rect
                , ref RectangleF realRect, bool onlySize, Pen pen)
    {
        string st = style + ";fontStyle:bold";
        SizeF chsize = GetSize(e, "V", st);
        SizeF tsize = GetSize(e, text, style);
        realRect.Size = new SizeF(chsize.Width + tsize.Width, tsize.Height);
        if (!onlySize)
        {
            string chh = check ? "V" : "_";
            SizeF chress = new SizeF();
            PrintString(e, chh, check ? st : style,
                new RectangleF(x, rect.Y, chsize.Width, chsize.Height), ref chress);
            if (check)
            {
                e.Graphics.DrawRectangle(pen, x, rect.Y, chsize.Height, chsize.Height);
            }
            PrintString(e, text, style,
                new RectangleF(x + chsize.Height, rect.Y, rect.Width, rect.Height), ref chress);
        }
    }
    public void PrintNearCheckBox(PrintPageEventArgs e,
        bool check, string text, string style,
        RectangleF rect, ref RectangleF realRect, bool onlySize, Pen pen)
    {
        // Places the mark at the rect's left edge.
        PrintCheckBox(e, rect.Left, check, text, style, rect, ref realRect, onlySize, pen);
    }
    /// <summary>
    /// The "align" key picks far, near or center alignment; any other value leaves the default.
    /// Size is measured within rect.Size, so wrapped height counts. onlysize lets callers measure
    /// without drawing. The font is disposed after use.
    /// </summary>
    public virtual void PrintString(
        PrintPageEventArgs e, string text, string style, RectangleF rect, ref SizeF size, bool onlysize)
    {
        LineString ls = new LineString(text, style);
        StringFormat sf = new StringFormat();
        if (ls.Has("align"))
        {
            switch (ls.getString("align"))
            {
                case "far" :
                    sf.Alignment = StringAlignment.Far;
                    break;
                case "near" :
                    sf.Alignment = StringAlignment.Near;
                    break;
                case "center" :
                    sf.Alignment = StringAlignment.Center;
                    break;
            }
        }
        PointF pt = new PointF(rect.X, rect.Y);
        using (Font font = ls.Font)
        {
            size = e.Graphics.MeasureString(ls.Text, font, rect.Size, sf);
            if (!onlysize)
            {
                e.Graphics.DrawString(ls.Text, font, ls.DrawBrush, rect, sf);
            }
        }
    }
    /// <summary>
    /// Hook for subclasses; the base draws nothing and leaves HasMorePages false, so a report that
    /// does not override it prints one blank page.
    /// </summary>
    public virtual void PrintPage(PrintPageEventArgs e)
    {
    }
    public virtual void PrintPage(PrintPageEventArgs e, Graphics g)
    {
        // New event args carry the offscreen graphics with the real bounds, so subclass code is
        // the same for printer and bitmap output.
        var pe = new PrintPageEventArgs(g, e.MarginBounds, e.PageBounds, e.PageSettings);
        PrintPage(pe);
        e.HasMorePages = pe.HasMorePages;
    }
	/// <summary>
	/// Adds one row holding a column of three lines: company name, full address, and phone with
	/// fax.
	/// </summary>
	public void AddStandartHeader(PrintPageEventArgs e, BaseElement main)
	{
		var row = new RowElement();
		var col = new ColumnElement();
		main.Add(row); row.Add(col);
		col.Add(Company.Name, SHStyle_Title);
		col.Add(string.Format("{0} {1}, {2} {3}", Company.Address, Company.City, Company.State, Company.Zip), SHStyle_Address);
		col.Add(string.Format("Phone: {0}, Fax: {1}", Company.Phone, Company.Fax), SHStyle_Address);
	}
	/// <summary>
	/// Lays out the plain header as a full-width table 0.1 inch below y, prints it, and moves y to
	/// the bottom of what was printed so the caller continues below.
	/// </summary>
	public void PrintPlainHeader(PrintPageEventArgs e, ref float y)
	{
		RepTable.Table tb = new RepTable.Table();
		tb.Location = new PointF(this.page.Left, y + .1f);
		tb.Width = this.page.Width;
		tb.margin = 0f;
		RectangleF rf = new RectangleF();
		PlainHeader(tb);
		tb.Print(e.Graphics, ref rf);
		y = rf.Bottom;
	}
    public void PlainHeader(RepTable.Table main)
    {
        PlainHeader(main, "fontName:Arial;fontSize:14;fontStyle:bold,italic", "fontName:Arial;fontSize:12;fontStyle:bold,italic");
    }
    /// <summary>
    /// Writes three centered lines: the company name in upper case, the address with city, state
    /// and zip, and phone with fax.
    /// </summary>
    public void PlainHeader(RepTable.Table main
      ,string st1,string st2
      )
    {
        string s1 = Company.Address;
        string s2 = string.Format("{0}, {1} {2}", Company.City, Company.State, Company.Zip);
        string s3 = string.Format("Phone: {0}", Company.Phone);
        string s4 = string.Format("Fax: {0}", Company.Fax);
        main.Add(0, Company.Name.ToUpper(), st1 + ";align:center");
        main.Add(0, s1 + " " + s2, st2 + ";align:center");
        main.Add(0, s3 + " " + s4, st2 + ";align:center");
    }
	/// <summary>
	/// Prints four address and phone lines right-aligned in a block as wide as the widest line, and
	/// the company name at the left in width page.Width - 1.2 * hsize.
	/// </summary>
	public void PrintStandartHeader(PrintPageEventArgs e, ref float y)
	{
		var size = new SizeF();

		string s1 = Company.Address;
		string s2 = string.Format("{0}, {1} {2}", Company.City, Company.State, Company.Zip);
		string s3 = string.Format("Phone: {0}", Company.Phone);
		string s4 = string.Format("Fax: {0}", Company.Fax);
		string[] msg = new string[] { s1, s2, s3, s4 };
		var hsize = 0f;
		for (int i = 0; i < 4; i++)
		{
			var tsz = this.GetSize(e, msg[i], "fontFamily:Arial;fontSize:14;fontStyle:bold");
			if (tsz.Width > hsize) hsize = tsz.Width;
		}
		float yy = y;
		for (int i = 0; i < 4; i++)
		{
			this.PrintString(e, msg[i], "fontFamily:Arial;fontSize:14;fontStyle:bold",
				new RectangleF(this.page.Width + this.page.Left - hsize, yy, hsize, this.page.Height),
				ref size);
			// Lines are spaced by their measured height plus a quarter of dy; for four 0.25-inch
			// lines yy ends at y + 4 * (0.25 + 0.05) = y + 1.2.
			yy += size.Height + this.dy / 4;
		}
		this.PrintString(e, Company.Name, SHStyle_Title,
			new RectangleF(this.page.Left, y, (float)(this.page.Width - hsize * 1.2), this.page.Height), ref size);
		// y moves to the lower of the address block and the name plus dy; with a 0.4-inch name, y
		// + 0.6 is less than y + 1.2, so y + 1.2 is used.
		y = (yy > size.Height + y + this.dy) ? yy : size.Height + y + this.dy;
	}
	/// <summary>
	/// Shows the shared preview dialog maximized; previewing runs the same print events, with
	/// preview checks skipping records and exports.
	/// </summary>
	public void Preview()
	{
		this.preview_.WindowState = FormWindowState.Maximized;
		Document.ShowPreview(this.preview_);
	}
	/// <summary>
	/// Draws four underscores 0.1 inch above the bottom margin, each a fifth of the page width long
	/// and starting every quarter width; on a 7.5-inch page they are 1.5 inches long, every 1.875
	/// inches. The title column sits just above them, raised by its measured height.
	/// </summary>
	public void PrintReviewFooter(PrintPageEventArgs e,
	  string style,
	  Pen pen,
	  ref RectangleF rf)
	{
		ColumnElement col = new ColumnElement();
		col.Add("INFORMATION  UPDATES / REVIEWS:", style + ";align:center");
		col.Add(" ");
		float w = this.page.Width / 5;
		float dw = this.page.Width / 4;
		float y = this.page.Top + this.page.Height - 0.1f;
		for (int i = 0; i < 4; i++)
		{
			e.Graphics.DrawLine(pen, this.page.Left + i * dw, y, this.page.Left + i * dw + w, y);
		}
		y -= col.HintSize(e.Graphics, page.Size).Height;
		col.Print(e.Graphics, new RectangleF(this.page.Left, y, this.page.Width, this.page.Height - y), ref rf);
	}

    // IReportWithFilter implementation
    public bool IsExternalExport => this.ExternalExport;
    /// <summary>
    /// Export does nothing by default; subclasses override it.
    /// </summary>
    public virtual void Export() { }

}
/// <summary>
/// Keeps references to the form controls that pick the database, clients, groups and dates. Its
/// getters read those controls' current values each time they are called.
/// </summary>
public class ReportFilter
{
    public enum ClientDepend {None, Selected}
    public enum ProgramDepend {None, Single, Several}
    public enum TimeDepend {None, Day, Month, Interval}
    TextBox teDatabase = null;
    ClientDepend clientsFilter = ClientDepend.None;
    ProgramDepend programs_ = ProgramDepend.None;
    FlowLayoutPanel groups_ = null;
    ListBox clients_ = null;
    TimeDepend interval_ = TimeDepend.None;
    DateTimePicker TimeDay = null;
    DateTimePicker TimeMonth = null;
    DateTimePicker TimeIntervalFrom = null;
    DateTimePicker TimeIntervalTo = null;
    public ReportFilter()  {}
    
    public void SetDatabaseDepend(TextBox te)
    {
        teDatabase = te;
    } 
    public string GetDatabaseDepend
    {
        get
        {
            return teDatabase == null ? null : teDatabase.Text;
        }
    }
    public ProgramDepend GetProgramDepend
    {
        get
        {
            return programs_;
        }
    } 

    public ClientDepend GetClientDepend
    {
        get
        {
            return clientsFilter;
        }
    }
    /// <summary>
    /// Setting the list also switches the filter to ClientDepend.Selected.
    /// </summary>
    public void SetClientDepend(ListBox clients)
    {
        clients_ = clients;
        clientsFilter = ClientDepend.Selected;                
    }
    /// <summary>
    /// Returns every item in the list box, not just the highlighted ones, skipping nulls. The
    /// foreach cast means each item must be a ClientOld.
    /// </summary>
    public BaseObject<ClientOld>.List_t SelectedClients
    {
        get
        {
            var clients = new BaseObject<ClientOld>.List_t();
            if (clients_ != null)
            {
                foreach (ClientOld cl in clients_.Items)
                    if (cl != null)
                    {
                        clients.Add(cl);
                    }
            }
            return clients;
        }
    }
    public void SetGroupDepend(FlowLayoutPanel gr)
    {
        groups_ = gr;
    }
    public bool GroupDepend
    {
        get
        {
            return groups_ != null;
        }
    }
    /// <summary>
    /// Collects the Tag of every checked box; each control in the panel is cast to CheckBox and
    /// each Tag is unboxed to uint.
    /// </summary>
    public uint[] Groups
    {
        get
        {
            var groups = new List<uint>();
            if (groups_ != null)
            {
                foreach (CheckBox cb in groups_.Controls)
                {
                    if (cb.Checked) groups.Add((uint)cb.Tag);
                }                
            }
            return groups.ToArray();
        }
    }
    public TimeDepend GetTimeDepend
    {
        get
        {
            return interval_;
        }
    }
    /// <summary>
    /// Only Day and Month are handled; any other value leaves the filter unchanged.
    /// </summary>
    public void SetTimeDepend(TimeDepend td, DateTimePicker dtp)
    {
        switch (td)
        {
            case TimeDepend.Day :
                TimeDay = dtp;
                interval_ = td;
                break;
            case TimeDepend.Month :
                TimeMonth = dtp;
                interval_ = td;
                break;
        }
    }
    /// <summary>
    /// An interval needs both pickers; each date getter returns null when its picker was never set.
    /// </summary>
    public void SetTimeDepend(DateTimePicker from, DateTimePicker to)
    {
        TimeIntervalFrom = from;
        TimeIntervalTo = to;
        interval_ = TimeDepend.Interval;
    }
    /// <summary>
    /// Drops the time of day from the picker's value.
    /// </summary>
    public DTime Day
    {
        get
        {
            return TimeDay == null ? null : new DTime(TimeDay.Value.Date);
        }
    }
    public DTime Month
    {
        get
        {
            if (TimeMonth == null) return null;
            var date = TimeMonth.Value.Date;
            // Moves the picked date back to the first of its month, in the same way DailyReport
            // does.
            date = date.AddDays(1 - date.Day);
            return new DTime(date);
        }
    }
    public DTime DateFrom
    {
        get
        {
            return TimeIntervalFrom == null ? null : new DTime(TimeIntervalFrom.Value.Date);
        }
    }
    public DTime DateTo
    {
        get
        {
            return TimeIntervalTo == null ? null : new DTime(TimeIntervalTo.Value.Date);
        }
    }
}
