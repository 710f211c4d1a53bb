/*
 * End-to-end UI tests drive a nine-seat game room through night actions, speeches, sheriff
 * elections, exile votes and special roles. Each test calls Play, then pushes server events or
 * private messages one at a time, clicks seats and buttons, and checks what the client shows and
 * sends back. Ev and Msg block until the client's socket handler has counted the push, so every
 * assertion runs after that push was handled. Sent and NothingSentAfter then poll the actions the
 * server recorded for the room. Seats on screen count from 1, while targets and player fields in
 * the JSON count from 0.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using agora_gaming_rtc;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Game jobs R9-R13 (night, day and voice, sheriff, exile, hunter/boom/bully/cards). Game events are the stand-in's pushes
// in a real game's order (JSON written with ' for "); the local player sits in seat 1 of a nine-seat room, p2..p9 after.
public abstract class RoomGame : ServerFrame
{
    protected RoomScene S;
    protected Room R;
    protected User Me;
    /// <summary>
    /// Counts pushes with a nonzero event_type that reached the client's "event" or "message"
    /// handlers. Push compares against it to know its own push has been processed.
    /// </summary>
    int mSeen;

    /// <summary>
    /// Must run first in each test, because every helper below reads S, R or Me.
    /// </summary>
    protected void Play()
    {
        Me = LogIn("13900000001", "pw", "me");
        S = RoomScene.Build(Server);
        User[] _all;
        lock (Server.State)
            _all = new[] { Me }.Concat(Enumerable.Range(2, 8).Select(i => Server.State.AddUser("1390000000" + i, "pw", "p" + i))).ToArray();
        R = RoomScene.NewRoom(Server, Me, 2, _all);
        Assert.True(S.Join(R));
        // The handlers are attached only after Join succeeds, so pushes made before this point are
        // not counted in mSeen.
        foreach (string _name in new[] { "event", "message" })
            S.Socket.socket[0].On(_name, e => { if (e.data["event_type"].n != 0) mSeen++; });
    }

    // Game start (event 1) and the dealt role (message 2) with the wolves' seats.
    protected void Deal(int _role, string _partner = "[]")
    {
        Ev("{'event_type':1}");
        Msg("{'event_type':2,'role':" + _role + ",'partner':" + _partner + ",'players_list':[" + string.Join(",", R.Seats) + "],'players_id':" + Me.Id + "}");
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// Event goes to the whole room, keyed by R.Key.
    /// </summary>
    protected void Ev(string _json) { Push(R.Key, "event", _json); }
    /// <summary>
    /// Private message goes only to the local player, keyed by Me.Id.
    /// </summary>
    protected void Msg(string _json) { Push(Me.Id.ToString(), "message", _json); }

    /// <summary>
    /// Server.Push must return 1, and the call then waits for mSeen to pass its old value. This
    /// keeps pushes in strict order. A push whose event_type is 0 is never counted, so this wait
    /// would time out on it.
    /// </summary>
    void Push(string _target, string _kind, string _json)
    {
        int _n = mSeen + 1;
        Assert.Equal(1, Server.Push(_target, "game", _kind, _json.Replace('\'', '"')));
        Assert.True(Wait(() => mSeen >= _n));
    }

    /// <summary>
    /// Matching is exact text, so key order and spacing in the expected JSON must equal what the
    /// client serialises.
    /// </summary>
    protected void Sent(string _json)
    {
        string _j = _json.Replace('\'', '"');
        Assert.True(Wait(() => Server.ReceivedActions(R.Key).Contains(_j)), "not sent: " + _j);
    }

    protected int Count() { return Server.ReceivedActions(R.Key).Count; }
    /// <summary>
    /// Passes only if no new action arrives within 0.5 s. A late send after that window goes
    /// unnoticed.
    /// </summary>
    protected void NothingSentAfter(int _count) { Assert.False(Wait(() => Count() > _count, 0.5f)); }
    /// <summary>
    /// _n is the 1-based seat shown on screen, so Seat(4) selects the player the client reports as
    /// target 3.
    /// </summary>
    protected void Seat(int _n) { Layout.Click(S.Seat(_n).FindChild("PlayerBorder").GetComponent<Button>()); }
    protected void Tap(string _path) { Layout.Click(S.Room.FindChild(_path).GetComponent<Button>()); }
    protected void Confirm() { Tap("GameOperaUI/Confirm"); }
    protected bool On(string _path) { return S.Room.FindChild(_path).gameObject.activeSelf; }
    protected bool Dead(int _n) { return S.Seat(_n).FindChild("DieIcon").gameObject.activeSelf; }
    protected string Tex(Transform _t) { return _t.GetComponent<RawImage>().texture?.name; }
    protected string Role(int _n) { return Tex(S.Seat(_n).FindChild("Identity")); }
    /// <summary>
    /// Returns null when the badge slot under the seat is hidden. Otherwise it returns the texture
    /// name on its icon.
    /// </summary>
    protected string Badge(int _n) { return S.Seat(_n).FindChild("ElectBottm").gameObject.activeSelf ? Tex(S.Seat(_n).FindChild("ElectBottm/ElectIcon")) : null; }
    protected string Popup() { return S.Text("Message/Text"); }
    /// <summary>
    /// Reads the channel the voice engine has joined. It is null when no channel is active, as at
    /// night for a non-wolf view.
    /// </summary>
    protected string Voice() { return IRtcEngine.GetEngine(StandInServer.ChannelKey).ChannelName; }

    // Chat lines of a channel once the 0.1 s banner delay has passed.
    protected System.Collections.Generic.List<string> Lines(int _channel)
    {
        EngineHost.Run(0.15f);
        return S.Chat(_channel);
    }
}

public class RoomTests2a : RoomGame
{
    [Fact]
    public void R9_NightWolvesAgreeOnAVictimTheWitchIsAnnounced()
    {
        Play();
        // Role 2 with partners at 0 and 1 puts the local player and p2 on the wolf team.
        Deal(2, "[0,1]");
        Ev("{'event_type':3,'status':1}");
        Assert.Equal("第1天夜晚", S.Text("GameUI/GameType/Text"));
        Msg("{'event_type':4}");
        Msg("{'event_type':6,'player':1,'content':'刀4号','type':0}");
        // Event 6 with player 1 is a wolf-channel line from seat 2. It lands in chat channel 1,
        // not the public channel 0.
        Assert.Contains("2号 p2：刀4号", S.Chat(1));
        Msg("{'event_type':9,'request_id':'k1'}");
        Msg("{'event_type':7,'request_id':'k1','timeout':30000}");
        Assert.True(On("PlayerInfor/OnClickMask"));
        Seat(4);
        // The first click only proposes a target, with confirm false. The final answer to request
        // k1 is sent on Confirm.
        Sent("{'event_type':59,'target':3,'confirm':false}");
        Msg("{'event_type':59,'wolf':1,'target':3,'confirm':false}");
        Assert.Equal("2号想刀4号", Popup());
        Confirm();
        Sent("{'event_type':59,'target':3,'confirm':true}");
        Sent("{'action_type':5,'request_id':'k1','response':3}");
        Msg("{'event_type':59,'wolf':0,'target':3,'confirm':true}");
        Transform _victim = S.Seat(4);
        // After seat 2 proposes and the local wolf confirms, seat 4 carries a green and a red
        // marker. The red marker is labelled with the seat that confirmed.
        Assert.Equal(Color.green, _victim.FindChild("Wolf_1").GetComponent<Image>().color);
        Assert.Equal(Color.red, _victim.FindChild("Wolf_2").GetComponent<Image>().color);
        Assert.Equal("2", _victim.FindChild("Wolf_2/Text").GetComponent<Text>().text);
        Msg("{'event_type':8,'target':3}");
        Assert.Contains("系统消息：你们刀了4号", Lines(1));
        Assert.DoesNotContain("系统消息：你们刀了4号", S.Chat(0));
        // Event 8 settles the kill, which removes the markers and the click mask.
        Assert.Null(_victim.FindChild("Wolf_1"));
        Assert.False(On("PlayerInfor/OnClickMask"));
        Msg("{'event_type':5}");
        Msg("{'event_type':10,'timeout':20000}");
        Assert.Equal("女巫开始行动", Popup());
        // A witch event without a request_id only announces the phase, so no Save request or witch
        // panel may appear.
        Assert.False(On("GameUI/Witch") || S.Game.requestDis.ContainsKey("Save"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R9_NightWitchSavesThenCannotSaveHerselfAndPoisons()
    {
        Play();
        Deal(3);
        Ev("{'event_type':3,'status':1}");
        // Victim 3 is shown as seat 4, and all three witch buttons are available because neither
        // potion has been used.
        Msg("{'event_type':10,'request_id':'w1','timeout':20000,'data':{'victim':3,'saved':false,'killed':false}}");
        Assert.Equal("4号玩家倒牌", S.Text("GameUI/Witch/Border_Par/Elect_Tex"));
        Assert.True(On("GameUI/Witch/Save") && On("GameUI/Witch/Kill") && On("GameUI/Witch/False"));
        Tap("GameUI/Witch/Save");
        Sent("{'action_type':5,'request_id':'w1','response':{'kill':-1,'save':true}}");
        Assert.False(On("GameUI/Witch"));
        Assert.Contains("系统消息：你救了4号", S.Chat(0));
        Msg("{'event_type':11}");
        Ev("{'event_type':3,'status':3}");
        // Victim 0 is the local player. The panel explains that self-rescue is impossible and
        // hides Save.
        Msg("{'event_type':10,'request_id':'w2','timeout':20000,'data':{'victim':0,'saved':false,'killed':false}}");
        Assert.Equal("你已经中刀,且无法自救", S.Text("GameUI/Witch/Border_Par/Elect_Tex"));
        Assert.False(On("GameUI/Witch/Save"));
        Tap("GameUI/Witch/Kill");
        Seat(5);
        Confirm();
        // Kill, then seat 5, then Confirm answers with kill 4 and save false.
        Sent("{'action_type':5,'request_id':'w2','response':{'kill':4,'save':false}}");
        Assert.Contains("系统消息：你毒死了5号", S.Chat(0));
        Msg("{'event_type':11}");
        Msg("{'event_type':10,'request_id':'w3','timeout':20000,'data':{'victim':2,'saved':true,'killed':false}}");
        Assert.Equal("没有解药,是否洒毒", S.Text("GameUI/Witch/Border_Par/Elect_Tex"));
        Tap("GameUI/Witch/Kill");
        // Cancelling the poison pick still answers with an object holding kill -1. The next line
        // checks that the bare -1 reply is never sent.
        Tap("GameOperaUI/Cancel");
        Sent("{'action_type':5,'request_id':'w3','response':{'kill':-1,'save':false}}");
        Assert.DoesNotContain("{'action_type':5,'request_id':'w3','response':-1}".Replace('\'', '"'), Server.ReceivedActions(R.Key));
        Assert.False(S.Game.requestDis.ContainsKey("Save") || On("PlayerInfor/OnClickMask"));
        // False answers at once, long before the timer would.
        Msg("{'event_type':11}");
        // The 600 s timeout means only the False button can answer within the wait in Sent.
        Msg("{'event_type':10,'request_id':'w4','timeout':600000,'data':{'victim':2,'saved':true,'killed':false}}");
        Tap("GameUI/Witch/False");
        Sent("{'action_type':5,'request_id':'w4','response':{'kill':-1,'save':false}}");
        Assert.False(On("GameUI/Witch"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R9_NightSeerChecksAWolfThenAGoodSeat()
    {
        Play();
        Deal(5);
        Msg("{'event_type':12,'request_id':'s1','timeout':20000}");
        Assert.Equal("预言家开始行动", Popup());
        Seat(3);
        Confirm();
        Sent("{'action_type':5,'request_id':'s1','response':2}");
        // A result of -1 marks the checked seat as a wolf, and 1 marks it as good. Player 2 is
        // seat 3.
        Msg("{'event_type':13,'player':2,'result':-1}");
        Assert.Equal("Wolf", Role(3));
        Assert.Contains("系统消息：你查看了3号的身份,他是一个狼人", Lines(0));
        Msg("{'event_type':12,'request_id':'s2','timeout':20000}");
        // Night 1's answered confirm does not answer night 2's check.
        int _sent = Count();
        // Confirm without first choosing a seat must send nothing for request s2.
        Confirm();
        NothingSentAfter(_sent);
        Seat(6);
        Confirm();
        Sent("{'action_type':5,'request_id':'s2','response':5}");
        Msg("{'event_type':13,'player':5,'result':1}");
        Assert.Equal("Village", Role(6));
        Assert.Contains("系统消息：你查看了6号的身份,他是一个好人", Lines(0));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R10_DayDeathsThenTheSpeechIsRecordedUploadedAndAnswered()
    {
        Play();
        Deal(1);
        Ev("{'event_type':3,'status':1}");
        Ev("{'event_type':14}");
        Assert.Equal("第1天白天", S.Text("GameUI/GameType/Text"));
        Ev("{'event_type':15,'status':2}");
        Assert.Equal("天亮了", Popup());
        // Players 2 and 4 map to seats 3 and 5. Both get the death icon and seat 4 stays alive.
        Ev("{'event_type':48,'players':[2,4]}");
        Assert.Equal("3,5号玩家倒牌", Popup());
        Assert.Contains("系统消息：昨晚死了3,5号玩家", Lines(0));
        Assert.True(Dead(3) && Dead(5) && !Dead(4));
        Ev("{'event_type':35,'player':0}");
        Assert.Equal("1号玩家开始发言", Popup());
        Assert.True(On("GameUI/Horn"));
        // Event 37 asks the local player to speak. The cancel button stays disabled during the
        // first seconds, and recording runs meanwhile.
        Msg("{'event_type':37,'request_id':'sk1','timeout':60000}");
        Button _cancel = S.Game.cancelBtn;
        Assert.False(_cancel.interactable);
        // At 5.1 s the button is enabled and the microphone is recording. One more second passes
        // before the speech is ended.
        EngineHost.Run(5.1f);
        Assert.True(_cancel.interactable && Microphone.IsRecording(null));
        EngineHost.Run(1f);
        Layout.Click(_cancel);
        // Ending the speech answers sk1 with only the request_id and stops recording. The take
        // stays as a local .aac file until uploaded.
        Sent("{'action_type':5,'request_id':'sk1'}");
        string _take = Application.persistentDataPath + "/321.aac";
        Assert.True(!Microphone.IsRecording(null) && File.Exists(_take));
        Msg("{'event_type':64,'request_id':'up1'}");
        JsonNode _answer = null;
        // Polls until the upload answer for up1 arrives. Its response is the key of the stored
        // file on the server.
        Assert.True(Wait(() => (_answer = Server.ReceivedActions(R.Key).Select(a => JsonNode.Parse(a)).LastOrDefault(a => a["request_id"]?.ToString() == "up1")) != null));
        string _key = _answer["response"].ToString();
        lock (Server.State)
            Assert.Equal("RIFF", Encoding.ASCII.GetString(Server.State.Files[_key].Data, 0, 4));
        Assert.False(File.Exists(_take));
        Ev("{'event_type':36}");
        Ev("{'event_type':38,'player':1,'content':'我是好人','type':0}");
        Assert.Contains("2号 p2：我是好人", S.Chat(0));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R10_SpeechQueueTurnVoiceChannelsAndClipsPlayedInTurn()
    {
        Play();
        // Before the game starts, voice sits in the room's own channel.
        Assert.True(Wait(() => Voice() == R.Key));
        Tap("SpeechRoll");
        Sent("{'action_type':13}");
        Assert.True(Wait(() => On("PassSpeechRoll") && !On("SpeechRoll")));
        // Joining the speaking queue sends action 13 and swaps SpeechRoll for PassSpeechRoll. The
        // microphone records while queued and stops on pass.
        Assert.Equal("当前排麦队列有1号", Popup());
        Assert.True(Microphone.IsRecording(null));
        Tap("PassSpeechRoll");
        Assert.True(Wait(() => On("SpeechRoll") && !On("PassSpeechRoll")));
        Assert.False(Microphone.IsRecording(null));
        Deal(2, "[0,1]");
        Ev("{'event_type':3,'status':1}");
        Assert.Null(Voice());
        Msg("{'event_type':4}");
        EngineHost.Run(3.1f);
        // At night the voice channel is dropped. Once wolves are told to act, after 3.1 s voice
        // joins the room key plus "_night" and records.
        Assert.True(Wait(() => Voice() == R.Key + "_night") && Microphone.IsRecording(null));
        Msg("{'event_type':5}");
        Assert.False(Microphone.IsRecording(null));
        Ev("{'event_type':14}");
        Assert.True(Wait(() => Voice() == R.Key));
        Layout.Path(null, "PrefabsManager/SoundBtn").gameObject.SetActive(true); // a prefab asset is active
        Ev("{'event_type':24}");
        ChatButtonVoice _btn = S.Game.mCurrSoundBtn;
        // Each clip is 8000 samples at 16000 Hz, which is 0.5 s. Event 24 must have created
        // mCurrSoundBtn first.
        _btn.clipArray.Add(AudioClip.Create("take1", 8000, 1, 16000, false));
        _btn.clipArray.Add(AudioClip.Create("take2", 8000, 1, 16000, false));
        EngineHost.Step();
        Layout.Click(_btn.GetComponent<Button>());
        Assert.NotNull(GameObject.Find("TempSound_take1"));
        Assert.Null(GameObject.Find("TempSound_take2"));
        // After 0.55 s the first 0.5 s clip has ended, so take2 is playing and take1's object is
        // gone.
        EngineHost.Run(0.55f);
        Assert.NotNull(GameObject.Find("TempSound_take2"));
        Assert.Null(GameObject.Find("TempSound_take1"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R11_SheriffRunWithdrawVoteResultAndOrder()
    {
        Play();
        Deal(6);
        Ev("{'event_type':17}");
        Assert.Equal("上警竞选", Popup());
        Msg("{'event_type':18,'request_id':'e1','timeout':15000}");
        Tap("GameUI/ElectUpPrefabs/ElectUp_True");
        Sent("{'action_type':5,'request_id':'e1','response':1}");
        Assert.False(On("GameUI/ElectUpPrefabs"));
        // Candidates 0, 2 and 3 are seats 1, 3 and 4.
        Ev("{'event_type':19,'candidates':[0,2,3]}");
        Assert.Contains("系统消息：竞选的玩家是:1号,3号,4号下面请他们发布竞选演说", Lines(0));
        // Seat 1's badge texture is Icon_123 while running for sheriff and Icon_234 once it
        // withdraws.
        Assert.Equal("Icon_123", Badge(1));
        Ev("{'event_type':20,'players':[0,2,3]}");
        Ev("{'event_type':29,'player':2}");
        Assert.Equal("3号玩家上警发言：", Popup());
        Tap("GameBtn/GameUIPar/CommonUI/Elect_Down");
        Confirm();
        // Withdrawing sends event 21 without a request and hides the withdraw button.
        Sent("{'event_type':21}");
        Assert.False(On("GameBtn/GameUIPar/CommonUI/Elect_Down"));
        Ev("{'event_type':21,'player':0}");
        Assert.Equal("Icon_234", Badge(1));
        Ev("{'event_type':30}");
        Ev("{'event_type':22,'result':[0]}");
        Assert.Contains("系统消息：退水结束1号玩家退水", Lines(0));
        Ev("{'event_type':25}");
        Assert.False(On("GameUI/Horn"));
        Ev("{'event_type':26}");
        Assert.Equal("上警投票", Popup());
        Msg("{'event_type':27,'request_id':'v1','timeout':10000}");
        Seat(3);
        Confirm();
        Sent("{'action_type':5,'request_id':'v1','response':2}");
        // The result array is indexed by voter, and -1 means no vote. Voters 0, 3 and 5 chose 2,
        // and voter 1 chose 3. This reads as seat 3 backed by seats 1, 4 and 6, and seat 4 by seat
        // 2.
        Ev("{'event_type':28,'result':[2,3,-1,2,-1,2,-1,-1,-1]}");
        Assert.Contains("系统消息：上警投票情况\n3号<----1号,4号,6号\n4号<----2号\n", Lines(0));
        Transform _rows = S.Room.FindChild("GameUI/VoteResult/ResultLis");
        Assert.Equal(new[] { "3", "4" }, _rows.Cast<Transform>().Select(t => t.FindChild("PlayerIndex").GetComponent<Text>().text));
        // The first row, seat 3, lists three voter entries, one per vote received.
        Assert.Equal(3, _rows.GetChild(0).FindChild("ResultLis").childCount);
        Ev("{'event_type':32,'major':2}");
        Assert.Contains("系统消息：3玩家当选警长", Lines(0));
        // Major 2 gives seat 3 the sheriff badge Icon_345 and clears the candidate badges from
        // seats 1 and 4.
        Assert.True(Badge(3) == "Icon_345" && Badge(1) == null && Badge(4) == null);
        Ev("{'event_type':33}");
        Ev("{'event_type':34,'direction':1}");
        // Direction 1 shows only the Right arrow.
        Assert.True(On("GameOperaUI/PolicemanBtn/Right") && !On("GameOperaUI/PolicemanBtn/Left"));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R11_SheriffChoosesOrderPassesTheBadgeOrTearsIt()
    {
        Play();
        Deal(6);
        // Major 0 makes the local player sheriff, so the order and badge requests below are its
        // own.
        Ev("{'event_type':32,'major':0}");
        Assert.Equal("Icon_345", Badge(1));
        Msg("{'event_type':33,'request_id':'d1','timeout':10000}");
        Assert.True(On("GameUI/SpeakDirectionPrefabs") && On("GameOperaUI/PolicemanBtn/Left") && On("GameOperaUI/PolicemanBtn/Right"));
        Tap("GameUI/SpeakDirectionPrefabs/Left");
        // Choosing Left answers -1 and closes the direction panel. The next event, direction 2,
        // shows the Left arrow.
        Sent("{'action_type':5,'request_id':'d1','response':-1}");
        Assert.False(On("GameUI/SpeakDirectionPrefabs") || On("GameOperaUI/PolicemanBtn/Right"));
        Ev("{'event_type':34,'direction':2}");
        Assert.True(On("GameOperaUI/PolicemanBtn/Left"));
        Ev("{'event_type':54}");
        Assert.Equal("警长移交警徽", Popup());
        Msg("{'event_type':55,'request_id':'b1','timeout':10000}");
        // BadgeTrans hides its panel and waits for a seat. Seat 4 then Confirm answers 3.
        Tap("GameUI/BadgeTransPrefabs/BadgeTrans");
        Assert.False(On("GameUI/BadgeTransPrefabs"));
        Seat(4);
        Confirm();
        Sent("{'action_type':5,'request_id':'b1','response':3}");
        Ev("{'event_type':56,'major':3}");
        Assert.Contains("系统消息：4号玩家成为了新的警长", Lines(0));
        Assert.True(Badge(4) == "Icon_345" && Badge(1) == null);
        Msg("{'event_type':55,'request_id':'b2','timeout':10000}");
        Tap("GameUI/BadgeTransPrefabs/DontTrans");
        Sent("{'action_type':5,'request_id':'b2','response':-1}");
        // DontTrans answers -1, and major -1 tears the badge so no seat shows one.
        Ev("{'event_type':56,'major':-1}");
        Assert.Contains("系统消息：警长撕毁了警徽", Lines(0));
        Assert.Null(Badge(4));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R12_ExileVoteSummaryLastWordsIdiotAndTie()
    {
        Play();
        Deal(6);
        Ev("{'event_type':41}");
        Assert.Equal("放逐投票", Popup());
        Msg("{'event_type':43,'request_id':'x1','timeout':15000}");
        Seat(4);
        Confirm();
        Sent("{'action_type':5,'request_id':'x1','response':3}");
        // The action array is indexed by voter, so voters at seats 1, 2 and 4 picked target 3,
        // which is seat 4.
        Ev("{'event_type':42,'day':1,'player':[3],'action':[3,3,-1,3,-1,-1,-1,-1,-1],'idiot':false}");
        Assert.Equal("4号被放逐", Popup());
        Assert.Contains("系统消息：第1天投票情况\n4号玩家被放逐\n4号<----1号,2号,4号\n", Lines(0));
        Assert.True(Dead(4) && On("GameUI/VoteResult"));
        Ev("{'event_type':44,'player':3}");
        Assert.Equal("4号发表遗言。", Popup());
        Assert.True(On("GameUI/Horn"));
        Ev("{'event_type':45,'player':3,'content':'我是预言家','type':0}");
        Assert.Contains("4号 p4：我是预言家", S.Chat(0));
        Ev("{'event_type':46}");
        Assert.False(On("GameUI/Horn"));
        // On day 2 target 5, seat 6, is the idiot. Event 49 reveals the role but the seat does not
        // die.
        Ev("{'event_type':42,'day':2,'player':[5],'action':[5,5,5,-1,-1,-1,-1,-1,-1],'idiot':true}");
        Ev("{'event_type':49,'player':5}");
        Assert.Contains("系统消息：6号玩家是个白痴,免受驱逐", Lines(0));
        Assert.True(!Dead(6) && Role(6) == "Idiot");
        // Two players listed means a tie between seats 2 and 3, so neither is marked dead.
        Ev("{'event_type':42,'day':3,'player':[1,2],'action':[1,2,-1,-1,-1,-1,-1,-1,-1],'idiot':false}");
        Assert.Contains("系统消息：第3天投票情况\n平票2号<----1号\n3号<----2号\n", Lines(0));
        Assert.False(Dead(2) || Dead(3));
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R13_HunterTakesOneAlongThenHisDeathCard()
    {
        Play();
        Deal(4);
        // Player 0 is the local player, so seat 1 shows the Hunter identity.
        Ev("{'event_type':50,'player':0}");
        Assert.Contains("系统消息：1号玩家是个猎人,他正在选择带走的对象", Lines(0));
        Assert.Equal("Hunter", Role(1));
        Msg("{'event_type':52,'request_id':'h1','timeout':10000}");
        // Kill closes the hunter panel and opens seat selection. Seat 5 then Confirm answers 4.
        Tap("GameUI/Hunter/Kill");
        Assert.True(On("PlayerInfor/OnClickMask") && !On("GameUI/Hunter"));
        Seat(5);
        Confirm();
        Sent("{'action_type':5,'request_id':'h1','response':4}");
        Ev("{'event_type':53,'hunter':0,'target':4}");
        Assert.Contains("系统消息：1号玩家是个猎人，他死前十分愤怒，并带走了5号", Lines(0));
        Assert.True(Dead(5));
        Ev("{'event_type':62,'player':0}");
        // Event 62 for player 0 marks the local player dead, shows the death panel, hides the game
        // buttons and shows Leave.
        Assert.True(Dead(1) && On("GameUI/PlayerDie") && !On("GameBtn") && On("Leave"));
        Msg("{'event_type':51}");
        Assert.Equal("被女巫毒死,无法带人", Popup());
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R13_CardChoiceThenTheWolfSelfDestructs()
    {
        Play();
        Deal(2, "[0,1]");
        Msg("{'event_type':60,'request_id':'c1','timeout':10000}");
        Assert.True(On("UseCardPrefabs") && On("UseCardPrefabs/False"));
        Tap("UseCardPrefabs/Wolf_CardTrans");
        // The Wolf_CardTrans card answers c1 with 201 and closes the card panel.
        Sent("{'action_type':5,'request_id':'c1','response':201}");
        Assert.False(On("UseCardPrefabs"));
        Msg("{'event_type':61}");
        Ev("{'event_type':39}");
        // During the window opened by event 39, Boom then Confirm sends event 58 with no request.
        Tap("GameBtn/GameUIPar/Wolf/Boom");
        Confirm();
        Sent("{'event_type':58}");
        Ev("{'event_type':58,'player':0}");
        Assert.Equal("1号认狼", Popup());
        Assert.Contains("系统消息：1号选择自爆。", Lines(0));
        Assert.True(Role(1) == "Wolf" && Dead(1));
        Ev("{'event_type':40}");
        // Event 40 ends the window, dropping the Boom request and disabling the chat send button.
        Assert.False(S.Game.requestDis.ContainsKey("Boom") || S.Ui.sendChatMessageBtn.interactable);
        Assert.Empty(S.Errors);
    }

    [Fact]
    public void R13_BullyChoosesAMasterWithinTheTurn()
    {
        Play();
        Deal(6);
        // The request times out after 1000 ms. Running 1.1 s after answering must leave no pending
        // Chose request.
        Msg("{'event_type':65,'request_id':'m1','timeout':1000}");
        Tap("GameUI/BullyChoseMaster/Chose");
        Assert.False(On("GameUI/BullyChoseMaster"));
        Seat(2);
        Confirm();
        Sent("{'action_type':5,'request_id':'m1','response':1}");
        EngineHost.Run(1.1f);
        Assert.False(S.Game.requestDis.ContainsKey("Chose"));
        Msg("{'event_type':65,'request_id':'m2','timeout':1000}");
        Assert.True(On("GameUI/BullyChoseMaster"));
        int _sent = Count();
        // When m2 goes unanswered past its 1 s timeout, the panel closes and the request is
        // cleared with no automatic answer sent.
        EngineHost.Run(1.1f);
        Assert.False(On("GameUI/BullyChoseMaster") || S.Game.requestDis.ContainsKey("Chose"));
        NothingSentAfter(_sent);
        Assert.Empty(S.Errors);
    }
}
