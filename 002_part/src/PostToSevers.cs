/*
 * Client for the game's HTTP API, kept as one scene component that other scripts reach through the
 * static Instance. Each public method builds a path and optional form fields, then starts one of
 * three coroutines. Post and GetFromSever prefix the base url, attach the Authorization value held
 * in mHeader, toggle a loading overlay and check the response's error code, while GetKey calls an
 * absolute address. Start picks a branch by mainSce: either it checks the saved token and changes
 * scene, or it reads that token and fires the start-up profile, rank, room, friend-request and
 * notification-socket requests. Callbacks push results into the UI singletons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;

public class PostToSevers : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can start requests; the subclass declares a static Instance of
    /// its own that hides this one.
    /// </summary>
    public static PostToSevers Instance;
    /// <summary>
    /// Base prefix joined to every path given to Post and GetFromSever; GetKey does not use it.
    /// </summary>
    protected string url = "https://api.gameservice.example";
    /// <summary>
    /// Chooses the Start branch: true runs CheckToken, false loads the saved token and issues the
    /// start-up requests.
    /// </summary>
    public bool mainSce;
    /// <summary>
    /// Holds the Authorization value read by Post and GetFromSever; replaced in Start, CheckToken
    /// or the subclass Start, and given a placeholder by those two helpers when the key is missing.
    /// </summary>
    protected Dictionary<string, string> mHeader = new Dictionary<string, string>();
    public Texture2D textHeader;
    /// <summary>
    /// Token saved by LoginGame under the PlayerPrefs key token; its text before the first
    /// underscore is passed where a user id is taken, e.g. 42_abc gives 42.
    /// </summary>
    protected string token;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        // Removes the saved RankingReferTime entry each time this component starts.
        if (PlayerPrefs.HasKey("RankingReferTime"))
        {
            PlayerPrefs.DeleteKey("RankingReferTime");
        }
        if (mainSce)
        {
            // CheckToken waits one frame, then either loads scene 2 or enables the login UI.
            StartCoroutine(CheckToken());
        }
        else
        {
            //保存token
            token = PlayerPrefs.GetString("token");
            // The header is the raw token with no scheme prefix; it must be in mHeader before the
            // calls below, because each coroutine sets its request header in its first step,
            // before yielding.
            Dictionary<string, string> header = new Dictionary<string, string>();
            header["Authorization"] = token;
            mHeader = header;
            // Split('_')[0] takes the text before the first underscore; a token without one is
            // passed whole.
            GetUserInfor(token.Split('_')[0]);
            GetMilitary();
            // Asks for the user's current room; when one is returned, its name, server url, room
            // id, server id and locked flag go to KillGameMainUI.Resume in that order.
            StartCoroutine(GetFromSever("/users/room", (t) =>
            {
                Debuger.Log(t);
                JsonData json = JsonMapper.ToObject(t);
                // A null room means there is nothing to restore and nothing is done; this callback
                // runs only for error code 0, as GetFromSever enforces.
                if (json["room"] != null)
                {
                    string url = json["room"]["logic_server_url"].ToString();
                    string color = json["room"]["server_id"].ToString();
                    string id = json["room"]["room_id"].ToString();
                    string _locked = json["room"]["locked"].ToString();
                    string _name = json["room"]["name"].ToString();
                    KillGameMainUI.Instance.Resume(_name, url, id, color, _locked);
                    Debuger.Log(id);
                }
            }));
            //获取默认朋友列表
            GetFriendRequest(1, (t) =>
            {
                KillGameMainUI.Instance.SetAddFirendsInfor(t);
            });
            // Opens the notification socket last; it needs token, which was set above.
            GetChatSokectIO();

        }
    }

    /// <summary>
    /// On Android, Escape is the back key, and it quits the app. It is read every frame, as key
    /// presses are.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
            Application.Quit();
    }

    /// <summary>
    /// The caller's callback receives the raw response, including responses with a nonzero error
    /// code, which Post has already shown.
    /// </summary>
    public void CheckRoomPassword(string _roomID, string _severID, string _locked, Callback<string> _call)
    {
        Dictionary<string,string> _data = new Dictionary<string, string>();
        _data.Add("room_id", _roomID);//房间ID
        _data.Add("server_id", _severID);//区域ID
        _data.Add("locked", _locked);//锁定
        Debuger.Log(_locked + "     " + _roomID + "     " + _severID);
        StartCoroutine(Post("/servers/validate-password", _data, _call));
    }

    public void InviteFirends(string _inviteId)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("users", _inviteId);
        // Only logs the response; a nonzero error code is still shown by Post.
        StartCoroutine(Post("/servers/invite_join_room", _data, (str) =>
        {
            Debuger.Log(str);
        }));
    }

    public void UseDecorate(string _id, Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("good_id", _id);
        StartCoroutine(Post("/props/choose-figure", _data, _call));
    }

    /// <summary>
    /// _str is appended to the query exactly as passed, so the caller supplies the user list
    /// already formatted.
    /// </summary>
    public void GetMoreProfiles(Callback<string> _call, string _str)
    {
        StartCoroutine(GetFromSever("/users/profiles?user_list=" + _str, _call));
    }

    public void GetReplayList(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/props/replay/list", _call));
    }

    /// <summary>
    /// Requests matching for game type 1; CancelMatch and Cancel both send the same cancel request.
    /// </summary>
    public void Matching(Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("game_type", "1");
        StartCoroutine(Post("/matching/request_matching", _data, _call));
    }

    public void CancelMatch(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/matching/request_cancel", _call));
    }


    /// <summary>
    /// _type selects the list: 0 props, 1 images, any other value points, e.g. 2 or -1 both load
    /// the points list.
    /// </summary>
    public void Goodslist(Callback<string> _call,int _type = 0)
    {
        if (_type == 0)
            StartCoroutine(GetFromSever("/stores/goods/list/props", _call));
        else if (_type == 1)
            StartCoroutine(GetFromSever("/stores/goods/list/image", _call));
        else
            StartCoroutine(GetFromSever("/stores/goods/list/point", _call));
    }

    /// <summary>
    /// All three values go as form strings; the callback also runs on nonzero error codes after
    /// Post has shown them.
    /// </summary>
    public void GoodsBuy(Callback<string> _call, string _id, string _currency,string _amount)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("id", _id);
        _data.Add("currency", _currency);
        _data.Add("amount", _amount);
        StartCoroutine(Post("/stores/goods/buy", _data, _call));
    }

    public void GetMilitary()
    {
        Callback<string> _secs = (string t) =>
        {
            KillGameMainUI.Instance.SetMilitaryUI(t);
        };

        StartCoroutine(GetFromSever("/games/rank", _secs));
    }


    public void GetBagInfor(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/users/packages", _call));
    }

    public void GetRecoverLis(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/games/histories", _call));
    }

    /// <summary>
    /// Post already shows any nonzero code, so the callback only shows message 0 when the card was
    /// used.
    /// </summary>
    public void UseRecoverCard(string _id)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        Callback<string> _call = (string t)=> {
            Debuger.Log(t);
            JSONObject jsonObject = new JSONObject(t);
            string _error = jsonObject["error"].ToString();
            if (_error == "0")
            {
                MessageCoding.Instance.SetErrorTex("0");
            }
        };
        _data.Add("id", _id);
        StartCoroutine(Post("/props/replay", _data, _call));
    }

    public void Cancel(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/matching/request_cancel", _call));
    }

    /// <summary>
    /// Post calls the callback whenever the request gets an answer, so the profile is fetched again
    /// even when the rename returns an error code.
    /// </summary>
    public void Rename(string _newName)
    {
        Callback<string> _call = (string t)=>
        {
            GetUserInfor(token.Split('_')[0]);
        };

        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("new_name", _newName);

        StartCoroutine(Post("/props/rename", _data, _call));
    }

    public void WorldSpeak(string _content)
    {
        Callback<string> _call = (string t)=> {
            Debuger.Log(t);
        };

        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("content", _content);

        StartCoroutine(Post("/props/speaker", _data, _call));
    }

    /// <summary>
    /// page is placed in the path, e.g. 2 gives /announcements/list/2.
    /// </summary>
    public void GetAnnouncement(int page, Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/announcements/list/"+page, _call));
    }

    /// <summary>
    /// The reported id goes into the path and only the comment goes into the form body.
    /// </summary>
    public void SetReport(int _playId, string _comment, Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("comment", _comment);
        StartCoroutine(Post("/reports/upload/" + _playId, _data, _call));
    }

    public void SignEveryDay(Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        // The sign-in needs no fields, so the form carries one pair whose key and value are both
        // empty.
        _data.Add(string.Empty, string.Empty);
        StartCoroutine(Post("/attendance/sign", _data, _call));
    }

    /// <summary>
    /// Starts two independent GETs at once; _call gets the presents and _call1 the calendar, and
    /// the order in which they arrive is not fixed.
    /// </summary>
    public void GetSignAward(Callback<string> _call, Callback<string > _call1)
    {
        StartCoroutine(GetFromSever("/attendance/presents", _call));
        StartCoroutine(GetFromSever("/attendance/sign-calendar", _call1));
    }

    public void GetPropInShore()
    {
        Callback<string> _call = (string t) =>
        {
            Debuger.Log(t);
        };
        StartCoroutine(GetFromSever("/stores/goods/list/props", _call));
    }

    /// <summary>
    /// The callback ignores the response, so this only sends the request.
    /// </summary>
    public void GetDecorateShore()
    {
        Callback<string> _call = (string t) =>
        {
        };
       
        StartCoroutine(GetFromSever("/stores/goods/list/image", _call));
    }


    /// <summary>
    /// Asks which host serves notifications, then points the SocketIOComponent on the InforSocketIO
    /// object at it and connects.
    /// </summary>
    public void GetChatSokectIO()
    {
        Debuger.Log("ddd");
        Callback<string> _call = (t) =>
        {
            JsonData _json = JsonMapper.ToObject(t);
            SocketIOComponent _scoket = GameObject.Find("InforSocketIO").GetComponent<SocketIOComponent>();
            string str = _json["server"].ToString();
            // Builds a wss address from the returned host and fixed socket.io query parameters,
            // with the login token as auth_code.
            string _token = "wss://" + str    + "/socket.io/?EIO=4&transport=websocket&auth_code=" + token;
            _scoket.url = _token;
            _scoket.AddLisent();
            _scoket.Connect();
        };
        StartCoroutine(GetFromSever("/users/notify-server", _call));
    }

    /// <summary>
    /// Goes through GetKey with an absolute address, so the base url, mHeader and the loading
    /// overlay are not used and the token is sent as is.
    /// </summary>
    public void GetRtcAPPKey(Callback<string> _call)
    {
        StartCoroutine(GetKey("gameservice.example:3000/channelKey", _call));
    }

    public void GetGameSeverList(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/servers/list", _call));
    }

    /// <summary>
    /// Both values are placed in the query string as given.
    /// </summary>
    public void GetGameRoomList(string _game_type, string _id, Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/servers/list_room?game_type="+_game_type+"&server_id="+_id, _call));
    }

    /// <summary>
    /// _locked defaults to 0; the speech timeout is passed through as a string.
    /// </summary>
    public void NewGameRoom(string _gameType, string _roomName, string _sever_id, string _speechTimeOut, Callback<string> _call, string _locked = "0")
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("game_type", _gameType);
        _data.Add("name", _roomName);
        _data.Add("server_id", _sever_id);
        _data.Add("speech_timeout", _speechTimeOut);
        _data.Add("locked", _locked);
        StartCoroutine(Post("/servers/new", _data, _call));
    }

    /// <summary>
    /// Joins with fixed game type 1 and server id 1 and only logs the result.
    /// </summary>
    public void QuickJoin()
    {
       Dictionary<string,string> _data = new Dictionary<string, string>();
        _data.Add("game_type", "1");
        _data.Add("server_id", "1");
       
        Callback<string> _call = (string t)=> {
            Debuger.Log(t);
        };

        StartCoroutine(Post("/servers/quick_join", _data, _call));
    }


    /// <summary>
    /// type is fixed at 0 here, and id is sent as the search key.
    /// </summary>
    public void SearchFriends(string id, Callback<string> _call)
    {
        //搜索是根据ID 和 发送搜索
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("key", id);
        _data.Add("type", "0");
        StartCoroutine(Post("/friends/search", _data, _call));
    }

    public void SendFriendsMessage(string _id, string _content, Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("content", _content);
        StartCoroutine(Post("/messages/send/" + _id, _data, _call));
    }

    /// <param name="_userId">好友ID</param>
    /// <param name="_prefabs">生成预制</param>
    public void GetFriendInfor(string _userId, GameObject _prefabs)
    {
        // The profile JSON is parsed with JsonUtility into UserInforResult and shown with the
        // given prefab; GetFromSever calls this only when the error code is 0.
        Callback<string> _call = (string _str) =>
        {
            Debuger.Log(_str);
            UserInforResult outRes = JsonUtility.FromJson<UserInforResult>(_str);
            KillGameMainUI.Instance.SetFriendsInfor(outRes, _prefabs);
        };
        GetGameUserInfor(_userId, _call);
    }

    /// <summary>
    /// _id goes into the path, with key=detail in the query.
    /// </summary>
    public void GetGameUserInfor(string _id, Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/users/" +_id + "/profile?key=detail", _call));
    }

    public void GetFriendList(Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/friends/list", _call));
    }

    public void GetFriendsMessageLis(string _id, Callback<string> _call)
    {
        StartCoroutine(GetFromSever("/messages/list/" + _id, _call));
    }

    public void AddFriendRequest(string _id, Callback<string> _call)//要打好友ID
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("id", _id);

        StartCoroutine(Post("/friends/add", _data, _call));
    }

    /// <summary>
    /// 获取默认朋友请求
    /// </summary>
    public void GetFriendRequest(int _page, Callback<string> _call)
    {
        // _page is placed in the path, e.g. 1 gives /friends/add_list/1.
        StartCoroutine(GetFromSever("/friends/add_list/" + _page, _call));
    }

    /// <summary>
    /// id is sent as its decimal string, e.g. 103 becomes 103.
    /// </summary>
    public void AcceptFriendRequest(int _id, Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("id", _id.ToString());
        StartCoroutine(Post("/friends/accept", _data, _call));
    }

    public void DeclineFriendRequest(int _id, Callback<string> _call)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("id", _id.ToString());

        StartCoroutine(Post("/friends/decline", _data, _call));
    }

    public void GetUserInfor(string _userId)
    {
        // The profile is stored on KillGameMainUI before SetEnterGameInfor is called, so that call
        // sees the new data.
        Callback<string> _call = (string _str) =>
        {
            KillGameMainUI.Instance.userInfor = JsonUtility.FromJson<UserInforResult>(_str);
            KillGameMainUI.Instance.SetEnterGameInfor();
        };
        StartCoroutine(GetFromSever("/users/my_profile", _call));
    }

    /// <summary>
    /// Scene 0 loads only if the logout response has error code 0, since GetFromSever skips the
    /// callback otherwise.
    /// </summary>
    public void OutLogin()
    {
        Callback<string> _call = (t)=> {
            Debuger.Log(t);
            //调用loading界面
            SceneManager.LoadScene(0);
        };
        StartCoroutine(GetFromSever("/users/logout", _call));
    }

    /// <summary>
    /// _url must not already carry a query, since page is appended after a question mark; e.g. /x
    /// with the default gives /x?page=5.
    /// </summary>
    public void GetRanking(string _url, Callback<string> _call, string _page = "5")
    {
        StartCoroutine(GetFromSever(_url +"?page="+ _page, _call));
    }

    public void GetUserRanking(string _url, Callback<string> _call, string _type = "scores")
    {
        Debuger.Log(_url);
        StartCoroutine(GetFromSever(_url , _call));
    }

    /// <summary>
    /// 验证码
    /// </summary>
    public void GetCheckNum(string _phone, Callback<string> _call)
    {
        // Sends the phone number with a fixed nation code to request the SMS code.
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("phone", _phone);
        _data.Add("nation_code", "86");
        StartCoroutine(Post("/users/register/send_sms_authcode", _data, _call));
    }

    /// <summary>
    /// activation_code is added only when _key is not null; an empty string is still sent.
    /// </summary>
    public void Register(string _userName, string _password, string _phone, string _checkNum, string _key = null)
    {
        Dictionary<string, string> _data = new Dictionary<string, string>();
        _data.Add("username", _userName);
        _data.Add("password", _password);
        _data.Add("phone", _phone);
        _data.Add("phone_authcode", _checkNum);
        if (_key != null)
        {
            _data.Add("activation_code", _key);
        }
        
        StartCoroutine(Post("/users/register", _data, (t) =>
        {
            JSONObject json = new JSONObject(t);
            string _error = json["error"].ToString();
            // On code 0 the registration panel is hidden and the login panel shown; the code is
            // then passed to SetErrorTex in every case, 0 included.
            if (_error == "0")
            {
                GameObject.Find("Canvas").transform.FindChild("RegistuiBG").gameObject.SetActive(false);
                GameObject.Find("Canvas").transform.FindChild("Login").gameObject.SetActive(true);
            }
            MessageCoding.Instance.SetErrorTex(_error);
        }));
    }

    public void LoginGame(string _userName, string _password)
    {
        Debuger.Log("发送登录请求");
        Dictionary<string, string> _data = new Dictionary<string, string>();
        // The value given as the user name is sent in the phone field.
        _data.Add("phone", _userName);
        _data.Add("password", _password);
        Callback<string> _call = (string _t) =>
        {
            Debuger.Log(_t);
            //获取登录状态
            JsonData _jdata = JsonMapper.ToObject(_t);
            string _error = _jdata["error"].ToString();
            // On success the token is saved to PlayerPrefs before scene 2 loads, because the next
            // scene's Start and CheckToken read it from there.
            if (_error == "0")
            {
                //登录成功
                string _token = _jdata["user"]["authorization"].ToString();
                PlayerPrefs.SetString("token", _token);
                SceneManager.LoadScene(2);
            }
        };
        StartCoroutine(Post("/users/login", _data, _call));
    }

    /// <summary>
    /// Sends a form POST to url plus _url and waits with the loading overlay shown. After a network
    /// success with a callback, a numeric error field other than 0 is shown through MessageCoding
    /// and the callback still runs with the raw text; a network failure is only logged and the
    /// callback is skipped.
    /// </summary>
    public IEnumerator Post(string _url, Dictionary<string, string> _data, Callback<string> _call = null)
    {
        UnityWebRequest _www = UnityWebRequest.Post(url + _url, _data);
        if (!mHeader.ContainsKey("Authorization"))
        {
            // Placeholder header used when none was set yet.
            mHeader["Authorization"] = "0";
        }
        _www.SetRequestHeader("Authorization", mHeader["Authorization"]);
        Loading(true);
        yield return _www.Send();
        Loading(false);
        if (!_www.isError)
        {
            if (_call != null)
            {
                    JSONObject _jsonObj = new JSONObject(_www.downloadHandler.text);
                    Debuger.Log(_www.downloadHandler.text);
                    if (_jsonObj["error"] != null)
                    {
                        // The error field is read as a number, so a response with error 3 shows
                        // message 3 before the callback runs.
                        string _coding = _jsonObj["error"].n.ToString();
                        if (_coding != "0")
                        {
                            MessageCoding.Instance.SetErrorTex(_coding);
                        }
                    }
                    _call(_www.downloadHandler.text);
            }
        }
        else
        {
            Debuger.Log(_www.error);
        }
        // Dispose runs on both branches and releases the request.
        _www.Dispose();
    }

    /// <summary>
    /// Unlike Post, the callback runs only when the error field reads 0; any other code is shown
    /// through MessageCoding and the callback is skipped, e.g. error 2 shows message 2 and the
    /// caller gets nothing.
    /// </summary>
    public IEnumerator GetFromSever(string _url, Callback<string> _call = null)
    {
        UnityWebRequest _www = UnityWebRequest.Get(url + _url);
        // Loads token from PlayerPrefs if it is not yet set; the header below still comes from
        // mHeader, not from this value.
        if (token == null)
        {
            token = PlayerPrefs.GetString("token");
        }
        if (!mHeader.ContainsKey("Authorization"))
        {
            // Placeholder for when no header was set, such as in the mainSce branch before
            // CheckToken accepts a token.
            mHeader["Authorization"] = "00000";
        }
        _www.SetRequestHeader("Authorization", mHeader["Authorization"]);

       
        Loading(true);
        yield return _www.Send();
      
        Loading(false);
        if (!_www.isError)
        {
                JSONObject _jsonObj = new JSONObject(_www.downloadHandler.text);
                Debuger.Log(_www.downloadHandler.text);
                // Here the error is compared as its JSON text, so it must serialize exactly as 0.
                string _coding = _jsonObj["error"].ToString();
                if (_coding != "0")
                {
                    MessageCoding.Instance.SetErrorTex( _coding);
                }
                else
                {
                    _call(_www.downloadHandler.text);
                }
        }
        else
        {
            Debuger.Log( _www.error);
        }
        _www.Dispose();
    }

    public IEnumerator GetKey(string _url, Callback<string> _call = null)
    {
        UnityWebRequest _www = UnityWebRequest.Get(_url);
        _www.SetRequestHeader("Authorization", token);
        
        yield return _www.Send();
        // No error-code check is done here; any response that arrives without a network error goes
        // to the callback.
        if(_www.isError == false)
        {
            _call(_www.downloadHandler.text);
        }
        else
        {
            Debuger.Log(_www.error);
        }
        _www.Dispose();
    }

    /// <summary>
    /// Waits one frame, then calls /users/logined with the saved token in a header dictionary of
    /// its own. A network error, or a response whose user is null, enables MainScencesUI; a
    /// non-null user makes that header and token current and loads scene 2.
    /// </summary>
    IEnumerator CheckToken()
    {
        yield return null;
        string _token = PlayerPrefs.GetString("token");
        string _url = url + "/users/logined";
        Dictionary<string, string> _header = new Dictionary<string, string>();
        _header["Authorization"] = _token;
        WWW _www = new WWW(_url, null, _header);
        Debuger.Log(_url);
        yield return _www;
        Debuger.Log(_www.text);
        if (_www.error != null)
        {
            Debuger.Log("error:  " + _www.error);
            transform.GetComponent<MainScencesUI>().enabled = true;
        }
        else
        {
            JsonData _json = JsonMapper.ToObject(_www.text);
            var result = _json["user"];
            Debuger.Log(result);
            if (result != null)
            {
                Debug.Log("Token可以使用");
                mHeader = _header;
                token = _token;
                string _id = token.Split('_')[0];
                SceneManager.LoadScene(2);
            }
            else
            {
                Debug.Log("Token不可以使用,请重新登录");
                transform.GetComponent<MainScencesUI>().enabled = true;
            }
        }
    }

/// <summary>
/// 获取上传头像 Token
/// </summary>
    public void GetAvatorUpLoadToken()
    {
        // Handed to AvatarSample.OnLoadHeader and run when that calls it; it then fetches an
        // upload token, stores it in AvatarSample.Instance.mToken, and only after that starts
        // LoadTexture.
        Callback _call = () =>
        {
            Callback<string> _call1 = (string _str) =>
            {
                Debuger.Log(_str);
                JSONObject _json = new JSONObject(_str);
                string _upToken = _json["token"].str;
                AvatarSample.Instance.mToken = _upToken;
                StartCoroutine(AvatarSample.Instance.LoadTexture("image.png"));
            };
            StartCoroutine(GetFromSever("/users/avatar-token", _call1));
        };
       AvatarSample.Instance.OnLoadHeader(_call);
    }

    /// <summary>
    /// 上传头像
    /// </summary>
    IEnumerator UpLoadHeader(byte[] _data, string _token)
    {
        yield return 0;
        // The bytes uploaded are those of a PNG under the UI folder of Application.dataPath, read
        // through a file url.
        string _path = "file://"+Application.dataPath + "/UI/loadingIcon.png";
        WWW _wwwTexture = new WWW(_path);
        yield return _wwwTexture;
        Debuger.Log(_path + "           " + _wwwTexture.text);
        // The form carries the upload token and the PNG bytes in the field file, sent with the
        // name picture and type image/png.
        WWWForm _wwwform = new WWWForm();
        _wwwform.AddField("file", "file");
        _wwwform.AddField("token", _token);
        _wwwform.AddBinaryData("file", _wwwTexture.bytes, "picture", "image/png");

        WWW _www = new WWW("http://up-z2.qiniu.com", _wwwform);
        yield return _www;
        Debuger.Log("success            " + _www.text);
    }

    private void Loading(bool _activeStatus)
    {
        // Looks up LoadingPrefabs under the object named Canvas on every call, so both must exist
        // in the open scene.
        Transform _transfrom = GameObject.Find("Canvas").transform.FindChild("LoadingPrefabs");
        _transfrom.gameObject.SetActive(_activeStatus);
    }

    #region 测试专用

    /// <summary>
    /// Helpers in this region send fixed requests and only log the responses.
    /// </summary>
    void TestAdd()
    {
        Callback<string> _cal = (string t) => { Debuger.Log(t); };
        AddFriendRequest("105", _cal);
    }

    void TestAccept()
    {
        Callback<string> _cal = (string t) => { Debuger.Log(t); };
        AcceptFriendRequest(103, _cal);
    }

    void TestGetSevers()
    {
        Callback<string> _cal = (string t) => { Debuger.Log(t); };
        GetGameSeverList(_cal);
    }

    void TestGetRoom()
    {
        Callback<string> _cal = (string t) => { Debuger.Log(t); };
    }

    void TestNewRoom()
    {
        Callback<string> _cal = (string t) => { Debuger.Log(t); };
    }
    #endregion 
}
