// Stand-in for iText 7 (outside PDF library, not served here): iText.Layout.Document and Canvas, the layout of a PDF.
using System.Collections.Generic;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharpCore.Drawing;

namespace iText.Layout
{
    /// <summary>The flowing content of a PDF: paragraphs and tables, in order, in one font.</summary>
    public class Document
    {
        private readonly PdfDocument _pdfDocument;

        internal readonly List<object> Blocks = new List<object>();

        public Document(PdfDocument pdfDoc) : this(pdfDoc, null)
        {
        }

        public Document(PdfDocument pdfDoc, PageSize pageSize)
        {
            _pdfDocument = pdfDoc;
            PageSize = pageSize;
            pdfDoc.Layout = this;
        }

        /// <summary>Page size asked for here (null: the PDF's first page size).</summary>
        internal PageSize PageSize { get; }
        internal PdfFont Font { get; private set; }
        internal float FontSize { get; private set; } = 12;

        public Document SetFont(PdfFont font)
        {
            Font = font;
            return this;
        }

        public Document SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }

        public Document Add(Paragraph element)
        {
            Blocks.Add(element);
            return this;
        }

        public Document Add(Table element)
        {
            Blocks.Add(element);
            return this;
        }

        /// <summary>Lays the content out and writes the PDF file.</summary>
        public void Close()
        {
            _pdfDocument.Close();
        }
    }

    /// <summary>Draws directly on one page, in PDF coordinates (points, origin bottom left).</summary>
    public class Canvas
    {
        private readonly PdfPage _page;
        private XGraphics _graphics;

        public Canvas(PdfPage page, Rectangle rootArea)
        {
            _page = page;
        }

        public Canvas ShowTextAligned(string text, float x, float y, TextAlignment textAlign)
        {
            if (_graphics == null)
            {
                _graphics = XGraphics.FromPdfPage(_page.Page);
            }
            var font = new XFont(_page.FontFamily ?? FontStore.DefaultFamily, _page.FontSize, XFontStyle.Regular,
                new XPdfFontOptions(PdfSharpCore.Pdf.PdfFontEncoding.Unicode));
            var format = textAlign == TextAlignment.CENTER ? XStringFormats.BaseLineCenter
                : textAlign == TextAlignment.RIGHT ? XStringFormats.BaseLineRight
                : XStringFormats.BaseLineLeft;
            _graphics.DrawString(text, font, XBrushes.Black, new XPoint(x, _page.Page.Height.Point - y), format);
            return this;
        }

        public void Close()
        {
            _graphics?.Dispose();
            _graphics = null;
        }
    }
}
