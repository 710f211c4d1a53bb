// Stands in for the game's servers: the in-memory state (users, friends, rooms, goods, replays, files) behind
// the stand-in's REST paths and sockets. A plain stand-in: it lets the client's code run; the game's rules are not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class User
    {
        public int Id, Sex = 1, Scores, Coins = 1000, Point, Charming, TotalPayment, GoodCharacter = 1, SignDays;
        public string Phone, Password, Username, Bio = string.Empty;
        public string Header = "avatars/default.png", Image = "goods/1001.png"; // file keys
        public DateTime LastSign = DateTime.MinValue;
        public readonly Dictionary<string, int> Record = new Dictionary<string, int>();
        public readonly Dictionary<int, int> Bag = new Dictionary<int, int> { [1001] = 1 };
        public readonly HashSet<int> Friends = new HashSet<int>();
        public readonly List<int> Requests = new List<int>(); // ids of users asking to be friends
        public readonly List<int> Bought = new List<int>(); // replay ids
    }

    public sealed record Goods(int Id, string Name, int Price, string Description, string Kind, int Gives = 0);

    public sealed class Room
    {
        public int Id, ServerId = 1, GameType, OwnerId, Status, SpeechTimeout;
        public string Name, Password = "0";
        public int[] Seats; // user id per seat, -1 empty
        public readonly Dictionary<int, int> Ready = new Dictionary<int, int>(); // 1 waiting, 2 ready
        public readonly JsonArray Logs = new JsonArray(); // game events pushed to the whole room
        public readonly List<int> SpeechQueue = new List<int>();
        public readonly HashSet<int> Invited = new HashSet<int>(); // may enter a locked room without its password
        public string SpeechRequest;
        public string Key => ServerId + ":" + Id;
        public bool Locked => Password != "0";
        public bool Has(int _user) => Array.IndexOf(Seats, _user) >= 0;
    }

    public sealed class Replay { public int Id; public long End; public string Key; public List<int> Users; }

    public sealed class Message { public int Id, From, To; public string Content, Created; }

    public sealed class MatchGroup
    {
        public int Id, GameType;
        public List<int> Users;
        public readonly HashSet<int> Accepted = new HashSet<int>();
        public bool Done;
    }

    public sealed class ServerState
    {
        public static readonly string[] Roles = { "wolf", "witch", "prophet", "villager", "hunter", "idiot", "all" };
        public static readonly JsonSerializerOptions Opt = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        public static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public string Host; // "127.0.0.1:port": the address this server hands out for every server it stands in for
        public int MatchSize = 12, MatchAcceptSeconds = 15;
        public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        public readonly Dictionary<string, User> Tokens = new Dictionary<string, User>();
        public readonly Dictionary<string, int> UploadTokens = new Dictionary<string, int>();
        public readonly Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        public readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();
        public readonly Dictionary<string, List<string>> Actions = new Dictionary<string, List<string>>(); // room key -> actions received
        public readonly List<Message> Messages = new List<Message>();
        public readonly Dictionary<int, Replay> Replays = new Dictionary<int, Replay>();
        public readonly Dictionary<string, (byte[] Data, string Type)> Files = new Dictionary<string, (byte[], string)>();
        public readonly Dictionary<string, (int User, int Goods, int Amount)> Payments = new Dictionary<string, (int, int, int)>();
        public readonly List<(int User, int Target, string Comment)> Reports = new List<(int, int, string)>();
        public readonly List<int> MatchQueue = new List<int>();
        public readonly Dictionary<int, MatchGroup> Matches = new Dictionary<int, MatchGroup>();
        public readonly Random Rnd = new Random();
        int mNextUser = 10000, mNext = 0;

        public readonly List<Goods> Catalogue = new List<Goods>
        {
            new Goods(1, "复盘卡", 50, "购买一局游戏的复盘", "props"),
            new Goods(2, "世界喇叭", 100, "向所有在线玩家发送一条消息", "props"),
            new Goods(3, "改名卡", 200, "修改一次昵称", "props"),
            new Goods(1001, "经典装扮", 0, "默认装扮", "image"),
            new Goods(1002, "星空装扮", 300, "夜空主题装扮", "image"),
            new Goods(1003, "森林装扮", 500, "森林主题装扮", "image"),
            new Goods(2001, "60钻石", 6, "充值6元获得60钻石", "point", 60),
            new Goods(2002, "300钻石", 30, "充值30元获得300钻石", "point", 300),
        };

        public readonly List<(int Id, string Title, string Content, string Created)> Announcements = new List<(int, string, string, string)>
        {
            (1, "欢迎来到狼人杀", "祝大家游戏愉快", "2017-06-01 10:00:00"),
            (2, "每日签到", "连续签到七天可获得装扮奖励", "2017-06-02 10:00:00"),
        };

        // Day i's presents (good id, amount) for the daily sign-in.
        public readonly int[][] SignPresents = { new[] { 2, 1 }, new[] { 3, 1 }, new[] { 1, 1 }, new[] { 2, 2 }, new[] { 1, 2 }, new[] { 3, 1 }, new[] { 1002, 1 } };

        public ServerState()
        {
            foreach (Goods g in Catalogue)
                Files["goods/" + g.Id + ".png"] = (Png, "image/png");
            Files["avatars/default.png"] = (Png, "image/png");
        }

        public int NextId() => ++mNext;

        public string Url(string _key) => "http://" + Host + "/" + _key;

        public string RandomHex(int _len) => string.Concat(Enumerable.Range(0, _len).Select(_ => "0123456789abcdef"[Rnd.Next(16)]));

        public User AddUser(string _phone, string _password, string _name)
        {
            User u = new User { Id = ++mNextUser, Phone = _phone, Password = _password, Username = _name };
            foreach (string r in Roles)
            {
                u.Record[r + "_game_amount"] = 0;
                u.Record[r + "_win_game_amount"] = 0;
            }
            Users[u.Id] = u;
            return u;
        }

        public string Login(User _user)
        {
            string token = _user.Id + "_" + RandomHex(16);
            Tokens[token] = _user;
            return token;
        }

        public int AddReplay(string _json, IEnumerable<int> _users)
        {
            Replay r = new Replay { Id = NextId(), End = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), Users = _users.ToList() };
            r.Key = "replays/" + r.Id + ".json";
            Files[r.Key] = (System.Text.Encoding.UTF8.GetBytes(_json), "application/json");
            Replays[r.Id] = r;
            return r.Id;
        }

        public Room NewRoom(int _owner, int _gameType, string _name, string _password, int _speechTimeout = 0, int _serverId = 1)
        {
            int size = _gameType == 2 ? 9 : _gameType == 3 ? 10 : 12;
            Room r = new Room { Id = NextId(), ServerId = _serverId, OwnerId = _owner, GameType = _gameType, Name = _name, Password = _password, SpeechTimeout = _speechTimeout };
            r.Seats = Enumerable.Repeat(-1, size).ToArray();
            Rooms[r.Id] = r;
            Actions[r.Key] = new List<string>();
            return r;
        }

        public Room FindRoom(string _key)
        {
            string[] p = (_key ?? string.Empty).Split(':');
            return int.TryParse(p[p.Length - 1], out int id) && Rooms.TryGetValue(id, out Room r) ? r : null;
        }

        public Room RoomOf(int _user) => Rooms.Values.FirstOrDefault(r => r.Has(_user));

        public JsonObject Profile(User u) => new JsonObject
        {
            ["id"] = u.Id, ["username"] = u.Username, ["scores"] = u.Scores, ["coins"] = u.Coins, ["point"] = u.Point,
            ["image"] = Url(u.Image), ["header"] = Url(u.Header), ["sex"] = u.Sex, ["bio"] = u.Bio,
            ["all_game_amount"] = u.Record["all_game_amount"], ["all_win_game_amount"] = u.Record["all_win_game_amount"],
            ["good_character"] = u.GoodCharacter, ["charming"] = u.Charming,
        };

        public JsonObject Brief(User u) => new JsonObject { ["id"] = u.Id, ["username"] = u.Username, ["header"] = Url(u.Header) };

        // _locked: "0"/"1" in lists, the password itself for a member of the room.
        public JsonObject RoomJson(Room r, string _locked)
        {
            User owner = Users.GetValueOrDefault(r.OwnerId);
            return new JsonObject
            {
                ["id"] = r.Id, ["room_id"] = r.Id, ["server_id"] = r.ServerId, ["logic_server_id"] = r.ServerId,
                ["logic_server_url"] = Host, ["game_type"] = r.GameType.ToString(), ["locked"] = _locked, ["name"] = r.Name,
                ["owner_id"] = r.OwnerId, ["players"] = string.Join("|", r.Seats.Where(s => s != -1)),
                ["status"] = r.Status.ToString(), ["speech_timeout"] = r.SpeechTimeout,
                ["owner"] = owner == null ? null : Brief(owner),
            };
        }

        public JsonObject GoodsJson(Goods g, int _amount = -1)
        {
            JsonObject o = new JsonObject
            {
                ["id"] = g.Id, ["name"] = g.Name, ["point"] = g.Price, ["description"] = g.Description,
                ["image"] = Url("goods/" + g.Id + ".png"), ["type"] = g.Kind,
            };
            if (_amount >= 0)
                o["amount"] = _amount;
            return o;
        }
    }
}
