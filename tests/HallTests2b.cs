/*
 * HallTests2b checks avatar upload, log out, the replay list with buying and watching, and hall
 * navigation, including the tabs, settings, info, the role gallery and the report length label.
 * Each test logs in, starts the hall, clicks buttons and polls scene or server state. Some tests
 * first create objects that the hall looks up by name, such as AvatarSample, RecoverGame, the seat
 * transforms and the role pictures, using Layout.
 */
using System;
using System.IO;
using System.Linq;
using GameServer;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Hall jobs H18-H21 (avatar, log out, replay list, navigation) against the server stand-in.
public class HallTests2b : HallFrame2
{
    [Fact]
    public void H18_AvatarUploadedOncePickedAndProfileReloaded()
    {
        User _me = LogIn("13900000018", "pw", "alice");
        HallScene h = Hall();
        // The object the avatar click needs. The test then provides the picked image by writing
        // image.png into persistentDataPath.
        new GameObject("AvatarSample", typeof(AvatarSample));
        string _file = Path.Combine(Application.persistentDataPath, "image.png");
        Layout.Click(h.OnClick.mainHeaderInforBtn[2]); // HeaderBorder
        Wait(() => false, 0.3f);
        Assert.Empty(Server.State.UploadTokens); // waits for the picker's image
        byte[] _png = ServerState.Png.ToArray();
        // Flipping the lowest bit of the last byte makes the upload differ from the default
        // avatar, so the stored bytes prove the upload itself arrived.
        _png[^1] ^= 1; // not the default avatar's bytes
        File.WriteAllBytes(_file, _png);
        Assert.True(Wait(() => h.MainUI.userInfor.user.header.Contains("/up/")), string.Join("\n", h.Errors)); // push 300
        Assert.Equal("http://" + Server.Host + "/" + _me.Header, h.MainUI.userInfor.user.header);
        Assert.Equal(_png, Server.State.Files[_me.Header].Data);
        // The picked file is deleted after it has been uploaded.
        Assert.False(File.Exists(_file));
        Assert.True(Wait(() => h.MainUI.userInfor.user.headerTexture != null));
    }

    [Fact]
    public void H19_LogOutLoadsTheLoginScene()
    {
        LogIn("13900000019", "pw", "alice");
        HallScene h = Hall();
        int _scene = -1;
        // Records the build index of any scene loaded; index 0 is expected for the login scene.
        SceneManager.sceneLoaded += (s, m) => _scene = s.buildIndex;
        Layout.Click(h.OnClick.mainBtnUI[6]); // OutLogin
        Assert.True(Wait(() => _scene == 0));
        Assert.Empty(Server.State.Tokens);
    }

    [Fact]
    public void H19_RefusedLogOutWithholdsTheCallback()
    {
        LogIn("13900000119", "pw", "alice");
        HallScene h = Hall();
        int _scene = -1;
        SceneManager.sceneLoaded += (s, m) => _scene = s.buildIndex;
        lock (Server.State)
            Server.State.Tokens.Clear();
        Layout.Click(h.OnClick.mainBtnUI[6]);
        Assert.True(Wait(() => Coding(h) == "错误代码：401"));
        Wait(() => false, 0.3f);
        // Scene loading only runs on a successful log out.
        Assert.Equal(-1, _scene);
    }

    /// <summary>
    /// Path prefix of the replay list contents.
    /// </summary>
    const string X = "HallUI/Content/RecoverContent/Scroll View/Viewport/Content/";

    [Fact]
    public void H20_RecentGamesBoughtThenWatched()
    {
        User _me = LogIn("13900000020", "pw", "alice");
        _me.Bag[1] = 1; // one replay card
        // Alice is in seat 0, followed by eight -1 entries, nine seats in all; that count drives
        // the nine-seat layout checked at the end.
        string _replay = "{\"raw\":{\"players_list\":[" + _me.Id + ",-1,-1,-1,-1,-1,-1,-1,-1]}}";
        int _a = Server.State.AddReplay(_replay, new[] { _me.Id }), _b = Server.State.AddReplay(_replay, new[] { _me.Id });
        Server.State.AddReplay(_replay, new[] { 1 }); // not mine
        HallScene h = Hall();
        // What the replay needs to be seen starting: the replay player and two seats.
        new GameObject("Recover").AddComponent<RecoverGame>().recoverBtnArray = new Button[0];
        // The nine-seat Player_1 is placed at (3,4,0), so seat 1 moving there shows that the
        // nine-seat layout was applied.
        Transform _seat1 = Layout.Path(h.Canvas, "AllRoomInfor/PlayerInfor/Player_1"), _seat10 = Layout.Path(h.Canvas, "AllRoomInfor/PlayerInfor/Player_10");
        Layout.Path(h.Canvas, "AllRoomInfor/PlayerInfor_Nine/Player_1").position = new Vector3(3, 4, 0);

        Layout.Click(h.OnClick.StartGameBtn[2]); // RecoverBtn opens the Recent list
        Transform _recent = h.Canvas.FindChild(X + "Recent");
        Assert.True(Wait(() => _recent.childCount == 2), string.Join("\n", h.Errors));
        Assert.True(h.Canvas.FindChild("HallUI/Content/RecoverContent").gameObject.activeSelf);
        // Only alice's two replays are listed, in the order _a then _b.
        Assert.Equal(new[] { _a.ToString(), _b.ToString() }, _recent.Cast<Transform>().Select(t => t.FindChild("GameID/Value").GetComponent<Text>().text));
        Assert.Equal(DateTime.Today.ToShortDateString(), _recent.GetChild(0).FindChild("Date/Value").GetComponent<Text>().text);
        Assert.Equal("购买", _recent.GetChild(1).FindChild("Buy/Text").GetComponent<Text>().text);
        // Buying the second row buys _b, and the server reports success.
        Layout.Click(_recent.GetChild(1).FindChild("Buy").GetComponent<Button>());
        Assert.True(Wait(() => Coding(h) == "操作成功"));
        Assert.Equal(new[] { _b }, _me.Bought);

        Layout.Click(h.OnClick.RecoverBtnLis[2]); // Buy
        Transform _bought = h.Canvas.FindChild(X + "Buy");
        Assert.True(Wait(() => _bought.childCount == 1));
        // The Buy tab hides the Recent list and shows only bought replays, with a watch button.
        Assert.False(_recent.gameObject.activeSelf);
        Assert.Equal(_b.ToString(), _bought.GetChild(0).FindChild("GameID/Value").GetComponent<Text>().text);
        Assert.Equal("观看", _bought.GetChild(0).FindChild("Buy/Text").GetComponent<Text>().text);
        Layout.Click(_bought.GetChild(0).FindChild("Buy").GetComponent<Button>());
        Assert.True(Wait(() => _seat1.position == new Vector3(3, 4, 0))); // RecoverGame laid out nine seats
        Assert.False(_seat10.gameObject.activeSelf);
    }

    [Fact]
    public void H20_BuyingWithoutACardShowsTheCode()
    {
        User _me = LogIn("13900000120", "pw", "alice");
        // With no replay card in the bag, the server answers with code 411.
        Server.State.AddReplay("{}", new[] { _me.Id });
        HallScene h = Hall();
        Layout.Click(h.OnClick.StartGameBtn[2]);
        Transform _recent = h.Canvas.FindChild(X + "Recent");
        Assert.True(Wait(() => _recent.childCount == 1));
        Layout.Click(_recent.GetChild(0).FindChild("Buy").GetComponent<Button>());
        Assert.True(Wait(() => Coding(h) == "错误代码：411"));
        Assert.Empty(_me.Bought);
        Layout.Click(h.OnClick.RecoverBtnLis[2]);
        Wait(() => false, 0.3f);
        // The failed purchase leaves the bought list empty.
        Assert.Equal(0, h.Canvas.FindChild(X + "Buy").childCount);
    }

    [Fact]
    public void H21_TabsSettingsInfoRoleGalleryAndReportLimit()
    {
        LogIn("13900000021", "pw", "alice");
        HallScene h = Hall();
        // Nothing connects to a room on start, because no room is named to resume.
        Assert.False(GameObject.Find("SocketIO").GetComponent<SocketIOComponent>().IsConnected); // no room named: no resume
        Transform _start = h.Hall.FindChild("StartGame"), _friends = h.Hall.FindChild("Friends"), _light = h.Canvas.FindChild("HallUI/MainBtn/OnClickLight");
        // Tabs slide by sibling order: Friends comes in from the right, StartGame back from the left.
        h.OnClick.mainBtnUI[2].transform.localPosition = new Vector3(300, 0, 0);
        Layout.Click(h.OnClick.mainBtnUI[2]);
        EngineHost.Run(0.3f);
        Assert.Equal((true, false), (_friends.gameObject.activeSelf, _start.gameObject.activeSelf));
        // Friends slides in to zero, StartGame moves one 1080-wide screen to the left, and the
        // highlight goes to x=300.
        Assert.Equal((Vector3.zero, -1080f, 300f), (_friends.localPosition, _start.localPosition.x, _light.localPosition.x));
        Layout.Click(h.OnClick.mainBtnUI[0]);
        EngineHost.Run(0.3f);
        Assert.Equal((false, true), (_friends.gameObject.activeSelf, _start.gameObject.activeSelf));
        // Going back reverses the slide: Friends moves to +1080 and StartGame returns to zero.
        Assert.Equal((1080f, Vector3.zero, 0f), (_friends.localPosition.x, _start.localPosition, _light.localPosition.x));

        Layout.Click(h.OnClick.SettingsBtn);
        Assert.True(h.Canvas.FindChild("SettingsList").gameObject.activeSelf);
        Layout.Click(h.OnClick.SettingCloseBtn);
        Assert.False(h.Canvas.FindChild("SettingsList").gameObject.activeSelf);
        Layout.Click(h.OnClick.mainBtnUI[5]); // Infor: an overlay, no slide
        EngineHost.Run(0.3f);
        Assert.True(h.Canvas.FindChild("InforList").gameObject.activeSelf);
        Assert.Equal((true, 0f), (_start.gameObject.activeSelf, _light.localPosition.x));
        Layout.Click(h.OnClick.InforQuitBtn);
        Assert.False(h.Canvas.FindChild("InforList").gameObject.activeSelf);

        // Role gallery: Pic_1..Pic_7 from Pic_4; the left arrow goes up, the right arrow down, both stop at the ends.
        Transform _role = h.Hall.FindChild("Role");
        // Role starts one 1920 height above, must slide to zero on open, and goes back to 1920 on
        // close.
        _role.localPosition = new Vector3(0, 1920, 0);
        RoleMove _move = Layout.Add<RoleMove>(_role, "Pics");
        // Only Pic_4 starts active.
        _move.rolePar = (RectTransform)_move.transform;
        for (int i = 1; i <= 7; i++)
            Layout.Path(_role, "Pics/Pic_" + i).gameObject.SetActive(i == 4);
        _move.leftBtn = Layout.Add<Button>(_role, "Left");
        _move.rightBtn = Layout.Add<Button>(_role, "Right");
        _move.closeBtn = Layout.Add<Button>(_role, "Close");
        // Comma-joined names of the active pictures.
        Func<string> _shown = () => string.Join(",", _move.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Layout.Click(h.OnClick.roleBtn);
        EngineHost.Run(0.3f);
        Assert.Equal((true, Vector3.zero), (_role.gameObject.activeSelf, _role.localPosition));
        Layout.Click(_move.leftBtn);
        // Left steps up from Pic_4 to Pic_5.
        Assert.Equal("Pic_5", _shown());
        // Five right clicks go 5, 4, 3, 2, 1, then stay on 1.
        foreach (int i in Enumerable.Range(0, 5))
            Layout.Click(_move.rightBtn);
        Assert.Equal("Pic_1", _shown());
        Layout.Click(_move.rightBtn);
        Assert.Equal("Pic_1", _shown());
        Layout.Click(_move.closeBtn);
        EngineHost.Run(0.3f);
        Assert.Equal((false, 1920f), (_role.gameObject.activeSelf, _role.localPosition.y));

        InputField _report = h.MainUI.reportInput;
        _report.text = "abc";
        // The label reads the text length over 50.
        Assert.Equal("3/50", h.Text("AllRoomInfor/ReportInput/Limit"));
        _report.text = new string('x', 51);
        // A 51-character text leaves the label at "3/50".
        Assert.Equal("3/50", h.Text("AllRoomInfor/ReportInput/Limit"));
        _report.text = string.Empty;
        // Empty input shows the limit hint instead of a count.
        Assert.Equal("50字以内", h.Text("AllRoomInfor/ReportInput/Limit"));
    }
}
