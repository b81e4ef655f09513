/*
 * Plain data holders for LDU ports: the backup/main pairing of a port, its link direction with a
 * sort key, and the canvas point where the port's line leaves the LDU. None of them raise change
 * notification.
 */
using System.Windows;
using jalnoRo.Common.EnumFiles;

namespace zalbeNia.ViewModel.ControlVM
{
    /// <summary>
    /// 端口主备信息
    /// </summary>
    public class IoBackupPortInfo
    {
        public int LduId { get; set; }
        public int PortNo { get; set; }
        public bool IsBackup { get; set; }
        /// <summary>
        /// 备份端口对应的主端口（逗号分隔）
        /// </summary>
        public string MainPort { get; set; }
    }

    /// <summary>
    /// 端口连线方向及排序
    /// </summary>
    public class IoPortInfo
    {
        public int LduId { get; set; }
        public int PortNo { get; set; }
        public EDirection LinkDir { get; set; }
        /// <summary>
        /// SortNo is a double here but an int in IoPortPoint, so fractional keys can order ports
        /// between whole numbers.
        /// </summary>
        public double SortNo { get; set; }
    }

    /// <summary>
    /// LDU端口在画布上的出线点
    /// </summary>
    public class IoPortPoint
    {
        public int LduId { get; set; }
        public int PortNo { get; set; }
        public int SortNo { get; set; }
        public int Total { get; set; }
        public EDirection LduEdge { get; set; }
        public Point Point { get; set; }
    }
}
