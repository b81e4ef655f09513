/*
 * EF Core entity for a stored display template, keyed by a string Id, with its screen JSON and
 * preview kept as text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace jalnoRo.DbModel.Models
{
    /// <summary>
    /// 显示屏模板表
    /// </summary>
    public class TB_DISPLAY_TEMPLATE
    {
        [Key]
        public string Id { get; set; }
        public string TEMPLATE_NAME { get; set; }
        public int MODULE_TYPE { get; set; }
        public string SCREEN_JSON { get; set; }
        public string PREVIEW_DATA { get; set; }
        public DateTime UPDATE_TIME { get; set; }
    }
}
