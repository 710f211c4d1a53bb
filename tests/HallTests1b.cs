/*
 * Continues the hall tests for friends, announcements, daily sign-in and the room list, then
 * checks the request rules the hall relies on. Those rules cover the ranking cache window, posts
 * that show a nonzero error yet still run their callback, and gets that skip the callback on
 * error. Shared helpers come from HallTests1, and two local helpers seed rooms and fill the join
 * dialog. Several tests act as a second player through Http or Server.Push, creating the pushes
 * the client must handle while the hall is open.
 */
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Hall jobs H9-H12 (friends, announcements, sign-in, room list and join) and the request rules the hall rests on.
public class HallTests1b : HallTests1
{
    /// <summary>
    /// Prefixes for the search panel, the friend card's info block, and the room password dialog.
    /// </summary>
    const string Find = "HallUI/Content/Friends/FindFriends/", Inf = "IndInforPar/Common/InforBG/", Pw = "HallUI/Content/StartGame/Content/Password/InputPassword";

    [Fact]
    public void H9_FriendsListProfileRecordAndMessages()
    {
        User _bob = null;
        // The seed runs inside Db, and Add and this Db lock the same object again. Monitor locks
        // are re-entrant for one thread, so the nesting does not block.
        Hall(u => Db(s =>
        {
            foreach (string _n in new[] { "bob", "carl", "dave" })
            {
                User _f = Add(_n);
                _f.GoodCharacter = 0;
                _f.Friends.Add(u.Id);
                u.Friends.Add(_f.Id);
                // Each of the three becomes a mutual friend with best role 0. The first one
                // becomes bob, who then gets best role 2, a 10-game record and one message to
                // alice.
                _bob ??= _f;
            }
            _bob.GoodCharacter = 2;
            _bob.Record["all_game_amount"] = 10;
            _bob.Record["all_win_game_amount"] = 6;
            s.Messages.Add(new GameServer.Message { Id = s.NextId(), From = _bob.Id, To = u.Id, Content = "在吗" });
        }));
        Click("HallUI/MainBtn/Friends");
        Transform _list = H.MainUI.FriendViewContent.transform;
        Assert.True(Wait(() => _list.childCount == 3));
        Assert.Equal(new[] { "bob", "carl", "dave" }, Rows(_list, "Text"));
        // Opening the tab again lists each friend once.
        Transform[] _old = _list.Cast<Transform>().ToArray();
        Click("HallUI/MainBtn/Player");
        EngineHost.Run(1);
        Click("HallUI/MainBtn/Friends");
        Assert.True(Wait(() => _list.Cast<Transform>().Any(r => !_old.Contains(r))));
        EngineHost.Step();
        Assert.Equal(new[] { "bob", "carl", "dave" }, Rows(_list, "Text"));
        Click(_list.GetChild(0));
        Transform _card = H.Canvas.FindChild("IndInfor(Clone)");
        Assert.True(Wait(() => Tx(_card, Inf + "Name/Text") == "bob"));
        // 10 games with 6 wins reads 6胜4负 and 60.0%.
        Assert.Equal(_bob.Id + " 总局数:10    6胜4负  胜率:60.0%", Tx(_card, Inf + "ID/BG/Value") + " " + Tx(_card, Inf + "Military/BG/Value"));
        Click(_card, Inf + "Military/MoreMilitaryBtn");
        Assert.Equal("10 6", Tx(_card, "FriendsMulitary/AllGameNum/Value") + " " + Tx(_card, "FriendsMulitary/WinNum/Value"));
        // Best role 2 shows the texture keyed "Wolf"; carl's 0 later leaves the image empty.
        Assert.Equal(PublicResPool.totalTexture2DsDic["Wolf"], _card.FindChild("FriendsMulitary/GoodPlayer/Image").GetComponent<RawImage>().texture);
        Click(_card, Inf + "SendMessage");
        Transform _chat = _card.FindChild("SendMessagePar/Scroll View/Viewport/Content/ChatContentParent");
        // The seeded message loads when the chat opens. Sending adds a second row, and bob's HTTP
        // send arrives as a third.
        Assert.True(Wait(() => _chat.childCount == 1));
        _card.FindChild("SendMessagePar/Content").GetComponent<InputField>().text = "来一局";
        Click(_card, "SendMessagePar/Send");
        Assert.True(Wait(() => _chat.childCount == 2));
        Http(_bob, "/messages/send/" + Me.Id, "content", "好的");
        Assert.True(Wait(() => _chat.childCount == 3));
        Assert.Equal(new[] { "在吗", "来一局", "好的" }, Rows(_chat, "ContentBG/Text"));
        // A new player's record shows no best role, and a chat with no history opens empty.
        Click(_card, "SendMessagePar/QuitBtn");
        Click(_list.GetChild(1));
        Assert.True(Wait(() => Tx(_card, Inf + "Name/Text") == "carl"));
        Click(_card, Inf + "Military/MoreMilitaryBtn");
        Assert.Null(_card.FindChild("FriendsMulitary/GoodPlayer/Image").GetComponent<RawImage>().texture);
        Click(_card, Inf + "SendMessage");
        // Runs half a second under a condition that never holds, so any late rows would have had
        // time to appear.
        EngineHost.RunUntil(() => false, 0.5f);
        Assert.Equal(0, _chat.childCount);
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H9_SearchAddAndTheAnswers()
    {
        Hall();
        User _erin = Add("erin"), _hal = Add("hal");
        bool _declined = false;
        // Sets the flag when the client logs exactly this decline notice; the test has no other
        // way to observe it.
        Application.logMessageReceived += (t, _, _) => _declined |= t == "收到拒绝添加好友请求";
        Click("HallUI/MainBtn/Friends");
        H.Get<InputField>("HallUI/Content/Friends/FindPar/Find").text = "erin";
        Click("HallUI/Content/Friends/FindPar/FindBtn");
        Assert.True(Wait(() => H.Text(Find + "IndInforPar/Common/InforBG/Name/Text") == "erin"));
        Assert.Equal(_erin.Id.ToString(), H.Text(Find + "IndInforPar/Common/InforBG/ID/BG/Value"));
        Click(Find + "IndInforPar/Common/InforBG/AddFirends");
        // The add counts once erin's server record lists alice's id.
        Assert.True(Wait(() => _erin.Requests.Contains(Me.Id)));
        // A later search's Add sends only the shown user's request.
        Db(s => _erin.Requests.Clear());
        H.Get<InputField>("HallUI/Content/Friends/FindPar/Find").text = "hal";
        Click("HallUI/Content/Friends/FindPar/FindBtn");
        Assert.True(Wait(() => H.Text(Find + "IndInforPar/Common/InforBG/Name/Text") == "hal"));
        Click(Find + "IndInforPar/Common/InforBG/AddFirends");
        Assert.True(Wait(() => _hal.Requests.Contains(Me.Id)));
        EngineHost.RunUntil(() => false, 0.5f);
        Assert.Empty(_erin.Requests);
        // hal accepts from his own client, and the push must put hal into alice's friend list.
        Http(_hal, "/friends/accept", "id", Me.Id);
        Transform _list = H.MainUI.FriendViewContent.transform;
        Assert.True(Wait(() => Rows(_list, "Text").Contains("hal")));
        Http(Me, "/friends/add", "id", _erin.Id);
        // Alice asks erin, who declines. The client only logs the decline, and the list keeps hal
        // alone.
        Http(_erin, "/friends/decline", "id", Me.Id);
        Assert.True(Wait(() => _declined));
        Assert.Equal(new[] { "hal" }, Rows(_list, "Text"));
        Assert.Empty(H.Errors);
        // An empty search: the server's refusal is shown.
        H.Get<InputField>("HallUI/Content/Friends/FindPar/Find").text = "";
        Click("HallUI/Content/Friends/FindPar/FindBtn");
        Assert.True(Wait(() => H.Text(Msg) == "错误代码：404"));
    }

    [Fact]
    public void H9_FriendRequestsAcceptDeclineAndPush101()
    {
        User _dan = null, _fay = null, _gus = Add("gus");
        // Both requests are on alice's record before the hall starts, so the inbox fills on the
        // first load without any click.
        Hall(u => { _dan = Add("dan"); _fay = Add("fay"); u.Requests.AddRange(new[] { _dan.Id, _fay.Id }); });
        Transform _inbox = H.Canvas.FindChild("InforList/InforPar");
        Assert.True(Wait(() => _inbox.childCount == 2));
        Assert.Equal(new[] { "dan请求添加你为好友", "fay请求添加你为好友" }, Rows(_inbox, "Username"));
        Click("HallUI/MainBtn/Infor");
        // Yes makes dan and alice friends both ways, No adds no friendship, and both rows leave
        // the inbox.
        Click(_inbox.GetChild(0), "Yes");
        Click(_inbox.GetChild(1), "No");
        Assert.True(Wait(() => _inbox.childCount == 0));
        Assert.True(Me.Friends.Contains(_dan.Id) && _dan.Friends.Contains(Me.Id) && !Me.Friends.Contains(_fay.Id));
        // gus's request reaches the open inbox through a push, with no reload.
        Http(_gus, "/friends/add", "id", Me.Id);
        Assert.True(Wait(() => _inbox.childCount == 1));
        Assert.Equal("gus请求添加你为好友", Tx(_inbox.GetChild(0), "Username"));
        // Another push lists the one waiting request once.
        Transform _row = _inbox.GetChild(0);
        // A type 101 notice rebuilds the inbox. The test waits for a new row, then steps a frame
        // so the old row is gone, and the single request must show once.
        Server.Push(Me.Id.ToString(), "notify", "message", "{\"type\":101}");
        Assert.True(Wait(() => _inbox.Cast<Transform>().Any(r => r != _row)));
        EngineHost.Step();
        Assert.Equal(new[] { "gus请求添加你为好友" }, Rows(_inbox, "Username"));
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H10_AnnouncementsNewestFirstAndFetchedOnce()
    {
        Hall();
        Click("HallUI/Content/StartGame/Announcement");
        Transform _board = H.Canvas.FindChild("HallUI/Content/BelletinBoard");
        Assert.True(Wait(() => _board.gameObject.activeSelf));
        // Newlines become "|" here. The newer entry (id 2) comes first, each field sits on its own
        // line, and a blank line ends each entry.
        Assert.Equal("每日签到|连续签到七天可获得装扮奖励|2017-06-02 10:00:00|2||欢迎来到狼人杀|祝大家游戏愉快|2017-06-01 10:00:00|1||",
            H.MainUI.annoucementText.text.Replace('\n', '|'));
        Click("HallUI/Content/BelletinBoard/Board/Close");
        Assert.False(_board.gameObject.activeSelf);
        // The server's list is cleared, but the reopened board must show the same text at once,
        // with no wait. It therefore opens from what the first click fetched.
        Db(s => s.Announcements.Clear());
        Click("HallUI/Content/StartGame/Announcement");
        Assert.True(_board.gameObject.activeSelf);
        Assert.StartsWith("每日签到", H.MainUI.annoucementText.text);
        Assert.Empty(H.Errors);
    }

    [Fact]
    public void H11_DailySignInShowsAwardsAndMarksTheDay()
    {
        Hall();
        Click("HallUI/Content/StartGame/Sign");
        Transform[] _days = H.MainUI.signEvery;
        // All seven award icons fill once the sign data arrives, and day seven's is the texture
        // keyed "1002". No day starts marked as signed.
        Assert.True(Wait(() => _days.All(d => d.FindChild("AwardIcon").gameObject.activeSelf)));
        Assert.Equal(PublicResPool.totalTexture2DsDic["1002"], _days[6].FindChild("AwardIcon").GetComponent<Image>().sprite.texture);
        Assert.DoesNotContain(_days, d => d.FindChild("IsSign").gameObject.activeSelf);
        Button _sign = H.Get<Button>("HallUI/Content/SignBoard/SignBtn");
        Layout.Click(_sign);
        // Signing marks only the first day, gives it signCone1 and disables the button. It also
        // puts one item 2 into the bag.
        Assert.True(Wait(() => _days[0].FindChild("IsSign").gameObject.activeSelf && !_sign.interactable));
        Assert.Equal(H.MainUI.signCone1, _days[0].FindChild("SignIcon").GetComponent<Image>().sprite);
        Assert.False(_days[1].FindChild("IsSign").gameObject.activeSelf);
        Assert.Equal(1, Me.Bag[2]);
        Assert.Empty(H.Errors);
    }

    /// <summary>
    /// Adds bob's type-1 rooms, one per password, plus one type-2 room, then opens the common list.
    /// It waits until the list holds just the type-1 rooms and returns all rooms in creation order,
    /// with the type-2 room last.
    /// </summary>
    Room[] Rooms(params string[] _passwords)
    {
        User _bob = Add("bob");
        Room[] _rooms = null;
        Db(s => _rooms = _passwords.Select(p => s.NewRoom(_bob.Id, 1, "room" + p, p)).Append(s.NewRoom(_bob.Id, 2, "nine", "0")).ToArray());
        Click("HallUI/Content/StartGame/StartContent/ButtonPar/CommonModel");
        Assert.True(Wait(() => H.MainUI.TwelveRoom.childCount == _passwords.Length));
        return _rooms;
    }

    /// <summary>
    /// Clicks the row's Join, then types the password into the dialog and confirms.
    /// </summary>
    void Join(int _row, string _password)
    {
        Click(H.MainUI.TwelveRoom.GetChild(_row), "Join");
        H.Get<InputField>(Pw).text = _password;
        Click(Pw + "/Join");
    }

    [Fact]
    public void H12_RoomListAndJoinOpenAndLockedRooms()
    {
        Hall();
        Room[] _r = Rooms("0", "654321");
        Transform _list = H.MainUI.TwelveRoom;
        // Each row reads "ID:<id> <name> <owner> 0/12". Rooms seeded with password "0" are listed
        // like any other.
        Assert.Equal(new[] { "ID:" + _r[0].Id + " room0 bob 0/12", "ID:" + _r[1].Id + " room654321 bob 0/12" },
            Rows(_list, "RoomID", "RoomID/RoomName", "RoomMasterHeader/RoomMasterID", "Num"));
        Join(1, "111111");
        Assert.True(Wait(() => H.Text(Msg) == "房间密码错误"));
        // A wrong password leaves the game socket unconnected.
        Assert.False(H.Game.socket[0].IsConnected);
        Join(1, "654321");
        Assert.True(Wait(() => H.Game.socket[0].IsConnected));
        Assert.Equal(_r[1].Id + "：room654321", H.Text("AllRoomInfor/RoomInfor/Text"));
        Assert.True(H.Game.enabled && !H.Canvas.FindChild(Pw).parent.gameObject.activeSelf);
        // Joining sets the chat manager's key to the joined room's Key.
        Assert.Equal(_r[1].Key, AMDChatManager.Instance.typeAndroomID);
        // Row 0's password is "0". A single Join click moves the chat key to that room and
        // connects, without the password step.
        Click(_list.GetChild(0), "Join");
        Assert.True(Wait(() => AMDChatManager.Instance.typeAndroomID == _r[0].Key && H.Game.socket[0].IsConnected));
    }

    [Fact]
    public void LockedRoomPasswordShorterThanSixIsPaddedWithSixesToSeven()
    {
        Hall();
        // The typed "6543" is padded with sixes to seven characters, "6543666". That fails against
        // the six-character "654366" on row 0 and matches row 1.
        Rooms("654366", "6543666");
        Join(0, "6543");
        Assert.True(Wait(() => H.Text(Msg) == "房间密码错误"));
        Join(1, "6543");
        Assert.True(Wait(() => H.Game.socket[0].IsConnected));
    }

    [Fact]
    public void RankingIsCachedForThirtyMinutes()
    {
        User _bob = Add("bob");
        // bob was added before Hall, so the seed edits him through the captured variable under the
        // lock.
        Hall(u => _bob.Scores = 50);
        Click("HallUI/MainBtn/Rank");
        Transform _score = H.MainUI.scorePar;
        Assert.True(Wait(() => _score.childCount == 2));
        Db(s => _bob.Scores = 99);
        Click(Rank + "Btns/ScoreBtn");
        EngineHost.Run(1);
        // bob's new 99 is not shown, because inside the window the click reuses the earlier list.
        Assert.Equal(new[] { "bob 50", "alice 0" }, Rows(_score, "Name", "ScoreTex/Value"));
        // 31 minutes later a click shows the server's current list, once, and restarts the window.
        PlayerPrefs.SetFloat("RankingReferTime", PlayerPrefs.GetFloat("RankingReferTime") - 31);
        Click(Rank + "Btns/ScoreBtn");
        System.Threading.Thread.Sleep(300); // the fetch is answered before the next frame; the old rows are gone by then
        Assert.True(Wait(() => Rows(_score, "Name", "ScoreTex/Value").Contains("bob 99")));
        EngineHost.Run(1);
        // A second later each player is listed once, and the stored time is within a minute of
        // now.
        Assert.Equal(new[] { "bob 99", "alice 0" }, Rows(_score, "Name", "ScoreTex/Value"));
        Assert.Equal(System.DateTime.Now.Hour * 60 + System.DateTime.Now.Minute, PlayerPrefs.GetFloat("RankingReferTime"), 1f);
    }

    [Fact]
    public void PostShowsANonZeroErrorYetCallsBack()
    {
        // 100 coins are below the rename card's price of 200, which the buy further down relies
        // on.
        Hall(u => { u.Bag[3] = 1; u.Coins = 100; });
        Db(s => Me.Username = "zed");
        // Rename answers 1 for an empty name; its callback still reloads the profile.
        Click(Hd + "NameBG");
        Click("ChangeNamePrefabs/ButtonPar/Yes");
        // The name changed directly in the state can only appear through the profile reload made
        // by the rename callback.
        Assert.True(Wait(() => H.Text(Hd + "NameBG/Text") == "zed"));
        Assert.Equal("错误代码：1", H.Text(Msg));
        // A buy over the coins answers 420; the buy callback checks "error" and neither confirms nor refreshes the bag.
        Click("HallUI/MainBtn/Shore");
        Assert.True(Wait(() => H.MainUI.shorePropPar.childCount == 3));
        // Row 2 is the 200-coin rename card, so with 100 coins the server answers 420.
        Click(H.MainUI.shorePropPar.GetChild(2));
        H.Get<InputField>(Btn + "Shores/BuyNum").text = "1";
        Click(Btn + "Shores/Buys");
        Assert.True(Wait(() => H.Text(Msg) == "错误代码：420"));
        EngineHost.Run(1);
        Assert.Equal("错误代码：420", H.Text(Msg));
        // A second later the 420 message is still up and the bag's prop list has no rows.
        Assert.Equal(0, H.Canvas.FindChild(Bag + "Scroll View/Viewport/Content/PropParent").childCount);
    }

    [Fact]
    public void GetFromSeverWithholdsTheCallbackOnError()
    {
        Hall();
        string _token = PlayerPrefs.GetString("token");
        // Removing the saved token from the server makes the next authorized get answer 401.
        Db(s => s.Tokens.Remove(_token));
        Click("HallUI/Content/StartGame/Announcement");
        Assert.True(Wait(() => H.Text(Msg) == "错误代码：401"));
        EngineHost.Run(1);
        Transform _board = H.Canvas.FindChild("HallUI/Content/BelletinBoard");
        // With the callback withheld, the board stays closed.
        Assert.False(_board.gameObject.activeSelf);
        // The first answer never came, so the next click asks again.
        Db(s => s.Tokens[_token] = Me);
        Click("HallUI/Content/StartGame/Announcement");
        Assert.True(Wait(() => _board.gameObject.activeSelf));
    }
}
