/*
 * One undo or redo snapshot from DviSettingVm: the kind of edit, the grid's row and column counts
 * when it was taken, and copies of every LDU with its binding.
 */
using jalnoRo.Common.EnumFiles;
using zalbeNia.NewStruct.ViewModel;
using System.Collections.Generic;

namespace zalbeNia.NewStruct.Model
{
    public class DviOperation
    {
        /// <summary>
        /// 操作动作
        /// </summary>
        public EDviOperType Operate { get; set; }

        /// <summary>
        /// 行数
        /// </summary>
        public int RowNo { get; set; }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColumnNo { get; set; }

        public List<LduItemDto> LduList {  get; set; }
    }
}
