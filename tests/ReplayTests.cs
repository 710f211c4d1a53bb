using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// P1: a replay watched through RoomScene's room, with the replay's own paths (day button and list row templates, seat layout).
public class ReplayTests : ServerFrame
{
    List<User> mPlayers;
    User mViewer;
    Transform mTemplates;

    static string E(int _type, int _ts, string _more = "", bool _public = true) =>
        "{\"event_type\":" + _type + ",\"timestamp\":" + _ts + (_public ? ",\"public\":true" : "") + _more + "}";

    static string Speech(int _ts, int _player, string _clip) =>
        E(38, _ts, ",\"player\":" + _player + ",\"type\":1,\"content\":\"http://voice.wolfkill.com/clips/" + _clip + "\"");

    // A short game (9 or 12 seats): deal, night 1 (seer checks seat 5), day 1 with two voice speeches, night 2, day 2 vote.
    string Replay()
    {
        return Replay(E(3, 1000, ",\"status\":1"), E(12, 2000, "", false), E(13, 3500, ",\"player\":4,\"result\":-1", false), E(14, 4000),
            E(15, 5000, ",\"status\":2"), E(39, 6000), E(35, 7000, ",\"player\":0"), Speech(8000, 0, "c1"),
            E(35, 11000, ",\"player\":3"), Speech(12000, 3, "c2"), E(40, 15000), E(3, 16000, ",\"status\":3"), E(14, 19000),
            E(15, 20000, ",\"status\":4"), E(41, 21000));
    }

    // The players' deal, then the given log.
    string Replay(params string[] _log)
    {
        string _ids = string.Join(",", mPlayers.Select(_p => _p.Id));
        string _deal = E(2, 500, ",\"role\":5,\"players_list\":[" + _ids + "],\"players_id\":" + mPlayers[2].Id + ",\"partner\":[]", false);
        return "{\"raw\":{\"players_list\":[" + _ids + "],\"role\":{\"2\":[0,4],\"5\":[2],\"3\":[5],\"4\":[7],\"1\":[1,3,6,8]},\"game_log\":["
            + string.Join(",", new[] { E(1, 0), _deal }.Concat(_log)) + "]}}";
    }

    RoomScene Scene(int _count, string _layout)
    {
        mViewer = LogIn("13900000000", "pw", "viewer");
        lock (Server.State)
        {
            mPlayers = Enumerable.Range(1, _count).Select(i => Server.State.AddUser("1390000000" + i, "pw", "p" + i)).ToList();
            foreach (string _clip in new[] { "c1", "c2" })
                Server.State.Files["clips/" + _clip + ".mp3"] = (new byte[48000], "audio/mpeg"); // 3 s at 128 kbit/s
        }
        RoomScene _s = RoomScene.Build(Server);
        mTemplates = Layout.Path(null, "Templates");
        mTemplates.gameObject.SetActive(false);
        Layout.Add<Text>(mTemplates, "DayBtn/Text");
        RecoverGame.Instance.dayButtonPrefabs = Layout.Add<Button>(mTemplates, "DayBtn").gameObject;
        for (int n = 1; n <= _count; n++)
            Layout.Path(_s.Room, _layout + "/Player_" + n).position = new Vector3(n * 100, 50, 0);
        return _s;
    }

    static float At(Func<bool> _condition)
    {
        Assert.True(Wait(_condition, 20));
        return Time.time;
    }

    static void Near(float _expected, float _actual) => Assert.InRange(_actual, _expected - 0.05f, _expected + 0.15f);

    Button Recover(RoomScene _s, string _name) => _s.Room.FindChild("RecoverBtn/" + _name).GetComponent<Button>();

    Transform Sound(RoomScene _s) => _s.Room.FindChild("RecoverSound").Cast<Transform>().FirstOrDefault(_t => _t.name == "recoverSound");

    [Fact]
    public void WatchReplayFromBuyList()
    {
        RoomScene _s = Scene(9, "PlayerInfor_Nine");
        int _id;
        lock (Server.State)
        {
            _id = Server.State.AddReplay(Replay(), mPlayers.Select(_p => _p.Id));
            mViewer.Bought.Add(_id);
        }
        KillGameOnClick _hall = KillGameOnClick.Instance;
        _hall.StartGameBtn[0].name = "RecoverBtn";
        _hall.RecoverBtnLis[1].name = "Buy";
        Layout.Path(_hall.RecoverBtnLis[1].transform.parent, "Banner");
        Transform _list = Layout.Path(_s.Canvas, "HallUI/Content/RecoverContent/Scroll View/Viewport/Content/Buy");
        Transform _row = Layout.Path(mTemplates, "Row");
        Layout.With(_row, new[] { typeof(Text) }, "Buy/Text", "GameID/Value", "Date/Value");
        Layout.Add<Button>(_row, "Buy");
        Layout.Path(_row, "Watch");
        PrefabsManager.Instance.RecoverPrefabs = _row.gameObject;

        Layout.Click(_hall.StartGameBtn[0]);
        Assert.True(Wait(() => _list.childCount == 1));
        Assert.Equal(_id.ToString(), _list.GetChild(0).FindChild("GameID/Value").GetComponent<Text>().text);
        Assert.Equal("观看", _list.GetChild(0).FindChild("Buy/Text").GetComponent<Text>().text);
        Layout.Click(_list.GetChild(0).FindChild("Buy").GetComponent<Button>());

        // Profiles on the 9-seat layout, roles shown, the clips fetched before the first event.
        float _start = At(() => _s.Game.isStartGame);
        Assert.False(_s.Canvas.FindChild("HallUI").gameObject.activeSelf);
        for (int n = 1; n <= 9; n++)
        {
            Assert.Equal("p" + n, _s.Text("PlayerInfor/Player_" + n + "/Name"));
            Assert.Equal(new Vector3(n * 100, 50, 0), _s.Seat(n).position);
        }
        Assert.False(_s.Seat(10).gameObject.activeSelf);
        Assert.Equal(new[] { "Wolf", "Village", "Prophet", "Village", "Wolf", "Witch" },
            Enumerable.Range(1, 6).Select(n => _s.Seat(n).FindChild("Identity").GetComponent<RawImage>().texture.name));
        Assert.Equal(new[] { "c1", "c2" }, RecoverGame.Instance.mRecoverRecordArray.Keys);

        // Villager view hides the roles and skips the private messages, keeping their recorded gaps.
        Layout.Click(Recover(_s, "SwitchView"));
        Assert.Equal("平民视角", _s.Text("RecoverBtn/SwitchView/Text"));
        Assert.False(_s.Seat(1).FindChild("Identity").gameObject.activeSelf);
        Near(5.5f, At(() => _s.Ui.currentStaus == 2) - _start);
        Assert.DoesNotContain(_s.Chat(0), _l => _l.Contains("你查看了"));
        Layout.Click(Recover(_s, "SwitchView"));
        Assert.True(_s.Seat(1).FindChild("Identity").gameObject.activeSelf);

        // Seat 1's clip plays; a click on seat 4 skips to that speech within a second.
        float _voice = At(() => Sound(_s) != null);
        Near(8.5f, _voice - _start);
        Assert.Equal("c1", Sound(_s).GetComponent<AudioSource>().clip.name);
        Layout.Click(_s.Seat(4).FindChild("PlayerBorder").GetComponent<Button>());
        float _turn = At(() => _s.Text("Message/Text") == "4号玩家开始发言");
        Near(1f, _turn - _voice);
        Assert.True(_s.Room.FindChild("GameUI/Horn").gameObject.activeSelf);
        Near(1f, At(() => Sound(_s) != null) - _turn);

        // Pause holds the clip and, from its next second on, the log; resume goes on.
        AudioSource _clip = Sound(_s).GetComponent<AudioSource>();
        Layout.Click(Recover(_s, "Start"));
        Assert.Equal("继续", _s.Text("RecoverBtn/Start/Text"));
        Assert.False(_clip.isPlaying);
        Layout.Click(Recover(_s, "Start"));
        Assert.Equal("暂停", _s.Text("RecoverBtn/Start/Text"));
        Assert.True(_clip.isPlaying);
        Layout.Click(Recover(_s, "Start"));
        EngineHost.Run(4f);
        Assert.True(_s.Room.FindChild("GameUI/Horn").gameObject.activeSelf);
        Layout.Click(Recover(_s, "Start"));
        At(() => !_s.Room.FindChild("GameUI/Horn").gameObject.activeSelf);

        // Leaving quits the replay: back to the replay list, nothing more plays.
        Layout.Click(_s.Ui.leavelRoomBtn);
        EngineHost.Run(3f);
        Assert.False(_s.Socket.isRecover);
        Assert.Equal(0, _s.Room.FindChild("RecoverSound").childCount);
        Assert.True(_s.Canvas.FindChild("HallUI/Content/RecoverContent").gameObject.activeSelf);
        Assert.False(_s.Room.gameObject.activeSelf);
        Assert.Equal(2, _s.Ui.currentStaus);
        Assert.Empty(_s.Errors);
    }

    [Fact]
    public void ReplayKeepsRecordedGapsAndJumpsToADay()
    {
        RoomScene _s = Scene(12, "PlayerInfor_Tweently");
        lock (Server.State)
            Server.State.Files.Remove("clips/c2.mp3");
        RecoverGame.Instance.RecoverDataFromJson(Replay());
        float _start = At(() => _s.Game.isStartGame);
        // The file host answers 404 for c2, so that speech has no clip (the jump below skips it).
        Assert.Equal(new[] { "c1" }, RecoverGame.Instance.mRecoverRecordArray.Keys);
        Assert.Equal(new Vector3(1200, 50, 0), _s.Seat(12).position);
        Assert.Equal("p12", _s.Text("PlayerInfor/Player_12/Name"));
        Transform _days = _s.Room.FindChild("RecoverBtn/SwitchDay/SwitchPar");
        Assert.Equal(new[] { "第1天", "第2天" }, _days.Cast<Transform>().Select(_t => _t.FindChild("Text").GetComponent<Text>().text));
        Assert.False(_days.gameObject.activeSelf);
        // Gaps up to 1 s are waited once; longer ones in whole seconds (1.5 s takes 2).
        Near(1f, At(() => _s.Ui.currentStaus == 1) - _start);
        float _check = At(() => _s.Chat(0).Any(_l => _l.Contains("你查看了5号的身份,他是一个狼人")));
        Near(4f, _check - _start);
        Near(0.5f, At(() => _s.Text("GameUI/GameType/Text") == "第1天白天") - _check);

        At(() => Sound(_s) != null);
        Layout.Click(Recover(_s, "SwitchDay"));
        Layout.Click(_days.FindChild("Switch_2").GetComponent<Button>());
        float _click = Time.time;
        Assert.Equal("第2天", _s.Text("RecoverBtn/SwitchDay/Text"));
        Assert.False(_days.gameObject.activeSelf);
        // Within a second the board is rebuilt up to day 2 and the log goes on from its start.
        float _night = At(() => _s.Text("GameUI/GameType/Text") == "第2天夜晚");
        Assert.InRange(_night - _click, 0f, 1.05f);
        Assert.Equal(new[] { "系统消息：你查看了5号的身份,他是一个狼人" }, _s.Chat(0));
        Near(3f, At(() => _s.Text("GameUI/GameType/Text") == "第2天白天") - _night);
        // The last entry follows the one before it after the recorded gap (1 s here).
        float _day = At(() => _s.Ui.currentStaus == 4);
        Near(1f, At(() => _s.Text("Message/Text") == "放逐投票") - _day);
        Assert.Empty(_s.Errors);
    }

    [Fact]
    public void ReplayedPromptsOpenNoRequestAndGameOverKeepsTheReplayControls()
    {
        RoomScene _s = Scene(9, "PlayerInfor_Nine");
        string _over = ",\"winner\":2,\"players_status\":[" + string.Join(",", Enumerable.Repeat("{\"alive\":1}", 9)) + "],\"roles\":[2,1,5,1,2,3,1,4,1]";
        RecoverGame.Instance.RecoverDataFromJson(Replay(E(3, 1000, ",\"status\":1"),
            E(12, 2000, ",\"request_id\":\"s1\",\"timeout\":1000", false), E(14, 4000), Speech(4500, 0, "c1"), E(57, 5000, _over)));
        // The recorded seer prompt shows, but its turn has passed: no request, no pick, and no answer (nor error)
        // when its second runs out.
        At(() => _s.Text("Message/Text") == "预言家开始行动");
        Assert.False(_s.Game.requestDis.ContainsKey("Check") || _s.Room.FindChild("PlayerInfor/OnClickMask").gameObject.activeSelf);
        EngineHost.Run(1.1f);
        Assert.Empty(_s.Errors);
        // Game over shows after a last speech that has no closing entry, and the replay's game controls stay up.
        At(() => _s.Room.FindChild("GameOverUI").gameObject.activeSelf);
        Assert.True(_s.Game.isStartGame && _s.Room.FindChild("GameOperaUI").gameObject.activeSelf);
        Assert.Empty(_s.Errors);
    }

    [Fact]
    public void ASeatClickInAShortCampaignGapJumpsToThatCampaignSpeech()
    {
        RoomScene _s = Scene(9, "PlayerInfor_Nine");
        RecoverGame.Instance.RecoverDataFromJson(Replay(E(3, 1000, ",\"status\":1"), E(14, 2000), E(15, 3000, ",\"status\":2"), E(24, 4000),
            E(29, 5000, ",\"player\":0"), E(29, 6000, ",\"player\":1"), E(29, 7000, ",\"player\":3"), E(25, 8000),
            E(39, 9000), E(35, 10000, ",\"player\":3"), E(40, 11000)));
        At(() => _s.Text("Message/Text") == "1号玩家上警发言：");
        Layout.Click(_s.Seat(4).FindChild("PlayerBorder").GetComponent<Button>());
        At(() => _s.Text("Message/Text").StartsWith("4号"));
        Assert.Equal("4号玩家上警发言：", _s.Text("Message/Text"));
        Assert.Empty(_s.Errors);
    }
}
