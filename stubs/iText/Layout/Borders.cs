// Stand-in for iText 7 (outside PDF library, not served here): iText.Layout.Borders.
namespace iText.Layout.Borders
{
    /// <summary>A cell border; NO_BORDER (null) means none is drawn.</summary>
    public abstract class Border
    {
        public static readonly Border NO_BORDER = null;
    }
}
