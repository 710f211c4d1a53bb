/*
 * HallFrame2 gives hall tests a few shared helpers: one starts the hall scene, one looks up a
 * server room by name under the state lock, and one checks that the client joined a room by
 * reading the shared "SocketIO" object's URL and the room label. Peer is a second player that
 * reaches the server only through HTTP and socket.io, without engine objects. HallTests2a drives
 * the create-room dialog, quick join, matchmaking, resume and invitations by clicking buttons,
 * then polls server state and scene text with Wait. Each test calls LogIn before Hall(), so that
 * the token saved in PlayerPrefs exists when the scene starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GameServer;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hall jobs H13-H17 (create room, quick join, matchmaking, resume, invitations) against the server stand-in.
public abstract class HallFrame2 : ServerFrame
{
    /// <summary>
    /// Builds the hall and starts it against the server. A failed start fails the test, with the
    /// scene's collected errors as the message.
    /// </summary>
    protected HallScene Hall()
    {
        HallScene h = HallScene.Build();
        Assert.True(h.Start(Server), string.Join("\n", h.Errors));
        return h;
    }

    protected Room RoomNamed(string _name)
    {
        // Takes the same lock that LogIn and Peer take on Server.State. Returns null while no room
        // has that name, which lets Wait keep polling.
        lock (Server.State)
            return Server.State.Rooms.Values.FirstOrDefault(r => r.Name == _name);
    }

    // JoinRoomUI's end: the room label and the game socket accepted by the server for that room.
    protected static bool Joined(HallScene _h, Room _room)
    {
        SocketIOComponent _s = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
        // The trailing "&" keeps a key from matching a longer key that starts with it: key 1 must
        // not match "game=12&". The label must read Id, a full-width colon, then Name, and Game
        // must be enabled.
        return _s.IsConnected && _s.url.Contains("game=" + _room.Key + "&") && _h.Game.enabled
            && _h.Text("AllRoomInfor/RoomInfor/Text") == _room.Id + "：" + _room.Name;
    }

    /// <summary>
    /// The hall's message box, which shows both server error codes and success notices.
    /// </summary>
    protected static string Coding(HallScene _h) { return _h.Text("MessageCoding/Message/Text"); }

    // Another player: its own token, HTTP requests and socket.io connections (no engine objects).
    public sealed class Peer : IDisposable
    {
        /// <summary>
        /// Registered as "p_" plus the name with password "pw" and logged in at once, so mToken is
        /// valid before any Post or Connect.
        /// </summary>
        public readonly User User;
        /// <summary>
        /// Payload text of every "message" event on any socket this peer opened. Socket threads add
        /// to it, so every read and write locks the list.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        readonly string mToken, mHost;
        readonly List<SocketIOClient.SocketIO> mSockets = new List<SocketIOClient.SocketIO>();

        public Peer(StandInServer _server, string _name)
        {
            mHost = _server.Host;
            lock (_server.State)
            {
                // AddUser and Login run under the state lock so they do not interleave with the
                // server's own threads.
                User = _server.State.AddUser("p_" + _name, "pw", _name);
                mToken = _server.State.Login(User);
            }
        }

        /// <summary>
        /// Sends one form field with the raw token as the Authorization header. It blocks on the
        /// send and on the body read, and returns the body text whatever the status code.
        /// </summary>
        public string Post(string _path, string _field, string _value)
        {
            using HttpClient _c = new HttpClient();
            HttpRequestMessage _m = new HttpRequestMessage(HttpMethod.Post, "http://" + mHost + _path)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string> { [_field] = _value }),
            };
            _m.Headers.TryAddWithoutValidation("Authorization", mToken);
            return _c.Send(_m).Content.ReadAsStringAsync().Result;
        }

        // The notify socket, or with ("match", id) the match socket; "message"s received are kept in Got.
        public SocketIOClient.SocketIO Connect(params string[] _query)
        {
            // auth_code always goes first, and the arguments then pair up as key and value.
            // ("match", "7") adds match=7, and a trailing odd argument is ignored by the loop
            // condition.
            List<KeyValuePair<string, string>> _q = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("auth_code", mToken) };
            for (int i = 0; i + 1 < _query.Length; i += 2)
                _q.Add(new KeyValuePair<string, string>(_query[i], _query[i + 1]));
            // The handler is attached inside OpenSocket before the connection opens, so a message
            // sent right after the connect is not missed.
            SocketIOClient.SocketIO _s = ServerFrame.OpenSocket(mHost, _q, s => s.On("message", r => { lock (Got) Got.Add(r.GetValue(0).ToString()); }));
            mSockets.Add(_s);
            return _s;
        }

        public bool Has(string _text) { lock (Got) return Got.Any(m => m.Contains(_text)); }

        /// <summary>
        /// Each disconnect gets at most 2 s; the socket is disposed whether or not the disconnect
        /// finished.
        /// </summary>
        public void Dispose()
        {
            foreach (SocketIOClient.SocketIO _s in mSockets)
            {
                _s.DisconnectAsync().Wait(2000);
                _s.Dispose();
            }
        }
    }
}

public class HallTests2a : HallFrame2
{
    /// <summary>
    /// Path prefix of the create-room dialog under the canvas.
    /// </summary>
    const string C = "HallUI/Content/StartGame/Content/CreatRoomUI/";

    /// <summary>
    /// Needs a prior LogIn. Fails unless the create button actually shows the dialog.
    /// </summary>
    HallScene OpenCreateRoom(out Transform _ui)
    {
        HallScene h = Hall();
        Layout.Click(h.OnClick.StartGameBtn[0]); // 普通模式 opens the room lists and the create button
        Layout.Click(h.OnClick.creatRoomBtn);
        _ui = h.Canvas.FindChild(C);
        Assert.True(_ui.gameObject.activeSelf);
        return h;
    }

    [Fact]
    public void H13_CreateRoomWithChosenSpeechTimeAndSize()
    {
        LogIn("13900000013", "pw", "alice");
        HallScene h = OpenCreateRoom(out Transform _ui);
        Assert.False(h.OnClick.speechTimeBtnArray[2].interactable); // 75 s and twelve players preselected
        Assert.False(h.OnClick.gameNumBtnArray[2].interactable);
        Layout.Click(h.OnClick.speechTimeBtnArray[3]); // Ninety
        Layout.Click(h.OnClick.speechTimeBtnArray[0]); // Thirty
        Layout.Click(h.OnClick.gameNumBtnArray[0]); // Nine
        // After the Ninety and Thirty clicks, only the last speech-time choice stays locked: the
        // default button at index 2 is clickable again and the chosen Nine is locked.
        Assert.True(h.OnClick.speechTimeBtnArray[2].interactable);
        Assert.False(h.OnClick.gameNumBtnArray[0].interactable);
        h.Get<InputField>(C + "RoomName/InputField").text = "wolves";
        h.Get<InputField>(C + "RoomPassWordTex/InputField").text = "abcdef";
        Layout.Click(h.OnClick.creatRoomOk);
        Room r = null;
        // The room exists on the server before the client finishes joining, so both conditions are
        // polled together. The lambda assigns r so it can be checked afterwards.
        Assert.True(Wait(() => (r = RoomNamed("wolves")) != null && Joined(h, r)), string.Join("\n", h.Errors));
        // Choosing nine players gives game type 2; the default twelve gives type 1, as the next
        // test shows.
        Assert.Equal((2, 30, "abcdef"), (r.GameType, r.SpeechTimeout, r.Password));
        Assert.False(_ui.gameObject.activeSelf);
        Assert.False(h.Game.isMatch);
    }

    [Fact]
    public void H13_ShortPasswordRefusedServerErrorKeepsDialogDefaultsOnReopen()
    {
        LogIn("13900000113", "pw", "alice");
        HallScene h = OpenCreateRoom(out Transform _ui);
        InputField _pwd = h.Get<InputField>(C + "RoomPassWordTex/InputField");
        _pwd.text = "12345";
        Layout.Click(h.OnClick.creatRoomOk);
        // Runs the engine half a second only so that any request could arrive before the test
        // checks that nothing was created.
        Wait(() => false, 0.5f);
        Assert.Empty(Server.State.Rooms);
        Assert.True(_ui.gameObject.activeSelf);
        // Fifteen players is game type 4, which the server refuses: the code is shown, the dialog stays.
        _pwd.text = string.Empty;
        Layout.Click(h.OnClick.gameNumBtnArray[3]);
        Layout.Click(h.OnClick.creatRoomOk);
        // The server's refusal comes back as code 1, and no room is created.
        Assert.True(Wait(() => Coding(h) == "错误代码：1"));
        Assert.Empty(Server.State.Rooms);
        Assert.True(_ui.gameObject.activeSelf);
        // Reopening resets the choices; an empty name and password give the default name and an open room.
        h.Get<InputField>(C + "RoomName/InputField").text = "left over";
        Layout.Click(h.OnClick.creatRoomBtn);
        // Reopening the dialog clears the name typed before it.
        Assert.Equal(string.Empty, h.Get<InputField>(C + "RoomName/InputField").text);
        Layout.Click(h.OnClick.creatRoomOk);
        Room r = null;
        Assert.True(Wait(() => (r = RoomNamed("大家一起来玩游戏吧")) != null && Joined(h, r)));
        // With the defaults restored (twelve players, 75 s) and no password typed, the room stores
        // "0" as its password.
        Assert.Equal((1, 75, "0"), (r.GameType, r.SpeechTimeout, r.Password));
    }

    [Fact]
    public void H14_QuickJoinEntersTheOpenRoomThePushNames()
    {
        LogIn("13900000014", "pw", "alice");
        using Peer _bob = new Peer(Server, "bob");
        // Bob's open type-1 room with himself seated is the room the quick join is expected to
        // enter.
        Room r = RoomScene.NewRoom(Server, _bob.User, 1, _bob.User);
        HallScene h = Hall();
        // Set to true first so that the test can see quick join clear it.
        h.Game.isMatch = true;
        Layout.Click(h.OnClick.quickGameBtn);
        Assert.True(Wait(() => Joined(h, r)), string.Join("\n", h.Errors));
        Assert.False(h.Game.isMatch);
    }

    // Clicks the match button and lets bob queue too, so the server forms a match of two and pushes 800.
    Transform Match(HallScene h, Peer _bob)
    {
        // Lowers the match size so alice and bob alone form a match.
        Server.State.MatchSize = 2;
        Layout.Click(h.OnClick.StartGameBtn[1]);
        Assert.True(Wait(() => h.Hall.FindChild("Matching").gameObject.activeSelf));
        // Bob queues over HTTP for game type 1, the second entry the server needs.
        _bob.Post("/matching/request_matching", "game_type", "1");
        Transform _list = h.Hall.FindChild("MatchContent");
        Assert.True(Wait(() => _list.gameObject.activeSelf), string.Join("\n", h.Errors));
        // The player list replaces the Matching panel once the match forms.
        Assert.False(h.Hall.FindChild("Matching").gameObject.activeSelf);
        return _list;
    }

    [Fact]
    public void H15_MatchAcceptedByAllJoinsTheRoom()
    {
        LogIn("13900000015", "pw", "alice");
        using Peer _bob = new Peer(Server, "bob");
        HallScene h = Hall();
        Transform _list = Match(h, _bob);
        // P0 and P1 carry the two names in queue order; P2 stays hidden because the match has only
        // two players.
        Assert.Equal(new[] { "alice", "bob" }, new[] { 0, 1 }.Select(i => h.Text("HallUI/Content/MatchContent/Players/P" + i + "/Name")));
        Assert.False(h.Hall.FindChild("MatchContent/Players/P2").gameObject.activeSelf);
        Layout.Click(h.Get<Button>("HallUI/Content/MatchContent/Accept"));
        // After alice accepts, her Accepted mark shows and Refuse is disabled, so she cannot
        // change her answer.
        Assert.True(Wait(() => _list.FindChild("Players/P0/Accepted").gameObject.activeSelf));
        Assert.False(h.Get<Button>("HallUI/Content/MatchContent/Refuse").interactable);
        int _match;
        // Single() also asserts that exactly one match exists.
        lock (Server.State)
            _match = Server.State.Matches.Values.Single().Id;
        // Bob accepts by sending type 100 on the match socket. This is the answer the server needs
        // from every player before it opens the room.
        _bob.Connect("match", _match.ToString()).EmitAsync("message", System.Text.Json.JsonDocument.Parse("{\"type\":100}").RootElement).Wait();
        Room r = null;
        Assert.True(Wait(() => (r = RoomNamed("匹配房间")) != null && Joined(h, r)), string.Join("\n", h.Errors));
        Assert.True(_list.FindChild("Players/P1/Accepted").gameObject.activeSelf);
        Assert.False(_list.gameObject.activeSelf);
        Assert.True(h.Game.isMatch);
        // The client closes its match socket once it has joined the match room.
        Assert.False(h.Notify.matchSocket.IsConnected);
    }

    [Fact]
    public void H15_CancelAndPush801CloseMatching()
    {
        User _me = LogIn("13900000115", "pw", "alice");
        HallScene h = Hall();
        Button _matchBtn = h.OnClick.StartGameBtn[1];
        Layout.Click(_matchBtn);
        Assert.True(Wait(() => h.Hall.FindChild("Matching").gameObject.activeSelf));
        // Queued by user id as soon as Matching shows.
        Assert.Contains(_me.Id, Server.State.MatchQueue);
        Layout.Click(h.OnClick.CancelMatch);
        Assert.True(Wait(() => !h.Hall.FindChild("Matching").gameObject.activeSelf));
        Assert.Empty(Server.State.MatchQueue);
        Assert.False(_matchBtn.interactable); // no new request for 5 s
        // Runs 5.1 s of game time, just past the 5 s cooldown.
        EngineHost.Run(5.1f);
        Assert.True(_matchBtn.interactable);
        Layout.Click(_matchBtn);
        Assert.True(Wait(() => h.Hall.FindChild("Matching").gameObject.activeSelf));
        // The server pushes type 801 on alice's notify channel, which must close Matching without
        // a click.
        Server.Push(_me.Id.ToString(), "notify", "message", "{\"type\":801}");
        Assert.True(Wait(() => !h.Hall.FindChild("Matching").gameObject.activeSelf));
        bool _cancelled = false;
        // A direct cancel through PostToSevers must still call back after the push; the queue
        // stays empty afterwards.
        PostToSevers.Instance.Cancel(_t => _cancelled = true);
        Assert.True(Wait(() => _cancelled));
        Assert.Empty(Server.State.MatchQueue);
    }

    [Fact]
    public void H15_RefusalAndTimeoutCloseTheMatchList()
    {
        LogIn("13900000215", "pw", "alice");
        using Peer _bob = new Peer(Server, "bob");
        HallScene h = Hall();
        Transform _list = Match(h, _bob);
        Layout.Click(h.Get<Button>("HallUI/Content/MatchContent/Refuse"));
        // Alice's refusal ends the match on the server as well as closing her list.
        Assert.True(Wait(() => !_list.gameObject.activeSelf)); // match 105
        Assert.Empty(Server.State.Matches);
        // Shortens the accept window so the timeout happens inside the 5 s Wait below.
        Server.State.MatchAcceptSeconds = 1;
        _list = Match(h, _bob);
        Layout.Click(h.Get<Button>("HallUI/Content/MatchContent/Accept"));
        Assert.True(Wait(() => _list.FindChild("Players/P0/Accepted").gameObject.activeSelf));
        Assert.True(Wait(() => !_list.gameObject.activeSelf, 5)); // bob never answers: match 103
        Assert.False(h.Hall.FindChild("Matching").gameObject.activeSelf);
        // A match that timed out creates no room.
        Assert.Null(RoomNamed("匹配房间"));
    }

    [Fact]
    public void H16_ResumePostsTheVoteSummaries()
    {
        User _me = LogIn("13900000016", "pw", "alice");
        using Peer _bob = new Peer(Server, "bob");
        // Alice and bob are seated in the room. The events pushed before RoomScene.Build are
        // expected in seat 0's chat once the scene resumes into the room.
        Room r = RoomScene.NewRoom(Server, _me, 1, _me, _bob.User);
        // The result is indexed by seat and displayed one higher. Seat 0 voted for 1, giving "1号
        // ------>2号"; seat 1's -1 gives no line; seat 2 voted for 0, giving "3号 ------>1号".
        Server.Push(r.Key, "game", "event", "{\"event_type\":28,\"result\":[1,-1,0]}");
        // Player [1] is exiled, so the summary reads 2号. Actions [1,-1,1] give lines for seats 1
        // and 3 voting for 2, and none for seat 2.
        Server.Push(r.Key, "game", "event", "{\"event_type\":42,\"day\":1,\"player\":[1],\"action\":[1,-1,1]}");
        // Two players in the list make a tie line. The only vote, seat 1 for seat 0, reads
        // "2号----->1号".
        Server.Push(r.Key, "game", "event", "{\"event_type\":42,\"day\":2,\"player\":[0,1],\"action\":[-1,0]}");
        // An empty player list gives the no-exile text and no vote lines, even when actions are
        // present.
        Server.Push(r.Key, "game", "event", "{\"event_type\":42,\"day\":3,\"player\":[],\"action\":[-1,-1]}");
        RoomScene s = RoomScene.Build(Server);
        Assert.True(Wait(() => s.Chat(0).Count == 4), string.Join("\n", s.Errors));
        Assert.Equal(new[]
        {
            "系统消息：上警投票情况\n1号 ------>2号\n3号 ------>1号\n",
            "系统消息：第1天投票情况\n2号玩家被放逐\n1号----->2号\n3号----->2号\n",
            "系统消息：第2天投票情况\n平票2号----->1号\n",
            "系统消息：第3天投票情况\n没人被放逐",
        }, s.Chat(0));
        // Unlike the hall's label, the room label joins Id and Name with no separator.
        Assert.Equal(r.Id + r.Name, s.Text("RoomInfor/Text"));
        // The resume flag is cleared once the resume has been handled.
        Assert.False(s.Socket.isResume);
    }

    [Fact]
    public void H17_InvitationRefusedThenAcceptedJoinsTheLockedRoom()
    {
        User _me = LogIn("13900000017", "pw", "alice");
        using Peer _bob = new Peer(Server, "bob");
        Room r = RoomScene.NewRoom(Server, _bob.User, 1, _bob.User);
        // A password set after creation; the accepted invitation must still join the room.
        r.Password = "secret1";
        HallScene h = Hall();
        Transform _panel = h.Canvas.FindChild("InivtedPanel");
        _bob.Post("/servers/invite_join_room", "users", _me.Id.ToString());
        Assert.True(Wait(() => _panel.gameObject.activeSelf));
        Assert.Equal("bob", h.Text("InivtedPanel/Inivited/Inviter"));
        Layout.Click(h.Get<Button>("InivtedPanel/Inivited/Refuse"));
        Assert.False(_panel.gameObject.activeSelf);
        // Gives a late join time to happen after the refusal; the game must stay disabled.
        Wait(() => false, 0.3f);
        Assert.False(h.Game.enabled);
        _bob.Post("/servers/invite_join_room", "users", _me.Id.ToString());
        Assert.True(Wait(() => _panel.gameObject.activeSelf));
        Layout.Click(h.Get<Button>("InivtedPanel/Inivited/Accetp"));
        Assert.False(_panel.gameObject.activeSelf);
        Assert.True(Wait(() => Joined(h, r)), string.Join("\n", h.Errors));
    }

    [Fact]
    public void H17_InRoomInviteListsOnlineFriendsWithoutRoom()
    {
        User _me = LogIn("13900000117", "pw", "alice");
        using Peer _carol = new Peer(Server, "carol"), _dave = new Peer(Server, "dave"), _eve = new Peer(Server, "eve");
        // Friendship is added both ways under the state lock.
        lock (Server.State)
            foreach (Peer _p in new[] { _carol, _dave, _eve })
            {
                _me.Friends.Add(_p.User.Id);
                _p.User.Friends.Add(_me.Id);
            }
        // Carol is online through her notify socket and has no room. Eve never connects, so she is
        // offline.
        _carol.Connect();
        _dave.Connect(); // online but in a room
        RoomScene.NewRoom(Server, _dave.User, 1, _dave.User);
        RoomScene s = RoomScene.Build(Server);
        Room r = RoomScene.NewRoom(Server, _me, 1);
        // Alice joins her own room, in which she is not yet seated.
        Assert.True(s.Join(r), string.Join("\n", s.Errors));
        Layout.Click(s.Ui.invitedFriends);
        Transform _panel = s.Room.FindChild("RoomActionBtn/Invite/InvitePanel");
        Transform _rows = _panel.FindChild("Scroll View/Viewport/Content");
        // Only carol qualifies: dave is in a room and eve is offline.
        Assert.True(Wait(() => _rows.childCount == 1), string.Join("\n", s.Errors));
        Assert.False(_panel.FindChild("Never").gameObject.activeSelf);
        Transform _row = _rows.GetChild(0);
        Assert.Equal("carol", _row.FindChild("Name").GetComponent<Text>().text);
        Layout.Click(_row.FindChild("ChoseButton").GetComponent<Button>());
        Assert.True(_row.FindChild("Chosed").gameObject.activeSelf);
        Layout.Click(_panel.FindChild("InviteButton").GetComponent<Button>());
        // Carol receives type 400 on her notify socket, and the room records her id as invited.
        Assert.True(Wait(() => _carol.Has("\"type\":400")));
        Assert.Contains(_carol.User.Id, r.Invited);
        Assert.False(_dave.Has("\"type\":400") || _eve.Has("\"type\":400"));
    }
}
