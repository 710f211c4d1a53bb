/*
 * Drives a player's in-game actions in a werewolf-style room UI. At Start it wires the action
 * buttons, each seat's PlayerBorder button and the cancel button. Pending server requests are
 * stored by name in requestDis, and at most one of them is the current target request in
 * mCurrRequestName. A seat click picks a target and rebinds the shared confirm button, which
 * answers the request through WolfKillSocket with action type 5. OnClickCancel answers or drops
 * what is pending and clears the selection. During the guide, confirms advance NewGuide instead of
 * using the socket, and while WolfKillSocket.Instance.isRecover is set, seat clicks and voice
 * messages go to RecoverGame.
 */
using System.Collections.Generic;
using SocketIO;
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public class WolfKillMain : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so other scripts reach the most recently awakened component through it.
    /// </summary>
    public static WolfKillMain Instance;
    public bool isStartGame;
    public Transform canvas;

    /// <summary>
    /// Matched by GameObject name in OnClickOnGameBtn and GetCurrentButton; element 1 is the one
    /// shown and hidden for the Elect_Down request, so the array order matters.
    /// </summary>
    public GameObject[] gameBtn;
    /// <summary>
    /// Each entry needs a child named PlayerBorder and a name of the form prefix_N, where N is the
    /// one-based seat number parsed on click.
    /// </summary>
    public GameObject[] playerBtn;
    /// <summary>
    /// Shared by every action; each new choice removes the old listeners before adding its own, so
    /// a confirm acts only on the latest choice.
    /// </summary>
    public Button confirmBtn;
    public Button cancelBtn;
    public GameObject SoundBtnPrefabs;
    /// <summary>
    /// Created on demand by NewSoundBtn when GetChatVoice receives a clip and none exists yet.
    /// </summary>
    public ChatButtonVoice mCurrSoundBtn;

    /// <summary>
    /// Role panel and common panel chosen by SetRoleBtn.
    /// </summary>
    Transform mRoleBtnPar;
    Transform mCommonBtnPar;

    GameObject choseGameBtn;
    /// <summary>
    /// Holds the PlayerBorder button that is highlighted and outlined, and is cleared on confirm,
    /// on cancel or when another seat is picked.
    /// </summary>
    Button mCurrChosePlayer;//选中的玩家
    /// <summary>
    /// Set when Boom or Elect_Down is armed, so cancel can reset that button's state.
    /// </summary>
    Button mCurrChoseGameBtn;

    public Button cashBtn;
    public Transform chatBtn;

    string mCurrentRequest;//当前请求的键值
    /// <summary>
    /// 请求类型
    /// </summary>
    public enum RequestType
    {
        /// <summary>
        /// 选择杀人
        /// </summary>
        Type_1,
        /// <summary>
        /// 变身
        /// </summary>
        Type_2,
        /// <summary>
        /// 女巫复活
        /// </summary>
        Type_3,
        /// <summary>
        /// 女巫杀死和保护
        /// </summary>
        Type_4,
        /// <summary>
        /// 预言家能力
        /// </summary>
        Type_5,
    }
    /// <summary>
    /// Maps a request name such as Knife, Save or Speech_keep to the value the server expects back;
    /// names are unique keys, so each name can be pending only once.
    /// </summary>
    public Dictionary<string, string> requestDis = new Dictionary<string, string>();
    public Dictionary<string, int> gameBtnSwitch = new Dictionary<string, int>();

    public Transform recoverSoundParent;

    /// <summary>
    /// Null means seat clicks open a player profile instead of choosing a target; only Type_1
    /// requests set it.
    /// </summary>
    public string mCurrRequestName;//当前请求所对应的动作

    public RequestType currRequestType;
    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // The loop variable is copied into gameObjHandle so each listener keeps its own button.
        foreach (GameObject gameBtn in gameBtn)
        {
            Button btn = gameBtn.GetComponent<Button>();
            GameObject gameObjHandle = gameBtn;
            btn.onClick.AddListener(() =>
            {
                OnClickOnGameBtn(gameObjHandle);
            });
        }
        foreach (GameObject player in playerBtn)
        {
            // The handler receives the PlayerBorder object, whose parent's name carries the seat
            // number.
            Button btn = player.transform.FindChild("PlayerBorder").GetComponent<Button>();
            GameObject gameObjHandle = btn.gameObject;
            btn.onClick.AddListener(() =>
            {
                OnClickOnPlayerBtn(gameObjHandle);
            });
        }
        cancelBtn.onClick.AddListener(() =>
        {
            OnClickCancel();
        });
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// 点击取消按钮
    /// </summary>
    public void OnClickCancel()
    {
        // During the guide, cancel does nothing, so guided steps cannot be skipped.
        if (NewGuide.Instance.isGuide)
        {
            return;
        }
        KillGameRoomUIManager.Instance.ClickGameBtnUI(false);
        if (mCurrChoseGameBtn != null)
        {
            KillGameRoomUIManager.Instance.SetGameButtonStaus(mCurrChoseGameBtn,KillGameRoomUIManager.GameButtonStaus.None);
        }

        if (mCurrChosePlayer != null)
        {
            mCurrChosePlayer.interactable = true;
            mCurrChosePlayer.GetComponent<Outline>().enabled = false;
            KillGameRoomUIManager.Instance.PlayerHighLightInGameChose(false, mCurrChosePlayer.transform);
            mCurrChosePlayer = null;
        }
        // Disarms confirm so a later press sends nothing until a new choice is made.
        confirmBtn.onClick.RemoveAllListeners();
        // A pending Speech_keep is answered with no value and dropped before anything else is
        // handled.
        if (requestDis.ContainsKey("Speech_keep"))
        {
            WolfKillSocket.Instance.SendRequest(5, requestDis["Speech_keep"]);
            requestDis.Remove("Speech_keep");
        }
        if (mCurrRequestName != null)
        {
            // Elect_Down is also excluded here, alongside the two named in the existing comment,
            // and Save, which is answered below. Any other pending request is answered with -1.
            if (requestDis.ContainsKey(mCurrRequestName) && mCurrRequestName != "Speech_keep"&&mCurrRequestName!="Kill"&&mCurrRequestName!="Elect_Down"&&mCurrRequestName!="Save")//说话时间保持请求和击杀请求不可被取消
            {
                WolfKillSocket.Instance.SendRequest(5, requestDis[mCurrRequestName],-1);
            }
        }
        // Save gets its own reply: a JSON object whose kill is -1, the same shape confirm sends
        // with a real seat index.
        if (mCurrRequestName != null)
        {
            if (requestDis.ContainsKey(mCurrRequestName))
            {
                if (requestDis.ContainsKey("Speech_keep"))
                {
                    WolfKillSocket.Instance.SendRequest(5, requestDis[mCurrRequestName]);
                }
                else if (mCurrRequestName == "Save")
                {
                    JSONObject json = new JSONObject();
                    json.AddField("kill", -1);//是几号杀了谁
                    json.AddField("save", false);//是否被毒过
                    WolfKillSocket.Instance.SendRequest(5, requestDis["Save"],json);
                }
            }
        }
        // The current request is forgotten only if it was still registered; otherwise
        // mCurrRequestName keeps its value.
        if (mCurrRequestName != null)
        {
            if (requestDis.ContainsKey(mCurrRequestName))
            {
                requestDis.Remove(mCurrRequestName);
                mCurrRequestName = null;
            }
        }
    }
    /// <summary>
    /// 身份更改
    /// </summary>
    /// <param name="_roleIndex">身份</param>
    public void SetRoleBtn(int _roleIndex)
    {
        // Every role panel under GameUIPar is hidden first, so only the common panel and the
        // role's own panel stay visible.
        Transform gameBtnTrans = canvas.FindChild("AllRoomInfor/GameBtn/GameUIPar");
        foreach (Transform tran in gameBtnTrans)
        {
            tran.gameObject.SetActive(false);
        }
        string handleText = null;
        // Only indices 1 to 6 map to a panel name; for example, 3 gives Witch. Index 1 resolves to
        // CommonUI itself, so the common panel is both panels.
        switch (_roleIndex)
        {
            case 1:
                handleText = "CommonUI";
                break;
            case 2:
                handleText = "Wolf";//狼人
                break;
            case 3:
                handleText = "Witch";//女巫
                break;
            case 4:
                handleText = "Hunter";//猎人
                break;
            case 5:
                handleText = "Prophet";//预言家
                break;
            case 6:
                handleText = "SB";//白痴
                break;
        }
        Transform par = gameBtnTrans.FindChild("CommonUI");
        par.gameObject.SetActive(true);
        mCommonBtnPar = par;

        Debuger.Log(handleText);
        par = gameBtnTrans.FindChild(handleText);
        par.gameObject.SetActive(true);

        mRoleBtnPar = par;
    }
    /// <summary>
    /// 游戏按钮设置
    /// </summary>
    /// <param name="_actionType">游戏状态</param>
    public void SetGameBtn(int _actionType,SocketIOEvent e)
    {
        string handleName = null;
        bool setSwitch=false;
        // Maps the server action type to a button name and an on/off flag: 7 and 8 switch Knife on
        // and off, 10 and 11 do the same for all, and 12 switches Check on.
        switch (_actionType)
        {
            case 7:
                handleName = "Knife";
                setSwitch = true;
                break;
            case 8:
                handleName = "Knife";
                setSwitch = false;
                break;
            case 10:
                handleName = "all";
                setSwitch = true;
                break;
            case 11:
                handleName = "all";
                setSwitch = false;
                break;
            case 12:
                handleName = "Check";
                setSwitch = true;
                break;
        }
    }
    /// <summary>
    /// 获取当前按钮
    /// </summary>
    /// <param name="_btnName">按钮名称</param>
    /// <returns>按钮</returns>
    Button GetCurrentButton(string _btnName)
    {
        Button handle = null;
        // Returns the first gameBtn entry whose name matches, or null if none does.
        foreach (GameObject btn in gameBtn)
        {
            if (btn.name == _btnName)
            {
                handle = btn.GetComponent<Button>();
                break;
            }
        }
        return handle;
    }
    /// <summary>
    /// 添加请求到请求字典
    /// </summary>
    /// <param name="_requeType">请求类型</param>
    /// <param name="_value">请求值</param>
    public void AddRequestInDis(bool _add, string _requeType, string _value, RequestType _type = RequestType.Type_1)
    {
        // When _add is true, a request other than Speech_keep first adjusts the UI by type. Type_4
        // Elect_Down shows gameBtn[1], Type_1 opens the game button UI, and Type_3 only logs.
        if (_add)
        {
            if (_requeType != "Speech_keep")
            {
                Debuger.LogWarning(_requeType);
                switch (_type)
                {
                    case RequestType.Type_3:
                    case RequestType.Type_4:
                        if (_type == RequestType.Type_3)
                        {
                            Debuger.Log("弹框操作");
                        }
                        else if (_type == RequestType.Type_4)
                        {
                            Debuger.Log("按钮点选操作");
                            if (_requeType == "Elect_Down")
                            {
                                gameBtn[1].gameObject.SetActive(true);
                            }
                            else if (_requeType == "Boom")
                            {
                            }
                        }
                        break;
                    default:
                        if (_type == RequestType.Type_1)
                        {
                            KillGameRoomUIManager.Instance.ClickGameBtnUI(true);
                        }
                        break;
                }
            }
            // Dictionary.Add throws if the name is already pending, so each request must be
            // removed, by cancel, confirm or the false branch, before it can arrive again.
            requestDis.Add(_requeType, _value);

            // Only Type_1 requests become the target of seat clicks; others such as Elect_Down
            // stay in requestDis until removed.
            if (_type == RequestType.Type_1)
            {
                mCurrRequestName = _requeType;
                currRequestType = _type;
            }
        }
        else
        {
            // Removal hides the Elect_Down button if that is the request. Whichever name is
            // removed, it clears the current request and the armed game button and closes the game
            // button UI.
            if (_requeType == "Elect_Down")
            {
                gameBtn[1].gameObject.SetActive(false);
            }
            else if (_requeType == "Boom")
            {
            }
            if (requestDis.ContainsKey(_requeType))
            {
                requestDis.Remove(_requeType);
            }
            mCurrRequestName = null;
            mCurrChoseGameBtn = null;
            KillGameRoomUIManager.Instance.ClickGameBtnUI(false);
        }
    }
    /// <summary>
    /// 游戏按钮点击
    /// </summary>
    public void OnClickOnGameBtn(GameObject _btn)
    {
        // Only Boom and Elect_Down are handled. Each marks its button as chosen and arms confirm;
        // nothing is sent until confirm is pressed.
        switch (_btn.name)
        {
            case "Boom":
                confirmBtn.onClick.RemoveAllListeners();
                KillGameRoomUIManager.Instance.SetGameButtonStaus(_btn.GetComponent<Button>(), KillGameRoomUIManager.GameButtonStaus.Chose);
                mCurrChoseGameBtn = _btn.GetComponent<Button>();
                confirmBtn.onClick.AddListener(() =>
                {
                    if (!NewGuide.Instance.isGuide)
                    {
                        WolfKillSocket.Instance.WolfBOOM();
                    }
                    else
                    {
                        // In the guide, confirming Boom advances only at step 22.
                        if (NewGuide.Instance.guideProgress == 22)
                        {
                            NewGuide.Instance.NextGuideProcess();
                        }
                    }
                    KillGameRoomUIManager.Instance.SetGameButtonStaus(_btn.GetComponent<Button>(), KillGameRoomUIManager.GameButtonStaus.None);
                });
                break;
            case "Elect_Down":
                confirmBtn.onClick.RemoveAllListeners();
                mCurrChoseGameBtn = _btn.GetComponent<Button>();
                KillGameRoomUIManager.Instance.SetGameButtonStaus(_btn.GetComponent<Button>(), KillGameRoomUIManager.GameButtonStaus.Chose);
                confirmBtn.onClick.AddListener(() =>
                {
                    // Confirming Elect_Down hides the button and resets its state before the
                    // request is sent. In the guide, it advances only at steps 18 or 20.
                    _btn.gameObject.SetActive(false);
                    KillGameRoomUIManager.Instance.SetGameButtonStaus(_btn.GetComponent<Button>(), KillGameRoomUIManager.GameButtonStaus.None);
                    if (!NewGuide.Instance.isGuide)
                    {
                        WolfKillSocket.Instance.ElectDown();
                    }
                    else
                    {
                        if (NewGuide.Instance.guideProgress == 18 || NewGuide.Instance.guideProgress == 20)
                        {
                            NewGuide.Instance.NextGuideProcess();
                        }
                    }
                });
                break;
        }
    }
    /// <summary>
    /// 播放聊天内容
    /// </summary>
    /// <param name="_content">聊天内容</param>
    /// <param name="_senderId">发送者id</param>
    /// <param name="_type">语音和文字</param>
    public void TalkingContent(string _content,int _senderId, int _type,int _channel = 0)
    {
        // Voice (_type 1) is played only while isRecover is set. Any other _type is treated as
        // text.
        if (_type == 1)
        {
            if (WolfKillSocket.Instance.isRecover)
            {
                Debuger.Log("语音消息");
                if (string.IsNullOrEmpty(_content))
                {
                    return;
                }
                string audioString = _content;
                string[] results = _content.Split('/');
                // The recorded clip is found by file name without extension; for example,
                // a/b/123.amr gives the key 123.
                string audioValue = results[results.Length - 1];
                audioValue=audioValue.Split('.')[0];
                GameObject handle = SoundManager.PlayTempSound(RecoverGame.Instance.mRecoverRecordArray[audioValue], 90f, 1.0f);
                // Recovered clips are parented under recoverSoundParent and named recoverSound.
                handle.transform.SetParent(recoverSoundParent);
                handle.name = "recoverSound";
                return;
            }
        }
        else
        {
            // _senderId is a zero-based seat index into saveUserInfor; the chat shows it
            // one-based, so 0 appears as 1.
            string userName = KillGameRoomUIManager.Instance.saveUserInfor[_senderId].user.username;
            ChatManager.Instance.ShowInfor(_content, userName, (_senderId+1).ToString(), _channel);
        }
    }
    /// <summary>
    /// Coroutine that waits for the download, then plays the clip unless the sender is the local
    /// user, so the user does not hear themselves. It then adds the clip to the current voice
    /// button, creating one if needed.
    /// </summary>
    IEnumerator GetChatVoice(string _url,int _senderID)
    {
        WWW _www = new WWW(_url);
        Debuger.Log(_url);
        yield return _www;
        int _id = KillGameRoomUIManager.Instance.saveUserInfor[_senderID].user.id;
        if (_id != KillGameMainUI.Instance.userInfor.user.id)
        {
            SoundManager.PlayTempSound(_www.audioClip, 1f);
        }
        if (mCurrSoundBtn == null)
        {
            NewSoundBtn();
        }
        mCurrSoundBtn.clipArray.Add(_www.audioClip);
        Debuger.Log(_www.audioClip.samples);
        // The WWW is disposed only after its clip has been played and stored.
        _www.Dispose();
    }
    /// <summary>
    /// 玩家点击
    /// </summary>
    /// <param name="_btn"></param>
    void OnClickOnPlayerBtn(GameObject _btn)
    {
        // Seat index from the parent name; for example, Player_4 gives 3.
        int _index = int.Parse(_btn.transform.parent.name.Split('_')[1]) - 1;
        if (WolfKillSocket.Instance.isRecover)
        {
            // In recover mode, the seat number is passed one-based and no other handling runs.
            RecoverGame.Instance.OnClickPlayerRecover(_index + 1);
            return;
        }
        if (!isStartGame)
        {
            // Before the game starts, an empty seat (user id -1) is a seat-switch request. An
            // occupied seat opens that player's profile.
            UserInforResult saveTempUser = KillGameRoomUIManager.Instance.saveUserInfor[_index];
            int subIndex = KillGameRoomUIManager.Instance.saveUserInfor.FindIndex((UserInforResult user) =>
            {
                return user.user.id == KillGameMainUI.Instance.userInfor.user.id;
            });
            Debuger.Log(subIndex);
            // The Ready marker checked belongs to the local user's own seat, found by matching
            // user ids in saveUserInfor.
            Transform readyRoot = canvas.FindChild("AllRoomInfor/PlayerInfor/Player_" + (subIndex + 1)).FindChild("Ready");
            Image readyRoomSprie = readyRoot.GetComponent<Image>();
            if (saveTempUser.user.id == -1)
            {
                // Seats are switched only when the local Ready marker is hidden or shows that
                // sprite; otherwise only a log is written.
                if (!readyRoot.gameObject.activeSelf || readyRoomSprie.sprite.name == "fangjian-06")
                {
                    Debuger.Log("换座位");
                    WolfKillSocket.Instance.SwitchSeat(_index);
                }
                else
                {
                    Debuger.Log("请取消准备");
                }
            }
            else
            {
                Debuger.Log("查看" + (_index + 1) + "信息");
                KillGameRoomUIManager.Instance.PlayerInforUI(_index);
            }
        }
        else
        {
            // During the game, with no pending Type_1 request, a seat click just shows the
            // profile.
            if (mCurrRequestName == null)
            {
                KillGameRoomUIManager.Instance.PlayerInforUI(_index);
                Debuger.Log("查看信息");
            }
            else
            {
                int index = int.Parse(_btn.transform.parent.name.Split('_')[1]) - 1;
                int actionType = 5;
                // A previous pick is unhighlighted first, so only one seat is outlined at a time.
                if (mCurrChosePlayer != null)//如果不为空就说明选择过，再点
                {
                    mCurrChosePlayer.interactable = true;
                    mCurrChosePlayer.GetComponent<Outline>().enabled = false;
                    KillGameRoomUIManager.Instance.PlayerHighLightInGameChose(false, mCurrChosePlayer.transform);
                    mCurrChosePlayer = null;
                }
                mCurrChosePlayer = _btn.GetComponent<Button>();
                mCurrChosePlayer.GetComponent<Outline>().enabled = true;
                KillGameRoomUIManager.Instance.PlayerHighLightInGameChose(true, mCurrChosePlayer.transform);
                // For Knife, the pick is reported at once with false, and again with true on
                // confirm.
                if (mCurrRequestName == "Knife")
                {
                    WolfKillSocket.Instance.ChangeVictim(index, false);
                }
                confirmBtn.onClick.RemoveAllListeners();
                // The listener captures index and actionType 5 but reads mCurrRequestName when
                // confirm is pressed, so a request cancelled in between sends nothing.
                confirmBtn.onClick.AddListener(() =>
                {
                    if (!NewGuide.Instance.isGuide)
                    {
                        if (mCurrRequestName != null)
                        {
                            if (mCurrRequestName == "Knife")
                            {
                                WolfKillSocket.Instance.ChangeVictim(index, true);
                            }
                            // Save replies with a JSON carrying the chosen seat index and posts a
                            // one-based system message. Every other request sends the index alone.
                            if (mCurrRequestName == "Save")
                            {
                                JSONObject json = new JSONObject();
                                json.AddField("kill", index);//是几号杀了谁
                                json.AddField("save", false);//是否被毒过
                                ChatManager.Instance.ShowInfor("你毒死了"+(index+1)+"号", "系统消息", string.Empty, 0);
                                WolfKillSocket.Instance.SendRequest(actionType, requestDis["Save"], json);
                            }
                            else
                            {
                                WolfKillSocket.Instance.SendRequest(actionType, requestDis[mCurrRequestName], index);
                            }
                            KillGameRoomUIManager.Instance.ClickGameBtnUI(false);
                            KillGameRoomUIManager.Instance.PlayerHighLightInGameChose(false, mCurrChosePlayer.transform);
                            mCurrChosePlayer.interactable = true;
                            mCurrChosePlayer.GetComponent<Outline>().enabled = false;
                            mCurrChosePlayer = null;
                            // With the request name cleared, the next player click opens a profile
                            // instead of choosing a target, and a later confirm sends nothing.
                            mCurrRequestName = null;
                            confirmBtn.onClick.RemoveAllListeners();
                        }
                    }
                    else
                    {
                        // In the guide, confirm marks the chosen seat dead, using the one-based
                        // number from the parent name, ends the hunter guide and posts a kill
                        // message, without contacting the server.
                        KillGameRoomUIManager.Instance.ClickGameBtnUI(false);
                        int _indexText = int.Parse(mCurrChosePlayer.transform.parent.name.Split('_')[1]);
                        KillGameRoomUIManager.Instance.PlayerDeathUI(_indexText, false);
                        KillGameRoomUIManager.Instance.PlayerHighLightInGameChose(false, mCurrChosePlayer.transform);
                        NewGuide.Instance.HunterEndGuide();
                        ChatManager.Instance.ShowInfor("成功杀死了" + _indexText + "号玩家", "系统", string.Empty, 0);
                    }
                });
            }
        }
    }
    public void NewSoundBtn()
    {
        // The prefab is instantiated without a parent.
        mCurrSoundBtn = Instantiate(SoundBtnPrefabs).GetComponent<ChatButtonVoice>();
    }
}
