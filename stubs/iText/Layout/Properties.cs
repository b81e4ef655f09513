// Stand-in for iText 7 (outside PDF library, not served here): iText.Layout.Properties, widths and alignment.
using System.Linq;

namespace iText.Layout.Properties
{
    /// <summary>A width given as a percentage.</summary>
    public class UnitValue
    {
        private UnitValue(float percent)
        {
            Percent = percent;
        }

        internal float Percent { get; }

        public static UnitValue CreatePercentValue(float value)
        {
            return new UnitValue(value);
        }

        public static UnitValue[] CreatePercentArray(float[] values)
        {
            // Unlike iText, not scaled to total 100.
            return values.Select(CreatePercentValue).ToArray();
        }
    }

    public enum TextAlignment
    {
        LEFT,
        CENTER,
        RIGHT,
    }
}
