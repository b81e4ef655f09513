/*
 * Geometry helper that computes the two wing points of an arrowhead at the end of a segment.
 */
using System;
using System.Windows;

namespace zalbeNia.Common
{
    /// <summary>
    /// 常用几何算法
    /// </summary>
    public static class CommonAlgor
    {
        /// <summary>
        /// 计算箭头：返回 [左翼端点, 右翼端点, 箭头尖(终点)]
        /// </summary>
        /// <param name="start">起点</param>
        /// <param name="end">终点（箭头尖）</param>
        /// <param name="length">箭翼长度</param>
        /// <param name="angle">箭头张角（度）</param>
        public static Point[] GetArrowPoints(Point start, Point end, int length, int angle)
        {
            // Each wing steps back from end by length along the line direction turned by plus or
            // minus half the arrowhead angle. Example: start (0,0), end (10,0), length 5, angle 60
            // gives lineAngle 0 and half 30°, so left is (5.67, 2.5) and right is (5.67, -2.5). If
            // start equals end, Atan2(0,0) is 0 and the wings point as they would for a line along
            // +X.
            double lineAngle = Math.Atan2(end.Y - start.Y, end.X - start.X);
            double half = angle * Math.PI / 180 / 2;
            var left = new Point(end.X - length * Math.Cos(lineAngle - half), end.Y - length * Math.Sin(lineAngle - half));
            var right = new Point(end.X - length * Math.Cos(lineAngle + half), end.Y - length * Math.Sin(lineAngle + half));
            return new[] { left, right, end };
        }
    }
}
