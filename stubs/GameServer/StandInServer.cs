// Stands in for the game's servers: one Kestrel process on 127.0.0.1 serving the REST API, the socket.io
// sockets, the file and upload hosts and the channel key, routed by path only, plus a control API for tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public sealed class StandInServer : IDisposable
    {
        public const string ChannelKey = "standin-channel-key";
        readonly WebApplication mApp;
        readonly SocketHub mHub;

        public ServerState State { get; } = new ServerState();
        public int Port { get; }
        public string Host => State.Host;

        StandInServer(int _port)
        {
            mHub = new SocketHub(State);
            WebApplicationBuilder b = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ContentRootPath = AppContext.BaseDirectory, Args = new[] { "--hostBuilder:reloadConfigOnChange=false" },
            });
            b.Logging.ClearProviders();
            b.Services.AddSingleton<IHostLifetime, NoLifetime>(); // Ctrl+C and SIGTERM stay with the process, not the host
            b.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, _port));
            mApp = b.Build();
            mApp.UseWebSockets();
            mApp.Run(Handle);
            mApp.StartAsync().GetAwaiter().GetResult();
            string addr = mApp.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Port = new Uri(addr).Port;
            State.Host = "127.0.0.1:" + Port;
        }

        public static StandInServer Start(int _port = 0) => new StandInServer(_port);

        // Sends one socket.io event to every connected socket of that kind ("game", "notify", "match") whose user id
        // is the target, or, for "game", to the whole room when the target is a room key "server_id:room_id".
        // Returns how many sockets got it.
        public int Push(string _target, string _kind, string _eventName, string _json)
        {
            lock (State)
                return mHub.Push(_target, _kind, _eventName, JsonNode.Parse(_json));
        }

        // Every "action" a game socket sent in that room, as JSON text, oldest first.
        public List<string> ReceivedActions(string _roomKey)
        {
            lock (State)
                return State.Actions.TryGetValue(_roomKey, out List<string> l) ? l.ToList() : new List<string>();
        }

        // Closes the sockets Push would reach, without a leave: the client sees a dropped connection.
        public int Drop(string _target, string _kind)
        {
            lock (State)
                return mHub.Drop(_target, _kind);
        }

        // The payment provider's answer for a cash purchase: credits it and sends push 1001.
        public bool Paid(string _transid)
        {
            lock (State)
            {
                if (!State.Payments.Remove(_transid, out var p))
                    return false;
                Goods g = State.Catalogue.First(x => x.Id == p.Goods);
                User u = State.Users[p.User];
                u.Point += g.Gives * p.Amount;
                u.TotalPayment += g.Price * p.Amount;
                mHub.Notify(u.Id, new JsonObject { ["type"] = 1001, ["transid"] = _transid });
                return true;
            }
        }

        public void Dispose()
        {
            lock (State)
                mHub.Drop(null, null);
            mApp.StopAsync().Wait(TimeSpan.FromSeconds(5));
            ((IDisposable)mApp).Dispose();
        }

        sealed class NoLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken _token) => Task.CompletedTask;
            public Task StopAsync(CancellationToken _token) => Task.CompletedTask;
        }

        sealed class Req
        {
            public string Method, Path, Auth, Body;
            public IQueryCollection Query;
            public IFormCollection Form;
            public Dictionary<string, (byte[] Data, string Type, string Name)> Files = new Dictionary<string, (byte[], string, string)>();
            public string F(string _k) => Form != null && Form.TryGetValue(_k, out var v) ? v.ToString() : null;
            public string Q(string _k) => Query.TryGetValue(_k, out var v) ? v.ToString() : null;
        }

        sealed record Reply(int Status, string Type, byte[] Data);

        async Task Handle(HttpContext _ctx)
        {
            HttpRequest q = _ctx.Request;
            if (q.Path.StartsWithSegments("/socket.io"))
            {
                if (_ctx.WebSockets.IsWebSocketRequest)
                    await mHub.Accept(_ctx);
                else
                    _ctx.Response.StatusCode = 400;
                return;
            }
            Req r = new Req { Method = q.Method, Path = q.Path.Value ?? "/", Query = q.Query, Auth = q.Headers.Authorization.ToString() };
            // Every host name reaches this one handler, since the Host header is never read: API,
            // file, upload and control paths share one address instead of living on separate
            // hosts.
            if (q.HasFormContentType && !r.Path.StartsWith("/standin/"))
            {
                r.Form = await q.ReadFormAsync();
                foreach (IFormFile f in r.Form.Files)
                {
                    MemoryStream m = new MemoryStream();
                    await f.CopyToAsync(m);
                    r.Files[f.Name] = (m.ToArray(), f.ContentType ?? string.Empty, f.FileName ?? string.Empty);
                }
            }
            else if (HttpMethods.IsPost(q.Method))
            {
                r.Body = await new StreamReader(q.Body).ReadToEndAsync();
            }
            Reply a;
            lock (State)
                a = Route(r);
            _ctx.Response.StatusCode = a.Status;
            _ctx.Response.ContentType = a.Type;
            await _ctx.Response.Body.WriteAsync(a.Data);
        }

        static Reply Json(JsonNode _n, int _status = 200) => new Reply(_status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(_n.ToJsonString(ServerState.Opt)));

        static Reply Ok(JsonObject _o = null)
        {
            JsonObject o = new JsonObject { ["error"] = 0 };
            foreach (var kv in _o ?? new JsonObject())
                o[kv.Key] = kv.Value?.DeepClone();
            return Json(o);
        }

        static Reply Err(int _code, string _key = null, JsonNode _value = null)
        {
            JsonObject o = new JsonObject { ["error"] = _code };
            if (_key != null)
                o[_key] = _value;
            return Json(o);
        }

        static int Int(string _s, int _default = 0) => double.TryParse(_s, out double d) ? (int)d : _default;

        Reply Route(Req r)
        {
            ServerState s = State;
            string p = r.Path;
            // The file host: a GET for a name with an extension (no API path has one) is a file: held, or 404.
            if (r.Method == "GET" && s.Files.TryGetValue(p.TrimStart('/'), out var file))
                return new Reply(200, file.Type, file.Data);
            if (r.Method == "GET" && Path.HasExtension(p))
                return new Reply(404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not Found"));
            if (p.StartsWith("/standin/"))
                return Control(r);
            switch (p)
            {
                case "/":
                    return r.Method == "POST" ? Upload(r) : Err(404);
                case "/channelKey":
                    return new Reply(200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(ChannelKey));
                case "/users/register/send_sms_authcode":
                    {
                        if (string.IsNullOrEmpty(r.F("phone")))
                            return Err(1);
                        // Unlike a real SMS service, no text message goes out: the code is only
                        // printed to the console and kept for /standin/sms.
                        string code = s.Rnd.Next(1000, 10000).ToString();
                        s.SmsCodes[r.F("phone")] = code;
                        Console.WriteLine("SMS to " + r.F("phone") + ": " + code);
                        return Ok();
                    }
                case "/users/register":
                    {
                        string phone = r.F("phone"), name = r.F("username");
                        if (string.IsNullOrEmpty(phone) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(r.F("password")))
                            return Err(1);
                        if (!s.SmsCodes.TryGetValue(phone, out string code) || code != r.F("phone_authcode"))
                            return Err(402);
                        if (s.Users.Values.Any(u => u.Phone == phone))
                            return Err(409);
                        if (s.Users.Values.Any(u => u.Username == name))
                            return Err(410);
                        s.SmsCodes.Remove(phone);
                        s.AddUser(phone, r.F("password"), name);
                        return Ok();
                    }
                case "/users/login":
                    {
                        string login = r.F("phone");
                        User u = s.Users.Values.FirstOrDefault(x => x.Phone == login || x.Username == login);
                        if (u == null || u.Password != r.F("password"))
                            return Err(403, "user", null);
                        JsonObject pj = s.Profile(u);
                        pj["authorization"] = s.Login(u);
                        return Ok(new JsonObject { ["user"] = pj });
                    }
                case "/users/logined":
                    return s.Tokens.TryGetValue(r.Auth, out User me) ? Ok(new JsonObject { ["user"] = s.Profile(me) }) : Err(401, "user", null);
            }
            if (!s.Tokens.TryGetValue(r.Auth, out User user))
                return Err(401);
            return Api(r, user) ?? Err(404);
        }

        Reply Api(Req r, User u)
        {
            ServerState s = State;
            string p = r.Path;
            string[] seg = p.Trim('/').Split('/');
            string last = seg[seg.Length - 1];
            switch (p)
            {
                case "/users/my_profile":
                    return Ok(new JsonObject { ["user"] = s.Profile(u) });
                case "/users/profiles":
                    return Ok(new JsonObject
                    {
                        ["list"] = new JsonArray((r.Q("user_list") ?? string.Empty).Split(',').Select(x => Int(x, -1)).Distinct()
                            .Where(s.Users.ContainsKey).Select(x => (JsonNode)s.Profile(s.Users[x])).ToArray())
                    });
                case "/users/logout":
                    s.Tokens.Remove(r.Auth);
                    return Ok();
                case "/users/room":
                    {
                        Room room = s.RoomOf(u.Id);
                        return Ok(new JsonObject { ["room"] = room == null ? null : s.RoomJson(room, room.Password) });
                    }
                case "/users/notify-server":
                    return Ok(new JsonObject { ["server"] = s.Host });
                case "/users/avatar-token":
                    {
                        string t = "up_" + u.Id + "_" + s.RandomHex(16);
                        s.UploadTokens[t] = u.Id;
                        return Ok(new JsonObject { ["token"] = t });
                    }
                case "/users/packages":
                    return Ok(new JsonObject
                    {
                        ["result"] = new JsonArray(s.Catalogue.Where(g => u.Bag.GetValueOrDefault(g.Id) > 0)
                            .Select(g => (JsonNode)s.GoodsJson(g, u.Bag[g.Id])).ToArray())
                    });
                case "/games/rank":
                    {
                        JsonObject rank = new JsonObject();
                        foreach (var kv in u.Record)
                            rank[kv.Key] = kv.Value;
                        return Ok(new JsonObject { ["rank"] = rank });
                    }
                case "/games/histories":
                    return Ok(new JsonObject { ["list"] = ReplayList(s.Replays.Values.Where(x => x.Users.Contains(u.Id))) });
                case "/props/replay/list":
                    return Ok(new JsonObject { ["list"] = ReplayList(u.Bought.Select(x => s.Replays[x])) });
                case "/props/replay":
                    {
                        int id = Int(r.F("id"));
                        if (!s.Replays.ContainsKey(id))
                            return Err(404);
                        if (!u.Bought.Contains(id))
                        {
                            if (!Use(u, 1))
                                return Err(411);
                            u.Bought.Add(id);
                        }
                        return Ok();
                    }
                case "/props/rename":
                    {
                        string name = r.F("new_name");
                        if (string.IsNullOrEmpty(name))
                            return Err(1);
                        if (s.Users.Values.Any(x => x.Username == name))
                            return Err(410);
                        if (!Use(u, 3))
                            return Err(411);
                        u.Username = name;
                        return Ok();
                    }
                case "/props/speaker":
                    {
                        if (!Use(u, 2))
                            return Err(411);
                        JsonObject m = new JsonObject { ["type"] = 600, ["sender"] = s.Brief(u), ["content"] = r.F("content") ?? string.Empty };
                        foreach (int id in s.Users.Keys)
                            mHub.Notify(id, m);
                        return Ok();
                    }
                case "/props/choose-figure":
                    {
                        Goods g = s.Catalogue.FirstOrDefault(x => x.Id == Int(r.F("good_id")) && x.Kind == "image");
                        if (g == null || u.Bag.GetValueOrDefault(g.Id) < 1)
                            return Err(411);
                        u.Image = "goods/" + g.Id + ".png";
                        return Ok();
                    }
                case "/stores/goods/buy":
                    {
                        Goods g = s.Catalogue.FirstOrDefault(x => x.Id == Int(r.F("id")));
                        int amount = Int(r.F("amount"));
                        if (g == null || amount < 1)
                            return Err(1);
                        if (g.Kind == "point")
                        {
                            // No payment provider is contacted. The transaction id is made here,
                            // and nothing is credited until a caller runs Paid with it.
                            string trans = "T" + s.NextId() + s.RandomHex(8);
                            s.Payments[trans] = (u.Id, g.Id, amount);
                            return Ok(new JsonObject { ["transid"] = trans });
                        }
                        if (u.Coins < g.Price * amount)
                            return Err(420);
                        u.Coins -= g.Price * amount;
                        u.Bag[g.Id] = u.Bag.GetValueOrDefault(g.Id) + amount;
                        return Ok();
                    }
                case "/attendance/presents":
                    return Ok(new JsonObject { ["day_presents_dict"] = new JsonArray(s.SignPresents.Select(d => (JsonNode)Presents(d)).ToArray()) });
                case "/attendance/sign-calendar":
                    return Ok(new JsonObject { ["days"] = u.SignDays, ["sign_today"] = u.LastSign.Date == DateTime.Today });
                case "/attendance/sign":
                    {
                        if (u.LastSign.Date == DateTime.Today)
                            return Err(430);
                        u.SignDays = u.SignDays >= 7 ? 1 : u.SignDays + 1;
                        u.LastSign = DateTime.Now;
                        int[] d = s.SignPresents[u.SignDays - 1];
                        u.Bag[d[0]] = u.Bag.GetValueOrDefault(d[0]) + d[1];
                        return Ok(new JsonObject { ["days"] = u.SignDays, ["present"] = Presents(d) });
                    }
                case "/friends/list":
                    return Ok(new JsonObject { ["list"] = new JsonArray(u.Friends.Select(id => (JsonNode)FriendJson(s.Users[id])).ToArray()) });
                case "/friends/search":
                    {
                        string key = r.F("key") ?? string.Empty;
                        User f = s.Users.Values.FirstOrDefault(x => x.Id.ToString() == key || x.Username == key);
                        return f == null ? Err(404) : Ok(new JsonObject { ["user"] = s.Profile(f) });
                    }
                case "/friends/add":
                    {
                        if (!s.Users.TryGetValue(Int(r.F("id")), out User f))
                            return Err(404);
                        if (f == u || u.Friends.Contains(f.Id))
                            return Err(409);
                        if (!f.Requests.Contains(u.Id))
                            f.Requests.Add(u.Id);
                        mHub.Notify(f.Id, new JsonObject { ["type"] = 101, ["user"] = s.Brief(u) });
                        return Ok();
                    }
                case "/friends/accept":
                case "/friends/decline":
                    {
                        int id = Int(r.F("id"));
                        if (!u.Requests.Remove(id) || !s.Users.TryGetValue(id, out User f))
                            return Err(404);
                        bool accept = last == "accept";
                        if (accept)
                        {
                            u.Friends.Add(id);
                            f.Friends.Add(u.Id);
                        }
                        mHub.Notify(id, new JsonObject { ["type"] = accept ? 103 : 102, ["user"] = s.Brief(u) });
                        return Ok();
                    }
                case "/servers/list_room":
                    {
                        string type = r.Q("game_type"), server = r.Q("server_id");
                        return Ok(new JsonObject
                        {
                            ["rooms"] = new JsonArray(s.Rooms.Values.Where(x => x.GameType.ToString() == type && (server == null || x.ServerId.ToString() == server))
                                .Select(x => (JsonNode)s.RoomJson(x, x.Locked ? "1" : "0")).ToArray())
                        });
                    }
                case "/servers/new":
                    {
                        int type = Int(r.F("game_type"));
                        string pass = string.IsNullOrEmpty(r.F("locked")) ? "0" : r.F("locked");
                        if (type < 1 || type > 3 || (pass != "0" && pass.Length < 6))
                            return Err(1);
                        Room room = s.NewRoom(u.Id, type, string.IsNullOrEmpty(r.F("name")) ? "房间" : r.F("name"), pass,
                            Int(r.F("speech_timeout")), Math.Max(1, Int(r.F("server_id"), 1)));
                        return Ok(new JsonObject { ["room"] = s.RoomJson(room, room.Password) });
                    }
                case "/servers/validate-password":
                    {
                        Room room = s.Rooms.GetValueOrDefault(Int(r.F("room_id")));
                        return room == null ? Err(404, "result", false) : Ok(new JsonObject { ["result"] = room.Password == r.F("locked") });
                    }
                case "/servers/quick_join":
                    {
                        int type = Int(r.F("game_type"), 1);
                        Room room = s.Rooms.Values.Where(x => x.GameType == type && !x.Locked && x.Status == 0 && x.Seats.Contains(-1))
                            .OrderByDescending(x => x.Seats.Count(y => y != -1)).FirstOrDefault() ?? s.NewRoom(u.Id, type, "快速游戏", "0");
                        mHub.Notify(u.Id, new JsonObject { ["type"] = 700, ["url"] = s.Host, ["game"] = room.Key, ["name"] = room.Name });
                        return Ok();
                    }
                case "/servers/invite_join_room":
                    {
                        Room room = s.RoomOf(u.Id);
                        if (room == null)
                            return Err(404);
                        JsonObject m = new JsonObject
                        {
                            ["type"] = 400, ["inviter"] = s.Brief(u),
                            ["room"] = new JsonObject
                            {
                                ["logic_server_url"] = s.Host, ["server_id"] = room.ServerId, ["room_id"] = room.Id,
                                ["name"] = room.Name, ["locked"] = room.Password,
                            },
                        };
                        foreach (string id in (r.F("users") ?? string.Empty).Split(','))
                        {
                            room.Invited.Add(Int(id));
                            mHub.Notify(Int(id), m);
                        }
                        return Ok();
                    }
                case "/matching/request_matching":
                    if (!s.MatchQueue.Contains(u.Id))
                        s.MatchQueue.Add(u.Id);
                    mHub.TryMatch(Int(r.F("game_type"), 1));
                    return Ok();
                case "/matching/request_cancel":
                    s.MatchQueue.Remove(u.Id);
                    return Ok();
            }
            if (seg.Length == 3 && seg[0] == "users" && seg[2] == "profile")
                return s.Users.TryGetValue(Int(seg[1]), out User f) ? Ok(new JsonObject { ["user"] = s.Profile(f) }) : Err(404);
            if (p.StartsWith("/users/ranks/"))
                return Ranking(u, seg[2], seg.Length > 3 && seg[3] == "me", Int(r.Q("page"), 1));
            if (p.StartsWith("/stores/goods/list/"))
            {
                string kind = last == "props" ? "props" : last == "image" ? "image" : "point";
                return Ok(new JsonObject { ["goods"] = new JsonArray(s.Catalogue.Where(g => g.Kind == kind).Select(g => (JsonNode)s.GoodsJson(g)).ToArray()) });
            }
            if (p.StartsWith("/announcements/list/"))
            {
                return Ok(new JsonObject
                {
                    ["messages"] = new JsonArray(s.Announcements.Skip((Int(last, 1) - 1) * 10).Take(10).Select(a => (JsonNode)new JsonObject
                    {
                        ["id"] = a.Id, ["title"] = a.Title, ["content"] = a.Content, ["created_at"] = a.Created,
                    }).ToArray())
                });
            }
            if (p.StartsWith("/friends/add_list/"))
            {
                return Ok(new JsonObject
                {
                    ["list"] = new JsonArray(u.Requests.Skip((Int(last, 1) - 1) * 20).Take(20).Select(id => (JsonNode)s.Brief(s.Users[id])).ToArray())
                });
            }
            if (p.StartsWith("/messages/list/"))
            {
                int id = Int(last);
                return Ok(new JsonObject
                {
                    ["messages"] = new JsonArray(s.Messages.Where(m => (m.From == u.Id && m.To == id) || (m.From == id && m.To == u.Id))
                        .Reverse().Select(m => (JsonNode)MessageJson(m)).ToArray())
                });
            }
            if (p.StartsWith("/messages/send/"))
            {
                if (!s.Users.ContainsKey(Int(last)))
                    return Err(404);
                Message m = new Message { Id = s.NextId(), From = u.Id, To = Int(last), Content = r.F("content") ?? string.Empty, Created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
                s.Messages.Add(m);
                JsonObject push = MessageJson(m);
                push["type"] = 200;
                mHub.Notify(m.To, push);
                return Ok(MessageJson(m));
            }
            if (p.StartsWith("/reports/upload/"))
            {
                s.Reports.Add((u.Id, Int(last), r.F("comment")));
                return Ok();
            }
            return null;
        }

        bool Use(User u, int _goods)
        {
            if (u.Bag.GetValueOrDefault(_goods) < 1)
                return false;
            u.Bag[_goods]--;
            return true;
        }

        static JsonArray Presents(int[] _d) => new JsonArray(new JsonObject { ["good_id"] = _d[0], ["amount"] = _d[1] });

        static JsonObject MessageJson(Message m) => new JsonObject
        {
            ["id"] = m.Id, ["content"] = m.Content, ["created_at"] = m.Created, ["sender_id"] = m.From, ["receiver_id"] = m.To,
        };

        JsonArray ReplayList(IEnumerable<Replay> _list) => new JsonArray(_list.Select(x => (JsonNode)new JsonObject
        {
            ["id"] = x.Id, ["end"] = x.End, ["resource"] = State.Host + "/" + x.Key,
        }).ToArray());

        JsonObject FriendJson(User f)
        {
            JsonObject o = State.Profile(f);
            Room room = State.RoomOf(f.Id);
            o["online"] = mHub.IsOnline(f.Id) ? 1 : 0;
            o["room"] = room == null ? null : State.RoomJson(room, room.Locked ? "1" : "0");
            return o;
        }

        Reply Ranking(User u, string _type, bool _me, int _page)
        {
            Func<User, int> value = _type switch
            {
                "scores" => x => x.Scores,
                "total_payment" => x => x.TotalPayment,
                "charming" => x => x.Charming,
                "all_win_game_amount" => x => x.Record["all_win_game_amount"],
                _ => null,
            };
            if (value == null)
                return Err(404);
            List<User> order = State.Users.Values.OrderByDescending(value).ThenBy(x => x.Id).ToList();
            if (_me)
                return Ok(new JsonObject { ["result"] = new JsonObject { ["rank"] = order.IndexOf(u) + 1, ["point"] = value(u) } });
            return Ok(new JsonObject
            {
                ["list"] = new JsonArray(order.Select((x, i) => (JsonNode)new JsonObject
                {
                    ["header"] = State.Url(x.Header), ["id"] = x.Id.ToString(), ["point"] = value(x), ["rank"] = i + 1, ["username"] = x.Username,
                }).Skip((_page - 1) * 20).Take(20).ToArray())
            });
        }

        // The upload host: multipart fields token, key (optional) and file; an image sent with an avatar token
        // becomes that user's avatar (push 300).
        Reply Upload(Req r)
        {
            if (!State.UploadTokens.TryGetValue(r.F("token") ?? string.Empty, out int uid))
                return Json(new JsonObject { ["error"] = "invalid token" }, 401);
            if (!r.Files.TryGetValue("file", out var f))
                return Json(new JsonObject { ["error"] = "file is empty" }, 400);
            string ext = Path.GetExtension(f.Name);
            if (string.IsNullOrEmpty(ext))
                ext = f.Type.StartsWith("image") ? ".png" : ".bin";
            string key = string.IsNullOrEmpty(r.F("key")) ? "up/" + uid + "_" + State.NextId() + ext : r.F("key").TrimStart('/');
            State.Files[key] = (f.Data, string.IsNullOrEmpty(f.Type) ? "application/octet-stream" : f.Type);
            if (f.Type.StartsWith("image") && State.Users.TryGetValue(uid, out User u))
            {
                u.Header = key;
                mHub.Notify(uid, new JsonObject { ["type"] = 300, ["header"] = State.Url(key) });
            }
            string hash = Convert.ToBase64String(SHA1.HashData(f.Data)).Replace('+', '-').Replace('/', '_');
            return Json(new JsonObject { ["hash"] = hash, ["key"] = key });
        }

        // The control API over HTTP, for a separate process (the example): push, received actions, SMS codes
        // and replays. Payments are credited only in process (Paid).
        Reply Control(Req r)
        {
            switch (r.Path)
            {
                case "/standin/push":
                    return Json(new JsonObject { ["sent"] = mHub.Push(r.Q("target"), r.Q("kind"), r.Q("event") ?? "message", JsonNode.Parse(r.Body)) });
                case "/standin/actions":
                    return Json(new JsonArray((State.Actions.GetValueOrDefault(r.Q("room")) ?? new List<string>()).Select(x => JsonNode.Parse(x)).ToArray()));
                case "/standin/sms":
                    return State.SmsCodes.TryGetValue(r.Q("phone") ?? string.Empty, out string code) ? Json(new JsonObject { ["code"] = code }) : Err(404);
                case "/standin/replay":
                    return Json(new JsonObject { ["id"] = State.AddReplay(r.Body, (r.Q("users") ?? string.Empty).Split(',').Select(x => Int(x, -1))) });
            }
            return Err(404);
        }
    }
}
