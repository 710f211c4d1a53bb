/*
 * Replays a recorded game from a JSON record. RecoverDataFromJson lays out the seats for the
 * player count and fetches each player's user info and avatar. Once every player has answered,
 * LoadPlayerInfor fills in the names, shows the room and starts the StartRecoverGame coroutine.
 * That coroutine assigns roles, downloads the recorded audio, builds one button per day, then
 * walks game_log, feeding each entry to WolfKillSocket as a SocketIOEvent and waiting the recorded
 * gap between timestamps. The pause button, view toggle, day picker and OnClickPlayerRecover only
 * set flags, and the coroutine polls them while it waits to pause, jump to a day or jump to a
 * player's speech.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SocketIO;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

public class RecoverGame : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it points at whichever instance ran Start last.
    /// </summary>
    public static RecoverGame Instance;
    public TextAsset jsonTex;

    /// <summary>
    /// OnClick dispatches by GameObject name ("Start", "SwitchView", "SwitchDay"), but RecoverInit
    /// and StartRecoverGame reach the buttons by index. Element 0 must be the pause button, 1 the
    /// view toggle and 2 the day switch, which owns the "SwitchPar" container for the generated day
    /// buttons.
    /// </summary>
    public Button[] recoverBtnArray;

    /// <summary>
    /// While true, the replay loop spins in one-second waits inside long gaps, and OnClick pauses
    /// the "recoverSound" AudioSource.
    /// </summary>
    public bool mIsStopRecover = false;

    /// <summary>
    /// Counts event type 3 entries as days, starting from 1 for the first. OnClickChangeDay
    /// overwrites it with the target day for a jump, and the jump code then lowers it by one so
    /// that replaying the day-start entry brings it back up.
    /// </summary>
    private int mCurrentEventDay = 0;
    /// <summary>
    /// Number of event type 3 entries in the whole log, which is also the number of day buttons
    /// built.
    /// </summary>
    private int mAllDayEvent = 0;

    public GameObject dayButtonPrefabs;

    /// <summary>
    /// Set by a day button and consumed at the next one-second tick of a gap longer than one
    /// second.
    /// </summary>
    private bool mPassDay = false;

    /// <summary>
    /// Pending action queued by StartRecoverGame. Update runs it once and clears it.
    /// </summary>
    private Callback mAddSwitchDayLis;

    /// <summary>
    /// Set by OnClickPlayerRecover; reset to false once a speech jump has been attempted.
    /// </summary>
    public bool mPassPlayerSound = false;
    /// <summary>
    /// True between an opening event (39 or 24) and its closing event (40 or 25).
    /// OnClickPlayerRecover ignores clicks outside this window.
    /// </summary>
    public bool isCanPassPlayerSound = false;

    /// <summary>
    /// Along with mPassLynchPlayerSound, records which speech window is open. The jump code
    /// searches for event 29 when this one is set and for event 35 when the other is.
    /// </summary>
    private bool mPassElectPlayerSound = false;
    private bool mPassLynchPlayerSound = false;

    /// <summary>
    /// Returns the clicked seat number. Seat numbers start at 1, so the jump code compares number
    /// minus one against an entry's "player" field.
    /// </summary>
    private CallbackRetrun mPassPlayerCallBack;

    /// <summary>
    /// Keyed by the last path segment of an entry's content, cut at its first dot. Because the
    /// entries are added with Add, a repeated name throws and ends the coroutine.
    /// </summary>
    public Dictionary<string, AudioClip> mRecoverRecordArray = new Dictionary<string, AudioClip>();

    /// <summary>
    /// When true, each seat's "Identity" child is shown and entries without a "public" field are
    /// dispatched. When false, those entries are skipped.
    /// </summary>
    public bool mGodView = true;

    // Use this for initialization
    void Start()
    {
        Instance = this;
        // Each listener passes its own button's GameObject, so OnClick can tell the buttons apart
        // by name.
        foreach (Button _btn in recoverBtnArray)
        {
            GameObject _obj = _btn.gameObject;
            _btn.onClick.AddListener(() =>
            {
                OnClick(_obj);
            });
        }
    }

    /// <summary>
    /// Resets counters, flags and button labels before a replay, then clears the board through
    /// RecoverStatusInit.
    /// </summary>
    private void RecoverInit()
    {
        mCurrentEventDay = 0;
        mAllDayEvent = 0;
        mPassLynchPlayerSound = false;
        mPassElectPlayerSound = false;
        mPassDay = false;
        isCanPassPlayerSound = false;
        mIsStopRecover = false;
        mGodView = true;
        recoverBtnArray[0].transform.FindChild("Text").GetComponent<Text>().text = "暂停";
        recoverBtnArray[1].transform.FindChild("Text").GetComponent<Text>().text = "上帝视角";
        recoverBtnArray[2].transform.FindChild("Text").GetComponent<Text>().text = "第1天";
        RecoverStatusInit();
        // Destroys the day buttons from an earlier replay so that StartRecoverGame does not stack
        // new ones on top of them.
        foreach (Transform _tran in recoverBtnArray[2].transform)
        {
            if (_tran.name == "SwitchPar")
            {
                foreach (Transform _tran02 in _tran)
                {
                    Destroy(_tran02.gameObject);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (mAddSwitchDayLis != null)
        {
            // Cleared right after running so the listeners are attached only once rather than on
            // every frame.
            mAddSwitchDayLis();
            mAddSwitchDayLis = null;
        }
    }

    private void OnClick(GameObject _obj)
    {
        Debuger.Log(_obj.name);
        // Toggles pause. If several children are named "recoverSound", the last one found is the
        // one paused or resumed. If none exists, only the flag and the label change.
        if (_obj.name == "Start")
        {
            mIsStopRecover = !mIsStopRecover;
            Transform _playerSoundFatherObj = null;
            Transform _recoverSoundFatherObj = WolfKillMain.Instance.recoverSoundParent;
            foreach (Transform _tran in _recoverSoundFatherObj)
            {
                if (_tran.name == "recoverSound")
                {
                    _playerSoundFatherObj = _tran;
                }
            }
            if (_playerSoundFatherObj != null)
            {
                var soundAS = _playerSoundFatherObj.GetComponent<AudioSource>();
                if (mIsStopRecover)
                {
                    soundAS.Pause();
                }
                else
                {
                    soundAS.UnPause();
                }
            }
            if (mIsStopRecover)
            {
                _obj.transform.FindChild("Text").GetComponent<Text>().text = "继续";
            }
            else
            {
                _obj.transform.FindChild("Text").GetComponent<Text>().text = "暂停";
            }

        }
        // Shows or hides the "Identity" child on every "Player_" seat. The same flag also decides
        // whether later private messages are replayed.
        if (_obj.name == "SwitchView")
        {
            mGodView = !mGodView;

            Transform _playerParent = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor");
            foreach (Transform _obj02 in _playerParent)
            {
                if (_obj02.name.Contains("Player_"))
                {
                    _obj02.FindChild("Identity").gameObject.SetActive(mGodView);
                }
            }
            if (mGodView)
            {
                _obj.transform.FindChild("Text").GetComponent<Text>().text = "上帝视角";
            }
            else
            {
                _obj.transform.FindChild("Text").GetComponent<Text>().text = "平民视角";
            }
        }
        // Toggles the day picker that StartRecoverGame fills with buttons.
        if (_obj.name == "SwitchDay")
        {
            Transform _dayButtonPar = _obj.transform.FindChild("SwitchPar");
            _dayButtonPar.gameObject.SetActive(!(_dayButtonPar.gameObject.activeSelf));
        }
    }

    /// <summary>
    /// Parses the record and starts loading user info for each entry in players_list. The replay
    /// itself starts only after all the callbacks have returned.
    /// </summary>
    public void RecoverDataFromJson(string _str)
    {
        Debuger.Log(_str);
        JSONObject _json = new JSONObject(_str);
        List<JSONObject> _playerList = _json["raw"]["players_list"].list;
        Transform _indexPlayerInfor = null;
        // Only counts of 12, 9 and 10 select a layout template.
        if (_playerList.Count == 12)
        {
            _indexPlayerInfor = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor_Tweently");
        }
        else if (_playerList.Count == 9)
        {
            _indexPlayerInfor = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor_Nine");
        }
        else if (_playerList.Count == 10)
        {
            _indexPlayerInfor = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor_Ten");
        }

        Transform _beginPlayerInfor = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor");
        // Seats that exist in the chosen template are shown and moved to the template's position.
        // The other "Player_" seats are hidden.
        foreach (Transform _obj in _beginPlayerInfor)
        {
            if (_obj.name.Contains("Player_"))
            {
                var transForm = _indexPlayerInfor.FindChild(_obj.name);
                if (transForm != null)
                {
                    _obj.gameObject.SetActive(true);
                    _obj.position = transForm.position;
                }
                else
                {
                    _obj.gameObject.SetActive(false);
                }
            }
        }

        KillGameRoomUIManager.Instance.RoomInit();
        KillGameRoomUIManager.Instance.saveUserInfor.Clear();
        // Fills the list with placeholders so each callback can write to its own index, whatever
        // order the replies arrive in.
        for (int i = 0; i < _playerList.Count; i++)
        {
            KillGameRoomUIManager.Instance.saveUserInfor.Add(new UserInforResult());
        }
        int _loadDataNum = 0;
        for (int i = 0; i < _playerList.Count; i++)
        {
            // Copies i so each callback keeps its own seat index instead of sharing the loop
            // variable.
            var _index = i;
            Callback<string> _callBack = (_data) =>
            {
                KillGameRoomUIManager.Instance.saveUserInfor[_index] = JsonUtility.FromJson<UserInforResult>(_data);
                string _headerStr = KillGameRoomUIManager.Instance.saveUserInfor[_index].user.header;
                RawImage _img = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor").FindChild("Player_" + (_index + 1))
                    .FindChild("HeadShot").GetComponent<RawImage>();
                UserInforResult _userResult = KillGameRoomUIManager.Instance.saveUserInfor[_index];
                Callback<Texture2D> _texCallBack = (_tex) =>
                {
                    _userResult.user.headerTexture = _tex;
                    _img.texture = _tex;
                };
                // The avatar loads on its own coroutine, so it may appear after the names are
                // shown.
                StartCoroutine(LoadHeader(_headerStr, _texCallBack));
                // Whichever callback finishes last starts the replay. With 9 players, the ninth
                // reply calls LoadPlayerInfor whatever its index.
                _loadDataNum++;
                if (_loadDataNum == _playerList.Count)
                {
                    LoadPlayerInfor(_json, _playerList.Count);
                }
            };
            // The player's id is taken from the entry's numeric value.
            PostToSevers.Instance.GetGameUserInfor(_playerList[i].n.ToString(), _callBack);
        }
    }

    /// <summary>
    /// Runs the replay in three phases. It assigns roles and downloads audio, then builds the day
    /// buttons, then walks the log in real time.
    /// </summary>
    IEnumerator StartRecoverGame(JSONObject _json)
    {
        mRecoverRecordArray.Clear();
        RecoverInit();
        JSONObject _roleObj = _json["raw"]["role"];
        WolfKillSocket.Instance.isRecover = true;
        KillGameRoomUIManager.Instance.EnterRoom();
        // Each key of "role" is parsed as an int and given to every player number in its list. Key
        // "2" with list [0, 5] gives both players role 2.
        List<string> _keysInList = _roleObj.keys;
        Debuger.Log(_keysInList.Count);
        for (int i = 0; i < _keysInList.Count; i++)
        {
            List<JSONObject> _list = _roleObj[_keysInList[i]].list;
            for (int j = 0; j < _list.Count; j++)
            {
                KillGameRoomUIManager.Instance.SetRoleIdentity(_list[j].n, int.Parse(_keysInList[i]));
            }
        }
        // The first pass over the log counts the days and downloads clips one at a time. Entries
        // with type 0, or with empty content, are skipped.
        for (int i = 0; i < _json["raw"]["game_log"].Count; i++)
        {
            float _eventType = _json["raw"]["game_log"][i]["event_type"].n;
            if (_eventType == 3)
            {
                mAllDayEvent++;
            }
            var _content = _json["raw"]["game_log"][i]["content"];
            if (_content != null)
            {
                float _type = _json["raw"]["game_log"][i]["type"].n;
                if (_type == 0 || string.IsNullOrEmpty(_content.str))
                {
                    continue;
                }
                // The content is a URL without an extension, so ".mp3" is appended for the
                // download.
                string _path = (_content.str + ".mp3").ToString();
                Debuger.Log(_path);
                WWW _loadingRecord;
                _loadingRecord = new WWW(_path);
                Debuger.Log("音频地址:" + _path);
                // A content of "a/b/rec1" becomes the key "rec1".
                string[] _nameArr = _content.str.Split('/');
                string _name = _nameArr[_nameArr.Length - 1];
                _name = _name.Split('.')[0];
                // Waits for the download to finish. A failed download is only logged and gets no
                // entry in mRecoverRecordArray.
                yield return _loadingRecord;
                if (_loadingRecord.error != null)
                {
                    Debuger.Log(_loadingRecord.error);
                }
                else
                {
                    mRecoverRecordArray.Add(_name, _loadingRecord.GetAudioClipCompressed(false, AudioType.MPEG));
                    Debuger.Log("成功下载一段音频");
                }
                _loadingRecord.Dispose();
            }
        }

        Debuger.Log("音频下载完毕");

        Transform _dayButtonPar = recoverBtnArray[2].transform.FindChild("SwitchPar");
        // The buttons are created here, but their listeners are attached later through
        // mAddSwitchDayLis, on the next Update.
        Button[] _btnArray = new Button[mAllDayEvent];
        Callback _buildButtonCallBack = () =>
        {
            for (int i = 0; i < mAllDayEvent; i++)
            {
                int _index = i;
                _btnArray[_index].onClick.AddListener(() =>
                {
                    OnClickChangeDay(_btnArray[_index].gameObject);
                });
            }
        };
        for (int i = 0; i < mAllDayEvent; i++)
        {
            GameObject _daySwithButton = Instantiate(dayButtonPrefabs);
            _daySwithButton.transform.SetParent(_dayButtonPar);
            _dayButtonPar.SetActive(false);
            _daySwithButton.transform.localScale = Vector2.one;
            // Buttons are stacked upward 150 units apart, so day 1 sits at 150 and day 3 at 450.
            _daySwithButton.transform.localPosition = new Vector3(0, (i + 1) * 150, 0);
            // The number after "Switch_" is what OnClickChangeDay parses as the target day.
            _daySwithButton.name = "Switch_" + (i + 1);
            _daySwithButton.transform.FindChild("Text").GetComponent<Text>().text = "第" + (i + 1) + "天";
            Button _btn = _daySwithButton.GetComponent<Button>();
            _btnArray[i] = _btn;
        }
        mAddSwitchDayLis = _buildButtonCallBack;
        // Gives the room a two-second pause before playback starts.
        yield return new WaitForSeconds(2);
        float _time = 0.0f;
        // Timestamps are in milliseconds. _currTimestamp always holds the timestamp of the entry
        // being processed.
        float _currTimestamp = _json["raw"]["game_log"][0]["timestamp"].n;
        for (int i = 0; i < _json["raw"]["game_log"].Count; i++)
        {
            Debuger.Log("当前的事件流为" + i);
            // A day-start entry advances the day counter and the day button label.
            if ((int)_json["raw"]["game_log"][i]["event_type"].n == 3)
            {
                mCurrentEventDay++;
                recoverBtnArray[2].FindChild("Text").GetComponent<Text>().text = "第" + mCurrentEventDay + "天";
            }
            // Opens a speech window and notes which kind it is, so clicking a seat can jump to
            // that player's speech.
            if ((int)_json["raw"]["game_log"][i]["event_type"].n == 39
                || (int)_json["raw"]["game_log"][i]["event_type"].n == 24)
            {
                isCanPassPlayerSound = true;
                if ((int)_json["raw"]["game_log"][i]["event_type"].n == 39)
                {
                    mPassLynchPlayerSound = true;
                }
                else
                {
                    mPassElectPlayerSound = true;
                }
            }
            // Closes the window that 39 or 24 opened.
            if ((int)_json["raw"]["game_log"][i]["event_type"].n == 40
                || (int)_json["raw"]["game_log"][i]["event_type"].n == 25)
            {
                isCanPassPlayerSound = false;
                if ((int)_json["raw"]["game_log"][i]["event_type"].n == 40)
                {
                    mPassLynchPlayerSound = false;
                }
                else
                {
                    mPassElectPlayerSound = false;
                }
            }
            float timestamp = 0.0f;
            // Each entry but the last waits for the gap to the next one. Timestamps are in
            // milliseconds; the gap is divided by 1000 wherever it is used as seconds.
            if (i < _json["raw"]["game_log"].Count - 1)
            {
                timestamp = _json["raw"]["game_log"][i + 1]["timestamp"].n;
                _time = timestamp - _currTimestamp;
            }
            else
            {
                _time = 0.0f;
            }

            //驱动SocketEvent
            var _eventData = _json["raw"]["game_log"][i]["public"];
            // The whole log entry becomes the event data. An entry with no "public" field is
            // replayed as a message, and any other entry as an event.
            SocketIOEvent _event = new SocketIOEvent("data",
                _json["raw"]["game_log"][i]);
            //判断是事件还是消息
            if (_eventData == null)
            {
                // In villager view, private messages are skipped without being dispatched. Their
                // gap is still waited below, so the replay keeps the recorded time.
                if (mGodView)
                {
                    WolfKillSocket.Instance.MessageCallBack(_event);
                }
            }
            else
            {
                WolfKillSocket.Instance.EventCallBack(_event);
                // For event 38, 23 or 45, this finds the next entry whose type is one or two
                // higher and schedules the removal of the playing sounds for when that entry is
                // reached. With event 23 at 1000 ms and event 25 at 6000 ms, the delay is 5000 /
                // 1000 = 5 seconds.
                if((int)_event.data["event_type"].n == 38
                    ||(int)_event.data["event_type"].n == 23
                    ||(int)_event.data["event_type"].n == 45)
                {
                    float _delTime = 0;
                    // This looks ahead at most nine entries, up to the end of the log. If there is
                    // no match, _delTime stays 0 and the cleanup fires at once.
                    for (int j = 1; j < 10 && i + j < _json["raw"]["game_log"].Count; j++)
                    {
                        if(_json["raw"]["game_log"][i+j]["event_type"].n == (int)_event.data["event_type"].n+1
                            || _json["raw"]["game_log"][i + j]["event_type"].n == (int)_event.data["event_type"].n + 2)
                        {
                            _delTime = _json["raw"]["game_log"][i + j]["timestamp"].n-_currTimestamp;
                            break;
                        }
                    }
                    var _delTimeObj = CommonManagerAPI.Invoke(new Callback(()=> {
                        Transform recoverSoundParent = WolfKillMain.Instance.recoverSoundParent;
                        foreach (Transform child in recoverSoundParent)
                        {
                            // Children named "RecoverObj" are timers like this one, so they are
                            // kept and only the sounds are destroyed.
                            if (child.name != "RecoverObj")
                            {
                                Destroy(child.gameObject);
                            }
                        }
                    }), _delTime / 1000);
                    _delTimeObj.name = "RecoverObj";
                    // Parented under the sound container so that QuitRecover and RecoverStatusInit
                    // destroy pending timers along with the sounds.
                    _delTimeObj.transform.SetParent(WolfKillMain.Instance.recoverSoundParent);

                }
            }

            // The next iteration measures from entry i + 1. After the last entry this value is 0.
            _currTimestamp = timestamp;

            Debuger.Log(_time / 1000 + "            " + timestamp + "          ");
            float _passTime = 0.0f;
            // A gap longer than one second is waited in one-second steps so the flags can be
            // checked each second, which rounds it up. A 3500 ms gap takes four ticks (_passTime
            // 0, 1, 2, 3 are each below 3.5), so it lasts 4 seconds.
            if (_time / 1000 > 1.0f)
            {
                while (_passTime < _time / 1000)
                {
                    //当前进度到达指定天数时间轴
                    yield return new WaitForSeconds(1f);
                    _passTime++;
                    // Day jump. This clears the board and replays, from the start of the log, only
                    // the listed state-setting event types, whatever the view. It stops at the
                    // target day's start and sets i = j - 1, so the outer i++ replays that
                    // day-start entry next. If the target day is never reached, mPassDay stays set
                    // and the search runs again on the next tick.
                    if(mPassDay)
                    {
                        RecoverStatusInit();
                        float _currDay = 0.0f;
                        for (int j = 0; j < _json["raw"]["game_log"].Count; j++)
                        {
                            SocketIOEvent _socketEvent2 = new SocketIOEvent("data",
                            _json["raw"]["game_log"][j]);
                            int _event2 = (int)_socketEvent2.data["event_type"].n;
                            bool _t = true;
                            switch (_event2)
                            {
                                case 2:
                                    break;
                                case 8:
                                    break;
                                case 11:
                                    break;
                                case 13:
                                    break;
                                case 19:
                                    break;
                                case 22:
                                    break;
                                case 28:
                                    break;
                                case 32:
                                    break;
                                case 42:
                                    break;
                                case 53:
                                    break;
                                case 56:
                                    break;
                                case 58:
                                    break;
                                case 62:
                                    break;
                                default:
                                    _t = false;
                                    break;
                            }
                            if (_t)
                            {
                                if (_socketEvent2.data["public"] != null)
                                {
                                    WolfKillSocket.Instance.EventCallBack(_socketEvent2);
                                }
                                else
                                {
                                    WolfKillSocket.Instance.MessageCallBack(_socketEvent2);
                                }
                            }
                            if (_socketEvent2.data["event_type"].n == 3)
                            {
                                _currDay++;
                                if (_currDay == mCurrentEventDay)
                                {
                                    i = j - 1;
                                    break;
                                }
                            }
                        }
                        if (_currDay == mCurrentEventDay)
                        {
                            // For a jump to day 3 this sets currentStaus to 6 and lowers
                            // mCurrentEventDay to 2, which the replayed day-start entry brings
                            // back to 3.
                            KillGameRoomUIManager.Instance.currentStaus = mCurrentEventDay * 2;
                            // The gap after the day-start entry (i + 1, always in the log) is measured
                            // from that entry.
                            _currTimestamp = _json["raw"]["game_log"][i + 1]["timestamp"].n;
                            Debuger.Log(_currTimestamp);
                            mPassDay = false;
                            mCurrentEventDay--;
                            isCanPassPlayerSound = false;
                            mPassElectPlayerSound = false;
                            mPassLynchPlayerSound = false;
                            break;
                        }
                    }
                    // Speech jump during a long gap. It finds the entry that starts the search,
                    // which is the (day − 1)-th event 15 or index 0 if there is none. From there
                    // it looks for the first speech entry of the open window's type whose player
                    // matches, and moves i so that entry plays next. If nothing matches, the wait
                    // still ends and playback moves on to the next entry.
                    if (mPassPlayerSound)
                    {
                        int _playerIndex = int.Parse(mPassPlayerCallBack().ToString());

                        int _day = 0;
                        int _process = 0;
                        int _eventType = 0;
                        if (mPassElectPlayerSound && mPassLynchPlayerSound)
                        {
                            Debuger.LogError("上警发言、正常发言的开关均为开");
                        }
                        // If neither window flag is set, _eventType stays 0.
                        if (mPassElectPlayerSound)
                        {
                            _eventType = 29;
                        }
                        else if (mPassLynchPlayerSound)
                        {
                            _eventType = 35;
                        }
                        for (int j = 0; j < _json["raw"]["game_log"].Count; j++)
                        {
                            SocketIOEvent _socketEvent2 = new SocketIOEvent("data",
                                _json["raw"]["game_log"][j]);
                            if (_socketEvent2.data["event_type"].n == 15)
                            {
                                _day++;
                                if (_day == mCurrentEventDay - 1)
                                {
                                    _process = j;
                                    break;
                                }
                            }
                        }

                        for (int j = _process; j < _json["raw"]["game_log"].Count; j++)
                        {
                            SocketIOEvent _socketEvent2 = new SocketIOEvent("data",
                                _json["raw"]["game_log"][j]);
                            if (_socketEvent2.data["event_type"].n == _eventType)
                            {
                                if (_socketEvent2.data["player"].n == _playerIndex - 1)
                                {
                                    i = j - 1;
                                    // The gap after the chosen speech is measured from its own entry.
                                    _currTimestamp = _json["raw"]["game_log"][i + 1]["timestamp"].n;
                                    break;
                                }
                            }
                        }
                        mPassPlayerSound = false;
                        break;
                    }
                    // Holds the replay for as long as it is paused, checking once per second.
                    while (mIsStopRecover)
                    {
                        yield return new WaitForSeconds(1f);
                    }
                }
            }
            else
            {
                // For gaps of one second or less, a pending speech jump runs at once, without
                // waiting.
                if (mPassPlayerSound)
                {
                    int _playerIndex = int.Parse(mPassPlayerCallBack().ToString());

                    int _day = 0;
                    int _process = 0;
                    for (int j = 0; j < _json["raw"]["game_log"].Count; j++)
                    {
                        SocketIOEvent _socketEvent2 = new SocketIOEvent("data",
                            _json["raw"]["game_log"][j]);
                        if (_socketEvent2.data["event_type"].n == 15)
                        {
                            _day++;
                            // Unlike the long-gap branch, this one counts up to the current day
                            // itself; it searches for event 29 while the elect-speech window is
                            // open, and 35 otherwise.
                            if (_day == mCurrentEventDay)
                            {
                                _process = j;
                                break;
                            }
                        }
                    }

                    for (int j = _process; j < _json["raw"]["game_log"].Count; j++)
                    {
                        SocketIOEvent _socketEvent2 = new SocketIOEvent("data",
                            _json["raw"]["game_log"][j]);
                        if (_socketEvent2.data["event_type"].n == (mPassElectPlayerSound ? 29 : 35))
                        {
                            if (_socketEvent2.data["player"].n == _playerIndex - 1)
                            {
                                i = j - 1;
                                _currTimestamp = _json["raw"]["game_log"][i + 1]["timestamp"].n;
                                break;
                            }
                        }
                    }
                    mPassPlayerSound = false;
                }
                else
                {
                    // Waits the whole short gap in one step. The last entry has a gap of 0, so the
                    // coroutine then ends.
                    yield return new WaitForSeconds(_time / 1000);
                }
            }
        }
    }

    /// <summary>
    /// Downloads the image at the given URL and passes its texture to the callback, which stores it
    /// and shows it on the seat.
    /// </summary>
    IEnumerator LoadHeader(string header, Callback<Texture2D> _call)
    {
        WWW _www = new WWW(header);
        yield return _www;
        _call(_www.texture);
    }

    /// <summary>
    /// Writes the player names in seat order, Player_1 through Player_count, from saveUserInfor,
    /// then swaps the hall UI for the room.
    /// </summary>
    void LoadPlayerInfor(JSONObject _json, int _count)
    {
        //加载玩家信息
        Transform _playerInforTran = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor");
        for (int i = 0; i < _count; i++)
        {
            //设置玩家昵称
            Transform _playerTran = _playerInforTran.FindChild("Player_" + (i + 1));
            _playerTran.FindChild("Name").GetComponent<Text>().text = KillGameRoomUIManager.Instance.saveUserInfor[i].user.username;
        }
        //加载结束
        KillGameRoomUIManager.Instance.canvas.FindChild("HallUI").gameObject.SetActive(false);
        KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor").gameObject.SetActive(true);
        // Started by name so that QuitRecover can stop it with StopCoroutine("StartRecoverGame").
        StartCoroutine("StartRecoverGame", _json);
    }

    /// <summary>
    /// Ends a replay. It hides the background music speaker, stops the coroutine, clears isRecover
    /// on the socket, and destroys every playing sound and pending cleanup timer.
    /// </summary>
    public void QuitRecover()
    {
        Transform _bgTran = GameObject.Find("SoundManager").transform.FindChild("BGMusicSpeaker");
        _bgTran.gameObject.SetActive(false);
        StopCoroutine("StartRecoverGame");
        WolfKillSocket.Instance.isRecover = false;
        foreach (Transform child in WolfKillMain.Instance.recoverSoundParent)
        {
            Destroy(child.gameObject);
        }
    }

    private void OnClickChangeDay(GameObject _obj)
    {
        Debuger.Log(_obj.name);
        // Hides the picker and copies the chosen day's label to the day switch.
        _obj.transform.parent.gameObject.SetActive(false);
        recoverBtnArray[2].FindChild("Text").GetComponent<Text>().text = _obj.transform.FindChild("Text").GetComponent<Text>().text;
        mPassDay = true;
        // The jump happens only at the next one-second tick of a gap longer than one second, not
        // right away.
        mCurrentEventDay = int.Parse(_obj.name.Split('_')[1]);
    }

    /// <summary>
    /// Returns the board to a blank state before a replay or a day jump. It switches the day/night
    /// display, destroys sounds and pending timers, destroys every message entry under the content
    /// rows, and revives each seat by making its border clickable and hiding its death icon.
    /// </summary>
    private void RecoverStatusInit()
    {
        Transform _playerParent = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/PlayerInfor");
        KillGameRoomUIManager.Instance.DayAndNightSwitch(false);
        Transform _messageInforPar = KillGameRoomUIManager.Instance.canvas.FindChild("AllRoomInfor/MessageInfor/Scroll View/Viewport/Content");
        Transform _lastNoteTran = WolfKillMain.Instance.recoverSoundParent;
        foreach (Transform _tran in _lastNoteTran)
        {
            Destroy(_tran.gameObject);
        }
        foreach (Transform _tran in _messageInforPar)
        {
            foreach (Transform _tran02 in _tran)
            {
                Destroy(_tran02.gameObject);
            }
        }

        foreach (Transform _obj in _playerParent)
        {
            if (_obj.name.Contains("Player_"))
            {
                _obj.FindChild("PlayerBorder").GetComponent<Button>().interactable = true;
                _obj.FindChild("DieIcon").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Accepts a seat click only while a speech window is open. It stops the sounds that are
    /// playing and stores the seat number for the replay loop, which performs the jump on its next
    /// check.
    /// </summary>
    public void OnClickPlayerRecover(int _index)
    {
        if(!isCanPassPlayerSound)
        {
            return;
        }
        Debuger.Log("查看" + _index + "的语音");
        Transform _noteTran = WolfKillMain.Instance.recoverSoundParent;
        foreach (Transform _sound in _noteTran)
        {
            Destroy(_sound.gameObject);
        }
        mPassPlayerCallBack = () =>
        {
            return _index;
        };
        mPassPlayerSound = true;
    }
}
