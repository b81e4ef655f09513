/*
 * One slice of a status pie chart: count, label, share, fill brush and outline brush; Percent is
 * stored as given and not computed from Value.
 */
using System.Windows.Media;

namespace RichCanvas.Wpf.DrawDataModel
{
    /// <summary>
    /// 饼图扇区数据（状态统计）
    /// </summary>
    public class PieSegmentModel
    {
        public int Value { get; set; }
        public string Name { get; set; }
        public double Percent { get; set; }
        public Brush Color { get; set; }
        public Brush ColorStroke { get; set; }
    }
}
