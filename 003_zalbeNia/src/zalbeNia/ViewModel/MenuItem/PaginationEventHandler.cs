/*
 * Stamps the page number of the page carried by an iText document event in that page's
 * bottom-right corner.
 */
using iText.Kernel.Events;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Properties;

namespace zalbeNia.ViewModel.MenuItem
{

    public class PaginationEventHandler : IEventHandler
    {
        public PaginationEventHandler() { }
        public void HandleEvent(Event currentEvent)
        {
            PdfDocumentEvent docEvent = (PdfDocumentEvent)currentEvent;
            PdfDocument pdfDoc = docEvent.GetDocument();
            PdfPage page = docEvent.GetPage();
            int pageNumber = pdfDoc.GetPageNumber(page);
            string text = string.Format("{0}", pageNumber);
            iText.Kernel.Geom.Rectangle pageSize = page.GetPageSize();
            // Each digit moves the text 10 points further left, so page 12 on a 595-wide page
            // starts at x = 575, and y sits 5 points above the bottom.
            float x = (pageSize.GetWidth() - (text.Length * 10)), y = (pageSize.GetBottom() + 5);
            new Canvas(page, pageSize)
                .ShowTextAligned(text, x, y, TextAlignment.LEFT)
                .Close();
        }
    }
}
