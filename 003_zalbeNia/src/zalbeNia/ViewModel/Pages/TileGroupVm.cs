using System.Collections.Generic;

namespace zalbeNia
{
    /// <summary>
    /// 同一端口（及备份端口）带载的一组箱体
    /// </summary>
    public class TileGroup
    {
        /// <summary>
        /// 主端口序号
        /// </summary>
        public int PortIdx { get; set; }
        /// <summary>
        /// 备份端口序号，-1 表示无备份
        /// </summary>
        public int BackupPortIdx { get; set; } = -1;
        /// <summary>
        /// 按连线顺序排列的箱体
        /// </summary>
        public List<Tile> Tiles { get; set; } = new List<Tile>();
    }

    /// <summary>
    /// 编辑器中的箱体分组
    /// </summary>
    public class TileGroupVm
    {
        public TileGroup TileGroup { get; set; } = new TileGroup();

        public List<Tile> Tiles => TileGroup.Tiles;
    }
}
