// Stands in for the vendor's RAMS remote-assistance service: engineers, appointments, service log,
// the customer screen's relay address, assist records and the speed-test routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace CloudServer
{
    /// <summary>
    /// Registers in-memory HTTP routes for engineer sign-in, appointments, engineer management,
    /// assist records and speed tests, all working on one shared CloudState. Sign-in looks up the
    /// account without regard to case and issues an engineer token, but only when the password
    /// matches and Enable is 1. Sign-out revokes that token. Every other route except the two speed
    /// tests first requires a valid engineer bearer token. Routes that read or change the engineer,
    /// appointment or assist-record lists do so under the S.Sync lock, and most engineer lookups
    /// treat Enable 3 as removed. Appointment listings share QueryAppointments, which filters by a
    /// comma list of statuses, by handler and by organisation, orders by appointment time and then
    /// pages. Download sends a fixed 256 KiB buffer of zeros, and upload reads the request body to
    /// the end and discards it.
    /// </summary>
    public class AssistRoutes : RoutesBase
    {
        private static readonly byte[] SpeedData = new byte[256 * 1024];

        public AssistRoutes(CloudState state) : base(state) { }

        public void Map(WebApplication app)
        {
            app.MapPost("/Assist/EnginLogin", async (HttpRequest req) =>
            {
                var (account, pwd) = await Credentials(req);
                Engineer eng;
                lock (S.Sync)
                {
                    eng = S.Engineers.FirstOrDefault(u => string.Equals(u.Account, account, StringComparison.OrdinalIgnoreCase));
                }
                if (eng == null || eng.Password != pwd || eng.Enable != 1)
                {
                    return Reply(Codes.PasswordMismatch);
                }
                return Reply(Codes.Ok, new { Token = S.IssueToken(true, eng.UserId) });
            });

            app.MapGet("/Assist/GetEngineerInfo", (HttpRequest req) =>
            {
                string userId = S.CheckToken(Bearer(req), true);
                if (userId == null) return Unauthorized();
                lock (S.Sync)
                {
                    var eng = S.Engineers.FirstOrDefault(e => e.UserId == userId && e.Enable != 3);
                    return eng == null ? Reply(Codes.NotFound) : Reply(Codes.Ok, new { User = eng });
                }
            });

            app.MapPost("/Assist/EnginLogout", (HttpRequest req) =>
            {
                string token = Bearer(req);
                if (S.CheckToken(token, true) == null) return Unauthorized();
                S.RevokeToken(token);
                return Reply(Codes.Ok);
            });

            app.MapGet("/Assist/QueryAppointmentList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                lock (S.Sync)
                {
                    return QueryAppointments(req, S.Appointments);
                }
            });

            // service log: the appointments an engineer has taken
            app.MapGet("/Assist/GetAppiontHistory", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                lock (S.Sync)
                {
                    return QueryAppointments(req, S.Appointments.Where(a => !string.IsNullOrEmpty(a.HandlerId)));
                }
            });

            app.MapPost("/Assist/EditAppointmentStatus", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                string id = p?.Value<string>("Id");
                lock (S.Sync)
                {
                    var a = S.Appointments.FirstOrDefault(x => x.Id == id);
                    if (a == null) return Reply(Codes.NotFound);
                    // a handler id takes (or assigns) the appointment, an empty one hands it back, none leaves it
                    string handlerId = p.Value<string>("HandlerId");
                    if (handlerId == string.Empty)
                    {
                        a.HandlerId = null;
                        a.ProgressUser = null;
                    }
                    else if (handlerId != null)
                    {
                        var eng = S.Engineers.FirstOrDefault(e => e.UserId == handlerId && e.Enable != 3);
                        if (eng == null) return Reply(Codes.NotFound);
                        a.HandlerId = eng.UserId;
                        a.ProgressUser = eng.UserName;
                    }
                    if (p["Remark"] != null && p["Remark"].Type != JTokenType.Null)
                    {
                        a.Remark = p.Value<string>("Remark");
                    }
                    a.Status = p.Value<int?>("Status") ?? a.Status;
                    return Reply(Codes.Ok);
                }
            });

            app.MapGet("/Assist/QueryEngineerList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                lock (S.Sync)
                {
                    var rows = S.Engineers.Where(e => e.Enable != 3).ToList();
                    return Reply(Codes.Ok, new { Total = rows.Count, Records = Page(rows, QueryInt(req, "PageNo", 1), QueryInt(req, "PageRow")) });
                }
            });

            app.MapGet("/Assist/GetAssignEngineerList", (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                string keyword = req.Query["Keyword"].ToString();
                lock (S.Sync)
                {
                    var list = S.Engineers
                        .Where(e => e.Enable != 3 && (keyword.Length == 0 || (e.UserName ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase)))
                        .Select(e => new
                        {
                            e.UserId,
                            e.UserName,
                            Workload = S.Appointments.Count(a => a.HandlerId == e.UserId),
                            IsOnline = e.Enable == 1,
                            IsOn = S.IsOnline(e.UserId)
                        }).ToList();
                    return Reply(Codes.Ok, new { EgineerList = list });
                }
            });

            app.MapPost("/Assist/AddEngineerInfo", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                var eng = p?.ToObject<Engineer>();
                if (eng == null || string.IsNullOrEmpty(eng.Account) || string.IsNullOrEmpty(eng.UserName)) return Reply(Codes.BadInput);
                lock (S.Sync)
                {
                    if (S.Engineers.Any(e => e.Enable != 3 && string.Equals(e.Account, eng.Account, StringComparison.OrdinalIgnoreCase)))
                    {
                        return Reply(Codes.BadInput);
                    }
                    eng.UserId = S.NewId();
                    eng.Permits = p["PagePermits"]?.ToObject<List<int>>() ?? new List<int>();
                    eng.Password = eng.Account;
                    S.Engineers.Add(eng);
                }
                return Reply(Codes.Ok);
            });

            app.MapPost("/Assist/EditEngineerInfo", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                string userId = p?.Value<string>("UserId");
                lock (S.Sync)
                {
                    var eng = S.Engineers.FirstOrDefault(e => e.UserId == userId && e.Enable != 3);
                    if (eng == null) return Reply(Codes.NotFound);
                    bool fromManage = p.Value<bool?>("FromManage") ?? false;
                    string pwd = p.Value<string>("Password");
                    if (!string.IsNullOrEmpty(pwd))
                    {
                        if (!fromManage && CloudState.DecodePassword(p.Value<string>("OldPassword")) != eng.Password)
                        {
                            return Reply(Codes.PasswordMismatch);
                        }
                        eng.Password = CloudState.DecodePassword(pwd);
                    }
                    if (fromManage)
                    {
                        var changed = p.ToObject<Engineer>();
                        eng.UserName = changed.UserName ?? eng.UserName;
                        eng.UserRole = changed.UserRole;
                        eng.Title = changed.Title;
                        eng.NoticeFlag = changed.NoticeFlag;
                        eng.Email = changed.Email;
                        eng.Enable = changed.Enable;
                        eng.Experience = changed.Experience;
                        eng.Contact = changed.Contact;
                        eng.Social = changed.Social ?? string.Empty;
                        eng.Permits = p["PagePermits"]?.ToObject<List<int>>() ?? eng.Permits;
                    }
                    return Reply(Codes.Ok);
                }
            });

            app.MapGet("/Assist/GetClientConnection/{recordId}", (HttpRequest req, string recordId) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                lock (S.Sync)
                {
                    if (!S.Appointments.Any(a => a.Id == recordId)) return Reply(Codes.NotFound);
                    return Reply(Codes.Ok, new { ServerIp = S.DeviceIp, Port = S.DevicePort });
                }
            });

            app.MapGet("/Assist/QueryDataList/{dataKey}", (HttpRequest req, string dataKey) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                Func<Appointment, string> field = dataKey == "organization" ? a => a.ApplyOrg
                    : dataKey == "sign_model" ? a => a.SignType : (Func<Appointment, string>)null;
                if (field == null) return Reply(Codes.NotFound);
                lock (S.Sync)
                {
                    var items = S.Appointments.Select(field).Where(v => !string.IsNullOrEmpty(v)).Distinct()
                        .Select(v => new { ItemId = v, ItemName = v }).ToList();
                    return Reply(Codes.Ok, new { ItemList = items });
                }
            });

            app.MapPost("/Assist/UploadAppointmentAssists", async (HttpRequest req) =>
            {
                if (S.CheckToken(Bearer(req), true) == null) return Unauthorized();
                var p = await Body<JObject>(req);
                var records = p?.GetValue("Records", StringComparison.OrdinalIgnoreCase)?.ToObject<List<AssistRecord>>();
                if (records == null) return Reply(Codes.BadInput);
                lock (S.Sync)
                {
                    S.AssistRecords.AddRange(records);
                }
                return Reply(Codes.Ok);
            });

            app.MapGet("/App/TestDown", () => Results.Bytes(SpeedData, "application/octet-stream"));

            app.MapPost("/App/TestUp", async (HttpRequest req) =>
            {
                await req.Body.CopyToAsync(Stream.Null);
                return Reply(Codes.Ok);
            });
        }

        /// <summary>PageNo from 1, PageRow 0 = all; Status is a comma list; HandlerId filters the taker.</summary>
        private IResult QueryAppointments(HttpRequest req, IEnumerable<Appointment> source)
        {
            var status = req.Query["Status"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            string handler = req.Query["HandlerId"].ToString(), org = req.Query["ApplyOrg"].ToString();
            var rows = source.Where(a => (status.Length == 0 || status.Contains(a.Status.ToString()))
                    && (handler.Length == 0 || a.HandlerId == handler) && (org.Length == 0 || a.ApplyOrg == org))
                .OrderBy(a => a.AppointmentTime).ToList();
            var page = Page(rows, QueryInt(req, "PageNo", 1), QueryInt(req, "PageRow"));
            return Reply(Codes.Ok, new { Total = rows.Count, Records = page });
        }
    }
}
