/*
 * One cell of a hub grid: its row, column, port, and size in whole units. Left, Top and the
 * attached Module list are runtime-only and left out of JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace zalbeNia
{
    public class HubCellInfo
    {
        public int Row { get; set; }
        public int Col { get; set; }
        public int HubPort { get; set; }
        public int Height { get; set; }
        public int Width { get; set; }
        [JsonIgnore]
        public int Left { get; set; }
        [JsonIgnore]
        public int Top { get; set; }
        [JsonIgnore]
        public List<Module> Modules { get; set; } = new List<Module>();
        public HubCellInfo()
        {
        }
    }
}
