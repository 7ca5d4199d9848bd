// A plain stand-in for the FastReport report renderer, written for this project, with only what
// the project calls. The PDF itself is written by PDFsharp with the DejaVu Sans TrueType font
// (Debian package fonts-dejavu-core), which covers Turkish letters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace FastReport.Export.Pdf
{
    /// <summary>
    /// Unlike FastReport's PDFExport, which offers settings such as font embedding, this class has
    /// none: every PDF is drawn in DejaVu Sans at fixed sizes, one text line per row.
    /// </summary>
    public class PDFExport : IDisposable
    {
        private const double TitleSize = 14, TextSize = 10;

        static PDFExport()
        {
            // PDFsharp wants one resolver set once, before any font is used.
            GlobalFontSettings.FontResolver ??= DejaVuFontResolver.Instance;
        }

        internal void Write(List<List<Line>> pages, string title, Stream stream)
        {
            var unicode = new XPdfFontOptions(PdfFontEncoding.Unicode);
            var titleFont = new XFont(DejaVuFontResolver.Family, TitleSize, XFontStyleEx.Bold, unicode);
            var headerFont = new XFont(DejaVuFontResolver.Family, TextSize, XFontStyleEx.Bold, unicode);
            var rowFont = new XFont(DejaVuFontResolver.Family, TextSize, XFontStyleEx.Regular, unicode);
            double width = Report.PageWidth - 2 * Report.Margin;

            using var document = new PdfDocument();
            document.Info.Title = title;
            foreach (var lines in pages)
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(Report.PageWidth);
                page.Height = XUnit.FromPoint(Report.PageHeight);
                using var gfx = XGraphics.FromPdfPage(page);
                double y = Report.Margin;
                foreach (var line in lines)
                {
                    if (line.Kind == LineKind.Title)
                    {
                        gfx.DrawString(Fit(gfx, line.Cells[0], titleFont, width), titleFont, XBrushes.Black,
                            Report.Margin, y, XStringFormats.TopLeft);
                        y += Report.TitleHeight;
                        continue;
                    }
                    if (line.Kind == LineKind.Header && y > Report.Margin) y += Report.BandGap;
                    var font = line.Kind == LineKind.Header ? headerFont : rowFont;
                    double cell = width / Math.Max(1, line.Cells.Length);
                    for (int i = 0; i < line.Cells.Length; i++)
                        gfx.DrawString(Fit(gfx, line.Cells[i], font, cell - 4), font, XBrushes.Black,
                            Report.Margin + i * cell, y, XStringFormats.TopLeft);
                    if (line.Kind == LineKind.Header)
                        gfx.DrawLine(XPens.Gray, Report.Margin, y + Report.LineHeight - 1,
                            Report.Margin + width, y + Report.LineHeight - 1);
                    y += Report.LineHeight;
                }
            }
            document.Save(stream, false);
        }

        // Cuts text that is wider than its cell and marks the cut with an ellipsis.
        private static string Fit(XGraphics gfx, string text, XFont font, double max)
        {
            text = (text ?? "").Replace('\r', ' ').Replace('\n', ' ');
            if (gfx.MeasureString(text, font).Width <= max) return text;
            while (text.Length > 0 && gfx.MeasureString(text + "…", font).Width > max) text = text[..^1];
            return text + "…";
        }

        public void Dispose() { }
    }

    internal sealed class DejaVuFontResolver : IFontResolver
    {
        internal const string Family = "DejaVu Sans";
        internal static readonly DejaVuFontResolver Instance = new();
        private static readonly string[] Dirs =
            { "/usr/share/fonts/truetype/dejavu", "/usr/share/fonts/dejavu", "/usr/share/fonts/TTF" };

        // Every family maps to DejaVu Sans, which has the Turkish letters.
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            => new(bold ? "DejaVuSans-Bold" : "DejaVuSans");

        public byte[] GetFont(string faceName)
        {
            var path = Dirs.Select(d => Path.Combine(d, faceName + ".ttf")).FirstOrDefault(File.Exists);
            return path != null ? File.ReadAllBytes(path) : throw new FileNotFoundException(
                $"Font {faceName}.ttf not found; install the Debian package fonts-dejavu-core.");
        }
    }
}
