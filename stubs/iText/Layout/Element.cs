// Stand-in for iText 7 (outside PDF library, not served here): iText.Layout.Element, the paragraphs, tables, cells and images of a document.
using System.Collections.Generic;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Layout.Borders;
using iText.Layout.Properties;

namespace iText.Layout.Element
{
    /// <summary>A block of text and inline images.</summary>
    public class Paragraph
    {
        internal readonly List<object> Parts = new List<object>();

        public Paragraph()
        {
        }

        public Paragraph(string text)
        {
            Parts.Add(text ?? string.Empty);
        }

        internal float? FontSize { get; private set; }
        internal TextAlignment? Alignment { get; private set; }
        internal float PaddingLeft { get; private set; }
        internal float MarginTop { get; private set; }

        public Paragraph Add(Image image)
        {
            Parts.Add(image);
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }

        public Paragraph SetTextAlignment(TextAlignment alignment)
        {
            Alignment = alignment;
            return this;
        }

        public Paragraph SetPaddingLeft(float padding)
        {
            PaddingLeft = padding;
            return this;
        }

        public Paragraph SetMarginTop(float margin)
        {
            MarginTop = margin;
            return this;
        }
    }

    /// <summary>An image, drawn at its pixel size in points unless scaled.</summary>
    public class Image
    {
        public Image(ImageData img)
        {
            Data = img;
        }

        internal ImageData Data { get; }

        /// <summary>Largest size within FitWidth x FitHeight that keeps the aspect ratio (null: not scaled).</summary>
        internal float? FitWidth { get; private set; }
        internal float? FitHeight { get; private set; }

        public Image ScaleToFit(float fitWidth, float fitHeight)
        {
            FitWidth = fitWidth;
            FitHeight = fitHeight;
            return this;
        }
    }

    /// <summary>A table cell spanning rows and columns.</summary>
    public class Cell
    {
        internal readonly List<Paragraph> Paragraphs = new List<Paragraph>();

        public Cell() : this(1, 1)
        {
        }

        public Cell(int rowspan, int colspan)
        {
            Rowspan = System.Math.Max(1, rowspan);
            Colspan = System.Math.Max(1, colspan);
        }

        internal int Rowspan { get; }
        internal int Colspan { get; }
        internal float PaddingLeft { get; private set; }
        internal Color Background { get; private set; }
        internal bool NoBorder { get; private set; }

        public Cell SetPaddingLeft(float padding)
        {
            PaddingLeft = padding;
            return this;
        }

        public Cell Add(Paragraph element)
        {
            Paragraphs.Add(element);
            return this;
        }

        public Cell SetBorder(Border border)
        {
            NoBorder = border == null;
            return this;
        }

        public Cell SetBackgroundColor(Color backgroundColor)
        {
            Background = backgroundColor;
            return this;
        }
    }

    /// <summary>
    /// A table whose columns are percentages of its width. Cells fill the rows from left to right, skipping places that
    /// a cell from a row above still spans; a row that is full, or StartNewRow, moves on to the next row.
    /// A span wider than what is left of the row is cut to fit it. Header cells form the rows repeated on each page.
    /// </summary>
    public class Table
    {
        internal readonly float[] ColumnPercents;
        internal readonly CellGrid Header;
        internal readonly CellGrid Body;

        public Table(UnitValue[] columnWidths)
        {
            ColumnPercents = new float[columnWidths.Length];
            for (int i = 0; i < columnWidths.Length; i++)
            {
                ColumnPercents[i] = columnWidths[i].Percent;
            }
            Header = new CellGrid(columnWidths.Length);
            Body = new CellGrid(columnWidths.Length);
        }

        internal float? FontSize { get; private set; }
        internal float MarginTop { get; private set; }
        internal float MarginBottom { get; private set; }
        internal float WidthPercent { get; private set; } = 100;

        public Table SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }

        public Table SetMarginTop(float margin)
        {
            MarginTop = margin;
            return this;
        }

        public Table SetMarginBottom(float margin)
        {
            MarginBottom = margin;
            return this;
        }

        public Table SetWidth(UnitValue width)
        {
            WidthPercent = width.Percent;
            return this;
        }

        public Table AddHeaderCell(Cell headerCell)
        {
            Header.Add(headerCell);
            return this;
        }

        public Table AddCell(Cell cell)
        {
            Body.Add(cell);
            return this;
        }

        public Table StartNewRow()
        {
            Body.StartNewRow();
            return this;
        }
    }

    /// <summary>Where the cells of a table (or of its header) are placed.</summary>
    internal class CellGrid
    {
        internal class Placed
        {
            public Cell Cell;
            public int Row;
            public int Column;
            public int Rowspan;
            public int Colspan;
        }

        private readonly int _columns;
        private readonly HashSet<(int, int)> _taken = new HashSet<(int, int)>();
        private int _row;
        private int _column;

        public CellGrid(int columns)
        {
            _columns = columns;
        }

        public readonly List<Placed> Cells = new List<Placed>();

        /// <summary>Number of rows the placed cells reach down to.</summary>
        public int RowCount { get; private set; }

        public void Add(Cell cell)
        {
            while (true)
            {
                while (_column < _columns && _taken.Contains((_row, _column)))
                {
                    _column++;
                }
                if (_column < _columns)
                {
                    break;
                }
                _row++;
                _column = 0;
            }
            var colspan = System.Math.Min(cell.Colspan, _columns - _column);
            Cells.Add(new Placed { Cell = cell, Row = _row, Column = _column, Rowspan = cell.Rowspan, Colspan = colspan });
            for (int r = _row; r < _row + cell.Rowspan; r++)
            {
                for (int c = _column; c < _column + colspan; c++)
                {
                    _taken.Add((r, c));
                }
            }
            RowCount = System.Math.Max(RowCount, _row + cell.Rowspan);
            _column += colspan;
        }

        /// <summary>Whether a placed cell spans this place.</summary>
        public bool Covers(int row, int column)
        {
            return _taken.Contains((row, column));
        }

        public void StartNewRow()
        {
            if (_column > 0)
            {
                _row++;
                _column = 0;
            }
        }
    }
}
