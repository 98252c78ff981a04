// Stand-in for the PdfSharp.Xps library, not that library: it reads the text of each fixed page
// of an XPS package and writes it, page by page and in place, into a PDF file with PDFsharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace PdfSharp.Xps.XpsModel
{
    public class XpsDocument
    {
        private XpsDocument(List<FixedPage> pages) { Pages = pages; }

        internal List<FixedPage> Pages { get; private set; }

        /// <summary>Reads the fixed pages of the package in the stream, in document order.</summary>
        public static XpsDocument Open(Stream stream)
        {
            stream.Position = 0;
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
            {
                var pages = new List<FixedPage>();
                foreach (string document in References(zip, "FixedDocumentSequence", "DocumentReference"))
                    foreach (string page in References(zip, document, "PageContent"))
                        pages.Add(FixedPage.Read(Load(zip, page)));
                return new XpsDocument(pages);
            }
        }

        /// <summary>
        /// Close does nothing in this stub, unlike PdfSharp.Xps, where it closes the package the
        /// document was read from.
        /// </summary>
        public void Close() { }

        private static XDocument Load(ZipArchive zip, string part)
        {
            ZipArchiveEntry entry = zip.Entries.FirstOrDefault(e => ("/" + e.FullName).Equals(part, StringComparison.OrdinalIgnoreCase))
                ?? zip.Entries.First(e => e.FullName.EndsWith(part.TrimStart('/'), StringComparison.OrdinalIgnoreCase));
            using (Stream s = entry.Open())
                return XDocument.Load(s);
        }

        /// <summary>The Source of each child element named childName, resolved against the part.</summary>
        private static IEnumerable<string> References(ZipArchive zip, string part, string childName)
        {
            if (part == "FixedDocumentSequence")
            {
                ZipArchiveEntry root = zip.Entries.FirstOrDefault(e => e.FullName.EndsWith(".fdseq", StringComparison.OrdinalIgnoreCase));
                if (root == null)
                    return zip.Entries.Where(e => e.FullName.EndsWith(".fdoc", StringComparison.OrdinalIgnoreCase)).Select(e => "/" + e.FullName).ToList();
                part = "/" + root.FullName;
            }
            string folder = part.Substring(0, part.LastIndexOf('/') + 1);
            return Load(zip, part).Descendants().Where(e => e.Name.LocalName == childName)
                .Select(e => (string)e.Attribute("Source"))
                .Select(s => s.StartsWith("/") ? s : folder + s).ToList();
        }
    }

    internal class FixedPage
    {
        internal double Width, Height;
        internal readonly List<Tuple<double, double, double, string>> Texts = new List<Tuple<double, double, double, string>>();

        internal static FixedPage Read(XDocument page)
        {
            XElement root = page.Root;
            var result = new FixedPage { Width = Number(root, "Width", 816), Height = Number(root, "Height", 1056) };
            foreach (XElement glyphs in root.Descendants().Where(e => e.Name.LocalName == "Glyphs"))
            {
                string text = (string)glyphs.Attribute("UnicodeString");
                if (string.IsNullOrEmpty(text)) continue;
                double x = Number(glyphs, "OriginX", 0), y = Number(glyphs, "OriginY", 0);
                // Offsets of the enclosing canvases' RenderTransform matrices.
                foreach (XElement parent in glyphs.AncestorsAndSelf())
                {
                    string transform = (string)parent.Attribute("RenderTransform");
                    if (string.IsNullOrEmpty(transform)) continue;
                    string[] m = transform.Split(',');
                    if (m.Length == 6)
                    {
                        x = x * Number(m[0]) + Number(m[4]);
                        y = y * Number(m[3]) + Number(m[5]);
                    }
                }
                result.Texts.Add(Tuple.Create(x, y, Number(glyphs, "FontRenderingEmSize", 12), text));
            }
            return result;
        }

        private static double Number(XElement e, string attribute, double fallback)
        {
            string value = (string)e.Attribute(attribute);
            return string.IsNullOrEmpty(value) ? fallback : Number(value);
        }

        private static double Number(string value) { return double.Parse(value, CultureInfo.InvariantCulture); }
    }
}

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>
        /// Writes the document to a PDF file; XPS units are 1/96 inch, PDF points 1/72 inch. With
        /// docIndex 0 every page is written.
        /// </summary>
        public static void Convert(XpsModel.XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            // docIndex is ignored here and the pages of every fixed document are written, unlike
            // PdfSharp.Xps, which converts only the fixed document at that index. Only the
            // UnicodeString text of Glyphs is drawn, in black and in one font, while paths and
            // images are left out.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            const double scale = 72.0 / 96.0;
            using (var pdf = new PdfDocument())
            {
                foreach (XpsModel.FixedPage page in xpsDocument.Pages)
                {
                    PdfPage pdfPage = pdf.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Width * scale);
                    pdfPage.Height = XUnit.FromPoint(page.Height * scale);
                    using (XGraphics gfx = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (Tuple<double, double, double, string> text in page.Texts)
                        {
                            var font = new XFont("Sans", Math.Max(1, text.Item3 * scale));
                            gfx.DrawString(text.Item4, font, XBrushes.Black, text.Item1 * scale, text.Item2 * scale);
                        }
                    }
                }
                if (pdf.PageCount == 0)
                    pdf.AddPage();
                pdf.Save(pdfFilename);
            }
        }

        /// <summary>Every face is the first regular TrueType font found on the system.</summary>
        private class SystemFontResolver : IFontResolver
        {
            private static readonly string[] Candidates =
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
                "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
                "/usr/share/fonts/TTF/DejaVuSans.ttf",
                "/usr/share/fonts/truetype/liberation/LiberationSans-Regular.ttf",
            };

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo("SystemSans");
            }

            public byte[] GetFont(string faceName)
            {
                string file = Candidates.FirstOrDefault(File.Exists);
                if (file == null)
                    throw new FileNotFoundException("No TrueType font found for the PDF.");
                return File.ReadAllBytes(file);
            }
        }
    }
}
