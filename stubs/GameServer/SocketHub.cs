// Stands in for the game's socket.io servers: engine.io v4 / socket.io v5 over WebSocket on /socket.io/ for the game
// room socket (query game=server:room), the match socket (query match=id) and the notify socket (auth_code only).
// Room housekeeping (join, leave, ready, seats, chat, speech queue) is answered; game events come from pushes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    sealed class Conn
    {
        public string Sid, Kind, Nsp = string.Empty; // Nsp: "/name," when the client names a namespace
        public User User;
        public Room Room;
        public MatchGroup Match;
        public WebSocket Ws;
        public readonly Channel<string> Out = Channel.CreateUnbounded<string>();
        public void Send(string _packet) => Out.Writer.TryWrite(_packet);
        public void Emit(string _event, JsonNode _data) => Send("42" + Nsp + new JsonArray(_event, _data?.DeepClone()).ToJsonString(ServerState.Opt));
    }

    sealed class SocketHub
    {
        readonly ServerState S;
        readonly List<Conn> mConns = new List<Conn>(); // sockets connected to the namespace

        public SocketHub(ServerState _state) { S = _state; }

        public async Task Accept(HttpContext _ctx)
        {
            using WebSocket ws = await _ctx.WebSockets.AcceptWebSocketAsync();
            Conn c = new Conn { Ws = ws, Sid = Guid.NewGuid().ToString("N").Substring(0, 20) };
            Dictionary<string, string> query = _ctx.Request.Query.ToDictionary(k => k.Key, v => v.Value.ToString());
            Task sender = SendLoop(c);
            c.Send("0" + new JsonObject { ["sid"] = c.Sid, ["upgrades"] = new JsonArray(), ["pingInterval"] = 25000, ["pingTimeout"] = 20000, ["maxPayload"] = 1000000 }.ToJsonString());
            using CancellationTokenSource stop = new CancellationTokenSource();
            // pingTimeout is advertised but never enforced. Pongs ("3") from the client fall to
            // the default case in OnPacket and are dropped, so a silent client stays connected. An
            // engine.io server instead closes a connection whose pong does not arrive within
            // pingInterval plus pingTimeout.
            _ = PingLoop(c, stop.Token);
            byte[] buf = new byte[16384];
            StringBuilder text = new StringBuilder();
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult res = await ws.ReceiveAsync(buf, CancellationToken.None);
                    if (res.MessageType == WebSocketMessageType.Close)
                        break;
                    text.Append(Encoding.UTF8.GetString(buf, 0, res.Count));
                    if (!res.EndOfMessage)
                        continue;
                    string packet = text.ToString();
                    text.Clear();
                    // Binary frames are read and thrown away, so socket.io binary packets (types 5
                    // and 6, whose attachments follow as binary frames) never reach OnPacket. A
                    // socket.io server rebuilds such packets into events.
                    if (res.MessageType == WebSocketMessageType.Text && packet.Length > 0)
                        lock (S)
                            OnPacket(c, query, packet);
                }
            }
            catch (Exception) { }
            finally
            {
                stop.Cancel();
                lock (S)
                    mConns.Remove(c);
                c.Out.Writer.TryComplete();
                await sender;
            }
        }

        static async Task SendLoop(Conn c)
        {
            try
            {
                await foreach (string s in c.Out.Reader.ReadAllAsync())
                    await c.Ws.SendAsync(Encoding.UTF8.GetBytes(s), WebSocketMessageType.Text, true, CancellationToken.None);
                if (c.Ws.State == WebSocketState.Open || c.Ws.State == WebSocketState.CloseReceived)
                    await c.Ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
            }
            catch (Exception) { }
        }

        static async Task PingLoop(Conn c, CancellationToken _stop)
        {
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    await Task.Delay(25000, _stop);
                    c.Send("2");
                }
            }
            catch (OperationCanceledException) { }
        }

        void OnPacket(Conn c, Dictionary<string, string> _query, string _packet)
        {
            switch (_packet[0])
            {
                case '1':
                    c.Out.Writer.TryComplete();
                    return;
                case '2':
                    c.Send("3" + _packet.Substring(1));
                    return;
                case '4':
                    break;
                default:
                    return;
            }
            string p = _packet.Substring(1);
            if (p.Length == 0)
                return;
            char type = p[0];
            p = p.Substring(1);
            if (p.StartsWith("/"))
            {
                int comma = p.IndexOf(',');
                // Only one namespace is kept per connection. Each incoming packet that names a
                // namespace overwrites Nsp, and every later outgoing packet carries it. A
                // socket.io server can multiplex several namespaces over one engine.io connection.
                c.Nsp = comma < 0 ? p + "," : p.Substring(0, comma + 1);
                p = comma < 0 ? string.Empty : p.Substring(comma + 1);
            }
            if (type == '0')
            {
                Connect(c, _query, p);
            }
            else if (type == '1')
            {
                c.Out.Writer.TryComplete();
            }
            else if (type == '2' && c.Kind != null)
            {
                int n = 0;
                while (n < p.Length && char.IsDigit(p[n]))
                    n++;
                if (n > 0)
                    c.Send("43" + c.Nsp + p.Substring(0, n) + "[]");
                if (JsonNode.Parse(p.Substring(n)) is JsonArray a && a.Count > 0)
                    OnEvent(c, a[0]?.ToString(), a.Count > 1 ? a[1] as JsonObject : null);
            }
        }

        void Connect(Conn c, Dictionary<string, string> _query, string _auth)
        {
            Dictionary<string, string> q = new Dictionary<string, string>(_query);
            if (_auth.Length > 0 && JsonNode.Parse(_auth) is JsonObject auth)
                foreach (var kv in auth)
                    q[kv.Key] = kv.Value?.ToString();
            if (!S.Tokens.TryGetValue(q.GetValueOrDefault("auth_code") ?? string.Empty, out c.User))
            {
                Reject(c, "unauthorized");
                return;
            }
            if (q.TryGetValue("game", out string game))
            {
                c.Room = S.FindRoom(game);
                if (c.Room == null)
                {
                    Reject(c, "no such room");
                    return;
                }
                if (c.Room.Locked && !c.Room.Has(c.User.Id) && !c.Room.Invited.Contains(c.User.Id) && q.GetValueOrDefault("pass") != c.Room.Password)
                {
                    Reject(c, "wrong password");
                    return;
                }
                c.Kind = "game";
            }
            else if ((c.Match = MatchFor(c.User.Id, q.GetValueOrDefault("match"))) != null)
            {
                c.Kind = "match";
            }
            else
            {
                c.Kind = "notify";
            }
            mConns.Add(c);
            c.Send("40" + c.Nsp + new JsonObject { ["sid"] = c.Sid }.ToJsonString());
            if (c.Kind == "match")
            {
                c.Emit("message", new JsonObject
                {
                    ["type"] = 102, ["match"] = c.Match.Id,
                    ["players"] = new JsonArray(c.Match.Users.Select(id => (JsonNode)S.Profile(S.Users[id])).ToArray()),
                });
            }
        }

        // A socket without "game" is the match socket when it names a pending match of its user, or when its user
        // is in a pending match, already has the notify socket (push 800 came over it) and has no match socket yet.
        MatchGroup MatchFor(int _user, string _match)
        {
            MatchGroup g = S.Matches.Values.FirstOrDefault(x => x.Users.Contains(_user) && (_match == null || x.Id.ToString() == _match));
            if (g == null || _match != null)
                return g;
            bool notified = mConns.Any(x => x.Kind == "notify" && x.User.Id == _user);
            bool joined = mConns.Any(x => x.Kind == "match" && x.Match == g && x.User.Id == _user);
            return notified && !joined ? g : null;
        }

        static void Reject(Conn c, string _message)
        {
            c.Send("44" + c.Nsp + new JsonObject { ["message"] = _message }.ToJsonString());
            c.Out.Writer.TryComplete();
        }

        void OnEvent(Conn c, string _name, JsonObject _data)
        {
            if (c.Kind == "game" && _name == "action" && _data != null)
                GameAction(c, _data);
            else if (c.Kind == "match" && _name == "message" && _data != null)
                MatchMessage(c, _data);
        }

        static int? Int(JsonNode _n)
        {
            if (_n is JsonValue v)
            {
                if (v.TryGetValue(out double d))
                    return (int)d;
                if (v.TryGetValue(out string s) && double.TryParse(s, out d))
                    return (int)d;
            }
            return null;
        }

        // Stores every action; answers the room's own housekeeping. Responses (5) and game actions (event_type)
        // are kept for the test that plays the game's logic.
        void GameAction(Conn c, JsonObject a)
        {
            Room room = c.Room;
            User u = c.User;
            if (!S.Actions.TryGetValue(room.Key, out List<string> log))
                S.Actions[room.Key] = log = new List<string>();
            log.Add(a.ToJsonString(ServerState.Opt));
            if (!S.Rooms.ContainsKey(room.Id))
                return;
            switch (Int(a["action_type"]))
            {
                case 1:
                    Join(room, u);
                    break;
                case 2:
                    Leave(room, u);
                    break;
                case 3:
                case 4:
                    if (!room.Has(u.Id))
                        break;
                    room.Ready[u.Id] = Int(a["action_type"]) == 3 ? 2 : 1;
                    Broadcast(room, RoomEvent(Int(a["action_type"]).Value, u.Id));
                    break;
                case 6:
                    c.Emit("message", RoomInfo(room));
                    break;
                case 7:
                    JsonObject chat = RoomEvent(7, u.Id);
                    chat["content"] = a["content"]?.DeepClone();
                    Broadcast(room, chat);
                    break;
                case 11:
                    {
                        int pos = Int(a["position"]) ?? -1;
                        int from = Array.IndexOf(room.Seats, u.Id);
                        if (from < 0 || pos < 0 || pos >= room.Seats.Length || room.Seats[pos] != -1)
                            break;
                        room.Seats[from] = -1;
                        room.Seats[pos] = u.Id;
                        Broadcast(room, RoomEvent(11, u.Id, room));
                        break;
                    }
                case 13:
                    if (!room.Has(u.Id) || room.SpeechQueue.Contains(u.Id))
                        break;
                    room.SpeechQueue.Add(u.Id);
                    JsonObject queue = RoomEvent(13, u.Id);
                    queue["speech_queue"] = new JsonArray(room.SpeechQueue.Select(x => (JsonNode)x).ToArray());
                    Broadcast(room, queue);
                    if (room.SpeechRequest == null)
                        NextSpeaker(room);
                    break;
                case 5:
                    if (room.SpeechRequest != null && a["request_id"]?.ToString() == room.SpeechRequest)
                    {
                        room.SpeechQueue.Remove(room.SpeechQueue.FirstOrDefault());
                        NextSpeaker(room);
                    }
                    break;
            }
        }

        JsonObject RoomEvent(int _action, int _user, Room _withSeats = null)
        {
            JsonObject o = new JsonObject { ["event_type"] = 0, ["action_type"] = _action, ["user_id"] = _user };
            if (_withSeats != null)
                o["players_list"] = new JsonArray(_withSeats.Seats.Select(x => (JsonNode)x).ToArray());
            return o;
        }

        JsonObject RoomInfo(Room r)
        {
            JsonObject ready = new JsonObject();
            foreach (int id in r.Seats.Where(x => x != -1))
                ready[id.ToString()] = r.Ready.GetValueOrDefault(id, 1);
            return new JsonObject
            {
                ["event_type"] = 0, ["action_type"] = 6, ["game_id"] = r.Key, ["room_id"] = r.Id, ["name"] = r.Name,
                ["status"] = r.Status, ["owner_id"] = r.OwnerId, ["major"] = -1,
                ["players_list"] = new JsonArray(r.Seats.Select(x => (JsonNode)x).ToArray()),
                ["alive"] = new JsonArray(r.Seats.Select(x => (JsonNode)true).ToArray()),
                ["players"] = ready, ["logs"] = r.Logs.DeepClone(),
            };
        }

        void Join(Room r, User u)
        {
            foreach (Room other in S.Rooms.Values.Where(x => x != r && x.Has(u.Id)).ToList())
                Leave(other, u);
            if (!r.Has(u.Id))
            {
                int seat = Array.IndexOf(r.Seats, -1);
                if (seat < 0)
                    return;
                r.Seats[seat] = u.Id;
                r.Ready[u.Id] = 1;
                if (!S.Users.ContainsKey(r.OwnerId))
                    r.OwnerId = u.Id;
            }
            Broadcast(r, RoomEvent(1, u.Id, r));
        }

        void Leave(Room r, User u)
        {
            int seat = Array.IndexOf(r.Seats, u.Id);
            if (seat < 0)
                return;
            r.Seats[seat] = -1;
            r.Ready.Remove(u.Id);
            bool speaking = r.SpeechQueue.FirstOrDefault() == u.Id && r.SpeechRequest != null;
            r.SpeechQueue.Remove(u.Id);
            if (r.Seats.All(x => x == -1))
            {
                S.Rooms.Remove(r.Id);
                return;
            }
            Broadcast(r, RoomEvent(2, u.Id, r), u);
            if (r.OwnerId == u.Id)
            {
                r.OwnerId = r.Seats.First(x => x != -1);
                Broadcast(r, RoomEvent(8, r.OwnerId), u);
            }
            if (speaking)
                NextSpeaker(r);
        }

        void NextSpeaker(Room r)
        {
            r.SpeechRequest = null;
            if (r.SpeechQueue.Count == 0)
            {
                Broadcast(r, new JsonObject { ["event_type"] = 0, ["action_type"] = 16 });
                return;
            }
            r.SpeechRequest = "speech_" + S.NextId();
            JsonObject turn = new JsonObject { ["event_type"] = 0, ["action_type"] = 14, ["request_id"] = r.SpeechRequest, ["user_id"] = r.SpeechQueue[0] };
            foreach (Conn c in mConns.Where(x => x.Kind == "game" && x.Room == r && x.User.Id == r.SpeechQueue[0]))
                c.Emit("message", turn);
        }

        void Broadcast(Room r, JsonObject _data, User _except = null)
        {
            foreach (Conn c in mConns.Where(x => x.Kind == "game" && x.Room == r && x.User != _except))
                c.Emit("event", _data);
        }

        public void TryMatch(int _gameType)
        {
            if (S.MatchQueue.Count < S.MatchSize)
                return;
            MatchGroup g = new MatchGroup { Id = S.NextId(), GameType = _gameType, Users = S.MatchQueue.Take(S.MatchSize).ToList() };
            S.MatchQueue.RemoveRange(0, S.MatchSize);
            S.Matches[g.Id] = g;
            foreach (int id in g.Users)
                Notify(id, new JsonObject { ["type"] = 800, ["url"] = S.Host, ["match"] = g.Id });
            Task.Delay(S.MatchAcceptSeconds * 1000).ContinueWith(_ =>
            {
                lock (S)
                    if (!g.Done)
                        EndMatch(g, new JsonObject { ["type"] = 103 });
            });
        }

        void MatchMessage(Conn c, JsonObject _data)
        {
            MatchGroup g = c.Match;
            int? type = Int(_data["type"]);
            if (g.Done || (type != 100 && type != 101))
                return;
            if (type == 101)
            {
                EndMatch(g, new JsonObject { ["type"] = 105, ["user_id"] = c.User.Id });
                return;
            }
            g.Accepted.Add(c.User.Id);
            MatchSend(g, new JsonObject { ["type"] = 104, ["user_id"] = c.User.Id });
            if (g.Accepted.Count < g.Users.Count)
                return;
            Room r = S.NewRoom(g.Users[0], g.GameType, "匹配房间", "0");
            EndMatch(g, new JsonObject
            {
                ["type"] = 106, ["url"] = S.Host, ["game"] = r.Key, ["name"] = r.Name,
                ["room"] = new JsonObject { ["logic_server_url"] = S.Host, ["server_id"] = r.ServerId, ["room_id"] = r.Id, ["name"] = r.Name },
            });
        }

        void EndMatch(MatchGroup g, JsonObject _data)
        {
            g.Done = true;
            MatchSend(g, _data);
            S.Matches.Remove(g.Id);
        }

        void MatchSend(MatchGroup g, JsonObject _data)
        {
            foreach (Conn c in mConns.Where(x => x.Kind == "match" && x.Match == g))
                c.Emit("message", _data);
        }

        public bool Notify(int _user, JsonObject _data) => Push(_user.ToString(), "notify", "message", _data) > 0;

        public bool IsOnline(int _user) => mConns.Any(c => c.Kind == "notify" && c.User.Id == _user);

        IEnumerable<Conn> Targets(string _target, string _kind, out Room _room)
        {
            Room room = _kind == "game" && _target != null && _target.Contains(':') ? S.FindRoom(_target) : null;
            _room = room;
            return mConns.Where(c => (_kind == null || c.Kind == _kind) && (_target == null || (room != null ? c.Room == room : c.User.Id.ToString() == _target))).ToList();
        }

        public int Push(string _target, string _kind, string _event, JsonNode _data)
        {
            List<Conn> list = Targets(_target, _kind, out Room room).ToList();
            if (room != null && _data is JsonObject o && Int(o["event_type"]) is int ev && ev != 0)
            {
                room.Logs.Add(o.DeepClone());
                if (Int(o["status"]) is int status)
                    room.Status = status;
                if (ev == 57)
                {
                    room.Status = 0;
                    room.Logs.Clear();
                }
            }
            foreach (Conn c in list)
                c.Emit(_event, _data);
            return list.Count;
        }

        public int Drop(string _target, string _kind)
        {
            List<Conn> list = Targets(_target, _kind, out _).ToList();
            foreach (Conn c in list)
            {
                mConns.Remove(c);
                c.Ws.Abort();
            }
            return list.Count;
        }
    }
}
