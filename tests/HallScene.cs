// Builds the scene-2 hall objects the hall's components look up (the scene is not written), wired as the game wires them.
// API: after ServerFrame.LogIn (token in PlayerPrefs) call `HallScene h = HallScene.Build();` then `Assert.True(h.Start(Server))`
// (goods pictures loaded, then Started: header, record and decoration shown, notify socket connected). Members: Canvas (root "Canvas" = uiParent/uicanvas),
// Hall ("Canvas/HallUI/Content" = halfContent), MainUI, OnClick, Post, Notify (RoomInforSocket), Game (WolfKillSocket on
// MainUI's object, disabled until JoinRoomUI enables it; socket[0] = root "SocketIO"), Prefabs (templates under an inactive
// root "PrefabTemplates"; UserInfor's template is named "IndInfor"), Get<T>(path) / Text(path) under Canvas, Errors
// (every "Error: ..." / "Exception: ..." logged since Build). A job adds its own extra paths with Layout.Path/Add.
using System;
using System.Collections.Generic;
using GameServer;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An instance is only usable after Build fills its fields: Get, Text and Started all go through
/// Canvas, and Started also reads Notify's info socket.
/// </summary>
public class HallScene
{
    /// <summary>
    /// These are shared path prefixes under Canvas, and each ends in '/'. For example, H + "Cash=B"
    /// expands to "HallUI/Content/StartGame/Header/HeaderBG/Cash=B". R is P extended down to the
    /// IndInfor entry inside the player scroll view, and M points into the MorePropInfor panel at
    /// the canvas root.
    /// </summary>
    const string H = "HallUI/Content/StartGame/Header/HeaderBG/", P = "HallUI/Content/Player/Content/PlayerInforContent/",
        R = "HallUI/Content/Player/Content/PlayerInforContent/Scroll View/Viewport/Content/IndInfor/AnotherInfor/",
        S = "HallUI/Content/StartGame/Content/", C = "HallUI/Content/StartGame/Content/CreatRoomUI/",
        B = "HallUI/Content/Player/Content/BagContent/", F = "HallUI/Content/Friends/FindFriends/IndInforPar/Common/",
        M = "MorePropInfor/PropInfor/", K = "HallUI/Content/Rank/Content/", X = "HallUI/Content/RecoverContent/";

    // "path=codes" under Canvas (T Text, R RawImage, B Button, I InputField, G Image); a leading '-' switches that object off.
    static readonly string[] sCanvas =
    {
        "-LoadingPrefabs", "MessageCoding/Message/Text=T", "-MessageCoding/Message", "HallUI/Content/StartGame/Header/HeaderLogo=R",
        H + "NameBG=B", H + "NameBG/Text=T", H + "ID/Text=T", H + "Score/Text=T", H + "Money/Text=T", H + "Cash=B", H + "Cash/Text=T",
        H + "SystemInfor/SystemInforBG=B", H + "HeaderBorder=B",
        P + "Common/InforBG/ID/Value=T", P + "Common/InforBG/Name/Text=T", P + "Common/InforBG/HeaderBG=R",
        P + "Scroll View/Viewport/Content/PlayerDecorate/Pic=R", R + "Military/MilitaryNum=T", R + "Military/MilitaryValue=T",
        "-HallUI/Content/Player", "-HallUI/Content/Player/Content/MilitaryContent", "HallUI/Content/Player/Btns/IndInfor=B", "HallUI/Content/Player/Btns/Military=B",
        "HallUI/Content/Player/Btns/Bag=B", "-HallUI/Content/Player/Content/BagContent", B + "Header/Decroate=BG", B + "Header/Item=BG", B + "Header/Return=B",
        B + "Scroll View/Viewport/Content/PropParent", B + "Scroll View/Viewport/Content/ImageParent",
        "HallUI/MainBtn/StartGame=B", "HallUI/MainBtn/Player=B", "HallUI/MainBtn/Friends=B", "HallUI/MainBtn/Rank=B",
        "HallUI/MainBtn/Shore=B", "HallUI/MainBtn/Infor=B", "HallUI/MainBtn/OutLogin=B", "HallUI/MainBtn/OnClickLight", "HallUI/Settings=B",
        "HallUI/Content/StartGame/StartContent/ButtonPar/CommonModel=B", "HallUI/Content/StartGame/StartContent/ButtonPar/MacthModel=B",
        "HallUI/Content/StartGame/StartContent/ButtonPar/RecoverBtn=B", "HallUI/Content/StartGame/StartContent/QuickGame=B",
        "HallUI/Content/StartGame/Announcement=B", "HallUI/Content/StartGame/Sign=B", "HallUI/Content/StartGame/RoleBtn=B",
        "-HallUI/Content/StartGame/Content", S + "Top/Return=B", S + "CreatRoom=B", S + "GameType/Nine=B", S + "GameType/Ten=B", S + "GameType/Twelve=B", S + "GameType/Model",
        S + "RoomLisPar/Scroll View/Viewport/Content/Nine", S + "RoomLisPar/Scroll View/Viewport/Content/Ten",
        S + "RoomLisPar/Scroll View/Viewport/Content/Twelve", S + "RoomLisPar/Scroll View/Viewport/Content/Fifteen",
        "-" + S + "Password", S + "Password/InputPassword=I", S + "Password/InputPassword/Close=B", S + "Password/InputPassword/Join=B",
        "-" + S + "CreatRoomUI", C + "RoomName/InputField=I", C + "RoomPassWordTex/InputField=I", C + "Ok=B", C + "Cancel=B",
        C + "SpeechTime/Thirty=B", C + "SpeechTime/Sixty=B", C + "SpeechTime/SeventyFive=B", C + "SpeechTime/Ninety=B",
        C + "SpeechTime/LongHundred=B", C + "GameNum/Nine=B", C + "GameNum/Ten=B", C + "GameNum/Twelve=B", C + "GameNum/Fifteen=B",
        "-HallUI/Content/Shore", "HallUI/Content/Shore/Tabs/Props=BG", "HallUI/Content/Shore/Tabs/Images=BG",
        "HallUI/Content/Shore/Scroll View/Viewport/Content/Props", "HallUI/Content/Shore/Scroll View/Viewport/Content/Images",
        "-HallUI/Content/CashShore", "HallUI/Content/CashShore/Return=B", "HallUI/Content/CashShore/Content/Scroll View/Viewport/Content/Cash",
        "-HallUI/Content/Friends", "HallUI/Content/Friends/FriendList/Scroll View/Viewport/Content", "HallUI/Content/Friends/FindPar/Find=I",
        "HallUI/Content/Friends/FindPar/FindBtn=B", "-HallUI/Content/Friends/FindFriends", "HallUI/Content/Friends/FindFriends/Mask=B", F + "HeaderBG/Header=R",
        F + "InforBG/Name/Text=T", F + "InforBG/ID/BG/Value=T", F + "InforBG/Score/BG/Value=T", F + "InforBG/Military/BG/Value=T",
        F + "InforBG/Bio/BG/Value=T", F + "InforBG/Sex/BG/Value=T", F + "InforBG/AddFirends=B",
        "-HallUI/Content/Rank", K + "Scroll View/Viewport/Content/Score", K + "Scroll View/Viewport/Content/Money", K + "Scroll View/Viewport/Content/Winner",
        K + "Scroll View/Viewport/Content/Charming", "HallUI/Content/Rank/Btns/Money=B", "HallUI/Content/Rank/Btns/ScoreBtn=B",
        "HallUI/Content/Rank/Btns/WinBtn=B", "HallUI/Content/Rank/Btns/CharmingBtn=B", "HallUI/Content/Rank/Btns/Banner",
        "-HallUI/Content/BelletinBoard", "HallUI/Content/BelletinBoard/Board/Text=T", "HallUI/Content/BelletinBoard/Board/Close=B",
        "-HallUI/Content/SignBoard", "HallUI/Content/SignBoard/Close=B", "HallUI/Content/SignBoard/SignBtn=B",
        "-HallUI/Content/RecoverContent", X + "Top/Return=B", X + "Tabs/Recommend=B", X + "Tabs/Recent=B", X + "Tabs/Buy=B", X + "Tabs/Banner",
        X + "Scroll View/Viewport/Content/Recommend", X + "Scroll View/Viewport/Content/Recent", X + "Scroll View/Viewport/Content/Buy",
        "-HallUI/Content/Role", "-HallUI/Content/Matching", "HallUI/Content/Matching/Cancel=B", "-HallUI/Content/MatchContent", "HallUI/Content/MatchContent/Accept=B", "HallUI/Content/MatchContent/Refuse=B",
        "-InforList", "InforList/InforPar", "InforList/Quit=B", "-SettingsList", "SettingsList/Close=B", "-AllRoomInfor", "AllRoomInfor/RoomInfor/Text=T",
        "AllRoomInfor/ReportInput/Input=I", "AllRoomInfor/ReportInput/Input/Placeholder=T", "AllRoomInfor/ReportInput/Limit=T",
        "-MorePropInfor", M + "PropImageBG/PropImage=R", M + "PropName=T", M + "Decription=T", M + "ButtonType/Common/Use=B", M + "ButtonType/Common/Yes=B",
        M + "ButtonType/GameUse/Yes=B", M + "ButtonType/Shores/Yes=B", M + "ButtonType/Shores/Buys=B", M + "ButtonType/Shores/BuyNum=I",
        M + "ButtonType/Shores/BuyNum/subtract=B", M + "ButtonType/Shores/BuyNum/add=B", M + "ButtonType/Shores/BuyNum/Text=T",
        "-InivtedPanel", "InivtedPanel/Inivited/Inviter=T", "InivtedPanel/Inivited/Accetp=B", "InivtedPanel/Inivited/Refuse=B", "NewGuide",
    };

    // The prefab templates PrefabsManager hands out, with the children the hall code reads.
    static readonly string[] sPrefabs =
    {
        "BagPrefabs=B", "BagPrefabs/Name=T", "BagPrefabs/NumTex=T", "BagPrefabs/Pic=R",
        "ShorePropPrefabs=B", "ShorePropPrefabs/Name=T", "ShorePropPrefabs/NumTex=T", "ShorePropPrefabs/Pic=R",
        "SenderInMy/ContentBG/Text=T", "SenderInMy/Header=R", "SenderInFriends/ContentBG/Text=T", "SenderInFriends/Header=R",
        "RecoverPrefabs/GameID/Value=T", "RecoverPrefabs/Date/Value=T", "RecoverPrefabs/Watch", "RecoverPrefabs/Buy=B", "RecoverPrefabs/Buy/Text=T",
        "WorldSpeakObj/ButtonPar/No=B", "WorldSpeakObj/ButtonPar/Yes=B", "WorldSpeakObj/InputField=I",
        "ChangleNameObj/ButtonPar/No=B", "ChangleNameObj/ButtonPar/Yes=B", "ChangleNameObj/InputField=I",
        "WorldSpeak/Mask/Content/Text=T", "WorldSpeak/Name/Text=T", "IndInfor/Mask=B",
        "IndInfor/IndInforPar/Common/InforBG/Score/BG/Value=T", "IndInfor/IndInforPar/Common/InforBG/Sex/BG/Value=T",
        "IndInfor/IndInforPar/Common/InforBG/Name/Text=T", "IndInfor/IndInforPar/Common/InforBG/ID/BG/Value=T",
        "IndInfor/IndInforPar/Common/InforBG/Bio/BG/Value=T", "IndInfor/IndInforPar/Common/InforBG/Military/BG/Value=T",
        "IndInfor/IndInforPar/Common/InforBG/SendMessage=B", "IndInfor/IndInforPar/Common/InforBG/Military/MoreMilitaryBtn=B",
        "IndInfor/IndInforPar/PlayerDecorate/BG/Pic=R", "IndInfor/IndInforPar/Common/HeaderBG/Header=R",
        "-IndInfor/SendMessagePar", "IndInfor/SendMessagePar/Send=B", "IndInfor/SendMessagePar/QuitBtn=B", "IndInfor/SendMessagePar/Content=I",
        "IndInfor/SendMessagePar/Scroll View/Viewport/Content/ChatContentParent",
        "-IndInfor/FriendsMulitary", "IndInfor/FriendsMulitary/AllGameNum/Value=T", "IndInfor/FriendsMulitary/WinNum/Value=T", "IndInfor/FriendsMulitary/Score/Value=T",
        "IndInfor/FriendsMulitary/GoodPlayer/Image=R", "IndInfor/FriendsMulitary/Yes=B",
        "RoomPrefabs/RoomID/RoomName=T", "RoomPrefabs/RoomID=T", "RoomPrefabs/RoomMasterHeader/RoomMasterID=T", "RoomPrefabs/RoomMasterHeader=R",
        "RoomPrefabs/Num=T", "RoomPrefabs/Join=B", "RankingPrefabs/Background", "RankingPrefabs/RankingIndex=T", "RankingPrefabs/Name=T",
        "-RankingPrefabs/RankIcon=R", "RankingPrefabs/ScoreTex/Value=T", "RankingPrefabs/ScoreTex=T", "FriendsPrefabs=BR", "FriendsPrefabs/Text=T",
        "FriendsAddInforPrefabs/Username=T", "FriendsAddInforPrefabs/Yes=B", "FriendsAddInforPrefabs/No=B", "FriendsAddInforPrefabs/Header=R",
        "InvitedFriendsObj", "VoteResultPrefabs", "VotePlayer",
    };

    /// <summary>
    /// Maps each code letter to the component it adds. A code may hold several letters: "BG" adds a
    /// Button and an Image, and "BR" adds a Button and a RawImage. A letter not in this map makes
    /// Make throw KeyNotFoundException.
    /// </summary>
    static readonly Dictionary<char, Type> sTypes = new Dictionary<char, Type>
    {
        ['T'] = typeof(Text), ['R'] = typeof(RawImage), ['B'] = typeof(Button), ['I'] = typeof(InputField), ['G'] = typeof(Image),
    };

    /// <summary>
    /// Canvas is the root object "Canvas", and Hall is its "HallUI/Content" child, which is also
    /// handed to KillGameOnClick as halfContent.
    /// </summary>
    public Transform Canvas, Hall;
    public KillGameMainUI MainUI;
    public KillGameOnClick OnClick;
    public PostToSevers Post;
    public RoomInforSocket Notify;
    public WolfKillSocket Game;
    public PrefabsManager Prefabs;
    /// <summary>
    /// Filled by the log handler that Build attaches. Only messages of type Error or Exception are
    /// kept, each prefixed with its type name.
    /// </summary>
    public readonly List<string> Errors = new List<string>();

    /// <summary>
    /// The path is relative to Canvas, so entries from sCanvas are used as written, without a
    /// "Canvas/" prefix.
    /// </summary>
    public T Get<T>(string _path) where T : Component { return Canvas.FindChild(_path).GetComponent<T>(); }
    /// <summary>
    /// The Text stub starts as "" and turns null into "", so callers can compare the result with ""
    /// without a null check.
    /// </summary>
    public string Text(string _path) { return Get<Text>(_path).text; }

    public bool Started
    {
        get
        {
            // All four checks start out false: the two Text fields are empty and the decoration
            // RawImage has no texture until hall code fills them, and the info socket must also
            // have connected.
            return Text(H + "NameBG/Text") != "" && Text(R + "Military/MilitaryNum") != "" && Notify.inforSocket.IsConnected
                && Get<RawImage>(P + "Scroll View/Viewport/Content/PlayerDecorate/Pic").texture != null;
        }
    }

    // The goods pictures first (see ServerFrame.LoadGoodsPictures), then frames until Started.
    public bool Start(StandInServer _server)
    {
        // If LoadGoodsPictures gives false, && skips the frame loop and Start gives false.
        // Otherwise the result is whatever RunUntil reports for the Started condition.
        return ServerFrame.LoadGoodsPictures(_server) && EngineHost.RunUntil(() => Started);
    }

    public static HallScene Build()
    {
        HallScene h = new HallScene();
        // The handler captures h and stays attached after Build returns, so errors logged later in
        // the test land in Errors too.
        Application.logMessageReceived += (_text, _stack, _type) =>
        {
            if (_type == LogType.Error || _type == LogType.Exception)
                h.Errors.Add(_type + ": " + _text);
        };
        // What scene 1 (LoadRes) leaves in the pool for the hall: the message sound, the ranking icons, the role pictures.
        PublicResPool.totalSoundsDic["AcceptInfor"] = AudioClip.Create("AcceptInfor", 4410, 1, 44100, false);
        // Nine 8×8 textures are stored, each under a key equal to its own name, for example
        // totalTexture2DsDic["Wolf"].name == "Wolf".
        foreach (string _name in new[] { "Rank_1", "Rank_2", "Rank_3", "Village", "Wolf", "Witch", "Hunter", "Prophet", "Idiot" })
            PublicResPool.totalTexture2DsDic[_name] = new Texture2D(8, 8) { name = _name };

        // uiParent and mainHeaderTrans are set further down by casting to RectTransform, and those
        // casts throw unless the transforms Layout.Path gives are RectTransforms.
        Transform _canvas = h.Canvas = Layout.Path(null, "Canvas");
        // Works on a copy, so the entries added below never change the static sCanvas table that
        // every Build reads.
        List<string> _list = new List<string>(sCanvas);
        // Six role rows times three texts add 18 entries under R + "RoleMilitaryPar/", for example
        // ".../RoleMilitary_3/MilitaryName=T".
        foreach (string _role in new[] { "RoleMilitary", "RoleMilitary_1", "RoleMilitary_2", "RoleMilitary_3", "RoleMilitary_4", "RoleMilitary_5" })
            foreach (string _p in new[] { "/MilitaryNum=T", "/MilitaryValue=T", "/MilitaryName=T" })
                _list.Add(R + "RoleMilitaryPar/" + _role + _p);
        // Four boards times two texts add 8 entries for the player's own row, for example K +
        // "MyselfRanking/Money/RankingIndex=T".
        foreach (string _board in new[] { "Score", "Money", "Winner", "Charming" })
            _list.AddRange(new[] { K + "MyselfRanking/" + _board + "/RankingIndex=T", K + "MyselfRanking/" + _board + "/ScoreTex/Value=T" });
        // The seven slots are filled only after Make, because the Day objects exist only once Make
        // has run.
        Transform[] _days = new Transform[7];
        // The days are named from 1. For i = 0, "Day" + (i + 1) gives "Day1". Without the
        // parentheses, string concatenation would give "Day01". The SignIcon is left on, while
        // AwardIcon and IsSign start switched off.
        for (int i = 0; i < 7; i++)
            _list.AddRange(new[] { "HallUI/Content/SignBoard/Days/Day" + (i + 1) + "/SignIcon=G", "-HallUI/Content/SignBoard/Days/Day" + (i + 1) + "/AwardIcon=G",
                "-HallUI/Content/SignBoard/Days/Day" + (i + 1) + "/IsSign" });
        // The match slots are named from 0, P0 to P11, unlike Day1 to Day7. Each slot's Accepted
        // marker starts switched off.
        for (int i = 0; i < 12; i++)
            _list.AddRange(new[] { "HallUI/Content/MatchContent/Players/P" + i + "/Name=T", "-HallUI/Content/MatchContent/Players/P" + i + "/Accepted" });
        // Every entry has to be in _list before this single call, since Make switches objects off
        // only after it has created all of them.
        Make(_canvas, _list);
        // Looked up again after Make so that signEvery holds the real Day transforms, in the order
        // Day1 to Day7.
        for (int i = 0; i < 7; i++)
            _days[i] = _canvas.FindChild("HallUI/Content/SignBoard/Days/Day" + (i + 1));
        h.Hall = _canvas.FindChild("HallUI/Content");
        // These components are added only now, after Make, so the objects they sit on already have
        // all their table children.
        _canvas.FindChild("MessageCoding").gameObject.AddComponent<MessageCoding>();
        _canvas.FindChild("NewGuide").gameObject.AddComponent<NewGuide>();

        // The root is made inactive before Make fills it, so every template is created under an
        // inactive parent.
        GameObject _templates = new GameObject("PrefabTemplates", typeof(RectTransform));
        _templates.SetActive(false);
        Make(_templates.transform, new List<string>(sPrefabs));
        h.Prefabs = new GameObject("PrefabsManager").AddComponent<PrefabsManager>();
        // GetFields() without flags returns the public fields. Each GameObject field gets the
        // template named like the field, except UserInfor, which gets "IndInfor". Adding a
        // GameObject field to PrefabsManager therefore needs a matching template name in sPrefabs.
        foreach (System.Reflection.FieldInfo _f in typeof(PrefabsManager).GetFields())
            if (_f.FieldType == typeof(GameObject))
                _f.SetValue(h.Prefabs, _templates.transform.FindChild(_f.Name == "UserInfor" ? "IndInfor" : _f.Name).gameObject);

        // This root "SocketIO" object is the game socket that is found by name further down. The
        // two notify sockets get other names, so that Find cannot return one of them.
        new GameObject("SocketIO", typeof(SocketIOComponent));
        // RoomInforSocket gets two separate socket objects: inforSocket is the one Started checks
        // for a connection, and matchSocket is the second.
        h.Notify = new GameObject("RoomInforSocket").AddComponent<RoomInforSocket>();
        h.Notify.inforSocket = new GameObject("InforSocketIO").AddComponent<SocketIOComponent>();
        h.Notify.matchSocket = new GameObject("MatchSocketIO").AddComponent<SocketIOComponent>();
        new GameObject("MatchSystem", typeof(MatchSystem));
        new GameObject("AMDChatManager", typeof(AMDChatManager));
        new GameObject("PublicResPool", typeof(PublicResPool));
        // One object carries both pay components.
        new GameObject("Pay", typeof(PayInWolfKill), typeof(GtoPay));
        h.Post = new GameObject("PostToSevers").AddComponent<PostToSevers>();

        // MainUI, OnClick and Game are all added to this one "KillGame" object.
        GameObject _main = new GameObject("KillGame");
        KillGameMainUI u = h.MainUI = _main.AddComponent<KillGameMainUI>();
        u.uiParent = (RectTransform)_canvas;
        u.mainHeaderTrans = (RectTransform)_canvas.FindChild("HallUI/Content/StartGame/Header");
        // The four ranking boards are children of this content object and are found by the same
        // names used in sCanvas.
        Transform _rank = _canvas.FindChild(K + "Scroll View/Viewport/Content");
        u.scorePar = _rank.FindChild("Score");
        u.moneyPar = _rank.FindChild("Money");
        u.winnerPar = _rank.FindChild("Winner");
        u.charmingPar = _rank.FindChild("Charming");
        Transform _shore = _canvas.FindChild("HallUI/Content/Shore/Scroll View/Viewport/Content");
        u.shorePropPar = _shore.FindChild("Props");
        u.shoreImagePar = _shore.FindChild("Images");
        u.shoreCashPar = _canvas.FindChild("HallUI/Content/CashShore/Content/Scroll View/Viewport/Content/Cash");
        Transform _rooms = _canvas.FindChild(S + "RoomLisPar/Scroll View/Viewport/Content");
        u.nineRoom = _rooms.FindChild("Nine");
        u.tenRoom = _rooms.FindChild("Ten");
        u.TwelveRoom = _rooms.FindChild("Twelve");
        u.FifteenRoom = _rooms.FindChild("Fifteen");
        u.FriendViewContent = _canvas.FindChild("HallUI/Content/Friends/FriendList/Scroll View/Viewport/Content").gameObject;
        u.FriendsInForPanel = _canvas.FindChild("HallUI/Content/Friends/FindFriends");
        u.annoucementText = h.Get<Text>("HallUI/Content/BelletinBoard/Board/Text");
        u.reportInput = h.Get<InputField>("AllRoomInfor/ReportInput/Input");
        u.reportInputLimit = h.Get<Text>("AllRoomInfor/ReportInput/Limit");
        // signEvery gets the Day1 to Day7 transforms collected after Make.
        u.signEvery = _days;
        // signCone1 is a sprite covering its whole 8×8 texture, with the pivot at the bottom-left
        // corner (Vector2.zero).
        u.signCone1 = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);

        KillGameOnClick o = h.OnClick = _main.AddComponent<KillGameOnClick>();
        o.uicanvas = _canvas;
        o.newGuidePar = _canvas.FindChild("NewGuide");
        o.halfContent = h.Hall;
        o.playerInforContent = _canvas.FindChild("HallUI/Content/Player/Content");
        // Each array keeps the order of the names given, so mainBtnUI[0] is StartGame and
        // mainBtnUI[6] is OutLogin.
        o.mainBtnUI = h.Buttons("HallUI/MainBtn/", "StartGame", "Player", "Friends", "Rank", "Shore", "Infor", "OutLogin");
        o.mainHeaderInforBtn = h.Buttons(H, "NameBG", "SystemInfor/SystemInforBG", "HeaderBorder");
        o.playerInforBtn = h.Buttons("HallUI/Content/Player/Btns/", "IndInfor", "Military", "Bag");
        o.rankingBtn = h.Buttons("HallUI/Content/Rank/Btns/", "Money", "ScoreBtn", "WinBtn", "CharmingBtn");
        // The two return buttons sit under different parents, so the prefix is empty and each name
        // is a full path.
        o.roomReturnBtn = h.Buttons("", S + "Top/Return", X + "Top/Return");
        o.gameTypeBtn = h.Buttons(S + "GameType/", "Nine", "Ten", "Twelve");
        o.StartGameBtn = h.Buttons("HallUI/Content/StartGame/StartContent/ButtonPar/", "CommonModel", "MacthModel", "RecoverBtn");
        o.RecoverBtnLis = h.Buttons(X + "Tabs/", "Recommend", "Recent", "Buy");
        o.ShoreBtnLis = h.Buttons("HallUI/Content/Shore/Tabs/", "Props", "Images");
        o.speechTimeBtnArray = h.Buttons(C + "SpeechTime/", "Thirty", "Sixty", "SeventyFive", "Ninety", "LongHundred");
        o.gameNumBtnArray = h.Buttons(C + "GameNum/", "Nine", "Ten", "Twelve", "Fifteen");
        o.creatRoomBtn = h.Get<Button>(S + "CreatRoom");
        o.creatRoomOk = h.Get<Button>(C + "Ok");
        o.creatRoomCancel = h.Get<Button>(C + "Cancel");
        o.SettingsBtn = h.Get<Button>("HallUI/Settings");
        o.InforQuitBtn = h.Get<Button>("InforList/Quit");
        o.findFriendsBtn = h.Get<Button>("HallUI/Content/Friends/FindPar/FindBtn");
        o.SettingCloseBtn = h.Get<Button>("SettingsList/Close");
        o.AnnoucementCloseBtn = h.Get<Button>("HallUI/Content/BelletinBoard/Board/Close");
        o.quickGameBtn = h.Get<Button>("HallUI/Content/StartGame/StartContent/QuickGame");
        o.CancelMatch = h.Get<Button>("HallUI/Content/Matching/Cancel");
        o.InforImageBtn = h.Get<Button>(B + "Header/Decroate");
        o.InforPropBtn = h.Get<Button>(B + "Header/Item");
        o.BagReturnBtn = h.Get<Button>(B + "Header/Return");
        o.CashBtn = h.Get<Button>(H + "Cash");
        o.roleBtn = h.Get<Button>("HallUI/Content/StartGame/RoleBtn");
        o.announcementBtn = h.Get<Button>("HallUI/Content/StartGame/Announcement");
        o.signOpenBtn = h.Get<Button>("HallUI/Content/StartGame/Sign");
        o.signBtn = h.Get<Button>("HallUI/Content/SignBoard/SignBtn");
        o.signCloseBtn = h.Get<Button>("HallUI/Content/SignBoard/Close");

        // The socket array is set before the component is switched off, so it is already wired
        // whenever it gets enabled.
        h.Game = _main.AddComponent<WolfKillSocket>();
        // Find must return the root "SocketIO" made above. The notify sockets are named
        // "InforSocketIO" and "MatchSocketIO", so they do not match.
        h.Game.socket = new[] { GameObject.Find("SocketIO").GetComponent<SocketIOComponent>() };
        h.Game.enabled = false;
        // Scene 2 also holds the room screen's manager: the StartGame tab and the room socket's connect read it.
        KillGameRoomUIManager _room = new GameObject("KillGameRoomUIManager").AddComponent<KillGameRoomUIManager>();
        _room.canvas = _canvas;
        // Each public Button field of KillGameRoomUIManager gets a Button at "AllRoomInfor/" plus
        // the field's name, added under Canvas by Layout.Add.
        foreach (System.Reflection.FieldInfo _f in typeof(KillGameRoomUIManager).GetFields())
            if (_f.FieldType == typeof(Button))
                _f.SetValue(_room, Layout.Add<Button>(_canvas, "AllRoomInfor/" + _f.Name));
        return h;
    }

    /// <summary>
    /// Each button path is _prefix + name, so Buttons(H, "Cash") reads the same Button as
    /// Get&lt;Button&gt;(H + "Cash").
    /// </summary>
    Button[] Buttons(string _prefix, params string[] _names)
    {
        return Array.ConvertAll(_names, _n => Get<Button>(_prefix + _n));
    }

    // Creates each path with its components; a '-' entry is switched off after everything exists.
    static void Make(Transform _root, List<string> _specs)
    {
        // Collects the entries marked '-' so they can be switched off in a second pass.
        List<Transform> _off = new List<Transform>();
        foreach (string _spec in _specs)
        {
            // For "-A/B=BG", TrimStart and Split give ["A/B", "BG"]. An entry without '=' gives a
            // single part, so only the path is made and no component is added.
            string[] _p = _spec.TrimStart('-').Split('=');
            Transform _t = Layout.Path(_root, _p[0]);
            // This tests the untrimmed entry, so only a leading '-' counts. An empty entry would
            // throw here, and the tables contain none.
            if (_spec[0] == '-')
                _off.Add(_t);
            foreach (char _c in _p.Length > 1 ? _p[1] : "")
                if (_t.GetComponent(sTypes[_c]) == null)
                    _t.gameObject.AddComponent(sTypes[_c]);
        }
        // Only the listed objects are switched off. Their children keep their own active flag, for
        // example MessageCoding/Message/Text under the switched-off MessageCoding/Message.
        foreach (Transform _t in _off)
            _t.gameObject.SetActive(false);
    }
}
