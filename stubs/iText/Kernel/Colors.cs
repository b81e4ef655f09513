// Stand-in for iText 7 (outside PDF library, not served here): iText.Kernel.Colors.
namespace iText.Kernel.Colors
{
    /// <summary>An RGB colour.</summary>
    public class Color
    {
        internal Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        internal byte Red { get; }
        internal byte Green { get; }
        internal byte Blue { get; }
    }

    public static class ColorConstants
    {
        public static readonly Color CYAN = new Color(0, 255, 255);
    }
}
