/*
 * Exercises the game's resource loader and several of its helper components on the hosted engine,
 * mostly by running frames with EngineHost until an observable result appears. CourseRes
 * subclasses BaseRes and records what the loader calls on it: progress values, an error text and
 * completion, at which point it runs SetValues if a PropertyNames component is present. Course
 * writes small zero-filled asset files under the data path, builds a Course tree whose Loader
 * carries CourseRes and LoadRes, and hands LoadRes the JSON that Config builds; the load tests
 * then run frames until CourseRes reports done. The resource pool's dictionaries are static, so
 * Dispose removes the keys these tests put in before the base cleanup runs. The remaining tests
 * each build a few objects, step the engine and check one helper's visible effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>A course script as the game writes them: BaseRes fields filled from the pool once LoadRes completes.</summary>
public class CourseRes : BaseRes
{
    /// <summary>
    /// Declaration order matters: SetValues walks these fields and takes one name from
    /// PropertyNames for each empty slot, ending with the two array elements and the single list
    /// element. With the names u1Night, u1Bg, u1Idle, seat, u1Day, u1Night, u1Card, the load test
    /// fills night, bg, idle, seat, clips[0], clips[1] and texs[0] in that order.
    /// </summary>
    public AudioClip night;
    public Texture2D bg;
    public RuntimeAnimatorController idle;
    public GameObject seat;
    public AudioClip[] clips = new AudioClip[2];
    public List<Texture> texs = new List<Texture> { null };
    /// <summary>
    /// Each progress value passed to ShowLoadBar, in call order.
    /// </summary>
    internal readonly List<float> bars = new List<float>();
    internal string error;
    /// <summary>
    /// loadFlagSeen holds GlobalProperty.LoadComplete as it was when OnLoadComplete ran, which
    /// shows whether the flag was set before or after that call.
    /// </summary>
    internal bool done, loadFlagSeen;

    void ShowLoadBar(float _p) { bars.Add(_p); }
    void LoadResError(string _e) { error = _e; }
    /// <summary>
    /// SetValues runs only when a PropertyNames component is present; Course adds one only when
    /// names are passed, so loads without names just set done.
    /// </summary>
    void OnLoadComplete()
    {
        loadFlagSeen = GlobalProperty.LoadComplete;
        if (GetComponent<PropertyNames>() != null)
            SetValues();
        done = true;
    }
}

public class ResourceTests : Frame
{
    /// <summary>
    /// These are the pool keys the tests can add; Dispose clears each of them from all three
    /// dictionaries, whichever one holds it. The other-animation entry named Wave is expected in
    /// the pool as wave.
    /// </summary>
    static readonly string[] Keys = { "u1Night", "u1Day", "u1Bg", "u1Card", "u1Role", "u1Idle", "wave" };

    public override void Dispose()
    {
        foreach (string _k in Keys)
        {
            PublicResPool.totalSoundsDic.Remove(_k);
            PublicResPool.totalTexture2DsDic.Remove(_k);
            PublicResPool.totalAniControllersDic.Remove(_k);
        }
        base.Dispose();
    }

    /// <summary>
    /// Writes a file of zero bytes, 16 by default, under the data path's assets folder, creating
    /// the folders first.
    /// </summary>
    static void Asset(string _path, int _bytes = 16)
    {
        string _file = Path.Combine(Application.dataPath, "assets", _path);
        Directory.CreateDirectory(Path.GetDirectoryName(_file));
        File.WriteAllBytes(_file, new byte[_bytes]);
    }

    /// <summary>
    /// One resource entry with version 1; _key lets animator entries name themselves with
    /// controllerName instead of objName.
    /// </summary>
    static string Entry(string _name, string _url, string _key = "objName") => $"{{\"{_key}\":\"{_name}\",\"URL\":\"{_url}\",\"version\":1}}";

    /// <summary>
    /// A placed object that is inactive, sits under Scene, has position 1,2,3 and scale 2; the load
    /// test reads these values back from Door and Wall.
    /// </summary>
    static string Placed(string _name, string _url) => $"{{\"objName\":\"{_name}\",\"URL\":\"{_url}\",\"version\":1,\"active\":false,\"parentName\":\"Scene\","
        + "\"pos\":{\"x\":\"1\",\"y\":\"2\",\"z\":\"3\"},\"rot\":{\"x\":\"0\",\"y\":\"0\",\"z\":\"0\"},\"scale\":{\"x\":\"2\",\"y\":\"2\",\"z\":\"2\"}}";

    /// <summary>
    /// A full course configuration with fog settings, one lightmap pair, one active and one static
    /// object, animator targets, other resources, two textures, two sounds and two animator
    /// controllers. _texture2 is the URL of the second texture, so the missing-file test can point
    /// it at a file Course never writes. u1Role is assigned to Scene/Role and to both static
    /// targets, Statue and Guard.
    /// </summary>
    static string Config(string _texture2) => "{\"isSGM\":false,\"RenderSettings\":{\"enabled\":true,\"enableFog\":true,"
        + "\"fogColor\":{\"r\":\"0.5\",\"g\":\"0.5\",\"b\":\"0.5\",\"a\":\"1\"},\"ambientLight\":{\"r\":\"0.2\",\"g\":\"0.2\",\"b\":\"0.2\",\"a\":\"1\"},"
        + "\"fogDensity\":\"0.1\",\"fogStart\":\"1\",\"fogEnd\":\"50\",\"flareStrength\":\"1\",\"haloStrength\":\"0.5\",\"flareFadeSpeed\":\"3\"},"
        + "\"CourseLightmaps\":[{\"LightmapNameFar\":\"Lightmap-0_comp_dir\",\"URL_Far\":\"lm/far.png\",\"LightmapNameNear\":\"Lightmap-0_comp_light\",\"URL_Near\":\"lm/near.png\",\"version\":1}],"
        + "\"ActiveGameObject\":[" + Placed("Door", "obj/door.prefab") + "],\"StaticGameObject\":[" + Placed("Wall", "obj/wall.prefab") + "],"
        + "\"AcitveAniControllerList\":[{\"controllerName\":\"u1Role\",\"targetObjPath\":\"Scene/Role\"}],\"StaticAniControllerList\":[{\"controllerName\":\"u1Role\",\"targetObjPath\":\"Scene/Statue\"},{\"controllerName\":\"u1Role\",\"targetObjPath\":\"Scene/Guard\"}],"
        + "\"OtherRes\":[" + Entry("Seat", "obj/seat.prefab") + "],\"OtherAniRes\":[" + Entry("Wave", "ani/wave.controller", "controllerName") + "],"
        + "\"TexturesList\":[" + Entry("u1Bg", "tex/bg.png") + "," + Entry("u1Card", _texture2) + "],"
        + "\"AudioList\":[" + Entry("u1Night", "snd/night.mp3") + "," + Entry("u1Day", "snd/day.mp3") + "],"
        + "\"AnimatorControllerList\":[" + Entry("u1Role", "ani/role.controller", "controllerName") + "," + Entry("u1Idle", "ani/idle.controller", "controllerName") + "],\"OtherData\":{}}";

    /// <summary>
    /// Writes the twelve asset files listed below (the second texture is tex/card.png), builds
    /// Course with Role, Statue and Guard animators under Scene, and puts PropertyNames (only when
    /// names are given), CourseRes and LoadRes on Loader. The config is set on LoadRes right after
    /// it is added and before any frame runs, so a test can still swap the source before running
    /// frames, as the course-logic test does.
    /// </summary>
    static (LoadRes, CourseRes, Transform) Course(string _config, params string[] _names)
    {
        foreach (string _f in new[] { "lm/far.png", "lm/near.png", "obj/door.prefab", "obj/wall.prefab", "obj/seat.prefab", "ani/wave.controller",
            "tex/bg.png", "tex/card.png", "snd/night.mp3", "snd/day.mp3", "ani/role.controller", "ani/idle.controller" })
            Asset(_f);
        Transform _root = Layout.Path(null, "Course");
        Layout.With(_root, new[] { typeof(Animator) }, "Scene/Role", "Scene/Statue", "Scene/Guard");
        GameObject _loader = Layout.Path(_root, "Loader").gameObject;
        if (_names.Length > 0)
            _loader.AddComponent<PropertyNames>().names.AddRange(_names);
        CourseRes _res = _loader.AddComponent<CourseRes>();
        LoadRes _load = _loader.AddComponent<LoadRes>();
        _load.TestLoadJson = new TextAsset(_config);
        return (_load, _res, _root.FindChild("Scene"));
    }

    [Fact]
    public void LoadResFillsPoolBuildsSceneAndCompletes()
    {
        (LoadRes _load, CourseRes _res, Transform _scene) = Course(Config("tex/card.png"), "u1Night", "u1Bg", "u1Idle", "seat", "u1Day", "u1Night", "u1Card");
        // Eleven downloads are counted, and all eleven complete before done is set.
        Assert.True(EngineHost.RunUntil(() => _res.done));
        Assert.Equal(11, _load.dwonTotalCount);
        Assert.Equal(11, _load.dwonCompleteCount);
        Assert.Null(_res.error);
        Assert.Equal("day", PublicResPool.totalSoundsDic["u1Day"].name);
        Assert.NotNull(PublicResPool.totalTexture2DsDic["u1Card"]);
        Assert.True(PublicResPool.totalAniControllersDic.ContainsKey("wave"));
        // The role's controller was assigned to the role and both static objects, then dropped from the pool at
        // completion; unused ones stay.
        foreach (string _user in new[] { "Statue", "Guard" })
            Assert.Same(_scene.FindChild("Role").GetComponent<Animator>().runtimeAnimatorController, _scene.FindChild(_user).GetComponent<Animator>().runtimeAnimatorController);
        Assert.NotNull(_scene.FindChild("Role").GetComponent<Animator>().runtimeAnimatorController);
        Assert.False(PublicResPool.totalAniControllersDic.ContainsKey("u1Role"));
        Transform _door = _scene.FindChild("Door");
        Assert.False(_door.gameObject.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), _door.localPosition);
        Assert.Equal(new Vector3(2, 2, 2), _scene.FindChild("Wall").localScale);
        // The lightmap textures are named after their files, far and near, not after the
        // LightmapName fields.
        Assert.Equal("far near", LightmapSettings.lightmaps[0].lightmapFar.name + " " + LightmapSettings.lightmaps[0].lightmapNear.name);
        Assert.True(RenderSettings.fog);
        Assert.Equal(50f, RenderSettings.fogEndDistance);
        Assert.Equal(0.5f, RenderSettings.fogColor.r);
        // BaseRes.SetValues ran on completion: fields in declaration order, then the null array and list slots.
        Assert.Same(PublicResPool.totalSoundsDic["u1Night"], _res.night);
        Assert.Same(PublicResPool.totalTexture2DsDic["u1Bg"], _res.bg);
        Assert.Same(PublicResPool.totalAniControllersDic["u1Idle"], _res.idle);
        Assert.Equal("seat", _res.seat.name);
        Assert.Same(PublicResPool.totalSoundsDic["u1Day"], _res.clips[0]);
        // The second u1Night name fills clips[1] with the same clip that night took.
        Assert.Same(_res.night, _res.clips[1]);
        Assert.Same(PublicResPool.totalTexture2DsDic["u1Card"], _res.texs[0]);
        // This full load path sends no progress values; only the progress pass through Load does.
        Assert.Empty(_res.bars);
    }

    [Fact]
    public void CourseLogicStringLoadsLikeTheTestAsset()
    {
        (LoadRes _load, CourseRes _res, Transform _scene) = Course(Config("tex/card.png"));
        // The same JSON moved to courseMainLogicRes, with TestLoadJson cleared, has to give the
        // same eleven completions and build the scene.
        _load.courseMainLogicRes = _load.TestLoadJson.text;
        _load.TestLoadJson = null;
        Assert.True(EngineHost.RunUntil(() => _res.done));
        Assert.Equal(11, _load.dwonCompleteCount);
        Assert.NotNull(_scene.FindChild("Wall"));
    }

    [Fact]
    public void LoadResReportsMissingFileAndStops()
    {
        (LoadRes _load, CourseRes _res, Transform _) = Course(Config("tex/missing.png"));
        // After one second of frames, the missing texture is reported by its file name, completion
        // never comes, and the completed count stays below the total.
        EngineHost.Run(1f);
        Assert.Contains("missing.png", _res.error);
        Assert.False(_res.done);
        Assert.True(_load.dwonCompleteCount < _load.dwonTotalCount);
    }

    [Fact]
    public void CourseAndWordConfigLoadsReportProgress()
    {
        (LoadRes _load, CourseRes _res, Transform _) = Course(Config("tex/card.png"));
        _load.enableLoad = false;
        // course.json names res.json with version 3 at the top level and version 4 inside course;
        // the version that ends up cached tells the two entry points apart.
        File.WriteAllText(Path.Combine(Application.dataPath, "assets", "course.json"),
            "{\"logicUrl\":\"obj/seat.prefab\",\"logicVersion\":2,\"resConfigUrl\":\"res.json\",\"resConfigVersion\":3,\"course\":{\"resConfigUrl\":\"res.json\",\"resConfigVersion\":4}}");
        File.WriteAllText(Path.Combine(Application.dataPath, "assets", "res.json"), Config("tex/card.png"));
        _load.Load("course.json", 1);
        // Five progress values, matching the two sounds, two textures and one OtherRes entry in
        // Config.
        Assert.True(EngineHost.RunUntil(() => _res.bars.Count == 5));
        // The progress pass loads the sounds, textures and other resources without filling the pool.
        Assert.Equal(5, _load.dwonCompleteCount);
        Assert.False(PublicResPool.totalSoundsDic.ContainsKey("u1Night"));
        Assert.True(LoadRes.isLoadRes);
        _load.LoadKownWordConfig("course.json", 1);
        // LoadKownWordConfig caches res.json under version 4, the nested course entry's version,
        // not the top-level 3.
        Assert.True(EngineHost.RunUntil(() => Caching.IsVersionCached(LoadRes.urlPrefix + "res.json", 4)));
        EngineHost.Step();
        Assert.Null(_res.error);
    }

    [Fact]
    public void SetValuesFillsOnlyEmptySlotsInNameOrder()
    {
        // Two separate clips, named n and d, so Assert.Same can tell which slot got which clip.
        AudioClip _night = AudioClip.Create("n", 10, 1, 10, false), _day = AudioClip.Create("d", 10, 1, 10, false);
        PublicResPool.totalSoundsDic["u1Night"] = _night;
        PublicResPool.totalSoundsDic["u1Day"] = _day;
        PublicResPool.totalTexture2DsDic["u1Bg"] = new Texture2D(2, 2);
        PublicResPool.totalAniControllersDic["u1Idle"] = new RuntimeAnimatorController();
        GameObject _go = new GameObject("Res");
        _go.AddComponent<PropertyNames>().names.AddRange(new[] { "u1Bg", "u1Idle", "u1Night", "u1Day" });
        CourseRes _res = _go.AddComponent<CourseRes>();
        _res.night = _day;
        _res.seat = _go;
        _res.clips[0] = _day;
        _res.texs.Clear();
        // Trace with the names u1Bg, u1Idle, u1Night, u1Day: night is already set and takes
        // nothing, bg takes u1Bg, idle takes u1Idle, seat and clips[0] are set, clips[1] takes
        // u1Night, and texs has no slots after Clear. Only u1Day is left in the list, so used
        // names are removed from it.
        _res.SetValues();
        // Set fields keep their value and take no name; each null slot takes the next name.
        Assert.Same(_day, _res.night);
        Assert.Same(PublicResPool.totalTexture2DsDic["u1Bg"], _res.bg);
        Assert.Same(PublicResPool.totalAniControllersDic["u1Idle"], _res.idle);
        Assert.Same(_day, _res.clips[0]);
        Assert.Same(_night, _res.clips[1]);
        Assert.Equal(new[] { "u1Day" }, _go.GetComponent<PropertyNames>().names);
        // Names out of field order look a sound up among the textures: the lookup throws.
        CourseRes _bad = new GameObject("Bad", typeof(PropertyNames)).AddComponent<CourseRes>();
        _bad.GetComponent<PropertyNames>().names.AddRange(new[] { "u1Bg", "u1Night" });
        // The first empty slot, night, is an AudioClip, but the first name is the texture key
        // u1Bg; this mismatch is expected to end in KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => _bad.SetValues());
    }

    [Fact]
    public void MultiDictionaryLooksUpByKeyAndValueName()
    {
        // Each entry holds a key and one value per declared name, here name and seat. Six adds
        // with both values succeed; an add with more values than names, or with a null key,
        // returns false, so Count stays 6.
        MultiDictionary _d = new MultiDictionary("name", "seat");
        for (int i = 1; i <= 6; i++)
            Assert.True(_d.Add("k" + i, "p" + i, i));
        Assert.False(_d.Add("k7", "p7", 7, "extra"));
        Assert.False(_d.Add(null, "p0"));
        Assert.Equal(6, _d.Count);
        // Values are read by name; values[1] is the seat slot, so setting seat to 9 shows there.
        Assert.Equal("p5", _d["k5"]["name"]);
        Assert.Equal(5, _d["k5"]["seat"]);
        _d["k5"]["seat"] = 9;
        Assert.Equal(9, _d["k5"].values[1]);
        // An unknown value name or an unknown key gives null instead of throwing.
        Assert.Null(_d["k5"]["role"]);
        Assert.Null(_d["k9"]);
        // An add with fewer values than names succeeds and leaves the missing values null.
        Assert.True(_d.Add("k0", "p0"));
        Assert.Null(_d["k0"]["seat"]);
        _d["k0"]["seat"] = 0;
        // GetKeyFromValue has to match every value: k0 is found only once its seat is set, and p3
        // with seat 4 finds nothing.
        Assert.Equal("k0", _d.GetKeyFromValue("p0", 0));
        Assert.True(_d.Remove("k0"));
        Assert.True(_d.ContainsValue("p2") && _d.ContainsKey("k6") && !_d.ContainsValue("p9"));
        Assert.Equal("k3", _d.GetKeyFromValue("p3", 3));
        Assert.Null(_d.GetKeyFromValue("p3", 4));
        Assert.True(_d.Remove("k2"));
        Assert.False(_d.Remove("k2"));
        // After k2 is removed (a second removal returns false), enumeration gives the remaining
        // entries in insertion order; k0 was added and then removed, so it does not appear.
        Assert.Equal(new object[] { "p1", "p3", "p4", "p5", "p6" }, new List<MultiDictionary.MultiDictionaryValue>(_d).ConvertAll(_v => _v["name"]));
        _d.Clear();
        Assert.Equal(0, _d.Count);
    }

    [Fact]
    public void DrawLine2DStretchesBetweenPointsAndFollowsBinding()
    {
        // An unknown layer name leaves the line on layer 0, and its collider starts disabled.
        DrawLine2D _line = DrawLine2D.CreateLine(0.2f, "Line", null, "NoSuchLayer", (Material)null, Vector3.zero, true);
        Assert.Equal(0, _line.gameObject.layer);
        Assert.False(_line.GetComponent<BoxCollider>().enabled);
        // From the start point at the origin to (3,4,0), the line sits at the midpoint (1.5,2,0),
        // its x scale is the length 5 and its y scale is the width 0.2.
        _line.endWorldPoint = new Vector3(3, 4, 0);
        Assert.Equal(new Vector3(1.5f, 2, 0), _line.transform.position);
        Assert.Equal(5f, _line.transform.localScale.x, 3);
        Assert.Equal(0.2f, _line.transform.localScale.y, 3);
        _line.bindEndPoint = new GameObject("End").transform;
        _line.bindEndPoint.position = new Vector3(0, -2, 0);
        // After one frame the line follows the bound end point at (0,-2,0): midpoint (0,-1,0),
        // length 2.
        EngineHost.Step();
        Assert.Equal(new Vector3(0, -1, 0), _line.transform.position);
        Assert.Equal(2f, _line.transform.localScale.x, 3);
        // Reset puts both ends at (1,1,0), so the length, and with it the x scale, is zero there.
        _line.Reset(new Vector3(1, 1, 0), true);
        Assert.Equal(0f, _line.transform.localScale.x);
        Assert.Equal(new Vector3(1, 1, 0), _line.transform.position);
    }

    /// <summary>
    /// Public fields id and name plus a protected field that only Hide sets, which shows whether
    /// CopyArgs touches non-public state.
    /// </summary>
    public class Seat { public int id; public string name; protected int hidden; public void Hide(int _h) { hidden = _h; } public int Hidden => hidden; }

    [Fact]
    public void ExtendsMethodsCopyFindActivateAndRefresh()
    {
        Seat _from = new Seat { id = 3, name = "p3" }, _to = new Seat(), _to2 = new Seat();
        _from.Hide(7);
        // Both the generic and the object overload copy the public fields, while Hidden on the
        // copy stays 0.
        _to.CopyArgs<Seat>(_from);
        _to2.CopyArgs((object)_from);
        Assert.True(_to.id == 3 && _to.name == "p3" && _to.Hidden == 0 && _to2.id == 3);
        MonoBehaviour _mono = Layout.Add<CourseRes>(null, "Root");
        Animator _anim = Layout.Add<Animator>(_mono.transform, "Role");
        // FindChild on a MonoBehaviour finds the child by name and gives null when none matches.
        Assert.Same(_anim.transform, _mono.FindChild("Role"));
        Assert.Null(_mono.FindChild("None"));
        // SetActive on the MonoBehaviour switches its GameObject, which hides the child animator
        // too.
        _mono.SetActive(false);
        Assert.False(_anim.gameObject.activeInHierarchy);
        _anim.transform.SetActive(false);
        _mono.SetActive(true);
        _anim.enabled = false;
        // The child was deactivated on its own and its animator disabled; Refresh has to bring
        // back both, so isActiveAndEnabled is true.
        _anim.Refresh();
        Assert.True(_anim.isActiveAndEnabled);
    }

    [Fact]
    public void EffectsMoveFadeQueueAndDestroy()
    {
        PieceEffect _piece = Layout.Add<Image>(null, "UI/Piece").gameObject.AddComponent<PieceEffect>();
        EngineHost.Step();
        Vector3 _start = _piece.transform.localPosition;
        // These are ranges, not exact values: after one frame the piece's scale is between 1 and
        // 2, and after a further second it has moved 55 to 105 units and its alpha has dropped to
        // between 0.8 and 0.95.
        Assert.InRange(_piece.transform.localScale.x, 1f, 2f);
        EngineHost.Run(1f);
        Assert.InRange(Vector3.Distance(_start, _piece.transform.localPosition), 55f, 105f);
        Assert.InRange(_piece.GetComponent<Image>().color.a, 0.8f, 0.95f);
        MeshRenderer _r = new GameObject("Fx").AddComponent<MeshRenderer>();
        EffectOnUI _fx = _r.gameObject.AddComponent<EffectOnUI>();
        EngineHost.Step();
        // EffectOnUI sets the shared material's render queue to 4000 at start; a later change to
        // 3000 is not put back on the next frame.
        Assert.Equal(4000, _r.sharedMaterial.renderQueue);
        _r.sharedMaterial.renderQueue = 3000;
        EngineHost.Step();
        Assert.Equal(3000, _r.sharedMaterial.renderQueue);
        DestroyEffect _d = new GameObject("Boom").AddComponent<DestroyEffect>();
        // With a lifetime of 0.5 s, the object is still there after 0.4 s and gone by 0.6 s.
        _d.time = 0.5f;
        EngineHost.Run(0.4f);
        Assert.NotNull(GameObject.Find("Boom"));
        EngineHost.Run(0.2f);
        Assert.Null(GameObject.Find("Boom"));
    }

    [Fact]
    public void MainCameraClickRayHitsCollider()
    {
        // The camera sits at z = -10 facing a box collider centred on (5,5,0). One press over the
        // box and one press far from it must give exactly one hit, the box.
        GameObject _cam = new GameObject("Camera", typeof(Camera), typeof(MainCameraExtends)) { tag = "MainCamera" };
        _cam.transform.position = new Vector3(0, 0, -10);
        GameObject _box = new GameObject("Card", typeof(BoxCollider));
        _box.transform.position = new Vector3(5, 5, 0);
        List<Transform> _hits = new List<Transform>();
        MainCameraExtends.onClick = _hits.Add;
        foreach (Vector3 _at in new[] { new Vector3(5.2f, 4.8f, 0), new Vector3(9, 9, 0) })
        {
            Input.mousePosition = _at;
            Input.PressMouseButton(0);
            EngineHost.Step();
        }
        // onClick is static, so it is cleared before the check to keep later presses from reaching
        // this list.
        MainCameraExtends.onClick = null;
        Assert.Equal(new[] { _box.transform }, _hits);
    }

    /// <summary>The hall's button handler with every button it wires; Instance is set at its Start.</summary>
    static KillGameOnClick Hall(Transform _canvas)
    {
        KillGameOnClick _hall = new GameObject("HallMain").AddComponent<KillGameOnClick>();
        _hall.uicanvas = _canvas;
        _hall.newGuidePar = Layout.Path(_canvas, "Guide");
        // Reflection over the public fields gives every Button field of KillGameOnClick its own
        // button under Buttons, named after the field.
        foreach (FieldInfo _f in typeof(KillGameOnClick).GetFields())
            if (_f.FieldType == typeof(Button))
                _f.SetValue(_hall, Layout.Add<Button>(_canvas, "Buttons/" + _f.Name));
        _hall.mainBtnUI = new[] { Layout.Add<Button>(_canvas, "Tabs/Infor") };
        Layout.Path(_canvas, "InforList");
        return _hall;
    }

    [Fact]
    public void RoleGalleryArrowsAndClose()
    {
        Transform _canvas = Layout.Path(null, "Canvas");
        Hall(_canvas);
        Transform _role = Layout.Path(_canvas, "HallUI/Content/Role");
        RoleMove _move = Layout.Add<RoleMove>(_role, "Gallery");
        _move.rolePar = (RectTransform)Layout.Path(_role, "Pics");
        // Seven pictures, with only Pic_4 showing.
        for (int i = 1; i <= 7; i++)
            Layout.Path(_move.rolePar, "Pic_" + i).gameObject.SetActive(i == 4);
        _move.leftBtn = Layout.Add<Button>(_role, "Left");
        _move.rightBtn = Layout.Add<Button>(_role, "Right");
        _move.closeBtn = Layout.Add<Button>(_role, "Close");
        // One frame lets the hall and the gallery start before the clicks.
        EngineHost.Step();
        Func<string> _shown = () => Array.Find(new[] { 1, 2, 3, 4, 5, 6, 7 }, i => _move.rolePar.FindChild("Pic_" + i).gameObject.activeSelf).ToString();
        // From Pic_4, four left clicks must end on Pic_7 and seven right clicks on Pic_1. A
        // wrap-around in either direction would bring seven right clicks over seven pictures back
        // to Pic_7, so these results need the moves to stop at each end.
        for (int i = 0; i < 4; i++)
            Layout.Click(_move.leftBtn);
        Assert.Equal("7", _shown());
        for (int i = 0; i < 7; i++)
            Layout.Click(_move.rightBtn);
        Assert.Equal("1", _shown());
        Layout.Click(_move.closeBtn);
        // Closing is expected to hide the role panel within 0.3 s.
        EngineHost.Run(0.3f);
        Assert.False(_role.gameObject.activeSelf);
    }

    [Fact]
    public void OutLogWritesLogFile()
    {
        string _path = Path.Combine(Application.persistentDataPath, "outLog.txt");
        // A log file left from an earlier run must be deleted once OutLog has had a frame.
        File.WriteAllText(_path, "old run\n");
        new GameObject("Log").AddComponent<OutLog>();
        EngineHost.Step();
        Assert.False(File.Exists(_path));
        Debuger.Log("第一行");
        Debug.LogWarning("second");
        EngineHost.Step();
        // Both the game's Debuger.Log and a plain Unity warning must appear as lines in the file
        // after the next frame.
        Assert.Equal(new[] { "第一行", "second" }, File.ReadAllLines(_path));
    }

    [Fact]
    public void MessengerHelperKeptAcrossScenesAndCleansUp()
    {
        // A handler is registered before the helper exists; the test expects it to survive the
        // scene load and the table to be emptied when the helper is destroyed.
        Messenger.mEventTable["Refresh"] = new Callback(() => { });
        GameObject _helper = new GameObject("Helper", typeof(MessengerHelper));
        new GameObject("SceneObject");
        // A scene load takes the scene's objects but keeps the helper, so its table stays.
        SceneManager.LoadScene(2);
        EngineHost.Step();
        Assert.Null(GameObject.Find("SceneObject"));
        Assert.True(GameObject.Find("Helper").activeInHierarchy);
        Assert.Equal(new[] { "Refresh" }, Messenger.mEventTable.Keys);
        // When the helper goes, the table is cleaned up.
        UnityEngine.Object.Destroy(_helper);
        EngineHost.Step();
        Assert.Null(GameObject.Find("Helper"));
        Assert.Empty(Messenger.mEventTable);
    }

    [Fact]
    public void CourseTestSendsLoadCompleteThenSetsFlag()
    {
        // The flag starts false. CourseTest is expected to call OnLoadComplete between 0.25 s and
        // 0.35 s; loadFlagSeen being false shows the flag was still unset at that call, and
        // afterwards the flag is true with game id 1.
        GlobalProperty.LoadComplete = false;
        GameObject _go = new GameObject("Course", typeof(CourseTest), typeof(CourseRes));
        EngineHost.Run(0.25f);
        Assert.False(_go.GetComponent<CourseRes>().done);
        EngineHost.Run(0.1f);
        Assert.True(_go.GetComponent<CourseRes>().done);
        Assert.False(_go.GetComponent<CourseRes>().loadFlagSeen);
        Assert.True(GlobalProperty.LoadComplete);
        Assert.Equal(1, GlobalProperty.CurGameId);
    }
}

/// <summary>
/// Connects a game socket with the token from LogIn in its URL, then has the server push three
/// notify packets. Only the two of kind message are expected in the log, one of them carrying its
/// player field.
/// </summary>
public class ChatSocketTests : ServerFrame
{
    [Fact]
    public void ChatSocketMessagesAreLogged()
    {
        GameServer.User _user = LogIn("13800000001", "pw", "chat");
        List<string> _log = new List<string>();
        Application.logMessageReceived += (_m, _s, _t) => _log.Add(_m);
        SocketIOComponent _socket = new GameObject("ChatSocket").AddComponent<SocketIOComponent>();
        // auth_code carries the token saved by LogIn.
        _socket.url = "ws://chat.wolfkill.com/socket.io/?EIO=4&transport=websocket&auth_code=" + PlayerPrefs.GetString("token");
        WolfKillChatSocketInfor _chat = _socket.gameObject.AddComponent<WolfKillChatSocketInfor>();
        _chat.chatSocket = _socket;
        _socket.Connect();
        Assert.True(Wait(() => _socket.IsConnected));
        EngineHost.Step();
        Server.Push(_user.Id.ToString(), "notify", "message", "{\"content\":\"hello\",\"player\":2}");
        Server.Push(_user.Id.ToString(), "notify", "event", "{\"content\":\"not chat\"}");
        Server.Push(_user.Id.ToString(), "notify", "message", "{\"content\":\"again\"}");
        // The test waits until the last pushed content is logged before counting. Exactly two
        // logged lines contain a content field, so the event push must not be logged.
        Assert.True(Wait(() => _log.Exists(_m => _m.Contains("again"))));
        Assert.Equal(2, _log.FindAll(_m => _m.Contains("\"content\"")).Count);
        Assert.Contains(_log, _m => _m.Contains("hello") && _m.Contains("\"player\":2"));
    }
}
