/*
 * Connects a Socket.IO link to the room and game UI. It subscribes to the first socket's event,
 * message, connect and disconnect channels, and turns user actions into JSON "action" emits that
 * carry an action_type or event_type code. Incoming "event" packets go to EventCallBack and
 * "message" packets go to MessageCallBack. Each handler reads event_type, fills a set of locals in
 * one switch, then applies them in a fixed tail: banner, sound, pending request, sub-callback and
 * message panel. Pending request ids go to WolfKillMain.AddRequestInDis by name. The flags
 * isSocketDisConnect, isRecover and isResume change how reconnects and replayed state are handled.
 */
using UnityEngine;
using System.Collections;
using SocketIO;
using UnityEngine.UI;
using System.IO;
using System;
using System.Collections.Generic;
using LitJson;
/// <summary>
/// Singleton MonoBehaviour whose Instance is set in Awake, so other scripts can use it only after
/// this object has awakened. Every emit goes through socket[0], and every server packet enters
/// through the four handlers registered in Start.
/// </summary>
public class WolfKillSocket : MonoBehaviour
{
    /// <summary>
    /// Only element 0 gets handlers and is used for sending, so the array must contain at least one
    /// assigned component or Start throws.
    /// </summary>
    public SocketIOComponent[] socket;
    public static WolfKillSocket Instance;
    void Awake()
    {
        WolfKillSocket.Instance = this;
    }
    /// <summary>
    /// Request id from the latest event_type 64 message. SetSpeechRequest answers it with a URL, so
    /// that call sends a null id if no 64 message has arrived yet.
    /// </summary>
    string mSpeechRequest;
    /// <summary>
    /// When true, the next room-info reply also replays logged votes through EventRecover, which
    /// then clears the flag so the replay happens once.
    /// </summary>
    public bool isResume;
    /// <summary>
    /// While true, MessageCallBack drops packets unless RecoverGame's god view is on, timeout
    /// default replies are skipped, and neither handler registers pending requests.
    /// ConnectEvenCallBack clears it.
    /// </summary>
    public bool isRecover;
    public bool isMatch;
    /// <summary>
    /// Set when the link drops without the user's own leave click. It stops the next connect from
    /// sending join and room-info again, and makes role assignment reveal the Identity button
    /// instead of calling SendIdentity. It is cleared 0.5 seconds after a connect.
    /// </summary>
    public bool isSocketDisConnect;

    void Start()
    {
        // The loop bound of 1 subscribes only socket[0]; any further array entries get no
        // handlers.
        for (int i = 0; i < 1; i++)
        {
            socket[i].On("event", EventCallBack);
            socket[i].On("message", MessageCallBack);
            socket[i].On("connect", ConnectEvenCallBack);
            socket[i].On("disconnect", DisConnectEvenCallBack);
        }
        StartCoroutine(TestSeverEvent());

    }

    /// <summary>
    /// Rebuilds the vote history from the "logs" array of a room-info reply. It posts one system
    /// chat message for each log entry whose event_type is 28 or 42 and ignores every other entry.
    /// Seats arrive 0-based and are printed 1-based, so each value is shown plus one. isResume is
    /// cleared at the end so a later room-info reply does not replay the history again.
    /// </summary>
    void EventRecover(SocketIOEvent e)
    {
        List<JSONObject> recordList = e.data["logs"].list;
        Debuger.Log(recordList.Count + "      dddd");
        for (int i = 0; i < recordList.Count; i++)
        {
			if (recordList[i]["event_type"].n == 28)  //投死信息
            {
                string playerString = string.Empty;
                playerString = "上警投票情况\n";
                // Position j-1 in result is the voter and its value is the chosen seat index; -1
                // means no vote and is skipped. Example: result [2, -1, 0] yields "1号 ------>3号"
                // and "3号 ------>1号", and nothing for voter 2.
                for (int j = 1; j <= (recordList[i]["result"].list).Count; j++)
                {
                    if (recordList[i]["result"].list[j - 1].n == -1)
                        continue;
                    playerString = playerString + j + "号 ------>" + (recordList[i]["result"].list[j - 1].n + 1) + "号\n";
                }
                ChatManager.Instance.ShowInfor(playerString, "系统消息", string.Empty,0);
            
			}

            if (recordList[i]["event_type"].n == 42)
            {
                string playerString = string.Empty;
                playerString = playerString + "第" + recordList[i]["day"].n + "天投票情况\n";
                // The player list holds the exiled seat indices: one entry names the exiled seat
                // (index 4 prints seat 5), more than one adds the tie text, and an empty list adds
                // the nobody-exiled text.
                if ((recordList[i]["player"].list).Count == 1)
                {
                    playerString = playerString + (recordList[i]["player"].list[0].n + 1) + "号玩家被放逐\n";
                }
                else if ((recordList[i]["player"].list).Count != 0)
                {
                    playerString = playerString + "平票";
                }

                else if ((recordList[i]["player"].list).Count == 0)
                {
                    playerString = playerString + "没人被放逐";
                }

                // Same voter-to-target listing as for event 28, read from the day vote's action
                // array, where position is the voter and -1 means abstained.
                for (int j = 1; j <= recordList[i]["action"].list.Count; j++)
                {
                    if (recordList[i]["action"].list[j - 1].n == -1)
                        continue;
                    playerString = playerString + j + "号----->" + (recordList[i]["action"].list[j - 1].n + 1) + "号\n";
                }
                Debuger.Log("424242");
                ChatManager.Instance.ShowInfor(playerString, "系统消息",string.Empty,0);
            }
        }
        isResume = false;
    }

    void ErrorEvenCallBack(SocketIOEvent e)
    {
        Debuger.LogError("error:" + e);
        Debuger.LogError("name:" + e.name);
    }

    /// <summary>
    /// Runs on the first connect and on every reconnect. isOnClickLeave is reset so that a later
    /// drop counts as unexpected unless the user clicks leave again. Join and room-info requests go
    /// out only when no unexpected drop came before this connect. isSocketDisConnect stays true for
    /// another 0.5 seconds, so a role event in that window takes the reconnect branch of
    /// MessageCallBack case 2.
    /// </summary>
    void ConnectEvenCallBack(SocketIOEvent e)
    {
        Debuger.Log("连接成功");
		KillGameRoomUIManager.Instance.isOnClickLeave = false;
        if (!isSocketDisConnect)
        {
            JoinCall();
            GetRoomInfo();
        }
        isRecover = false;
        CommonManagerAPI.Invoke(() =>
        {
            isSocketDisConnect = false;
        }, 0.5f);
    }

    /// <summary>
    /// Leaves the voice channel on every disconnect. A drop that follows the user's leave click
    /// closes the room locally. Any other drop sets isSocketDisConnect, so the next connect skips
    /// rejoining and the role event shows the reconnect path.
    /// </summary>
    void DisConnectEvenCallBack(SocketIOEvent e)
    {
		AMDChatManager.Instance.LeaveChannel ();
        if (KillGameRoomUIManager.Instance.isOnClickLeave)
        {
            KillGameRoomUIManager.Instance.LeaveRoomMyself();
        }
        else
        {
            isSocketDisConnect = true;
            Debuger.Log("服务器断连");
        }

        Debuger.Log("断连成功");
    }

    void Update()
    {
    }

    /// <summary>
    /// Waits one frame before emitting. Methods that send through this coroutine reach the socket a
    /// frame later than methods that call Emit directly, so two sends made in a row in different
    /// styles may not keep their call order.
    /// </summary>
    IEnumerator SendMessage(JSONObject _json)
    {
        yield return 0;
        socket[0].Emit("action", _json);
    }


    /// <summary>
    /// 改变被投死对象
    /// </summary>
    /// <param name="_player"></param>
    /// <param name="_confirm"></param>
    public void ChangeVictim(int _player,bool _confirm)
    {
        // Sends this wolf's pick as event_type 59 with a seat index and a confirm flag.
        // MessageCallBack case 59 reads the same wolf, target and confirm fields when a teammate's
        // pick comes in.
        JSONObject json = new JSONObject();
        json.AddField("event_type", 59);
        json.AddField("target", _player);
        json.AddField("confirm", _confirm);
        socket[0].Emit("action", json);
    }

    //退水
    public void ElectDown()
    {
        // Carries only event_type 21. EventCallBack case 21 marks the stepping-down player with
        // ElectDown, and a 21 event never stops the countdown.
        JSONObject json = new JSONObject();
        json.AddField("event_type", 21);
        socket[0].Emit("action", json);
    }

    /// <summary>
    /// 响应请求
    /// </summary>
    /// <param name="_actionType">行为类型</param>
    /// <param name="_requestId">请求ID</param>
    /// <param name="_requestData">请求数据</param>
    public void SendRequest(int _actionType, string _requestId, int _requestData)
    {
       // Answers a pending server request. request_id identifies it and response carries the
       // chosen value. -1 is the default that the timeout callbacks in MessageCallBack send with
       // action_type 5.
       JSONObject json = new JSONObject();

        json.AddField("action_type", _actionType);
        json.AddField("request_id", _requestId);
        json.AddField("response", _requestData);
        Debuger.Log(_actionType + "         " + _requestId + "           " + _requestData);
        Debuger.Log(json["request_id"].str);
        socket[0].Emit("action", json);
    }
    /// <summary>
    /// 响应请求    发送语音信息
    /// </summary>
    /// <param name="_actionType"></param>
    /// <param name="_requestId"></param>
    public void SendRequest(int _actionType, string _requestId)
    {
        // Closes a speaking turn. Recording is stopped with true before the request is answered
        // without a response field. The speech timeouts for events 31, 37 and 47 and the mic-queue
        // pass button reply through this overload.
        Debuger.Log(_requestId);
        RecordManager.Instance.PlayerStopRecord(true);
        JSONObject json = new JSONObject();
        json.AddField("action_type", _actionType);
        json.AddField("request_id", _requestId);
        socket[0].Emit("action", json);
    }
    /// <summary>
    /// 响应请求   退水
    /// </summary>
    /// <param name="_actionType"></param>
    /// <param name="_requestid"></param>
    /// <param name="_jsonObj"></param>
    public void SendRequest(int _actionType, string _requestid, JSONObject _jsonObj)
    {
        // Sends a structured response object. The witch timeout uses it to send kill -1 with save
        // false.
        JSONObject json = new JSONObject();
        json.AddField("action_type", _actionType);
        json.AddField("request_id", _requestid);
	
        json.AddField("response", _jsonObj);
        Debuger.Log(_actionType + "         " + _requestid + "           " + _jsonObj);
        socket[0].Emit("action", json);
    }

    /// <summary>
    /// 发送聊天信息
    /// </summary>
    /// <param name="_content"></param>
    public void SendChatInfor(string _content, int _type = 0)
    {
        // Text chat goes out as event_type 6, with a type code that defaults to 0. MessageCallBack
        // routes incoming 6 messages to TalkingContent on channel 1.
        JSONObject json = new JSONObject();
        json.AddField("event_type", 6);
        json.AddField("content", _content);
        json.AddField("type", _type);
        socket[0].Emit("action", json);
    }

    IEnumerator TestSeverEvent()
    {
        yield return new WaitForSeconds(1f);
    }

    public void JoinSpeechRolling()
    {
        // Joins the mic queue with action_type 13. MessageCallBack action 14 later signals this
        // client's turn, and EventCallBack actions 13 and 16 report others joining and the queue
        // ending.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 13);
        StartCoroutine(SendMessage(json));
        Debuger.Log("发送排麦");
    }

    public void WolfBOOM()
    {
        JSONObject json = new JSONObject();
        // Sent one frame late through SendMessage. EventCallBack case 58 handles the broadcast: it
        // stops recording, sets identity 2 and marks the player dead.
        json.AddField("event_type", 58);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送获取房间信息
    /// </summary>
    public void GetRoomInfo()
    {
        // The reply arrives as a message with event_type 0 and action_type 6 and is handled by
        // RoomInforCall after the tail of MessageCallBack.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 6);
        Debuger.Log("发送获取房间信息");
        socket[0].Emit("action", json);
    }

    /// <summary>
    /// 发送联络信息
    /// </summary>
    /// <param name="_content"></param>
    public void ChatInRoom(string _content)
    {
        // Room chat uses action_type 7. The broadcast comes back through EventCallBack action 7 to
        // RoomChatCallBack, which names the sender by seat.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 7);
        json.AddField("content", _content);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送进入房间请求
    /// </summary>
    public void JoinCall()
    {
        // action_type 1. ConnectEvenCallBack sends this on a fresh connect, followed by
        // GetRoomInfo. The join broadcast goes to JoinCallBack.
        JSONObject json = new JSONObject();

        json.AddField("action_type", 1);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送离开房间请求
    /// </summary>
    public void LevelCall()
    {
        // action_type 2. The leave broadcast goes to LevelCallBack, which removes the player from
        // the room UI.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 2);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送准备请求
    /// </summary>
    public void ReadyCall()
    {
        // action_type 3. ReadyCallBack updates only other players' seats when the echo returns.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 3);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送取消准备请求
    /// </summary>
    public void UnReadyCall()
    {
        // action_type 4, the counterpart of ReadyCall, echoed to UnReadyCallBack.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 4);
        StartCoroutine(SendMessage(json));
    }

    /// <summary>
    /// 发送请求换位置
    /// </summary>
    public void SwitchSeat(int _switchPos)
    {
        Debuger.Log(_switchPos);
        // position is the requested seat number as given by the caller. The resulting broadcast,
        // action_type 11, is handled by SwitchSeatCallBack.
        JSONObject json = new JSONObject();
        json.AddField("action_type", 11);
        json.AddField("position", _switchPos);
        StartCoroutine(SendMessage(json));
    }


    public void JoinHouseCall()
    {

    }

    /// <summary>
    /// 关于某人换位置
    /// </summary>
    /// <param name="t"></param>
    public void SwitchSeatCallBack(SocketIOEvent t)
    {
        Debuger.Log("有人换位置了" + t.data);
        // user_id is parsed from its JSON text. BoolIDInMyself tells whether it is the local
        // player, and Switch_Seat receives that flag together with the full event.
        int id = int.Parse(t.data["user_id"].ToString());
        bool same = KillGameRoomUIManager.Instance.BoolIDInMyself(id);
        KillGameRoomUIManager.Instance.Switch_Seat(t, same);

    }
    /// <summary>
    /// 某人准备
    /// </summary>
    /// <param name="t"></param>
    public void ReadyCallBack(SocketIOEvent t)
    {
        Debuger.Log("有人准备了" + t);
        int id = int.Parse(t.data["user_id"].ToString());
        bool same = KillGameRoomUIManager.Instance.BoolIDInMyself(id);
        // The local player's own ready echo is ignored here; only other players' seats are
        // redrawn.
        if (!same)
        {
            KillGameRoomUIManager.Instance.ReadyUI(t, true);
        }
    }

    /// <summary>
    /// 某人取消准备
    /// </summary>
    /// <param name="t"></param>
    public void UnReadyCallBack(SocketIOEvent t)
    {
        Debuger.Log("有人取消了准备" + t);
        int id = int.Parse(t.data["user_id"].ToString());
        bool same = KillGameRoomUIManager.Instance.BoolIDInMyself(id);
        // As in ReadyCallBack, only other players' echoes reach ReadyUI, here with false.
        if (!same)
        {
            KillGameRoomUIManager.Instance.ReadyUI(t, false);
        }
    }

    /// <summary>
    /// 某人加入房间
    /// </summary>
    /// <param name="t"></param>
    public void JoinCallBack(SocketIOEvent t)
    {
        Debuger.Log("有人加入房间" + t);
        KillGameRoomUIManager.Instance.JoinRoom(t);
    }

    /// <summary>
    /// 收到房间信息 包括断线重新收到游戏中的数据
    /// </summary>
    /// <param name="t"></param>
    public void RoomInforCall(SocketIOEvent t)
    {
        // Handles the normal room reply and the state sent after a reconnect. players_list holds
        // user ids by seat, with -1 for empty seats. If the local user's id is present, its index
        // picks the border to paint red: index 2 colours Player_3. Any exception from the UI
        // update or the replay is only logged, so a bad payload leaves the room partly drawn and
        // does not escape the socket handler.
        Debuger.Log("房间信息返回" + t.data);
        int emptyIndex = t.data["players_list"].list.FindIndex(index => index.n == -1);
        int chatIndex = t.data["players_list"].list.FindIndex(index => index.n == KillGameMainUI.Instance.userInfor.user.id);
        Debuger.Log(chatIndex);
        try
        {
            KillGameRoomUIManager.Instance.SetRoomPlayerInfor(t);
            if (chatIndex != -1)
                KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (chatIndex + 1)).FindChild("PlayerBorder").GetComponent<Image>().color = Color.red;

            // Replays only when a resume is pending. EventRecover reads the "logs" array from this
            // same payload.
            if (isResume)
            {
                EventRecover(t);
            }
           


            
        }
        catch (Exception e)
        {
            Debuger.Log(e);

        }

    }

    /// <summary>
    /// 发送身份发言语音请求
    /// </summary>
    /// <param name="_url"></param>
    public void SetSpeechRequest(string _url)
    {
        // Answers the request id stored from event 64, using action_type 5 with the given URL as
        // response.
        JSONObject json = new JSONObject();
        Debuger.Log(mSpeechRequest + "          ddsadsddd");
        json.AddField("action_type", 5);
        json.AddField("request_id", mSpeechRequest);
        json.AddField("response", _url);
        socket[0].Emit("action", json);
    }
    /// <summary>
    /// 关于某人离开房间
    /// </summary>
    /// <param name="t"></param>
    public void LevelCallBack(SocketIOEvent t)
    {
        Debuger.Log("有人离开房间");
        // LeaveUI receives the whole event and reads which player left.
        KillGameRoomUIManager.Instance.LeaveUI(t);
    }

    /// <summary>
    /// 关于房主更换
    /// </summary>
    /// <param name="t"></param>
    public void OwnerChangeCallBack(SocketIOEvent t)
    {
        Debuger.Log("房主更换" + t);
        // OwnerChange receives the whole event and reads the new owner.
        KillGameRoomUIManager.Instance.OwnerChange(t);
    }

    /// <summary>
    /// 关于房间聊天
    /// </summary>
    /// <param name="t"></param>
    public void RoomChatCallBack(SocketIOEvent t)
    {
        // GetChatIndex maps the sender's user id to a 1-based seat, hence the i - 1 into
        // saveUserInfor. Seat 3 reads element 2, and the seat number is passed to ShowInfor as the
        // label.
        string id = t.data["user_id"].ToString();
        string infor = t.data["content"].str;

        int i = KillGameRoomUIManager.Instance.GetChatIndex(id);
        String n = KillGameRoomUIManager.Instance.saveUserInfor[i - 1].user.username;
        ChatManager.Instance.ShowInfor(infor, n, i.ToString(), 0);
        Debuger.Log(t.data);
    }
    /// <summary>
    /// 服务端发送不同请求
    /// </summary>
    /// <param name="e"></param>
    public void MessageCallBack(SocketIOEvent e)
    {
        // Recovery without god view is the only early return; every other packet restarts or stops
        // the timer.
        if (isRecover)
            if (!RecoverGame.Instance.mGodView)
                return;
        WolfKillMain.RequestType requestType = WolfKillMain.RequestType.Type_1;
		JSONObject jsonEvent = e.data;

        Debuger.Log(e.data);

        Callback<SocketIOEvent> sbucb = null;
        string _requestName = null;
        string _request = string.Empty;
        bool needRequest = false;
        int _eventType = int.Parse(jsonEvent["event_type"].ToString());
        string bannerStr = null;
        int _channel = 0;
        string[] playerSoundName = null;
        string message = null;

        Callback callBackTime=null;

        if (e.data["timeout"] != null )
        {
            if ( e.data["request_id"] != null  )
            {
                // The lambda reads requestDis only when the timer fires, so it sends whatever id
                // is stored under that name at expiry, not the id in this packet.
                callBackTime = () =>
                {
                    // A recovery that starts while the countdown runs suppresses the default
                    // reply.
                    if ( isRecover  ) 
                    {
                        return;    
                    }
                    switch (_eventType)
                    {
                        case 7:
                            // Only the Save case checks ContainsKey before indexing; the other
                            // cases expect an id to be stored under their name by then.
                            SendRequest(5, WolfKillMain.Instance.requestDis["Knife"], -1);
                            //被刀超时
                            break;
                        case 10:
                            // The witch default uses neither potion: kill -1 and save false.
                            JSONObject dataObjSave = new JSONObject();
                            dataObjSave.AddField("kill", -1);
                            dataObjSave.AddField("save", false);
                            if (WolfKillMain.Instance.requestDis.ContainsKey("Save"))
                            SendRequest(5, WolfKillMain.Instance.requestDis["Save"], dataObjSave);
                            //使用药剂时超时
                            break;
                        case 12:
                            //求预言家超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Check"], -1);
                            break;
                        case 43:
                            //投死时超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Select"], -1);
                            break;
                        case 18:
                            //上警时超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Elect_Up"], -1);
                            break;
                        case 37:
                            //发言时超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Speech_keep"]);
                            break;
                        case 31:
                            //竞选演说超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Speech_keep"]);
                            break;
                        case 47:
                            //遗言超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Speech_keep"]);
                            break;
                        case 27:
                            //投警徽超时
                            SendRequest(5, WolfKillMain.Instance.requestDis["Select"], -1);
                            break;
                        default:
                            break;
                    }
                    Debuger.Log("回调");
                };
            }
            // timeout is in milliseconds and integer division floors it: 15500 becomes 15 seconds.
            // callBackTime stays null when request_id is missing, so the timer then runs with no
            // default.
            KillGameRoomUIManager.Instance.StartTimeManager((int)e.data["timeout"].n / 1000,callBackTime);
        }
        else
            KillGameRoomUIManager.Instance.StopTimeManager();

        switch (_eventType)
        {
            case 0:
                // For event 0 the dispatch key is action_type.
                int user_id = int.Parse(jsonEvent["action_type"].ToString());
                switch (user_id)
                {
                    case 5:
                        //获取个人身份
                        break;
                    case 6:
                        //房间信息
                        sbucb = RoomInforCall;
                        break;
                    case 14:

                        Debuger.Log("排麦到你了");
                        // This client's mic turn. The single pass button is reused every turn, so
                        // its listeners are cleared first; without that, one click would answer
                        // every earlier turn's request too. Recording starts at once with false.
                        Button _passBtn = KillGameRoomUIManager.Instance.passSpeechRollBtn;
                        KillGameRoomUIManager.Instance.speechRollBtn.gameObject.SetActive(false);
                        _passBtn.gameObject.SetActive(true);
                        _passBtn.onClick.RemoveAllListeners();
                        _passBtn.interactable = true;
                        RecordManager.Instance.PlayerStartRecord(false);
                        _passBtn.onClick.AddListener(() =>
                        {
                            // e is captured, so the click answers this turn's request_id. The
                            // two-argument SendRequest stops recording with true, and the queue
                            // button comes back.
                            SendRequest(5, e.data["request_id"].str);
                            KillGameRoomUIManager.Instance.speechRollBtn.gameObject.SetActive(true);
                            _passBtn.gameObject.SetActive(false);
                        });



                        break;
                }

                break;
            case 2:   //身份分发
                Debuger.Log("分发身份      " + e.data);
                // SetRoleBtn runs in both branches. SendIdentity is called only in a session with
                // no drop and no resume; otherwise the Identity button is simply shown.
                WolfKillMain.Instance.SetRoleBtn((int)e.data["role"].n);
                if (!isSocketDisConnect && !isResume)
                {
                    KillGameRoomUIManager.Instance.SendIdentity((int)e.data["role"].n);
                }
                else
                {
                    KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/GameBtn/Identity").gameObject.SetActive(true);
                }
                // A non-empty partner list sets camp 1, shows the wolf and public chat buttons and
                // tags each partner with identity -1. An empty list hides both buttons and sets
                // camp 2.
                CommonManagerAPI.Invoke(() =>
                {
                    KillGameRoomUIManager.Instance.SetMySelfIdentity(e);
                    if (e.data["partner"].list.Count != 0)
                    {
                        KillGameRoomUIManager.Instance.myCamp = 1;

                        KillGameRoomUIManager.Instance.wolfPartner = e.data["partner"].list;
                        ChatManager.Instance.wolfBtn.gameObject.SetActive(true);
						ChatManager.Instance.publicBtn.gameObject.SetActive(true);
                        for (int i = 0; i < e.data["partner"].list.Count; i++)
                        {
                            KillGameRoomUIManager.Instance.SetRoleIdentity(e.data["partner"].list[i].n, -1);
                        }
                    }
                    else
                    {
                        ChatManager.Instance.wolfBtn.gameObject.SetActive(false);
						 ChatManager.Instance.publicBtn.gameObject.SetActive(false);
                        KillGameRoomUIManager.Instance.myCamp = 2;
                    }
                }, 0);
                break;
            case 4:
                //狼人阶段开始
                Debuger.Log("狼人聊天开始");
                // Joining the voice channel and starting recording wait 3 seconds after the phase
                // starts. The chat send button is enabled at once.
                CommonManagerAPI.Invoke(() =>
                {
                    AMDChatManager.Instance.JoinChannel();
                    RecordManager.Instance.PlayerStartRecord(false);
                }, 3f);
                playerSoundName = new string[] { "3" };

				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = true;
                break;
            case 5:
                //狼人阶段结束
                Debuger.Log("狼人聊天结束");
                // Ends the phase locally by stopping recording and disabling the chat send button.
                RecordManager.Instance.PlayerStopRecord(false);
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = false;
                break;
            case 6:
                Debuger.Log("狼人聊天信息" + e.data);
                // player and type are parsed from their JSON text. The trailing 1 is the channel
                // passed to TalkingContent; the speech events in EventCallBack pass 0.
                WolfKillMain.Instance.TalkingContent(e.data["content"].str, int.Parse(e.data["player"].ToString()), int.Parse(e.data["type"].ToString()),1);
                break;

            case 7:
                Debuger.Log("狼人开始杀人" + e.data);
                break;
            case 8:
                //狼人阶段结束
                Debuger.Log("狼人杀人结束");
                // A target of -1 selects the empty-knife banner; otherwise the seat is 1-based, so
                // target 4 names seat 5. _channel 1 sends this banner to channel 1. Knife is
                // registered with needRequest false, and WolfVictimChange(0, 0, false) resets the
                // pick display.
                if (e.data["target"].n == -1)
                    bannerStr = "你们空刀了";
                else
                    bannerStr = "你们刀了" + (e.data["target"].n + 1) + "号";


                _channel = 1;
                _requestName = "Knife";
                needRequest = false;
                KillGameRoomUIManager.Instance.WolfVictimChange(0, 0, false);
                break;

            case 9:
                //征求狼人意见
                Debuger.Log("狼人个人选择杀人---" + e.data);
                // Registers this wolf's Knife request with its id, so the reply and the event 7
                // timeout default can find it by name.
                _request = e.data["request_id"].str;
                _requestName = "Knife";
                needRequest = true;

                break;
            case 10:
                playerSoundName = new string[] { "4" };
                message = "女巫开始行动";

                // Only a packet with request_id opens the witch prompt. The victim index arrives
                // 0-based and is passed 1-based (victim 0 gives seat 1), together with the saved
                // and killed flags.
                if (e.data["request_id"] != null)
                {
                    _requestName = "Save";
                    needRequest = true;
                    _request = e.data["request_id"].str;
                    requestType = WolfKillMain.RequestType.Type_3;
                    bool saved = e.data["data"]["saved"].b;
                    bool killed = e.data["data"]["killed"].b;
                    KillGameRoomUIManager.Instance.WitchUseSave((int)e.data["data"]["victim"].n + 1,
                        saved, killed);
                    Debuger.Log("女巫开始操作,返回一个request，选择救人或者杀人或者不操作");
                }

                break;
            case 11:
                // Registers Save again with needRequest false, as the closing event of each prompt
                // does.
                _requestName = "Save";
                needRequest = false;
                Debuger.Log("女巫结束操作");
                break;
            case 12:
                Debuger.Log("预言家开始" + e.data);
                playerSoundName = new string[] { "2" };
                message = "预言家开始行动";
                // request_id is optional here, but Check is always registered with needRequest
                // true, with string.Empty as the id when none came.
                if (e.data["request_id"] != null)
                {
                    _request = e.data["request_id"].str;
                }
                _requestName = "Check";
                needRequest = true;
                break;
            case 13:
                Debuger.Log("预言家结束" + e.data);
                // SetRoleIdentity is called even when player is -1. The banner is built only for a
                // real seat: a result of -1 gives the wolf text, anything else the good text.
                KillGameRoomUIManager.Instance.SetRoleIdentity(e.data["player"].n, (int)e.data["result"].n);
                if (e.data["player"].n != -1)
                {
                    bannerStr = "你查看了" + (e.data["player"].n + 1) + "号的身份,";
                    if (e.data["result"].n == -1)
                        bannerStr += "他是一个狼人";
                    else
                        bannerStr += "他是一个好人";
                }
                _requestName = "Check";
                needRequest = false;
                break;


            case 18:
                Debuger.Log("上警动作" + e.data);
                _requestName = "Elect_Up";
                _request = e.data["request_id"].str;
                requestType = WolfKillMain.RequestType.Type_3;
                needRequest = true;
                // Opens the elect-up UI, while Elect_Up is registered as Type_3 with this request
                // id.
                KillGameRoomUIManager.Instance.ElectUp(true);
                break;
            case 21:
                Debuger.Log("退水动作" + e.data);
                // Registers Elect_Down with a null id and Type_4. ElectDown later replies by
                // event_type alone.
                _request = null;
                _requestName = "Elect_Down";
                requestType = WolfKillMain.RequestType.Type_4;
                needRequest = true;
                break;
            case 27:
                //投警长票
                Debuger.Log("可以投的对象" + e.data["data"]);
                _request = e.data["request_id"].str;
                _requestName = "Select";
                needRequest = true;
                break;
            case 33:
                Debuger.Log("警长给出说话顺序");
                playerSoundName = new string[] { "53" };
                _request = e.data["request_id"].str;
                _requestName = "SpeakDir"; //给封墙用的
                requestType = WolfKillMain.RequestType.Type_3;
                needRequest = true;
                //封墙
                KillGameRoomUIManager.Instance.SpeakDir(true, 0);
                break;
            case 43:
                //出牌时必须要的request
                Debuger.Log("投死动作 --- Request");
                _request = e.data["request_id"].str;
                _requestName = "Select";
                needRequest = true;
                break;

            case 51:
                Debuger.Log("被女巫杀死,提示不能带人");
                _requestName = "Gan";
                needRequest = false;
                message = "被女巫毒死,无法带人";
                break;

            case 52:
                Debuger.Log("猎人选取人带走");
                _requestName = "Gan";
                _request = e.data["request_id"].str;
                requestType = WolfKillMain.RequestType.Type_2;
                needRequest = true;
                // Opens the hunter target choice. Gan is registered as Type_2 with this request
                // id.
                KillGameRoomUIManager.Instance.HunterKill();
                break;

            case 55:
                Debuger.Log("警徽交接事件" + e.data);
                _requestName = "BadgeTrans";
                _request = e.data["request_id"].str;
                // Opens the badge handover UI. EventCallBack case 56 closes it with
                // BadgeTrans(false).
                KillGameRoomUIManager.Instance.BadgeTrans(true);
                playerSoundName = new string[] { "49" };
                needRequest = true;
                requestType = WolfKillMain.RequestType.Type_2;
                break;
            //语音类
            case 37:
                Debuger.Log("可以说话了");
                _requestName = "Speech_keep";
                _request = e.data["request_id"].str;
                needRequest = true;
                // Speech events 37, 31 and 47 disable the cancel button, then start recording and
                // enable it again after 5 seconds, so the turn cannot be closed in its first 5
                // seconds through that button.
                WolfKillMain.Instance.cancelBtn.interactable = false;
                CommonManagerAPI.Invoke(() =>
                {
                    RecordManager.Instance.PlayerStartRecord(true);
                    WolfKillMain.Instance.cancelBtn.interactable = true;
                }, 5f);
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = true;
                break;
            case 31:
                Debuger.Log("可以上警发言了");
                _requestName = "Speech_keep";
                _request = e.data["request_id"].str;
                needRequest = true;
                WolfKillMain.Instance.cancelBtn.interactable = false;
                CommonManagerAPI.Invoke(() =>
                {
                    RecordManager.Instance.PlayerStartRecord(true);
                    WolfKillMain.Instance.cancelBtn.interactable = true;
                }, 5f);
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = true;
                break;
            //语音包开始//
            case 47:
                Debuger.Log("可以发表遗言了");
                _request = e.data["request_id"].str;
                _requestName = "Speech_keep";
                needRequest = true;
                WolfKillMain.Instance.cancelBtn.interactable = false;
                CommonManagerAPI.Invoke(() =>
                {
                    RecordManager.Instance.PlayerStartRecord(true);
                    WolfKillMain.Instance.cancelBtn.interactable = true;
                }, 5f);
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = true;
                break;
            //语音包结束//
            case 60:
                Debuger.Log("是否使用卡片" + e.data);
                _requestName = "UseCard";
                _request = e.data["request_id"].str;
                needRequest = true;
                playerSoundName = new string[] { "51" };
                requestType = WolfKillMain.RequestType.Type_3;
                // UseCard(true) opens the card prompt and recording stops. Event 61 closes the
                // prompt and registers UseCard with needRequest false.
                KillGameRoomUIManager.Instance.UseCard(true);
                RecordManager.Instance.PlayerStopRecord(false);
                break;
            case 61:
                Debuger.Log("使用结果" + e.data);
                _requestName = "UseCard";
                needRequest = false;
                KillGameRoomUIManager.Instance.UseCard(false);
                break;
            case 59:
                Debuger.Log("队友刀人" + e.data);
                // wolf and target are 0-based: wolf 1 targeting 3 gives the message "2号想刀4号".
                // WolfVictimChange receives the raw indices, the confirm flag and true.
                message = (int)e.data["wolf"].n + 1 + "号想刀" + (e.data["target"].n + 1) + "号";
                KillGameRoomUIManager.Instance.WolfVictimChange((int)e.data["wolf"].n, (int)e.data["target"].n,
                    e.data["confirm"].b, true);
                break;

            case 65:
                Debuger.Log("混混选择老大" + e.data);
                _request = e.data["request_id"].str;
                _requestName = "Chose";
                needRequest = true;
                requestType = WolfKillMain.RequestType.Type_2;

                KillGameRoomUIManager.Instance.BullyChoseMaster(true);

                // After the timeout in whole seconds (milliseconds / 1000), the bully prompt
                // closes and Chose is registered again with needRequest false, Type_1 and the
                // captured id. This runs whether or not the player has answered.
                CommonManagerAPI.Invoke(() => { KillGameRoomUIManager.Instance.BullyChoseMaster(false); WolfKillMain.Instance.AddRequestInDis(false, _requestName, _request, WolfKillMain.RequestType.Type_1); }, (int)e.data["timeout"].n / 1000);
                break;
            case 64:
				
                // Stores the request id for SetSpeechRequest. If a file exists at
                // persistentDataPath/321.aac it is uploaded; otherwise only a log line is written.
                mSpeechRequest = e.data["request_id"].str;
                Debuger.Log("收到SpeechRequest            :" + mSpeechRequest);
                FileInfo t = new FileInfo(Application.persistentDataPath + "/321.aac");
                if (t.Exists)
                {
					RecordManager.Instance.SendFileToSever(Application.persistentDataPath + "/321.aac");
                }
                else
                {
					Debuger.Log("文件为空");
                }
                break;

        }



        // Tail order: the banner goes out at once (EventCallBack delays its banner 0.1 seconds),
        // the request is registered only outside recovery, then sound, the stored sub-callback and
        // finally the message panel.
        if( bannerStr != null )
        {
            ChatManager.Instance.ShowInfor(bannerStr, "系统消息", string.Empty, _channel);
        }

        if( _requestName != null  )
        {
            if (!isRecover)
                WolfKillMain.Instance.AddRequestInDis(needRequest, _requestName, _request, requestType);
        }

        if (playerSoundName != null)
        {
            KillGameRoomUIManager.Instance.PlayerSound(playerSoundName);
        }

        if( sbucb != null )
        {
            sbucb(e);
        }

        if (message != null)
        {
            KillGameRoomUIManager.Instance.MessagePanel(message);
        }
          
    }

    /// <summary>
    /// event相关
    /// </summary>
    /// <param name="e"></param>
    public void EventCallBack(SocketIOEvent e)
    {
        JSONObject jsonEvent = e.data;

        Debuger.Log(jsonEvent);

        Callback<SocketIOEvent> sbucb = null;
        string[] playerSoundName = null;
        string _requestName = null;
        string _request = string.Empty;
        bool needRequest = false;
        int _eventType = int.Parse(jsonEvent["event_type"].ToString());
        string bannerStr = null;
        string message = null;
        int _channel = 0;
        WolfKillMain.RequestType requestType = WolfKillMain.RequestType.Type_1;

        if ( e.data["timeout"] != null )
        {
            KillGameRoomUIManager.Instance.StartTimeManager((int)e.data["timeout"].n / 1000);
        }
        else if (!isRecover)//倒牌那里无限计时，倒牌之外的其它事件没有计时，就stop
        {
            if(_eventType != 21)
            KillGameRoomUIManager.Instance.StopTimeManager();
        }
        else if (_eventType == 38 || _eventType == 23 || _eventType == 45)//单条发言时间10秒
        {

        }
        else
        {
            if (_eventType != 21)
                KillGameRoomUIManager.Instance.StopTimeManager();
        }


        switch (_eventType)
        {
            case 0:
                int action_type = int.Parse(jsonEvent["action_type"].ToString());
                switch (action_type)
                {
                    case 1:
                        // Room lifecycle actions are not handled inline. The handler is stored and
                        // runs in the tail after banner, sound and request.
                        sbucb = JoinCallBack;
                        Debuger.Log(e.data);
                        break;
                    case 2:
                        sbucb = LevelCallBack;
                        Debuger.Log(e.data);
                        break;
                    case 3:
                        sbucb = ReadyCallBack;
                        Debuger.Log(e.data);
                        break;
                    case 4:
                        sbucb = UnReadyCallBack;
                        Debuger.Log(e.data);
                        break;
                    case 5:
                        //获取个人身份
                        break;
                    case 7:
                        //房间聊天
                        sbucb = RoomChatCallBack;
                        break;
                    case 11:
                        //换位置回调
                        sbucb = SwitchSeatCallBack;
                        break;
                    case 8:
                        //房主转交
                        sbucb = OwnerChangeCallBack;
                        break;


                    case 13:
                        //某人加入排麦
                        Debuger.Log("有人加入排麦" + e.data);
                        // PlayerJoinRoll receives the whole event and reads who joined the mic
                        // queue.
                        KillGameRoomUIManager.Instance.PlayerJoinRoll(e);
                        break;
                    case 16:
                        // The queue end stops recording and, if this client still shows the pass
                        // button, switches back to the queue button.
                        RecordManager.Instance.PlayerStopRecord(false);
                        Debuger.Log("排麦结束" + e.data);

                        if (KillGameRoomUIManager.Instance.passSpeechRollBtn.gameObject.activeSelf)
                        {
                            KillGameRoomUIManager.Instance.passSpeechRollBtn.gameObject.SetActive(false);
                            KillGameRoomUIManager.Instance.speechRollBtn.gameObject.SetActive(true);
                        }

                        break;
                }
                break;
            case 1:
                Debuger.Log("游戏开始");
                // The upload token is requested at game start, before any speech file is sent
                // through RecordManager.
                RecordManager.Instance.GetUpLoadToken();
                bannerStr = "游戏开始";
                playerSoundName = new string[1] { "54" };
                SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["GameStart"], 1f);
                KillGameRoomUIManager.Instance.StartGameUI(true);
                WolfKillMain.Instance.isStartGame = true;
                // No request is pending yet, so a seat click opens that player's card.
                WolfKillMain.Instance.mCurrRequestName = null;
                break;
            case 3:

                Debuger.Log("夜晚开始");
                RecordManager.Instance.PlayerStopRecord(false);
                playerSoundName = new string[1] { "1" };
                message = "天黑了";
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                Debuger.Log(e.data["status"].n);
                // Stores status for case 15, where status 2 selects sound "5" and any other value
                // "5_1".
                KillGameRoomUIManager.Instance.currentStaus = (int)e.data["status"].n;
                KillGameRoomUIManager.Instance.DayAndNightSwitch(true);
                SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["Night"], 1f);
                break;

            case 14:
                Debuger.Log("夜晚结束");
                KillGameRoomUIManager.Instance.DayAndNightSwitch(false);
                break;
            case 15:
                Debuger.Log("白天开始");
                KillGameRoomUIManager.Instance.currentStaus = (int)e.data["status"].n;
                playerSoundName = new string[1];
                if (KillGameRoomUIManager.Instance.currentStaus == 2)
                    playerSoundName[0] = "5";
                else
                    playerSoundName[0] = "5_1";
                message = "天亮了";
                break;
            case 16:
                Debuger.Log("白天结束");
                break;

            case 17:
                Debuger.Log("上警");
                message = "上警竞选";
                break;
            case 19:
                Debuger.Log("上警结束" + e.data);
                // Candidate indices are 0-based: [0, 3] gives "1号,4号". IndexConvertNum returns
                // null for an empty list, which replaces the banner built just before with the
                // no-candidate text. Each candidate is then marked ElectUp and the elect-up UI
                // closes.
                List<JSONObject> tempPlayer = e.data["candidates"].list;
                _requestName = "Elect_Up";//接口为了方便才把取消的结果并入上警投票了
                bannerStr = "竞选的玩家是:" + IndexConvertNum(tempPlayer) + "下面请他们发布竞选演说";
                if (IndexConvertNum(tempPlayer) == null)
                {
                    bannerStr = "没有玩家上警";
                    message = "没有玩家上警";
                }
                else
                {
                    message = IndexConvertNum(tempPlayer) + "上警";
                }

                for (int i = 0; i < e.data["candidates"].list.Count; i++)
                {
                    KillGameRoomUIManager.Instance.VoteStyle((int)e.data["candidates"].list[i].n + 1, KillGameRoomUIManager.ElectStyle.ElectUp);
                }
                needRequest = false;
                KillGameRoomUIManager.Instance.ElectUp(false);
                break;
            case 20:
                Debuger.Log("退水阶段" + e.data);
                List<JSONObject> jsonObjDown = e.data["players"].list;
                // Elect_Down is registered as Type_4 only if the local seat is among the listed
                // players, and the loop stops at the first match. bannerStr becomes an empty
                // string, not null, so the tail still posts an empty system message.
                for (int i = 0; i < jsonObjDown.Count; i++)
                {
                    bool same = KillGameRoomUIManager.Instance.BoolIndexInMyself((int)jsonObjDown[i].n + 1);
                    if (same)
                    {
                        _requestName = "Elect_Down"; //退水
                        bannerStr = string.Empty;
                        requestType = WolfKillMain.RequestType.Type_4;
                        needRequest = true;
                        break;
                    }

                }

                break;
            case 21:
                Debuger.Log("有玩家退水" + e.data);
                // player is 0-based and VoteStyle takes the 1-based seat.
                KillGameRoomUIManager.Instance.VoteStyle((int)e.data["player"].n + 1, KillGameRoomUIManager.ElectStyle.ElectDown);

                break;
            case 22:
                Debuger.Log("退水结束" + e.data);
                // result lists those who stepped down. A null result from IndexConvertNum switches
                // to the nobody text.
                bannerStr = "退水结束" + IndexConvertNum(e.data["result"].list) + "玩家退水";
                if (IndexConvertNum(e.data["result"].list) == null)
                    bannerStr = "没有玩家退水";
                _requestName = "Elect_Down";
                needRequest = false;
                break;
            case 23:
                Debuger.Log("竞选发言" + e.data);
                Debuger.Log(e.data["content"].str);
                // Campaign speech text uses channel 0. The same call handles single speech lines
                // (38) and last words (45).
                WolfKillMain.Instance.TalkingContent(e.data["content"].str, int.Parse(e.data["player"].ToString()), int.Parse(e.data["type"].ToString()),0);
                break;

            case 24:
                Debuger.Log("竞选发言开始" + e.data);
                // NewSoundBtn is called once per campaign-speech phase, before the per-player
                // turns of events 29 and 30.
                WolfKillMain.Instance.NewSoundBtn();
                break;
            case 25:
                Debuger.Log("竞选发言结束" + e.data);
                _requestName = "Speech_keep";
                needRequest = false;
                // Clears the speaker highlight and registers Speech_keep with needRequest false,
                // closing any pending speech request.
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                break;
            case 26:
                Debuger.Log("投票开始" + e.data);
                playerSoundName = new string[1] { "18" };
                message = "上警投票";
                break;
            case 28:
                Debuger.Log("上警投票结束" + e.data);
                bannerStr = "上警投票情况\n";
                // Groups votes by target. Position j is voter j+1 and value n is the chosen seat
                // index. For each seat i from 1 to the list length, FindAll counts its voters, the
                // inner loop lists them, and a newline follows the last one. Example: result [1,
                // 1, -1] gives "2号<----1号,2号". Abstentions (-1) never match any seat.
                for (int i = 1; i <= e.data["result"].list.Count; i++)
                {
                    List<JSONObject> tempPlayerInfor = e.data["result"].list.FindAll(user => user.n + 1 == i);
                    if (tempPlayerInfor.Count == 0)
                        continue;
                    bannerStr = bannerStr + i + "号<----";
                    int count = 0;
                    for (int j = 0; j < e.data["result"].list.Count; j++)
                    {
                        if (e.data["result"].list[j].n + 1 == i)
                        {
                            bannerStr = bannerStr + (j + 1) + "号";
                            count++;
                            if (count == tempPlayerInfor.Count)
                            {
                                bannerStr += "\n";
                            }
                            else
                            {
                                bannerStr += ",";
                            }
                        }
                    }
                }
                _requestName = "Select"; //投死
                needRequest = false;
                // VoteResult receives the raw result list, in which position is the voter.
                KillGameRoomUIManager.Instance.VoteResult(e.data["result"].list);

                break;
            case 29:
                Debuger.Log("某人竞选说话轮开始" + "          " + e.data + "       " + e.data["player"].ToString());
                message = (e.data["player"].n + 1) + "号玩家上警发言：";

                // The speaker highlight and the sound use the 1-based seat. The sound name is 5
                // plus the seat, so player 2 (seat 3) gives "8".
                KillGameRoomUIManager.Instance.PlayerSpeakUI((int)e.data["player"].n + 1);
                playerSoundName = new string[1] { (5 + (e.data["player"].n + 1)).ToString() };
                break;
            case 30:
                Debuger.Log("某人竞选说话轮结束" + "                   " + e.data);
                RecordManager.Instance.PlayerStopRecord(false);
                break;
            case 32:
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                Debuger.Log("竞选结果" + e.data);
                // major -1 means no sheriff, and VoteStyle then receives 0 with ElectFaild.
                // Otherwise the sound is 18 plus the seat (major 0 gives "19") and the texts parse
                // major's JSON text for the seat.
                if (e.data["major"].n == -1)
                {
                    bannerStr = "没有人当选警长";
                    message = "没有人当选警长";
                    KillGameRoomUIManager.Instance.VoteStyle((int)e.data["major"].n + 1, KillGameRoomUIManager.ElectStyle.ElectFaild);
                }
                else
                {
                    playerSoundName = new string[1] { (18 + (e.data["major"].n + 1)).ToString() };
                    bannerStr = int.Parse(e.data["major"].ToString()) + 1 + "玩家当选警长";
                    message = int.Parse(e.data["major"].ToString()) + 1 + "玩家当选警长";
                    KillGameRoomUIManager.Instance.VoteStyle((int)e.data["major"].n + 1, KillGameRoomUIManager.ElectStyle.ElectSucced);
                }
                break;

            case 33:
                Debuger.Log("警长给出说话顺序");
                playerSoundName = new string[1] { "53" };
                break;
            case 34:
                Debuger.Log("通知大家说话顺序" + e.data);
                _requestName = "SpeakDir"; //给封墙用的
                needRequest = false;
                playerSoundName = new string[1];
                // A direction of 1 picks sound "31" and UI direction 1; any other value picks "32"
                // and 2. SpeakDir(false, ...) closes the choice UI that MessageCallBack case 33
                // opened.
                int direction = (int)e.data["direction"].n;
                int _direction = 0;
                if (direction == 1)
                {
                    playerSoundName[0] = "31"; //左边发言
                    _direction = 1;
                }
                else
                {
                    playerSoundName[0] = "32";//右边发言
                    _direction = 2;
                }
                KillGameRoomUIManager.Instance.SpeakDir(false,_direction);
                break;
            case 35:
                Debuger.Log("某人的发言轮开始" + e.data);
                // Highlights the speaker's 1-based seat; the sound name is 5 plus that seat, as in
                // event 29.
                KillGameRoomUIManager.Instance.PlayerSpeakUI((int)e.data["player"].n + 1);

                playerSoundName = new string[1] { (5 + (e.data["player"].n + 1)).ToString() };
                message = e.data["player"].n + 1 + "号玩家开始发言";
                break;
            case 36:
                Debuger.Log("某人的发言轮结束" + e.data);
                RecordManager.Instance.PlayerStopRecord(false);
                _requestName = "Speech_keep";
                needRequest = false;
                break;
            case 38:
                Debuger.Log(e.data);
                WolfKillMain.Instance.TalkingContent(e.data["content"].str, int.Parse(e.data["player"].ToString()), int.Parse(e.data["type"].ToString()),0);
                Debuger.Log("玩家单条发言");

                break;

            //------------------------------发言阶段
            case 39:
                Debuger.Log("发言阶段开始");
                // Registers Boom as Type_4 with needRequest true for the whole speech phase. Event
                // 40 registers it again with needRequest false.
                _requestName = "Boom"; //核爆信息
                needRequest = true;
                requestType = WolfKillMain.RequestType.Type_4;
                break;
            case 40:
                Debuger.Log("发言阶段结束");
                _requestName = "Boom";
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                needRequest = false;
                // Disables the RecordManager component on the chat button and the chat send button
                // when the speech phase ends.
                WolfKillMain.Instance.chatBtn.GetComponent<RecordManager>().enabled = false;
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = false;
                break;
            //------------------------------投死阶段

            case 41:
                Debuger.Log("投死阶段开始");
                playerSoundName = new string[1] { "33" };
                message = "放逐投票";
                break;
            case 42:
                Debuger.Log("投死阶段结束");
                _requestName = "Select"; //投死
                Debuger.Log(e.data);

                // bannerStr is null here, and concatenation treats null as empty, so the text
                // starts with the day. With one exile, the sound names are 33 plus the seat and
                // "46" (player 4 gives "38"), and the death UI is skipped when idiot is true. With
                // several, the tie text and sound "52" are used. With none, only text is added.
                bannerStr += "第" + e.data["day"].n + "天投票情况\n";
                if ((e.data["player"].list).Count == 1)
                {
                    playerSoundName = new string[2];
                    playerSoundName[0] = (33 + e.data["player"].list[0].n + 1).ToString();
                    playerSoundName[1] = "46"; //某某号被驱逐
                    bannerStr = bannerStr + (e.data["player"].list[0].n + 1) + "号玩家被放逐\n";

                    KillGameRoomUIManager.Instance.VoteResult(e.data["action"].list);
                    message = (e.data["player"].list[0].n + 1) + "号被放逐";

                    if (e.data["idiot"].b == false)
                    {
                        KillGameRoomUIManager.Instance.PlayerDeathUI((int)e.data["player"].list[0].n + 1, false);
                    }
                }
                else if ((e.data["player"].list).Count != 0)
                {
                    KillGameRoomUIManager.Instance.VoteResult(e.data["action"].list);
                    bannerStr = bannerStr + "平票";
                    playerSoundName = new string[1];
                    playerSoundName[0] = "52";
                }

                else if ((e.data["player"].list).Count == 0)
                {
                    bannerStr = bannerStr + "没人被放逐";
                }

                // Same per-target grouping as event 28, read from the action array.
                for (int i = 1; i <= e.data["action"].list.Count; i++)
                {
                    List<JSONObject> tempPlayerInfor = e.data["action"].list.FindAll(user => user.n + 1 == i);
                    if (tempPlayerInfor.Count == 0)
                        continue;
                    bannerStr = bannerStr + i + "号<----";
                    int count = 0;
                    for (int j = 0; j < e.data["action"].list.Count; j++)
                    {
                        if (e.data["action"].list[j].n + 1 == i)
                        {
                            bannerStr = bannerStr + (j + 1) + "号";
                            count++;
                            if (count == tempPlayerInfor.Count)
                            {
                                bannerStr += "\n";
                            }
                            else
                            {
                                bannerStr += ",";
                            }
                        }
                    }
                    Debuger.Log(tempPlayerInfor.Count);
                }


                needRequest = false;

                break;

            case 44:
                Debuger.Log("遗言开始");
                message = (e.data["player"].n + 1) + "号发表遗言。";
                playerSoundName = new string[] { "55" };
                // Highlights the 1-based seat giving last words. Event 46 clears the highlight,
                // stops recording and closes the Speech_keep request.
                KillGameRoomUIManager.Instance.PlayerSpeakUI((int)e.data["player"].n + 1);
                break;

            case 45:
                Debuger.Log(e.data);
                WolfKillMain.Instance.TalkingContent(e.data["content"].str, int.Parse(e.data["player"].ToString()), int.Parse(e.data["type"].ToString()),0);
                Debuger.Log("遗言内容");
                break;
            case 46:
                Debuger.Log("遗言结束");
                RecordManager.Instance.PlayerStopRecord(false);
				KillGameRoomUIManager.Instance.sendChatMessageBtn.interactable = false;
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                _requestName = "Speech_keep";
                needRequest = false;
                break;
            case 48:
                Debuger.Log("夜晚死人事件" + e.data);
                // Collects 1-based seats separated by commas: players [2, 6] give "3,7". An empty
                // list leaves _bannerString null, which replaces both texts with the
                // peaceful-night versions. The death sound is set only when someone died.
                List<JSONObject> tempJsons = e.data["players"].list;
                string _bannerString = null;
                for (int i = 0; i < tempJsons.Count; i++)
                {
                    KillGameRoomUIManager.Instance.PlayerDeathUI((int)tempJsons[i].n + 1, false);
                    _bannerString += int.Parse(tempJsons[i].n.ToString()) + 1;
                    if (i < tempJsons.Count - 1)
                    {
                        _bannerString += ",";
                    }
                    playerSoundName = new string[1] { "46" };

                }
                bannerStr = "昨晚死了" + _bannerString + "号玩家";
                message = _bannerString + "号玩家倒牌";
                
                if (_bannerString == null)
                {
                    bannerStr = "昨晚是平安夜";
                    message = "平安夜";
                }

                break;
            case 49:
                Debuger.Log("白痴亮身份");
                bannerStr = e.data["player"].n + 1 + "号玩家是个白痴,免受驱逐";
                // The player is shown 1-based in the banner, while SetRoleIdentity receives the
                // raw 0-based index with code 6; event 50 does the same with code 4.
                KillGameRoomUIManager.Instance.SetRoleIdentity(e.data["player"].n, 6);
                break;
            case 50:
                Debuger.Log("猎人亮身份");
                bannerStr = e.data["player"].n + 1 + "号玩家是个猎人,他正在选择带走的对象";
                KillGameRoomUIManager.Instance.SetRoleIdentity(e.data["player"].n, 4);
                break;

            case 53:
                Debuger.Log("猎人带走目标" + e.data);
                _requestName = "Gan"; //给封墙用的
                // hunter and target are shown 1-based, and target is parsed from its JSON text.
                // The target's seat is also marked dead.
                bannerStr = e.data["hunter"].n + 1 + "号玩家是个猎人，他死前十分愤怒，并带走了" + (int.Parse(e.data["target"].ToString()) + 1) + "号";
                KillGameRoomUIManager.Instance.PlayerDeathUI(int.Parse(e.data["target"].ToString()) + 1, false);
                needRequest = false;
                SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["Sound_gan"], 1f);
                break;

            case 54:
                Debuger.Log("警长死亡交接" + e.data);
                bannerStr = "警长开始移交警徽";
                message = "警长移交警徽";
                break;

            case 56:
                Debuger.Log("交接结束");
                _requestName = "BadgeTrans";
                needRequest = false;
                // major -1 means the badge was destroyed, and VoteStyle receives -1. Otherwise the
                // new sheriff's 1-based seat is marked ElectSucced and a transfer sound plays.
                // Either way the handover UI closes.
                if (e.data["major"].n == -1)
                {
                    bannerStr = "警长撕毁了警徽";
                    message = "警长撕毁了警徽";
                    KillGameRoomUIManager.Instance.VoteStyle(-1, KillGameRoomUIManager.ElectStyle.ElectFaild);
                }
                else
                {
                    bannerStr = e.data["major"].n + 1 + "号玩家成为了新的警长";
                    message = e.data["major"].n + 1 + "号玩家成为了新的警长";
                    KillGameRoomUIManager.Instance.VoteStyle((int)e.data["major"].n + 1, KillGameRoomUIManager.ElectStyle.ElectSucced);

                    SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["TransforElect"], 1f);
                }
                KillGameRoomUIManager.Instance.BadgeTrans(false);


                break;

            case 57:
                Debuger.Log("游戏结束" + e.data);
                message = "游戏结束";
                // GameOver always runs. StartGameUI(false) runs only outside recovery.
                KillGameRoomUIManager.Instance.GameOver(e);
                if (!isRecover)
                    KillGameRoomUIManager.Instance.StartGameUI(false);
                break;

            case 58:
                //狼人自爆
                Debuger.Log("狼爆" + e.data);
                // The self-reveal stops recording, clears the speaker highlight, sets identity 2
                // and marks the 1-based seat dead with false.
                message = e.data["player"].n + 1 + "号认狼";
                bannerStr = e.data["player"].n + 1 + "号选择自爆。";
                RecordManager.Instance.PlayerStopRecord(false);
                KillGameRoomUIManager.Instance.PlayerSpeakUI(-1);
                KillGameRoomUIManager.Instance.SetRoleIdentity(e.data["player"].n, 2);
                KillGameRoomUIManager.Instance.PlayerDeathUI((int)e.data["player"].n + 1, false);
                break;
            case 62:
                //死牌
                KillGameRoomUIManager.Instance.PlayerDeathUI((int)e.data["player"].n + 1, true);
                Debuger.Log(e.data + "死了");
                break;
            case 63:
                //下一次操作时间
                Debuger.Log("下一次操作时间" + e.data);
                break;
        }

        if (bannerStr != null)
        {
            // The banner is posted after 0.1 seconds. The lambda captures bannerStr and _channel,
            // and neither changes after the switch.
            CommonManagerAPI.Invoke(
                () =>
                {
                        ChatManager.Instance.ShowInfor(bannerStr, "系统消息", string.Empty, _channel);
                }
                ,0.1f);
        }

        if (playerSoundName != null)
        {
            KillGameRoomUIManager.Instance.PlayerSound(playerSoundName);
        }

        if (_requestName != null)
        {
            if (!isRecover)
                WolfKillMain.Instance.AddRequestInDis(needRequest, _requestName, _request,requestType);
        }


        if (sbucb != null)
        {
            sbucb(e);
        }

        if (message != null)
        {
            KillGameRoomUIManager.Instance.MessagePanel(message);
        }
    }

    /// <summary>
    /// Joins 0-based indices into 1-based seat labels separated by commas: [0, 2] gives "1号,3号".
    /// str starts null and null + string concatenates as empty. An empty list therefore returns
    /// null, which callers test to choose their nobody text.
    /// </summary>
    string IndexConvertNum(List<JSONObject> _str)
    {
        string str = null;
        for (int i = 0; i < _str.Count; i++)
        {
            str = str + (_str[i].n + 1) + "号";
            if (i != _str.Count - 1)
            {
                str += ",";
            }
        }
        return str;
    }



}
