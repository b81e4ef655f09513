// Stand-in for iText 7 (outside PDF library, not served here): iText.Kernel.Pdf, the PDF file being written and its pages.
using System.Collections.Generic;
using iText.Kernel.Events;
using iText.Kernel.Geom;

namespace iText.Kernel.Pdf
{
    /// <summary>Where the PDF goes.</summary>
    public class PdfWriter
    {
        public PdfWriter(string filename)
        {
            FileName = filename;
        }

        internal string FileName { get; }
    }

    /// <summary>
    /// A PDF being written. Its layout Document is rendered and saved to the writer's file on Close,
    /// after the END_PAGE handlers have drawn on each page.
    /// </summary>
    public class PdfDocument
    {
        private readonly PdfWriter _writer;
        private readonly List<KeyValuePair<string, IEventHandler>> _handlers = new List<KeyValuePair<string, IEventHandler>>();
        private bool _closed;

        public PdfDocument(PdfWriter writer)
        {
            _writer = writer;
        }

        /// <summary>Size of the first page added; the default size of the layout.</summary>
        internal PageSize FirstPageSize { get; private set; }

        /// <summary>The layout document built on this PDF.</summary>
        internal iText.Layout.Document Layout { get; set; }

        public void AddEventHandler(string type, IEventHandler handler)
        {
            _handlers.Add(new KeyValuePair<string, IEventHandler>(type, handler));
        }

        /// <summary>Starts a page of the given size (the layout flows on from the first one).</summary>
        public void AddNewPage(PageSize pageSize)
        {
            if (FirstPageSize == null)
            {
                FirstPageSize = pageSize;
            }
        }

        public int GetPageNumber(PdfPage page)
        {
            return page.Number;
        }

        public void Close()
        {
            if (_closed)
            {
                return;
            }
            _closed = true;

            var pdf = iText.Layout.MigraDocRenderer.Render(Layout, FirstPageSize ?? PageSize.A4);
            for (int i = 0; i < pdf.PageCount; i++)
            {
                var page = new PdfPage(pdf.Pages[i], i + 1, Layout?.Font?.FamilyName, Layout?.FontSize ?? 12);
                foreach (var handler in _handlers)
                {
                    if (handler.Key == PdfDocumentEvent.END_PAGE)
                    {
                        handler.Value.HandleEvent(new PdfDocumentEvent(PdfDocumentEvent.END_PAGE, this, page));
                    }
                }
            }
            pdf.Save(_writer.FileName);
        }
    }

    /// <summary>One page of the written PDF.</summary>
    public class PdfPage
    {
        internal PdfPage(PdfSharpCore.Pdf.PdfPage page, int number, string fontFamily, float fontSize)
        {
            Page = page;
            Number = number;
            FontFamily = fontFamily;
            FontSize = fontSize;
        }

        internal PdfSharpCore.Pdf.PdfPage Page { get; }

        internal int Number { get; }

        /// <summary>Font of the document (null: the renderer's default font), used to write on the page.</summary>
        internal string FontFamily { get; }

        internal float FontSize { get; }

        public Rectangle GetPageSize()
        {
            return new Rectangle(0, 0, (float)Page.Width.Point, (float)Page.Height.Point);
        }
    }
}
