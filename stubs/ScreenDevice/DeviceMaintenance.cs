// Stands in for the LED screen controller (a device): uploads, tasks (upgrade, clone, repair, calibrate, diagnosis, pixel check), reboot, backup and restore.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScreenDevice
{
    internal class Upload
    {
        public string TempPath;
        public string Name;
        public IQueryCollection Query;
    }

    internal class DeviceTask
    {
        public long Id;
        public int Progress;
        public Action Done;
    }

    internal class PixelError
    {
        public string Key;
        public Part Module;
        public int X, Y, Status;
    }

    public sealed partial class DeviceServer
    {
        private readonly Dictionary<long, DeviceTask> tasks = new Dictionary<long, DeviceTask>();
        private readonly List<JObject> reports = new List<JObject>();
        private readonly Dictionary<string, JObject> originalChrome = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> targetChrome = new Dictionary<string, JObject>();
        private DeviceTask pixelTask;
        private List<PixelError> pixelErrors;
        private JObject mappingPlan;

        private void AddMaintenanceRoutes()
        {
            On("maintenance", "systemTest", b =>
            {
                if (b == null) return new Reply(KBadRequest);
                system["TestMode"] = Int(b, "TestType");
                settings["systemTest"] = b;
                return new Reply(KOk);
            });
            On("maintenance", "moduleTest", b =>
            {
                if (Named(P(b, "TileList"), "Module").Count == 0) return new Reply(KBadRequest);
                settings["moduleTest"] = b;
                return new Reply(KOk);
            });
            On("maintenance", "moduleBrightnessCalibrate", b =>
            {
                JArray items = P(b, "TileList") as JArray;
                if (items == null || Named(items, "Module").Count == 0) return new Reply(KBadRequest);
                return new Reply(KOk, StartTask(() =>
                {
                    foreach (JToken i in items) foreach (Part m in Named(i, "Module")) State(m)["Calibrate"] = Int(i, "Enable");
                }));
            });
            Upgrade("moduleUpgrade", "moduleList", "Module");
            Upgrade("hubUpgrade", "hubList", "Hub");
            Upgrade("fanUpgrade", "fanList", "Fan");
            Clone("moduleClone", "srcModule", "destModuleList", "Module");
            Clone("hubClone", "srcHub", "destHubList", "Hub");
            Clone("fanClone", "srcFan", "destFanList", "Fan");
            On("maintenance", "moduleRepair", b => new Reply(KOk, StartTask(() =>
            {
                List<JObject> states = Modules().Select(State).ToList();
                foreach (string field in new[] { "CpuVersion", "FpgaVersion" })
                {
                    JToken most = states.GroupBy(s => (int)s[field]).OrderByDescending(g => g.Count()).First().Key;
                    foreach (JObject s in states) s[field] = most;
                }
            })));
            On("maintenance", "moduleReset", b =>
            {
                List<Part> mods = Named(P(b, "moduleList"), "Module");
                if (mods.Count == 0) return new Reply(KBadRequest);
                foreach (Part m in mods)
                {
                    JObject s = State(m);
                    s["Since"] = DateTime.Now;
                    s["PhyResetNum"] = (int)s["PhyResetNum"] + 1;
                    AddStatus("Module reset", "Info", "Module", m.Key, m.X + "," + m.Y);
                }
                return new Reply(KOk);
            });
            foreach (string c in new[] { "getModuleProgress", "getHubProgress", "getFanProgress", "getHubStatusProgress", "getFanStatusProgress", "getModuleStatusProgress", "getOLEDProgress" })
            {
                On("maintenance", c, b => Poll(b, "taskId"));
            }
            foreach (var c in new[] { ("hubStatus", "hubList", "Hub"), ("fanStatus", "fanList", "Fan"), ("moduleStatus", "moduleList", "Module") })
            {
                On("maintenance", c.Item1, b =>
                {
                    List<Part> list = Named(P(b, c.Item2), c.Item3);
                    if (list.Count == 0) return new Reply(KBadRequest);
                    return new Reply(KOk, StartTask(() => AddStatus(c.Item3 + " status read", "Info", c.Item3, string.Join(" ", list.Select(p => p.Key)), "")));
                });
            }
            On("maintenance", "OLEDUpgrade", b =>
            {
                Reply bad = CheckFile(b, "filePath");
                if (bad != null) return bad;
                return new Reply(KOk, StartTask(() => system["OledVersion"] = (int)system["OledVersion"] + 1));
            });
            On("maintenance", "systemUpgrade", b =>
            {
                Reply bad = CheckFile(b, "filePath");
                if (bad != null) return bad;
                return new Reply(KOk) { After = () => { system["SoftwareVersion"] = (int)system["SoftwareVersion"] + 1; Reboot("System upgraded"); } };
            });
            On("maintenance", "systemReset", b => new Reply(KOk) { After = () => Reboot("System reset") });
            On("maintenance", "systemRestore", Restore);
            On("maintenance", "systemBackup", b => new Reply(KOk, new JObject { ["FilePath"] = WriteTar("backups", "backup", new Dictionary<string, string>
            {
                ["settings.json"] = new JObject { ["settings"] = JObject.FromObject(settings), ["system"] = system }.ToString(),
                ["layout.json"] = new JObject { ["current"] = layout, ["saved"] = savedLayout }.ToString(),
            }) }));
            On("maintenance", "getSystemBackupList", b =>
            {
                string dir = Path.Combine(DataFolder, "backups");
                List<FileInfo> files = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*.tar").OrderByDescending(f => f.Name).ToList() : new List<FileInfo>();
                long used = files.Sum(f => f.Length);
                return new Reply(KOk, new JObject
                {
                    ["FileList"] = new JArray(files.Select(f => new JObject
                    {
                        ["FileName"] = f.Name, ["FilePath"] = "backups/" + f.Name, ["FileSize"] = f.Length, ["BackupTime"] = f.LastWriteTime.ToString("yyyy-MM-ddTHH:mm:ss"),
                    })),
                    ["TotalSize"] = Options.StorageSize, ["FreezeSize"] = Options.StorageSize - used,
                });
            });

            On("maintenance", "systemDiagnosis", b =>
            {
                JObject report = new JObject();
                JObject t = StartTask(() => FinishReport(report));
                report["ReportId"] = t["TaskId"];
                report["ReportName"] = "Diagnosis " + Now();
                report["ScreenName"] = system["SignName"];
                report["Operator"] = caller?.Account ?? "";
                report["StartTime"] = Now();
                report["FinishTime"] = "";
                report["Progress"] = 0;
                reports.Insert(0, report);
                return new Reply(KOk, t);
            });
            On("maintenance", "getSystemDiagnosisProgress", b =>
            {
                Reply r = Poll(b, "id");
                JObject report = ReportOf(b);
                if (r.Code == KOk && report != null) report["Progress"] = ((JObject)r.Data)["Progress"];
                return r;
            });
            On("maintenance", "deleteSystemDiagnosisReport", b =>
            {
                JObject report = ReportOf(b);
                if (report == null) return new Reply(KNoData);
                reports.Remove(report);
                return new Reply(KOk);
            });
            On("status", "getSystemDiagnosisReportList", b =>
            {
                List<string> texts = Items(b, "text", "string");
                List<JToken> rows = reports.Where(r => texts.Count == 0 || texts.Any(t => ((string)r["ReportName"]).IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))
                    .Select(r => (JToken)new JObject(r.Properties().Where(p => p.Name != "SystemReport" && p.Name != "ScreenReport"))).ToList();
                return PageReply(b, rows, "ReportList");
            });
            On("status", "getSystemDiagnosisReport", b =>
            {
                JObject report = ReportOf(b);
                return report == null ? new Reply(KNoData) : new Reply(KOk, report);
            });

            On("status", "setPixelCheck", b =>
            {
                JObject t = StartTask(() => pixelErrors = FindDeadPixels());
                pixelTask = tasks[(long)t["TaskId"]];
                return new Reply(KOk);
            });
            On("status", "getPixelCheckProcess", b =>
            {
                if (pixelTask == null) return new Reply(KNoData);
                Poll(new JObject { ["taskId"] = pixelTask.Id }, "taskId");
                return new Reply(KOk, new JObject { ["TaskId"] = pixelTask.Id, ["PixelCheckProgress"] = pixelTask.Progress });
            });
            On("status", "getPixelErrorTable", b =>
            {
                List<JToken> rows = (pixelErrors ?? new List<PixelError>()).Select(e => (JToken)new JObject { ["PosX"] = e.X, ["PosY"] = e.Y, ["ErrorStatus"] = e.Status }).ToList();
                JObject data = (JObject)PageReply(b, rows, "ErrorList").Data;
                JObject scr = (JObject)P(P(layout, "Layout"), "Screen");
                return new Reply(KOk, new JObject { ["TotalWidth"] = Int(scr, "ScreenWidth"), ["TotalHeight"] = Int(scr, "ScreenHeight"), ["TotalRow"] = rows.Count, ["ErrorList"] = data["ErrorList"] });
            });
            On("status", "getPixelModuleErrorTable", b =>
            {
                List<JToken> rows = (pixelErrors ?? new List<PixelError>()).GroupBy(e => e.Key).Select(g => (JToken)new JObject
                {
                    ["PosX"] = g.First().Module.X, ["PosY"] = g.First().Module.Y, ["ErrorStatus"] = g.First().Status,
                    ["Port"] = g.First().Module.Port, ["HubId"] = g.First().Module.HubId, ["TileNum"] = g.First().Module.Id, ["ErrorNum"] = g.Count(),
                }).ToList();
                JObject data = (JObject)PageReply(b, rows, "ErrorList").Data;
                Part first = Modules().FirstOrDefault();
                return new Reply(KOk, new JObject { ["ModuleWidth"] = first?.Width ?? 0, ["ModuleHeight"] = first?.Height ?? 0, ["TotalRow"] = rows.Count, ["ErrorList"] = data["ErrorList"] });
            });

            Chromaticity("getOriginalChromaticity", "setOriginalChromaticity", "saveOriginalToModule", originalChrome);
            Chromaticity("getTargetChromaticity", "setTargetChromaticity", "saveTargetToModule", targetChrome);

            On("layoutSetting", "createMappingPlan", b =>
            {
                JObject t = StartTask(() => mappingPlan = new JObject
                {
                    ["port"] = new JArray(PortNos().Select(p => new JObject
                    {
                        ["id"] = p,
                        ["HubList"] = new JArray(Components("Hub").Where(h => h.Port == p).Select(h => new JObject { ["HubId"] = h.HubId, ["PosX"] = h.X, ["PosY"] = h.Y })),
                    })),
                });
                t["Id"] = t["TaskId"];
                return new Reply(KOk, t);
            });
            On("layoutSetting", "getMappingPlanProgress", b => Poll(b, "id"));
            On("layoutSetting", "readMappingPlan", b => mappingPlan == null ? new Reply(KNoData) : new Reply(KOk, mappingPlan));
            On("layoutSetting", "sendMappingPlan", b =>
            {
                if (P(b, "port") == null) return new Reply(KBadRequest);
                mappingPlan = (JObject)b.DeepClone();
                return new Reply(KOk, mappingPlan);
            });
        }

        /// <summary>The diagnosis report a request names by "id" (null if there is none).</summary>
        private JObject ReportOf(JObject b)
        {
            return reports.FirstOrDefault(x => (long)x["ReportId"] == (long?)P(b, "id"));
        }

        #region Tasks
        /// <summary>Starts a task; its progress advances on each poll and done runs when it reaches 100.</summary>
        private JObject StartTask(Action done)
        {
            DeviceTask t = new DeviceTask { Id = nextId++, Done = done };
            tasks[t.Id] = t;
            return new JObject { ["TaskId"] = t.Id, ["Progress"] = 0 };
        }

        private Reply Poll(JObject b, string idField)
        {
            DeviceTask t;
            long id = (long?)P(b, idField) ?? -1;
            if (!tasks.TryGetValue(id, out t)) return new Reply(KNoData);
            if (t.Progress < 100)
            {
                t.Progress = Math.Min(100, t.Progress + Math.Max(1, Options.ProgressStep));
                if (t.Progress == 100)
                {
                    t.Done?.Invoke();
                    AddControl("taskDone", "task " + t.Id + " done");
                }
            }
            return new Reply(KOk, new JObject { ["TaskId"] = t.Id, ["Id"] = t.Id, ["Progress"] = t.Progress });
        }

        /// <summary>Checks the file a command names (uploaded before) and its md5 if given; null when fine.</summary>
        private Reply CheckFile(JObject b, string field)
        {
            string full = Resolve(Str(b, field));
            if (full == null) return new Reply(KNoData);
            string md5 = Str(b, "md5");
            if (!string.IsNullOrEmpty(md5) && !string.Equals(md5, Md5Of(full), StringComparison.OrdinalIgnoreCase)) return new Reply(KMd5Mismatch);
            return null;
        }

        private void Upgrade(string cmd, string listName, string kind)
        {
            On("maintenance", cmd, b =>
            {
                Reply bad = CheckFile(b, "path");
                if (bad != null) return bad;
                List<Part> list = Named(P(b, listName), kind);
                if (list.Count == 0) return new Reply(KBadRequest);
                return new Reply(KOk, StartTask(() =>
                {
                    foreach (Part p in list)
                    {
                        JObject s = State(p);
                        s["CpuVersion"] = (int)s["CpuVersion"] + 1;
                        s["FpgaVersion"] = (int)s["FpgaVersion"] + 1;
                    }
                    AddStatus(kind + " upgraded", "Info", kind, string.Join(" ", list.Select(p => p.Key)), "");
                }));
            });
        }

        private void Clone(string cmd, string srcName, string destName, string kind)
        {
            On("maintenance", cmd, b =>
            {
                Part src = Named(P(b, srcName), kind).FirstOrDefault();
                List<Part> dest = Named(P(b, destName), kind);
                if (src == null || dest.Count == 0) return new Reply(KBadRequest);
                return new Reply(KOk, StartTask(() =>
                {
                    foreach (Part d in dest)
                    {
                        State(d)["CpuVersion"] = State(src)["CpuVersion"];
                        State(d)["FpgaVersion"] = State(src)["FpgaVersion"];
                    }
                }));
            });
        }

        private void Chromaticity(string getCmd, string setCmd, string saveField, Dictionary<string, JObject> store)
        {
            On("maintenance", getCmd, b => PageReply(b, store.Values.Cast<JToken>().ToList(), "ModuleList"));
            On("maintenance", setCmd, b =>
            {
                JArray list = P(b, "moduleList") as JArray;
                if (list == null) return new Reply(KBadRequest);
                int i = 0;
                foreach (JObject item in list.OfType<JObject>())
                {
                    JObject v = (JObject)item.DeepClone();
                    v.Remove(saveField);
                    string key = P(v, "Port") != null ? Str(v, "Port") + "-" + Str(v, "HubId") + "-" + Str(v, "TileNum") : (i++).ToString();
                    store[key] = v;
                }
                return new Reply(KOk, StartTask(null));
            });
        }

        /// <summary>The device's pixel check: in every seventh module one red LED is dead.</summary>
        private List<PixelError> FindDeadPixels()
        {
            List<PixelError> found = new List<PixelError>();
            foreach (Part m in Modules().Where(m => m.Index % 7 == 3 && m.Width > 0 && m.Height > 0))
            {
                found.Add(new PixelError { Key = m.Key, Module = m, X = m.X + m.Index % m.Width, Y = m.Y + m.Index * 3 % m.Height, Status = 1 });
                AddStatus("Dead pixel", "Warning", "Module", m.Key, m.X + "," + m.Y);
            }
            return found;
        }

        private void FinishReport(JObject report)
        {
            List<Part> hubs = Components("Hub").ToList(), mods = Modules().ToList(), fans = Components("Fan").ToList();
            JObject info = SystemInfo();
            JObject status = SystemStatus();
            JObject bri = GetSetting("brightness", () => new JObject());
            int errors = pixelErrors?.Count ?? 0;
            report["FinishTime"] = Now();
            report["Progress"] = 100;
            report["SystemReport"] = new JObject
            {
                ["Info"] = new JObject
                {
                    ["hardwareVersion"] = info["HardwareVersion"].ToString(), ["softwareVersion"] = info["SoftwareVersion"].ToString(), ["fpgaVersion"] = info["FpgaVersion"].ToString(),
                    ["signWidth"] = info["ScreenWidth"], ["signHeight"] = info["ScreenHeight"], ["sn"] = info["Sn"], ["mac"] = info["MacAddr"], ["edid"] = "",
                    ["displayMode"] = info["DisplayMode"].ToString(), ["runTime"] = info["RunTime"].ToString(),
                },
                ["Status"] = new JObject
                {
                    ["temperature"] = status["Temperature"].ToString(), ["outsideTemperature"] = "", ["warnStatus"] = new JArray(), ["errorStatus"] = new JArray(),
                    ["brightness"] = new JObject { ["briMode"] = Int(bri, "briMode").ToString(), ["bri"] = Int(bri, "bri"), ["briMaxLevel"] = Int(bri, "maxBriLevel"), ["briReport"] = "" },
                    ["pixel"] = new JObject { ["totalRow"] = errors, ["abnormalStat"] = new JObject { ["abnormalRow"] = errors, ["abnormalReport"] = errors == 0 ? "" : errors + " dead pixels" } },
                    ["door"] = "", ["lux"] = "", ["displayStatus"] = status["DisplayStatus"].ToString(), ["mageCRC"] = 0,
                },
            };
            report["ScreenReport"] = new JObject
            {
                ["Hub"] = new JObject { ["hubRow"] = hubs.Count, ["hubMaxTemperature"] = status["Temperature"].ToString(), ["hubMinTemperature"] = status["Temperature"].ToString() },
                ["Module"] = new JObject { ["moduleRow"] = mods.Count },
                ["fan"] = new JObject { ["fanRow"] = fans.Count },
            };
            AddStatus("Diagnosis finished", "Info", "System", "", "");
        }
        #endregion

        #region Reboot, backup, restore, files
        /// <summary>The device restarts: it drops every key and answers nothing for RebootSeconds.</summary>
        private void Reboot(string why)
        {
            keys.Clear();
            downUntil = DateTime.Now.AddSeconds(Options.RebootSeconds);
            AddStatus(why, "Info", "System", "", "");
        }

        private Reply Restore(JObject b)
        {
            Reply bad = CheckFile(b, "filePath");
            if (bad != null) return bad;
            Dictionary<string, string> files = new Dictionary<string, string>();
            try
            {
                using (FileStream fs = File.OpenRead(Resolve(Str(b, "filePath"))))
                using (TarReader reader = new TarReader(fs))
                {
                    TarEntry e;
                    while ((e = reader.GetNextEntry()) != null)
                    {
                        if (e.DataStream == null) continue;
                        using (StreamReader sr = new StreamReader(e.DataStream, Encoding.UTF8)) files[Path.GetFileName(e.Name)] = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception)
            {
                return new Reply(KBadRequest);
            }
            if (!files.ContainsKey("settings.json")) return new Reply(KBadRequest);
            JObject saved = JObject.Parse(files["settings.json"]);
            return new Reply(KOk)
            {
                After = () =>
                {
                    settings.Clear();
                    foreach (JProperty p in ((JObject)saved["settings"]).Properties()) settings[p.Name] = (JObject)p.Value;
                    foreach (JProperty p in ((JObject)saved["system"]).Properties()) system[p.Name] = p.Value;
                    if (files.ContainsKey("layout.json"))
                    {
                        JObject l = JObject.Parse(files["layout.json"]);
                        layout = (JObject)l["current"];
                        savedLayout = (JObject)l["saved"];
                    }
                    Reboot("System restored");
                }
            };
        }

        /// <summary>Writes a tar of text files to folder/prefix_time.tar and returns its device path.</summary>
        private string WriteTar(string folder, string prefix, Dictionary<string, string> files)
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, folder));
            string name = prefix + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".tar";
            using (FileStream fs = File.Create(Path.Combine(DataFolder, folder, name)))
            using (TarWriter writer = new TarWriter(fs))
            {
                foreach (KeyValuePair<string, string> f in files)
                {
                    PaxTarEntry e = new PaxTarEntry(TarEntryType.RegularFile, f.Key);
                    e.DataStream = new MemoryStream(Encoding.UTF8.GetBytes(f.Value));
                    writer.WriteEntry(e);
                }
            }
            return folder + "/" + name;
        }

        /// <summary>uploadFile in one piece, or uploadFile/writeFile in chunks (chunkIndex 1..chunkRow, md5 of the whole file).</summary>
        private Reply ReceiveFile(string cmd, Upload u)
        {
            string dir = Path.Combine(DataFolder, "uploads");
            Directory.CreateDirectory(dir);
            string name = Path.GetFileName(u.Name ?? "");
            if (string.IsNullOrEmpty(name)) name = "file";
            if (cmd != "uploadFile" && cmd != "writeFile")
            {
                File.Delete(u.TempPath);
                return new Reply(KBadRequest);
            }
            string target = Path.Combine(dir, name);
            string chunk = u.Query["chunkIndex"];
            if (string.IsNullOrEmpty(chunk))
            {
                File.Move(u.TempPath, target, true);
                return new Reply(KOk, new JObject { ["FilePath"] = "uploads/" + name });
            }
            int index = int.Parse(chunk), count = int.Parse(u.Query["chunkRow"]);
            string md5 = u.Query["md5"];
            string part = Path.Combine(dir, ".part_" + md5 + "_" + name);
            if (index == 1) File.Delete(part);
            using (FileStream fs = new FileStream(part, FileMode.Append))
            using (FileStream src = File.OpenRead(u.TempPath)) src.CopyTo(fs);
            File.Delete(u.TempPath);
            if (index < count) return new Reply(KOk, new JObject { ["ChunkIndex"] = index, ["ChunkRow"] = count });
            if (!string.Equals(Md5Of(part), md5, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(part);
                return new Reply(KMd5Mismatch);
            }
            File.Move(part, target, true);
            return new Reply(KOk, new JObject { ["FilePath"] = "uploads/" + name });
        }
        #endregion
    }
}
