// Builds, for the room and game tests, the scene objects the room code looks up (the scenes are not written): "Canvas"
// with AllRoomInfor and the hall parts the hall start and the way back read, the managers wired as the inspector would,
// prefab templates, and blank placeholder art (sprites "fangjian-04/06", role textures, narration sounds).
// API (call after LogIn):
//   RoomScene s = RoomScene.Build(Server);      frames run until the hall profile (KillGameMainUI.userInfor) is loaded
//   Room r = RoomScene.NewRoom(Server, owner, gameType, seated...);   game type 1: 12 seats, 2: 9, 3: 10; seated in order, null empty
//   s.Join(r)          KillGameMainUI.JoinRoomUI -> true once the room screen shows every seat's profile
//   s.Seat(n)          Player_n (1-based) under AllRoomInfor/PlayerInfor;  s.Text(path) Text under AllRoomInfor
//   s.Chat(channel)    the chat lines shown (0 public, 1 wolves);  s.Errors exceptions logged since Build
//   s.Canvas, s.Room (AllRoomInfor), s.Main (KillGameMainUI), s.Socket (WolfKillSocket), s.Ui (KillGameRoomUIManager), s.Game (WolfKillMain)
//   using (var o = new RoomScene.Other(Server, user, r)) { o.Act("{\"action_type\":3}"); }  another player's room socket
//   (it joins on connect: action 1)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using GameServer;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build fills the scene in a fixed order: a log hook, silent sounds and 1x1 textures, the object
/// tree, the sprite pool, the game components and their wired fields, then frames until the hall
/// profile arrives. The instance keeps the handles the tests read, plus the server whose host Join
/// passes on.
/// </summary>
public sealed class RoomScene
{
    /// <summary>
    /// Path prefixes are joined at compile time. G and M extend R and P, so Tree and Wiring entries
    /// that use them stay under the same room and hall branches and move together when a prefix
    /// changes.
    /// </summary>
    const string R = "Canvas/AllRoomInfor/", P = "Canvas/HallUI/Content/Player/Content/PlayerInforContent/";
    const string G = R + "GamePlayer/IndInforPar/Common/", M = P + "Scroll View/Viewport/Content/IndInfor/AnotherInfor/";

    // "a/b-/c:codes": every segment is found or made, "-" leaves it inactive; codes T Text, I Image, R RawImage,
    // B Button, F InputField, A Animator, O Outline (off). {x,y} and {1..3} expand.
    static readonly string[] Tree =
    {
        "Canvas/LoadingPrefabs-", "Canvas/NewGuidePar", "Canvas/HallUI/Tabs/OnClickLight", "Canvas/HallUI/Tabs/{StartGame,Tab1,Tab2,Tab3,Role}:B",
        "Canvas/HallUI/Content/{Tab1-,Tab2-,Tab3-,Role-,Shore-,RecoverContent-,Player-}", // StartGame last: the shown page OnClickMainUI finds
        "Canvas/HallUI/Content/StartGame/Content/RoomLisPar/Scroll View/Viewport/Content/{Nine,Ten,Twelve}",
        "Canvas/HallUI/Header/HeaderLogo:R", "Canvas/HallUI/Header/HeaderBG/{NameBG,ID,Score,Money,Cash}/Text:T",
        P + "Common/InforBG/{ID/Value,Name/Text}:T", P + "Common/InforBG/HeaderBG:R", P + "Scroll View/Viewport/Content/PlayerDecorate/Pic:R",
        M + "Military/{MilitaryNum,MilitaryValue}:T", M + "RoleMilitaryPar/RoleMilitary{,_1,_2,_3,_4,_5}/{MilitaryNum,MilitaryValue,MilitaryName}:T",
        "Canvas/InforList-/InforPar",
        R + "PlayerInfor/Player_{1..12}/PlayerBorder:IBO", R + "PlayerInfor/Player_{1..12}/{Ready-:I,DieIcon-,Identity-:R,HeadShot:R,Name:T,Index:T}",
        R + "PlayerInfor/Player_{1..12}/ElectBottm-/ElectIcon:R", R + "PlayerInfor/OnClickMask-",
        R + "PlayerInfor_Nine/Player_{1..9}", R + "PlayerInfor_Ten/Player_{1..10}", R + "PlayerInfor_Tweently/Player_{1..12}",
        R + "{RoomInfor/Text,TimeManager/Text,Message-/Text}:T", R + "Message:A", R + "{BG,BG_Header}:R", R + "{SoundParent,RecoverSound}",
        R + "{Leave,ReturnMain,SpeechRoll,PassSpeechRoll-}:IB", R + "RoomActionBtn/{Ready,UnReady-,Start-,Invite}:IB",
        R + "RoomActionBtn/Invite/InvitePanel-/{Scroll View/Viewport/Content,Never-}", R + "RoomActionBtn/Invite/InvitePanel/{InviteButton,CloseButton}:IB",
        R + "MessageInfor/Scroll View/Viewport/Content/{Public,Wolf-}", R + "MessageInfor/{PublicBtn-,WolfBtn-,SendBtn,ChatBtn}:IB", R + "MessageInfor/SendContent:F",
        R + "GameOperaUI-/{Confirm,Cancel,PolicemanBtn/Left,PolicemanBtn/Right}:IB",
        R + "GameBtn-/Identity-:R", R + "GameBtn/Identity/Text:T", R + "GameBtn/GameUIPar/{CommonUI,Wolf,Witch,Hunter,Prophet,SB}", R + "GameBtn/GameUIPar/Effect-:A",
        R + "GameBtn/GameUIPar/{Wolf/Boom,CommonUI/Elect_Down-}:IB",
        R + "GameUI-/{PlayerDie-,Horn-,VoteResult-,GameType-,Witch-,Hunter-,ElectUpPrefabs-,BadgeTransPrefabs-,SpeakDirectionPrefabs-,BullyChoseMaster-}",
        R + "GameUI/PlayerDie/Identity:R", R + "GameUI/VoteResult/ResultLis", R + "GameUI/GameType/{Text:T,Sun,Moon}", R + "GameUI/Witch/Border_Par/Elect_Tex:T",
        R + "GameUI/{VoteResult/Close,Witch/Kill,Witch/Save,Witch/Confirm,Witch/False,Hunter/Kill,Hunter/False,BullyChoseMaster/Chose}:IB",
        R + "GameUI/{ElectUpPrefabs/ElectUp_True,ElectUpPrefabs/ElectUp_False,BadgeTransPrefabs/BadgeTrans,BadgeTransPrefabs/DontTrans}:IB",
        R + "GameUI/SpeakDirectionPrefabs/{Left,Right}:IB", R + "UseCardPrefabs-/{God_CardTrans,Wolf_CardTrans,False}:IB",
        R + "GameOverUI-/BG:R", R + "GameOverUI/BG/{Type:R,Chose:IB}", R + "GameOverUI/WolfLis/Wolf_{0..3}:T",
        R + "GameOverUI/VillageLis/Village_{0..3}:T", R + "GameOverUI/GodLis/{Hunter,Idiot,Prophet,Witch}:T",
        R + "GamePlayer-/IndInforPar/PlayerDecorate/BG/Pic:R", G + "InforBG/{Name/Text,Score/BG/Value,ID/BG/Value,Military/BG/Value}:T", G + "HeaderBG/Header:R",
        G + "Evaluate/InputField:F", G + "Evaluate/ButtonPar/{currIdentity,ChoseIdentity-/Wolf,ChoseIdentity/Good}:IB", G + "Evaluate/ButtonPar/{currIdentity,ChoseIdentity/Wolf,ChoseIdentity/Good}/Text:T",
        G + "ButtonParent/{Like,WriteMessage,Close,Report}:IB",
        R + "ReportInput-/InputField:F", R + "ReportInput/InputField/Placeholder:T", R + "ReportInput/Limit:T", R + "ReportInput/BG/{Cancel,True}:IB",
        R + "SendIdentity/Pic_{1..12}-/Face-:R", R + "WolfKill/Wolf_{1..4}-:I", R + "WolfKill/Wolf_{1..4}/Text:T",
        R + "RecoverBtn-/{Start,SwitchView,SwitchDay}:IB", R + "RecoverBtn/{Start,SwitchView,SwitchDay}/Text:T", R + "RecoverBtn/SwitchDay/SwitchPar",
        "Canvas/AllRoomInfor-", "SoundManager/BGMusicSpeaker-", "MessageCoding/Message-/Text:T",
        "PrefabsManager/VoteResult-/PlayerIndex:T", "PrefabsManager/VoteResult/ResultLis", "PrefabsManager/VotePlayer-/Text:T", "PrefabsManager/UserInfor-/Mask:IB",
        "PrefabsManager/Room-/{RoomID:T,RoomID/RoomName:T,RoomMasterHeader:R,RoomMasterHeader/RoomMasterID:T,Num:T,Join:IB}",
        "PrefabsManager/InvitedFriend-:R", "PrefabsManager/InvitedFriend/{ChoseButton:IB,Name:T,Chosed-}", "PrefabsManager/SoundBtn-:IB",
    };

    // Component fields as the inspector sets them: "field=path" (arrays: a {…} path), resolved from the scene roots.
    static readonly (Type Type, string Spec)[] Wiring =
    {
        (typeof(KillGameMainUI), "uiParent=Canvas;mainHeaderTrans=Canvas/HallUI/Header;nineRoom=Canvas/HallUI/Content/StartGame/Content/RoomLisPar/Scroll View/Viewport/Content/Nine;" +
            "tenRoom=Canvas/HallUI/Content/StartGame/Content/RoomLisPar/Scroll View/Viewport/Content/Ten;TwelveRoom=Canvas/HallUI/Content/StartGame/Content/RoomLisPar/Scroll View/Viewport/Content/Twelve;" +
            "reportInput=" + R + "ReportInput/InputField;reportInputLimit=" + R + "ReportInput/Limit"),
        (typeof(WolfKillSocket), "socket=SocketIO"),
        (typeof(KillGameRoomUIManager), "canvas=Canvas;leavelRoomBtn=" + R + "Leave;readyBtn=" + R + "RoomActionBtn/Ready;unReadyBtn=" + R + "RoomActionBtn/UnReady;" +
            "startBtn=" + R + "RoomActionBtn/Start;returnMainBtn=" + R + "ReturnMain;invitedFriends=" + R + "RoomActionBtn/Invite;reportBtn=" + G + "ButtonParent/Report;" +
            "reportCancle=" + R + "ReportInput/BG/Cancel;reportTrue=" + R + "ReportInput/BG/True;speechRollBtn=" + R + "SpeechRoll;passSpeechRollBtn=" + R + "PassSpeechRoll;" +
            "wolfKillTrans=" + R + "WolfKill;wolfKillIcon=" + R + "WolfKill/Wolf_{1..4};sendChatMessageBtn=" + R + "MessageInfor/SendBtn;chatContent=" + R + "MessageInfor/SendContent"),
        (typeof(WolfKillMain), "canvas=Canvas;gameBtn=" + R + "GameBtn/GameUIPar/{Wolf/Boom,CommonUI/Elect_Down};playerBtn=" + R + "PlayerInfor/Player_{1..12};" +
            "confirmBtn=" + R + "GameOperaUI/Confirm;cancelBtn=" + R + "GameOperaUI/Cancel;SoundBtnPrefabs=PrefabsManager/SoundBtn;chatBtn=" + R + "MessageInfor/ChatBtn;" +
            "recoverSoundParent=" + R + "RecoverSound"),
        (typeof(KillGameOnClick), "uicanvas=Canvas;newGuidePar=Canvas/NewGuidePar;halfContent=Canvas/HallUI/Content;mainBtnUI=Canvas/HallUI/Tabs/{StartGame,Tab1,Tab2,Tab3,Role}"),
        (typeof(PrefabsManager), "VoteResultPrefabs=PrefabsManager/VoteResult;VotePlayer=PrefabsManager/VotePlayer;UserInfor=PrefabsManager/UserInfor;" +
            "RoomPrefabs=PrefabsManager/Room;InvitedFriendsObj=PrefabsManager/InvitedFriend"),
        (typeof(RecoverGame), "recoverBtnArray=" + R + "RecoverBtn/{Start,SwitchView,SwitchDay}"),
    };

    /// <summary>
    /// There are 68 sound keys: "1" to "60" plus eight named ones. Build registers a silent clip
    /// under each.
    /// </summary>
    static readonly string[] Sounds = Enumerable.Range(1, 60).Select(i => i.ToString())
        .Concat(new[] { "5_1", "GameStart", "Night", "Sound_gan", "TransforElect", "Winner", "Lose", "AcceptInfor" }).ToArray();
    /// <summary>
    /// There are thirteen texture keys. Each is registered as a 1x1 texture named after its key, so
    /// a test can tell which one a RawImage shows by texture.name, as R8 does with "Wolf".
    /// </summary>
    static readonly string[] Textures = { "Wolf", "Village", "Witch", "Hunter", "Prophet", "Idiot", "Winner", "WinnerBG", "Faild", "FaildBG", "Icon_123", "Icon_234", "Icon_345" };

    public Transform Canvas, Room;
    public KillGameMainUI Main;
    public WolfKillSocket Socket;
    public KillGameRoomUIManager Ui;
    public WolfKillMain Game;
    /// <summary>
    /// The log handler registered in Build fills this list, and every test asserts that it stays
    /// empty.
    /// </summary>
    public readonly List<string> Errors = new List<string>();
    /// <summary>
    /// Kept so that Join can hand the server host to JoinRoomUI.
    /// </summary>
    StandInServer mServer;

    /// <summary>
    /// Resources are registered and the whole tree is made before any game component is added.
    /// Every component exists before Wiring runs, and the profile wait comes last.
    /// </summary>
    public static RoomScene Build(StandInServer _server)
    {
        RoomScene s = new RoomScene { mServer = _server };
        Application.logMessageReceived += (_c, _st, _type) =>
        {
            // Errors and exceptions are counted, and so is any other message containing
            // "Exception:", whatever its log type.
            if (_type == LogType.Exception || _type == LogType.Error || _c.Contains("Exception:"))
                s.Errors.Add(_c);
        };
        // 441 samples at 44100 Hz in one channel makes each clip 0.01 s long.
        foreach (string _name in Sounds)
            PublicResPool.totalSoundsDic[_name] = AudioClip.Create(_name, 441, 1, 44100, false);
        foreach (string _name in Textures)
            PublicResPool.totalTexture2DsDic[_name] = new Texture2D(1, 1) { name = _name };
        // Expand turns each entry into plain paths first, so "Player_{1..12}/Name:T" becomes
        // twelve entries. Entries are made in order and reuse nodes made earlier, so
        // "Canvas/AllRoomInfor-" near the end turns the room off only after all its children
        // exist.
        foreach (string _entry in Tree.SelectMany(Expand))
            Node(_entry);
        s.Canvas = GameObject.Find("Canvas").transform;
        // Transform.Find also finds inactive children, so this works although AllRoomInfor has
        // just been deactivated.
        s.Room = s.Canvas.FindChild("AllRoomInfor");
        // The true flag includes inactive objects. Without it nothing under the inactive room
        // would be found, and the Outlines added to every PlayerBorder would stay on.
        foreach (Component _c in s.Canvas.FindChild("AllRoomInfor/PlayerInfor").GetComponentsInChildren<Outline>(true))
            ((Behaviour)_c).enabled = false;
        // Gives the two choice buttons readable labels. R6 expects "Wolf" in currIdentity's Text
        // after picking that button.
        foreach (string _label in new[] { "Wolf", "Good" })
            s.Canvas.FindChild("AllRoomInfor/GamePlayer/IndInforPar/Common/Evaluate/ButtonPar/ChoseIdentity/" + _label + "/Text").GetComponent<Text>().text = _label;

        // The object is inactive while PublicResPool is added, and Unity delays Awake until
        // activation, so the component already holds its sprites when it first runs.
        GameObject _pool = new GameObject("PublicResPool");
        _pool.SetActive(false);
        // Two 1x1 sprites named by their keys. R1 and R4 tell the owner and ready marks apart by
        // these names.
        _pool.AddComponent<PublicResPool>().sprites = new[] { "fangjian-04", "fangjian-06" }
            .Select(n => { Sprite _s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); _s.name = n; return _s; }).ToArray();
        _pool.SetActive(true);
        Layout.Add<SocketIOComponent>(null, "InforSocketIO");
        Layout.Add<RecordManager>(s.Canvas, "AllRoomInfor/MessageInfor/ChatBtn");
        Layout.Add<ChatButtonVoice>(null, "PrefabsManager/SoundBtn");
        // Each of the thirteen types gets an object named after it at the scene root; one is found
        // if Tree already made it, as with PrefabsManager and SoundManager. The exception is
        // WolfKillSocket, which shares the KillGameMainUI object. The dictionary lets Wiring look
        // components up by type.
        Dictionary<Type, Component> _parts = new[] { typeof(PostToSevers), typeof(KillGameMainUI), typeof(WolfKillSocket), typeof(KillGameRoomUIManager),
            typeof(WolfKillMain), typeof(KillGameOnClick), typeof(PrefabsManager), typeof(RecoverGame), typeof(ChatManager), typeof(AMDChatManager),
            typeof(SoundManager), typeof(MessageCoding), typeof(NewGuide) }
            .ToDictionary(t => t, t => Layout.Path(null, t == typeof(WolfKillSocket) ? "KillGameMainUI" : t.Name).gameObject.AddComponent(t));
        // Runs only after all thirteen components exist, so a field can point at any of their
        // objects.
        foreach (var _w in Wiring)
            Wire(_parts[_w.Type], _w.Spec);
        s.Main = (KillGameMainUI)_parts[typeof(KillGameMainUI)];
        s.Socket = (WolfKillSocket)_parts[typeof(WolfKillSocket)];
        s.Socket.enabled = false; // JoinRoomUI enables it
        s.Ui = (KillGameRoomUIManager)_parts[typeof(KillGameRoomUIManager)];
        // Two 1x1 textures named Day and Night, in that order.
        s.Ui.roomBG = new[] { new Texture2D(1, 1) { name = "Day" }, new Texture2D(1, 1) { name = "Night" } };
        s.Game = (WolfKillMain)_parts[typeof(WolfKillMain)];
        KillGameOnClick _click = (KillGameOnClick)_parts[typeof(KillGameOnClick)];
        // KillGameOnClick.Start wires every hall button; the room jobs use none of them but the tabs.
        foreach (FieldInfo _f in typeof(KillGameOnClick).GetFields().Where(f => f.GetValue(_click) == null || (f.GetValue(_click) as Array)?.Length == 0))
        {
            if (_f.FieldType == typeof(Button))
                _f.SetValue(_click, Layout.Add<Button>(s.Canvas, "HallUI/Hidden/" + _f.Name));
            else if (_f.FieldType == typeof(Button[]))
                _f.SetValue(_click, new[] { Layout.Add<Button>(s.Canvas, "HallUI/Hidden/" + _f.Name + "0"), Layout.Add<Button>(s.Canvas, "HallUI/Hidden/" + _f.Name + "1") });
        }
        ServerFrame.LoadGoodsPictures(_server);
        // Build returns only after frames have loaded a profile with a non-zero user id, which
        // Join reads as the player's own id.
        EngineHost.RunUntil(() => s.Main.userInfor != null && s.Main.userInfor.user != null && s.Main.userInfor.user.id != 0);
        return s;
    }

    /// <summary>
    /// Creates the room under the server's state lock, named "room" plus the owner id. The i-th
    /// seated argument goes to Seats[i], shown as Player_(i+1), and is marked Ready 1, the value R3
    /// sees after unready. For example, NewRoom(s, a, 2, a, null, b) puts a in seat 1, leaves seat
    /// 2 empty and puts b in seat 3.
    /// </summary>
    public static Room NewRoom(StandInServer _server, User _owner, int _gameType, params User[] _seated)
    {
        lock (_server.State)
        {
            Room _room = _server.State.NewRoom(_owner.Id, _gameType, "room" + _owner.Id, "0");
            for (int i = 0; i < _seated.Length; i++)
            {
                // A null leaves the seat as the room made it, so a joining player can take it.
                if (_seated[i] == null)
                    continue;
                _room.Seats[i] = _seated[i].Id;
                _room.Ready[_seated[i].Id] = 1;
            }
            return _room;
        }
    }

    public bool Join(Room _room)
    {
        // Read before joining, so the wait below can look for the player's own profile among the
        // seats.
        int _me = Main.userInfor.user.id;
        Main.JoinRoomUI(_room.Name, mServer.Host, _room.Id.ToString(), _room.ServerId.ToString());
        // True once every seat has a profile entry, one of them is the player's own, and the hall
        // is hidden. Empty seats count too: R2 sees them with user id -1.
        return EngineHost.RunUntil(() => Ui.saveUserInfor.Count == _room.Seats.Length && Ui.saveUserInfor.All(u => u != null)
            && Ui.saveUserInfor.Any(u => u.user.id == _me) && !Canvas.FindChild("HallUI").gameObject.activeSelf);
    }

    /// <summary>
    /// Seats are 1-based: Player_1 shows Seats[0].
    /// </summary>
    public Transform Seat(int _n) { return Room.FindChild("PlayerInfor/Player_" + _n); }

    /// <summary>
    /// The path is relative to AllRoomInfor.
    /// </summary>
    public string Text(string _path) { return Room.FindChild(_path).GetComponent<Text>().text; }

    public List<string> Chat(int _channel)
    {
        // The channel is a child index under Content, where Tree made Public first and Wolf
        // second. Each shown line is a child of that channel, and its Text is read.
        return Room.FindChild("MessageInfor/Scroll View/Viewport/Content").GetChild(_channel).Cast<Transform>().Select(t => t.GetComponent<Text>().text).ToList();
    }

    /// <summary>
    /// Expands only the first {…} and recurses on each result, so later groups expand too, with the
    /// first group outermost: "{a,b}/{1..2}" gives a/1, a/2, b/1, b/2. A body containing ".." is an
    /// inclusive number range; otherwise it is a comma list in which empty items are allowed, so
    /// "RoleMilitary{,_1}" gives RoleMilitary and RoleMilitary_1.
    /// </summary>
    static IEnumerable<string> Expand(string _s)
    {
        int _open = _s.IndexOf('{');
        if (_open < 0)
            return new[] { _s };
        int _close = _s.IndexOf('}', _open);
        string _body = _s.Substring(_open + 1, _close - _open - 1);
        string[] _range = _body.Split("..");
        IEnumerable<string> _items = _range.Length == 2
            ? Enumerable.Range(int.Parse(_range[0]), int.Parse(_range[1]) - int.Parse(_range[0]) + 1).Select(i => i.ToString())
            : _body.Split(',');
        return _items.SelectMany(i => Expand(_s.Substring(0, _open) + i + _s.Substring(_close + 1)));
    }

    /// <summary>
    /// Makes one expanded entry. Each path segment is found or made under the previous one, and the
    /// code letters add components to the final node only.
    /// </summary>
    static void Node(string _entry)
    {
        string[] _parts = _entry.Split(':');
        Transform _t = null;
        foreach (string _seg in _parts[0].Split('/'))
        {
            _t = Layout.Path(_t, _seg.TrimEnd('-'));
            // This only ever deactivates. A later entry naming the same node without "-" does not
            // turn it back on, so GameBtn stays off while its Identity/Text child is added.
            if (_seg.EndsWith("-"))
                _t.gameObject.SetActive(false);
        }
        Type[] _codes = { typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(InputField), typeof(Animator), typeof(Outline) };
        // Each letter indexes the type array through "TIRBFAO", so "IBO" adds Image, Button and
        // Outline in that order. An entry with no code part adds nothing.
        foreach (char _code in _parts.Length > 1 ? _parts[1] : string.Empty)
            _t.gameObject.AddComponent(_codes["TIRBFAO".IndexOf(_code)]);
    }

    /// <summary>
    /// Sets public fields by name from "field=path" pairs separated by ';'. Each expanded path is
    /// resolved from the scene root. An array field receives all results in order; any other field
    /// gets the first.
    /// </summary>
    static void Wire(Component _c, string _spec)
    {
        foreach (string _pair in _spec.Split(';'))
        {
            string[] _kv = _pair.Split('=');
            FieldInfo _f = _c.GetType().GetField(_kv[0]);
            Type _t = _f.FieldType.IsArray ? _f.FieldType.GetElementType() : _f.FieldType;
            object[] _v = Expand(_kv[1]).Select(p =>
            {
                Transform _tr = Layout.Path(null, p);
                // GameObject fields get the object, and Transform-typed fields get the transform.
                // Any other type gets the component on that node, added if absent: socket=SocketIO
                // adds the SocketIOComponent that R8 later reads as socket[0].
                if (_t == typeof(GameObject))
                    return _tr.gameObject;
                return typeof(Transform).IsAssignableFrom(_t) ? _tr : (object)(_tr.GetComponent(_t) ?? _tr.gameObject.AddComponent(_t));
            }).ToArray();
            if (!_f.FieldType.IsArray)
            {
                _f.SetValue(_c, _v[0]);
                continue;
            }
            // A typed array is built because SetValue on a Button[] field would reject the
            // object[] holding the elements.
            Array _a = Array.CreateInstance(_t, _v.Length);
            _v.CopyTo(_a, 0);
            _f.SetValue(_c, _a);
        }
    }

    /// <summary>Another player's room socket (as the game's own would connect); it joins on connect.</summary>
    public sealed class Other : IDisposable
    {
        readonly SocketIOClient.SocketIO mClient;

        /// <summary>
        /// Logs the user in under the state lock to get an auth token. It then opens the socket
        /// with the room key as "game" and that token as "auth_code", and sends action 1 at once.
        /// </summary>
        public Other(StandInServer _server, User _user, Room _room)
        {
            string _token;
            lock (_server.State)
                _token = _server.State.Login(_user);
            mClient = ServerFrame.OpenSocket(_server.Host, new[] { new KeyValuePair<string, string>("game", _room.Key), new KeyValuePair<string, string>("auth_code", _token) });
            Act("{\"action_type\":1}");
        }

        public void Act(string _json)
        {
            // Parsing first sends the payload as a JSON object rather than a string. Wait blocks
            // until the emit completes, so callers can wait for its effects right after.
            mClient.EmitAsync("action", JsonSerializer.Deserialize<JsonElement>(_json)).Wait();
        }

        public void Dispose()
        {
            // Each call is waited for, so the socket is closed before the client is disposed.
            mClient.DisconnectAsync().Wait();
            mClient.Dispose();
        }
    }
}
