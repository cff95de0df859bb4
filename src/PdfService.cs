// PdfService: writes printed report pages (page images) as a PDF file, one page per image.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

/// <summary>
/// Document's print handlers read SaveReportsToPdf: when it is set, the page images of a real print
/// (not a preview) are collected and handed to SaveWithDialog with disposePages true.
/// </summary>
public static class PdfService
{
    // the main window's "Print Reports to Pdf"
    public static bool SaveReportsToPdf = false;

    // asks where to save; dpi: the PDF's points per inch of the page images
    public static void SaveWithDialog(List<Image> pages, string name, int dpi, bool disposePages)
    {
        SaveFileDialog dialog = new SaveFileDialog();
        dialog.Filter = "PDF files (*.pdf)|*.pdf";
        dialog.DefaultExt = "pdf";
        dialog.FileName = name + ".pdf";
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                // A failure while writing only shows a message; the dialog and the pages are still
                // disposed below.
                Save(pages, dialog.FileName, dpi);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Can not save " + dialog.FileName + ": " + ex.Message);
            }
        }
        dialog.Dispose();
        // The pages are disposed whether the user saved, cancelled or the save failed, so a caller
        // passing true must not use the images afterwards.
        if (disposePages)
        {
            foreach (Image page in pages) page.Dispose();
        }
    }

    public static void Save(List<Image> pages, string path, int dpi)
    {
        PdfDocument pdf = new PdfDocument();
        // The PNG streams are kept in this list and disposed only after pdf.Save has written the
        // file.
        List<MemoryStream> streams = new List<MemoryStream>();
        foreach (Image image in pages)
        {
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Png);
            ms.Position = 0;
            streams.Add(ms);
            PdfPage page = pdf.AddPage();
            // Page size in points is pixels times dpi over the image's own resolution: a
            // 1700-pixel-wide image at 200 dpi with dpi 72 gives 1700 * 72 / 200 = 612 points,
            // which is 8.5 inches.
            page.Width = XUnit.FromPoint(image.Width * dpi / image.HorizontalResolution);
            page.Height = XUnit.FromPoint(image.Height * dpi / image.VerticalResolution);
            using (XGraphics gfx = XGraphics.FromPdfPage(page))
            using (XImage pageImage = XImage.FromStream(ms))
            {
                gfx.DrawImage(pageImage, 0, 0, page.Width.Point, page.Height.Point);
            }
        }
        pdf.Save(path);
        foreach (MemoryStream ms in streams) ms.Dispose();
    }
}
