// The start: does Unity's part and no more. Builds scene 0 (login), types the phone and password given on the
// command line, presses the login button; when scene 2 loads, builds what the hall's start looks up and prints
// what the hall header and the role record show. The game's own log goes to <temp>/wolfkill-example/Player.log.
using System;
using System.IO;
using SocketIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Hosts the login-to-hall run. Main builds scene 0's login objects, waits for the login panel,
/// then types the credentials and clicks. BuildHall, called from the sceneLoaded handler, builds
/// scene 2's objects, and the results are read back through Text.
/// </summary>
public static class Program
{
    /// <summary>
    /// These are the role row names. BuildHall creates the texts under them, and Main prints them
    /// in the same order.
    /// </summary>
    static readonly string[] sRoles = { "RoleMilitary", "RoleMilitary_1", "RoleMilitary_2", "RoleMilitary_3", "RoleMilitary_4", "RoleMilitary_5" };

    public static int Main(string[] _args)
    {
        // Exit codes are 2 for missing arguments, 1 from Fail and 0 after printing.
        if (_args.Length < 2)
        {
            Console.WriteLine("usage: WOLFKILL_SERVER=host:port dotnet run --project example -- <phone> <password>");
            return 2;
        }
        string _dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wolfkill-example");
        // The directory is removed and made again, so persistent files from an earlier run cannot
        // affect this one.
        if (Directory.Exists(_dir))
            Directory.Delete(_dir, true);
        Directory.CreateDirectory(_dir);
        TextWriter _out = Console.Out;
        // From here on, console output goes to Player.log; the results are written to the saved
        // _out instead.
        Console.SetOut(new StreamWriter(System.IO.Path.Combine(_dir, "Player.log")) { AutoFlush = true });
        EngineHost.Reset(System.IO.Path.Combine(_dir, "persistent"), System.IO.Path.Combine(_dir, "data"));

        // Scene 0: the login screen; MainScencesUI is switched on when the saved token (none here) is refused.
        Transform _canvas = Path(null, "Canvas");
        Path(_canvas, "LoadingPrefabs").gameObject.SetActive(false);
        // Add creates each missing object on the path along with the component, giving
        // MainScencesUI the fields and buttons it looks up.
        foreach (string _p in new[] { "Login/UserName", "Login/PassWord", "RegistuiBG/Phone", "RegistuiBG/UserName", "RegistuiBG/PassWord", "RegistuiBG/CheckNum" })
            Add<InputField>(_canvas, _p);
        foreach (string _p in new[] { "Login/LoginBtn", "Login/RegistBtn", "RegistuiBG/ReturnBtn", "RegistuiBG/GetCheckNumBtn", "RegistuiBG/RegistBtn" })
            Add<Button>(_canvas, _p);
        Text _message = Add<Text>(_canvas, "MessageCoding/Message/Text");
        // The Text exists before MessageCoding is added, because MessageCoding's Awake looks up
        // Message/Text.
        Add<MessageCoding>(_canvas, "MessageCoding");
        // The Message panel starts hidden, so _refused sees it only after a result code has been
        // shown.
        _message.transform.parent.gameObject.SetActive(false);
        GameObject _post = new GameObject("PostToSevers");
        _post.AddComponent<PostToSevers>().mainSce = true;
        // MainScencesUI is added disabled. The login panel shows only once the component is
        // switched on, which the wait below detects.
        _post.AddComponent<MainScencesUI>().enabled = false;

        Transform _header = null, _record = null;
        SceneManager.sceneLoaded += (_scene, _mode) =>
        {
            // Only scene 2 builds the hall. _header and _record stay null until then, and _shown
            // checks for that.
            if (_scene.buildIndex == 2)
                BuildHall(out _header, out _record);
        };

        Transform _login = _canvas.FindChild("Login");
        if (!EngineHost.RunUntil(() => _login.gameObject.activeSelf, 15f))
            return Fail(_out, "no answer from the server (is it started, and WOLFKILL_SERVER set?)");
        // One more step lets MainScencesUI.Start attach the button listeners before the click.
        EngineHost.Step();
        _login.FindChild("UserName").GetComponent<InputField>().text = _args[0];
        _login.FindChild("PassWord").GetComponent<InputField>().text = _args[1];
        // A pointer click with a default event data runs the button's onClick as a left click
        // would.
        _login.FindChild("LoginBtn").GetComponent<Button>().OnPointerClick(new PointerEventData(null));

        Func<bool> _refused = () => SceneManager.GetActiveScene().buildIndex == 0 && _message.gameObject.activeInHierarchy;
        // Both the header name and the total record count must be filled before the hall counts as
        // shown.
        Func<bool> _shown = () => _header != null && Text(_header, "HeaderBG/NameBG/Text") != "" && Text(_record, "Military/MilitaryNum") != "";
        if (!EngineHost.RunUntil(() => _refused() || _shown(), 15f))
            return Fail(_out, "no answer from the server");
        // This is checked after the wait because the wait ends on either outcome. A refusal prints
        // the message text that was shown.
        if (_refused())
            return Fail(_out, "login refused: " + _message.text);

        _out.WriteLine("Hall header");
        _out.WriteLine("  name:  " + Text(_header, "HeaderBG/NameBG/Text"));
        _out.WriteLine("  id:    " + Text(_header, "HeaderBG/ID/Text"));
        _out.WriteLine("  score: " + Text(_header, "HeaderBG/Score/Text"));
        _out.WriteLine("  coins: " + Text(_header, "HeaderBG/Money/Text"));
        _out.WriteLine("Role record");
        foreach (string _role in sRoles)
            _out.WriteLine("  " + Text(_record, "RoleMilitaryPar/" + _role + "/MilitaryName") + "  " + Text(_record, "RoleMilitaryPar/" + _role + "/MilitaryNum") + "  " + Text(_record, "RoleMilitaryPar/" + _role + "/MilitaryValue"));
        _out.WriteLine("  总计  " + Text(_record, "Military/MilitaryNum") + "  " + Text(_record, "Military/MilitaryValue"));
        return 0;
    }

    // Scene 2: the objects PostToSevers' and KillGameMainUI's start look up.
    static void BuildHall(out Transform _header, out Transform _record)
    {
        Transform _canvas = Path(null, "Canvas");
        Path(_canvas, "LoadingPrefabs").gameObject.SetActive(false);
        Add<SocketIOComponent>(null, "InforSocketIO");
        _header = Path(_canvas, "MainHeader");
        foreach (string _p in new[] { "NameBG", "ID", "Score", "Money", "Cash" })
            Add<Text>(_header, "HeaderBG/" + _p + "/Text");
        Add<RawImage>(_header, "HeaderLogo");
        Transform _info = Path(_canvas, "HallUI/Content/Player/Content/PlayerInforContent");
        Add<Text>(_info, "Common/InforBG/ID/Value");
        Add<Text>(_info, "Common/InforBG/Name/Text");
        Add<RawImage>(_info, "Common/InforBG/HeaderBG");
        Add<RawImage>(_info, "Scroll View/Viewport/Content/PlayerDecorate/Pic");
        _record = Path(_info, "Scroll View/Viewport/Content/IndInfor/AnotherInfor");
        foreach (string _role in sRoles)
            foreach (string _p in new[] { "MilitaryName", "MilitaryNum", "MilitaryValue" })
                Add<Text>(_record, "RoleMilitaryPar/" + _role + "/" + _p);
        Add<Text>(_record, "Military/MilitaryNum");
        Add<Text>(_record, "Military/MilitaryValue");

        // PostToSevers starts first: it sets the token header the hall's first requests carry.
        Add<PostToSevers>(null, "PostToSevers").mainSce = false;
        // KillGameMainUI gets the canvas, the header and the report input right after being added,
        // before its Start runs on a later step.
        KillGameMainUI _main = Add<KillGameMainUI>(null, "KillGameMainUI");
        _main.uiParent = (RectTransform)_canvas;
        _main.mainHeaderTrans = (RectTransform)_header;
        _main.reportInput = Add<InputField>(_canvas, "Report/Input");
    }

    static int Fail(TextWriter _out, string _text)
    {
        _out.WriteLine(_text);
        return 1;
    }

    static string Text(Transform _root, string _path)
    {
        return _root.FindChild(_path).GetComponent<Text>().text;
    }

    static Transform Path(Transform _root, string _path)
    {
        Transform _cur = _root;
        foreach (string _name in _path.Split('/'))
        {
            // At the top level, GameObject.Find looks up an existing object by name. Below that,
            // FindChild looks only among direct children, since each segment is a single name.
            Transform _next = _cur == null ? GameObject.Find(_name)?.transform : _cur.FindChild(_name);
            if (_next == null)
            {
                // Missing segments are created with a RectTransform so UI components can go on
                // them. For example, "Canvas/LoadingPrefabs" with nothing present makes Canvas at
                // the root and LoadingPrefabs under it, and a second call reuses both.
                _next = new GameObject(_name, typeof(RectTransform)).transform;
                _next.SetParent(_cur);
            }
            _cur = _next;
        }
        return _cur;
    }

    static T Add<T>(Transform _root, string _path) where T : Component
    {
        GameObject _go = Path(_root, _path).gameObject;
        // An existing component is returned, so calling Add twice for one path does not add a
        // second component.
        return _go.GetComponent<T>() ?? _go.AddComponent<T>();
    }
}
