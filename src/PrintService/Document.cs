// Document and Page of the document engine: a report's pages, their preview, printing and PDF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace TELBELIA.Report.PrintService.Common
{
    /// <summary>
    /// One report page; its whole content is one Table, which Paginate may split over several
    /// printed pages.
    /// </summary>
    public class Page
    {
        public Table Table = new Table();
    }

    /// <summary>
    /// Subclasses give Name and fill Pages in Create. Create runs only while Pages is still empty,
    /// both when a print document is made and again at BeginPrint, so a Preview followed by a Print
    /// builds the pages once.
    /// </summary>
    public abstract class Document
    {
        public abstract string Name { get; }
        public abstract void Create();

        public List<Page> Pages = new List<Page>();
        public bool Landscape = false;
        public Duplex Duplex = Duplex.Default;
        /// <summary>
        /// The resolution of the page images drawn in doc_PrintPage. Print bounds come in
        /// hundredths of an inch, so a length d becomes d * DPI / 100 pixels.
        /// </summary>
        const int DPI = 200;

        // a printed page: the part [From, To) of a page's table, in inches from its top
        class Slice
        {
            public Page Page;
            public float From, To;
        }

        /// <summary>
        /// Computed on the first PrintPage of a run and reset at BeginPrint, so a preview and a
        /// later print each paginate anew; printed_ is the index of the next slice to print.
        /// </summary>
        List<Slice> slices_ = null;
        int printed_ = 0;
        /// <summary>
        /// Page images kept for the PDF; SaveWithDialog disposes them and EndPrint then starts a
        /// new list.
        /// </summary>
        List<Image> pageImages_ = new List<Image>();

        public Page AddPage()
        {
            Page page = new Page();
            Pages.Add(page);
            return page;
        }

        public void Preview()
        {
            PrintPreviewDialog preview = new PrintPreviewDialog();
            preview.Document = CreatePrintDocument();
            preview.WindowState = FormWindowState.Maximized;
            ShowPreview(preview);
            preview.Dispose();
        }

        // shows the preview; its print button prints the document. Mono's button does nothing (a ToolBar;
        // .NET's is a ToolStrip) and its preview leaves its own controller on the document.
        public static void ShowPreview(PrintPreviewDialog preview)
        {
            bool print = false;
            foreach (Control c in preview.Controls)
            {
                ToolBar bar = c as ToolBar;
                if (bar == null) continue;
                bar.ButtonClick += delegate(object sender, ToolBarButtonClickEventArgs e)
                {
                    // Only the toolbar's first button, the print button, is handled. The flag is
                    // set and the dialog closed, so printing happens after ShowDialog returns.
                    if (bar.Buttons.IndexOf(e.Button) != 0) return;
                    print = true;
                    preview.Close();
                };
            }
            preview.ShowDialog();
            if (print)
            {
                // The preview's controller is replaced so that Print sends the pages to the
                // printer rather than to the preview.
                preview.Document.PrintController = new StandardPrintController();
                preview.Document.Print();
            }
        }

        public void Print()
        {
            CreatePrintDocument().Print();
        }

        PrintDocument CreatePrintDocument()
        {
            if (Pages.Count == 0) Create();
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = Name;
            doc.DefaultPageSettings.Landscape = Landscape;
            // Margins are in hundredths of an inch, so this is half an inch on each side.
            doc.DefaultPageSettings.Margins = new Margins(50, 50, 50, 50);
            // Duplex.Default leaves the printer's own duplex setting untouched.
            if (Duplex != Duplex.Default) doc.PrinterSettings.Duplex = Duplex;
            doc.BeginPrint += new PrintEventHandler(doc_BeginPrint);
            doc.PrintPage += new PrintPageEventHandler(doc_PrintPage);
            doc.EndPrint += new PrintEventHandler(doc_EndPrint);
            return doc;
        }

        void doc_BeginPrint(object sender, PrintEventArgs e)
        {
            if (Pages.Count == 0) Create();
            slices_ = null;
            printed_ = 0;
            pageImages_ = new List<Image>();
        }

        // each printed page is drawn on a page image first: mono's printer places text in points whatever the unit
        void doc_PrintPage(object sender, PrintPageEventArgs e)
        {
            PrintDocument doc = (PrintDocument)sender;
            // Dividing by 100 turns hundredths of an inch into inches, the unit that slices and
            // DrawSlice work in. Letter paper with 50 margins gives 750 / 100 = 7.5 inches of
            // width.
            RectangleF bounds = new RectangleF(e.MarginBounds.Left / 100f, e.MarginBounds.Top / 100f, e.MarginBounds.Width / 100f, e.MarginBounds.Height / 100f);
            if (slices_ == null) slices_ = Paginate(bounds.Width, bounds.Height);
            // A run that has nothing left to print stops here.
            if (printed_ >= slices_.Count)
            {
                e.HasMorePages = false;
                return;
            }
            // mono gives the page bounds of a landscape page unturned
            int width = e.PageBounds.Width, height = e.PageBounds.Height;
            if (e.PageSettings.Landscape && width < height)
            {
                width = e.PageBounds.Height;
                height = e.PageBounds.Width;
            }
            // Portrait Letter page bounds of 850 x 1100 give a 1700 x 2200 bitmap at 200 dpi.
            Bitmap image = new Bitmap(width * DPI / 100, height * DPI / 100);
            image.SetResolution(DPI, DPI);
            using (Graphics pg = Graphics.FromImage(image))
            {
                pg.Clear(Color.White);
                DrawSlice(pg, slices_[printed_], bounds);
            }
            // The target is in inches because PageUnit is set to Inch below; the rectangle, not
            // the image's resolution, fixes the drawn size.
            RectangleF target = new RectangleF(0f, 0f, width / 100f, height / 100f);
            if (doc.PrintController.IsPreview && width != e.PageBounds.Width)
            {
                // mono's preview page stays upright: the turned page is shown fitted to its width
                float k = e.PageBounds.Width / (float)width;
                // For a landscape Letter page in preview, width 1100 and PageBounds.Width 850 give
                // k ≈ 0.77, so the 11 x 8.5 inch image is shown 8.5 x about 6.57 inches.
                target = new RectangleF(0f, 0f, target.Width * k, target.Height * k);
            }
            e.Graphics.PageUnit = GraphicsUnit.Inch;
            e.Graphics.DrawImage(image, target);
            // Kept images stay alive until SaveWithDialog disposes them after EndPrint; preview
            // images are disposed at once.
            if (PdfService.SaveReportsToPdf && !doc.PrintController.IsPreview) pageImages_.Add(image);
            else image.Dispose();
            printed_++;
            e.HasMorePages = printed_ < slices_.Count;
        }

        void doc_EndPrint(object sender, PrintEventArgs e)
        {
            PrintDocument doc = (PrintDocument)sender;
            if (PdfService.SaveReportsToPdf && !doc.PrintController.IsPreview && pageImages_.Count > 0)
            {
                // With 72 dpi, one PDF point stands for 1/72 inch, so the pages come out at paper
                // size: 1700 pixels at 200 dpi become 612 points.
                PdfService.SaveWithDialog(pageImages_, Name, 72, true);
                pageImages_ = new List<Image>();
            }
        }

        // each page's rows go on printed pages; a row that does not fit goes on the next one
        List<Slice> Paginate(float width, float height)
        {
            List<Slice> list = new List<Slice>();
            foreach (Page page in Pages)
            {
                // Each page's table is laid out at the margin width before its height and its row
                // break positions are read.
                page.Table.Layout(width);
                float total = page.Table.LayoutHeight;
                List<float> breaks = new List<float>();
                page.Table.Breaks(0f, breaks);
                float from = 0f;
                do
                {
                    float to = from + height;
                    // When the rest does not fit, the slice ends at the latest break within the
                    // page height, or exactly at the page height if there is none. Height 10,
                    // breaks 3, 7 and 12, total 15: slices [0, 7) and [7, 15).
                    if (to < total)
                    {
                        float best = 0f;
                        foreach (float b in breaks)
                        {
                            // The 0.001 tolerance keeps a break at the current start from being
                            // taken again, which would give an empty slice, and lets a break a
                            // hair past the page bottom still count.
                            if (b > from + 0.001f && b <= to + 0.001f && b > best) best = b;
                        }
                        if (best > 0f) to = best;
                    }
                    else
                    {
                        to = total;
                    }
                    Slice slice = new Slice();
                    slice.Page = page;
                    slice.From = from;
                    slice.To = to;
                    list.Add(slice);
                    from = to;
                }
                while (from < total - 0.001f);
            }
            return list;
        }

        // on a page image, in inches through a world transform: mono measures and draws text in pixels whatever the unit
        static void DrawSlice(Graphics g, Slice slice, RectangleF bounds)
        {
            GraphicsState state = g.Save();
            g.PageUnit = GraphicsUnit.Pixel;
            // Pixel units scaled by the dpi make one world unit one inch: at 200 dpi, x = 1.5 maps
            // to pixel 300.
            g.ScaleTransform(g.DpiX, g.DpiY);
            Table table = slice.Page.Table;
            // The clip is the slice's height with a little slack above and below and 0.1 inch at
            // each side, so borders on the slice's edges stay visible.
            g.SetClip(new RectangleF(bounds.Left - 0.1f, bounds.Top - 0.006f, bounds.Width + 0.2f, slice.To - slice.From + 0.012f));
            // The table is moved up by From, so its part starting at From lands at the top margin
            // and the clip hides the rest.
            table.Draw(g, new RectangleF(bounds.Left, bounds.Top - slice.From, bounds.Width, table.LayoutHeight));
            table.CellStyle.Draw(g, new RectangleF(bounds.Left, bounds.Top - slice.From, bounds.Width, table.LayoutHeight));
            g.Restore(state);
        }
    }
}
