// Stands in for the vendor's cloud: the state behind the cloud-management, RAMS remote-assistance and update routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>Server-side error codes of the cloud envelope {ErrorCode, Data}.</summary>
    public static class Codes
    {
        public const int Ok = 0;
        public const int BadInput = 10000;
        public const int PasswordMismatch = 10006;
        public const int NotFound = 10010;
        public const int Unauthorized = 401;
    }

    public class CloudUser
    {
        public string UserId { get; set; }
        public string Account { get; set; }
        public string UserName { get; set; }
        public string Avatar { get; set; } = string.Empty;
        [Newtonsoft.Json.JsonIgnore]
        public string Password { get; set; }
    }

    public class Engineer
    {
        public string UserId { get; set; }
        public string Account { get; set; }
        public string UserName { get; set; }
        public string Avatar { get; set; } = string.Empty;
        public int UserRole { get; set; }
        public string Title { get; set; }
        public int NoticeFlag { get; set; }
        public string Email { get; set; }
        public int Enable { get; set; } = 1;
        public int Experience { get; set; }
        public List<int> Permits { get; set; } = new List<int>();
        public string Contact { get; set; }
        public string Social { get; set; } = string.Empty;
        [Newtonsoft.Json.JsonIgnore]
        public string Password { get; set; }
    }

    /// <summary>Status: 1 appointed, 2 assigned, 3 calling, 4 operating, 5 fixed (the program's AssistStatus and its "3" query).</summary>
    public class Appointment
    {
        public string Id { get; set; }
        public string ApplyUser { get; set; }
        public string ApplyOrg { get; set; }
        public string CreateTime { get; set; }
        public string AppointmentTime { get; set; }
        public string SignName { get; set; }
        public string SignType { get; set; }
        public string SignMac { get; set; }
        public string SignAddr { get; set; }
        public string SignWidth { get; set; }
        public string SignHeight { get; set; }
        public string HandlerId { get; set; }
        public string ProgressUser { get; set; }
        public string Remark { get; set; }
        public int ConnectStatus { get; set; }
        public int ConnectSpeed { get; set; } = -1;
        public long Duration { get; set; }
        public int Status { get; set; }
    }

    public class Screen
    {
        public string ScreenId { get; set; }
        public string ScreenName { get; set; }
        public int Status { get; set; } = 1;
        public string HttpRequestIp { get; set; }
        public int HttpRequestPort { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public JToken Layout { get; set; }
    }

    public class ScreenGroup
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string OrgName { get; set; }
        public List<Screen> ScreenList { get; set; } = new List<Screen>();
    }

    public class ConfigRule
    {
        public string RuleId { get; set; }
        public string RuleName { get; set; }
        public int ConfigType { get; set; }
        public string ConfigJson { get; set; }
        public int DistributeStatus { get; set; }
        public string Operator { get; set; }
        public string UpdateTime { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public List<string> ScreenIds { get; set; } = new List<string>();
    }

    public class Template
    {
        public int TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string MagerJson { get; set; }
        public string PreviewData { get; set; }
    }

    public class ReleasedVersion
    {
        public int ResourceType { get; set; }
        public string VersionNo { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public byte[] File { get; set; }
    }

    public class AssistRecord
    {
        public string AppointId { get; set; }
        public string RequestCmd { get; set; }
        public int ReturnCode { get; set; }
        public int Progress { get; set; }
    }

    /// <summary>Everything the stand-in holds; all members are guarded by <see cref="Sync"/>.</summary>
    public class CloudState
    {
        private class TokenInfo
        {
            public bool IsEngineer;
            public string UserId;
            public DateTime Expires;
        }

        public readonly object Sync = new object();
        private readonly Dictionary<string, TokenInfo> tokens = new Dictionary<string, TokenInfo>();
        private int nextId = 100;

        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(2);
        /// <summary>Address of the screen controller (ScreenDevice stand-in) the cloud screens and the assist relay point at.</summary>
        public string DeviceIp { get; set; } = "127.0.0.1";
        public int DevicePort { get; set; } = 80;

        public List<CloudUser> Users { get; } = new List<CloudUser>();
        public List<Engineer> Engineers { get; } = new List<Engineer>();
        public List<Appointment> Appointments { get; } = new List<Appointment>();
        public List<ScreenGroup> Groups { get; } = new List<ScreenGroup>();
        public List<ConfigRule> Rules { get; } = new List<ConfigRule>();
        public List<Template> Templates { get; } = new List<Template>();
        public List<ReleasedVersion> Versions { get; } = new List<ReleasedVersion>();
        public List<AssistRecord> AssistRecords { get; } = new List<AssistRecord>();

        public string NewId()
        {
            lock (Sync)
            {
                return (++nextId).ToString();
            }
        }

        #region tokens

        public string IssueToken(bool isEngineer, string userId)
        {
            string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
            lock (Sync)
            {
                tokens[token] = new TokenInfo { IsEngineer = isEngineer, UserId = userId, Expires = DateTime.UtcNow + TokenLifetime };
            }
            return token;
        }

        /// <summary>User id behind a live token of the given kind, else null.</summary>
        public string CheckToken(string token, bool isEngineer)
        {
            lock (Sync)
            {
                if (token != null && tokens.TryGetValue(token, out var info) && info.IsEngineer == isEngineer && info.Expires > DateTime.UtcNow)
                {
                    return info.UserId;
                }
                return null;
            }
        }

        public void RevokeToken(string token)
        {
            lock (Sync)
            {
                tokens.Remove(token ?? string.Empty);
            }
        }

        /// <summary>Lets every issued token run out (as after a long idle time).</summary>
        public void ExpireTokens()
        {
            lock (Sync)
            {
                foreach (var t in tokens.Values)
                {
                    t.Expires = DateTime.UtcNow.AddSeconds(-1);
                }
            }
        }

        public bool IsOnline(string userId)
        {
            lock (Sync)
            {
                return tokens.Values.Any(t => t.IsEngineer && t.UserId == userId && t.Expires > DateTime.UtcNow);
            }
        }

        #endregion

        public static string DecodePassword(string base64)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public void AddVersion(int resourceType, string versionNo, byte[] file)
        {
            lock (Sync)
            {
                Versions.RemoveAll(v => v.ResourceType == resourceType);
                Versions.Add(new ReleasedVersion { ResourceType = resourceType, VersionNo = versionNo, File = file });
            }
        }

        /// <summary>A gzip'ed tar holding one text file, the form the program's updater unpacks.</summary>
        public static byte[] MakeTarGz(string fileName, string content)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionLevel.Optimal, true))
                using (var tar = new System.Formats.Tar.TarWriter(gz, System.Formats.Tar.TarEntryFormat.Pax, false))
                {
                    var entry = new System.Formats.Tar.PaxTarEntry(System.Formats.Tar.TarEntryType.RegularFile, fileName);
                    entry.DataStream = new MemoryStream(Encoding.UTF8.GetBytes(content));
                    tar.WriteEntry(entry);
                }
                return ms.ToArray();
            }
        }

        /// <summary>A small layout: one LDU, one port, one hub of 2x2 modules of 128x128 pixels.</summary>
        public static JToken MakeLayout(string mac)
        {
            var modules = new JArray();
            for (int i = 0; i < 4; i++)
            {
                modules.Add(new JObject
                {
                    ["ModuleId"] = i + 1, ["PortHubId"] = 1, ["PosX"] = (i % 2) * 128, ["PosY"] = (i / 2) * 128,
                    ["ModuleWidth"] = 128, ["ModuleHeight"] = 128, ["InUsed"] = 1, ["Coodinate"] = $"{i % 2},{i / 2}"
                });
            }
            var hub = new JObject
            {
                ["CmpType"] = "Hub", ["CmpAddr"] = 1, ["PosX"] = 0, ["PosY"] = 0, ["HubWidth"] = 256, ["HubHeight"] = 256,
                ["ModuleWidth"] = 128, ["ModuleHeight"] = 128, ["ModuleXCount"] = 2, ["ModuleYCount"] = 2, ["Coodinate"] = "0,0",
                ["ModuleList"] = modules
            };
            var port = new JObject
            {
                ["PortNo"] = 1, ["PortX"] = 0, ["PortY"] = 0, ["PortWidth"] = 256, ["PortHeight"] = 256,
                ["BackupInfo"] = new JObject { ["IsBackup"] = 0, ["PortNo"] = 0, ["BackupMac"] = string.Empty },
                ["ComponentList"] = new JArray { hub }
            };
            var ldu = new JObject
            {
                ["LduMac"] = mac, ["LduX"] = 0, ["LduY"] = 0, ["LduWidth"] = 256, ["LduHeight"] = 256,
                ["lduSetting"] = new JObject { ["IsBackup"] = 0, ["IsMaster"] = 1 },
                ["LduPorts"] = new JArray { port }
            };
            return new JObject
            {
                ["DviRect"] = new JObject { ["PosX"] = 0, ["PosY"] = 0, ["Width"] = 256, ["Height"] = 256 },
                ["Screen"] = new JObject { ["ScreenX"] = 0, ["ScreenY"] = 0, ["ScreenWidth"] = 256, ["ScreenHeight"] = 256 },
                ["Fps"] = 60, ["ScreenType"] = 1,
                ["ScreenLdus"] = new JArray { ldu }
            };
        }

        /// <summary>Users, engineers, screens and appointments to start from.</summary>
        public void Seed()
        {
            lock (Sync)
            {
                Users.Add(new CloudUser { UserId = "1", Account = "user", UserName = "Cloud User", Password = "123456" });
                Engineers.Add(new Engineer
                {
                    UserId = "1", Account = "admin", UserName = "Administrator", Password = "admin123", UserRole = 1,
                    Title = "Manager", Permits = new List<int> { 1, 2, 3, 4, 5 }, Social = string.Empty
                });
                Engineers.Add(new Engineer
                {
                    UserId = "2", Account = "engineer", UserName = "Engineer One", Password = "123456", UserRole = 2,
                    Title = "Engineer", Permits = new List<int> { 1, 2 }, Social = string.Empty
                });
                var group = new ScreenGroup { GroupId = "1", GroupName = "Group A", OrgName = "Org A" };
                group.ScreenList.Add(new Screen { ScreenId = "1", ScreenName = "Screen 1", Status = 1, Layout = MakeLayout("00-11-22-33-44-01") });
                group.ScreenList.Add(new Screen { ScreenId = "2", ScreenName = "Screen 2", Status = 2, Layout = MakeLayout("00-11-22-33-44-02") });
                Groups.Add(group);
                var now = DateTime.Now;
                for (int i = 0; i < 5; i++)
                {
                    Appointments.Add(new Appointment
                    {
                        Id = (i + 1).ToString(), ApplyUser = $"Customer {i + 1}", ApplyOrg = i % 2 == 0 ? "Org A" : "Org B",
                        CreateTime = now.AddHours(-10 + i).ToString("yyyy-MM-dd HH:mm:ss"),
                        AppointmentTime = now.AddHours(i).ToString("yyyy-MM-dd HH:mm:ss"),
                        SignName = $"Sign {i + 1}", SignType = i % 2 == 0 ? "MagerPro" : "Mager", SignMac = $"00-11-22-33-55-0{i + 1}",
                        SignAddr = "Street " + (i + 1), SignWidth = "256", SignHeight = "256", Status = i < 2 ? 1 : i < 3 ? 2 : 3
                    });
                }
                // the assigned one (status 2) waits for Engineer One
                Appointments[2].HandlerId = "2";
                Appointments[2].ProgressUser = "Engineer One";
                nextId = 100;
            }
            AddVersion(3, "1.0.0.0", MakeTarGz("readme.txt", "update tool 1.0.0.0"));
        }

        /// <summary>Points every cloud screen at the screen controller.</summary>
        public void SetDevice(string ip, int port)
        {
            lock (Sync)
            {
                DeviceIp = ip;
                DevicePort = port;
                foreach (var s in Groups.SelectMany(g => g.ScreenList))
                {
                    s.HttpRequestIp = ip;
                    s.HttpRequestPort = port;
                }
            }
        }
    }
}
