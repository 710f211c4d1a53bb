/*
 * Checks CommonManagerAPI's timed movers and fades, its delayed call, its shuffle, its downloads,
 * its tree scans and its layer changes. Each test drives engine frames with EngineHost.Run or Step
 * and then reads positions, colours, callback records and the objects left in the scene. Every
 * test inherits Frame, so it starts from a freshly reset world with its own data folders. Several
 * tests also require that a helper's own GameObject, such as "MoveTo" or "DownLoadWWW", can no
 * longer be found by name once its work has ended.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CommonManagerApiTests : Frame
{
    [Fact]
    public void MoveToReachesTargetAfterItsTime()
    {
        GameObject _obj = new GameObject("Mover");
        CommonManagerAPI.MoveTo(_obj, new Vector3(10, 0, 0), 1f);
        // Halfway through the one-second move, x only has to lie between 3 and 7. This leaves room
        // for how the move interpolates and how the time is cut into frames.
        EngineHost.Run(0.5f);
        Assert.InRange(_obj.transform.position.x, 3f, 7f);
        // 0.5 + 0.6 = 1.1 s runs past the 1 s duration. By then the object must sit on the target
        // to three decimals, and the mover's object must be gone.
        EngineHost.Run(0.6f);
        Assert.Equal(10f, _obj.transform.position.x, 3);
        Assert.Null(GameObject.Find("MoveTo"));
    }

    [Fact]
    public void InvokeCallsBackAfterItsDelay()
    {
        int _calls = 0;
        CommonManagerAPI.Invoke(() => _calls++, 1f);
        // 0.9 s is short of the 1 s delay, so nothing may have run yet. The further 0.2 s (1.1 s
        // in all) crosses the delay, and the callback must then have run exactly once.
        EngineHost.Run(0.9f);
        Assert.Equal(0, _calls);
        EngineHost.Run(0.2f);
        Assert.Equal(1, _calls);
    }

    [Fact]
    public void LerpPositionAndAlphaReachTheirTargets()
    {
        GameObject _obj = new GameObject("Lerp", typeof(MeshRenderer));
        object[] _args = { "moved" }, _got = null;
        CommonManagerAPI.LerpPosition(_obj, new Vector3(10, 0, 0), 0.5f, 0.01f, _args, _a => _got = _a);
        // The array is changed right after the call. The later check that the callback got "moved"
        // shows that LerpPosition kept the values it was given at the call.
        _args[0] = "changed";
        EngineHost.Run(0.1f);
        // After 0.1 of the 0.5 s, x must already be past half of the 10 units but not yet at the
        // target.
        Assert.InRange(_obj.transform.position.x, 5f, 9.9f);
        EngineHost.Run(0.4f);
        Assert.Equal(new Vector3(10, 0, 0), _obj.transform.position);
        Assert.Equal(new object[] { "moved" }, _got);
        CommonManagerAPI.LerpAlpha(_obj, "_Color", 0f, 0.5f, 0.1f);
        EngineHost.Run(0.25f);
        // A quarter second into the half-second fade, the alpha must read 0.25 to three decimals.
        // After a further 0.3 s (0.55 s in all) it must be exactly 0, and the fade's helper object
        // must be gone.
        Assert.Equal(0.25f, _obj.GetComponent<Renderer>().material.GetColor("_Color").a, 3);
        EngineHost.Run(0.3f);
        Assert.Equal(0f, _obj.GetComponent<Renderer>().material.GetColor("_Color").a);
        Assert.Null(GameObject.Find("CommonManagerAPILerpAlpha"));
    }

    [Fact]
    public void RamdonSortShufflesInPlace()
    {
        List<int> _orig = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
        bool _moved = false;
        // Five shuffles of 1..8 are run. Each must stay a permutation, which sorting checks, and
        // at least one of them must move some value from its place.
        for (int i = 0; i < 5; i++)
        {
            int[] _arr = _orig.ToArray();
            CommonManagerAPI.RamdonSort(_arr);
            // _arr[_x - 1] == _x holds for every _x only while the array is still 1..8 in order,
            // so _moved turns true once any shuffle changes the order.
            _moved |= !_orig.TrueForAll(_x => _arr[_x - 1] == _x);
            System.Array.Sort(_arr);
            Assert.Equal(_orig, _arr);
        }
        Assert.True(_moved);
    }

    [Fact]
    public void BundleDownloadsCallBackWithAssetOrFailure()
    {
        string _file = Path.Combine(Application.dataPath, "cfg.json");
        File.WriteAllText(_file, "{\"a\":1}");
        List<string> _calls = new List<string>();
        CommonManagerAPI.DownLoadAssetBundleDirectly("file://" + _file, new object[] { 1 }, (_o, _a) => _calls.Add(((TextAsset)_o).text + _a[0]), _a => _calls.Add("fail"));
        object[] _args = { 2 };
        CommonManagerAPI.LoadFromCacheOrDownload("file://" + _file, 3, _args, (_o, _a) => _calls.Add(((TextAsset)_o).text + _a[0]), _a => _calls.Add("fail"));
        // The cached load keeps its own copy of the arguments.
        _args[0] = 9;
        // The ".x" file does not exist, so this load must take the failure path. Its callback
        // receives this call's own arguments, giving "fail4".
        CommonManagerAPI.LoadFromCacheOrDownload("file://" + _file + ".x", 3, new object[] { 4 }, (_o, _a) => _calls.Add("ok"), _a => _calls.Add("fail" + _a[0]));
        EngineHost.Run(0.1f);
        // A single 0.1 s run must finish all three loads, and the entries must appear in the order
        // the calls were made.
        Assert.Equal(new[] { "{\"a\":1}1", "{\"a\":1}2", "fail4" }, _calls);
        Assert.Null(GameObject.Find("DownLoadWWW"));
        Assert.Null(GameObject.Find("LoadFromCacheOrDownload"));
    }

    [Fact]
    public void WideScanStopsAtDepthLimitAndDepthScanVisitsAll()
    {
        // Builds the tree Root → A → A1 → A11 plus Root → B. Each entry the scan callbacks record
        // is a name followed by a depth.
        Transform _root = Layout.Path(null, "Root");
        Layout.Path(_root, "A/A1/A11");
        Layout.Path(_root, "B");
        List<string> _seen = new List<string>();
        foreach (int _limit in new[] { 0, 1, 2, -1 })
        {
            // The expected string shows the limit rules. Limit 0 visits only Root at depth 0.
            // Limit 1 adds A and B at depth 1. Limit 2 adds A1. Limit -1 also reaches A11 at depth
            // 3, so a negative limit means no limit. Within each limit, nodes are visited level by
            // level.
            CommonManagerAPI.WideExecutesObjAndDoSomething(_root, (Callback<Transform, int>)((_t, _d) => _seen.Add(_t.name + _d)), _limit);
            _seen.Add("|");
        }
        Assert.Equal("Root0|Root0A1B1|Root0A1B1A12|Root0A1B1A12A113|", string.Concat(_seen));
        _seen.Clear();
        // The wide scan records Root, then A, whose false return ends the scan, giving "RootA".
        CommonManagerAPI.WideExecutesObjAndDoSomething(_root, (CallbackRetrun<Transform, int>)((_t, _d) => { _seen.Add(_t.name); return _t.name != "A"; }), -1);
        _seen.Add("|");
        // The depth scan goes down each branch before the next, giving Root, A, A1, A11, then B.
        CommonManagerAPI.DepthExecutesObjAndDoSomething(_root, (Callback<Transform>)(_t => _seen.Add(_t.name)));
        _seen.Add("|");
        CommonManagerAPI.DepthExecutesObjAndDoSomething(_root, (CallbackRetrun<Transform>)(_t => { _seen.Add(_t.name); return _t.name != "A"; }));
        // A false return stops the wide scan at once, but only that child's subtree in the depth scan.
        Assert.Equal("RootA|RootAA1A11B|RootAB", string.Concat(_seen));
        // Layer 5 is set on the whole tree. The out-of-range 40 and the unknown name must leave it
        // as it is, which the check on A11 shows.
        CommonManagerAPI.ChangeLayer(_root, 5);
        CommonManagerAPI.ChangeLayer(_root, 40);
        CommonManagerAPI.ChangeLayer(_root, "NoLayer");
        Assert.Equal(5, _root.FindChild("A/A1/A11").gameObject.layer);
        // "Water" changes only A's subtree, down to A11, to layer 4, while Root keeps layer 5.
        CommonManagerAPI.ChangeLayer(_root.FindChild("A"), "Water");
        Assert.True(_root.gameObject.layer == 5 && _root.FindChild("A/A1/A11").gameObject.layer == 4);
    }

    [Fact]
    public void AnimatorStateLengthTaskFinishesAtEndOfFrame()
    {
        Animator _anim = new GameObject("Role").AddComponent<Animator>();
        CoroutineTask<float> _task = CommonManagerAPI.GetNextAnimatorStateLength(_anim);
        // Even a null animator must give a task object, since its arg is written right below.
        CoroutineTask<float> _failed = CommonManagerAPI.GetNextAnimatorStateLength(null);
        // Marked unset: the task writes the state's length (0, the stand-in's animator plays nothing) at the
        // end of the frame; a read that throws leaves it as it was.
        _task.arg = -1f;
        _failed.arg = -1f;
        // The helper object exists before the frame and must be gone after a single Step.
        Assert.NotNull(GameObject.Find("GetNextAnimatorStateLength"));
        EngineHost.Step();
        Assert.Equal(0f, _task.arg);
        Assert.Equal(-1f, _failed.arg);
        Assert.Null(GameObject.Find("GetNextAnimatorStateLength"));
    }
}
