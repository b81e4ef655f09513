/*
 * Plain data for a drawing: the canvas size in ActualWidth and ActualHeight, plus a list of
 * shapes. Each shape has a type, integer start and end points, a fill colour that defaults to
 * transparent, and text. ShapeList starts as an empty list rather than null, so callers can add to
 * it straight away.
 */
using System.Collections.Generic;
using System.Windows.Media;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.Common
{
    /// <summary>
    /// 屏体结构图绘制模型（画布尺寸和图形列表）
    /// </summary>
    public class CzDrawShapeModel
    {
        public int ActualWidth { get; set; }
        public int ActualHeight { get; set; }
        public List<ShapeItem> ShapeList { get; set; } = new List<ShapeItem>();
    }

    /// <summary>
    /// 单个图形：矩形、线或文字
    /// </summary>
    public class ShapeItem
    {
        public EDrawShapeType ShapeType { get; set; }
        public PointModel StartPoint { get; set; }
        public PointModel EndPoint { get; set; }
        public Color FillColor { get; set; } = Colors.Transparent;
        public string Text { get; set; }
    }

    /// <summary>
    /// 整数坐标点
    /// </summary>
    public class PointModel
    {
        public int X { get; set; }
        public int Y { get; set; }

        public PointModel(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
