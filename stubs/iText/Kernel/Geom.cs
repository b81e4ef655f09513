// Stand-in for iText 7 (outside PDF library, not served here): iText.Kernel.Geom, page sizes and rectangles in points.
namespace iText.Kernel.Geom
{
    /// <summary>A rectangle in PDF points, origin at the bottom left.</summary>
    public class Rectangle
    {
        public Rectangle(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        internal float X { get; }
        internal float Y { get; }
        internal float Width { get; }
        internal float Height { get; }

        public float GetWidth()
        {
            return Width;
        }

        public float GetBottom()
        {
            return Y;
        }
    }

    /// <summary>Size of a page in points.</summary>
    public class PageSize : Rectangle
    {
        /// <summary>ISO A4, 210 x 297 mm, portrait.</summary>
        public static readonly PageSize A4 = new PageSize(595.28f, 841.89f);

        public PageSize(float width, float height) : base(0, 0, width, height)
        {
        }

        /// <summary>The same size turned a quarter (portrait to landscape and back).</summary>
        public PageSize Rotate()
        {
            return new PageSize(Height, Width);
        }
    }
}
