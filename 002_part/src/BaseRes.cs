/*
 * Fills a component's empty public reference-type fields with resources looked up by name. The
 * names come one by one from the front of the names list on a PropertyNames component on the same
 * object. SetValues walks the fields, hands arrays to DoArray and other lists to DoList, and sends
 * every empty slot through GetRes. GetRes picks a shared pool by the slot's type, or falls back to
 * objects registered through OtherResValue. Each filled slot removes one name, so the list's order
 * must match the order in which the slots are visited.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using UnityEngine;

public class BaseRes : MonoBehaviour
{
    protected PropertyNames mNames;
    /// <summary>
    /// Objects registered through OtherResValue, keyed by their object name; GetRes reads it for
    /// types that have no pool.
    /// </summary>
    protected Dictionary<string,UnityEngine.Object> mOtherRes = new Dictionary<string,UnityEngine.Object>();

    protected void OtherResValue( object[] _args )
    {
        UnityEngine.Object res = _args[0] as UnityEngine.Object;
        // Dictionary.Add throws when a second object has the same name.
        mOtherRes.Add(res.name , res);
    }

    public void SetValues()
    {

        mNames = GetComponent<PropertyNames>();
        //获取类型
        Type type = this.GetType();
        //取得type的字段，并且从public，instance（非静态），或者static标签的种到目标元素上，最后以数组形式赋值给fieldInfos；
        FieldInfo[] fieldInfos = type.GetFields();
        //逐个字段进行操作
        foreach (FieldInfo _f in fieldInfos)
        {
            //字段类型
            Type t = _f.FieldType;
            //是否是类
            if (!t.IsClass)
            {//非类（variable或者value），暂时不对其进行操作
                continue;
            }
            // 不考虑静态变量
            if( _f.IsStatic )
            {
                continue;
            }
            // Arrays and List<T> both implement IList, so either kind takes the collection path.
            Type t1 = _f.FieldType.GetInterface(typeof(IList).FullName); 
            if (t1 != null)
            {//进行集合赋值
                IList l = _f.GetValue(this) as IList;//list或者array的属性

                if( l.GetType().IsArray )
                {
                    DoArray(l, _f);
                }else
                {
                    DoList(l);
                }
            }else
            {
                try
                {
                    // UnityEngine.Object overrides Equals so that a destroyed or unassigned
                    // reference compares equal to null and gets filled; a true null throws here,
                    // and the catch falls back to a plain reference check.
                    if( ! _f.GetValue(this).Equals(null ) )
                    {
                        continue;
                    }
                }catch
                {
                    if (_f.GetValue(this) != null)
                    {
                        continue;
                    }
                }

                string _name =mNames.names[0];
                object _res = GetRes(t, _name);
                // The name is removed only after GetRes succeeds, so a failed lookup leaves it at
                // the front of the list.
                mNames.names.RemoveAt(0);
                _f.SetValue(this,_res);
            }
        }
    }

    protected void DoArray(IList _list , FieldInfo _obj)
    {
        Type t_1 = _list.GetType().GetElementType();
        // Non-null elements are copied as they are, and the new array then replaces the field's
        // value.
        Array arr = Array.CreateInstance(_list.GetType().GetElementType(), _list.Count);
        for( int i=0;i!=_list.Count;i++ )
       {
           object _o = _list[i];
            if( _list[i] == null )
            {
                string _name = mNames.names[0];
                _o = GetRes(t_1, _name);
                mNames.names.RemoveAt(0);
            }
            arr.SetValue(_o, i);
        } 
        _obj.SetValue(this, arr);
    }

    protected void DoList(IList _list)
    {
        // The element type comes from the list's first generic argument, and empty slots are
        // filled in place.
        Type t_1 = _list.GetType().GetGenericArguments()[0];
        

        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i] == null)
            {
                string _name = mNames.names[0];

                object _res = GetRes(t_1, _name);
                mNames.names.RemoveAt(0);
                _list[i] = _res;
            }

        }
    }

    private object GetRes(Type _type ,string _name)
    {
        // AudioClip and RuntimeAnimatorController match only their exact type, so a subclass such
        // as AnimatorOverrideController is looked up in mOtherRes instead.
        object _res = null;
        // A Texture field or one of its subclasses, such as Texture2D, is filled from the texture
        // dictionary.
        if( _type.Equals(typeof( AudioClip ) ) )
        {
            _res = PublicResPool.totalSoundsDic[_name];
        }else if(typeof( Texture ).IsAssignableFrom(_type))
        {
            _res = PublicResPool.totalTexture2DsDic[_name];
        }else if (_type.Equals(typeof(RuntimeAnimatorController)))
        {
            _res = PublicResPool.totalAniControllersDic[_name];
        }
        else if (typeof(Component).IsAssignableFrom(_type))
        {
            // A component type is taken from a prefab registered through OtherResValue; any other
            // type is the registered asset itself. A missing name throws KeyNotFoundException.
            GameObject _prefab = mOtherRes[_name] as GameObject;

            _res =  _prefab.GetComponent(_type);
        }else
        {
            _res = mOtherRes[_name];
        }
        return _res;
    }
}
