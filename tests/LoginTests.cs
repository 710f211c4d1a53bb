/*
 * Builds the login scene and the hall scene as bare GameObject trees with Layout, adds the game's
 * own PostToSevers, MainScencesUI and KillGameMainUI components, and drives them against the game
 * server that ServerFrame hosts. The tests check the active scene, the saved token, the message
 * box and the header texts. Scene0 registers a sceneLoaded handler, so loading build index 2 runs
 * Hall, which fills mHeader and mInfo for later checks. Type, Click and Shown look paths up under
 * mCanvas, so Scene0 has to run before them. Each read or write of Server.State here is done under
 * a lock on it.
 */
using GameServer;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// H1 log in (scene 0 -> hall header, also the start of the example), H2 register, H3 hall header.
public class LoginTests : ServerFrame
{
    /// <summary>
    /// Six role rows; the loop in Hall gives each row three Text children, so 18 texts are added
    /// under mInfo for them.
    /// </summary>
    static readonly string[] sRoles = { "RoleMilitary", "RoleMilitary_1", "RoleMilitary_2", "RoleMilitary_3", "RoleMilitary_4", "RoleMilitary_5" };
    /// <summary>
    /// mHeader and mInfo stay null until Hall runs after scene 2 loads, which is why the login
    /// test's wait checks mHeader for null before reading it.
    /// </summary>
    Transform mCanvas, mHeader, mInfo;
    Text mMessage;

    // Scene 0: the login screen; MainScencesUI starts off and CheckToken switches it on when the token is refused.
    void Scene0()
    {
        mCanvas = Layout.Path(null, "Canvas");
        Layout.Path(mCanvas, "LoadingPrefabs");
        Layout.With(mCanvas, new[] { typeof(InputField) }, "Login/UserName", "Login/PassWord", "RegistuiBG/Phone", "RegistuiBG/UserName", "RegistuiBG/PassWord", "RegistuiBG/CheckNum");
        Layout.With(mCanvas, new[] { typeof(Button) }, "Login/LoginBtn", "Login/RegistBtn", "RegistuiBG/ReturnBtn", "RegistuiBG/GetCheckNumBtn", "RegistuiBG/RegistBtn");
        mMessage = Layout.Add<Text>(mCanvas, "MessageCoding/Message/Text");
        Layout.Add<MessageCoding>(mCanvas, "MessageCoding");
        // The message box is the parent of its Text and starts hidden, so a wait on
        // activeInHierarchy only passes once the game code shows a message.
        mMessage.transform.parent.gameObject.SetActive(false);
        GameObject _post = new GameObject("PostToSevers");
        // Scene 0's PostToSevers is marked with mainSce true; Hall adds a second one with it
        // false.
        _post.AddComponent<PostToSevers>().mainSce = true;
        _post.AddComponent<MainScencesUI>().enabled = false;
        // Hall is built as soon as build index 2 loads, so its objects exist when that scene's
        // components look for them; loads of other scenes are ignored.
        SceneManager.sceneLoaded += (_scene, _mode) =>
        {
            if (_scene.buildIndex == 2)
                Hall();
        };
    }

    // Scene 2: what PostToSevers' and KillGameMainUI's start look up.
    void Hall()
    {
        Transform _canvas = Layout.Path(null, "Canvas");
        Layout.Path(_canvas, "LoadingPrefabs");
        Layout.Add<SocketIOComponent>(null, "InforSocketIO");
        mHeader = Layout.Path(_canvas, "MainHeader");
        Layout.With(mHeader, new[] { typeof(Text) }, "HeaderBG/NameBG/Text", "HeaderBG/ID/Text", "HeaderBG/Score/Text", "HeaderBG/Money/Text", "HeaderBG/Cash/Text");
        Layout.Add<RawImage>(mHeader, "HeaderLogo");
        mInfo = Layout.Path(_canvas, "HallUI/Content/Player/Content/PlayerInforContent");
        Layout.With(mInfo, new[] { typeof(Text) }, "Common/InforBG/ID/Value", "Common/InforBG/Name/Text", "Scroll View/Viewport/Content/IndInfor/AnotherInfor/Military/MilitaryNum", "Scroll View/Viewport/Content/IndInfor/AnotherInfor/Military/MilitaryValue");
        Layout.With(mInfo, new[] { typeof(RawImage) }, "Common/InforBG/HeaderBG", "Scroll View/Viewport/Content/PlayerDecorate/Pic");
        foreach (string _role in sRoles)
            Layout.With(mInfo, new[] { typeof(Text) }, "Scroll View/Viewport/Content/IndInfor/AnotherInfor/RoleMilitaryPar/" + _role + "/MilitaryName",
                "Scroll View/Viewport/Content/IndInfor/AnotherInfor/RoleMilitaryPar/" + _role + "/MilitaryNum", "Scroll View/Viewport/Content/IndInfor/AnotherInfor/RoleMilitaryPar/" + _role + "/MilitaryValue");
        Layout.Add<PostToSevers>(null, "PostToSevers").mainSce = false;
        KillGameMainUI _main = Layout.Add<KillGameMainUI>(null, "KillGameMainUI");
        // The casts expect Layout to have made the canvas and header RectTransforms; if not, they
        // throw InvalidCastException.
        _main.uiParent = (RectTransform)_canvas;
        _main.mainHeaderTrans = (RectTransform)mHeader;
        _main.reportInput = Layout.Add<InputField>(_canvas, "Report/Input");
    }

    static string T(Transform _root, string _path) => _root.FindChild(_path).GetComponent<Text>().text;
    void Type(string _path, string _text) => mCanvas.FindChild(_path).GetComponent<InputField>().text = _text;
    void Click(string _path) => Layout.Click(mCanvas.FindChild(_path).GetComponent<Button>());
    bool Shown(string _panel) => mCanvas.FindChild(_panel).gameObject.activeSelf;
    /// <summary>
    /// Build index 0 is the login scene and 2 the hall; these are the only two values the tests
    /// check.
    /// </summary>
    static int SceneIndex => SceneManager.GetActiveScene().buildIndex;

    void LoginScreen()
    {
        Scene0();
        Assert.True(Wait(() => Shown("Login")));
        EngineHost.Step();
    }

    [Fact]
    public void LoginFromScene0OpensTheHall()
    {
        User _user;
        lock (Server.State)
            _user = Server.State.AddUser("13800000001", "secret123", "Alice");
        LoginScreen();
        Type("Login/UserName", "13800000001");
        Type("Login/PassWord", "wrong");
        Click("Login/LoginBtn");
        // A wrong password has to show the 403 message, stay on scene 0 and save no token.
        Assert.True(Wait(() => mMessage.gameObject.activeInHierarchy));
        Assert.Equal("错误代码：403", mMessage.text);
        Assert.Equal(0, SceneIndex);
        Assert.False(PlayerPrefs.HasKey("token"));

        // Same screen and same user name: only the password changes before the second click.
        Type("Login/PassWord", "secret123");
        Click("Login/LoginBtn");
        // The hall opens on the user's header (what it shows: HallHeaderShowsTheProfile).
        Assert.True(Wait(() => mHeader != null && T(mHeader, "HeaderBG/NameBG/Text") == "Alice"));
        Assert.Equal(2, SceneIndex);
        // The saved token is the user's id followed by an underscore, the same shape as the
        // made-up 10001_stale token the other tests save.
        Assert.StartsWith(_user.Id + "_", PlayerPrefs.GetString("token"));
    }

    [Theory, InlineData(true), InlineData(false)]
    public void SavedTokenOpensTheHallOrTheLogin(bool _valid)
    {
        // The valid run gets its token from ServerFrame.LogIn; the invalid run saves a made-up
        // token that the test expects to be refused. The wait below accepts either outcome, and
        // the scene index then decides which one happened.
        if (_valid)
            LogIn("13800000002", "pw2", "Bob");
        else
            PlayerPrefs.SetString("token", "10001_stale");
        Scene0();
        Assert.True(Wait(() => SceneIndex == 2 || Shown("Login")));
        Assert.Equal(_valid ? 2 : 0, SceneIndex);
        if (!_valid)
        {
            // A refused token is expected to enable MainScencesUI and leave the register panel
            // hidden.
            Assert.True(GameObject.Find("PostToSevers").GetComponent<MainScencesUI>().enabled);
            Assert.False(Shown("RegistuiBG"));
        }
    }

    [Fact]
    public void SavedTokenWithTheServerUnreachableOpensTheLogin()
    {
        PlayerPrefs.SetString("token", "10001_stale");
        // Port 0 lets the OS pick a free loopback port. The server variable is pointed at that
        // port and the listener is stopped, so the saved-token check meets a closed port and the
        // login screen must still appear.
        System.Net.Sockets.TcpListener _closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        _closed.Start();
        System.Environment.SetEnvironmentVariable("WOLFKILL_SERVER", _closed.LocalEndpoint.ToString());
        _closed.Stop();
        Scene0();
        Assert.True(Wait(() => Shown("Login")));
        Assert.Equal(0, SceneIndex);
    }

    [Fact]
    public void RegisterSwitchesPanelsAndShowsTheResult()
    {
        LoginScreen();
        // The panel switch is checked right after the click, with no wait, so it has to happen
        // within the click itself.
        Click("Login/RegistBtn");
        Assert.False(Shown("Login"));
        Assert.True(Shown("RegistuiBG"));
        Type("RegistuiBG/Phone", "13900000003");
        Click("RegistuiBG/GetCheckNumBtn");
        Assert.True(Wait(() => mMessage.gameObject.activeInHierarchy));
        Assert.Equal("操作成功", mMessage.text);
        string _code;
        // The code the server stored for this phone is read back so the second register attempt
        // can use it.
        lock (Server.State)
            _code = Server.State.SmsCodes["13900000003"];

        Type("RegistuiBG/UserName", "Carol");
        Type("RegistuiBG/PassWord", "pw3");
        // A wrong code must give the 402 message and leave the register panel up.
        Type("RegistuiBG/CheckNum", "0000");
        Click("RegistuiBG/RegistBtn");
        // The box is still visible from the earlier success message, so the wait is on the text
        // changing instead.
        Assert.True(Wait(() => mMessage.text != "操作成功"));
        Assert.Equal("错误代码：402", mMessage.text);
        Assert.True(Shown("RegistuiBG"));

        // With the right code, the register panel closes back to Login and the new user exists
        // with the typed phone, name and password.
        Type("RegistuiBG/CheckNum", _code);
        Click("RegistuiBG/RegistBtn");
        Assert.True(Wait(() => Shown("Login")));
        Assert.False(Shown("RegistuiBG"));
        Assert.Equal("操作成功", mMessage.text);
        lock (Server.State)
            Assert.Contains(Server.State.Users.Values, _u => _u.Username == "Carol" && _u.Phone == "13900000003" && _u.Password == "pw3");
    }

    [Fact]
    public void HallHeaderShowsTheProfile()
    {
        User _user = LogIn("13800000004", "pw4", "Dave");
        lock (Server.State)
        {
            // Profile values are set before Hall builds the scene, so the header has to show them.
            // The image path goods/1002.png is expected to land in the goods pool under the key
            // 1002.
            _user.Scores = 120;
            _user.Coins = 3456;
            _user.Point = 78;
            _user.Image = "goods/1002.png";
        }
        Hall();
        Assert.True(LoadGoodsPictures(Server));
        RawImage _pic = mInfo.FindChild("Scroll View/Viewport/Content/PlayerDecorate/Pic").GetComponent<RawImage>();
        RawImage _logo = mHeader.FindChild("HeaderLogo").GetComponent<RawImage>();
        Assert.True(Wait(() => _pic.texture != null && _logo.texture != null));
        Assert.Equal("Dave", T(mHeader, "HeaderBG/NameBG/Text"));
        Assert.Equal(_user.Id.ToString(), T(mHeader, "HeaderBG/ID/Text"));
        Assert.Equal("120", T(mHeader, "HeaderBG/Score/Text"));
        Assert.Equal("3456", T(mHeader, "HeaderBG/Money/Text"));
        Assert.Equal("78", T(mHeader, "HeaderBG/Cash/Text"));
        Assert.Equal(_user.Id.ToString(), T(mInfo, "Common/InforBG/ID/Value"));
        Assert.Equal("Dave", T(mInfo, "Common/InforBG/Name/Text"));
        Assert.Same(PublicResPool.totalTexture2DsDic["1002"], _pic.texture);
        // The header logo is expected to be a texture 1 pixel wide, and the same texture is
        // expected on the info panel's HeaderBG image.
        Assert.Equal(1, _logo.texture.width);
        Assert.Same(_logo.texture, mInfo.FindChild("Common/InforBG/HeaderBG").GetComponent<RawImage>().texture);
    }
}
