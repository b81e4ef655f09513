// Stands in for the LED screen controller (a device): the HTTP API that MainHttpMethod calls at {BaseUrl}/api/{group}?cmd=..&key=..
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScreenDevice
{
    /// <summary>Settings of the stand-in device; the command line sets them with --name value.</summary>
    public class DeviceOptions
    {
        public string Url = "http://127.0.0.1:80";
        public string Account = "admin";
        /// <summary>The program's built-in device password (JalnoRoConst.KeyPwd), which it also uses to log in to further LDUs.</summary>
        public string Password = "<key-password>";
        public TimeSpan KeyLifetime = TimeSpan.FromMinutes(30);
        /// <summary>How long the device does not answer after a system upgrade, reset or restore.</summary>
        public int RebootSeconds = 20;
        /// <summary>Progress a running task makes on each poll (percent).</summary>
        public int ProgressStep = 25;
        public string DataFolder;
        public long StorageSize = 512L << 20;

        public static DeviceOptions FromArgs(string[] args)
        {
            DeviceOptions o = new DeviceOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i].TrimStart('-').ToLowerInvariant())
                {
                    case "urls": o.Url = v.Split(';')[0]; break;
                    case "account": o.Account = v; break;
                    case "password": o.Password = v; break;
                    case "keyminutes": o.KeyLifetime = TimeSpan.FromMinutes(double.Parse(v)); break;
                    case "rebootseconds": o.RebootSeconds = int.Parse(v); break;
                    case "progressstep": o.ProgressStep = int.Parse(v); break;
                    case "data": o.DataFolder = v; break;
                }
            }
            return o;
        }
    }

    /// <summary>One reply of the device: ErrorCode and the payload that goes into ReturnData as a JSON string.</summary>
    internal class Reply
    {
        public int Code;
        public object Data;
        public Action After;
        public Reply(int code, object data = null) { Code = code; Data = data; }
    }

    internal class Session
    {
        public DateTime Expires;
        public string Account;
        public string Terminal;
        public string Ip;
    }

    /// <summary>The stand-in device: state, HTTP routes and replies.</summary>
    public sealed partial class DeviceServer : IDisposable
    {
        public const int KOk = 0, KLoginFail = 1, KBadRequest = 2, KMd5Mismatch = 3, KTokenInvalid = 255, KNoData = 65282;

        private readonly WebApplication app;
        private readonly object sync = new object();
        private readonly Dictionary<string, Func<JObject, Reply>> routes = new Dictionary<string, Func<JObject, Reply>>();
        private readonly Dictionary<string, Session> keys = new Dictionary<string, Session>();
        private readonly Dictionary<string, JObject> settings = new Dictionary<string, JObject>();
        private readonly List<JObject> controlLog = new List<JObject>();
        private readonly List<JObject> statusLog = new List<JObject>();
        private readonly JObject system;
        private readonly DateTime bootTime = DateTime.Now;
        private DateTime downUntil = DateTime.MinValue;
        private Session caller;
        private long nextId = 1;
        private bool disposed;

        public DeviceOptions Options { get; }
        public string Url { get; }
        public string DataFolder { get; }

        /// <summary>Starts the device on url (e.g. http://127.0.0.1:5123) and returns once it answers.</summary>
        public static DeviceServer Start(string url, DeviceOptions options = null)
        {
            DeviceServer server = new DeviceServer(url, options ?? new DeviceOptions());
            server.app.StartAsync().GetAwaiter().GetResult();
            return server;
        }

        private DeviceServer(string url, DeviceOptions options)
        {
            Options = options;
            Url = url.TrimEnd('/');
            DataFolder = options.DataFolder ?? Path.Combine(Path.GetTempPath(), "ScreenDevice_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            string mac = "02-4C-" + string.Join("-", Guid.NewGuid().ToByteArray().Take(4).Select(b => b.ToString("X2")));
            system = new JObject
            {
                ["MacAddr"] = mac, ["SignName"] = "LED screen", ["Sn"] = "SN" + mac.Replace("-", ""),
                ["HardwareVersion"] = 1, ["SoftwareVersion"] = 100, ["FpgaVersion"] = 100, ["OledVersion"] = 100,
                ["DisplayMode"] = 0, ["TestMode"] = 0, ["OledPassword"] = "",
            };
            layout = DefaultLayout(mac);
            savedLayout = (JObject)layout.DeepClone();
            AddRoutes();
            AddMaintenanceRoutes();
            AddStatus("System started", "Info", "System", "", "");

            WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(Url);
            app = builder.Build();
            app.Map("/api/{group}", Handle);
            app.MapGet("/{**path}", Download);
        }

        /// <summary>Blocks until the process is asked to stop (Ctrl+C, SIGTERM).</summary>
        public void WaitForShutdown()
        {
            app.WaitForShutdownAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            if (Options.DataFolder == null && Directory.Exists(DataFolder)) Directory.Delete(DataFolder, true);
        }

        /// <summary>Makes every key given so far invalid (the next call gets 255).</summary>
        public void ExpireKeys()
        {
            lock (sync) keys.Clear();
        }

        /// <summary>The control (operation) log, newest first, as the device keeps it.</summary>
        public IReadOnlyList<JObject> ControlLog { get { lock (sync) return controlLog.ToList(); } }

        #region HTTP
        private async Task Handle(HttpContext ctx)
        {
            if (Down(ctx)) return;
            string group = (string)ctx.Request.RouteValues["group"];
            string cmd = ctx.Request.Query["cmd"];
            string key = ctx.Request.Query["key"];
            Reply reply;
            JObject body = null;
            IFormFile file = null;
            if (ctx.Request.ContentType != null && ctx.Request.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                file = form.Files.FirstOrDefault();
            }
            else
            {
                string text = await new StreamReader(ctx.Request.Body, Encoding.UTF8).ReadToEndAsync();
                try { body = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }) as JObject; }
                catch (JsonException) { body = null; }
            }
            string tmp = null;
            if (file != null)
            {
                tmp = Path.Combine(DataFolder, ".recv_" + Guid.NewGuid().ToString("N"));
                using (FileStream fs = File.Create(tmp)) await file.CopyToAsync(fs);
            }
            lock (sync)
            {
                reply = Dispatch(ctx, group, cmd, key, body, file == null ? null : new Upload { TempPath = tmp, Name = file.FileName, Query = ctx.Request.Query });
            }
            string payload = reply.Data == null ? "" : reply.Data as string ?? JsonConvert.SerializeObject(reply.Data);
            string envelope = new JObject { ["ErrorCode"] = reply.Code, ["ReturnData"] = payload }.ToString(Formatting.None);
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(envelope);
            await ctx.Response.CompleteAsync();
            if (reply.After != null)
            {
                lock (sync) reply.After();
            }
        }

        private Reply Dispatch(HttpContext ctx, string group, string cmd, string key, JObject body, Upload upload)
        {
            if (cmd == "login")
            {
                return Login(body, ctx.Connection.RemoteIpAddress?.ToString() ?? "");
            }
            Session s;
            if (string.IsNullOrEmpty(key) || !keys.TryGetValue(key, out s) || s.Expires < DateTime.Now)
            {
                if (key != null) keys.Remove(key);
                return new Reply(KTokenInvalid);
            }
            caller = s;
            if (upload != null)
            {
                return group == "file" ? ReceiveFile(cmd, upload) : new Reply(KBadRequest);
            }
            Func<JObject, Reply> handler;
            if (!routes.TryGetValue(group + "/" + cmd, out handler))
            {
                return new Reply(KBadRequest);
            }
            if (cmd == "getControlEventLogTable")
            {
                body = body ?? new JObject();
                body["page"] = (string)ctx.Request.Query["page"];
                body["row"] = (string)ctx.Request.Query["row"];
            }
            Reply r = handler(body);
            if (r.Code == KOk && !cmd.StartsWith("get") && !cmd.StartsWith("read"))
            {
                AddControl(cmd, group + " " + cmd + (body == null ? "" : " " + body.ToString(Formatting.None)));
            }
            return r;
        }

        private Reply Login(JObject body, string ip)
        {
            string account = Str(body, "Account"), password = Str(body, "Password");
            if (account != Options.Account || password != Options.Password)
            {
                return new Reply(KLoginFail);
            }
            string token = Guid.NewGuid().ToString("N");
            keys[token] = new Session { Expires = DateTime.Now + Options.KeyLifetime, Account = account, Terminal = Str(body, "Terminal") ?? "", Ip = ip };
            caller = keys[token];
            AddControl("login", "login " + account);
            return new Reply(KOk, new JObject { ["Token"] = token });
        }

        /// <summary>While the device reboots it answers nothing: the connection is dropped.</summary>
        private bool Down(HttpContext ctx)
        {
            lock (sync)
            {
                if (DateTime.Now < downUntil)
                {
                    ctx.Abort();
                    return true;
                }
            }
            return false;
        }

        /// <summary>Plain files the device offers for download: backups and exported logs.</summary>
        private async Task Download(HttpContext ctx)
        {
            string rel = (string)ctx.Request.RouteValues["path"] ?? "";
            string full = Resolve(rel);
            if (Down(ctx)) return;
            if (full == null || !(rel.StartsWith("backups/") || rel.StartsWith("logs/")))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] data = await File.ReadAllBytesAsync(full);
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.ContentLength = data.Length;
            await ctx.Response.Body.WriteAsync(data, 0, data.Length);
        }
        #endregion

        #region Settings, status and logs
        private void On(string group, string cmd, Func<JObject, Reply> handler)
        {
            routes[group + "/" + cmd] = handler;
        }

        /// <summary>A setting the device stores as it was sent (set) and returns (get); until set, the default.</summary>
        private void Setting(string group, string getCmd, string setCmd, string name, Func<JObject> defaultValue)
        {
            if (getCmd != null) On(group, getCmd, b => new Reply(KOk, GetSetting(name, defaultValue)));
            On(group, setCmd, b =>
            {
                if (b == null) return new Reply(KBadRequest);
                settings[name] = (JObject)b.DeepClone();
                return new Reply(KOk, b);
            });
        }

        private JObject GetSetting(string name, Func<JObject> defaultValue)
        {
            JObject v;
            return settings.TryGetValue(name, out v) ? v : defaultValue();
        }

        private void AddRoutes()
        {
            Setting("advance", "getBrightness", "setBrightness", "brightness", () => JObject.Parse(
                "{'briMode':0,'maxBriLevel':255,'bri':200,'schTab':[],'ADTab':[],'briLimit':{'minBri':0,'maxBri':255},'colorTemp':{'R':255,'G':255,'B':255}}"));
            Setting("advance", "getPowerSchedule", "setPowerSchedule", "powerSchedule", () => new JObject { ["powerScheduleList"] = new JArray() });
            Setting("advance", "getCloudMonitor", "setCloudMonitor", "cloud", () => JObject.Parse(
                "{'mode':0,'server':{'host':'','port':0,'username':'','password':''},'tls':{'mode':0}}"));
            Setting("advance", "getNPS", "setNPS", "nps", () => new JObject());
            Setting("advance", "getDisplayConfig", "setDisplayConfig", "display", DefaultDisplayConfig);
            Setting("advance", "getGPS", "setGPS", "gps", () => new JObject());
            Setting("advance", "getLduSetting", "setLduSetting", "ldu", DefaultLduSetting);
            Setting("advance", "getEmailSetting", "setEmailSetting", "email", () => new JObject());
            Setting("advance", "getWarningSetting", "setWarningSetting", "warning", () => new JObject());
            Setting("advance", "getFanConfig", "setFanConfig", "fan", DefaultFanConfig);
            Setting("connection", "getConnectionSetting", "setConnectionSetting", "connection", DefaultConnection);
            Setting("connection", "getSFTPSetting", "SetSFTPSetting", "sftp", () => new JObject { ["sftpMode"] = 0 });
            On("advance", "setSystemInfo", b => SetSystem(b, "signName", "SignName"));
            On("advance", "setOLEDLoginPassword", b => SetSystem(b, "password", "OledPassword"));
            On("display", "setDisplayMode", b => SetSystem(b, "displayMode", "DisplayMode"));
            On("advance", "getTime", b => new Reply(KOk, DeviceTime()));
            On("advance", "setTime", SetTime);
            On("advance", "getTimezoneTable", b => new Reply(KOk, new JObject
            {
                ["TimezoneList"] = new JArray(TimeZoneInfo.GetSystemTimeZones().Select(z => new JObject
                {
                    ["Id"] = z.Id, ["Name"] = z.DisplayName, ["Offset"] = (int)z.BaseUtcOffset.TotalMinutes,
                }))
            }));

            On("status", "getSystemInfo", b => new Reply(KOk, SystemInfo()));
            On("status", "getSystemBaseInfo", b => new Reply(KOk, SystemBaseInfo()));
            On("status", "getSystemStatus", b => new Reply(KOk, SystemStatus()));
            On("status", "getHubInfoList", b => PageReply(b, Components("Hub").Select(HubBody).ToList(), "InfoList"));
            On("status", "getModuleInfoList", b => PageReply(b, Modules().Select(ModuleBody).ToList(), "InfoList"));
            On("status", "getFanInfoList", b => PageReply(b, Components("Fan").Select(FanBody).ToList(), "InfoList"));

            On("log", "getStatusEventLogTable", b => LogReply(b, statusLog, true));
            On("log", "getControlEventLogTable", b => LogReply(b, controlLog, false));
            On("log", "deleteLog", b => { controlLog.Clear(); return new Reply(KOk); });
            On("log", "getLog", b => new Reply(KOk, new JObject { ["FilePath"] = WriteTar("logs", "eventlog", new Dictionary<string, string>
            {
                ["status.log"] = string.Join("\n", statusLog.Select(l => l.ToString(Formatting.None))),
                ["control.log"] = string.Join("\n", controlLog.Select(l => l.ToString(Formatting.None))),
            }) }));

            On("layoutSetting", "readLayoutSetting", b => new Reply(KOk, layout));
            On("layoutSetting", "sendLayoutSetting", b =>
            {
                if (b == null || P(b, "ScreenLdus") == null) return new Reply(KBadRequest);
                layout = new JObject { ["Layout"] = b.DeepClone(), ["MagerVersion"] = Str(b, "MagerVersion") ?? "" };
                AddStatus("Layout changed", "Info", "System", "", "");
                return new Reply(KOk);
            });
            On("layoutSetting", "saveCurrentLayoutSetting", b => { savedLayout = (JObject)layout.DeepClone(); return new Reply(KOk, savedLayout); });
            On("layoutSetting", "restoreLastLayoutSetting", b => { layout = (JObject)savedLayout.DeepClone(); return new Reply(KOk, layout); });
        }

        private Reply SetSystem(JObject b, string field, string name)
        {
            JToken v = P(b, field);
            if (v == null) return new Reply(KBadRequest);
            system[name] = v.DeepClone();
            return new Reply(KOk, b);
        }

        private Reply SetTime(JObject b)
        {
            if (b == null) return new Reply(KBadRequest);
            DateTimeOffset dt;
            string given = Str(b, "dt");
            JObject stored = (JObject)b.DeepClone();
            if (!string.IsNullOrEmpty(given))
            {
                if (!DateTimeOffset.TryParse(given, out dt)) return new Reply(KBadRequest);
                stored["offsetSeconds"] = (long)(dt - DateTimeOffset.Now).TotalSeconds;
                stored["zoneMinutes"] = (int)dt.Offset.TotalMinutes;
            }
            settings["time"] = stored;
            return new Reply(KOk, DeviceTime());
        }

        private JObject DeviceTime()
        {
            JObject t = (JObject)GetSetting("time", () => new JObject { ["mode"] = 0, ["ntpServer"] = "" }).DeepClone();
            long offset = (long?)t["offsetSeconds"] ?? 0;
            int? zone = (int?)t["zoneMinutes"];
            t.Remove("offsetSeconds");
            t.Remove("zoneMinutes");
            DateTimeOffset now = DateTimeOffset.Now.AddSeconds(offset);
            t["dt"] = (zone == null ? now : now.ToOffset(TimeSpan.FromMinutes(zone.Value))).ToString("yyyy-MM-ddTHH:mm:sszzz");
            return t;
        }

        private JObject SystemInfo()
        {
            JObject s = (JObject)system.DeepClone();
            s.Remove("OledPassword");
            JObject scr = (JObject)P(P(layout, "Layout"), "Screen");
            s["ScreenWidth"] = Int(scr, "ScreenWidth");
            s["ScreenHeight"] = Int(scr, "ScreenHeight");
            s["RunTime"] = (long)(DateTime.Now - bootTime).TotalSeconds;
            return s;
        }

        private JObject SystemBaseInfo()
        {
            JObject bri = GetSetting("brightness", () => new JObject());
            return new JObject
            {
                ["SignName"] = system["SignName"], ["MacAddr"] = system["MacAddr"], ["SoftwareVersion"] = system["SoftwareVersion"],
                ["Brightness"] = Int(bri, "bri"), ["BrightMode"] = Int(bri, "briMode"), ["MaxBriLevel"] = Int(bri, "maxBriLevel"),
                ["DisplayMode"] = system["DisplayMode"], ["Time"] = DeviceTime()["dt"],
                ["HubNum"] = Components("Hub").Count(), ["ModuleNum"] = Modules().Count(), ["FanNum"] = Components("Fan").Count(),
            };
        }

        private JObject SystemStatus()
        {
            return new JObject
            {
                ["Temperature"] = 30 + Bright() / 20,
                ["DisplayStatus"] = (int)system["TestMode"] == 0 ? 1 : 2, ["TestMode"] = system["TestMode"],
                ["WarnNum"] = statusLog.Count(l => (string)l["EventLevel"] == "Warning"),
                ["ErrorNum"] = statusLog.Count(l => (string)l["EventLevel"] == "Error"),
                ["RunTime"] = (long)(DateTime.Now - bootTime).TotalSeconds,
            };
        }

        private void AddControl(string eventName, string description)
        {
            controlLog.Insert(0, new JObject
            {
                ["EventName"] = eventName, ["EventLevel"] = "Info", ["StartTime"] = Now(), ["Description"] = description,
                ["Terminal"] = caller?.Terminal ?? "", ["FromIp"] = caller?.Ip ?? "", ["Account"] = caller?.Account ?? "",
            });
        }

        private void AddStatus(string eventName, string level, string componentType, string component, string position)
        {
            string now = Now();
            statusLog.Insert(0, new JObject
            {
                ["EventName"] = eventName, ["EventLevel"] = level, ["StartTime"] = now, ["LastTime"] = now,
                ["BeginTimeStamp"] = DateTimeOffset.Now.ToUnixTimeSeconds(), ["LastTimeStamp"] = DateTimeOffset.Now.ToUnixTimeSeconds(),
                ["HappendDescription"] = eventName, ["LastDescription"] = eventName, ["Description"] = eventName + " " + component,
                ["Status"] = "Closed", ["DeviceName"] = system["SignName"], ["DeviceType"] = "LDU", ["ComponentType"] = componentType,
                ["Component"] = component, ["Position"] = position, ["Suggest"] = level == "Info" ? "" : "Check " + componentType + " " + component,
            });
        }

        /// <summary>Log table query: search by level/event/status/component type and text, then one page.</summary>
        private Reply LogReply(JObject b, List<JObject> log, bool status)
        {
            IEnumerable<JObject> rows = log;
            foreach (var f in new[] { ("level", "EventLevel"), ("event", "EventName"), ("status", "Status"), ("componentType", "ComponentType") })
            {
                List<string> wanted = Items(b, f.Item1, "type");
                if (wanted.Count > 0) rows = rows.Where(l => wanted.Contains((string)l[f.Item2]));
            }
            List<string> texts = Items(b, "text", "string");
            if (texts.Count > 0) rows = rows.Where(l => texts.Any(t => l.ToString(Formatting.None).IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0));
            List<JToken> list = rows.Cast<JToken>().ToList();
            Reply r = PageReply(b, list, "LogList");
            JObject data = (JObject)r.Data;
            data["LevelItems"] = ItemsOf(log, "EventLevel");
            data["EventItems"] = ItemsOf(log, "EventName");
            if (status)
            {
                data["StatusItems"] = ItemsOf(log, "Status");
                data["ComponentItems"] = ItemsOf(log, "ComponentType");
            }
            return r;
        }

        private static JArray ItemsOf(List<JObject> log, string field)
        {
            return new JArray(log.Select(l => (string)l[field]).Distinct().Select(v => new JObject { ["type"] = v }));
        }

        /// <summary>The values of a search list (e.g. "level":[{"type":"Error"}]) at the top of the body or one level down.</summary>
        private static List<string> Items(JObject b, string list, string field)
        {
            JToken arr = P(b, list) ?? b?.Properties().Select(p => P(p.Value, list)).FirstOrDefault(v => v != null);
            return (arr as JArray)?.Select(i => Str(i, field)).Where(v => !string.IsNullOrEmpty(v)).ToList() ?? new List<string>();
        }

        /// <summary>One page of rows: body {PageNo, RowNums} (or page/row); reply {TotalNum, listName:[...]}.</summary>
        private static Reply PageReply(JObject b, List<JToken> rows, string listName)
        {
            int page = Int(b, "PageNo", Int(b, "page", 1));
            int size = Int(b, "RowNums", Int(b, "row", 0));
            IEnumerable<JToken> sel = rows;
            if (size > 0) sel = rows.Skip((Math.Max(page, 1) - 1) * size).Take(size);
            return new Reply(KOk, new JObject { ["TotalNum"] = rows.Count, [listName] = new JArray(sel) });
        }
        #endregion

        #region Helpers
        /// <summary>Property by name, any case (the client's DTOs are serialised with their own names).</summary>
        internal static JToken P(JToken o, string name)
        {
            JToken v = (o as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return v == null || v.Type == JTokenType.Null ? null : v;
        }

        internal static string Str(JToken o, string name)
        {
            JToken v = P(o, name);
            return v == null ? null : v.Type == JTokenType.String ? (string)v : v.ToString(Formatting.None);
        }

        internal static int Int(JToken o, string name, int def = 0)
        {
            JToken v = P(o, name);
            int n;
            return v != null && int.TryParse(v.ToString(), out n) ? n : def;
        }

        private static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>Full path of a device file given as "folder/name" (what FilePath replies hold); null if not there.</summary>
        private string Resolve(string rel)
        {
            if (string.IsNullOrEmpty(rel)) return null;
            string full = Path.GetFullPath(Path.Combine(DataFolder, rel.TrimStart('/')));
            return full.StartsWith(Path.GetFullPath(DataFolder)) && File.Exists(full) ? full : null;
        }

        internal static string Md5Of(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                return string.Concat(md5.ComputeHash(fs).Select(x => x.ToString("x2")));
            }
        }
        #endregion
    }
}
