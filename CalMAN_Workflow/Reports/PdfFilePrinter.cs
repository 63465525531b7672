/*
 * Turns fixed WPF documents into PDF files whose pages are pictures. PrintXpsToPdf opens the XPS
 * bytes as an in-memory package and registers it in PackageStore so that XpsDocument can resolve
 * it. It then walks the package's paginator. SaveFixedDocumentAsPDF walks a FixedDocument's
 * paginator directly. Both pass the pages to AddPage in order and save the PDF afterwards.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Xps.Packaging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace CalMAN_Workflow
{
    /// <summary>
    /// Writes an XPS document as a PDF file (with PDFsharp): each page is rendered at 192 dpi
    /// on white and placed as an image on a PDF page of the same size.
    /// </summary>
    public static class PdfFilePrinter
    {
        /// <summary>
        /// WPF units are 1/96 inch, so the pixel count is the unit count times 192/96. For example,
        /// 816 units (8.5 in) become 1632 pixels.
        /// </summary>
        private const double Dpi = 192;

        public static void PrintXpsToPdf(byte[] xpsData, string outputFileName, string title)
        {
            // A fresh GUID gives each call its own key in the process-wide PackageStore.
            var uri = new Uri("memorystream://" + Guid.NewGuid().ToString("N") + ".xps");
            using (var stream = new MemoryStream(xpsData))
            using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
            {
                PackageStore.AddPackage(uri, package);
                try
                {
                    using (var xps = new XpsDocument(package, CompressionOption.Normal, uri.AbsoluteUri))
                    using (var pdf = new PdfDocument())
                    {
                        pdf.Info.Title = title;
                        DocumentPaginator paginator = xps.GetFixedDocumentSequence().DocumentPaginator;
                        for (int i = 0; i < paginator.PageCount; i++)
                        {
                            AddPage(pdf, paginator.GetPage(i));
                        }
                        pdf.Save(outputFileName);
                    }
                }
                finally
                {
                    // Runs even when conversion throws, so the registration never outlives the
                    // package.
                    PackageStore.RemovePackage(uri);
                }
            }
        }

        /// <summary>
        /// Writes a fixed document (e.g. a child window's picture) as a PDF file.
        /// </summary>
        public static void SaveFixedDocumentAsPDF(FixedDocument document, string title, string outputFileName)
        {
            using (var pdf = new PdfDocument())
            {
                pdf.Info.Title = title;
                DocumentPaginator paginator = document.DocumentPaginator;
                for (int i = 0; i < paginator.PageCount; i++)
                {
                    AddPage(pdf, paginator.GetPage(i));
                }
                pdf.Save(outputFileName);
            }
        }

        private static void AddPage(PdfDocument pdf, DocumentPage page)
        {
            Size size = page.Size;
            // Ceiling rounds fractional sizes up, so the whole page fits in the bitmap.
            var bitmap = new RenderTargetBitmap((int)Math.Ceiling(size.Width * Dpi / 96), (int)Math.Ceiling(size.Height * Dpi / 96), Dpi, Dpi, PixelFormats.Pbgra32);
            var paper = new DrawingVisual();
            using (DrawingContext context = paper.RenderOpen())
            {
                // Areas the page leaves unpainted would stay transparent in the Pbgra32 bitmap;
                // this fill makes them white.
                context.DrawRectangle(Brushes.White, null, new Rect(size));
            }
            bitmap.Render(paper);
            bitmap.Render(page.Visual);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var png = new MemoryStream())
            {
                encoder.Save(png);
                // Rewinds after encoding so that XImage reads the PNG from its start.
                png.Position = 0;
                PdfPage pdfPage = pdf.AddPage();
                // Converts 1/96-inch units to points. For example, 816 units become 612 pt, the
                // same physical size.
                pdfPage.Width = XUnit.FromPresentation(size.Width);
                pdfPage.Height = XUnit.FromPresentation(size.Height);
                using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                using (XImage image = XImage.FromStream(png))
                {
                    // Stretches the bitmap over the whole page, so the 192 dpi picture lands at
                    // the page's true size.
                    graphics.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                }
            }
        }
    }
}
