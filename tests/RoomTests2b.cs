/*
 * These tests drive the room scene with JSON game events, seat picks and button taps, then check
 * the visible UI, the actions the server received for R.Key, and that S.Errors stayed empty. Every
 * test but the tutorial starts from Play() and Deal(...). The local Turn helper sends prompts and
 * confirms no answer has gone out yet. It then runs the engine 1.1 s and expects the timed-out
 * answer. The tutorial test builds its own scene and guide steps and expects the server to record
 * no rooms or actions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Game jobs R14-R17 (game over, cancel, timer/narration/popup/day-night, tutorial) and the rules the game jobs rest on.
public class RoomTests2b : RoomGame
{
    [Fact]
    public void R14_GameOverListsEverySeatBySideAndReturnsToTheRoom()
    {
        Play();
        Deal(2, "[0,1]");
        Ev("{'event_type':3,'status':1}");
        Ev("{'event_type':48,'players':[2]}");
        Assert.Null(Voice());
        // players_status and roles are indexed by zero-based seat. The two role-2 entries (seats 1
        // and 2, alive 1 and 0) give the wolf list. Role 1 at seats 6–8 gives the village list.
        // Seats 3, 4, 5 and 9 give the god list in the order hunter, idiot, seer, witch rather
        // than by seat.
        Ev("{'event_type':57,'winner':1,'players_status':[{'alive':1},{'alive':0},{'alive':0},{'alive':1},{'alive':1},{'alive':0},{'alive':1},{'alive':1},{'alive':1}],'roles':[2,2,3,5,4,1,1,1,6]}");
        Assert.Equal("游戏结束", Popup());
        Transform _over = S.Room.FindChild("GameOverUI");
        // Collects the text of only the active rows under a list, so unused pooled rows do not
        // count.
        string[] Shown(string _list) => _over.FindChild(_list).Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "1号(存活)", "2号(死亡)" }, Shown("WolfLis"));
        Assert.Equal(new[] { "6号(死亡)", "7号(存活)", "8号(存活)" }, Shown("VillageLis"));
        Assert.Equal(new[] { "猎人5号(存活)", "白痴9号(存活)", "预言家4号(存活)", "女巫3号(死亡)" }, Shown("GodLis"));
        Assert.True(Tex(_over.FindChild("BG/Type")) == "Winner" && Tex(_over.FindChild("BG")) == "WinnerBG");
        // After game over, the game flag, in-game panels, the death mark on seat 3 and seat 1's
        // identity icon must all be cleared.
        Assert.False(S.Game.isStartGame || On("GameOperaUI") || On("GameUI") || Dead(3) || On("PlayerInfor/Player_1/Identity"));
        Assert.True(On("RoomActionBtn") && On("Leave"));
        Assert.True(Wait(() => Voice() == R.Key));
        Tap("GameOverUI/BG/Chose");
        Assert.False(_over.gameObject.activeSelf);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R15_CancelDropsThePendingPickAndAnswersMinusOne()
    {
        Play();
        // Cancel is tapped before any request, so it must send nothing.
        Deal(6);
        int _sent = Count();
        Tap("GameOperaUI/Cancel");
        NothingSentAfter(_sent);
        Seat(3);
        Assert.True(On("GamePlayer"));
        // Hides the panel that the earlier tap opened so the pick below starts from a clean
        // screen.
        S.Room.FindChild("GamePlayer").gameObject.SetActive(false);
        Msg("{'event_type':43,'request_id':'x1','timeout':15000}");
        Assert.True(On("PlayerInfor/OnClickMask"));
        Seat(3);
        // The outline on seat 3's border marks the pending pick that the next Cancel must undo.
        Outline _outline = S.Seat(3).FindChild("PlayerBorder").GetComponent<Outline>();
        Assert.True(_outline.enabled);
        Tap("GameOperaUI/Cancel");
        Sent("{'action_type':5,'request_id':'x1','response':-1}");
        // Cancel answers the pending request with -1 and also clears the outline, the click mask
        // and the "Select" entry in requestDis.
        Assert.False(_outline.enabled || On("PlayerInfor/OnClickMask") || S.Game.requestDis.ContainsKey("Select"));
        _sent = Count();
        Confirm();
        Tap("GameOperaUI/Cancel");
        NothingSentAfter(_sent);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R16_TurnTimerNarrationPopupAndDayNight()
    {
        Play();
        Deal(6);
        // Each clip is 44100 samples at 44100 Hz, so it is one second long, which is why 1.05 s
        // later the next clip has taken over.
        foreach (string _clip in new[] { "37", "46" })
            PublicResPool.totalSoundsDic[_clip] = AudioClip.Create(_clip, 44100, 1, 44100, false);
        // A 3000 ms turn reads 2, 1, then 0 after roughly 1.1, 2.1 and 3.1 seconds.
        Ev("{'event_type':35,'player':1,'timeout':3000}");
        EngineHost.Run(1.1f);
        Assert.Equal("2", S.Text("TimeManager/Text"));
        EngineHost.Run(1f);
        Assert.Equal("1", S.Text("TimeManager/Text"));
        EngineHost.Run(1f);
        Assert.Equal("0", S.Text("TimeManager/Text"));
        Ev("{'event_type':35,'player':2,'timeout':10000}");
        EngineHost.Run(2.1f);
        // Event 21 arrives mid-turn, yet the display reads 7 (10 s minus 3.1 s elapsed, rounded
        // up), so it does not restart the timer.
        Ev("{'event_type':21,'player':3}");
        EngineHost.Run(1f);
        Assert.Equal("7", S.Text("TimeManager/Text"));
        // Event 36 brings the countdown to 0 even though about 5.8 s of the 10 s turn remained.
        Ev("{'event_type':36}");
        EngineHost.Run(1.1f);
        Assert.Equal("0", S.Text("TimeManager/Text"));
        Transform _sounds = S.Room.FindChild("SoundParent");
        // action[i] is the vote of zero-based seat i. Seats 1 and 2 both chose 3, and player [3]
        // shows as 4号.
        Ev("{'event_type':42,'day':1,'player':[3],'action':[3,3,-1,-1,-1,-1,-1,-1,-1],'idiot':false}");
        Assert.True(On("Message") && Popup() == "4号被放逐");
        Assert.Equal(new[] { "TempSound_37" }, _sounds.Cast<Transform>().Select(t => t.name));
        EngineHost.Run(1.05f);
        Assert.Equal(new[] { "TempSound_46" }, _sounds.Cast<Transform>().Select(t => t.name));
        Ev("{'event_type':3,'status':3}");
        Transform _speaker = GameObject.Find("SoundManager").transform.FindChild("BGMusicSpeaker");
        Assert.Equal("第2天夜晚", S.Text("GameUI/GameType/Text"));
        Assert.True(On("GameUI/GameType/Moon") && !On("GameUI/GameType/Sun") && _speaker.gameObject.activeSelf && Tex(S.Room.FindChild("BG")) == "Night");
        Ev("{'event_type':14}");
        Assert.Equal("第2天白天", S.Text("GameUI/GameType/Text"));
        Assert.True(On("GameUI/GameType/Sun") && !On("GameUI/GameType/Moon") && !_speaker.gameObject.activeSelf && Tex(S.Room.FindChild("BG")) == "Day");
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R17_TutorialBranchesRunLocallyAndEndInTheHall()
    {
        LogIn("13900000001", "pw", "me");
        S = RoomScene.Build(Server);
        NewGuide _guide = NewGuide.Instance;
        for (int i = 0; i < 25; i++)
            Layout.Path(_guide.transform, "Step_" + i);
        _guide.isGuide = true; // as the tutorial scene sets it
        // A step counts as shown only if guideProgress equals it and exactly one guide child, the
        // one at that index, is active.
        bool Shows(int _step) => _guide.guideProgress == _step && _guide.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) == 1 && _guide.transform.GetChild(_step).gameObject.activeSelf;
        KillGameOnClick _hall = KillGameOnClick.Instance;
        Transform _dialog = Layout.Path(S.Canvas, "HallUI/Content/StartGame/Content/CreatRoomUI");
        InputField _name = Layout.Add<InputField>(_dialog, "RoomName/InputField");
        Layout.Add<InputField>(_dialog, "RoomPassWordTex/InputField");
        // Moves the confirm button under the dialog built here so the dialog's hiding after the
        // click can be checked.
        _hall.creatRoomOk.transform.SetParent(_dialog);
        _hall.speechTimeBtnArray = new[] { "Sixty", "Ninety", "LongHundred" }.Select(n => Layout.Add<Button>(_dialog, "Time/" + n)).ToArray();
        _hall.gameNumBtnArray = new[] { "Nine", "Ten", "Twelve" }.Select(n => Layout.Add<Button>(_dialog, "Num/" + n)).ToArray();
        _hall.CreatRoomEvent();
        Assert.True(Shows(1));
        _name.text = "新手房";
        Layout.Click(_hall.creatRoomOk);
        Assert.True(Shows(2) && !_dialog.gameObject.activeSelf);
        Assert.Equal("新手房", S.Text("RoomInfor/Text"));
        S.Room.gameObject.SetActive(true);
        S.Ui.startBtn.gameObject.SetActive(true);
        Layout.Click(S.Ui.startBtn);
        Assert.True(Shows(3));
        S.Ui.StartGameUI(true);
        S.Ui.UseCard(true);
        Assert.False(On("UseCardPrefabs/False"));
        Tap("UseCardPrefabs/Wolf_CardTrans");
        Assert.True(Shows(4) && Role(1) == "Wolf" && On("GameBtn/GameUIPar/Wolf") && !On("UseCardPrefabs"));
        Assert.Equal("狼人", S.Text("GameBtn/Identity/Text"));
        S.Ui.ElectUp(true);
        Tap("GameUI/ElectUpPrefabs/ElectUp_True");
        Assert.True(Shows(5) && !On("GameUI/ElectUpPrefabs"));
        // Jumping guideProgress skips straight to the step that the Elect_Down request below must
        // advance.
        _guide.guideProgress = 18; // the steps between are the tutorial's own panels
        S.Game.AddRequestInDis(true, "Elect_Down", null, WolfKillMain.RequestType.Type_4);
        Tap("GameBtn/GameUIPar/CommonUI/Elect_Down");
        Confirm();
        Assert.True(Shows(19) && !On("GameBtn/GameUIPar/CommonUI/Elect_Down"));
        _guide.guideProgress = 22;
        Tap("GameBtn/GameUIPar/Wolf/Boom");
        Confirm();
        Assert.True(Shows(23));
        S.Ui.HunterKill();
        Tap("GameUI/Hunter/Kill");
        Assert.True(Shows(24) && On("PlayerInfor/OnClickMask"));
        Seat(5);
        Confirm();
        // Killing seat 5 ends the tutorial: isGuide drops and the click mask is removed.
        Assert.True(Dead(5) && !_guide.isGuide && !On("PlayerInfor/OnClickMask"));
        Assert.Contains("系统：成功杀死了5号玩家", S.Chat(0));
        // One engine step is enough for the scene change to build index 2 to take effect.
        EngineHost.Step();
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        // The server state is read under its own lock, and it must hold no room or action, since
        // the tutorial ran entirely on the client.
        lock (Server.State)
            Assert.True(Server.State.Rooms.Count == 0 && Server.State.Actions.Count == 0);
        Assert.Empty(S.Errors);
    }

    void Turn(string _answer, params string[] _prompts)
    {
        foreach (string _prompt in _prompts)
            Msg(_prompt);
        // Sent answers are stored as JSON with double quotes, so the single-quoted form is
        // converted before checking it has not been sent early.
        Assert.DoesNotContain(_answer.Replace('\'', '"'), Server.ReceivedActions(R.Key));
        // Every prompt here uses a 1000 ms timeout, so 1.1 s is just past expiry.
        EngineHost.Run(1.1f);
        Sent(_answer);
    }

    [Fact]
    public void Rule_AnUnansweredTurnIsAnsweredWhenItsTimerEndsInItsEventsShape()
    {
        Play();
        Deal(6);
        // Event 9 then event 7 share request 'k', and the timed-out answer is a plain -1.
        Turn("{'action_type':5,'request_id':'k','response':-1}", "{'event_type':9,'request_id':'k'}", "{'event_type':7,'request_id':'k','timeout':1000}");
        Msg("{'event_type':8,'target':-1}");
        Assert.Contains("系统消息：你们空刀了", Lines(1));
        // The event-10 turn times out with an object answer, killing no one and not saving,
        // instead of a plain -1.
        Turn("{'action_type':5,'request_id':'w','response':{'kill':-1,'save':false}}", "{'event_type':10,'request_id':'w','timeout':1000,'data':{'victim':-1,'saved':false,'killed':false}}");
        Assert.Equal("没有玩家倒牌.是否使用毒药", S.Text("GameUI/Witch/Border_Par/Elect_Tex"));
        Msg("{'event_type':11}");
        Turn("{'action_type':5,'request_id':'s','response':-1}", "{'event_type':12,'request_id':'s','timeout':1000}");
        Msg("{'event_type':13,'player':-1,'result':0}");
        Turn("{'action_type':5,'request_id':'e','response':-1}", "{'event_type':18,'request_id':'e','timeout':1000}");
        Ev("{'event_type':19,'candidates':[]}");
        Assert.Contains("系统消息：没有玩家上警", Lines(0));
        Turn("{'action_type':5,'request_id':'v','response':-1}", "{'event_type':27,'request_id':'v','timeout':1000}");
        Ev("{'event_type':28,'result':[-1,-1,-1,-1,-1,-1,-1,-1,-1]}");
        Turn("{'action_type':5,'request_id':'x','response':-1}", "{'event_type':43,'request_id':'x','timeout':1000}");
        Ev("{'event_type':42,'day':1,'player':[],'action':[-1,-1,-1,-1,-1,-1,-1,-1,-1],'idiot':false}");
        Assert.Contains("系统消息：第1天投票情况\n没人被放逐", Lines(0));
        // Each pair is a speech request type and the event that follows it. Their timed-out
        // answers carry no response field at all.
        foreach (var _speech in new[] { (31, 25), (37, 36), (47, 46) })
        {
            Turn("{'action_type':5,'request_id':'t" + _speech.Item1 + "'}", "{'event_type':" + _speech.Item1 + ",'request_id':'t" + _speech.Item1 + "','timeout':1000}");
            Ev("{'event_type':" + _speech.Item2 + "}");
        }
        int _sent = Count();
        // Event 55 has a request id and a timeout, yet nothing is sent when it expires.
        Msg("{'event_type':55,'request_id':'b','timeout':1000}");
        EngineHost.Run(1.1f);
        NothingSentAfter(_sent);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void Rule_CancelFirstEndsAPendingSpeechThenTheCurrentPick()
    {
        Play();
        Deal(6);
        Msg("{'event_type':47,'request_id':'l1','timeout':30000}");
        Msg("{'event_type':27,'request_id':'v1','timeout':10000}");
        // Both a 30 s speech and a 10 s vote are pending when Cancel is tapped.
        EngineHost.Run(5.1f); // cancel is usable 5 s into a speech
        Tap("GameOperaUI/Cancel");
        Sent("{'action_type':5,'request_id':'v1','response':-1}");
        var _sent = Server.ReceivedActions(R.Key);
        // One tap answers both requests. The speech's end is recorded before the last received
        // action, which is the vote's -1.
        Assert.True(_sent.IndexOf("{\"action_type\":5,\"request_id\":\"l1\"}") is int i && i >= 0 && i < _sent.Count - 1);
        Assert.Empty(S.Game.requestDis);
        Tap("GameOperaUI/Cancel");
        // With requestDis empty, a second Cancel sends nothing.
        NothingSentAfter(_sent.Count);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void Rule_SeatsArriveZeroBasedAndShowOneBased()
    {
        Play();
        Deal(6);
        foreach (int _type in new[] { 23, 38, 45 })
            Ev("{'event_type':" + _type + ",'player':2,'content':'c" + _type + "','type':0}");
        Assert.Equal(new[] { "3号 p3：c23", "3号 p3：c38", "3号 p3：c45" }, S.Chat(0).Where(l => l.StartsWith("3号")));
        Ev("{'event_type':29,'player':2}");
        Assert.Equal("3号玩家上警发言：", Popup());
        Ev("{'event_type':19,'candidates':[2]}");
        Ev("{'event_type':49,'player':2}");
        Assert.True(Badge(3) == "Icon_123" && Role(3) == "Idiot");
        // hunter 1 and target 3 are zero-based, so the message names 2号 and 4号.
        Ev("{'event_type':53,'hunter':1,'target':3}");
        Assert.Contains("系统消息：2号玩家是个猎人，他死前十分愤怒，并带走了4号", Lines(0));
        Ev("{'event_type':48,'players':[2]}");
        // Seat 4 is dead from the hunter's shot and seat 3 from event 48, while seat 2, the
        // hunter, lives.
        Assert.True(Dead(3) && Dead(4) && !Dead(2));
        Msg("{'event_type':43,'request_id':'x1','timeout':15000}");
        // Picking the sixth seat answers with zero-based 5.
        Seat(6);
        Confirm();
        Sent("{'action_type':5,'request_id':'x1','response':5}");
        Assert.Empty(S.Errors);
    }
}
