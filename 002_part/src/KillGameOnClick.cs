/*
 * Wires the lobby screen's buttons to navigation, room creation, matchmaking, rankings, shop,
 * replays, friend search and daily sign-in. Start attaches every click handler once, and each
 * closure captures its own button. Most handlers either slide panels with MoveFirstUI (a
 * horizontal page switch) or MoveSecondUI (a vertical overlay), or send a request through
 * PostToSevers, whose string reply comes back to a callback. Replies are rendered either here or
 * by KillGameMainUI, which also holds the "current" room list, ranking panel and shop panel that
 * these handlers swap in and out. The room-creation dialog keeps its choices in mSpeechTime and
 * mGameType until the confirm button sends them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
/// <summary>
/// Handlers only work once Start has run, because every listener is attached there rather than in
/// the scene.
/// </summary>
public class KillGameOnClick : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static KillGameOnClick Instance;
    public Transform uicanvas;
    public Transform newGuidePar;
    /// <summary>
    /// OnClickMainUI matches a button's name against the children of halfContent to pick the page
    /// to slide in; element 0 is opened at startup.
    /// </summary>
    public Button[] mainBtnUI;
    public Button[] mainHeaderInforBtn;
    public Button[] playerInforBtn;
    public Button[] rankingBtn;
    public Button[] roomReturnBtn;
    public Button[] gameTypeBtn;
    public Button creatRoomBtn;
    public Button creatRoomOk;
    public Button creatRoomCancel;
    public Button[] StartGameBtn;
    public Button[] RecoverBtnLis;
    public Button[] ShoreBtnLis;
    public Button SettingsBtn;
    public Button InforQuitBtn;
    public Button findFriendsBtn;
    public Button SettingCloseBtn;
    public Button AnnoucementCloseBtn;
    public Button quickGameBtn;
    public Transform halfContent;
    public Transform playerInforContent;
    public Button CancelMatch;
    public Button[] speechTimeBtnArray;
    public Button[] gameNumBtnArray;
    public Button InforImageBtn;
    public Button InforPropBtn;
    public Button BagReturnBtn;
    public Button CashBtn;
    public Button roleBtn;
    public Button announcementBtn;
    public Button signOpenBtn;
    public Button signBtn;
    public Button signCloseBtn;
    /// <summary>
    /// Set only in the sign-in reply chain; while it is false, opening the board or pressing sign
    /// sends requests.
    /// </summary>
    private bool hasSign;
    /// <summary>
    /// Speech time sent to NewGameRoom; OnClickChoseSpeechTime sets it to 30, 60, 75, 90 or 120.
    /// </summary>
    private int mSpeechTime = 30;
    /// <summary>
    /// Room type code sent to NewGameRoom. OnClickChoseGameType maps Nine to 2, Ten to 3, Twelve to
    /// 1 and Fifteen to 4, the same codes OnClickGameType passes when listing rooms.
    /// </summary>
    private int mGameType = 1;
    /// <summary>
    /// Cleared only inside the announcement reply callback, so later clicks show the already loaded
    /// board without a new request.
    /// </summary>
    private bool isFirstClick = true;
    /// <summary>
    /// Set by OnClickMainUI to the tab button that triggered a page slide.
    /// </summary>
    private Button mCurrClickBtn;
    // Use this for initialization
    void Start()
    {
        Instance = this;
        //角色
        roleBtn.onClick.AddListener(() =>
        {
            // Direction -1 slides the Role overlay to its resting position (0,0).
            var par = uicanvas.FindChild("HallUI/Content/Role");
            MoveSecondUI(par, -1);
        });
        //公告
        announcementBtn.onClick.AddListener(() =>
        {
            var announcementPar = uicanvas.FindChild("HallUI/Content/BelletinBoard");
            // The first open fetches announcement 1 and shows the board only when the reply
            // arrives. Until then isFirstClick stays true, so every click before the reply sends
            // another request.
            if (isFirstClick)
            {
                Callback<string> callBack = (str) =>
                {
                    KillGameMainUI.Instance.GetAnnoucement(str);
                    announcementPar.gameObject.SetActive(true);
                    isFirstClick = false;
                };
                PostToSevers.Instance.GetAnnouncement(1, callBack);

            }
            else
            {
                announcementPar.gameObject.SetActive(true);
            }
        });
        AnnoucementCloseBtn.onClick.AddListener(() =>
        {
            // The close button sits two levels below the board it hides.
            AnnoucementCloseBtn.transform.parent.parent.gameObject.SetActive(false);
        });
        //签到
        signOpenBtn.onClick.AddListener(() =>
        {
            // Opening always shows the board. Award info is fetched only while hasSign is false,
            // and each of the two reply callbacks fills one of GetSignInfo's two slots while
            // passing an empty string for the other.
            var signPar = uicanvas.FindChild("HallUI/Content/SignBoard");
            signPar.SetActive(true);
            if (!hasSign)
            {
                Callback<string> callBack1 = (_signStr) =>
                {
                    KillGameMainUI.Instance.GetSignInfo(_signStr, string.Empty);
                };
                Callback<string> callBack2 = (_signInStr) =>
                {
                    KillGameMainUI.Instance.GetSignInfo(string.Empty, _signInStr);
                };
                PostToSevers.Instance.GetSignAward(callBack1, callBack2);
            }
        });
        signBtn.onClick.AddListener(() =>
        {
            // Signing in is a chain. SignEveryDay runs first, and its reply triggers GetSignAward
            // to refresh both info slots. Only the second award reply sets hasSign and disables
            // the button, which stops further sign-ins for as long as this component lives.
            if (!hasSign)
            {
                Callback<string> callBack = (_sign) =>
                {
                    Callback<string> callBack1 = (_signStr) =>
                    {
                        KillGameMainUI.Instance.GetSignInfo(_signStr, string.Empty);
                    };
                    Callback<string> callBack2 = (_signInStr) =>
                    {
                        hasSign = true;
                        signBtn.interactable = false;
                        KillGameMainUI.Instance.GetSignInfo(string.Empty, _signInStr);
                    };
                    PostToSevers.Instance.GetSignAward(callBack1, callBack2);
                };
                PostToSevers.Instance.SignEveryDay(callBack);
            }
        });
        signCloseBtn.onClick.AddListener(() => { signCloseBtn.transform.parent.SetActive(false); });
        // Runs before the mainBtnUI listeners below are attached, so the first tab is opened in
        // code at startup; OnClickMainUI also hides every new-guide overlay under newGuidePar.
        OnClickMainUI(mainBtnUI[0].gameObject);
        BagReturnBtn.onClick.AddListener(() =>
        {
            // The bag and the player info panel share a grandparent, so closing the bag shows its
            // sibling PlayerInforContent again.
            BagReturnBtn.transform.parent.parent.gameObject.SetActive(false);
            var playerInfor = BagReturnBtn.transform.parent.parent.parent.FindChild("PlayerInforContent");
            playerInfor.gameObject.SetActive(true);
        });
        InforImageBtn.onClick.AddListener(() =>
        {
            // The Image and Prop tabs mirror each other: each turns on its own highlight, sizes
            // the scroll content for its own item count, resets its parent to (0,0) and shows only
            // that parent.
            InforPropBtn.GetComponent<Image>().enabled = false;
            InforImageBtn.GetComponent<Image>().enabled = true;
            RectTransform content = uicanvas.FindChild("HallUI/Content/Player/Content/BagContent/Scroll View/Viewport/Content") as RectTransform;
            Transform _imagePar = content.FindChild("ImageParent");
            Transform _propPar = content.FindChild("PropParent");
            // Items are counted in pairs: ceil(childCount/2) rows of 240 plus 180. For 5 images,
            // ceil(2.5)=3, so the height is 3*240+180=900.
            Completion.UIControl.SetRectTransformSize(content, new Vector2(content.rect.width, (Mathf.CeilToInt((float)_imagePar.childCount / 2)) * 240 + 180));
            Completion.UIControl.SetAnchoredPos(_imagePar as RectTransform, new Vector2(0, 0));
            _imagePar.gameObject.SetActive(true);
            _propPar.gameObject.SetActive(false);
        });
        InforPropBtn.onClick.AddListener(() =>
        {
            InforPropBtn.GetComponent<Image>().enabled = true;
            InforImageBtn.GetComponent<Image>().enabled = false;
            RectTransform content = uicanvas.FindChild("HallUI/Content/Player/Content/BagContent/Scroll View/Viewport/Content") as RectTransform;
            Transform _propPar = content.FindChild("PropParent");
            Transform _imagePar = content.FindChild("ImageParent");
            // Same pair-based height as the image tab, computed from the prop parent's child
            // count.
            Completion.UIControl.SetRectTransformSize(content, new Vector2(content.rect.width, ((int)Mathf.CeilToInt((float)_propPar.childCount / 2)) * 240 + 180));
            Completion.UIControl.SetAnchoredPos(_propPar as RectTransform, new Vector2(0, 0));
            _imagePar.gameObject.SetActive(false);
            _propPar.gameObject.SetActive(true);
        });
        foreach (var item in gameTypeBtn)
        {
            // Each closure captures a local copy of its own button, so every handler receives the
            // object that was clicked.
            var gameObj = item.gameObject;
            item.onClick.AddListener(() => { OnClickGameType(gameObj); });
        }

        foreach (var item in ShoreBtnLis)
        {
            var _go = item.gameObject;
            item.onClick.AddListener(() => { OnClickShoreBtn(_go); });
        }

        foreach (var item in rankingBtn)
        {
            var temp_go = item.gameObject;
            item.onClick.AddListener(() => { OnClickRanking(temp_go); });
        }

        //充值
        CashBtn.onClick.AddListener(() =>
        {
            // Opening the cash shop slides it in as an overlay and requests goods list type 2,
            // which SetCashShore renders.
            var _cashUI = uicanvas.FindChild("HallUI/Content/CashShore");
            var _return = _cashUI.FindChild("Return").GetComponent<Button>();
            // Clearing the Return listeners first leaves exactly one close handler, however often
            // the shop is opened.
            _return.onClick.RemoveAllListeners();
            _return.onClick.AddListener(() => { MoveSecondUI(_cashUI, 1); });
            MoveSecondUI(_cashUI, -1);
            Callback<string> callBack = KillGameMainUI.Instance.SetCashShore;
            PostToSevers.Instance.Goodslist(callBack, 2);
        });
        //主页面
        CancelMatch.onClick.AddListener(delegate ()
        {
            // Matching stops only after the server confirms the cancel. StartGameBtn[1] is then
            // disabled and re-enabled through a delayed action of 5, in the same units as the 0.2
            // slide times passed to CommonManagerAPI.
            Callback<string> callBacek = (_str) =>
            {
                MatchSystem.Instance.StartMatch(false);
                var _startBtn = StartGameBtn[1].GetComponent<Button>();
                _startBtn.interactable = false;
                CommonManagerAPI.Invoke(() => { _startBtn.interactable = true; }, 5);
            };
            PostToSevers.Instance.CancelMatch(callBacek);
        });
        SettingCloseBtn.onClick.AddListener(() => { SettingCloseBtn.transform.parent.gameObject.SetActive(false); });
        // SerachFriends reads the search text from the sibling InputField named Find under this
        // button's parent.
        findFriendsBtn.onClick.AddListener(() => { SerachFriends(findFriendsBtn.transform); });
        //退出游戏
        InforQuitBtn.onClick.AddListener(() => { InforQuitBtn.transform.parent.gameObject.SetActive(false); });
        //快速游戏
        quickGameBtn.onClick.AddListener(() => { PostToSevers.Instance.QuickJoin(); });
        //设置
        SettingsBtn.onClick.AddListener(() =>
        {
            uicanvas.FindChild("SettingsList").gameObject.SetActive(true);
        });
        //复盘
        foreach (var item in RecoverBtnLis)
        {
            var _button_GO = item.gameObject;
            item.onClick.AddListener(() => { OnClickRecover(_button_GO); });
        }
        //主页面按钮
        foreach (var item in mainBtnUI)
        {
            var _go = item.gameObject;
            item.onClick.AddListener(() => { OnClickMainUI(_go); });
        }
        //玩家信息按钮
        foreach (var item in playerInforBtn)
        {
            var _playerInforBtn = item.gameObject;
            item.onClick.AddListener(() => { OnClickPlayerInforBtn(_playerInforBtn); });
        }
        //加入房间UI返回按钮
        foreach (var item in roomReturnBtn)
        {
            var main__go = item;
            // Return buttons sit two levels below the overlay they close. Direction 1 slides that
            // overlay to (0,1920) and then hides it.
            item.onClick.AddListener(() => { MoveSecondUI(main__go.transform.parent.parent, 1); });
        }
        //开始游戏
        foreach (var item in StartGameBtn)
        {
            var _startGameBtn = item.gameObject;
            item.onClick.AddListener(() => { OnClickStartGameBtn(_startGameBtn); });
        }
        //创建房间按钮
        creatRoomBtn.onClick.AddListener(() => { CreatRoomEvent(); });
        creatRoomOk.onClick.AddListener(() =>
        {
            // Both values are read from the dialog that is the confirm button's parent.
            string _roomName = creatRoomOk.transform.parent.FindChild("RoomName/InputField").GetComponent<InputField>().text;
            string _roomPwd = creatRoomOk.transform.parent.FindChild("RoomPassWordTex/InputField").GetComponent<InputField>().text;
            // A password must be empty or at least 6 characters long; a shorter non-empty one is
            // rejected with only a log line. An empty password is then sent as "0", and an empty
            // name is replaced by a default room title.
            if (_roomPwd.Length < 6 && _roomPwd != string.Empty)
            {
                Debuger.Log("密码不规范");
                return;
            }
            if (_roomPwd == string.Empty)
            {
                _roomPwd = "0";
            }
            if (string.IsNullOrEmpty(_roomName))
            {
                _roomName = "大家一起来玩游戏吧";
            }
            // During the guide no request is sent. The guide advances, the dialog is moved back
            // under StartGame/Content, its room name is written into AllRoomInfor locally, and the
            // dialog is hidden.
            if (NewGuide.Instance.isGuide)
            {
                NewGuide.Instance.NextGuideProcess();
                var uiPar = uicanvas.FindChild("HallUI/Content/StartGame/Content");
                creatRoomOk.transform.parent.SetParent(uiPar);
                uicanvas.FindChild("AllRoomInfor/RoomInfor/Text").GetComponent<Text>().text = _roomName;
                creatRoomOk.transform.parent.SetActive(false);
            }
            else
            {
                // Arguments are the type code, the room name, a fixed "1", the speech time, the
                // reply callback and finally the password.
                PostToSevers.Instance.NewGameRoom(mGameType.ToString(), _roomName, "1", mSpeechTime.ToString(),
                (str) =>
                {
                    Debuger.Log(str);
                    JsonData jd = JsonMapper.ToObject(str);
                    // Only error "0" opens the room. Any other value leaves the dialog open, and
                    // the reply is only logged.
                    if (jd["error"].ToString() == "0")
                    {
                        // The room's logic server URL, id, server id, lock flag and name are
                        // passed to JoinRoomUI as strings.
                        string _url = jd["room"]["logic_server_url"].ToString();
                        string _roomID = jd["room"]["id"].ToString();
                        string _gameType = jd["room"]["server_id"].ToString();
                        string _isLoked = jd["room"]["locked"].ToString();
                        string _name = jd["room"]["name"].ToString();
                        KillGameMainUI.Instance.JoinRoomUI(_name, _url, _roomID, _gameType, _isLoked);
                        // Tells the socket that this room was joined by creation rather than by
                        // matchmaking.
                        WolfKillSocket.Instance.isMatch = false;
                        creatRoomOk.transform.parent.gameObject.SetActive(false);
                        Debuger.Log(str);
                    }
                }, _roomPwd);
            }


        });
        creatRoomCancel.onClick.AddListener(() =>
        {
            // During the guide this button does nothing, so the dialog cannot be dismissed until
            // the guide moves on.
            if (NewGuide.Instance.isGuide)
                return;
            creatRoomCancel.transform.parent.gameObject.SetActive(false);
        });
        foreach (var item in speechTimeBtnArray)
        {
            var _obj = item.gameObject;
            item.onClick.AddListener(() => { OnClickChoseSpeechTime(_obj); });
        }
        foreach (var item in gameNumBtnArray)
        {
            var _obj = item.gameObject;
            item.onClick.AddListener(() => { OnClickChoseGameType(_obj); });
        }
        foreach (var item in mainHeaderInforBtn)
        {
            var _go = item.gameObject;
            item.onClick.AddListener(() => { OnClickMainHeaderButton(_go); });
        }

    }
    /// <summary>
    /// Resets the creation dialog each time it opens: both input fields are cleared and the third
    /// speech-time and third room-size buttons are selected. In guide mode, the create button is
    /// reparented beside the dialog and the guide advances.
    /// </summary>
    public void CreatRoomEvent()
    {
        // The OnClickChose calls below overwrite these defaults.
        mSpeechTime = 30;
        mGameType = 1;
        var creatRoomUI = uicanvas.FindChild("HallUI/Content/StartGame/Content/CreatRoomUI");
        creatRoomUI.gameObject.SetActive(true);
        creatRoomUI.FindChild("RoomName/InputField").GetComponent<InputField>().text = string.Empty;
        creatRoomUI.FindChild("RoomPassWordTex/InputField").GetComponent<InputField>().text = string.Empty;
        OnClickChoseSpeechTime(speechTimeBtnArray[2].gameObject);
        OnClickChoseGameType(gameNumBtnArray[2].gameObject);
        if (NewGuide.Instance.isGuide)
        {
            var _par = creatRoomUI.parent;
            creatRoomBtn.transform.SetParent(_par);
            NewGuide.Instance.NextGuideProcess();
        }
    }
    /// <summary>
    /// 处理单击导航栏玩家头像下边按钮
    /// </summary>
    /// <param name="_obj"></param>
    private void OnClickMainHeaderButton(GameObject _obj)
    {
        // Dispatches on the clicked object's name; the strings "3" and "2" are passed to
        // KillGameMainUI unchanged, and any other name does nothing.
        if (_obj.name == "NameBG")
        {
            Debuger.Log("调用改名功能");
            KillGameMainUI.Instance.UseReNameCard("3");
        }
        if (_obj.name == "SystemInforBG")
        {
            Debuger.Log("发送喇叭功能");
            KillGameMainUI.Instance.UseWorldSpeak("2");
        }
        if (_obj.name == "HeaderBorder")
        {
            Debuger.Log("修改头像");
            PostToSevers.Instance.GetAvatorUpLoadToken();
        }
    }
    /// <summary>
    /// 选择时间
    /// </summary>
    /// <param name="_obj"></param>
    private void OnClickChoseSpeechTime(GameObject _obj)
    {
        // The selected button is shown by making it non-interactable after re-enabling all the
        // others. If the name matches none of the five cases, the button still appears selected
        // but mSpeechTime keeps its old value.
        foreach (var item in speechTimeBtnArray)
        {
            item.interactable = true;
        }
        _obj.GetComponent<Button>().interactable = false;
        if (_obj.name == "Thirty")
        {
            mSpeechTime = 30;
        }
        if (_obj.name == "Sixty")
        {
            mSpeechTime = 60;
        }
        if (_obj.name == "SeventyFive")
        {
            mSpeechTime = 75;
        }
        if (_obj.name == "Ninety")
        {
            mSpeechTime = 90;
        }
        if (_obj.name == "LongHundred")
        {
            mSpeechTime = 120;
        }
    }
    /// <summary>
    /// 选择房间人数
    /// </summary>
    /// <param name="_obj"></param>
    private void OnClickChoseGameType(GameObject _obj)
    {
        // Selection works the same way as for speech time; an unmatched name such as Fifteen's
        // absence leaves mGameType unchanged.
        foreach (var item in gameNumBtnArray)
        {
            item.interactable = true;
        }
        _obj.GetComponent<Button>().interactable = false;
        if (_obj.name == "Nine")
        {
            mGameType = 2;
        }
        if (_obj.name == "Ten")
        {
            mGameType = 3;
        }
        if (_obj.name == "Twelve")
        {
            mGameType = 1;          //天使会出现
        }
        if (_obj.name == "Fifteen")
        {
            mGameType = 4;
        }
    }
    // Update is called once per frame
    void Update()
    {
    }
    //复盘列表点击切换
    private void OnClickRecover(GameObject _obj)
    {
        // Switches the replay tabs. The banner slides to the clicked button, only the content
        // child with the same name stays active, and that child is stored in _parent so the reply
        // callbacks can fill it.
        RectTransform _content = uicanvas.FindChild("HallUI/Content/RecoverContent/Scroll View/Viewport/Content") as RectTransform;
        Transform _parent = null;
        Transform _banner = _obj.transform.parent.FindChild("Banner");
        foreach (var item in RecoverBtnLis)
        {
            if (item.name != _obj.name)
                continue;
            // The banner is a sibling of the clicked button and moves to that button's local
            // position in 0.2.
            CommonManagerAPI.MoveTo(_banner.gameObject, item.transform.localPosition, 0.2f, true);
        }
        foreach (Transform item in _content)
        {
            if (item.name == _obj.name)
            {
                item.gameObject.SetActive(true);
                _parent = item;
            }
            else
                item.gameObject.SetActive(false);
        }
        // Recommend only logs; its page is shown by the loop above and nothing is fetched for it.
        if (_obj.name == "Recommend")
        {
            Debuger.Log("推荐");
        }
        if (_obj.name == "Recent")
        {
            Debuger.Log("最近游戏");
            // Recent games are listed, and each row's button buys the replay through
            // UseRecoverCard with that game's id.
            Callback<string> callBack = (str) =>
            {
                JSONObject json = new JSONObject(str);
                int length = json["list"].list.Count;
                // Content height is length*320+200; for 3 games this gives 1160.
                Completion.UIControl.SetRectTransformSize(_content, new Vector2(_content.rect.width, length * 320 + 200));
                Completion.UIControl.SetAnchoredPos(_parent as RectTransform, new Vector2(0, 0));
                // If the reply has as many entries as there are existing rows, the rows are kept
                // and nothing else happens. Otherwise the old rows are destroyed, which Unity
                // carries out at the end of the frame, and new rows are built.
                if (length != _parent.childCount)
                {
                    foreach (Transform item in _parent)
                    {
                        Destroy(item.gameObject);
                    }
                }
                else return;
                for (int i = 0; i < length; i++)
                {
                    var _recoverInfor = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.RecoverPrefabs);
                    _recoverInfor.transform.SetParent(_parent);
                    _recoverInfor.transform.localScale = Vector3.one;
                    // Rows step down by 320 from the content's top half. With a height of 1160,
                    // row 0 sits at y=580-50-320=210, row 1 at -110 and row 2 at -430.
                    Completion.UIControl.SetAnchoredPos(_recoverInfor.transform as RectTransform, new Vector3(-50, _content.rect.height / 2 - 50 - (i + 1) * 320, 0));
                    var temp_i = i;
                    // The id is read as a number through JSONObject, while "end" is read through
                    // LitJson from the same reply; StampToDateTime turns it into the date shown in
                    // short form.
                    string _id = json["list"][temp_i]["id"].n.ToString();
                    JsonData jd = JsonMapper.ToObject(str);
                    string _dateStr = jd["list"][i]["end"].ToString();
                    _recoverInfor.transform.FindChild("GameID/Value").GetComponent<Text>().text = _id;
                    DateTime _gameDateTime = KillGameMainUI.Instance.StampToDateTime(_dateStr);
                    _recoverInfor.transform.FindChild("Date/Value").GetComponent<Text>().text = _gameDateTime.ToShortDateString();
                    _recoverInfor.transform.FindChild("Watch").gameObject.SetActive(false);
                    Button _resourceBtn = _recoverInfor.transform.FindChild("Buy").GetComponent<Button>();
                    // Recent rows relabel the Buy button with the purchase text and hide the Watch
                    // child.
                    _resourceBtn.FindChild("Text").GetComponent<Text>().text = "购买";
                    _resourceBtn.onClick.AddListener(() => { PostToSevers.Instance.UseRecoverCard(_id); });
                }
                Debuger.Log(str);
            };
            PostToSevers.Instance.GetRecoverLis(callBack);
        }
        if (_obj.name == "Buy")
        {
            // Owned replays use the same layout and sizing, but the Buy button is relabelled with
            // the watch text and starts LoadRecoverRes with that row's resource string.
            Callback<string> callBack = (str) =>
            {
                Debuger.Log(str);
                JSONObject json = new JSONObject(str);
                JsonData _dataJson = JsonMapper.ToObject(str);
                int length = json["list"].list.Count;
                Completion.UIControl.SetRectTransformSize(_content, new Vector2(_content.rect.width, length * 320 + 200));
                Completion.UIControl.SetAnchoredPos(_parent as RectTransform, new Vector2(0, 0));
                if (length != _parent.childCount)
                {
                    foreach (Transform item in _parent)
                    {
                        Destroy(item.gameObject);
                    }
                }
                else return;
                for (int i = 0; i < length; i++)
                {
                    var _recoverInfor = PrefabsManager.Instance.InstanceObj(PrefabsManager.Instance.RecoverPrefabs);
                    _recoverInfor.transform.SetParent(_parent);
                    _recoverInfor.transform.localScale = Vector3.one;
                    Completion.UIControl.SetAnchoredPos(_recoverInfor.transform as RectTransform, new Vector3(-50, _content.rect.height / 2 - 50 - (i + 1) * 320, 0));
                    Button _resourceBtn = _recoverInfor.transform.FindChild("Buy").GetComponent<Button>();
                    _resourceBtn.FindChild("Text").GetComponent<Text>().text = "观看";
                    _recoverInfor.transform.FindChild("Watch").gameObject.SetActive(false);
                    var temp_i = i;
                    string _dataResource = json["list"][temp_i]["resource"].str;
                    string _dateStr = _dataJson["list"][i]["end"].ToString();
                    Debuger.Log(_dateStr);
                    DateTime _gameDateTime = KillGameMainUI.Instance.StampToDateTime(_dateStr);
                    _recoverInfor.transform.FindChild("Date/Value").GetComponent<Text>().text = _gameDateTime.ToShortDateString();
                    _recoverInfor.transform.FindChild("GameID/Value").GetComponent<Text>().text = json["list"][temp_i]["id"].n.ToString();
                    _resourceBtn.onClick.AddListener(() => { StartCoroutine(LoadRecoverRes(_dataResource)); });
                }
                Debuger.Log(str);
            };
            PostToSevers.Instance.GetReplayList(callBack);
            Debuger.Log("已购买");
        }

    }
    //查找好友
    private void SerachFriends(Transform _trans)
    {
        // The reply is parsed twice: JsonUtility fills UserInforResult for display, and JSONObject
        // keeps the raw user id for the add-friend request.
        Callback<string> callBack = (_str) =>
        {
            Debuger.Log(_str);
            UserInforResult _userInforResult = JsonUtility.FromJson<UserInforResult>(_str);
            var _findTrans = uicanvas.FindChild("HallUI/Content/Friends/FindFriends");
            JSONObject _json = new JSONObject(_str);
            //退出按钮事件
            _findTrans.FindChild("Mask").GetComponent<Button>().onClick.RemoveAllListeners();
            _findTrans.FindChild("Mask").GetComponent<Button>().onClick.AddListener(() =>
            {
                _findTrans.gameObject.SetActive(false);
            });
            _findTrans.FindChild("IndInforPar/Common/InforBG/Name/Text").GetComponent<Text>().text = _userInforResult.user.username;
            _findTrans.FindChild("IndInforPar/Common/InforBG/ID/BG/Value").GetComponent<Text>().text = _userInforResult.user.id.ToString();
            _findTrans.FindChild("IndInforPar/Common/InforBG/Score/BG/Value").GetComponent<Text>().text = _userInforResult.user.scores.ToString();
            RawImage _playerHeader = _findTrans.FindChild("IndInforPar/Common/HeaderBG/Header").GetComponent<RawImage>();
            // Shows wins and losses, with losses computed as total minus wins. For 12 games with 7
            // wins the text reads 7胜5负.
            _findTrans.FindChild("IndInforPar/Common/InforBG/Military/BG/Value").GetComponent<Text>().text = _userInforResult.user.all_win_game_amount + "胜" + (_userInforResult.user.all_game_amount - _userInforResult.user.all_win_game_amount) + "负";
            _findTrans.FindChild("IndInforPar/Common/InforBG/Bio/BG/Value").GetComponent<Text>().text = _userInforResult.user.bio;
            // A sex value of 2 keeps the first label; every other value shows the second.
            string _sex = "男";
            if (_userInforResult.user.sex != 2)
                _sex = "女";
            _findTrans.FindChild("IndInforPar/Common/InforBG/Sex/BG/Value").GetComponent<Text>().text = _sex;
            // The avatar loads asynchronously, so the panel is shown before the texture arrives.
            StartCoroutine(LoadingHeader(_playerHeader, _userInforResult.user.header));
            _findTrans.gameObject.SetActive(true);
            _findTrans.FindChild("IndInforPar/Common/InforBG/AddFirends").GetComponent<Button>().onClick.RemoveAllListeners();
            _findTrans.FindChild("IndInforPar/Common/InforBG/AddFirends").GetComponent<Button>().onClick.AddListener(() =>
            {
                Callback<string> _addInfor = (_str1) =>
                {
                    Debuger.Log(_str1);
                };

                // The friend request uses the id from the raw JSON, converted from its numeric
                // value to a string.
                PostToSevers.Instance.AddFriendRequest(_json["user"]["id"].n.ToString(), _addInfor);
            });
        };
        var _inputFind = _trans.parent.FindChild("Find").GetComponent<InputField>();
        string _name = _inputFind.text;
        Debuger.Log(_name);
        PostToSevers.Instance.SearchFriends(_name, callBack);
    }

    /// <summary>
    /// Downloads the image at the given URL with WWW and, once the download finishes, assigns the
    /// result as the RawImage's texture.
    /// </summary>
    IEnumerator LoadingHeader(RawImage _rawImage, string _header)
    {
        var _www = new WWW(_header);
        yield return _www;
        _rawImage.texture = _www.texture;
    }
    //开始游戏点击
    public void OnClickStartGameBtn(GameObject _obj)
    {
        // Dispatches by button name. CommonModel opens the room browser and loads the third game
        // type's room list, or, in guide mode, advances the guide and moves the button into
        // StartContent/ButtonPar.
        if (_obj.name == "CommonModel")
        {
            Debuger.Log("普通模式");
            var startGame = uicanvas.FindChild("HallUI/Content/StartGame/Content");
            MoveSecondUI(startGame, -1);
            if (!NewGuide.Instance.isGuide)
                OnClickGameType(gameTypeBtn[2].gameObject);
            else
            {
                NewGuide.Instance.NextGuideProcess();
                var _btnPar = uicanvas.FindChild("HallUI/Content/StartGame/StartContent/ButtonPar");
                _obj.transform.SetParent(_btnPar);
            }
        }
        if (_obj.name == "MacthModel")
        {
            Debuger.Log("匹配模式");
            // The match UI starts only after the server replies to the Matching request, whatever
            // the reply contains.
            Callback<string> callBack = (t) => { MatchSystem.Instance.StartMatch(true); };
            PostToSevers.Instance.Matching(callBack);
        }
        if (_obj.name == "RecoverBtn")
        {
            Debuger.Log("复盘系统");
            var recoverList = uicanvas.FindChild("HallUI/Content/RecoverContent");
            MoveSecondUI(recoverList, -1);
            // Opening the replay list selects RecoverBtnLis[1] and loads that tab's data.
            OnClickRecover(RecoverBtnLis[1].gameObject);
        }

    }
    //游戏类型点击
    public void OnClickGameType(GameObject _obj)
    {
        // Rooms of the previously current list are destroyed before the reference switches, then
        // SetRoomInfor fills the new list from the reply. Nine, Ten and Twelve request type codes
        // 2, 3 and 1, each with a fixed "1".
        Callback<string> callBack = KillGameMainUI.Instance.SetRoomInfor;
        var _banner = _obj.transform.parent.FindChild("Model");
        // The banner slides horizontally to the button's x while keeping its own y.
        CommonManagerAPI.MoveTo(_banner.gameObject, new Vector3(_obj.transform.localPosition.x, _banner.localPosition.y), 0.2f, true);
        foreach (var item in gameTypeBtn)
        {
            item.interactable = true;
        }
        _obj.GetComponent<Button>().interactable = false;
        foreach (Transform item in KillGameMainUI.Instance.currRoomLisTrans)
        {
            Destroy(item.gameObject);
        }

        if (_obj.name == "Nine")
        {
            KillGameMainUI.Instance.currRoomLisTrans = KillGameMainUI.Instance.nineRoom;
            PostToSevers.Instance.GetGameRoomList("2", "1", callBack);
        }
        if (_obj.name == "Ten")
        {
            KillGameMainUI.Instance.currRoomLisTrans = KillGameMainUI.Instance.tenRoom;
            PostToSevers.Instance.GetGameRoomList("3", "1", callBack);
        }
        if (_obj.name == "Twelve")
        {
            KillGameMainUI.Instance.currRoomLisTrans = KillGameMainUI.Instance.TwelveRoom;
            PostToSevers.Instance.GetGameRoomList("1", "1", callBack);
        }
    }
    /// <summary>
    /// 玩家信息按钮摞
    /// </summary>
    /// <param name="_go"></param>
    private void OnClickPlayerInforBtn(GameObject _go)
    {
        // Uses substring checks, so a name containing several keys triggers several branches.
        // Military and Bag also request their data when shown.
        if (_go.name.Contains("IndInfor"))
        {
            CloseUI("PlayerInforContent", playerInforContent);
        }
        if (_go.name.Contains("Military"))
        {
            CloseUI("MilitaryContent", playerInforContent);
            PostToSevers.Instance.GetMilitary();
        }
        if (_go.name.Contains("Bag"))
        {
            CloseUI("BagContent", playerInforContent);
            KillGameMainUI.Instance.GetBagInfor(false);
        }
    }
    /// <summary>
    /// 只显示名称包含指定字符的子物体
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_par"></param>
    private void CloseUI(string _name, Transform _par)
    {
        // Example: CloseUI("BagContent", p) shows every child of p whose name contains BagContent
        // and hides all the others.
        foreach (Transform item in _par)
        {
            if (!item.name.Contains(_name))
                item.gameObject.SetActive(false);
            else
                item.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 排行榜按钮摞
    /// </summary>
    /// <param name="_go"></param>
    private void OnClickRanking(GameObject _go)
    {
        // The banner slides to the clicked ranking button. The previous panel is hidden before
        // KillGameMainUI's current panel and list are switched to the one named by the button.
        Transform _banner = _go.transform.parent.FindChild("Banner");
        foreach (var item in rankingBtn)
        {
            if (item.name != _go.name)
                continue;
            CommonManagerAPI.MoveTo(_banner.gameObject, item.transform.localPosition, 0.2f, true);
        }
        string _rankType = null;
        string _rankTypeMe = null;
        KillGameMainUI.Instance.currRankingTrans.gameObject.SetActive(false);
        if (_go.name == "Money")
        {
            KillGameMainUI.Instance.currRankingTrans = KillGameMainUI.Instance.moneyPar;
            KillGameMainUI.Instance.currentRankingType = KillGameMainUI.Instance.moneyRanking;
            _rankType = "/users/ranks/total_payment";
            Debuger.Log("富豪版");
        }
        if (_go.name == "ScoreBtn")
        {
            KillGameMainUI.Instance.currRankingTrans = KillGameMainUI.Instance.scorePar;
            KillGameMainUI.Instance.currentRankingType = KillGameMainUI.Instance.scoreRanking;
            _rankType = "/users/ranks/scores";
            Debuger.Log("积分版");
        }
        if (_go.name == "WinBtn")
        {
            Debuger.Log("胜场版");
            KillGameMainUI.Instance.currRankingTrans = KillGameMainUI.Instance.winnerPar;
            KillGameMainUI.Instance.currentRankingType = KillGameMainUI.Instance.winnerRanking;
            _rankType = "/users/ranks/all_win_game_amount";
        }
        if (_go.name == "CharmingBtn")
        {
            KillGameMainUI.Instance.currRankingTrans = KillGameMainUI.Instance.charmingPar;
            KillGameMainUI.Instance.currentRankingType = KillGameMainUI.Instance.charmingRanking;
            _rankType = "/users/ranks/charming";
            Debuger.Log("魅力版");
        }
        KillGameMainUI.Instance.currRankingTrans.gameObject.SetActive(true);
        // The player's own rank uses the same path plus "/me", for example /users/ranks/scores/me.
        _rankTypeMe = _rankType + "/me";
        DateTime tempDate = DateTime.Now;
        // Minutes since midnight, from 0 to 1439; 14:05 gives 845.
        float tempTimeTxt = tempDate.Minute + tempDate.Hour * 60;//刷新时间按分钟计时
        bool hasKey = PlayerPrefs.HasKey("RankingReferTime");
        bool _isStale = false;
        if (hasKey)
        {
            //30分钟刷新
            var temp = tempTimeTxt - PlayerPrefs.GetFloat("RankingReferTime");
            // A negative difference means the day has rolled over: a value saved at 1430 and read
            // at 10 gives -1420, which counts as stale. Anything 30 or more minutes old is stale
            // as well.
            if (temp < 0 || temp >= 30)
            {
                _isStale = true;
                // Rows are cleared in every panel that shares charmingPar's parent, not just the
                // current one, so all ranking tabs refetch.
                foreach (Transform Item in KillGameMainUI.Instance.charmingPar.parent)
                {
                    foreach (Transform item in Item)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
        }
        // The panel name is captured now because SetMySelfRank runs later, after currRankingTrans
        // may have changed.
        string _currRankingPanel = KillGameMainUI.Instance.currRankingTrans.name;
        Callback<string> callBack1 = (str) => { KillGameMainUI.Instance.SetRankingInfor(str); };
        Callback<string> callBack2 = (str) => { KillGameMainUI.Instance.SetMySelfRank(str, _currRankingPanel); };
        // An empty panel, or a stale one whose rows are cleared above at the end of this frame,
        // triggers a fetch and restarts the 30-minute window. Otherwise the cached rows are kept
        // and only the layout is redone.
        if (KillGameMainUI.Instance.currRankingTrans.childCount == 0 || _isStale)
        {
            PlayerPrefs.SetFloat("RankingReferTime", tempTimeTxt);
            PostToSevers.Instance.GetRanking(_rankType, callBack1, "1");
            PostToSevers.Instance.GetUserRanking(_rankTypeMe, callBack2, "scores");
        }
        else
        {
            // With cached rows, only the MyselfRanking child named after the current panel is
            // shown.
            Transform _myselfGO = uicanvas.FindChild("HallUI/Content/Rank/Content/MyselfRanking/" + _currRankingPanel);
            var _content = KillGameMainUI.Instance.currRankingTrans.parent as RectTransform;
            // Height is rows*150+250; 20 cached entries give 3250.
            Completion.UIControl.SetRectTransformSize(_content, new Vector2(_content.rect.width, KillGameMainUI.Instance.currentRankingType.list.Count * 150 + 250));
            foreach (Transform item in _myselfGO.parent)
            {
                item.gameObject.SetActive(false);
            }
            _myselfGO.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 主按钮背景下5个按钮
    /// </summary>
    public void OnClickMainUI(GameObject _go)
    {
        // _try ends up as the last active page under halfContent and _dest as the page named after
        // the button; both are compared below.
        Transform _try = null, _dest = null;
        Debuger.Log(_go.name);
        foreach (Transform item in newGuidePar)
        {
            item.gameObject.SetActive(false);
        }
        // Infor and OutLogin open a list or log out without sliding a page.
        if (_go.name != "Infor" && _go.name != "OutLogin")
        {
            //隔离出个人信息和退出登陆
            Transform _banner = _go.transform.parent.FindChild("OnClickLight");
            CommonManagerAPI.MoveTo(_banner.gameObject, new Vector3(_go.transform.localPosition.x, _banner.localPosition.y), 0.1f, true);
            mCurrClickBtn = _go.GetComponent<Button>();
            foreach (Transform Item in halfContent)
            {
                // MatchContent and Matching are skipped so the match overlays never count as the
                // current or destination page.
                if (Item.name == "MatchContent" || Item.name == "Matching")
                    continue;
                if (Item.gameObject.activeSelf)
                    _try = Item;
                if (Item.name == _go.name)
                    _dest = Item;
            }
            // Clicking the tab that is already open returns here, which also skips the refresh
            // branches below.
            if (_try == _dest)
                return;
            int _moveDir = 0;
            Debuger.Log(_try.name);
            Debuger.Log(_dest.name);
            // The slide direction follows sibling order: moving to an earlier page brings it in
            // from the left (1), moving to a later one brings it in from the right (-1).
            if (_try.GetSiblingIndex() > _dest.GetSiblingIndex())
                _moveDir = 1;
            else _moveDir = -1;
            MoveFirstUI(_try, _dest, _moveDir);
        }

        // Substring checks run after the slide; a name may match more than one branch. StartGame
        // re-enters a room only when the room manager's isReturnMain flag is set, then clears that
        // flag.
        if (_go.name.Contains("Shore"))
        {
            OnClickShoreBtn(ShoreBtnLis[0].gameObject);
        }
        if (_go.name.Contains("Friends"))
        {
            KillGameMainUI.Instance.GetFirendsList();
        }
        if (_go.name.Contains("Player"))
        {
            OnClickPlayerInforBtn(playerInforBtn[0].gameObject);
        }
        if (_go.name.Contains("Rank"))
        {
            OnClickRanking(rankingBtn[1].gameObject);
        }
        if (_go.name.Contains("StartGame"))
        {
            if (KillGameRoomUIManager.Instance.isReturnMain)
            {
                KillGameRoomUIManager.Instance.EnterRoom();
                KillGameRoomUIManager.Instance.isReturnMain = false;
            }
        }
        if (_go.name.Contains("Infor"))
        {
            uicanvas.FindChild("InforList").gameObject.SetActive(true);
        }
        if (_go.name.Contains("OutLogin"))
        {
            PostToSevers.Instance.OutLogin();
        }
    }
    /// <summary>
    /// 商店页面按钮点击
    /// </summary>
    /// <param name="_obj"></param>
    private void OnClickShoreBtn(GameObject _obj)
    {
        // The chosen tab shows its Image and becomes non-interactable; every other tab loses its
        // Image and becomes clickable again.
        foreach (var item in ShoreBtnLis)
        {
            if (item.name != _obj.name)
            {
                item.transform.GetComponent<Image>().enabled = false;
                item.interactable = true;
            }
            else
            {
                item.transform.GetComponent<Image>().enabled = true;
                item.interactable = false;
            }
        }
        KillGameMainUI.Instance.currentShorePar.gameObject.SetActive(false);
        int _type = 0;
        // Images request goods type 1 and Props type 0. Any other name keeps _type at 0 and shows
        // the previous panel again.
        if (_obj.name == "Images")
        {
            _type = 1;
            KillGameMainUI.Instance.currentShorePar = KillGameMainUI.Instance.shoreImagePar;
        }
        if (_obj.name == "Props")
        {
            _type = 0;
            KillGameMainUI.Instance.currentShorePar = KillGameMainUI.Instance.shorePropPar;
        }
        PostToSevers.Instance.Goodslist(KillGameMainUI.Instance.SetShoresUI, _type);
        KillGameMainUI.Instance.currentShorePar.gameObject.SetActive(true);
    }
    IEnumerator LoadRecoverRes(string _str)
    {
        var _www = new WWW("http://" + _str);
        yield return _www;
        if (_www.error == null)
        {
            Debuger.Log("复盘资源链接" + _str);
            Debuger.Log("复盘资源下载完成" + _www.text);
            RecoverGame.Instance.RecoverDataFromJson(_www.text);
        }
        else Debuger.Log("复盘资源下载失败");
    }
    /// <summary>
    /// 按钮点击UI切换 轮播
    /// </summary>
    /// <param name="_first"></param>
    /// <param name="_second"></param>
    private void MoveFirstUI(Transform _first, Transform _second, int _moveDir)
    {
        // Both pages move 1080 units horizontally over 0.2. For example, with direction -1 the new
        // page starts at x=1080 and the old page leaves toward x=-1080.
        Debuger.Log(_first.name + "     " + _second.name);
        Debuger.Log(_moveDir);
        _second.gameObject.SetActive(true);
        float _moveTime = 0.2f;
        Vector2 _target = new Vector2(0, 0);
        if (_moveDir == -1)
        {
            _target = new Vector2(0, 0);
            _second.localPosition = new Vector2(1080, 0);
            CommonManagerAPI.MoveTo(_second.gameObject, _target, _moveTime, true);
            CommonManagerAPI.MoveTo(_first.gameObject, new Vector3(-1080, 0), _moveTime, true);
        }
        else
        {
            // For direction 1, the new page starts at x=-1080 and slides to 0 while the old page
            // slides out to x=1080.
            _second.localPosition = new Vector2(-1080, 0);
            _target = new Vector2(1080, 0);
            CommonManagerAPI.MoveTo(_first.gameObject, _target, _moveTime, true);
            CommonManagerAPI.MoveTo(_second.gameObject, new Vector3(0, 0), _moveTime, true);
        }

        // The old page is deactivated once the slide time has passed, so only one page stays
        // active after the move.
        CommonManagerAPI.Invoke(() => { _first.gameObject.SetActive(false); }, _moveTime);


    }
    /// <summary>
    /// 叠UI 弹出
    /// </summary>
    /// <param name="_second"></param>
    public void MoveSecondUI(Transform _second, int _dir)
    {
        // Direction -1 moves the overlay from wherever it currently sits to (0,0) without
        // resetting its start position. Any other value slides it to (0,1920) and deactivates it
        // after the same 0.2.
        Debuger.Log(_dir + "           " + _second.gameObject.name);
        float _moveTime = 0.2f;
        _second.gameObject.SetActive(true);
        Vector2 _target = new Vector2(0, 0);
        if (_dir == -1)
        {
            _target = new Vector2(0, 0);
        }
        else
        {
            _target = new Vector2(0, 1920);
            CommonManagerAPI.Invoke(() => { _second.gameObject.SetActive(false); }, _moveTime);
        }
        CommonManagerAPI.MoveTo(_second.gameObject, _target, _moveTime, true);
    }
}
