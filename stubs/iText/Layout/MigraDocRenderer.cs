// Stand-in for iText 7 (outside PDF library, not served here): turns the recorded layout into a PDF through MigraDocCore/PdfSharpCore.
using System;
using System.Linq;
using iText.Kernel.Geom;
using iText.Layout.Element;
using iText.Layout.Properties;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using MigraDocument = MigraDocCore.DocumentObjectModel.Document;
using MigraParagraph = MigraDocCore.DocumentObjectModel.Paragraph;
using MigraTable = MigraDocCore.DocumentObjectModel.Tables.Table;

namespace iText.Layout
{
    /// <summary>Lays a Document out on pages of one size and renders it to a PdfSharpCore document.</summary>
    internal static class MigraDocRenderer
    {
        /// <summary>Page margin on every side, in points (half an inch).</summary>
        private const double PageMargin = 36;

        private static int _imageCount;

        public static PdfSharpCore.Pdf.PdfDocument Render(Document layout, PageSize firstPageSize)
        {
            var fontFamily = layout?.Font?.FamilyName ?? FontStore.DefaultFamily;
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }

            var pageSize = layout?.PageSize ?? firstPageSize;
            var document = new MigraDocument();
            var normal = document.Styles[StyleNames.Normal];
            normal.Font.Name = fontFamily;
            normal.Font.Size = layout?.FontSize ?? 12;

            var section = document.AddSection();
            var setup = section.PageSetup;
            setup.PageWidth = Unit.FromPoint(pageSize.Width);
            setup.PageHeight = Unit.FromPoint(pageSize.Height);
            setup.TopMargin = setup.BottomMargin = setup.LeftMargin = setup.RightMargin = Unit.FromPoint(PageMargin);
            var contentWidth = pageSize.Width - 2 * PageMargin;

            if (layout != null)
            {
                // Only paragraphs and tables are drawn here; any other kind of block in the list
                // is skipped without error, whereas iText lays out every element added to its
                // Document.
                foreach (var block in layout.Blocks)
                {
                    if (block is Element.Paragraph paragraph)
                    {
                        Fill(section.AddParagraph(), paragraph, null, 0, contentWidth);
                    }
                    else if (block is Element.Table table)
                    {
                        AddTable(section, table, contentWidth);
                    }
                }
            }

            var renderer = new PdfDocumentRenderer(true) { Document = document };
            renderer.RenderDocument();
            return renderer.PdfDocument;
        }

        private static void AddTable(Section section, Element.Table table, double contentWidth)
        {
            if (table.MarginTop > 0)
            {
                AddSpace(section, table.MarginTop);
            }

            var width = contentWidth * table.WidthPercent / 100;
            var percentSum = table.ColumnPercents.Sum();
            var columnWidths = table.ColumnPercents.Select(p => width * p / (percentSum > 0 ? percentSum : 1)).ToArray();

            var pdfTable = section.AddTable();
            pdfTable.Borders.Width = 0.5;
            foreach (var columnWidth in columnWidths)
            {
                pdfTable.AddColumn(Unit.FromPoint(columnWidth));
            }

            AddRows(pdfTable, table.Header, table.FontSize, columnWidths, true);
            AddRows(pdfTable, table.Body, table.FontSize, columnWidths, false);

            if (table.MarginBottom > 0)
            {
                AddSpace(section, table.MarginBottom);
            }
        }

        private static void AddRows(MigraTable pdfTable, CellGrid grid, float? fontSize, double[] columnWidths, bool heading)
        {
            var firstRow = pdfTable.Rows.Count;
            for (int i = 0; i < grid.RowCount; i++)
            {
                pdfTable.AddRow().HeadingFormat = heading;
            }
            //places no cell was put in stay blank, without borders
            for (int r = 0; r < grid.RowCount; r++)
            {
                for (int c = 0; c < columnWidths.Length; c++)
                {
                    if (!grid.Covers(r, c))
                    {
                        pdfTable.Rows[firstRow + r].Cells[c].Borders.Visible = false;
                    }
                }
            }
            foreach (var placed in grid.Cells)
            {
                var pdfCell = pdfTable.Rows[firstRow + placed.Row].Cells[placed.Column];
                pdfCell.MergeRight = placed.Colspan - 1;
                pdfCell.MergeDown = placed.Rowspan - 1;
                var cell = placed.Cell;
                if (cell.Background != null)
                {
                    pdfCell.Shading.Color = new Color(cell.Background.Red, cell.Background.Green, cell.Background.Blue);
                }
                if (cell.NoBorder)
                {
                    pdfCell.Borders.Visible = false;
                }
                double cellWidth = 0;
                for (int c = placed.Column; c < placed.Column + placed.Colspan; c++)
                {
                    cellWidth += columnWidths[c];
                }
                foreach (var paragraph in cell.Paragraphs)
                {
                    Fill(pdfCell.AddParagraph(), paragraph, fontSize, cell.PaddingLeft, cellWidth);
                }
            }
        }

        /// <summary>Copies a paragraph's text, images and format; its own font size wins over the table's.</summary>
        private static void Fill(MigraParagraph target, Element.Paragraph paragraph, float? inheritedFontSize, float extraIndent, double availableWidth)
        {
            var fontSize = paragraph.FontSize ?? inheritedFontSize;
            if (fontSize.HasValue)
            {
                target.Format.Font.Size = fontSize.Value;
            }
            if (paragraph.Alignment.HasValue)
            {
                target.Format.Alignment = paragraph.Alignment.Value == TextAlignment.CENTER ? ParagraphAlignment.Center
                    : paragraph.Alignment.Value == TextAlignment.RIGHT ? ParagraphAlignment.Right
                    : ParagraphAlignment.Left;
            }
            var indent = extraIndent + paragraph.PaddingLeft;
            if (indent > 0)
            {
                target.Format.LeftIndent = Unit.FromPoint(indent);
            }
            if (paragraph.MarginTop > 0)
            {
                target.Format.SpaceBefore = Unit.FromPoint(paragraph.MarginTop);
            }
            foreach (var part in paragraph.Parts)
            {
                if (part is string text)
                {
                    target.AddText(text);
                }
                else if (part is Element.Image image)
                {
                    AddImage(target, image, availableWidth - indent);
                }
            }
        }

        private static void AddImage(MigraParagraph target, Element.Image image, double availableWidth)
        {
            var data = image.Data.Data;
            var info = SixLabors.ImageSharp.Image.Identify(data);
            if (info == null)
            {
                throw new InvalidOperationException("Unknown image format");
            }
            double width = info.Width, height = info.Height;
            if (image.FitWidth.HasValue && image.FitHeight.HasValue)
            {
                var scale = Math.Min(image.FitWidth.Value / width, image.FitHeight.Value / height);
                width *= scale;
                height *= scale;
            }
            if (availableWidth > 0 && width > availableWidth)
            {
                height *= availableWidth / width;
                width = availableWidth;
            }
            var name = "image" + System.Threading.Interlocked.Increment(ref _imageCount);
            var shape = target.AddImage(ImageSource.FromBinary(name, () => data));
            shape.LockAspectRatio = false;
            shape.Width = Unit.FromPoint(width);
            shape.Height = Unit.FromPoint(height);
        }

        /// <summary>An empty line of exactly the given height.</summary>
        private static void AddSpace(Section section, float height)
        {
            var spacer = section.AddParagraph();
            spacer.Format.LineSpacingRule = LineSpacingRule.Exactly;
            spacer.Format.LineSpacing = Unit.FromPoint(height);
            spacer.Format.SpaceBefore = 0;
            spacer.Format.SpaceAfter = 0;
        }
    }
}
