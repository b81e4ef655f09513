/*
 * EF Core entity for a saved project: a string-keyed row linking a project name to its template,
 * module type, device IP, screen JSON and preview text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace jalnoRo.DbModel.Models
{
    /// <summary>
    /// 工程表
    /// </summary>
    public class TB_MAGER_PROJECT
    {
        [Key]
        public string Id { get; set; }
        public string PROJECT_NAME { get; set; }
        public string TEMPLATE_NAME { get; set; }
        public string TEMPLATE_ID { get; set; }
        public int MODULE_TYPE { get; set; }
        public string DEVICE_IP { get; set; }
        public string SCREEN_JSON { get; set; }
        public string PREVIEW_DATA { get; set; }
        public DateTime UPDATE_TIME { get; set; }
    }
}
