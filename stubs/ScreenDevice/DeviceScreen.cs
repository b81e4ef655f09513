// Stands in for the LED screen controller (a device): its screen layout and the hubs, modules and fans made from it.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ScreenDevice
{
    internal class Part
    {
        public string Kind;
        public int Port, HubId, Id, X, Y, Width, Height, Index;
        public string Key { get { return Kind + ":" + Port + "-" + HubId + "-" + Id; } }
    }

    public sealed partial class DeviceServer
    {
        private JObject layout;
        private JObject savedLayout;
        /// <summary>Per component: firmware versions, run time start, counters, calibration.</summary>
        private readonly Dictionary<string, JObject> parts = new Dictionary<string, JObject>();

        /// <summary>The default screen: one LDU (this device), 2 ports, on each 2 hubs of 4x4 modules (64x64 px) and a fan.</summary>
        private JObject DefaultLayout(string mac)
        {
            Uri uri = new Uri(Url);
            JArray ports = new JArray();
            for (int p = 1; p <= 2; p++)
            {
                JArray cmps = new JArray();
                for (int h = 1; h <= 2; h++)
                {
                    JArray modules = new JArray();
                    for (int m = 0; m < 16; m++)
                    {
                        modules.Add(new JObject { ["ModuleId"] = m + 1, ["PortHubId"] = 1, ["PosX"] = (m % 4) * 64, ["PosY"] = (m / 4) * 64, ["InUsed"] = 1 });
                    }
                    cmps.Add(new JObject
                    {
                        ["CmpType"] = "Hub", ["CmpAddr"] = h, ["PosX"] = (h - 1) * 256, ["PosY"] = 0, ["HubWidth"] = 256, ["HubHeight"] = 256,
                        ["ModuleWidth"] = 64, ["ModuleHeight"] = 64, ["ModuleXCount"] = 4, ["ModuleYCount"] = 4, ["ModuleList"] = modules,
                    });
                }
                cmps.Add(new JObject { ["CmpType"] = "Fan", ["CmpAddr"] = 1, ["PosX"] = 0, ["PosY"] = 0 });
                ports.Add(new JObject
                {
                    ["PortNo"] = p, ["PortX"] = 0, ["PortY"] = (p - 1) * 256,
                    ["BackupInfo"] = new JObject { ["IsBackup"] = 0, ["PortNo"] = 0, ["BackupMac"] = "" }, ["ComponentList"] = cmps,
                });
            }
            JObject rect = new JObject { ["PosX"] = 0, ["PosY"] = 0, ["Width"] = 512, ["Height"] = 512 };
            return new JObject
            {
                ["Layout"] = new JObject
                {
                    ["DviRect"] = rect,
                    ["Screen"] = new JObject { ["ScreenX"] = 0, ["ScreenY"] = 0, ["ScreenWidth"] = 512, ["ScreenHeight"] = 512 },
                    ["ScreenLdus"] = new JArray(new JObject
                    {
                        ["LduMac"] = mac, ["LduX"] = 0, ["LduY"] = 0, ["lduSetting"] = new JObject { ["IsBackup"] = 0, ["IsMaster"] = 1 }, ["LduPorts"] = ports,
                    }),
                    ["ScreenType"] = 1,
                    ["Metadata"] = new JObject
                    {
                        ["Version"] = "",
                        ["DviSetting"] = new JObject
                        {
                            ["DviSettings"] = new JArray(new JObject
                            {
                                ["DviId"] = 1, ["Name"] = "DVI 1", ["RowNo"] = 1, ["ColNo"] = 1, ["Width"] = 512, ["Height"] = 512, ["Fps"] = 60,
                                ["LDUNetworks"] = new JArray(new JObject
                                {
                                    ["LduId"] = 1, ["Name"] = "master", ["Mac"] = mac, ["IpAddress"] = uri.Host, ["Port"] = uri.Port, ["PortCount"] = 8, ["IsMain"] = true,
                                }),
                            }),
                        },
                        ["ScreenList"] = new JObject { ["1"] = new JObject() },
                    },
                },
                ["MagerVersion"] = "",
            };
        }

        /// <summary>Every component of the current layout (backup ports left out), in layout order, with its LDU and port.</summary>
        private IEnumerable<(JToken Ldu, JToken Port, JToken Cmp)> LayoutComponents()
        {
            foreach (JToken ldu in (P(P(layout, "Layout"), "ScreenLdus") as JArray) ?? new JArray())
            {
                foreach (JToken port in (P(ldu, "LduPorts") as JArray) ?? new JArray())
                {
                    if (Int(P(port, "BackupInfo"), "IsBackup") == 1) continue;
                    foreach (JToken cmp in (P(port, "ComponentList") as JArray) ?? new JArray())
                    {
                        yield return (ldu, port, cmp);
                    }
                }
            }
        }

        private static bool IsKind(JToken cmp, string kind)
        {
            return string.Equals(Str(cmp, "CmpType"), kind, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Hubs or fans of the current layout (backup ports left out), in layout order.</summary>
        private IEnumerable<Part> Components(string kind)
        {
            int index = 0;
            foreach (var (ldu, port, cmp) in LayoutComponents())
            {
                if (!IsKind(cmp, kind)) continue;
                yield return new Part
                {
                    Kind = kind, Port = Int(port, "PortNo"), HubId = Int(cmp, "CmpAddr"), Id = Int(cmp, "CmpAddr"), Index = index++,
                    X = Int(ldu, "LduX") + Int(port, "PortX") + Int(cmp, "PosX"), Y = Int(ldu, "LduY") + Int(port, "PortY") + Int(cmp, "PosY"),
                    Width = Int(cmp, "ModuleWidth"), Height = Int(cmp, "ModuleHeight"),
                };
            }
        }

        /// <summary>Modules in use of every hub, with their screen position.</summary>
        private IEnumerable<Part> Modules()
        {
            int index = 0;
            List<Part> hubs = Components("Hub").ToList();
            foreach (var (ldu, port, cmp) in LayoutComponents())
            {
                if (!IsKind(cmp, "Hub")) continue;
                Part hub = hubs.First(h => h.Port == Int(port, "PortNo") && h.HubId == Int(cmp, "CmpAddr"));
                foreach (JToken m in (P(cmp, "ModuleList") as JArray) ?? new JArray())
                {
                    if (Int(m, "InUsed", 1) == 0) continue;
                    yield return new Part
                    {
                        Kind = "Module", Port = hub.Port, HubId = hub.HubId, Id = Int(m, "ModuleId"), Index = index++,
                        X = hub.X + Int(m, "PosX"), Y = hub.Y + Int(m, "PosY"), Width = hub.Width, Height = hub.Height,
                    };
                }
            }
        }

        /// <summary>The state of one component; made on first use with the factory firmware.</summary>
        private JObject State(Part p)
        {
            JObject s;
            if (!parts.TryGetValue(p.Key, out s))
            {
                s = new JObject
                {
                    ["HardwareVersion"] = 1, ["CpuVersion"] = 100, ["FpgaVersion"] = 100, ["Since"] = DateTime.Now,
                    ["PhyResetNum"] = 0, ["Calibrate"] = 0, ["Sn"] = string.Format("{0}{1:D2}{2:D2}{3:D2}", p.Kind[0], p.Port, p.HubId, p.Id),
                };
                parts[p.Key] = s;
            }
            return s;
        }

        private static long RunTime(JObject s)
        {
            return (long)(DateTime.Now - (DateTime)s["Since"]).TotalSeconds;
        }

        private int Bright()
        {
            return Int(GetSetting("brightness", () => new JObject()), "bri");
        }

        private int GammaOf(int port)
        {
            JToken g = (P(GetSetting("display", DefaultDisplayConfig), "gamma") as JArray)?.FirstOrDefault(x => Int(x, "index") == port);
            return Int(g, "gammaIndex");
        }

        private JToken HubBody(Part h)
        {
            JObject s = State(h);
            int bri = Bright();
            return new JObject
            {
                ["Port"] = h.Port, ["HubId"] = h.HubId,
                ["HubStatus"] = new JObject
                {
                    ["EthernetStatus"] = 3, ["LinkStatus"] = 0, ["WarnStatus"] = 0, ["ErrorStatus"] = 0, ["PhyErrorNum"] = 0, ["PhyCheckErrorNum"] = 0,
                    ["PhyResetTime"] = 0, ["PhyResetNum"] = s["PhyResetNum"], ["RunTime"] = RunTime(s), ["ErrorDetail"] = new JArray(), ["WarnDetail"] = new JArray(),
                },
                ["HubInfo"] = new JObject
                {
                    ["HardwareVersion"] = s["HardwareVersion"], ["CpuVersion"] = s["CpuVersion"], ["FpgaVersion"] = s["FpgaVersion"], ["GammaIndex"] = GammaOf(h.Port),
                    ["Frequence"] = 60, ["SN"] = s["Sn"], ["ModuleColumn"] = h.Width == 0 ? 0 : 4, ["ModuleRow"] = h.Height == 0 ? 0 : 4,
                },
                ["HubTemperature"] = new JObject { ["Temperature"] = 30 + bri / 20, ["TemperatureLeft"] = 30 + bri / 20, ["TemperatureRight"] = 31 + bri / 20 },
                ["HubPower"] = new JObject
                {
                    ["Voltage1"] = 5000, ["Voltage2"] = 5000,
                    ["PowerList"] = new JArray(new JObject { ["Current"] = 200 + bri * 4, ["Consumption"] = (200 + bri * 4) * 5 }),
                },
                ["HubBright"] = new JObject { ["Red"] = bri, ["Green"] = bri, ["Blue"] = bri },
            };
        }

        private JToken ModuleBody(Part m)
        {
            JObject s = State(m);
            int bri = Bright();
            int dead = pixelErrors == null ? 0 : pixelErrors.Count(e => e.Key == m.Key);
            return new JObject
            {
                ["Port"] = m.Port, ["HubId"] = m.HubId, ["ModuleId"] = m.Id,
                ["TileStatus"] = new JObject
                {
                    ["LedRDeadNum"] = dead, ["LedGDeadNum"] = 0, ["LedBDeadNum"] = 0, ["WarnStatus"] = 0, ["ErrorStatus"] = 0, ["EthernetStatus"] = 3,
                    ["LinkStatus"] = 0, ["PhyErrorNum"] = 0, ["PhyCheckErrorNum"] = 0, ["PhyResetNum"] = s["PhyResetNum"], ["WaterInStatus"] = 0,
                    ["SignalErrorType"] = 0, ["RunTime"] = RunTime(s), ["ErrorDetail"] = new JArray(), ["WarnDetail"] = new JArray(),
                },
                ["TileInfo"] = new JObject
                {
                    ["CpuVersion"] = s["CpuVersion"], ["FpgaVersion"] = s["FpgaVersion"], ["GammaIndex"] = GammaOf(m.Port), ["Frequence"] = 60,
                    ["Sn"] = s["Sn"], ["Bin"] = "B1", ["Calibrate"] = s["Calibrate"],
                },
                ["TilePower"] = new JObject { ["Voltage1"] = 4800, ["Voltage2"] = 4800 },
                ["TileTemperature"] = new JObject { ["Temperature"] = 30 + bri / 20 },
                ["TileBright"] = new JObject { ["Red"] = bri, ["Green"] = bri, ["Blue"] = bri },
                ["TileLight"] = new JObject { ["LightSensorValue"] = 0 },
            };
        }

        private JToken FanBody(Part f)
        {
            JObject s = State(f);
            return new JObject
            {
                ["Port"] = f.Port, ["FanId"] = f.Id,
                ["Status"] = new JObject
                {
                    ["LinkStatus"] = 0, ["ErrorStatus"] = 0, ["WarnStatus"] = 0, ["EthernetStatus"] = 3, ["RunTime"] = RunTime(s),
                    ["PhyCheckErrorNum"] = 0, ["PhyResetTime"] = 0, ["PhyResetNum"] = s["PhyResetNum"],
                },
                ["Blower"] = new JObject { ["Enable"] = Int(GetSetting("fan", DefaultFanConfig), "Enable") },
                ["Info"] = new JObject { ["HardwareVersion"] = s["HardwareVersion"], ["CpuVersion"] = s["CpuVersion"], ["FpgaVersion"] = s["FpgaVersion"], ["SN"] = s["Sn"] },
                ["Power"] = new JObject { ["Voltage1"] = 12000, ["Voltage2"] = 12000 },
                ["Temperature"] = new JObject { ["Temp"] = 28 },
            };
        }

        private IEnumerable<int> PortNos()
        {
            return Components("Hub").Concat(Components("Fan")).Select(c => c.Port).Distinct().OrderBy(p => p);
        }

        private JObject DefaultDisplayConfig()
        {
            List<int> ports = PortNos().ToList();
            return new JObject
            {
                ["portBright"] = new JArray(ports.Select(p => new JObject { ["index"] = p, ["lightSensor"] = new JArray() })),
                ["adjust"] = new JArray(ports.Select(p => new JObject { ["index"] = p, ["enable"] = 0 })),
                ["gamma"] = new JArray(ports.Select(p => new JObject { ["index"] = p, ["gammaIndex"] = 0 })),
            };
        }

        private JObject DefaultFanConfig()
        {
            List<Part> fans = Components("Fan").ToList();
            return new JObject
            {
                ["Enable"] = fans.Count > 0 ? 1 : 0,
                ["PortFans"] = new JArray(fans.GroupBy(f => f.Port).Select(g => new JObject { ["PortNo"] = g.Key, ["FanNum"] = g.Count() })),
            };
        }

        private JObject DefaultLduSetting()
        {
            string host = new Uri(Url).Host;
            return new JObject
            {
                ["LduList"] = new JArray(((P(P(layout, "Layout"), "ScreenLdus") as JArray) ?? new JArray()).Select((l, i) => new JObject
                {
                    ["Ip"] = i == 0 ? host : "", ["Mac"] = Str(l, "LduMac") ?? "", ["Name"] = i == 0 ? "master" : "LDU " + (i + 1),
                })),
            };
        }

        private JObject DefaultConnection()
        {
            return new JObject
            {
                ["internet"] = new JObject { ["preNetwork"] = 0 },
                ["ethernet"] = new JArray(new JObject
                {
                    ["name"] = "eth0", ["dhcpMode"] = 0, ["ip"] = new Uri(Url).Host, ["mask"] = "255.255.255.0", ["gateway"] = "", ["prefsDns"] = "", ["standyDns"] = "",
                }),
                ["hotspot"] = new JObject { ["mode"] = 0, ["linkStatus"] = 0, ["ssid"] = "", ["password"] = "", ["ip"] = "", ["mask"] = "" },
                ["wlan"] = new JObject
                {
                    ["mode"] = 0, ["linkStatus"] = 0, ["ssid"] = "", ["password"] = "", ["ip"] = "", ["mask"] = "", ["gateway"] = "", ["dhcpMode"] = 1,
                    ["autoLinkEnable"] = 0, ["signalLevel"] = 0, ["prefsDns"] = "", ["standyDns"] = "",
                },
                ["cellular"] = new JObject { ["GsmUser"] = "", ["Password"] = "", ["GsmNumber"] = "", ["GsmApn"] = "", ["IPAddress"] = "" },
            };
        }

        /// <summary>Port 255 in a position means every port; HubId / TileNum / FanId 4095 every hub / module / fan of the port(s).</summary>
        private const int KAllPorts = 255, KAllIds = 4095;

        /// <summary>The components a request names (list of {Port, HubId, TileNum} / {Port, HubId} / {Port, FanId}), each once.</summary>
        private List<Part> Named(JToken list, string kind)
        {
            List<Part> all = kind == "Module" ? Modules().ToList() : Components(kind).ToList();
            List<Part> found = new List<Part>();
            foreach (JToken pos in (list as JArray) ?? new JArray(list ?? new JObject()))
            {
                int port = Int(pos, "Port"), hub = Int(pos, "HubId"), id = kind == "Module" ? Int(pos, "TileNum", Int(pos, "ModuleId")) : kind == "Fan" ? Int(pos, "FanId") : hub;
                found.AddRange(all.Where(a => (port == KAllPorts || a.Port == port) && (kind == "Fan" || hub == KAllIds || a.HubId == hub)
                    && (id == KAllIds || a.Id == id) && !found.Contains(a)).ToList());
            }
            return found;
        }
    }
}
