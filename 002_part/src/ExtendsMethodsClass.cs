/*
 * Extension helpers: reflective field copying between objects, child lookup by name, activation
 * through a Transform or MonoBehaviour, and an animator reset that toggles its GameObject.
 */
using System;
using System.Reflection;
using UnityEngine;

public static class ExtendsMethodsClass
{
    /// <summary>
    /// 复制类型一致的类到当前类中
    /// </summary>
    /// <typeparam name="Parent">对象类型</typeparam>
    /// <param name="_d">被复制对象</param>
    /// <param name="_p">复制对象</param>
    public static void CopyArgs<Parent>( this object _d , Parent _p)
    {
        // The fields come from Parent, not from _p's runtime type, so passing a derived object as
        // its base type copies only the base type's fields.
        Type t = typeof(Parent);
        //取得type的字段，并且从public，instance（非静态），或者static标签的种到目标元素上，最后以数组形式赋值给fieldInfos；
        FieldInfo[] fieldInfos = t.GetFields();

        foreach( FieldInfo info in fieldInfos )
        {
            if (info.IsFamily || info.IsPublic )
            {
                // GetFields() also lists public static fields, which ignore the target; an
                // instance field throws if _d's type does not declare it.
                info.SetValue(_d, info.GetValue(_p));
            }
        }
    }

     /// <summary>
    /// 复制类型为：type的类到当前类中
    /// </summary>
    /// <param name="_d">被复制对象</param>
    /// <param name="_p">复制对象实例</param>
    public static void CopyArgs(this object _d, object _p)
    {
        // Here the fields come from _p's runtime type, so _d must be that type or derive from it.
        Type t = _p.GetType();
        //取得type的字段，并且从public，instance（非静态），或者static标签的种到目标元素上，最后以数组形式赋值给fieldInfos；
        FieldInfo[] fieldInfos = t.GetFields();

        foreach (FieldInfo info in fieldInfos)
        {
            if (info.IsFamily || info.IsPublic)
            {
                info.SetValue(_d, info.GetValue(_p));
            }
        }
    }

    /// <summary>
    /// 查寻子transform
    /// </summary>
    /// <param name="_m">父MonoBehaviour</param>
    /// <param name="_name">子名称</param>
    public static Transform FindChild(this MonoBehaviour _m , string _name)
    {
        return _m.transform.FindChild( _name );
    }


    /// <summary>
    /// 激活或者冻结物体
    /// </summary>
    /// <param name="_t">transform</param>
    /// <param name="_state">状态</param>
    public static void SetActive(this Transform _t, bool _state)
    {
        _t.gameObject.SetActive(_state);
    }

    /// <summary>
    /// 激活或者冻结物体
    /// </summary>
    /// <param name="_m">自身或者其他MonoBehaviour</param>
    /// <param name="_state">被激活或者冻结的对象</param>
    public static void SetActive(this MonoBehaviour _m, bool _state)
    {
        _m.gameObject.SetActive(_state);
    }

    /// <summary>
    /// 刷新动画控制器到默认状态
    /// </summary>
    /// <param name="_animator">动画控制器</param>
    public static void Refresh(this Animator _animator)
    {
        {
            // The animator is enabled first, so the deactivate-and-reactivate toggle also restarts
            // one that was disabled. The toggle acts on the whole GameObject, so its children and
            // other components are disabled and enabled too.
            _animator.enabled = true;
            GameObject _go = _animator.gameObject;
            _go.SetActive(false);
            _go.SetActive(true); 
        }
    }

}
