/*
 * A serializable catalogue entry for a module tile. Description, TileWidth, TileHeight, HubWidth
 * and HubHeight are excluded from JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace zalbeNia
{
    public class ItemVm
    {
        public String ImagePath { get; set; }
        [JsonIgnore]
        public String Description { get { return $"{Cols}x{Rows}\r\n{ModuleWidth}x{ModuleHeight}"; } }
        public int ModuleWidth { get; set; }
        public int ModuleHeight { get; set; }
        public int Cols { get; set; }
        public int Rows { get; set; }
        [JsonIgnore]
        public int TileWidth { get { return ModuleWidth * Cols; } }
        [JsonIgnore]
        public int TileHeight { get { return ModuleHeight * Rows; } }
        public int TileType { get; set; } = 2;
        public string Name { get; set; }
        public string Type { get; set; }
        [JsonIgnore]
        public int HubWidth { get; set; }
        [JsonIgnore]
        public int HubHeight { get; set; }
        public int HubPortRow {  get; set; }
        public int HubPortCol { get; set; }
        public List<HubCellInfo> HubCellInfoList { get; set; } = new List<HubCellInfo>();
    }
}
