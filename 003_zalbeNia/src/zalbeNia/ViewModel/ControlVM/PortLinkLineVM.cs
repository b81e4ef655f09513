/*
 * One connection line stored as WPF points, plus backup and visibility flags. It starts visible
 * with no points, and PointNum is set separately from Points.
 */
using System.Collections.Generic;
using System.Windows;

namespace zalbeNia.ViewModel.ControlVM
{
    public class PortLinkLineVM
    {
        /// <summary>
        /// 组成线的数量
        /// </summary>
        public int PointNum { get; set; }

        public List<Point> Points { get; set; } = new List<Point>();

        /// <summary>
        /// 是否备份线的信息
        /// </summary>
        public bool IsBackupLine { get; set; }

        public bool IsVisible { get; set; } = true;
    }
}
