// Stand-in for iText 7 (outside PDF library, not served here): iText.Kernel.Events, per-page events of a document.
using iText.Kernel.Pdf;

namespace iText.Kernel.Events
{
    /// <summary>An event of a document.</summary>
    public class Event
    {
        protected Event(string type)
        {
            Type = type;
        }

        internal string Type { get; }
    }

    /// <summary>An event about one page of a document.</summary>
    public class PdfDocumentEvent : Event
    {
        /// <summary>Raised for each page once its content is laid out.</summary>
        public const string END_PAGE = "EndPdfPage";

        private readonly PdfDocument _document;
        private readonly PdfPage _page;

        internal PdfDocumentEvent(string type, PdfDocument document, PdfPage page) : base(type)
        {
            _document = document;
            _page = page;
        }

        public PdfDocument GetDocument()
        {
            return _document;
        }

        public PdfPage GetPage()
        {
            return _page;
        }
    }

    public interface IEventHandler
    {
        void HandleEvent(Event currentEvent);
    }
}
