/*
 * Static helpers for timed effects, asset bundle loading, hierarchy traversal and delayed calls.
 * Most of them create a throwaway GameObject holding a fresh CommonManagerAPI and start a
 * coroutine on it, so the work runs apart from the caller. The coroutine destroys that object
 * again once its work is done, and destroying the object earlier stops the work. Results that
 * arrive later go to callbacks or into a CoroutineTask, whose coroutine field can be yielded on
 * before arg is read. The shuffle, traversal and layer helpers run at once without a helper
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// 管理者类的基类：用于一些特效方法的引用类
/// 继承自此类：管理资源加载，音频资源加载，角色行为方法等
/// 可用于绑定消息触发
/// </summary>

public class CommonManagerAPI : MonoBehaviour
{
    /// <summary>
    /// 创建一个可执行的类
    /// </summary>
    /// <param name="_instanceName">instantceName</param>
    /// <returns>mono类型的脚本类型</returns>
    static CommonManagerAPI CreatInstance(string _instanceName = "")
    {
        CommonManagerAPI tmp;
        // The helper is a new root object in the scene; its name only labels it in the hierarchy.
        GameObject tmpObj = new GameObject(_instanceName);
        tmpObj.AddComponent<CommonManagerAPI>();
        tmp = tmpObj.GetComponent<CommonManagerAPI>();
        return tmp;
    }
    /// <summary>
    /// 移动目标到指定位置
    /// </summary>
    /// <param name="_obj">特效目标</param>
    /// <param name="_to">目的地</param>
    /// <param name="_time">移动的时间</param>
    /// <param name="_isLocalPostion">是本地坐标还是世界坐标</param>
    /// <returns>协同任务</returns>
    public static CoroutineTask<GameObject> MoveTo(GameObject _obj, Vector3 _to, float _time, bool _isLocalPostion = false)
    {
        CommonManagerAPI tmp = CreatInstance("MoveTo");
        // A zero duration would make the lerp fraction _curTime / _time divide by zero, so it is
        // replaced by a tiny one that finishes on the first step.
        if (_time == 0)
        {
            //删除可能出现的错误
            _time = 0.001f;
        }
        // arg holds the helper object rather than a result, so a caller can destroy it to cancel
        // the move.
        return new CoroutineTask<GameObject>
                                                            {
                                                                arg = tmp.gameObject,
                                                                coroutine = tmp.StartCoroutine(
                                                                                                            tmp.MoveToAniamtion(
                                                                                                                                            _obj,
                                                                                                                                            tmp.gameObject,
                                                                                                                                            _to,
                                                                                                                                            _time,
                                                                                                                                            _isLocalPostion)
                                                                                                            )
                                                            };
    }
    /// <summary>
    /// 移动协同
    /// </summary>
    /// <param name="_obj">特效目标1</param>
    /// <param name="_instance">特效目标2</param>
    /// <param name="_to">目的地</param>
    /// <param name="_time">移动的时间</param>
    /// <param name="_isLocalPostion">是本地坐标还是世界坐标</param>
    /// <returns>返回一个协同</returns>
    IEnumerator MoveToAniamtion(GameObject _obj, GameObject _instance, Vector3 _to, float _time, bool _isLocalPostion)
    {
        //计时器
        float _curTime = 0;
        //目标Trans
        Transform _trans = _obj.transform;
        //起始位置
        Vector3 _startPos = _trans.position;
        // The start is read in the same space the move uses, local or world, so the lerp does not
        // jump on its first step.
        if (_isLocalPostion) { _startPos = _obj.transform.localPosition; }

        // Vector3.Lerp clamps its fraction to 1, so the last step, whose time may pass _time,
        // lands exactly on _to. Example: _time 1 with steps of 0.3 reaches fractions 0.3, 0.6 and
        // 0.9, then 1.2, which is clamped to 1.
        while (_curTime <= _time)
        {
            // Each pass waits one physics step and then checks the transform; Unity's == reports a
            // destroyed object as null, and the helper is then destroyed.
            yield return new WaitForFixedUpdate();
            //计时
            _curTime += Time.deltaTime;
            //如果trans丢失则退出循环-leave from coroutime
            if (_trans == null) break;
            if (_isLocalPostion)
            {
                _trans.localPosition = Vector3.Lerp(_startPos, _to, _curTime / _time);
            }
            else
            {
                _trans.position = Vector3.Lerp(_startPos, _to, _curTime / _time);
            }
        }
        //clear collection 删除无效类
        Destroy(_instance);
    }

    /// <summary>
    /// 平滑平移(lerp函数)
    /// </summary>
    /// <param name="_object">执行特效对象</param>
    /// <param name="_to">目的地</param>
    /// <param name="_delta">lerp delta</param>
    /// <param name="_precision">精度</param>
    /// <returns>协同类</returns>
    public static Coroutine LerpPosition(GameObject _object, Vector3 _to, float _delta, float _precision)
    {
        CommonManagerAPI tmp = CreatInstance("CommonManagerAPILerpPosition");
        // Runs LerpPositionAnimation with no args and no callback.
        return tmp.StartCoroutine(tmp.LerpPositionAnimation(_object, tmp.gameObject,_to, _delta, _precision));
    }

    /// <summary>
    /// 平滑平移(指定回调函数)
    /// </summary>
    /// <param name="_object">执行特效对象</param>
    /// <param name="_to">目的地</param>
    /// <param name="_delta">lerp delta</param>
    /// <param name="_precision">精度</param>
    /// <param name="_args">参数</param>
    /// <param name="_callBack">回调函数</param>
    /// <returns>协同类</returns>
    public static Coroutine LerpPosition(GameObject _object, Vector3 _to, float _delta, float _precision ,object[] _args, Callback<object[]> _callBack)
    {
        CommonManagerAPI tmp = CreatInstance("CommonManagerAPILerpPosition");
        // The args array is copied, so later changes to the caller's array slots do not reach the
        // callback; the elements themselves are shared.
        object[] _copyArgs = null;
        if (_args != null)
        {
            _copyArgs = new object[_args.Length];
            _args.CopyTo( _copyArgs , 0 );
        }
        return tmp.StartCoroutine(tmp.LerpPositionAnimation(_object, tmp.gameObject, _to, _delta, _precision , _copyArgs , _callBack));
    }

    /// <summary>
    /// 平滑平移协同
    /// </summary>
    /// <param name="_object">执行特效对象</param>
    /// <param name="_apiObject">可执行类脚本</param>
    /// <param name="_to">目的地</param>
    /// <param name="_delta">lerp delta</param>
    /// <param name="_precision">精度</param>
    /// <param name="_args">参数</param>
    /// <param name="_callBack">回调函数</param>
    /// <returns>协同类</returns>
    IEnumerator LerpPositionAnimation(GameObject _object, GameObject _apiObject, Vector3 _to, float _delta, float _precision , object[] _args = null, Callback<object[]> _callBack = null)
    {
        // Each 0.02 s step moves _delta of the remaining distance, so the gap shrinks
        // geometrically and the loop ends once it is within _precision. Example: gap 10, _delta
        // 0.1 and _precision 0.01 need 66 steps, about 1.3 s, because 10 × 0.9^66 is just under
        // 0.01.
        while (Vector3.Distance(_object.transform.position, _to) > _precision)
        {
            yield return new WaitForSeconds(0.02f);
            //如果对象丢失则删除无效类并退出
            if (_object == null)
            {
                Destroy(_apiObject);
                // The callback is not invoked when the object is lost.
                yield break;
            }
            _object.transform.position = Vector3.Lerp(_object.transform.position, _to, _delta);
        }
        // The last small gap is snapped shut so the object ends exactly at _to before the callback
        // sees it.
        _object.transform.position = _to;
        if (_callBack != null)
        {
            _callBack.Invoke(_args);
        }
        Destroy(_apiObject);
    }

    /// <summary>
    /// 改变特效透明度(渐变)
    /// </summary>
    /// <param name="_object">执行特效对象</param>
    /// <param name="_colorShaderName">materialShaderPropertyName</param>
    /// <param name="_targetAlpha">最终透明度</param>
    /// <param name="_delta">lerp delta</param>
    /// <param name="_timer">time</param>
    public static void LerpAlpha(GameObject _object, string _colorShaderName, float _targetAlpha, float _delta, float _timer)
    {
        //创建类
        CommonManagerAPI tmp = CreatInstance("CommonManagerAPILerpAlpha");
        //运行协程
        tmp.StartCoroutine(tmp.LerpAlphaAnimation(_object, tmp.gameObject, _colorShaderName, _targetAlpha, _delta, _timer));
    }

    /// <summary>
    /// 改变特效透明度协程
    /// </summary>
    /// <param name="_object">执行特效对象</param>
    /// <param name="_apiObject">可执行类脚本</param>
    /// <param name="_colorShaderName">materialShaderPropertyName</param>
    /// <param name="_targetAlpha">最终透明度</param>
    /// <param name="_delta">lerp delta</param>
    /// <param name="_timer">time</param>
    /// <returns>协同</returns>
    IEnumerator LerpAlphaAnimation(GameObject _object, GameObject _apiObject, string _colorShaderName, float _targetAlpha, float _delta, float _timer)
    {
        //目标透明度剪切
        _targetAlpha = Mathf.Clamp(_targetAlpha, 0, 1);
        // A lower bound of 0.01 keeps the division below finite; an upper bound below 1 keeps the
        // alpha changing, so the loop ends.
        _delta = Mathf.Clamp(_delta, 0.01f, 0.99f);

        //修改颜色
        Color _color = _object.GetComponent<Renderer>().material.GetColor(_colorShaderName);
        //修改的透明度值
        float _alpha = _color.a;
        //可能无操作
        if (_alpha == 0)
        {
            // Fading works by multiplying, and a zero alpha would stay zero however often it is
            // multiplied, so it starts from 0.1 instead.
            _alpha = 0.1f;
        }
        //是上升过程还是下降过程
        if (_alpha < _targetAlpha)
        {
            //透明度设置为相反
            _delta = 1 / _delta;
        }



        // A rising alpha is multiplied by 1/_delta and a falling one by _delta, one step every
        // _timer seconds, until it is within 0.1 of the target. Example: alpha 1, target 0 and
        // _delta 0.5 give 0.5, 0.25, 0.125 and 0.0625, which stops after four steps.
        while (Mathf.Abs(_targetAlpha - _alpha) > 0.1f)
        {
            yield return new WaitForSeconds(_timer);
            _alpha *= _delta;
            // Reading Renderer.material gives this renderer its own material instance, so objects
            // that shared the material are not faded with it. RGB come from the colour read at the
            // start, so only alpha changes.
            _object.GetComponent<Renderer>().material.SetColor(_colorShaderName, new Color(_color.r, _color.g, _color.b, _alpha));
        }
        // The loop stops near the target, so the exact target alpha is written last.
        _object.GetComponent<Renderer>().material.SetColor(_colorShaderName, new Color(_color.r, _color.g, _color.b, _targetAlpha));
        //clear collection 删除无效类
        Destroy(_apiObject);
    }
    /// <summary>
    /// 数组乱序
    /// 注：传入引用和传出引用为同一个数组对象
    /// </summary>
    /// <typeparam name="_array">指定类型数组</typeparam>
    [Obsolete("请用RamdonSort<T>(IList<T> _array)")]
    public static void RamdonSort<T>(ref T[] _array)
    {
        // The ref adds nothing, because the IList overload shuffles the same array in place.
        RamdonSort<T>(_array);
    }

    /// <summary>
    /// 数组乱序
    /// 注：传入引用和传出引用为同一个数组对象
    /// </summary>
    /// <typeparam name="_array">指定类型数组</typeparam>
    public static void RamdonSort<T>(IList<T> _array)
    {
        // The items are copied out first because the slots of _array are overwritten as they are
        // picked.
        List<T> _tmp = new List<T>();
        foreach (T _t in _array)
        {
            _tmp.Add(_t);
        }

        int _in;

        int _inArray = 0;
        // Each pass moves a random remaining item into the next slot. Random.Range with ints
        // excludes its upper bound, so any remaining item can be chosen and every order is equally
        // likely. Example: for A, B, C the first slot gets one of three items, the second one of
        // the two left.
        while (_tmp.Count > 0)
        {
            _in = Random.Range(0, _tmp.Count);
            _array[_inArray] = _tmp[_in];
            _tmp.RemoveAt(_in);
            _inArray++;
        }
    }

    /// <summary>
    /// 由本地资源或者远程服务器直接加载assetbundle资源
    /// </summary>
    /// <param name="_url">下载地址:加载地址</param>
    /// <param name="_args">回调参数</param>
    /// <param name="_successCallBack">下载成功的回调</param>
    /// <param name="_failCallBack">下载失败的回调</param>
    public static void DownLoadAssetBundleDirectly(string _url, object[] _args = null, Callback<Object, object[]> _successCallBack = null, Callback<object[]> _failCallBack = null)
    {
        CommonManagerAPI tmp = CreatInstance("DownLoadWWW");
        // The args array is passed on uncopied, and the version is unused on this path, which
        // loads with a plain WWW and does not go through the cache.
        tmp.StartCoroutine(tmp.LoadWWW(true, tmp.gameObject, _url, _successCallBack, _failCallBack, _args, 0));
    }

    /// <summary>
    /// 加载或者下载
    /// </summary>
    /// <param name="_url">下载地址:加载地址</param>
    /// <param name="_args">回调参数</param>
    /// <param name="_version">资源版本</param>
    /// <param name="_successCallBack">下载成功的回调</param>
    /// <param name="_failCallBack">下载失败的回调</param>
    public static Coroutine LoadFromCacheOrDownload(string _url, int _version, object[] _args = null, Callback<Object, object[]> _successCallBack = null, Callback<object[]> _failCallBack = null)
    {
        CommonManagerAPI tmp = CreatInstance("LoadFromCacheOrDownload");
        object[] arg;
        // Null args become an empty array, so the callbacks never receive null on this path.
        if (_args != null)
        {
            arg = new object[_args.Length];
            _args.CopyTo(arg, 0);
        }
        else
        {
            arg = new object[0];
        }
        return tmp.StartCoroutine(tmp.LoadWWW(false, tmp.gameObject, _url, _successCallBack, _failCallBack, arg , _version));
    }

    /// <summary>
    /// 本地或者远程加载协同
    /// </summary>
    /// <param name="_downLoadDirectly">不从缓存中读取资源</param>
    /// <param name="_go">当前游戏对象</param>
    /// <param name="_url">地址</param>
    /// <param name="_args">调用参数</param>
    /// <param name="_version">资源版本</param>
    /// <param name="_callBack">加载完成后的回调</param>
    /// <param name="_failCallBack">加载失败后的回调</param>
    /// <returns>协同对象</returns>
    IEnumerator LoadWWW(bool _downLoadDirectly ,GameObject _go, string _url, Callback<Object, object[]> _callBack , Callback<object[]> _failCallBack = null , object[] _args = null,int _version = 0)
    {
        WWW _www;
        if (_downLoadDirectly)
        {
            _www = new WWW(_url);
        }else
        {
         _www = WWW.LoadFromCacheOrDownload(_url, _version);
        }
        // Waiting on the WWW resumes the coroutine once the load has finished or failed.
        yield return _www;
        // On error the fail callback gets the same args, the error is logged with the URL, and the
        // helper object is removed without touching any bundle.
        if (_www.error != null)
        {
            if( _failCallBack != null)
            {
                _failCallBack.Invoke(_args);
            }
            Debuger.LogError(_www.error + " + " + _url);
            _www.Dispose();
            _www = null;
            Destroy(this.gameObject);
            yield break;
        }
        Object o = _www.assetBundle;
        if (o != null)
        {
            if (_callBack != null)
            {
                // The callback runs before Unload(false), which frees the bundle's data but leaves
                // assets already loaded from it, such as mainAsset, usable; in the other order
                // there would be no bundle left to read from.
                _callBack(_www.assetBundle.mainAsset, _args);
            }
            _www.assetBundle.Unload(false);
        }
        else
        {
            // A load that finished without error but held no bundle is reported as a failure.
            if (_failCallBack != null)
            {
                _failCallBack.Invoke(_args);
            }
        }
        _www.Dispose();
        _www = null;
        Destroy(this.gameObject);
    }

    /// <summary>
    /// 广度(break)遍历对象递归并执行方法
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_callback">执行方法</param>
    /// <param name="_depth">搜索深度范围:默认搜索对象的当前层次</param>
    public static void WideExecutesObjAndDoSomething(Transform _tran, Callback<Transform , int> _callback, int _depth = 0)
    {
        if (_tran == null)
        {
            return;
        }
        List<Transform> _trans = new List<Transform>();
        
        // The caller passes _depth and gets a level limit: _depth - 1 > -2 holds for any _depth of
        // 0 or more, so a negative _depth scans the whole tree. Example: 0 visits only _tran, 1
        // adds its children, and 2 adds its grandchildren.
        int _depthOfSearch = _depth;
        _depthOfSearch--;

        _trans.Add(_tran);

        WideScan(_trans, _callback, null, _depth, 0, _depthOfSearch > -2, true);
    }

    /// <summary>
    /// 广度(return)遍历对象递归并通过返回值判断是否执行方法
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_callback">执行方法</param>
    /// <param name="_depth">搜索深度范围:默认搜索对象的当前层次</param>
    public static void WideExecutesObjAndDoSomething(Transform _tran, CallbackRetrun<Transform, int> _callback, int _depth = 0)
    {
        if (_tran == null)
        {
            return;
        }
        List<Transform> _trans = new List<Transform>();

        int _depthOfSearch = _depth;
        _depthOfSearch--;

        _trans.Add(_tran);

        // Works like the other overload, except that the callback's result can stop the scan.
        WideScan(_trans, null, _callback, _depth, 0, _depthOfSearch > -2, true);
    }

    /// <summary>
    /// 广度(break/return)遍历对象递归并执行方法
    /// </summary>
    /// <param name="_tranList">搜索对象集合</param>
    /// <param name="_callback">执行方法(break)</param>
    /// <param name="_callback1">执行方法(return)</param>
    /// <param name="_depthLimit">搜索深度范围:默认搜索对象的1层次</param>
    /// <param name="_depth">搜索深度范围:默认搜索对象的当前层次</param>
    /// <param name="_isDepthScan">是否限制搜索范围</param>
    /// <param name="_continue">是否继续向下执行(return)</param>
    static void WideScan(List<Transform> _tranList , Callback<Transform , int> _callback , CallbackRetrun<Transform, int> _callback1 , int _depthLimit, int _depth, bool _isDepthScan , bool _continue)
    {
        // One call handles one level of the hierarchy and collects every child of that level for
        // the next call; _depth is the level number passed to the callbacks, with 0 for the start.
        if (!_continue)
        {
            return;
        }

        List<Transform> _tranListAfterExecute = new List<Transform>();

        foreach (Transform _t in _tranList)
        {
            if (_callback != null)
            {
                _callback(_t,_depth);
            }
            if (_callback1 != null)
            {
                // The return value is cast to bool. False ends the whole scan at once, including
                // the rest of this level, because earlier levels have already finished before the
                // recursion.
                _continue = (bool)_callback1(_t,_depth);
                if (!_continue)
                {
                    return;
                }
            }
            if (_t.childCount > 0)
            {
                for (int _i = 0; _i < _t.childCount; _i++)
                {
                    _tranListAfterExecute.Add(_t.GetChild(_i));
                }
            }
        }

        _depth++;

        if (_isDepthScan)
        {
            // _depthLimit counts down once per finished level. Example: a limit of 1 allows the
            // start level and its children, then reaches -1 and stops.
            _depthLimit--;
            if (_depthLimit < 0)
            {
                return;
            }
        }
        if (_tranListAfterExecute.Count > 0)
        {
            WideScan(_tranListAfterExecute, _callback, _callback1, _depthLimit, _depth, _isDepthScan, _continue);
        }
    }

    /// <summary>
    /// 深度(break)遍历对象递归并执行方法
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_callback">执行方法</param>
    public static void DepthExecutesObjAndDoSomething(Transform _tran, Callback<Transform> _callback)
    {
        // Passing _isRoot true makes the start transform itself receive the callback before its
        // descendants.
        DepthExecutesObjAndDoSomething(_tran, _callback, null, true, true);
    }

    /// <summary>
    /// 深度（return）遍历对象递归并通过返回值判断是否执行方法
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_callback1">执行方法(return)</param>
    public static void DepthExecutesObjAndDoSomething(Transform _tran, CallbackRetrun<Transform> _callback1)
    {
        DepthExecutesObjAndDoSomething(_tran, null, _callback1, true, true);
    }

    /// <summary>
    /// 深度(break/return)遍历对象递归并执行方法
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_callback">执行方法(break)</param>
    /// <param name="_callback1">执行方法(return)</param>
    /// <param name="_continue">是否继续向下执行(return)</param>
    /// <param name="_isRoot">是否是起始搜索对象</param>
    static void DepthExecutesObjAndDoSomething(Transform _tran, Callback<Transform> _callback, CallbackRetrun<Transform> _callback1 , bool _continue , bool _isRoot)
    {
        if (!_continue)
        {
            return;
        }

        // Only the start transform is handled here. Deeper transforms are handled by their
        // parent's loop, so each is visited once, parent before children, in child index order.
        if (_isRoot)
        {
            if (_tran == null)
            {
                return;
            }

            if (_callback != null)
            {
                _callback(_tran);
            }
            if (_callback1 != null)
            {
                // A false result for the start transform stops the whole traversal.
                _continue = (bool)_callback1(_tran);

                if (!_continue)
                {
                    return;
                }
            }
        }


        for (int _i = 0; _i < _tran.childCount; _i++)
        {
            Transform _t = _tran.GetChild(_i);
            if (_callback != null)
            {
                _callback(_t);
            }
            if (_callback1 != null)
            {
                // A false result here skips only this child's descendants, because the recursive
                // call returns at once; the remaining siblings are still visited, and their
                // results replace _continue.
                _continue = (bool)_callback1(_t);
            }
            if (_t.childCount > 0)
            {
                DepthExecutesObjAndDoSomething(_t, _callback, _callback1, _continue,false);
            }
        }
    }

    /// <summary>
    ///   <para>Change layer on transform recursively.</para>
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_layer">指定层</param>
    public static void ChangeLayer(Transform _tran, int _layer)
    {
        // Unity layers are numbered 0 to 31, so any other number changes nothing.
        if( _layer < 0 || _layer > 31 )
        {
            return;
        }
        // The change covers _tran and all of its descendants.
        DepthExecutesObjAndDoSomething(_tran, delegate(Transform _t)
        {
            _t.gameObject.layer = _layer;
        });
    }

    /// <summary>
    /// Change layer on transform recursively.
    /// </summary>
    /// <param name="_tran">起始搜索对象</param>
    /// <param name="_layerName">指定层</param>
    public static void ChangeLayer(Transform _tran, string _layerName)
    {
        int _layer = LayerMask.NameToLayer(_layerName);
        // NameToLayer returns -1 for an unknown name, in which case nothing is changed.
        if (_layer == -1)
        {
            return;
        }
        DepthExecutesObjAndDoSomething(_tran, delegate(Transform _t)
        {
            _t.gameObject.layer = _layer;
        });
    }

    /// <summary>
    /// 获取下一个状态图动画时间
    /// </summary>
    /// <param name="_animator">当前animator类型</param>
    /// <param name="_stateLayer">动画状态图层,默认第一个为0层</param>
    /// <returns>返回执行协程</returns>
    public static CoroutineTask<float> GetNextAnimatorStateLength(Animator _animator, int _stateLayer = 0)
    {
        CommonManagerAPI _instance = CreatInstance("GetNextAnimatorStateLength");
        // The task is returned before the coroutine runs, so arg stays 0 until the end of the
        // frame; callers should yield on task.coroutine before reading it.
        CoroutineTask<float> _task = new CoroutineTask<float>();
        _task.coroutine = _instance.StartCoroutine(_instance.GetAnimatorStateLength(_instance, _animator, _task, _stateLayer));
        return _task;
    }


    /// <summary>
    /// 更新获取动画状态图动画帧数
    /// </summary>
    /// <param name="_instance">CommonManagerAPI实例化对象</param>
    /// <param name="_animator">当前animator类型</param>
    /// <param name="_task">协同任务类</param>
    /// <param name="_stateLayer">动画状态图层,默认第一个为0层</param>
    /// <returns>协同</returns>
    IEnumerator GetAnimatorStateLength(CommonManagerAPI _instance, Animator _animator, CoroutineTask<float> _task , int _stateLayer = 0)
    {
        // Waits until the end of the current frame, then reads the layer's current state at that
        // moment.
        yield return new WaitForEndOfFrame();
        try
        {
            AnimatorStateInfo _state = _animator.GetCurrentAnimatorStateInfo(_stateLayer);
            // If reading the state throws, the error is swallowed, arg keeps 0 and the helper is
            // still destroyed.
            _task.arg = _state.length;
        }
        catch{}
        Destroy(_instance.gameObject);
    }

    /// <summary>
    /// 延时调用方法
    /// </summary>
    /// <param name="_method">回调方法</param>
    /// <param name="_time">时间</param>
    /// <returns>返回一个gameobject带有MonoBehaviour组件</returns>
    public static GameObject Invoke(Callback _method, float _time = 0)
    {
        CommonManagerAPI _instance = CreatInstance("CommonAPIInvoke");
        _instance.StartCoroutine(_instance.InvokeDoSomething(_method, _time, _instance));
        // The helper object is returned so the caller can destroy it to cancel the call before it
        // fires.
        return _instance.gameObject;
    }

    /// <summary>
    /// 延时调用方法
    /// </summary>
    /// <param name="_method">回调方法</param>
    /// <param name="_time">时间</param>
    /// <param name="_instance">示例化的CommonManagerAPI类</param>
    /// <returns>协同</returns>
    IEnumerator InvokeDoSomething(Callback _method, float _time, CommonManagerAPI _instance)
    {
        if (_method == null || _instance == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(_time);

        _method();

        Destroy(_instance.gameObject);
    }

    /// <summary>
    /// 延时调用方法
    /// </summary>
    /// <param name="_method">回调方法</param>
    /// <param name="_time">时间</param>
    /// <param name="_args">调用参数</param>
    public static GameObject Invoke(Callback<object[]> _method, float _time, params object[] _args)
    {
        CommonManagerAPI _instance = CreatInstance("CommonAPIInvoke");
        // With params, a call without extra arguments passes an empty array rather than null. An
        // array passed in is not copied, so changes made to it before the delay ends reach the
        // callback.
        _instance.StartCoroutine(_instance.InvokeWithArgs(_method, _time, _instance, _args));
        return _instance.gameObject;
    }


    /// <summary>
    /// 延时调用方法，参数
    /// </summary>
    /// <param name="_method">回调方法</param>
    /// <param name="_time">时间</param>
    /// <param name="_instance">示例化的CommonManagerAPI类</param>
    /// <param name="_args">调用参数</param>
    IEnumerator InvokeWithArgs(Callback<object[]> _method, float _time, CommonManagerAPI _instance, object[] _args)
    {
        if (_method == null || _instance == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(_time);

        _method(_args);

        Destroy(_instance.gameObject);
    }
}
/// <summary>
/// 协同任务类
/// </summary>
public class CoroutineTask<T>
{
    /// <summary>
    /// Handle of the coroutine doing the work; yield on it to wait until the work is done.
    /// </summary>
    public Coroutine coroutine;
    /// <summary>
    /// Its meaning depends on the producer: MoveTo stores its helper object here, and
    /// GetNextAnimatorStateLength writes the state length when its coroutine finishes.
    /// </summary>
    public T arg;
}
