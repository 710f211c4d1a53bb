/*
 * xUnit tests of the room screen, each starting from a fresh scene. Scene logs Me in, adds Ann and
 * Bob to the server state and builds the RoomScene. Enter then seats Ann as owner in seat 1, Me in
 * seat 2 and Bob in seat 3, with each other player on a socket of their own. The tests drive the
 * screen by clicks, by actions sent from those sockets and by server pushes. They then check the
 * screen, the room state and the exact actions the server received, and each ends by asserting
 * that nothing was logged as an error.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Room jobs R1-R8 (enter, others, ready/start, seats, chat, player card, leave/reconnect, game start) and their rules.
public class RoomTests1 : ServerFrame
{
    RoomScene S;
    User Me, Ann, Bob;
    Room Rm;
    /// <summary>
    /// Kept in creation order. After Enter, index 0 is Ann's socket and index 1 is Bob's, which the
    /// tests reach as mOthers[1].
    /// </summary>
    readonly List<RoomScene.Other> mOthers = new List<RoomScene.Other>();

    /// <summary>
    /// Only Me logs in through ServerFrame. Ann and Bob are just added to the state under its lock
    /// and get tokens when their sockets open.
    /// </summary>
    void Scene()
    {
        Me = LogIn("13800000001", "pw", "Me");
        lock (Server.State)
        {
            Ann = Server.State.AddUser("13800000002", "pw", "Ann");
            Bob = Server.State.AddUser("13800000003", "pw", "Bob");
        }
        S = RoomScene.Build(Server);
    }

    // Me joins a room of Ann (owner, seat 1, own socket); Bob (own socket) then takes seat 3.
    RoomScene.Other Enter(int _gameType = 2)
    {
        Scene();
        // The default game type 2 gives 9 seats, and nobody is seated yet.
        Rm = RoomScene.NewRoom(Server, Ann, _gameType);
        RoomScene.Other _ann = Other(Ann);
        // Ann's socket sends its join on connect, so seat 1 is taken before Me joins, and Me lands
        // in seat 2.
        Assert.True(Wait(() => Rm.Has(Ann.Id)));
        Assert.True(S.Join(Rm));
        Other(Bob);
        // Bob's join reaches Me only as a room update, so the wait is for his name to appear in
        // seat 3.
        Assert.True(Wait(() => Name(3) == "Bob"));
        return _ann;
    }

    RoomScene.Other Other(User _user)
    {
        RoomScene.Other _o = new RoomScene.Other(Server, _user, Rm);
        mOthers.Add(_o);
        return _o;
    }

    public override void Dispose()
    {
        // The other players' sockets are closed before the base teardown.
        mOthers.ForEach(o => o.Dispose());
        base.Dispose();
    }

    string Name(int _seat) { return S.Seat(_seat).FindChild("Name").GetComponent<Text>().text; }
    GameObject Mark(int _seat) { return S.Seat(_seat).FindChild("Ready").gameObject; }
    string MarkSprite(int _seat) { return Mark(_seat).GetComponent<Image>().sprite.name; }
    Button Border(int _seat) { return S.Seat(_seat).FindChild("PlayerBorder").GetComponent<Button>(); }
    Color BorderColor(int _seat) { return Border(_seat).GetComponent<Image>().color; }
    /// <summary>
    /// Counts exact matches of the raw action JSON the server recorded for this room, so key order
    /// and spacing must match what the game sends.
    /// </summary>
    int Count(string _action) { return Server.ReceivedActions(Rm.Key).Count(a => a == _action); }
    GameObject Find(string _path) { return S.Room.FindChild(_path).gameObject; }
    /// <summary>
    /// Retries until the server has delivered the push to at least one socket. The target defaults
    /// to the room key; a user id string addresses a single player.
    /// </summary>
    void Push(string _kind, string _json, string _target = null) { Assert.True(Wait(() => Server.Push(_target ?? Rm.Key, "game", _kind, _json) > 0)); }

    [Fact]
    public void R1_EnterRoom_ShowsSeatsNamesAvatarsOwnerAndReadyMarks()
    {
        // Seats are Ann, empty and Bob, with Bob ready (Ready 2), so Me takes seat 2. Game type 2
        // leaves Player_1 to Player_9 of the twelve active. Seat 4 shows an empty name, and Me's
        // border is red. Marks show on seat 1 (owner, fangjian-06) and seat 3 (ready,
        // fangjian-04), and exactly one join action was sent.
        Scene();
        Rm = RoomScene.NewRoom(Server, Ann, 2, Ann, null, Bob);
        lock (Server.State)
            Rm.Ready[Bob.Id] = 2;
        Assert.True(S.Join(Rm));
        Assert.Equal(new[] { "Ann", "Me", "Bob", "" }, Enumerable.Range(1, 4).Select(Name));
        Assert.All(Enumerable.Range(1, 12), n => Assert.Equal(n <= 9, S.Seat(n).gameObject.activeSelf));
        Assert.True(Wait(() => Enumerable.Range(1, 3).All(n => S.Seat(n).FindChild("HeadShot").GetComponent<RawImage>().texture != null)));
        Assert.Equal(Color.red, BorderColor(2));
        Assert.Equal(new[] { true, false, true }, Enumerable.Range(1, 3).Select(n => Mark(n).activeSelf));
        Assert.Equal(new[] { "fangjian-06", "fangjian-04" }, new[] { MarkSprite(1), MarkSprite(3) });
        Assert.True(S.Ui.readyBtn.gameObject.activeSelf);
        Assert.False(S.Ui.startBtn.gameObject.activeSelf);
        // The room text is the room id, a full-width colon and the room name.
        Assert.Equal(Rm.Id + "：" + Rm.Name, S.Text("RoomInfor/Text"));
        Assert.True(S.Room.gameObject.activeSelf);
        Assert.True(Find("MessageInfor/SendBtn").activeSelf);
        Assert.Equal(1, Count("{\"action_type\":1}"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R1_EnteringARunningGameAtNightShowsTheGameScreen()
    {
        Scene();
        // Status 3 with Bob ready means the join must land on the night game screen. Bob's ready
        // mark is hidden, and the chat channel is named "1:" plus the room id plus "_night".
        Rm = RoomScene.NewRoom(Server, Ann, 2, Ann, Me, Bob);
        lock (Server.State)
        {
            Rm.Status = 3;
            Rm.Ready[Bob.Id] = 2;
        }
        Assert.True(S.Join(Rm));
        Assert.True(S.Game.isStartGame);
        Assert.Equal("第2天夜晚", S.Text("GameUI/GameType/Text"));
        Assert.True(Find("GameUI/GameType/Moon").activeSelf && !Find("GameUI/GameType/Sun").activeSelf);
        Assert.True(Find("GameOperaUI").activeSelf && !Find("RoomActionBtn").activeSelf);
        Assert.False(Mark(3).activeSelf); // ready, but the game is on
        Assert.Equal("1:" + Rm.Id + "_night", AMDChatManager.Instance.currentChannel);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R2_OthersJoinLeaveAndTheOwnerPasses()
    {
        // Ann leaving with action 2 empties seat 1 and makes Me the owner: start shows, ready
        // hides, and Me's mark shows the owner sprite. Bob leaving next empties seat 3, whose
        // saveUserInfor entry keeps a placeholder with user id -1.
        RoomScene.Other _ann = Enter();
        Assert.Equal(Bob.Id, S.Ui.saveUserInfor[2].user.id);
        _ann.Act("{\"action_type\":2}");
        Assert.True(Wait(() => Name(1) == "" && S.Ui.startBtn.gameObject.activeSelf));
        Assert.False(S.Ui.readyBtn.gameObject.activeSelf);
        Assert.False(Mark(1).activeSelf);
        Assert.True(Mark(2).activeSelf);
        Assert.Equal("fangjian-06", MarkSprite(2));
        mOthers[1].Act("{\"action_type\":2}");
        Assert.True(Wait(() => Name(3) == ""));
        Assert.Equal(new[] { -1, Me.Id, -1 }, S.Ui.saveUserInfor.Take(3).Select(u => u.user.id));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R3_ReadyUnreadyOthersReadyAndTheOwnerStarts()
    {
        RoomScene.Other _ann = Enter();
        // Clicking ready flips the mark and the buttons in the same frame, which is checked
        // without a wait. The server value 2 arrives later.
        Layout.Click(S.Ui.readyBtn);
        Assert.True(Mark(2).activeSelf);
        Assert.True(S.Ui.unReadyBtn.gameObject.activeSelf && !S.Ui.readyBtn.gameObject.activeSelf);
        Assert.True(Wait(() => Rm.Ready[Me.Id] == 2));
        mOthers[1].Act("{\"action_type\":3}");
        Assert.True(Wait(() => Mark(3).activeSelf));
        mOthers[1].Act("{\"action_type\":4}");
        Assert.True(Wait(() => !Mark(3).activeSelf));
        Layout.Click(S.Ui.unReadyBtn);
        Assert.False(Mark(2).activeSelf);
        Assert.True(S.Ui.readyBtn.gameObject.activeSelf);
        Assert.True(Wait(() => Rm.Ready[Me.Id] == 1));
        _ann.Act("{\"action_type\":2}");
        Assert.True(Wait(() => S.Ui.startBtn.gameObject.activeSelf));
        Layout.Click(S.Ui.startBtn);
        Assert.True(Wait(() => Rm.Ready[Me.Id] == 2));
        // There are three action 3 messages: Me's ready, Bob's ready and Me's start as owner.
        Assert.Equal(3, Count("{\"action_type\":3}"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R4_EmptySeatClickSwitchesSeatsOwnerMarkFollowsReadyPlayerCannot()
    {
        RoomScene.Other _ann = Enter();
        // Seat 5 is position 4 in the action because positions are 0-based, which is also why
        // Ann's position 5 moves her to seat 6.
        Layout.Click(Border(5));
        Assert.True(Wait(() => Name(5) == "Me" && Name(2) == ""));
        Assert.Equal(1, Count("{\"action_type\":11,\"position\":4}"));
        Assert.Equal(Color.red, BorderColor(5));
        Assert.Equal(Color.white, BorderColor(2));
        Assert.True(Wait(() => S.Seat(5).FindChild("HeadShot").GetComponent<RawImage>().texture != null));
        _ann.Act("{\"action_type\":11,\"position\":5}");
        Assert.True(Wait(() => Name(6) == "Ann" && Name(1) == ""));
        // The owner mark follows Ann to seat 6. Seat 1's mark is hidden, its sprite back to
        // fangjian-04.
        Assert.True(Mark(6).activeSelf && !Mark(1).activeSelf);
        Assert.Equal(new[] { "fangjian-06", "fangjian-04" }, new[] { MarkSprite(6), MarkSprite(1) });
        // Once Me is ready, a click on empty seat 9 sends nothing. After half a second seat 9 is
        // still empty and only the two earlier action 11 messages exist.
        Layout.Click(S.Ui.readyBtn);
        Layout.Click(Border(9));
        EngineHost.Run(0.5f);
        Assert.Equal("", Name(9));
        Assert.Equal(2, Server.ReceivedActions(Rm.Key).Count(a => a.Contains("\"action_type\":11")));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R5_RoomChatAndGameChatLinesGoToTheirChannels()
    {
        Enter();
        // Sending clears the input, and each line is shown with the sender's seat number and name.
        S.Ui.chatContent.text = "你好";
        Layout.Click(S.Ui.sendChatMessageBtn);
        Assert.Equal("", S.Ui.chatContent.text);
        Assert.True(Wait(() => S.Chat(0).Count == 1));
        mOthers[1].Act("{\"action_type\":7,\"content\":\"hi\"}");
        Assert.True(Wait(() => S.Chat(0).Count == 2));
        Assert.Equal(new[] { "2号 Me：你好", "3号 Bob：hi" }, S.Chat(0));
        // Event 1 disables sending, and a private event 4 enables it again. The next send then
        // goes out as event 6 with type 0.
        Push("event", "{\"event_type\":1}");
        Assert.True(Wait(() => !S.Ui.sendChatMessageBtn.interactable));
        Push("message", "{\"event_type\":4}", Me.Id.ToString());
        Assert.True(Wait(() => S.Ui.sendChatMessageBtn.interactable));
        S.Ui.chatContent.text = "刀3号";
        Layout.Click(S.Ui.sendChatMessageBtn);
        Assert.True(Wait(() => Count("{\"event_type\":6,\"content\":\"刀3号\",\"type\":0}") == 1));
        // A private event 6 lands in the wolf channel 1, and a broadcast event 38 lands in the
        // public channel 0.
        Push("message", "{\"event_type\":6,\"content\":\"刀3号\",\"player\":1,\"type\":0}", Me.Id.ToString());
        Push("event", "{\"event_type\":38,\"content\":\"我是好人\",\"player\":2,\"type\":0}");
        Assert.True(Wait(() => S.Chat(1).Contains("2号 Me：刀3号") && S.Chat(0).Contains("3号 Bob：我是好人")));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R6_PlayerCardShowsProfileKeepsNoteAndReportsOnce()
    {
        Enter();
        // Reports are cleared so that the final check sees only this test's report.
        lock (Server.State)
            Server.State.Reports.Clear();
        Assert.True(Wait(() => PublicResPool.totalTexture2DsDic.ContainsKey("1001")));
        // On the player's own card the report button is hidden.
        Layout.Click(Border(2));
        Assert.False(S.Ui.reportBtn.gameObject.activeInHierarchy);
        Layout.Click(Border(3));
        const string C = "GamePlayer/IndInforPar/Common/";
        Assert.Equal(new[] { "Bob", Bob.Id.ToString() }, new[] { S.Text(C + "InforBG/Name/Text"), S.Text(C + "InforBG/ID/BG/Value") });
        // Both ends of Bob's record text are checked.
        Assert.StartsWith("0胜0负", S.Text(C + "InforBG/Military/BG/Value"));
        Assert.EndsWith("胜率:0.0%", S.Text(C + "InforBG/Military/BG/Value"));
        Layout.Click(S.Room.FindChild(C + "ButtonParent/WriteMessage").GetComponent<Button>());
        Assert.True(Find(C + "Evaluate").activeSelf && !Find(C + "InforBG").activeSelf);
        InputField _note = S.Room.FindChild(C + "Evaluate/InputField").GetComponent<InputField>();
        _note.text = "像狼";
        // Setting text in code does not fire onEndEdit, so the event is invoked by hand to store
        // the note.
        _note.onEndEdit.Invoke(_note.text);
        Layout.Click(S.Room.FindChild(C + "Evaluate/ButtonPar/currIdentity").GetComponent<Button>());
        Layout.Click(S.Room.FindChild(C + "Evaluate/ButtonPar/ChoseIdentity/Wolf").GetComponent<Button>());
        Layout.Click(S.Room.FindChild(C + "ButtonParent/Close").GetComponent<Button>());
        // Reopening Bob's card must keep the note and the Wolf choice.
        Layout.Click(Border(3));
        Assert.Equal("像狼", _note.text);
        Assert.Equal("Wolf", S.Text(C + "Evaluate/ButtonPar/currIdentity/Text"));
        Assert.True(S.Ui.reportBtn.gameObject.activeInHierarchy);
        Layout.Click(S.Ui.reportBtn);
        Assert.True(Find("ReportInput").activeSelf);
        // Confirming with an empty input only changes the placeholder. A filled input sends the
        // report and disables the confirm button.
        Layout.Click(S.Ui.reportTrue);
        Assert.Equal("输入不能为空，请输入！！", S.Text("ReportInput/InputField/Placeholder"));
        S.Main.reportInput.text = "骂人";
        Layout.Click(S.Ui.reportTrue);
        Assert.True(Wait(() => !S.Ui.reportTrue.interactable));
        Assert.Equal("你的举报我们会进行核查，谢谢支持", S.Text("ReportInput/InputField/Placeholder"));
        Layout.Click(S.Ui.reportCancle);
        Assert.False(Find("ReportInput").activeSelf);
        Layout.Click(S.Ui.reportBtn);
        S.Main.reportInput.text = "again";
        Layout.Click(S.Ui.reportTrue);
        // A send that should not happen cannot be waited for, so frames run for a fixed 0.3 s. The
        // report list then still holds only the first report.
        EngineHost.Run(0.3f);
        Assert.Equal(new[] { (Me.Id, Bob.Id, "骂人") }, Server.State.Reports);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R7_LeaveReturnToTheHallAndBackReconnectAfterADrop()
    {
        // Game type 1 gives 12 seats, so after leaving, the room is listed under TwelveRoom.
        Enter(1);
        Layout.Click(S.Ui.returnMainBtn);
        Assert.True(Wait(() => !S.Room.gameObject.activeSelf));
        Assert.True(S.Canvas.FindChild("HallUI").gameObject.activeSelf);
        // The StartGame tab brings the same room back without rejoining, and isReturnMain is
        // cleared.
        Layout.Click(S.Canvas.FindChild("HallUI/Tabs/StartGame").GetComponent<Button>());
        Assert.True(Wait(() => S.Room.gameObject.activeSelf && !S.Canvas.FindChild("HallUI").gameObject.activeSelf));
        Assert.False(S.Ui.isReturnMain);

        // After the server drops Me's game socket, it must reconnect within the longer wait of 20
        // and still receive room chat.
        Server.Drop(Me.Id.ToString(), "game");
        Assert.True(Wait(() => S.Socket.isSocketDisConnect));
        Assert.True(Wait(() => !S.Socket.isSocketDisConnect, 20));
        mOthers[1].Act("{\"action_type\":7,\"content\":\"back?\"}");
        Assert.True(Wait(() => S.Chat(0).Contains("3号 Bob：back?")));
        // The 3 joins are Ann's, Me's and Bob's from Enter.
        Assert.Equal(new[] { 1, 3 }, new[] { Count("{\"action_type\":6}"), Count("{\"action_type\":1}") }); // no join or info request again

        Layout.Click(S.Ui.leavelRoomBtn);
        Transform _list = S.Main.TwelveRoom;
        // Leaving shows the hall list with one room. Its counter reads 2/12, for Ann and Bob.
        Assert.True(Wait(() => _list.childCount == 1 && !S.Room.gameObject.activeSelf));
        Assert.True(S.Canvas.FindChild("HallUI/Content/StartGame/Content").gameObject.activeSelf);
        Assert.False(Rm.Has(Me.Id));
        Assert.Equal("2/12", _list.GetChild(0).FindChild("Num").GetComponent<Text>().text);
        // The Join button of that list entry puts Me back in seat 2 next to Bob.
        Layout.Click(_list.GetChild(0).FindChild("Join").GetComponent<Button>());
        Assert.True(Wait(() => S.Room.gameObject.activeSelf && Name(2) == "Me" && Name(3) == "Bob"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R8_GameStartsAndTheRoleIsDealtWithWolfPartners()
    {
        Enter();
        // Event 1 starts the game: a system line appears in public chat, and the game buttons
        // replace the room buttons.
        Push("event", "{\"event_type\":1}");
        Assert.True(Wait(() => S.Chat(0).Contains("系统消息：游戏开始")));
        Assert.True(S.Game.isStartGame);
        Assert.True(Find("GameOperaUI").activeSelf && Find("GameBtn").activeSelf && !Find("RoomActionBtn").activeSelf);
        string _list = "[" + string.Join(",", Rm.Seats) + "]";
        // Role 2 is dealt with partner [0,2], which are 0-based seat indexes. Seats 1 and 3 show
        // the Wolf texture along with Me's own seat 2, and seat 4 does not. The Wolf panel shows,
        // the camp becomes 1 and the wolf chat button appears.
        Push("message", "{\"event_type\":2,\"role\":2,\"players_list\":" + _list + ",\"players_id\":" + Me.Id + ",\"partner\":[0,2]}", Me.Id.ToString());
        Assert.True(Wait(() => Find("GameBtn/Identity").activeSelf, 15));
        Assert.Contains("系统消息：您当前的身份为狼人", S.Chat(0));
        Assert.Equal("狼人", S.Text("GameBtn/Identity/Text"));
        Assert.Equal(new[] { "CommonUI", "Wolf" }, S.Room.FindChild("GameBtn/GameUIPar").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.All(new[] { 1, 2, 3 }, n => Assert.Equal("Wolf", S.Seat(n).FindChild("Identity").GetComponent<RawImage>().texture.name));
        Assert.False(S.Seat(4).FindChild("Identity").gameObject.activeSelf);
        Assert.Equal(1, S.Ui.myCamp);
        Assert.True(ChatManager.Instance.wolfBtn.gameObject.activeSelf);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R8_ADealAfterAReconnectShowsTheRoleWithoutDealingAgain()
    {
        Enter();
        Push("event", "{\"event_type\":1}");
        Assert.True(Wait(() => S.Game.isStartGame));
        Server.Drop(Me.Id.ToString(), "game");
        Assert.True(Wait(() => S.Socket.isSocketDisConnect));
        // socket[0] is the SocketIOComponent that Wiring put into WolfKillSocket from the SocketIO
        // root.
        SocketIO.SocketIOComponent _socket = S.Socket.socket[0];
        Assert.True(Wait(() => _socket.IsConnected, 20));
        string _list = "[" + string.Join(",", Rm.Seats) + "]";
        // Role 5 dealt after a reconnect shows the identity text directly. There is no deal
        // picture on seat 2 and no identity line in chat, the camp is 2 and there is no wolf chat
        // button.
        Push("message", "{\"event_type\":2,\"role\":5,\"players_list\":" + _list + ",\"players_id\":" + Me.Id + ",\"partner\":[]}", Me.Id.ToString());
        Assert.True(Wait(() => S.Text("GameBtn/Identity/Text") == "预言家"));
        Assert.True(Find("GameBtn/Identity").activeSelf);
        Assert.False(Find("SendIdentity/Pic_2").activeSelf);
        Assert.DoesNotContain(S.Chat(0), l => l.Contains("您当前的身份为"));
        Assert.Equal(2, S.Ui.myCamp);
        Assert.False(ChatManager.Instance.wolfBtn.gameObject.activeSelf);
        Assert.Empty(S.Errors);
    }
}
