// Stands in for the vendor's cloud: cloud management (/Cloud/...), RAMS remote assistance (/Assist/..., /App/Test*)
// and the update service (/Update/...), answering {"ErrorCode":..,"Data":..} from the state it holds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>A running stand-in; Dispose stops it.</summary>
    public sealed class CloudServerHost : IDisposable
    {
        private readonly WebApplication app;

        internal CloudServerHost(WebApplication app, CloudState state)
        {
            this.app = app;
            State = state;
            BaseUrl = app.Services.GetService(typeof(IServer)) is IServer server
                ? server.Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/')
                : null;
        }

        public CloudState State { get; }
        /// <summary>The bound address, e.g. http://127.0.0.1:5080</summary>
        public string BaseUrl { get; }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
        }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            var app = Build(args, new CloudState());
            app.Run();
        }

        /// <summary>Starts the stand-in on the url (port 0 = a free port) with the seeded state.</summary>
        public static CloudServerHost Start(string url)
        {
            var state = new CloudState();
            var app = Build(new[] { "--urls", url }, state);
            app.StartAsync().GetAwaiter().GetResult();
            return new CloudServerHost(app, state);
        }

        private static WebApplication Build(string[] args, CloudState state)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            state.Seed();
            state.SetDevice(app.Configuration["Cloud:DeviceIp"] ?? state.DeviceIp,
                int.TryParse(app.Configuration["Cloud:DevicePort"], out int port) ? port : state.DevicePort);
            if (!string.IsNullOrEmpty(app.Configuration["Cloud:UpdateVersion"]))
            {
                string v = app.Configuration["Cloud:UpdateVersion"];
                int type = int.TryParse(app.Configuration["Cloud:UpdateResourceType"], out int t) ? t : 3;
                state.AddVersion(type, v, CloudState.MakeTarGz("readme.txt", "update " + v));
            }

            // "{base}/" + "/Cloud/..." after the program rewrites a base url: treat // as /
            app.Use((ctx, next) =>
            {
                ctx.Request.Path = new PathString(Regex.Replace(ctx.Request.Path.Value ?? "/", "/{2,}", "/"));
                return next(ctx);
            });
            app.UseRouting();
            new CloudRoutes(state).Map(app);
            new AssistRoutes(state).Map(app);
            new UpdateRoutes(state).Map(app);
            return app;
        }
    }

    /// <summary>Envelope and request helpers shared by the route groups.</summary>
    public abstract class RoutesBase
    {
        protected readonly CloudState S;

        protected RoutesBase(CloudState state)
        {
            S = state;
        }

        protected static IResult Reply(int code, object data = null, int status = 200)
        {
            string json = JsonConvert.SerializeObject(new { ErrorCode = code, Data = data });
            return Results.Content(json, "application/json", null, status);
        }

        protected static async Task<T> Body<T>(HttpRequest req) where T : class
        {
            using (var reader = new StreamReader(req.Body))
            {
                string text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<T>(text);
            }
        }

        /// <summary>Account and decoded password of a login body.</summary>
        protected static async Task<(string Account, string Password)> Credentials(HttpRequest req)
        {
            var p = await Body<JObject>(req);
            return (p?.GetValue("Account", StringComparison.OrdinalIgnoreCase)?.ToString(),
                CloudState.DecodePassword(p?.GetValue("Password", StringComparison.OrdinalIgnoreCase)?.ToString()));
        }

        protected static string Bearer(HttpRequest req)
        {
            string h = req.Headers.Authorization.ToString();
            return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? h.Substring(7).Trim() : null;
        }

        protected static int QueryInt(HttpRequest req, string name, int def = 0)
        {
            return int.TryParse(req.Query[name].ToString(), out int v) ? v : def;
        }

        protected static List<T> Page<T>(IEnumerable<T> rows, int pageNo, int pageRow)
        {
            if (pageRow <= 0)
            {
                return rows.ToList();
            }
            return rows.Skip((Math.Max(pageNo, 1) - 1) * pageRow).Take(pageRow).ToList();
        }

        protected static IResult Unauthorized()
        {
            return Reply(Codes.Unauthorized, null, StatusCodes.Status401Unauthorized);
        }
    }

    /// <summary>Cloud management: cloud users, their screens and layouts, config rules, templates.</summary>
    public class CloudRoutes : RoutesBase
    {
        public CloudRoutes(CloudState state) : base(state) { }

        public void Map(WebApplication app)
        {
            app.MapPost("/Cloud/UserLogin", async (HttpRequest req) =>
            {
                var (account, pwd) = await Credentials(req);
                CloudUser user;
                lock (S.Sync)
                {
                    user = S.Users.FirstOrDefault(u => string.Equals(u.Account, account, StringComparison.OrdinalIgnoreCase));
                }
                if (user == null || user.Password != pwd)
                {
                    return Reply(Codes.PasswordMismatch);
                }
                string token = S.IssueToken(false, user.UserId);
                return Reply(Codes.Ok, new { Authorization = new { Token = token }, User = user });
            });

            app.MapGet("/Cloud/GetScreenList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                lock (S.Sync)
                {
                    return Reply(Codes.Ok, new { GroupList = S.Groups });
                }
            });

            app.MapGet("/Cloud/GetScreenLayoutSetting/{screenId}", (HttpRequest req, string screenId) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                lock (S.Sync)
                {
                    var screen = S.Groups.SelectMany(g => g.ScreenList).FirstOrDefault(s => s.ScreenId == screenId);
                    if (screen == null || screen.Layout == null)
                    {
                        return Reply(Codes.NotFound);
                    }
                    return Reply(Codes.Ok, new { Config = screen.Layout });
                }
            });

            app.MapGet("/Cloud/QueryConfigRuleList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                int type = QueryInt(req, "ConfigType");
                string keyword = req.Query["Keyword"].ToString();
                lock (S.Sync)
                {
                    var rows = S.Rules.Where(r => r.ConfigType == type && (keyword.Length == 0 || (r.RuleName ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase))).ToList();
                    var page = Page(rows, QueryInt(req, "PageNo", 1), QueryInt(req, "PageRow")).Select(RuleDto).ToList();
                    return Reply(Codes.Ok, new { Total = rows.Count, RuleList = page });
                }
            });

            app.MapPost("/Cloud/ManageConfigRule", async (HttpRequest req) =>
            {
                string userId = S.CheckToken(Bearer(req), false);
                if (userId == null) return Unauthorized();
                var p = await Body<JObject>(req);
                if (p == null) return Reply(Codes.BadInput);
                int oper = p.Value<int?>("OperType") ?? 0;
                string ruleId = p.Value<string>("RuleId");
                lock (S.Sync)
                {
                    var rule = S.Rules.FirstOrDefault(r => r.RuleId == ruleId);
                    if (oper == 3)
                    {
                        if (rule == null) return Reply(Codes.NotFound);
                        S.Rules.Remove(rule);
                        return Reply(Codes.Ok);
                    }
                    if (oper != 1 && oper != 2) return Reply(Codes.BadInput);
                    if (oper == 2 && rule == null) return Reply(Codes.NotFound);
                    string name = p.Value<string>("RuleName");
                    if (string.IsNullOrEmpty(name)) return Reply(Codes.BadInput);
                    var ids = ParseIds(p.Value<string>("ScreenIds"));
                    int type = p.Value<int?>("ConfigType") ?? rule?.ConfigType ?? 0;
                    if (ids == null || !ScopeFree(type, rule?.RuleId, ids)) return Reply(Codes.BadInput);
                    if (rule == null)
                    {
                        rule = new ConfigRule { RuleId = S.NewId(), ConfigType = type };
                        S.Rules.Add(rule);
                    }
                    rule.RuleName = name;
                    rule.ConfigJson = p.Value<string>("ConfigJson");
                    rule.ScreenIds = ids;
                    rule.Operator = S.Users.FirstOrDefault(u => u.UserId == userId)?.UserName;
                    rule.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    return Reply(Codes.Ok);
                }
            });

            app.MapGet("/Cloud/GetConfigAvailableScreens", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                int type = QueryInt(req, "ConfigType");
                string ruleId = req.Query["RuleId"].ToString();
                lock (S.Sync)
                {
                    var items = S.Groups.SelectMany(g => g.ScreenList)
                        .Where(s => ScopeFree(type, ruleId, new List<string> { s.ScreenId }))
                        .Select(s => new { ItemId = s.ScreenId, ItemName = s.ScreenName }).ToList();
                    return Reply(Codes.Ok, new { ItemList = items });
                }
            });

            app.MapPost("/Cloud/SetConfigScreensScope", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                string ruleId = p?.Value<string>("RuleId");
                var ids = ParseIds(p?.Value<string>("ScreenIds"));
                lock (S.Sync)
                {
                    var rule = S.Rules.FirstOrDefault(r => r.RuleId == ruleId);
                    if (rule == null) return Reply(Codes.NotFound);
                    if (ids == null || !ScopeFree(rule.ConfigType, rule.RuleId, ids)) return Reply(Codes.BadInput);
                    rule.ScreenIds = ids;
                    rule.UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    return Reply(Codes.Ok);
                }
            });

            app.MapGet("/Cloud/GetMagerTemplateList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                string keyword = req.Query["Keyword"].ToString();
                lock (S.Sync)
                {
                    var list = S.Templates.Where(t => keyword.Length == 0 || (t.TemplateName ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase)).ToList();
                    return Reply(Codes.Ok, new { Templates = list });
                }
            });

            app.MapPost("/Cloud/AddMagerTemplate", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                var items = p?.GetValue("Items", StringComparison.OrdinalIgnoreCase) as JArray;
                if (items == null) return Reply(Codes.BadInput);
                var results = new List<int>();
                lock (S.Sync)
                {
                    foreach (JObject item in items.OfType<JObject>())
                    {
                        var t = item.ToObject<Template>();
                        if (string.IsNullOrEmpty(t.TemplateName) || string.IsNullOrEmpty(t.MagerJson))
                        {
                            results.Add(Codes.BadInput);
                            continue;
                        }
                        t.TemplateId = int.Parse(S.NewId());
                        S.Templates.Add(t);
                        results.Add(Codes.Ok);
                    }
                }
                return Reply(Codes.Ok, new { Results = results });
            });

            app.MapPost("/Cloud/RemoveMagerTemplate/{id:int}", (HttpRequest req, int id) =>
            {
                if (S.CheckToken(Bearer(req), false) == null) return Unauthorized();
                lock (S.Sync)
                {
                    return Reply(S.Templates.RemoveAll(t => t.TemplateId == id) > 0 ? Codes.Ok : Codes.NotFound);
                }
            });
        }

        private object RuleDto(ConfigRule r)
        {
            var screens = r.ScreenIds.Select(id => new
            {
                ItemId = id,
                ItemName = S.Groups.SelectMany(g => g.ScreenList).FirstOrDefault(s => s.ScreenId == id)?.ScreenName
            }).ToList();
            return new { r.RuleId, r.RuleName, r.ConfigType, r.ConfigJson, r.DistributeStatus, r.Operator, r.UpdateTime, Screens = screens };
        }

        /// <summary>A screen takes at most one rule of each type; unknown screens are refused.</summary>
        private bool ScopeFree(int type, string ruleId, List<string> ids)
        {
            var known = S.Groups.SelectMany(g => g.ScreenList).Select(s => s.ScreenId).ToHashSet();
            return ids.All(id => known.Contains(id)
                && !S.Rules.Any(r => r.ConfigType == type && r.RuleId != ruleId && r.ScreenIds.Contains(id)));
        }

        private static List<string> ParseIds(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return new List<string>();
            }
            try
            {
                return JArray.Parse(json).Select(t => t.ToString()).ToList();
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>Update service: released versions and their files.</summary>
    public class UpdateRoutes : RoutesBase
    {
        public UpdateRoutes(CloudState state) : base(state) { }

        public void Map(WebApplication app)
        {
            app.MapGet("/Update/GetSystemVersions", () =>
            {
                lock (S.Sync)
                {
                    return Reply(Codes.Ok, S.Versions.ToList());
                }
            });

            app.MapGet("/Update/DownloadFile", (HttpRequest req) =>
            {
                int type = QueryInt(req, "ResourceType");
                string version = req.Query["VersionNo"].ToString();
                lock (S.Sync)
                {
                    var v = S.Versions.FirstOrDefault(x => x.ResourceType == type && x.VersionNo == version);
                    if (v == null)
                    {
                        return Results.NotFound();
                    }
                    return Results.File(v.File, "application/octet-stream", $"upgrade-{type}-{version}.tar.gz");
                }
            });
        }
    }
}
