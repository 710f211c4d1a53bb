/*
 * Runs the in-room screen of a werewolf-style game on one Unity canvas. Start wires the room
 * buttons once, and public methods called from socket events keep the seat list saveUserInfor in
 * step with the Player_N transforms; seat index i always maps to Player_(i+1). The per-role
 * prompts (hunter, witch, sheriff election, badge, speaking direction, card) either send a choice
 * through WolfKillSocket.SendRequest with a key from WolfKillMain.requestDis, or set
 * WolfKillMain.mCurrRequestName and raise the click mask instead of sending. Coroutines drive the
 * countdown, the sound queue, seat rotation and the identity deal animation, and most UI is found
 * again by child path on every call.
 */
using System.Collections.Generic;
using System;
using LitJson;
using SocketIO;
using System.Collections;
using System.Linq;
using Completion;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single-scene MonoBehaviour reached through the static Instance, which Awake assigns; whichever
/// instance wakes last is the one other scripts see.
/// </summary>
public class KillGameRoomUIManager : MonoBehaviour
{
    public GameButtonStaus mCurrGameButtonStaus = GameButtonStaus.None;

    /// <summary>
    /// States handled by SetGameButtonStaus: None re-enables the button, Using and Chose both move
    /// the shared Effect over the button but play different animator states, and Used disables the
    /// button.
    /// </summary>
    public enum GameButtonStaus
    {
        None,
        Using,
        Chose,
        Used
    }

    /// <summary>
    /// Values are fixed explicitly (ElectUp 0, ElectDown 1, ElectSucced 2, ElectFaild 3, None 4),
    /// so the numeric value of None sorts after the four outcomes; VoteStyle compares against these
    /// members only.
    /// </summary>
    public enum ElectStyle
    {
        None = 4,
        ElectUp = 0,
        ElectDown,
        ElectSucced,
        ElectFaild,
    }

    /// <summary>
    /// Assigned in Awake, so it can be read safely from other components' Start or later.
    /// </summary>
    public static KillGameRoomUIManager Instance;

    public Button leavelRoomBtn;
    public Button readyBtn;
    public Button unReadyBtn;
    public Button startBtn;
    public Button returnMainBtn;

    public Button invitedFriends;
    public Button reportBtn;
    public Button reportCancle;
    public Button reportTrue;

    public Button speechRollBtn;

    public Button passSpeechRollBtn;
    public Transform canvas;

    public Transform wolfKillTrans;
    /// <summary>
    /// JSON numbers holding the seat indices of the wolf team; WolfVictimChange matches a wolf's
    /// seat index against .n here and uses the position found to pick the wolfKillIcon entry, so
    /// both lists must be in the same order.
    /// </summary>
    public List<JSONObject> wolfPartner = new List<JSONObject>();

    /// <summary>
    /// One marker per wolf partner; WolfVictimChange reparents a marker onto a target seat and
    /// later returns all of them under wolfKillTrans.
    /// </summary>
    public Image[] wolfKillIcon;

    /// <summary>
    /// Game status from the server's room data. WitchUseSave treats 1 as the only night on which
    /// the witch may save herself, and DayAndNightSwitch shows day currentStaus / 2 + 1, so status
    /// 1 reads day 1 and status 3 reads day 2.
    /// </summary>
    public int currentStaus = 0;

    /// <summary>
    /// Reset in Start and set to true when returnMainBtn is pressed.
    /// </summary>
    public bool isReturnMain = false;

    //临时存储房间的ID用的
    public List<JSONObject> currentRoomID;

    //保存player头像
    public List<UserInforResult> saveUserInfor;

    /// <summary>
    /// Index 0 is the day background and index 1 the night background, as chosen in
    /// DayAndNightSwitch.
    /// </summary>
    public Texture2D[] roomBG;

    public Button sendChatMessageBtn;
    public InputField chatContent;

    int mCurrentLoadCount = 0;

    /// <summary>
    /// Set to true by both leave paths of leavelRoomBtn, before the server is told or the UI is
    /// torn down.
    /// </summary>
    public bool isOnClickLeave = false;

    /// <summary>
    /// Compared with the "winner" number in GameOver; equality shows the win screen, anything else
    /// the lose screen.
    /// </summary>
    public int myCamp = 0;

    /// <summary>
    /// Stays -1 until Switch_Seat(int) first runs; after that it holds the zero-based seat last
    /// moved to, so the next local move starts there instead of searching saveUserInfor.
    /// </summary>
    int mCurrPlayerPos = -1;

    /// <summary>
    /// One-based seat number that RoateRoomPos last rotated to; rotation distances are measured
    /// from it, starting at 6.
    /// </summary>
    int mCurrRoatingPos = 6;
    /// <summary>
    /// Online friends with no room, rebuilt by the friend-list callback in GetInvitedFirends and
    /// read by LoadInivitedPanel to build the rows.
    /// </summary>
    List<UserInforResult> mCurrentCanInvitedLis = new List<UserInforResult>();
    /// <summary>
    /// User ids, as strings, ticked in the invite panel; rows add or remove their id, the invite
    /// button sends one request per entry, and LoadInivitedPanel clears it each time the panel
    /// opens.
    /// </summary>
    List<string> mCurrIniviteLis = new List<string>();

    private void Awake()
    {
        // Set before any Start runs, so listeners and other scripts can use Instance from their
        // own Start onward.
        Instance = this;
    }


    /// <summary>
    /// Each listener below is added exactly once per component lifetime, which is why these buttons
    /// never need RemoveAllListeners.
    /// </summary>
    void Start()
    {
        isReturnMain = false;


        #region 发言轮排
        //发言轮排
        speechRollBtn.onClick.AddListener(() =>
        {
            // Asks the socket layer to join the speaking queue; the queue that comes back is shown
            // by PlayerJoinRoll.
            WolfKillSocket.Instance.JoinSpeechRolling();

        });
        #endregion

        #region 离开房间
        //离开房间
        leavelRoomBtn.onClick.AddListener(() =>
        {
            //如果是新手引导则不触发
            if (NewGuide.Instance.isGuide)
            {
                return;
            }

            // Two exits: a live room goes through the socket and reloads the room list, while
            // recover (replay) mode only resets the UI and hands off to RecoverGame.QuitRecover.
            if (!WolfKillSocket.Instance.isRecover)
            {
                // The socket component is fetched now so the delayed lambda below can close it
                // after the server has been told and the room UI reset.
                SocketIOComponent _ws = GameObject.Find("SocketIO").GetComponent<SocketIOComponent>();
                isOnClickLeave = true;
                // Order matters: the server is told first, then LeaveRoomMyself puts the hall back
                // and the chat channel is left, before the socket is closed in the delayed step.
                WolfKillSocket.Instance.LevelCall();
                LeaveRoomMyself();
                AMDChatManager.Instance.LeaveChannel();
                //返回房间界面
                Callback<string> _call = KillGameMainUI.Instance.SetRoomInfor;
                // The old room rows are destroyed here so the refreshed list does not stack on top
                // of them.
                foreach (Transform t in KillGameMainUI.Instance.currRoomLisTrans)
                {
                    Destroy(t.gameObject);
                }
                // After 0.1 s the socket is closed and page "1" of the list that is on show is
                // requested: nineRoom asks with "2", tenRoom with "3", TwelveRoom with "1". If
                // currRoomLisTrans matches none of these, no list request is made.
                CommonManagerAPI.Invoke(() =>
                {
                    _ws.Close();
                    if (KillGameMainUI.Instance.currRoomLisTrans == KillGameMainUI.Instance.nineRoom)
                    {
                        PostToSevers.Instance.GetGameRoomList("2", "1", _call);
                    }
                    if (KillGameMainUI.Instance.currRoomLisTrans == KillGameMainUI.Instance.tenRoom)
                    {
                        PostToSevers.Instance.GetGameRoomList("3", "1", _call);
                    }
                    if (KillGameMainUI.Instance.currRoomLisTrans == KillGameMainUI.Instance.TwelveRoom)
                    {
                        PostToSevers.Instance.GetGameRoomList("1", "1", _call);
                    }
                }, 0.1f);
            }
            else
            {
                // Recover mode closes no socket and requests no room list; only the flag, the hall
                // UI and RecoverGame are touched.
                isOnClickLeave = true;
                LeaveRoomMyself();
                RecoverGame.Instance.QuitRecover();
            }

        });
        #endregion

        #region 开始游戏
        //点击开始游戏按钮
        startBtn.onClick.AddListener(() =>
        {

            //教程
            if (!NewGuide.Instance.isGuide)
            {
                // Outside the new-player guide the owner's start button sends the same ReadyCall
                // as the ready button; in the guide it is moved under readyBtn's parent and the
                // guide advances.
                WolfKillSocket.Instance.ReadyCall();
            }
            else
            {
                Debuger.Log("dddd");
                startBtn.transform.SetParent(readyBtn.transform.parent);
                NewGuide.Instance.NextGuideProcess();
            }


        });
        #endregion

        #region 点击准备按钮
        //点击准备按钮
        readyBtn.onClick.AddListener(() =>
         {
             // Outside the guide, the own seat's ready icon is shown first, then the server is
             // told, then the button swaps to unready; in the guide the click does nothing.
             if (!NewGuide.Instance.isGuide)
             {
                 ReadyUI(true);
                 WolfKillSocket.Instance.ReadyCall();

                 unReadyBtn.gameObject.SetActive(true);
                 readyBtn.gameObject.SetActive(false);
             }
             else
             {
             }

         });
        #endregion

        #region 点击取消准备按钮
        //点击取消准备按钮
        unReadyBtn.onClick.AddListener(() =>
        {
            // Mirror of the ready button: hides the own ready icon, tells the server, and swaps
            // the buttons back.
            ReadyUI(false);
            WolfKillSocket.Instance.UnReadyCall();
            unReadyBtn.gameObject.SetActive(false);
            readyBtn.gameObject.SetActive(true);
        });
        #endregion

        #region 返回到主界面
        // Switches to the hall's main tab without leaving the room: unlike leavelRoomBtn it sends
        // no leave call and closes no socket, and it hides the hall's StartGame content. It is
        // ignored in guide mode.
        returnMainBtn.onClick.AddListener(() =>
        {
            //如果是新手引导则不触发
            if (NewGuide.Instance.isGuide)
            {
                return;
            }

            Transform _prefabs = canvas.FindChild("AllRoomInfor");
            Transform _hallUI = canvas.FindChild("HallUI");
            _hallUI.gameObject.SetActive(true);
            isReturnMain = true;
            // Direction 1 slides the room panel the same way LeaveRoomMyself does; EnterRoom
            // slides it back with -1.
            KillGameOnClick.Instance.MoveSecondUI(_prefabs, 1);
            KillGameOnClick.Instance.OnClickMainUI(KillGameOnClick.Instance.mainBtnUI[4].gameObject);

            _hallUI.FindChild("Content/StartGame").gameObject.SetActive(false);
        });
        #endregion

        #region 发送消息
        // Before the game starts text goes to room chat, during the game to game chat; the input
        // is cleared in both cases, and empty text is sent as it is.
        sendChatMessageBtn.onClick.AddListener(() =>
        {
            if (!WolfKillMain.Instance.isStartGame)
            {
                WolfKillSocket.Instance.ChatInRoom(chatContent.text);
            }
            else
            {
                WolfKillSocket.Instance.SendChatInfor(chatContent.text);
            }
            chatContent.text = string.Empty;
        });
        #endregion

        invitedFriends.onClick.AddListener(() =>
        {
            //走正常逻辑流程
            GetInvitedFirends();
        });
    }

    #region 玩家信息界面
    /// <summary>
    /// Clears the Outline on every seat border, moves the click mask to the last sibling so it
    /// draws over all seats, then shows or hides it. PlayerHighLightInGameChose later lifts single
    /// seats above this mask.
    /// </summary>
    public void ClickGameBtnUI(bool _true)
    {
        Transform _mask = canvas.FindChild("AllRoomInfor/PlayerInfor/OnClickMask");
        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        foreach (Transform t in _players)
        {
            if (t.name.Contains("Player_"))
            {
                t.FindChild("PlayerBorder").GetComponent<Outline>().enabled = false;
            }
        }
        _mask.SetAsLastSibling();
        _mask.gameObject.SetActive(_true);
    }

    /// <summary>
    /// Returns the one-based seat number of a user id, e.g. an id stored at saveUserInfor[2] gives
    /// 3. An unknown id gives 0 because FindIndex returns -1, and a non-numeric id throws in
    /// int.Parse.
    /// </summary>
    public int GetChatIndex(string _id)
    {
        int _index = saveUserInfor.FindIndex(user => user.user.id == int.Parse(_id));
        return _index + 1;
    }
    #endregion

    #region 游戏技能
    /// <summary>
    /// Opens the Hunter prompt. Kill raises the seat mask and, outside the guide, sets
    /// mCurrRequestName to "Gan" instead of sending; False sends "Gan" with target -1 outside the
    /// guide and does nothing in it.
    /// </summary>
    public void HunterKill()
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameUI/Hunter");
        _prefabs.gameObject.SetActive(true);
        // Listeners are cleared before adding because the same prefab buttons are reused on every
        // call; without this one click would fire every earlier handler.
        _prefabs.FindChild("Kill").GetComponent<Button>().onClick.RemoveAllListeners();
        _prefabs.FindChild("Kill").GetComponent<Button>().onClick.AddListener(() =>
        {
            ClickGameBtnUI(true);
            _prefabs.gameObject.SetActive(false);
            if (!NewGuide.Instance.isGuide)
            {
                WolfKillMain.Instance.mCurrRequestName = "Gan";
            }
            else
            {
                NewGuide.Instance.NextGuideProcess();
            }
        });

        _prefabs.FindChild("False").GetComponent<Button>().onClick.RemoveAllListeners();
        _prefabs.FindChild("False").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!NewGuide.Instance.isGuide)
            {
                _prefabs.gameObject.SetActive(false);
                WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["Gan"], -1);
            }
        });
    }
    /// <summary>
    /// _saveIndex is the one-based seat killed tonight, 0 meaning nobody. Going by the prompt
    /// texts, _save true means the antidote is gone and _kill true means the poison is gone. The
    /// four if blocks cover the four combinations, so exactly one of them runs.
    /// </summary>
    public void WitchUseSave(int _saveIndex, bool _save, bool _kill)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameUI/Witch");
        _prefabs.gameObject.SetActive(true);
        // The four buttons share one prefab; all are hidden first so each case only turns on and
        // places the ones it needs.
        Button _killBtn = _prefabs.FindChild("Kill").GetComponent<Button>();
        Button _saveBtn = _prefabs.FindChild("Save").GetComponent<Button>();
        Button _confirmBtn = _prefabs.FindChild("Confirm").GetComponent<Button>();
        Button _falseBtn = _prefabs.FindChild("False").GetComponent<Button>();

        //统一预制，全部关闭
        _killBtn.gameObject.SetActive(false);
        _saveBtn.gameObject.SetActive(false);
        _confirmBtn.gameObject.SetActive(false);
        _falseBtn.gameObject.SetActive(false);

        Text _electText = _prefabs.FindChild("Border_Par/Elect_Tex").GetComponent<Text>();

        bool _currSelf = BoolIndexInMyself(_saveIndex);
        // Self-rescue is blocked when the status is not 1 and the victim is the witch herself.
        // Example: status 3, witch at seat 4 and _saveIndex 4 makes this false, so the prompt only
        // offers poison or pass.
        bool _witchSelfSave = true;
        //非首夜且自己被刀则无法自救
        if (currentStaus != 1 && _currSelf)
        {
            _witchSelfSave = false;
        }

        if (!_save && !_kill)
        {
            if (!_witchSelfSave)
            {
                _electText.text = "你已经中刀,且无法自救";
                // Both potions left but no self-save: only Kill and False show, with Kill on the
                // left.
                _killBtn.gameObject.SetActive(true);
                _falseBtn.gameObject.SetActive(true);
                _killBtn.transform.localPosition = new Vector3(-100, -136, 0);
                _falseBtn.transform.localPosition = new Vector3(310, -136, 0);

            }
            else
            {
                //有玩家被刀
                if (_saveIndex != 0)
                {
                    // Someone else is down: all three of Save, False and Kill show, from left to
                    // right at x -100, 100 and 310.
                    _electText.text = _saveIndex + "号玩家倒牌";
                    _saveBtn.gameObject.SetActive(true);
                    _saveBtn.transform.localPosition = new Vector3(-100, -136, 0);
                    _killBtn.transform.localPosition = new Vector3(310, -136, 0);
                    _falseBtn.transform.localPosition = new Vector3(100, -136, 0);
                }
                else
                {
                    // Nobody is down: only poison or pass is offered; Save stays hidden.
                    _electText.text = "没有玩家倒牌.是否使用毒药";
                    _killBtn.transform.localPosition = new Vector3(-100, -136, 0);
                    _falseBtn.transform.localPosition = new Vector3(310, -136, 0);
                }
                _killBtn.gameObject.SetActive(true);
                _falseBtn.gameObject.SetActive(true);
            }

        }
        if (!_save && _kill)
        {
            if (!_witchSelfSave)
            {
                _electText.text = "你已经中刀,且无法自救";
                // Poison is gone and self-save is blocked, so only Confirm shows, and it just
                // closes the panel.
                _confirmBtn.gameObject.SetActive(true);
                _confirmBtn.transform.localPosition = new Vector3(100, -136, 0);
            }
            else
            {
                if (_saveIndex != 0)
                {
                    // Poison is gone but the antidote is usable: Save or pass.
                    _electText.text = _saveIndex + "号玩家倒牌";
                    _saveBtn.gameObject.SetActive(true);
                    _falseBtn.gameObject.SetActive(true);
                    _saveBtn.transform.localPosition = new Vector3(-100, -136, 0);
                    _falseBtn.transform.localPosition = new Vector3(310, -136, 0);
                }
                else
                {
                    _electText.text = "没有玩家倒牌";
                    _confirmBtn.transform.localPosition = new Vector3(100, -136, 0);
                    _confirmBtn.gameObject.SetActive(true);
                }
            }
        }
        if (_save && !_kill)
        {
            // Antidote gone: only poison or pass, whether or not someone is down.
            _electText.text = "没有解药,是否洒毒";
            _killBtn.gameObject.SetActive(true);
            _falseBtn.gameObject.SetActive(true);
            _killBtn.transform.localPosition = new Vector3(-100, -136, 0);
            _falseBtn.transform.localPosition = new Vector3(310, -136, 0);
        }
        if (_save && _kill)
        {
            // Both potions used: the panel just informs and Confirm closes it.
            _electText.text = "你已经没有药了";
            _confirmBtn.gameObject.SetActive(true);
            _confirmBtn.transform.localPosition = new Vector3(100, -136, 0);
        }
        #region 添加按钮监听
        // Cleared every call because the buttons are reused each night; the new lambdas capture
        // this call's _saveIndex.
        _saveBtn.onClick.RemoveAllListeners();
        _killBtn.onClick.RemoveAllListeners();
        _falseBtn.onClick.RemoveAllListeners();
        _confirmBtn.onClick.RemoveAllListeners();
        // Save sends {"kill": -1, "save": true} under the "Save" key and posts a system chat line
        // naming the saved seat.
        _saveBtn.onClick.AddListener(() =>
        {
            JSONObject _data = new JSONObject();
            _data.AddField("kill", -1);
            _data.AddField("save", true);
            ChatManager.Instance.ShowInfor("你救了" + _saveIndex + "号", "系统消息", string.Empty);
            WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["Save"], _data);
            _prefabs.gameObject.SetActive(false);
        });

        // Poison sends nothing yet: it raises the seat mask and sets mCurrRequestName to "Save",
        // so the poison target is picked through the same "Save" request name.
        _killBtn.onClick.AddListener(() =>
        {
            ClickGameBtnUI(true);
            WolfKillMain.Instance.mCurrRequestName = "Save";
            _prefabs.gameObject.SetActive(false);
        });

        // Pass sends {"kill": -1, "save": false} under the "Save" key.
        _falseBtn.onClick.AddListener(() =>
        {
            JSONObject _data = new JSONObject();
            _prefabs.gameObject.SetActive(false);
            _data.AddField("kill", -1);
            _data.AddField("save", false);
            WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["Save"], _data);
        });

        _confirmBtn.onClick.AddListener(() =>
        {
            _prefabs.gameObject.SetActive(false);
        });
        #endregion
    }

    #region 设置警长
    /// <summary>
    /// Shows or hides the sheriff-election prompt. Show adds listeners and hide removes them; each
    /// handler sends 1 (run) or -1 (not run) under "Elect_Up" and then calls ElectUp(false) itself.
    /// In guide mode only the yes button works and it advances the guide.
    /// </summary>
    public void ElectUp(bool _objActivity)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameUI/ElectUpPrefabs");
        Button _trueBtn = _prefabs.FindChild("ElectUp_True").GetComponent<Button>();
        Button _falseBtn = _prefabs.FindChild("ElectUp_False").GetComponent<Button>();
        if (_objActivity)
        {
            _prefabs.gameObject.SetActive(true);
            if (!NewGuide.Instance.isGuide)
            {
                _trueBtn.onClick.AddListener(() =>
                {
                    WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["Elect_Up"], 1);
                    ElectUp(false);
                });

                _falseBtn.onClick.AddListener(() =>
                {
                    WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["Elect_Up"], -1);
                    ElectUp(false);
                });
            }
            else
            {
                _trueBtn.onClick.AddListener(() =>
                {
                    ElectUp(false);
                    NewGuide.Instance.NextGuideProcess();
                });

            }
        }
        else
        {
            _trueBtn.onClick.RemoveAllListeners();
            _falseBtn.onClick.RemoveAllListeners();
            _prefabs.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 示爱或者表明使用徽章
    /// <summary>
    /// Shows or hides the card prompt. Outside the guide God_CardTrans sends 200, Wolf_CardTrans
    /// sends 201 and False sends -1 under "UseCard"; in guide mode the exit button is hidden and
    /// the choices call NewGuide.ChoseCard with 4 or 2. Like ElectUp, listeners are removed only on
    /// the hide path.
    /// </summary>
    public void UseCard(bool _objActivity)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/UseCardPrefabs");
        Button _trueBtn = _prefabs.FindChild("God_CardTrans").GetComponent<Button>();
        Button _falseBtn = _prefabs.FindChild("Wolf_CardTrans").GetComponent<Button>();
        Button _exitbtn = _prefabs.FindChild("False").GetComponent<Button>();
        if (!NewGuide.Instance.isGuide)
        {
            if (_objActivity)
            {
                _exitbtn.gameObject.SetActive(true);
                _prefabs.gameObject.SetActive(true);
                _trueBtn.onClick.AddListener(() =>
                {
                    Debuger.Log(WolfKillMain.Instance.requestDis["UseCard"]);
                    WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["UseCard"], 200);
                    UseCard(false);

                });

                _falseBtn.onClick.AddListener(() =>
                {
                    WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["UseCard"], 201);
                    UseCard(false);


                });
                _exitbtn.onClick.AddListener(() =>
                {
                    WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["UseCard"], -1);
                    UseCard(false);
                });
            }
            else
            {
                _trueBtn.onClick.RemoveAllListeners();
                _falseBtn.onClick.RemoveAllListeners();
                _exitbtn.onClick.RemoveAllListeners();
                _prefabs.gameObject.SetActive(false);
            }

        }
        else
        {
            _exitbtn.gameObject.SetActive(false);

            if (_objActivity)
            {
                _prefabs.gameObject.SetActive(true);
                _trueBtn.onClick.AddListener(() =>
                {
                    NewGuide.Instance.ChoseCard(4);
                    UseCard(false);
                });

                _falseBtn.onClick.AddListener(() =>
                {
                    NewGuide.Instance.ChoseCard(2);
                    UseCard(false);
                });
                _exitbtn.onClick.AddListener(() =>
                {
                    UseCard(false);
                });
            }
            else
            {
                _trueBtn.onClick.RemoveAllListeners();
                _falseBtn.onClick.RemoveAllListeners();
                _exitbtn.onClick.RemoveAllListeners();
                _prefabs.gameObject.SetActive(false);
            }
        }


    }
    #endregion

    #region 当玩家死亡时进入到玩家死亡的UI界面
    /// <summary>
    /// _ID is a zero-based seat index. The panels change only for the own seat or when _isActivity
    /// is true: the death panel shows when _isActivity is false and the game buttons when it is
    /// true. Example: own seat with false shows the death panel and hides the game buttons.
    /// </summary>
    public void PlayerDieUIChange(bool _isActivity, int _ID)
    {
        if (saveUserInfor[_ID].user.id == KillGameMainUI.Instance.userInfor.user.id || _isActivity)
        {
            canvas.FindChild("AllRoomInfor/GameUI/PlayerDie").gameObject.SetActive(!_isActivity);
            Transform _gameBtn = canvas.FindChild("AllRoomInfor/GameBtn");
            _gameBtn.SetActive(_isActivity);
        }
    }
    #endregion

    #region 判断警长是否存在，是否需要转交警长
    /// <summary>
    /// Shows or hides the badge-transfer prompt. Transfer routes the click through
    /// WolfKillMain.OnClickOnGameBtn, sets mCurrRequestName to "BadgeTrans" and raises the seat
    /// mask; keep sends "BadgeTrans" with -1 straight away.
    /// </summary>
    public void BadgeTrans(bool _isActivity)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameUI/BadgeTransPrefabs");
        Button _trueBtn = _prefabs.FindChild("BadgeTrans").GetComponent<Button>();
        Button _falseBtn = _prefabs.FindChild("DontTrans").GetComponent<Button>();
        if (_isActivity)
        {
            _prefabs.gameObject.SetActive(true);
            _trueBtn.onClick.AddListener(() =>
            {
                WolfKillMain.Instance.OnClickOnGameBtn(_trueBtn.gameObject);
                WolfKillMain.Instance.mCurrRequestName = "BadgeTrans";
                ClickGameBtnUI(true);
                BadgeTrans(false);
            });

            _falseBtn.onClick.AddListener(() =>
            {
                WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["BadgeTrans"], -1);
                BadgeTrans(false);
            });
        }
        else
        {
            _trueBtn.onClick.RemoveAllListeners();
            _falseBtn.onClick.RemoveAllListeners();
            _prefabs.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 警长选择发言方向
    /// <summary>
    /// _speakUiDir decides which arrows stay on the policeman bar: 0 keeps both, 2 only Left, any
    /// other value only Right. This runs on hide calls too, so the button handlers pass 2 or 1 to
    /// leave the chosen arrow visible.
    /// </summary>
    public void SpeakDir(bool _isActivity, int _speakUiDir)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameUI/SpeakDirectionPrefabs");
        Button _leftClockwiseBtn = _prefabs.FindChild("Left").GetComponent<Button>();
        Button _rightClockwiseBtn = _prefabs.FindChild("Right").GetComponent<Button>();


        Transform _opreaPolicemanBtnUI = canvas.FindChild("AllRoomInfor/GameOperaUI/PolicemanBtn");
        Debuger.Log(_speakUiDir);
        if (_speakUiDir == 0)
        {
            _opreaPolicemanBtnUI.FindChild("Right").gameObject.SetActive(true);
            _opreaPolicemanBtnUI.FindChild("Left").gameObject.SetActive(true);
        }
        else if (_speakUiDir == 2)
        {
            _opreaPolicemanBtnUI.FindChild("Left").gameObject.SetActive(true);
            _opreaPolicemanBtnUI.FindChild("Right").gameObject.SetActive(false);
        }
        else
        {
            _opreaPolicemanBtnUI.FindChild("Left").gameObject.SetActive(false);
            _opreaPolicemanBtnUI.FindChild("Right").gameObject.SetActive(true);
        }

        if (_isActivity)
        {
            _prefabs.gameObject.SetActive(true);
            _leftClockwiseBtn.onClick.RemoveAllListeners();
            _rightClockwiseBtn.onClick.RemoveAllListeners();
            _leftClockwiseBtn.onClick.AddListener(() =>
            {
                // Left sends -1 under "SpeakDir", Right sends 1; each then hides the prompt
                // through SpeakDir(false, ...).
                WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["SpeakDir"], -1);
                SpeakDir(false, 2);
            });

            _rightClockwiseBtn.onClick.AddListener(() =>
            {
                WolfKillSocket.Instance.SendRequest(5, WolfKillMain.Instance.requestDis["SpeakDir"], 1);
                SpeakDir(false, 1);
            });
        }
        else
        {
            _prefabs.gameObject.SetActive(false);
        }
    }
    #endregion
    #endregion


    #region 玩家选择点亮
    /// <summary>
    /// _player is a child of the seat, so its parent is moved. Later siblings draw on top, so true
    /// puts the seat just after the click mask (above it) and false just before it (below it).
    /// </summary>
    public void PlayerHighLightInGameChose(bool _true, Transform _player)
    {
        Transform _mask = canvas.FindChild("AllRoomInfor/PlayerInfor/OnClickMask");
        if (_true)
        {
            _player.parent.SetSiblingIndex(_mask.GetSiblingIndex() + 1);
        }
        else
        {
            _player.parent.SetSiblingIndex(_mask.GetSiblingIndex() - 1);
        }
    }
    #endregion

    #region 玩家死亡
    /// <summary>
    /// _index is one-based. The seat is always marked dead and made unclickable. In guide mode a
    /// confirmed death always opens the death panel; otherwise it opens only when the dead seat is
    /// the local user.
    /// </summary>
    public void PlayerDeathUI(int _index, bool _comfirmDeath)
    {
        Transform _player = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + _index);
        Debuger.Log(_index);
        _player.FindChild("PlayerBorder").GetComponent<Button>().interactable = false;
        _player.FindChild("DieIcon").gameObject.SetActive(true);
        if (NewGuide.Instance.isGuide)
        {
            if (_comfirmDeath)
            {
                canvas.FindChild("AllRoomInfor/GameUI/PlayerDie").gameObject.SetActive(true);
                Transform _gameBtn = canvas.FindChild("AllRoomInfor/GameBtn");
                leavelRoomBtn.gameObject.SetActive(true);
                _gameBtn.SetActive(false);
            }
            // Guide mode stops here, so the own-seat check below is never used in guide mode.
            return;
        }
        if (_comfirmDeath && saveUserInfor[_index - 1].user.id == KillGameMainUI.Instance.userInfor.user.id)
        {
            canvas.FindChild("AllRoomInfor/GameUI/PlayerDie").gameObject.SetActive(true);
            Transform _gameBtn = canvas.FindChild("AllRoomInfor/GameBtn");
            leavelRoomBtn.gameObject.SetActive(true);
            _gameBtn.SetActive(false);
        }
    }
    #endregion

    #region 玩家开始发言
    /// <summary>
    /// -1 hides the horn. Otherwise the horn is placed on the speaker's headshot in world space,
    /// then nudged by (50, -40) in local space, so it sits beside the headshot.
    /// </summary>
    public void PlayerSpeakUI(int _index)
    {
        Transform _small = canvas.FindChild("AllRoomInfor/GameUI/Horn");
        if (_index == -1)
        {
            _small.gameObject.SetActive(false);
            return;
        }
        _small.gameObject.SetActive(true);
        Transform _headerShot = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + _index).FindChild("HeadShot");
        _small.position = _headerShot.position;
        _small.localPosition += new Vector3(50, -40, 0);
    }
    #endregion

    #region 游戏开始界面
    /// <summary>
    /// Used both to enter the game view (true) and to return to the room view (false). Each call
    /// clears per-game evaluations, vote rows and chat messages, then sets the panels for the
    /// chosen mode.
    /// </summary>
    public void StartGameUI(bool _isStartGame)
    {
        WolfKillMain.Instance.isStartGame = _isStartGame;
        Transform _prefabs = canvas.FindChild("AllRoomInfor");
        Transform _gameOperaUI = _prefabs.FindChild("GameOperaUI");
        Transform _roomActionBtn = _prefabs.FindChild("RoomActionBtn");
        Transform _leaveBtn = _prefabs.FindChild("Leave");
        Transform _players = _prefabs.FindChild("PlayerInfor");
        Transform _gameUI = _prefabs.FindChild("GameUI");
        Transform _gameBtn = _prefabs.FindChild("GameBtn");
        Transform _die = _prefabs.FindChild("GameUI/PlayerDie");
        Transform _unReady = _roomActionBtn.FindChild("UnReady");
        Transform _content = _prefabs.FindChild("MessageInfor/Scroll View/Viewport/Content");
        Transform _voteResultLis = _prefabs.FindChild("GameUI/VoteResult/ResultLis");
        Transform _sendContentTrans = _prefabs.FindChild("MessageInfor/SendContent");
        Transform _sendBtnTrans = _prefabs.FindChild("MessageInfor/SendBtn");
        Transform _recoverBtn = _prefabs.FindChild("RecoverBtn");
        // Evaluation text is per game, so it is wiped for every seat on either switch;
        // evaluateIdentity is not touched here.
        for (int i = 0; i < saveUserInfor.Count; i++)
        {
            saveUserInfor[i].user.evaluate = string.Empty;
        }
        foreach (Transform t in _voteResultLis)
        {
            Destroy(t.gameObject);
        }
        foreach (Transform t in _content)
        {
            foreach (Transform _message in t)
            {
                Destroy(_message.gameObject);
            }
        }

        //不是游戏开始
        if (!_isStartGame)
        {
            // Returning to the room moves voice chat from the game channel back to the room
            // channel (typeAndroomID).
            AMDChatManager.Instance.LeaveChannel();
            AMDChatManager.Instance.currentChannel = AMDChatManager.Instance.typeAndroomID;
            AMDChatManager.Instance.JoinChannel();


            DayAndNightSwitch(false);
            if (_unReady.gameObject.activeSelf)
            {
                // If the local user was readied, the buttons go back to Ready because ready states
                // do not carry over from a finished game.
                _roomActionBtn.FindChild("Ready").gameObject.SetActive(true);
                _unReady.gameObject.SetActive(false);
            }
        }
        //统一的设置界面参数
        foreach (Transform t in _players)
        {
            if (t.name.Contains("Player_"))
            {
                t.FindChild("Ready").gameObject.SetActive(false);
                t.FindChild("PlayerBorder").GetComponent<Button>().interactable = true;
                t.FindChild("DieIcon").gameObject.SetActive(false);
                // In recover mode identity badges are left as they are, so a replay can keep
                // showing roles.
                if (!WolfKillSocket.Instance.isRecover)
                {
                    t.FindChild("Identity").gameObject.SetActive(false);
                }

                if (!_isStartGame)
                {
                    t.FindChild("ElectBottm").gameObject.SetActive(false);
                    // Back in the room, a Ready icon whose sprite is "fangjian-06" (the sprite
                    // SetRoomPlayerInfor and OwnerChange give the owner's seat) is shown again,
                    // while every other ready icon stays hidden.
                    Sprite _s = t.FindChild("Ready").GetComponent<Image>().sprite;
                    if (_s != null)
                    {
                        string _spriteName = _s.name;
                        if (_spriteName == "fangjian-06")
                        {
                            t.FindChild("Ready").gameObject.SetActive(true);
                        }
                    }

                }
            }
        }

        if (!WolfKillSocket.Instance.isRecover)
        {
            _gameBtn.gameObject.SetActive(_isStartGame);
        }

        // -1 here means the local user has no seat in this room.
        int _myPlayerIndex = saveUserInfor.FindIndex(uid => uid.user.id == KillGameMainUI.Instance.userInfor.user.id);

        // Unseated users and replays keep the leave button and lose the chat input; the recover
        // button only shows in replays.
        if (WolfKillSocket.Instance.isRecover || _myPlayerIndex == -1)
        {
            _leaveBtn.gameObject.SetActive(true);
            _sendContentTrans.gameObject.SetActive(false);
            _sendBtnTrans.gameObject.SetActive(false);
            if (WolfKillSocket.Instance.isRecover)
            {
                _recoverBtn.gameObject.SetActive(true);
            }
            else
            {
                _recoverBtn.gameObject.SetActive(false);
            }

        }
        else
        {
            // Seated players can leave only outside a running game.
            _leaveBtn.gameObject.SetActive(!_isStartGame);
        }

        _gameOperaUI.gameObject.SetActive(_isStartGame);
        _roomActionBtn.gameObject.SetActive(!_isStartGame);
        _die.gameObject.SetActive(false);
        // Match mode never shows the ready or start buttons, even before the game starts.
        if (WolfKillSocket.Instance.isMatch)
        {
            _roomActionBtn.gameObject.SetActive(false);
        }
        _gameUI.gameObject.SetActive(_isStartGame);
        //聊天框和扬声器按钮互斥
        WolfKillMain.Instance.chatBtn.GetComponent<RecordManager>().enabled = !_isStartGame;
        sendChatMessageBtn.interactable = !_isStartGame;
    }
    #endregion

    #region 自己是否是玩家
    /// <summary>
    /// True only when the id equals the logged-in user's id.
    /// </summary>
    public bool BoolIDInMyself(int _id)
    {
        bool _bool = false;
        if (_id == KillGameMainUI.Instance.userInfor.user.id)
        {
            _bool = true;
        }
        else
        {
            _bool = false;
        }
        return _bool;
    }

    /// <summary>
    /// _index is one-based, so seat 3 reads saveUserInfor[2]; 0 means no seat and returns false
    /// without touching the list.
    /// </summary>
    public bool BoolIndexInMyself(int _index)
    {
        if (_index == 0)
        {
            return false;
        }
        bool _bool = false;
        if (saveUserInfor[_index - 1].user.id == KillGameMainUI.Instance.userInfor.user.id)
        {
            _bool = true;
        }
        else
        {
            _bool = false;
        }
        return _bool;
    }
    #endregion

    #region 旋转房间座位
    /// <summary>
    /// Turns the seat ring so _RoatePos (one-based) comes to where mCurrRoatingPos was, taking the
    /// shorter way round, and colours that seat's border red. _plyayerCount is the child count
    /// minus the click mask.
    /// </summary>
    public void RoateRoomPos(int _RoatePos)
    {
        int _dir = 0;
        Transform _playerPar = canvas.FindChild("AllRoomInfor/PlayerInfor");
        Image _roomMaster = _playerPar.FindChild("Player_" + _RoatePos).FindChild("PlayerBorder").GetComponent<Image>();
        _roomMaster.color = Color.red;

        // Example with 12 seats from seat 6: target 10 gives distance 4, below 6, so 4 steps with
        // _dir -1; target 1 gives 5 steps with _dir 1; target 12 gives 6, not below 6, so 12 - 6 =
        // 6 steps with _dir 1.
        int _between = Mathf.Abs(mCurrRoatingPos - _RoatePos);

        int _plyayerCount = _playerPar.childCount - 1;

        if (mCurrRoatingPos < _RoatePos)
        {
            if (_between >= _plyayerCount / 2)
            {
                _between = _plyayerCount - _between;
                Debuger.Log("顺时针        " + _between + "个位置");
                _dir = 1;
            }
            else
            {
                Debuger.Log("逆时针        " + _between + "个位置");
                _dir = -1;
            }
        }
        else if (_between <= _plyayerCount / 2)
        {
            Debuger.Log("顺时针        " + _between + "个位置");
            _dir = 1;
        }
        else
        {

            _between = _plyayerCount - _between;
            Debuger.Log("逆时针        " + _between + "个位置");
            _dir = -1;
        }

        StartCoroutine(RoatePosIE(_playerPar, _between, _dir));

        // The new position is stored before the coroutine finishes, so a second call during the
        // animation measures from the new seat.
        mCurrRoatingPos = _RoatePos;
    }
    #endregion

    #region 银狼警长
    /// <summary>
    /// Shows or hides the BullyChoseMaster prompt; its button routes through OnClickOnGameBtn, sets
    /// mCurrRequestName to "Chose" and closes the prompt, sending nothing itself.
    /// </summary>
    public void BullyChoseMaster(bool _activity)
    {
        Transform _trans = canvas.FindChild("AllRoomInfor/GameUI/BullyChoseMaster");
        _trans.gameObject.SetActive(_activity);
        Button _btn = _trans.FindChild("Chose").GetComponent<Button>();
        _btn.onClick.RemoveAllListeners();
        _btn.onClick.AddListener(() =>
        {
            WolfKillMain.Instance.OnClickOnGameBtn(_btn.gameObject);
            WolfKillMain.Instance.mCurrRequestName = "Chose";
            _trans.gameObject.SetActive(false);
        });
    }
    #endregion

    #region 排麦
    public void PlayerJoinRoll(SocketIOEvent e)
    {
        Debuger.Log("sss");
        // speech_queue holds user ids; each seated id is added as its one-based seat number and
        // ids without a seat are skipped. Example: a queue with the ids at indices 2 and 0 appends
        // "3号" then "1号".
        var _json = e.data["speech_queue"].list;
        string _prefix = "当前排麦队列有";
        for (int i = 0; i < _json.Count; i++)
        {
            int _index = saveUserInfor.FindIndex(u_id => (int)_json[i].n == u_id.user.id);
            if (_index != -1)
            {
                _prefix += (_index + 1) + "号";
            }
        }
        Debuger.Log("dddds");
        //提示
        MessagePanel(_prefix);
    }
    #endregion

    #region 开始计时
    /// <summary>
    /// Any running countdown is stopped first, which also sets the label to "0". The coroutine is
    /// started by name so StopCoroutine("TimeManager") can stop it, and the name form takes only
    /// one argument, hence the Hashtable.
    /// </summary>
    public void StartTimeManager(int _time, Callback _call = null)
    {
        StopTimeManager();
        Hashtable _hashtable = new Hashtable();
        _hashtable.Add("time", _time);
        _hashtable.Add("callback", _call);
        StartCoroutine("TimeManager", _hashtable);
    }

    /// <summary>
    /// A stopped countdown never reaches its callback.
    /// </summary>
    public void StopTimeManager()
    {
        Transform _timeObj = canvas.FindChild("AllRoomInfor/TimeManager/Text");
        Text _text = _timeObj.GetComponent<Text>();
        _text.text = "0";
        StopCoroutine("TimeManager");
    }

    IEnumerator TimeManager(Hashtable _hash)
    {
        int _time = (int)_hash["time"];
        Callback _call = _hash["callback"] as Callback;
        Transform _timeObj = canvas.FindChild("AllRoomInfor/TimeManager/Text");
        Text _text = _timeObj.GetComponent<Text>();
        int _gameTime = _time;
        // The counter drops before each one-second wait. Example: 3 shows 2, 1, 0 over three
        // seconds and then calls the callback. While RecoverGame.mIsStopRecover is set the
        // decrement is undone and the label left alone, so a paused replay freezes the clock.
        while (_gameTime > 0)
        {
            _gameTime--;
            yield return new WaitForSeconds(1);
            //复盘暂停时不计时
            if (RecoverGame.Instance.mIsStopRecover)
            {
                _gameTime++;
            }
            else
            {
                _text.text = _gameTime.ToString();
            }
        }
        if (_call != null)
        {
            _call();
        }
    }
    #endregion

    #region 玩家播放音效
    /// <summary>
    /// Plays sound ids one after another; each step first destroys whatever is under SoundParent,
    /// so a new sound cuts off the previous one, then waits for the clip's length. An id missing
    /// from totalSoundsDic makes the dictionary indexer throw.
    /// </summary>
    public void PlayerSound(string[] _soundLis)
    {
        StartCoroutine(PlayerSoundIE(_soundLis));
    }

    IEnumerator PlayerSoundIE(string[] _soundLis)
    {
        for (int _index = 0; _index < _soundLis.Length; _index++)
        {
            Transform _parent = canvas.FindChild("AllRoomInfor/SoundParent");
            foreach (Transform t in _parent)
            {
                Destroy(t.gameObject);
            }
            string _currSoundID = _soundLis[_index];
            AudioClip _ad = PublicResPool.totalSoundsDic[_currSoundID];

            GameObject _gameSound = SoundManager.PlayTempSound(_ad, 1);
            _gameSound.transform.SetParent(_parent);
            yield return new WaitForSeconds(_ad.length);
        }
    }
    #endregion


    #region 旋转玩家位置
    /// <summary>
    /// Seat buttons are disabled for the whole rotation. For each step every Player_i is tweened
    /// over 0.1 s to its neighbour's local position: i - 1 for _dir -1, wrapping 1 to the last
    /// seat, or i + 1 for _dir 1, wrapping the last seat to 1. Four steps take about 0.4 s.
    /// </summary>
    IEnumerator RoatePosIE(Transform _playerPar, int _between, int _dir)
    {
        int _playerCount = _playerPar.childCount - 1;

        foreach (Transform t in _playerPar)
        {
            if (!t.name.Contains("OnClickMask"))
            {
                t.FindChild("PlayerBorder").GetComponent<Button>().interactable = false;
            }
        }
        // One frame is yielded after disabling the buttons and before the first tween starts.
        yield return null;
        for (int _currRoatTimes = 0; _currRoatTimes < _between; _currRoatTimes++)
        {
            for (int i = 1; i <= _playerCount; i++)
            {
                Transform _trans = _playerPar.FindChild("Player_" + i);
                Transform _moveToTrans = null;

                if (_dir == -1 && i - 1 > 0)
                {
                    _moveToTrans = _playerPar.FindChild("Player_" + (i - 1));
                }
                else if (_dir == -1 && i - 1 < 1)
                {
                    _moveToTrans = _playerPar.FindChild("Player_" + _playerCount);
                }

                if (_dir == 1 && i + 1 <= _playerCount)
                {
                    _moveToTrans = _playerPar.FindChild("Player_" + (i + 1));
                }
                else if (_dir == 1 && i + 1 > _playerCount)
                {
                    _moveToTrans = _playerPar.FindChild("Player_1");
                }
                CommonManagerAPI.MoveTo(_trans.gameObject, _moveToTrans.localPosition, 0.1f, true);

            }
            yield return new WaitForSeconds(0.1f);
        }
        foreach (Transform t in _playerPar)
        {
            if (!t.name.Contains("OnClickMask"))
            {
                t.FindChild("PlayerBorder").GetComponent<Button>().interactable = true;
            }
        }
    }
    #endregion

    #region 准备动画刷新
    //只算玩家准备的情况（游戏未开始）
    public void ReadyUI(SocketIOEvent e, bool isReady)
    {
        // The user_id from the event is turned into a seat, and that seat's Ready icon is shown or
        // hidden; an id not in saveUserInfor gives index -1 and looks for Player_0.
        int _uid = int.Parse(e.data["user_id"].ToString());
        int _index = saveUserInfor.FindIndex(user => user.user.id == _uid);
        Debuger.Log(_index);

        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        _players.FindChild("Player_" + (_index + 1)).FindChild("Ready").gameObject.SetActive(isReady);
    }

    /// <summary>
    /// Same toggle for the local user; if the local user holds no seat only a log line is written.
    /// </summary>
    public void ReadyUI(bool isReady)
    {
        int _id = KillGameMainUI.Instance.userInfor.user.id;
        int _index = saveUserInfor.FindIndex(user => user.user.id == _id);
        if (_index != -1)
        {
            Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
            _players.FindChild("Player_" + (_index + 1)).FindChild("Ready").gameObject.SetActive(isReady);
        }
        else
        {
            Debuger.Log("未加入房间");
        }
    }
    #endregion

    #region 玩家离开房间
    /// <summary>
    /// Puts the hall back after leaving: resets the ready buttons, shows StartGame at the origin,
    /// hides Shore at x -1080 and slides the room panel out with direction 1. In recover mode
    /// RecoverContent shows and StartGame/Content is hidden at y 1920; otherwise StartGame/Content
    /// shows at the origin.
    /// </summary>
    public void LeaveRoomMyself()
    {
        unReadyBtn.gameObject.SetActive(false);
        readyBtn.gameObject.SetActive(true);
        Transform _prefabs = canvas.FindChild("AllRoomInfor");
        canvas.FindChild("HallUI/Content/StartGame").gameObject.SetActive(true);
        canvas.FindChild("HallUI/Content/StartGame").localPosition = new Vector3(0, 0);
        if (WolfKillSocket.Instance.isRecover)
        {
            canvas.FindChild("HallUI/Content/RecoverContent").localPosition = new Vector3(0, 0);
            canvas.FindChild("HallUI/Content/RecoverContent").gameObject.SetActive(true);
            canvas.FindChild("HallUI/Content/StartGame/Content").localPosition = new Vector3(0, 1920);
            canvas.FindChild("HallUI/Content/StartGame/Content").gameObject.SetActive(false);
            Debuger.Log("复盘退出");
        }
        else
        {
            canvas.FindChild("HallUI/Content/StartGame/Content").localPosition = new Vector3(0, 0);
            canvas.FindChild("HallUI/Content/StartGame/Content").gameObject.SetActive(true);
        }
        canvas.FindChild("HallUI/Content/Shore").gameObject.SetActive(false);
        canvas.FindChild("HallUI/Content/Shore").localPosition = new Vector3(-1080, 0);
        canvas.FindChild("HallUI").gameObject.SetActive(true);
        KillGameOnClick.Instance.MoveSecondUI(_prefabs, 1);
    }
    #endregion

    #region 其他人退出房间
    /// <summary>
    /// The leaving user's entry becomes a placeholder with id -1 and count set to its index, so
    /// seat order and list length stay unchanged; the seat UI is cleared and its Ready sprite reset
    /// to "fangjian-04".
    /// </summary>
    public void LeaveUI(SocketIOEvent e)
    {
        int _uid = int.Parse(e.data["user_id"].ToString());
        int _index = saveUserInfor.FindIndex(uid => uid.user.id == _uid);
        saveUserInfor[_index] = new UserInforResult();
        saveUserInfor[_index].user = new UserInfor();
        saveUserInfor[_index].user.id = -1;
        saveUserInfor[_index].user.count = _index;

        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        Transform _player = _players.FindChild("Player_" + (_index + 1));

        _player.FindChild("Ready").gameObject.SetActive(false);
        _player.FindChild("Ready").GetComponent<Image>().sprite = PublicResPool.totalSpriteDic["fangjian-04"];
        _player.FindChild("Name").GetComponent<Text>().text = string.Empty;
        RawImage _headerShot = _player.FindChild("HeadShot").GetComponent<RawImage>();
        _headerShot.texture = null;
    }
    #endregion

    #region 点击准备动画
    /// <summary>
    /// After 0.2 s the hall is hidden and its Shore re-enabled (LeaveRoomMyself hides it). The room
    /// panel and the hall's StartGame content both slide with direction -1, and main tab 0 is
    /// selected.
    /// </summary>
    public void EnterRoom()
    {
        Transform _first = canvas.FindChild("HallUI");

        CommonManagerAPI.Invoke(() =>
        {
            _first.gameObject.SetActive(false);
            _first.FindChild("Content/Shore").gameObject.SetActive(true);
        }, 0.2f);
        Transform _prefabs = canvas.FindChild("AllRoomInfor");
        _prefabs.gameObject.SetActive(true);
        KillGameOnClick.Instance.MoveSecondUI(_prefabs, -1);


        Transform _select = _first.FindChild("Content/StartGame/Content");
        KillGameOnClick.Instance.MoveSecondUI(_select, -1);
        KillGameOnClick.Instance.OnClickMainUI(KillGameOnClick.Instance.mainBtnUI[0].gameObject);
    }


    #endregion

    #region 玩家交换座位
    /// <summary>
    /// Moves a user to the seat matching its position in players_list. Example: a user at index 1
    /// moving to index 4 gives saveUserInfor[4] the old entry and index 1 a placeholder with id -1;
    /// Player_2 is cleared and Player_5 gets the headshot and name. _currSeat is the new seat and
    /// _targetSeat the old one.
    /// </summary>
    public void Switch_Seat(SocketIOEvent t, bool _isMyself)
    {
        List<JSONObject> _currIdArray = t.data["players_list"].list;
        int _id = int.Parse(t.data["user_id"].ToString());

        int _currIdIndex = saveUserInfor.FindIndex(user => user.user.id == _id);
        int _targetIndex = _currIdArray.FindIndex(user => user.n == _id);
        Debuger.Log(_currIdIndex + ":" + _targetIndex);

        saveUserInfor[_targetIndex] = saveUserInfor[_currIdIndex];
        saveUserInfor[_currIdIndex] = new UserInforResult();
        saveUserInfor[_currIdIndex].user = new UserInfor();
        saveUserInfor[_currIdIndex].user.id = -1;

        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");

        Transform _currSeat = _players.FindChild("Player_" + (_targetIndex + 1));
        Transform _targetSeat = _players.FindChild("Player_" + (_currIdIndex + 1));

        _targetSeat.FindChild("PlayerBorder").GetComponent<Image>().color = Color.white;
        _targetSeat.FindChild("HeadShot").GetComponent<RawImage>().texture = null;
        _targetSeat.FindChild("Name").GetComponent<Text>().text = string.Empty;




        Transform _readyIcon = _targetSeat.FindChild("Ready");
        Image _spriteIcon = _readyIcon.GetComponent<Image>();

        // Only the owner icon "fangjian-06" moves with the user: the old seat is reset to
        // "fangjian-04" and hidden, and the new seat shows "fangjian-06". Plain ready states are
        // not carried over.
        if (_spriteIcon.sprite.name == "fangjian-06")
        {
            _spriteIcon.sprite = PublicResPool.totalSpriteDic["fangjian-04"];
            _spriteIcon.gameObject.SetActive(false);

            _readyIcon = _currSeat.FindChild("Ready");
            _spriteIcon = _readyIcon.GetComponent<Image>();
            _spriteIcon.sprite = PublicResPool.totalSpriteDic["fangjian-06"];
            _spriteIcon.gameObject.SetActive(true);
        }
        if (_isMyself)
        {
            _currSeat.FindChild("PlayerBorder").GetComponent<Image>().color = Color.red;
        }
        _currSeat.FindChild("HeadShot").GetComponent<RawImage>().texture = saveUserInfor[_targetIndex].user.headerTexture;
        _currSeat.FindChild("Name").GetComponent<Text>().text = saveUserInfor[_targetIndex].user.username;
    }

    /// <summary>
    /// Local-only seat move for the own avatar: copies headshot and name from the current seat to
    /// zero-based _pos and clears the source, without changing saveUserInfor. Example: first call
    /// with _pos 3 while seated at index 0 moves Player_1's look to Player_4 and stores 3.
    /// </summary>
    public void Switch_Seat(int _pos)
    {
        int _id = KillGameMainUI.Instance.userInfor.user.id;
        int _index = 0;
        if (mCurrPlayerPos == -1)
        {
            _index = saveUserInfor.FindIndex(user => user.user.id == _id);
        }
        else
        {
            _index = mCurrPlayerPos;
        }
        Debuger.Log(_pos + "       " + _index);
        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        Transform _targetSeat = _players.FindChild("Player_" + (_pos + 1));
        Transform _currSeat = _players.FindChild("Player_" + (_index + 1));

        RawImage _currHeader = _currSeat.FindChild("HeadShot").GetComponent<RawImage>();
        Text _currText = _currSeat.FindChild("Name").GetComponent<Text>();

        _targetSeat.FindChild("HeadShot").GetComponent<RawImage>().texture = _currHeader.texture;

        _targetSeat.FindChild("Name").GetComponent<Text>().text = _currText.text;

        _currHeader.texture = null;
        _currText.text = string.Empty;

        mCurrPlayerPos = _pos;

    }
    #endregion

    #region 玩家身份
    /// <summary>
    /// _index is a zero-based seat passed as a float, -1 meaning no seat; with 2 the lookup is
    /// "Player_3". Types -1 and 2 both show the Wolf texture; any type not listed still shows the
    /// Identity object but keeps its previous texture.
    /// </summary>
    public void SetRoleIdentity(float _index, int _type)
    {
        if (_index == -1)
        {
            return;
        }

        Transform _ident = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (_index + 1)).FindChild("Identity");
        _ident.gameObject.SetActive(true);
        RawImage _rawImg = _ident.GetComponent<RawImage>();
        switch (_type)
        {
            case -1:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Wolf"];
                break;
            case 1:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Village"];
                break;
            case 2:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Wolf"];
                break;
            case 3:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Witch"];
                break;
            case 4:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Hunter"];
                break;
            case 5:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Prophet"];
                break;
            case 6:
                _rawImg.texture = PublicResPool.totalTexture2DsDic["Idiot"];
                break;
        }

    }


    public void SetMySelfIdentity(SocketIOEvent e)
    {
        // The local user's seat comes from the position of players_id in players_list, and that
        // one role texture is copied to the seat badge, the death panel and the game button; an
        // unlisted role sets a null texture and an empty name.
        int _role = (int)e.data["role"].n;
        List<JSONObject> _players_list = e.data["players_list"].list;
        int _id = (int)e.data["players_id"].n;

        int _index = _players_list.FindIndex(u_id => _id == (int)u_id.n);
        Debuger.Log("       dasddasd       " + _index);
        Transform _ident = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (_index + 1)).FindChild("Identity");
        _ident.gameObject.SetActive(true);
        RawImage _rawImg = _ident.GetComponent<RawImage>();
        Texture2D _tex = null;
        string _identName = string.Empty;
        switch (_role)
        {
            case 1:
                _tex = PublicResPool.totalTexture2DsDic["Village"];
                _identName = "村民";
                break;
            case 2:
                _tex = PublicResPool.totalTexture2DsDic["Wolf"];
                _identName = "狼人";
                break;
            case 4:
                _tex = PublicResPool.totalTexture2DsDic["Hunter"];
                _identName = "猎人";
                break;
            case 6:
                _tex = PublicResPool.totalTexture2DsDic["Idiot"];
                _identName = "白痴";
                break;
            case 5:
                _tex = PublicResPool.totalTexture2DsDic["Prophet"];
                _identName = "预言家";
                break;
            case 3:
                _tex = PublicResPool.totalTexture2DsDic["Witch"];
                _identName = "女巫";
                break;

        }
        _rawImg.texture = _tex;

        Transform _dieIdent = canvas.FindChild("AllRoomInfor/GameUI/PlayerDie/Identity");
        _dieIdent.GetComponent<RawImage>().texture = _tex;

        Transform _gameBtnIdent = canvas.FindChild("AllRoomInfor/GameBtn/Identity");
        _gameBtnIdent.GetComponent<RawImage>().texture = _tex;
        canvas.FindChild("AllRoomInfor/GameBtn/Identity/Text").GetComponent<Text>().text = _identName;
    }

    /// <summary>
    /// Same role mapping as the event form, but the seat badge always used is Player_1.
    /// </summary>
    public void SetMySelfIdentity(int _identity)
    {
        int _role = _identity;
        Transform _ident = canvas.FindChild("AllRoomInfor/PlayerInfor/" + "Player_" + 1).FindChild("Identity");
        _ident.gameObject.SetActive(true);
        RawImage _rawImg = _ident.GetComponent<RawImage>();
        Texture2D _tex = null;
        string _identName = string.Empty;
        switch (_role)
        {
            case 1:
                _tex = PublicResPool.totalTexture2DsDic["Village"];
                _identName = "村民";
                break;
            case 2:
                _tex = PublicResPool.totalTexture2DsDic["Wolf"];
                _identName = "狼人";
                break;
            case 4:
                _tex = PublicResPool.totalTexture2DsDic["Hunter"];
                _identName = "猎人";
                break;
            case 6:
                _tex = PublicResPool.totalTexture2DsDic["Idiot"];
                _identName = "白痴";
                break;
            case 5:
                _tex = PublicResPool.totalTexture2DsDic["Prophet"];
                _identName = "预言家";
                break;
            case 3:
                _tex = PublicResPool.totalTexture2DsDic["Witch"];
                _identName = "女巫";
                break;

        }
        _rawImg.texture = _tex;

        Transform _dieIdent = canvas.FindChild("AllRoomInfor/GameUI/PlayerDie/Identity");
        _dieIdent.GetComponent<RawImage>().texture = _tex;

        Transform _gameBtnIdent = canvas.FindChild("AllRoomInfor/GameBtn/Identity");
        _gameBtnIdent.GetComponent<RawImage>().texture = _tex;
        canvas.FindChild("AllRoomInfor/GameBtn/Identity/Text").GetComponent<Text>().text = _identName;
    }
    #endregion

    #region 房间初始化
    /// <summary>
    /// Resets every seat to empty and clickable, hides every child under GameUI, clears chat
    /// messages and switches to day; SetRoomPlayerInfor calls it before rebuilding the room.
    /// </summary>
    public void RoomInit()
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor");

        foreach (Transform t in _prefabs.FindChild("PlayerInfor"))
        {
            if (t.name.Contains("Player_"))
            {
                t.FindChild("PlayerBorder").GetComponent<Image>().color = Color.white;
                t.FindChild("Ready").gameObject.SetActive(false);
                t.FindChild("HeadShot").GetComponent<RawImage>().texture = null;
                t.FindChild("Name").GetComponent<Text>().text = string.Empty;
                t.FindChild("PlayerBorder").GetComponent<Button>().interactable = true;
                t.FindChild("ElectBottm").gameObject.SetActive(false);
                t.FindChild("DieIcon").gameObject.SetActive(false);
            }


        }
        foreach (Transform t in _prefabs.FindChild("GameUI"))
        {
            t.gameObject.SetActive(false);
        }
        Transform _content = _prefabs.FindChild("MessageInfor/Scroll View/Viewport/Content");
        foreach (Transform t in _content)
        {
            foreach (Transform _message in t)
            {
                Destroy(_message.gameObject);
            }
        }
        DayAndNightSwitch(false);
    }
    #endregion

    #region 投票结果
    /// <summary>
    /// _data[i] is the zero-based seat voted for by seat i, -1 for no vote. Voters are grouped by
    /// target and one row per voted seat is built in seat order, 80 units apart from y 430.
    /// Example: [2, 2, -1, 0] gives a row "1" with voter "4" and then a row "3" with voters "1" and
    /// "2".
    /// </summary>
    public void VoteResult(List<JSONObject> _data)
    {
        //复盘房间是不显示投票结果的
        if (WolfKillSocket.Instance.isRecover)
        {
            return;
        }
        Transform _resultPar = canvas.FindChild("AllRoomInfor/GameUI/VoteResult/ResultLis");
        Button _closeBtn = _resultPar.parent.FindChild("Close").GetComponent<Button>();
        _closeBtn.onClick.RemoveAllListeners();
        Callback _call = () =>
        {
            _resultPar.parent.gameObject.SetActive(false);
            foreach (Transform t in _resultPar)
            {
                Destroy(t.gameObject);
            }
        };
        // An open result panel is closed and emptied first so rows from the previous vote do not
        // mix in.
        if (_resultPar.parent.gameObject.activeSelf)
        {
            _call();
        }
        _closeBtn.onClick.AddListener(() =>
        {
            _call();
        });
        _resultPar.parent.gameObject.SetActive(true);

        List<List<float>> _resultDicLis = new List<List<float>>();
        for (int _listIndex = 0; _listIndex < _data.Count; _listIndex++)
        {
            List<float> _indexList = new List<float>();

            _resultDicLis.Add(_indexList);
        }
        for (int i = 0; i < _data.Count; i++)
        {
            if (_data[i].n == -1)
            {
                continue;
            }
            // Target values are used as list indices, so every target must be below _data.Count.
            _resultDicLis[(int)_data[i].n].Add(i);
        }
        for (int i = 0; i < _data.Count; i++)
        {
            if (_resultDicLis[i].Count == 0)
            {
                continue;
            }
            GameObject _voteData = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.VoteResultPrefabs);
            _voteData.transform.SetParent(_resultPar);
            _voteData.transform.FindChild("PlayerIndex").GetComponent<Text>().text = (i + 1).ToString();
            (_voteData.transform as RectTransform).SetAnchoredPos(new Vector2(-280, 430 - (_resultPar.childCount - 1) * 80));

            for (int _voteIndex = 0; _voteIndex < _resultDicLis[i].Count; _voteIndex++)
            {
                GameObject _lis = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.VotePlayer);
                _lis.transform.FindChild("Text").GetComponent<Text>().text = (_resultDicLis[i][_voteIndex] + 1).ToString();
                _lis.transform.parent = _voteData.transform.FindChild("ResultLis");
                _lis.transform.localScale = Vector3.one;
                // Voter chips sit in a row 45 units apart starting at x 130 inside each result
                // row.
                _lis.transform.localPosition = new Vector3(130 + _voteIndex * 45, 0, 0);
            }
        }
    }
    #endregion

    #region 对竞选警长的选择展示
    /// <summary>
    /// _index is one-based. ElectSucced clears every election marker and then marks only the
    /// winner; ElectFaild clears them and returns; ElectUp and ElectDown mark one seat with their
    /// own icon. None shows the marker without changing its texture.
    /// </summary>
    public void VoteStyle(int _index, ElectStyle _style)
    {
        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        if (_style == ElectStyle.ElectSucced)
        {
            foreach (Transform t in _players)
            {
                if (t.name.Contains("Player_"))
                {
                    t.FindChild("ElectBottm").gameObject.SetActive(false);
                }
            }
        }
        if (_style == ElectStyle.ElectFaild)
        {
            foreach (Transform t in _players)
            {
                if (t.name.Contains("Player_"))
                {
                    t.FindChild("ElectBottm").gameObject.SetActive(false);
                }
            }
            return;
        }
        Transform _electBottm = _players.FindChild("Player_" + _index).FindChild("ElectBottm");
        _electBottm.gameObject.SetActive(true);
        RawImage _rawImg = _electBottm.FindChild("ElectIcon").GetComponent<RawImage>();
        if (_style == ElectStyle.ElectUp)
        {
            _rawImg.texture = PublicResPool.totalTexture2DsDic["Icon_123"];
        }
        if (_style == ElectStyle.ElectDown)
        {
            _rawImg.texture = PublicResPool.totalTexture2DsDic["Icon_234"];
        }
        if (_style == ElectStyle.ElectSucced)
        {
            _rawImg.texture = PublicResPool.totalTexture2DsDic["Icon_345"];
        }
    }
    #endregion

    #region 天黑天亮
    /// <summary>
    /// Voice chat is always left first. Night only sets the channel to gameID + "_night" without
    /// joining; day sets gameID and joins. The label is day currentStaus / 2 + 1, so status 2 reads
    /// day 2, and the background music speaker plays only at night.
    /// </summary>
    public void DayAndNightSwitch(bool _night)
    {
        RawImage _bg = canvas.FindChild("AllRoomInfor/BG").GetComponent<RawImage>();
        RawImage _headeBg = canvas.FindChild("AllRoomInfor/BG_Header").GetComponent<RawImage>();
        GameObject _soundManager = GameObject.Find("SoundManager");
        Transform _bgSpeaker = _soundManager.transform.FindChild("BGMusicSpeaker");
        Transform _gameTypeObj = canvas.FindChild("AllRoomInfor/GameUI/GameType");
        Text _text = _gameTypeObj.FindChild("Text").GetComponent<Text>();
        AMDChatManager.Instance.LeaveChannel();
        if (_night)
        {
            _text.text = "第" + (currentStaus / 2 + 1) + "天夜晚";
            _gameTypeObj.FindChild("Sun").gameObject.SetActive(false);
            _gameTypeObj.FindChild("Moon").gameObject.SetActive(true);
            _bgSpeaker.SetActive(true);
            //聊天频道
            AMDChatManager.Instance.currentChannel = AMDChatManager.Instance.gameID + "_night";

            _bg.texture = roomBG[1];
        }
        else
        {
            _text.text = "第" + (currentStaus / 2 + 1) + "天白天";
            _gameTypeObj.FindChild("Sun").gameObject.SetActive(true);
            _gameTypeObj.FindChild("Moon").gameObject.SetActive(false);
            _bgSpeaker.SetActive(false);
            //聊天频道
            AMDChatManager.Instance.currentChannel = AMDChatManager.Instance.gameID;
            Debuger.Log(AMDChatManager.Instance.gameID);
            AMDChatManager.Instance.JoinChannel();
            _bg.texture = roomBG[0];
        }
        _gameTypeObj.gameObject.SetActive(true);

    }
    #endregion

    #region 提示动画
    /// <summary>
    /// The animator is reset to idle and the object toggled off and on before playing the active
    /// state, so the message animation restarts from the start even if a message is already
    /// showing.
    /// </summary>
    public void MessagePanel(string _content)
    {
        Transform _messageObj = canvas.FindChild("AllRoomInfor/Message");
        _messageObj.FindChild("Text").GetComponent<Text>().text = _content;
        _messageObj.gameObject.GetComponent<Animator>().Play("MessagePanelIdle");
        _messageObj.gameObject.SetActive(false);
        _messageObj.gameObject.SetActive(true);
        _messageObj.gameObject.GetComponent<Animator>().Play("MessagePanelActive");
    }
    #endregion

    #region 玩家加入房间并设置头像
    public void JoinRoom(SocketIOEvent e)
    {
        string _jsonId = e.data["user_id"].ToString();
        List<JSONObject> _t = e.data["players_list"].list;
        // The seat is found by comparing JSON text with the user_id text, so the id must be
        // written the same way in both fields; a miss gives -1.
        int _index = _t.FindIndex(uid => uid.ToString() == _jsonId);
        //如果是自己进入房间就会触发这个
        if (int.Parse(_jsonId) == KillGameMainUI.Instance.userInfor.user.id)
        {
            Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (_index + 1));
            _players.FindChild("PlayerBorder").GetComponent<Image>().color = Color.red;
            // Seated now: StartGameUI hid the chat input while the seat list was still empty.
            canvas.FindChild("AllRoomInfor/MessageInfor/SendContent").gameObject.SetActive(true);
            // The chat send button is turned back on together with the input.
            canvas.FindChild("AllRoomInfor/MessageInfor/SendBtn").gameObject.SetActive(true);
        }

        UserInforResult _user = null;
        // The callback fills the captured _user through LoadPlayerData's ref parameter, then
        // stores and draws it only when the user has a seat; unseated users are loaded but not
        // placed.
        Callback<string> _loadedCall = (string t) =>
          {
              LoadPlayerData(ref _user, t);
              if (_index == -1)
              {
                  return;
              }
              saveUserInfor[_index] = _user;
              WritePlayerData(_index);
          };

        PostToSevers.Instance.GetGameUserInfor(_jsonId, _loadedCall);
        Debuger.Log(_index);
    }
    #endregion

    #region 玩家初始化房间信息
    /// <summary>
    /// Rebuilds the whole room from the server's snapshot. It records game_id, resets the UI,
    /// stores status and empties saveUserInfor, then picks a layout by seat count (12, 9 or 10),
    /// sets game or room view, places seats, marks the owner and loads all profiles in one request.
    /// </summary>
    public void SetRoomPlayerInfor(SocketIOEvent e)
    {
        AMDChatManager.Instance.gameID = e.data["game_id"].str;
        RoomInit();
        currentStaus = (int)e.data["status"].n;
        saveUserInfor.Clear();

        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        List<JSONObject> _t = e.data["players_list"].list;
        Transform _targetTrans = null;
        if (_t.Count == 12)
        {
            _targetTrans = canvas.FindChild("AllRoomInfor/PlayerInfor_Tweently");
        }
        else if (_t.Count == 9)
        {
            _targetTrans = canvas.FindChild("AllRoomInfor/PlayerInfor_Nine");
        }
        else if (_t.Count == 10)
        {
            _targetTrans = canvas.FindChild("AllRoomInfor/PlayerInfor_Ten");
        }
        #region 游戏状态

        // Non-zero status means the game is running: odd values are night and even values day. A
        // major value other than -1 is a zero-based sheriff seat, shown with VoteStyle at major +
        // 1.
        int _currStatus = int.Parse(e.data["status"].ToString());
        Debuger.Log(e.data["game_id"].str);
        //游戏已经开始
        if (_currStatus != 0)
        {
            //进入UI界面
            StartGameUI(true);
            //是否是夜晚
            if (_currStatus % 2 == 1)
            {
                DayAndNightSwitch(true);
            }
            else
            {
                AMDChatManager.Instance.currentChannel = AMDChatManager.Instance.gameID;
                DayAndNightSwitch(false);
            }
            WolfKillMain.Instance.isStartGame = true;
            WolfKillMain.Instance.mCurrRequestName = null;
            int _major = (int)e.data["major"].n;
            if (_major != -1)
            {
                VoteStyle(_major + 1, ElectStyle.ElectSucced);
            }
        }
        else
        {
            StartGameUI(false);
        }
        #endregion
        Debuger.Log("3");



        #region 每个玩家的位置
        // Each Player_N copies the position of the same-named child in the chosen layout, and
        // seats the layout lacks are hidden. This relies on the count being 12, 9 or 10; any other
        // count leaves _targetTrans null.
        foreach (Transform t in _players)
        {
            if (t.name.Contains("Player_"))
            {
                Transform _trans = _targetTrans.FindChild(t.name);
                if (_trans != null)
                {
                    t.position = _trans.position;
                    t.gameObject.SetActive(true);
                }
                else
                {
                    t.gameObject.SetActive(false);
                }
                // All ready icons are reset to the "fangjian-04" sprite and hidden; SetReady shows
                // the real states after the profiles arrive.
                Image _icon = t.FindChild("Ready").GetComponent<Image>();
                _icon.sprite = PublicResPool.totalSpriteDic["fangjian-04"];
                _icon.gameObject.SetActive(false);
            }
        }
        #endregion

        //房主的ID
        int _roomID = int.Parse(e.data["owner_id"].ToString());
        // If the owner is not in players_list the first seat is marked instead.
        int _userIndex = _t.FindIndex(roomMaster => roomMaster.n == _roomID);
        if (_userIndex == -1)
        {
            _userIndex = 0;
        }
        Transform _roomMasterIcon = _players.FindChild("Player_" + (_userIndex + 1));
        Image _startIcon = _roomMasterIcon.FindChild("Ready").GetComponent<Image>();
        _startIcon.sprite = PublicResPool.totalSpriteDic["fangjian-06"];

        Debuger.Log("4");
        #region 是否是房主，权限不同
        // Only the owner gets the start button; everyone else gets ready.
        if (_roomID == KillGameMainUI.Instance.userInfor.user.id)
        {
            readyBtn.gameObject.SetActive(false);
            startBtn.gameObject.SetActive(true);
        }
        else
        {
            readyBtn.gameObject.SetActive(true);
            startBtn.gameObject.SetActive(false);
        }
        #endregion
        #region 头像加载
        mCurrentLoadCount = 0;
        string _str = null;
        Dictionary<string, UserInforResult> _dis = new Dictionary<string, UserInforResult>();

        Debuger.Log("5");
        // The id list is joined with commas, empty seats included. Example: [11, -1, 13] gives
        // "11,-1,13". Every seat gets a null slot, and non-empty seats are keyed by id text in
        // _dis; Dictionary.Add throws if an id appears twice.
        for (int i = 0; i < _t.Count; i++)
        {
            if (i < _t.Count - 1)
            {
                _str += _t[i].n + ",";
            }
            else
            {
                _str += _t[i].n;
            }
            saveUserInfor.Add(null);
            if (_t[i].n != -1)
            {
                _dis.Add(_t[i].n.ToString(), saveUserInfor[i]);
            }

        }
        // Each returned profile replaces the _dis value for its id. Usernames are read through
        // LitJson's JsonData and the other fields through JSONObject. Keys are built from the
        // float .n the same way as above, so they match.
        Callback<string> _profilesCall = (string _jsonStr) =>
        {
            JSONObject _json = new JSONObject(_jsonStr);
            JsonData _jd = JsonMapper.ToObject(_jsonStr);
            Debuger.Log(_jsonStr);
            for (int i = 0; i < _json["list"].list.Count; i++)
            {
                string _key = _json["list"][i]["id"].n.ToString();
                Debuger.Log(_key);
                UserInforResult _user = new UserInforResult();
                _dis[_key] = _user;
                _dis[_key].user = new UserInfor();
                _dis[_key].user.username = _jd["list"][i]["username"].ToString();
                _dis[_key].user.all_game_amount = (int)_json["list"][i]["all_game_amount"].n;
                _dis[_key].user.all_win_game_amount = (int)_json["list"][i]["all_win_game_amount"].n;
                _dis[_key].user.good_character = (int)_json["list"][i]["good_character"].n;
                _dis[_key].user.header = _json["list"][i]["header"].str;
                _dis[_key].user.id = (int)_json["list"][i]["id"].n;
                _dis[_key].user.image = _json["list"][i]["image"].str;
                _dis[_key].user.scores = _json["list"][i]["scores"].ToString();
                _dis[_key].user.wasReprot = false;
            }
            // Seats are filled in players_list order; empty seats get an id -1 placeholder with an
            // empty name, and an id the server did not return keeps the null value stored for it.
            for (int i = 0; i < _t.Count; i++)
            {
                if (_t[i].n != -1)
                {
                    saveUserInfor[i] = _dis[_t[i].n.ToString()];
                }
                else
                {
                    UserInforResult _empty = new UserInforResult();
                    _empty.user = new UserInfor();
                    _empty.user.id = -1;
                    _empty.user.username = string.Empty;
                    saveUserInfor[i] = _empty;
                }
            }
            //已死亡的玩家
            for (int i = 1; i <= e.data["alive"].list.Count; i++)
            {
                // alive is in seat order and the loop is one-based, matching PlayerDeathUI's
                // one-based index.
                if (!e.data["alive"].list[i - 1].b)
                {
                    PlayerDeathUI(i, true);
                }
            }
            for (int i = 0; i < _t.Count; i++)
            {
                if (_t[i].n != -1)
                {
                    WritePlayerData(i);
                }
            }
            // Ready marks and the slide-in run last, so the room appears only once every profile
            // is in place.
            SetReady(e.data["players"], _startIcon.transform);
            EnterRoom();
        };
        PostToSevers.Instance.GetMoreProfiles(_profilesCall, _str);

        #endregion
    }
    #endregion

    /// <summary>
    /// 游戏结束的UI
    /// </summary>
    public void GameOver(SocketIOEvent e)
    {

        // Sixty seconds later the user profile is requested again with the part of the stored
        // token before its first '_'.
        string token = PlayerPrefs.GetString("token");
        CommonManagerAPI.Invoke(() =>
        {

            PostToSevers.Instance.GetUserInfor(token.Split('_')[0]);
        }, 60);
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GameOverUI");
        _prefabs.gameObject.SetActive(true);
        RawImage _bgTrans = _prefabs.FindChild("BG/Type").GetComponent<RawImage>();
        RawImage _mainBG = _prefabs.FindChild("BG").GetComponent<RawImage>();
        _prefabs.FindChild("BG/Chose").GetComponent<Button>().onClick.AddListener(() =>
        {
            _prefabs.gameObject.SetActive(false);
        });
        ChatManager.Instance.publicBtn.gameObject.SetActive(false);
        ChatManager.Instance.wolfBtn.gameObject.SetActive(false);
        ChatManager.Instance.ChatPart = ChatManager.Instance.publicChat as RectTransform;
        // Winner 1 and winner 2 each queue their own sound id; any other winner value plays none
        // of these.
        if (e.data["winner"].n == 1)
        {
            PlayerSound(new string[] { "48" });
        }
        else if (e.data["winner"].n == 2)
        {
            PlayerSound(new string[] { "47" });
        }
        //如果自己是赢家
        if ((int)e.data["winner"].n == myCamp)
        {
            // The screen and sound depend only on whether the winner number equals myCamp.
            _bgTrans.texture = PublicResPool.totalTexture2DsDic["Winner"];
            _mainBG.texture = PublicResPool.totalTexture2DsDic["WinnerBG"];
            SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["Winner"]);
        }
        else
        {
            _mainBG.texture = PublicResPool.totalTexture2DsDic["FaildBG"];
            _bgTrans.texture = PublicResPool.totalTexture2DsDic["Faild"];
            SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["Lose"]);
        }
        List<int> _wolfLis = new List<int>();
        List<int> _godLis = new List<int>();
        List<int> _villageLis = new List<int>();
        List<string> _wolfNameLis = new List<string>();
        // Labels are built per seat from players_status: alive equal to 1 gives "N号(存活)", anything
        // else "N号(死亡)". roles is read in the same seat order below.
        for (int i = 0; i < e.data["players_status"].list.Count; i++)
        {
            if (e.data["players_status"].list[i]["alive"].n == 1)
            {
                _wolfNameLis.Add((i + 1) + "号(存活)");
            }
            else
            {
                _wolfNameLis.Add((i + 1) + "号(死亡)");
            }
        }

        List<string> _godNameLis = new List<string>();
        List<string> _villageNameLis = new List<string>();

        // Role 1 goes to villagers, role 2 to wolves (their labels kept in _godNameLis, which
        // fills WolfLis), and every other role to the god list by role number. Example: roles [2,
        // 1, 5, 2] puts seats 1 and 4 in Wolf_0 and Wolf_1, seat 2 in Village_0, and the prophet
        // entry becomes "预言家3号(...)".
        for (int i = 0; i < e.data["roles"].list.Count; i++)
        {
            int _roleType = (int)e.data["roles"].list[i].n;
            if (_roleType == 1)
            {
                _villageNameLis.Add(_wolfNameLis[i]);
                _villageLis.Add(_roleType);
            }
            else if (_roleType == 2)
            {
                _godNameLis.Add(_wolfNameLis[i]);
                _wolfLis.Add(_roleType);
            }
            else
            {
                _godLis.Add(_roleType);
            }
        }

        #region 狼人
        Transform _wolfPar = _prefabs.FindChild("WolfLis");
        foreach (Transform t in _wolfPar)
        {
            t.gameObject.SetActive(false);

        }
        for (int _wolfIndex = 0; _wolfIndex < _wolfLis.Count; _wolfIndex++)
        {
            // Slots are reused by number, so WolfLis needs a Wolf_k child for every wolf.
            Transform _wolfTrans = _prefabs.FindChild("WolfLis").FindChild("Wolf_" + _wolfIndex);
            _wolfTrans.gameObject.SetActive(true);
            Text _wolfText = _wolfTrans.GetComponent<Text>();
            _wolfText.text = _godNameLis[_wolfIndex];
        }
        #endregion

        #region 平民
        Transform _villagePar = _prefabs.FindChild("VillageLis");
        foreach (Transform t in _villagePar)
        {
            t.gameObject.SetActive(false);

        }
        for (int _vileageIndex = 0; _vileageIndex < _villageLis.Count; _vileageIndex++)
        {
            Transform _villageTrans = _prefabs.FindChild("VillageLis").FindChild("Village_" + _vileageIndex);
            _villageTrans.gameObject.SetActive(true);
            Text _villageText = _villageTrans.GetComponent<Text>();
            _villageText.text = _villageNameLis[_vileageIndex];
        }
        #endregion

        #region 神民
        Transform _godPar = _prefabs.FindChild("GodLis");
        foreach (Transform t in _godPar)
        {
            t.gameObject.SetActive(false);

        }
        for (int _godIndex = 0; _godIndex < _godLis.Count; _godIndex++)
        {
            Text _godText = null;
            int _identity = _godLis[_godIndex];
            // The label uses the first seat holding this role, so each god role is expected once;
            // each role has one fixed text child under GodLis.
            int _index = e.data["roles"].list.FindIndex(_identityLis => _identity == _identityLis.n);
            string _identityName = null;
            if (_identity == 4)
            {
                _prefabs.FindChild("GodLis").FindChild("Hunter").gameObject.SetActive(true);
                _godText = _prefabs.FindChild("GodLis").FindChild("Hunter").GetComponent<Text>();

                _identityName = "猎人";
            }
            if (_identity == 6)
            {
                _prefabs.FindChild("GodLis").FindChild("Idiot").gameObject.SetActive(true);
                _godText = _prefabs.FindChild("GodLis").FindChild("Idiot").GetComponent<Text>();

                _identityName = "白痴";
            }
            if (_identity == 5)
            {
                _prefabs.FindChild("GodLis").FindChild("Prophet").gameObject.SetActive(true);
                _godText = _prefabs.FindChild("GodLis").FindChild("Prophet").GetComponent<Text>();

                _identityName = "预言家";
            }
            if (_identity == 3)
            {
                _prefabs.FindChild("GodLis").FindChild("Witch").gameObject.SetActive(true);
                _godText = _prefabs.FindChild("GodLis").FindChild("Witch").GetComponent<Text>();

                _identityName = "女巫";
            }

            _godText.text = _identityName + _wolfNameLis[_index];
        }
        #endregion
    }

    #region 加载玩家数据
    /// <summary>
    /// Parses the profile with JsonUtility into the caller's variable via ref and starts the
    /// headshot download; the texture is set on the UserInfor only when the download finishes,
    /// which can be after WritePlayerData has already run.
    /// </summary>
    void LoadPlayerData(ref UserInforResult _user, string _str)
    {

        _user = JsonUtility.FromJson<UserInforResult>(_str);
        UserInfor _result = _user.user;
        Callback<Texture2D> _loadCall = (Texture2D _Texture) =>
        {
            _result.headerTexture = _Texture;
        };

        StartCoroutine(KillGameMainUI.Instance.LoadHeader(_result.header, _loadCall));

    }

    /// <summary>
    /// Writes the one-based seat number and name; a real user gets a headshot via LoadingHeader, a
    /// placeholder with id -1 gets none. saveUserInfor[_index] must not be null here.
    /// </summary>
    void WritePlayerData(int _index)
    {
        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (_index + 1));
        _players.FindChild("Index").GetComponent<Text>().text = (_index + 1).ToString();
        RawImage _raw = _players.FindChild("HeadShot").GetComponent<RawImage>();
        Debuger.Log(saveUserInfor[_index].user.username);
        Debuger.Log(_index);
        _players.FindChild("Name").GetComponent<Text>().text = saveUserInfor[_index].user.username;
        if (saveUserInfor[_index].user.id != -1)
        {
            StartCoroutine(LoadingHeader(saveUserInfor[_index].user, _raw));
        }
        else
        {
            _raw.texture = null;
        }
    }
    #endregion

    #region 设置游戏按钮状态
    /// <summary>
    /// The Effect is one shared object, hidden at the start of every call, so at most one button
    /// shows it; None and Used only change whether the button can be clicked.
    /// </summary>
    public void SetGameButtonStaus(Button _btn, GameButtonStaus _staus)
    {
        Debuger.Log(_btn.name);
        Transform _effect = canvas.FindChild("AllRoomInfor/GameBtn/GameUIPar/Effect");
        _effect.gameObject.SetActive(false);
        Animator _a = _effect.GetComponent<Animator>();
        if (_staus == GameButtonStaus.None)
        {
            _btn.interactable = true;
        }

        if (_staus == GameButtonStaus.Using)
        {
            _effect.position = _btn.transform.position;
            _effect.gameObject.SetActive(true);
            _a.Play("GameButtonEffect");
        }

        if (_staus == GameButtonStaus.Chose)
        {
            _effect.position = _btn.transform.position;
            _effect.gameObject.SetActive(true);
            _a.Play("GameButtonIdle");
        }

        if (_staus == GameButtonStaus.Used)
        {

            _btn.interactable = false;
        }


    }
    #endregion

    #region 发送过来的信息
    public void SetReady(JSONObject _data, Transform _roomMasterIcon)
    {

        // The keys are user ids and the value at the same position is that player's state. Example
        // before the game: keys ["11", "13"] with values 1 and 0 hide seat 11's icon and show seat
        // 13's. During the game every icon stays hidden.
        List<string> _lis = _data.keys;
        Transform _players = canvas.FindChild("AllRoomInfor/PlayerInfor");
        Debuger.Log(_lis.Count);
        //检测开始游戏房主的图标            关闭所有准备图标
        foreach (Transform t in _players)
        {
            if (t.name.Contains("Player_"))
            {
                t.FindChild("Ready").gameObject.SetActive(false);
            }

        }

        for (int _dataIndex = 0; _dataIndex < _lis.Count; _dataIndex++)
        {
            //新加入的玩家UID
            int _index = saveUserInfor.FindIndex(user => int.Parse(_lis[_dataIndex]) == user.user.id);
            // Ids that hold no seat are skipped.
            if (_index == -1)
            {
                continue;
            }
            //玩家根位置
            Transform _trans = _players.FindChild("Player_" + (_index + 1));
            //新加入玩家的准备状况
            string _state = _data[_dataIndex].ToString();
            if (_state == "1")
            {
                _trans.FindChild("Ready").gameObject.SetActive(false);

            }
            else if (WolfKillMain.Instance.isStartGame)
            {
                _trans.FindChild("Ready").gameObject.SetActive(false);
            }
            else
            {
                _trans.FindChild("Ready").gameObject.SetActive(true);
            }
        }
        // The owner icon is shown after the loop, so it stays on even when the owner's own state
        // would hide it.
        _roomMasterIcon.gameObject.SetActive(true);
    }
    #endregion

    #region 用户头像的展示
    /// <summary>
    /// The texture is cached on the UserInfor, so each header URL is downloaded at most once per
    /// object; the RawImage is set after the wait when a download is needed.
    /// </summary>
    IEnumerator LoadingHeader(UserInfor _result, RawImage _pic)
    {

        if (_result.headerTexture == null)
        {

            WWW _www = new WWW(_result.header);
            yield return _www;
            _result.headerTexture = _www.texture;
        }

        _pic.texture = _result.headerTexture;
    }
    #endregion

    #region 玩家玩家游戏界面信息展示
    /// <summary>
    /// _index is zero-based. The report button is hidden for the local user, and every button is
    /// rebound on each open so the lambdas act on the player shown now.
    /// </summary>
    public void PlayerInforUI(int _index)
    {

        UserInforResult _result = saveUserInfor[_index];

        Transform _prefabs = canvas.FindChild("AllRoomInfor/GamePlayer");
        if (BoolIDInMyself(_result.user.id))
        {
            reportBtn.SetActive(false);
        }
        else
        {
            reportBtn.SetActive(true);
        }

        _prefabs.gameObject.SetActive(true);
        Transform _commonInforBG = _prefabs.FindChild("IndInforPar/Common/InforBG");
        Transform _commonEvaluate = _prefabs.FindChild("IndInforPar/Common/Evaluate");
        //通用信息界面
        _commonEvaluate.gameObject.SetActive(false);
        _commonInforBG.gameObject.SetActive(true);
        _commonInforBG.parent.parent.FindChild("PlayerDecorate").gameObject.SetActive(true);
        Transform _btnPar = _prefabs.FindChild("IndInforPar/Common/ButtonParent");
        Button _commonInforBtn = _btnPar.FindChild("Like").GetComponent<Button>();
        Button _commonEvaluateBtn = _btnPar.FindChild("WriteMessage").GetComponent<Button>();
        Button _commonCloseBtn = _btnPar.FindChild("Close").GetComponent<Button>();


        reportBtn.onClick.RemoveAllListeners();
        reportBtn.onClick.AddListener(() =>
        {

            Transform _inputBG = canvas.FindChild("AllRoomInfor/ReportInput");
            _inputBG.SetActive(true);
            // A player already reported keeps the input and confirm button disabled from the
            // earlier success.
            if (!_result.user.wasReprot)
            {
                reportTrue.interactable = true;
                KillGameMainUI.Instance.reportInput.interactable = true;
                KillGameMainUI.Instance.reportInput.FindChild("Placeholder").GetComponent<Text>().text = "请输入举报内容...";

            }

        });

        reportCancle.onClick.RemoveAllListeners();
        reportCancle.onClick.AddListener(() =>
        {

            reportCancle.transform.parent.parent.SetActive(false);

        });

        reportTrue.onClick.RemoveAllListeners();
        reportTrue.onClick.AddListener(() =>
        {
            string _str = KillGameMainUI.Instance.reportInput.text;
            // A report is sent only for non-empty text to a player not yet reported; wasReprot,
            // and the disabled input, change only in the server callback.
            if (_str.Length > 0 && !_result.user.wasReprot)
            {
                Callback<string> _call = (string _s) =>
                {
                    _result.user.wasReprot = true;

                    reportTrue.interactable = false;
                    KillGameMainUI.Instance.reportInput.text = string.Empty;
                    KillGameMainUI.Instance.reportInput.FindChild("Placeholder").GetComponent<Text>().text = "你的举报我们会进行核查，谢谢支持";
                    KillGameMainUI.Instance.reportInput.interactable = false;
                };

                PostToSevers.Instance.SetReport(_result.user.id, _str, _call);
            }
            else
            {
                KillGameMainUI.Instance.reportInput.FindChild("Placeholder").GetComponent<Text>().text = "输入不能为空，请输入！！";
            }

        });

        _commonCloseBtn.onClick.RemoveAllListeners();
        _commonCloseBtn.onClick.AddListener(() =>
        {
            _prefabs.gameObject.SetActive(false);
        });
        _commonInforBtn.onClick.RemoveAllListeners();
        _commonInforBtn.onClick.AddListener(() =>
        {
            _commonInforBG.gameObject.SetActive(true);
            _commonEvaluate.gameObject.SetActive(false);
            _commonInforBG.parent.parent.FindChild("PlayerDecorate").gameObject.SetActive(true);




        });
        _commonEvaluateBtn.onClick.RemoveAllListeners();
        _commonEvaluateBtn.onClick.AddListener(() =>
        {
            _commonInforBG.gameObject.SetActive(false);
            _commonEvaluate.gameObject.SetActive(true);
            _commonInforBG.parent.parent.FindChild("PlayerDecorate").gameObject.SetActive(false);



        });
        // The decoration key is the last path segment up to its first '.', e.g. "a/b/frame.png"
        // gives "frame", which must exist in totalTexture2DsDic.
        string[] _splitStr = _result.user.image.Split('/');
        string _currSpritID = _splitStr[_splitStr.Length - 1];
        _currSpritID = _currSpritID.Split('.')[0];
        _commonInforBG.parent.parent.FindChild("PlayerDecorate/BG/Pic").GetComponent<RawImage>().texture = PublicResPool.totalTexture2DsDic[_currSpritID];

        //名字
        _commonInforBG.FindChild("Name/Text").GetComponent<Text>().text = _result.user.username;
        //金币
        _commonInforBG.FindChild("Score/BG/Value").GetComponent<Text>().text = _result.user.scores;
        //ID编号
        _commonInforBG.FindChild("ID/BG/Value").GetComponent<Text>().text = _result.user.id.ToString();
        //用户头像
        RawImage _selfHeader = _commonInforBG.parent.FindChild("HeaderBG/Header").GetComponent<RawImage>();
        _selfHeader.texture = _result.user.headerTexture;
        //战绩数据
        _commonInforBG.FindChild("Military/BG/Value").GetComponent<Text>().text = _result.user.all_win_game_amount + "胜" + (_result.user.all_game_amount - _result.user.all_win_game_amount) + "负              ";
        // Record text is wins, then losses as total minus wins; the rate is only computed when
        // games exist, so zero games shows 0.0%. Example: 7 of 10 gives "7胜3负" and "胜率:70.0%".
        if (_result.user.all_game_amount != 0)
        {
            _commonInforBG.FindChild("Military/BG/Value").GetComponent<Text>().text += "胜率:" + ((float)_result.user.all_win_game_amount / (float)_result.user.all_game_amount * 100).ToString("0.0") + "%";
        }
        else
        {
            _commonInforBG.FindChild("Military/BG/Value").GetComponent<Text>().text += "胜率:0.0%";
        }

        //评价
        InputField _input = _commonEvaluate.FindChild("InputField").GetComponent<InputField>();
        // The guessed identity and the note are kept on the shown player's entry; StartGameUI
        // clears the note but not the guessed identity.
        Button _identityBtn = _commonEvaluate.FindChild("ButtonPar/currIdentity").GetComponent<Button>();
        _identityBtn.transform.GetChild(0).GetComponent<Text>().text = saveUserInfor[_index].user.evaluateIdentity;

        Transform _choseIdentityPar = _identityBtn.transform.parent.FindChild("ChoseIdentity");

        foreach (Transform t in _choseIdentityPar)
        {
            Button _t = t.GetComponent<Button>();
            _t.onClick.RemoveAllListeners();
            _t.onClick.AddListener(() =>
            {
                saveUserInfor[_index].user.evaluateIdentity = _t.transform.GetChild(0).GetComponent<Text>().text;
                _identityBtn.transform.GetChild(0).GetComponent<Text>().text = saveUserInfor[_index].user.evaluateIdentity;

                _choseIdentityPar.gameObject.SetActive(false);
            });
        }


        //评价身份的选择

        _identityBtn.onClick.RemoveAllListeners();
        _identityBtn.onClick.AddListener(() =>
        {
            _choseIdentityPar.gameObject.SetActive(true);
        });
        _input.text = saveUserInfor[_index].user.evaluate;
        _input.onEndEdit.RemoveAllListeners();
        _input.onEndEdit.AddListener((string t) =>
        {
            saveUserInfor[_index].user.evaluate = t;
        });

    }


    #endregion

    #region 评价
    public void Evaluate()
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor/GamePlayer");
    }
    #endregion

    #region 房主变更
    /// <summary>
    /// When the new owner is the local user the room buttons switch to Start; in every case the new
    /// owner's seat shows the owner sprite "fangjian-06".
    /// </summary>
    public void OwnerChange(SocketIOEvent t)
    {
        Transform _prefabs = canvas.FindChild("AllRoomInfor");
        int _uid = (int)t.data["user_id"].n;
        int _index = saveUserInfor.FindIndex(uid => _uid == uid.user.id);
        bool _bool = BoolIDInMyself(_uid);
        if (_bool)
        {
            Debuger.Log("ddd");
            Transform _BTN = _prefabs.FindChild("RoomActionBtn");
            _BTN.FindChild("Ready").gameObject.SetActive(false);
            _BTN.FindChild("UnReady").gameObject.SetActive(false);
            _BTN.FindChild("Start").gameObject.SetActive(true);
        }

        Transform _players = _prefabs.FindChild("PlayerInfor/Player_" + (_index + 1)).FindChild("Ready");
        _players.gameObject.SetActive(true);
        _players.GetComponent<Image>().sprite = PublicResPool.totalSpriteDic["fangjian-06"];

    }
    #endregion

    #region 得到可邀请好友的信息
    /// <summary>
    /// Requests the friend list and keeps friends whose room is null and whose online value is 1,
    /// then opens the invite panel with them.
    /// </summary>
    public void GetInvitedFirends()
    {
        Callback<string> _call = (string _str) =>
        {

            mCurrentCanInvitedLis.Clear();
            Debuger.Log(_str);
            JSONObject _json = new JSONObject(_str);
            JsonData _jd = JsonMapper.ToObject(_str);
            List<JSONObject> _friends = _json["list"].list;
            for (int i = 0; i < _friends.Count; i++)
            {


                bool _romID = _friends[i]["room"].IsNull;
                //如果好友还没有加入房间且在线，塞自己的房间邀请玩家加入
                int _online = (int)_friends[i]["online"].n;
                if (_romID && _online == 1)
                {
                    Debuger.Log(_friends[i]);
                    UserInforResult _result = new UserInforResult();
                    _result.user = new UserInfor();
                    _result.user.header = _friends[i]["header"].str;
                    _result.user.id = (int)_friends[i]["id"].n;
                    //不知道为啥JSONOBJECT读字符串会出bug
                    _result.user.username = _jd["list"][i]["username"].ToString();

                    mCurrentCanInvitedLis.Add(_result);
                }
            }
            LoadInivitedPanel();

        };
        PostToSevers.Instance.GetFriendList(_call);
    }

    /// <summary>
    /// Clears the previous selection, rebinds invite and close, then builds one row per friend.
    /// Rows are destroyed only by the close button.
    /// </summary>
    void LoadInivitedPanel()
    {
        mCurrIniviteLis.Clear();
        Transform _trans = canvas.FindChild("AllRoomInfor/RoomActionBtn/Invite/InvitePanel");
        _trans.gameObject.SetActive(true);
        RectTransform _par = _trans.FindChild("Scroll View/Viewport/Content") as RectTransform;
        //邀请按钮
        Button _invite = _trans.FindChild("InviteButton").GetComponent<Button>();
        // Invite sends one request per ticked id and leaves the panel open.
        _invite.onClick.RemoveAllListeners();
        _invite.onClick.AddListener(() =>
        {

            for (int i = 0; i < mCurrIniviteLis.Count; i++)
            {

                PostToSevers.Instance.InviteFirends(mCurrIniviteLis[i]);
            }

        });


        //关闭按钮
        Button _close = _trans.FindChild("CloseButton").GetComponent<Button>();
        _close.onClick.RemoveAllListeners();
        _close.onClick.AddListener(() =>
        {
            _trans.gameObject.SetActive(false);
            foreach (Transform t in _par)
            {
                Destroy(t.gameObject);
            }
        });

        Transform _never = _trans.FindChild("Never");
        if (mCurrentCanInvitedLis.Count == 0)
        {
            _never.gameObject.SetActive(true);
        }
        else
        {
            _never.gameObject.SetActive(false);
        }
        // Content height is 150 per friend, and row i sits at (height - 150) / 2 - i * 150, so
        // three friends give height 450 and rows at y 150, 0 and -150, top to bottom.
        UIControl.SetRectTransformSize(_par, new Vector2(485, 150 * mCurrentCanInvitedLis.Count));
        //加载界面
        for (int i = 0; i < mCurrentCanInvitedLis.Count; i++)
        {
            GameObject _go = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.InvitedFriendsObj);
            Button _btn = _go.transform.FindChild("ChoseButton").GetComponent<Button>();

            _go.transform.SetParent(_par);
            _go.transform.localScale = Vector3.one;
            (_go.transform as RectTransform).SetAnchoredPos(new Vector2(-50, (_par.rect.height - 150) / 2 - i * 150));

            RawImage _header = _go.GetComponent<RawImage>();
            Text _name = _go.transform.FindChild("Name").GetComponent<Text>();
            _name.text = mCurrentCanInvitedLis[i].user.username.ToString();
            UserInfor _infor = mCurrentCanInvitedLis[i].user;

            StartCoroutine(LoadingHeader(_infor, _header));

            _btn.GetComponent<Button>().onClick.AddListener(() =>
            {

                // The Chosed overlay doubles as the tick state; ticking adds the id string and
                // unticking removes it.
                Transform _choseMask = _go.transform.FindChild("Chosed");
                if (!_choseMask.gameObject.activeSelf)
                {
                    _choseMask.gameObject.SetActive(true);
                    mCurrIniviteLis.Add(_infor.id.ToString());
                }
                else
                {
                    _choseMask.gameObject.SetActive(false);
                    mCurrIniviteLis.Remove(_infor.id.ToString());
                }
            });
        }
    }
    #endregion

    #region 狼人杀人目标变更
    /// <summary>
    /// _playerIndex is the acting wolf's zero-based seat and _target the target's zero-based seat.
    /// With _isActive true the wolf's marker, labelled with its one-based seat, moves onto the
    /// target seat, green once confirmed and red otherwise; with false every marker returns to
    /// wolfKillTrans and is hidden.
    /// </summary>
    public void WolfVictimChange(int _playerIndex, int _target, bool _confirm, bool _isActive = false)
    {
        int _index = wolfPartner.FindIndex(index => _playerIndex == index.n);
        Debuger.Log(_index);
        if (_isActive)
        {
            Transform _targetTrans = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (_target + 1));
            Text _text = wolfKillIcon[_index].FindChild("Text").GetComponent<Text>();
            _text.text = (_playerIndex + 1).ToString();
            int _wolfCount = 0;
            // Markers already on the target are counted by the "Wolf_" name, and a newly arriving
            // marker goes to x -60 + 40 × count, so the second one sits at -20.
            foreach (Transform t in _targetTrans)
            {
                if (t.name.Contains("Wolf_"))
                {
                    _wolfCount++;
                }
            }
            // A marker already on this seat is not moved again; only its colour and label change.
            Transform _trans = _targetTrans.FindChild(wolfKillIcon[_index].name);
            if (_trans == null)
            {
                wolfKillIcon[_index].transform.gameObject.SetActive(true);
                wolfKillIcon[_index].transform.SetParent(_targetTrans);
                wolfKillIcon[_index].transform.localPosition = new Vector2(-60 + _wolfCount * 40, 0);
            }
            if (_confirm)
            {

                wolfKillIcon[_index].GetComponent<Image>().color = Color.green;
            }
            else
            {
                wolfKillIcon[_index].GetComponent<Image>().color = Color.red;
            }
        }
        else
        {
            foreach (Image t in wolfKillIcon)
            {
                t.transform.SetParent(wolfKillTrans);
                t.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region 身份下发
    /// <summary>
    /// 身份下发
    /// </summary>
    public void SendIdentity(int _mySelfIdent)
    {
        // The deal runs as a coroutine and returns straight away.
        StartCoroutine(SendIdentityAnim(_mySelfIdent));
    }


    /// <summary>
    /// After one frame every card is reset to (0, 110) and shown. Cards for active seats then fly
    /// to Player_k's border one at a time, 0.25 s each, so 12 seats take about 3 s. Only the local
    /// user's card shows the role face; on arrival the identity button and a chat line reveal the
    /// role. Each Pic_k needs a matching Player_k.
    /// </summary>
    IEnumerator SendIdentityAnim(int _mySelfIdent)
    {
        yield return 0;
        Transform _identPar = canvas.FindChild("AllRoomInfor/SendIdentity");
        Transform _playerPar = canvas.FindChild("AllRoomInfor/PlayerInfor");

        float _count = 0;
        float _waitTime = 0.25f;


        foreach (Transform t in _playerPar)
        {
            if (t.name.Contains("Player_") && t.gameObject.activeSelf)
            {
                _count++;
            }
        }
        foreach (Transform t in _identPar)
        {
            t.localPosition = new Vector3(0, 110, 0);
            t.gameObject.SetActive(true);
        }

        int _index = saveUserInfor.FindIndex(u_id => u_id.user.id == KillGameMainUI.Instance.userInfor.user.id);
        for (int i = 0; i < _identPar.childCount; i++)
        {
            Transform _ident = _identPar.FindChild("Pic_" + (i + 1));
            Transform _movePos = _playerPar.FindChild("Player_" + (i + 1));
            Debuger.Log(_ident.name + "     " + _movePos.name);
            string _identName = null;
            // _count holds the active seat count, so cards are dealt to indices 0 through _count - 1.
            if (_count > i)
            {
                // Only the local user's card gets a role texture; other cards arrive with the face
                // child hidden.
                if (_index == i)
                {
                    Texture2D _roleTexture = null;
                    switch (_mySelfIdent)
                    {

                        case 1:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Village"];
                            _identName = "村民";
                            break;
                        case 2:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Wolf"];
                            _identName = "狼人";
                            break;
                        case 4:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Hunter"];
                            _identName = "猎人";
                            break;
                        case 6:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Idiot"];
                            _identName = "白痴";
                            break;
                        case 5:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Prophet"];
                            _identName = "预言家";
                            break;
                        case 3:
                            _roleTexture = PublicResPool.totalTexture2DsDic["Witch"];
                            _identName = "女巫";
                            break;
                    }
                    _ident.GetChild(0).gameObject.SetActive(true);
                    _ident.GetChild(0).GetComponent<RawImage>().texture = _roleTexture;
                }
                else
                {
                    _ident.GetChild(0).gameObject.SetActive(false);
                }

                CommonManagerAPI.MoveTo(_ident.gameObject, _movePos.FindChild("PlayerBorder").position, _waitTime, false);

                yield return new WaitForSeconds(_waitTime);

                // The identity button and chat message wait until the own card has landed.
                if (_index == i)
                {
                    canvas.FindChild("AllRoomInfor/GameBtn/Identity").gameObject.SetActive(true);
                    ChatManager.Instance.ShowInfor("您当前的身份为" + _identName, "系统消息", string.Empty);
                    Debuger.Log(i + "       的身份是" + _mySelfIdent);
                }
                _ident.gameObject.SetActive(false);
            }
            else
            {
                // Cards past the active seat count are hidden at once without moving.
                _ident.gameObject.SetActive(false);
            }
        }


    }
    #endregion
}
