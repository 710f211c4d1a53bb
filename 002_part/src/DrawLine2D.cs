/*
 * Draws a straight segment by stretching a cube primitive. The cube sits at the midpoint, is
 * turned about Z to the segment's angle, and gets the segment length as its X scale and the
 * thickness as its Y scale. The endpoints are set through the world or local properties, and each
 * change redraws at once. An optional bound transform drags the world end point every frame. The
 * static CreateLine overloads all go through Create, which builds the cube, sets its layer and
 * materials, adds this component and places both ends on one point.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/// <summary>
/// 为了按钮招式轨迹
/// </summary>
/// <remarks>自动添加box拾取组件受到阻碍,所以需要手动添加boxCollider2D组件</remarks>
public class DrawLine2D : MonoBehaviour
{
    #region public field
    /// <summary>
    /// When set, Update copies this transform's world position into endWorldPoint each frame, so
    /// the line follows it.
    /// </summary>
    public Transform bindEndPoint;
    #endregion

    #region private field
    /// <summary>
    /// The world and local endpoint pairs are stored separately, and each pair redraws only through
    /// its own drawing method.
    /// </summary>
    Vector3 mOrgWorldPointVal;
    Vector3 mEndWorldPointVal;
    Vector3 mOrgLocalPointVal;
    Vector3 mEndLocalPointVal;
    #endregion

    #region public method

    /// <summary>
    /// 原始世界坐标点
    /// </summary>
    public Vector3 orgWorldPoint
    {
        get { return mOrgWorldPointVal; }
        set 
        {
            // Unity's Vector3 == compares approximately, so a change too small to matter does not
            // trigger a redraw.
            if( mOrgWorldPointVal == value )
            {
                return;
            }
            mOrgWorldPointVal = value;
            DrawLineWorld();
        }
    }
    /// <summary>
    /// 终止世界坐标点
    /// </summary>
    public Vector3 endWorldPoint
    {
        get { return mEndWorldPointVal; }
        set
        {
            if (mEndWorldPointVal == value)
            {
                return;
            }
            mEndWorldPointVal = value;
            DrawLineWorld();
        }
    }
    /// <summary>
    /// 原始本地坐标点
    /// </summary>
    /// <remarks>本地点必须用本地原点重置</remarks>
    public Vector3 orgLocalPoint
    {
        get { return mOrgLocalPointVal; }
        set
        {
            if (mOrgLocalPointVal == value)
            {
                return;
            }
            mOrgLocalPointVal = value;
            DrawLineLocal();
        }
    }
    /// <summary>
    /// 终止本地坐标点
    /// </summary>
    /// <remarks>本地点必须用本地原点重置</remarks>
    public Vector3 endLocalPoint
    {
        get { return mEndLocalPointVal; }
        set
        {
            if (mEndLocalPointVal == value)
            {
                return;
            }
            mEndLocalPointVal = value;
            DrawLineLocal();
        }
    }
    #endregion

     #region unity

    void Update()
    {
        if (bindEndPoint != null)
        {
            if (bindEndPoint.position != mEndWorldPointVal)
            {
                endWorldPoint = bindEndPoint.position;
            }
       }
    }

    /// <summary>
    /// 根据默认数值创建线
    /// </summary>
    public static DrawLine2D CreateLine()
    {
        // Defaults: thickness 0.3, name Line2D, layer Default, no parent or materials, and both
        // ends at the local origin.
        return Create(0.3f, "Line2D", "Default", null, null, null, Vector3.zero, false);
    }
    /// <summary>
    /// 根据指定数值创建线
    /// </summary>
    /// <param name="_wide">线的厚度</param>
    /// <param name="_mat">材质球</param>
    /// <param name="_initPoint">初始坐标值</param>
    /// <param name="_isWordAxis">世界坐标轴</param>
    public static DrawLine2D CreateLine(float _wide,Material _mat, Vector3 _initPoint, bool _isWordAxis)
    {
        return Create(_wide, "Line2D", "Default", null, _mat, null, _initPoint, _isWordAxis);
    }
    /// <summary>
    /// 根据指定数值创建线
    /// </summary>
    /// <param name="_wide">线的厚度</param>
    /// <param name="_mats">材质球集合</param>
    /// <param name="_initPoint">初始坐标值</param>
    /// <param name="_isWordAxis">世界坐标轴</param>
    public static DrawLine2D CreateLine(float _wide, Material[] _mats, Vector3 _initPoint, bool _isWordAxis)
    {
        return Create(_wide, "Line2D", "Default", null, null, _mats, _initPoint, _isWordAxis);
    }
    /// <summary>
    /// 根据指定数值创建线
    /// </summary>
    /// <param name="_wide">线的厚度</param>
    /// <param name="_name">名称</param>
    /// <param name="_parent">父层级</param>
    /// <param name="_layerName">层名</param>
    /// <param name="_mat">材质球</param>
    /// <param name="_initPoint">初始坐标值</param>
    /// <param name="_isWordAxis">世界坐标轴</param>
    public static DrawLine2D CreateLine(float _wide , string _name , Transform _parent , string _layerName , Material _mat ,Vector3 _initPoint, bool _isWordAxis)
    {
        return Create(_wide, _name, _layerName, _parent, _mat, null, _initPoint, _isWordAxis);
    }
    /// <summary>
    /// 根据指定数值创建线
    /// </summary>
    /// <param name="_wide">线的厚度</param>
    /// <param name="_name">名称</param>
    /// <param name="_parent">父层级</param>
    /// <param name="_layerName">层名</param>
    /// <param name="_mats">材质球集合</param>
    /// <param name="_initPoint">初始坐标值</param>
    /// <param name="_isWordAxis">世界坐标轴</param>
    public static DrawLine2D CreateLine(float _wide , string _name , Transform _parent , string _layerName , Material[] _mats , Vector3 _initPoint, bool _isWordAxis)
    {
        return Create( _wide , _name, _layerName, _parent, null, _mats, _initPoint, _isWordAxis);
    }

    /// <summary>
    /// 重置坐标点
    /// </summary>
    /// <remarks>本地坐标0点</remarks>
    public void Reset()
    {
        // endLocalPoint is assigned first, then orgLocalPoint; when both are already zero, neither
        // setter redraws.
        orgLocalPoint = endLocalPoint = Vector3.zero;
    }

    /// <summary>
    /// 重置坐标点
    /// </summary>
    /// <param name="_orgPos">原始点</param>
    /// <param name="_isWorldAxis">是否时世界坐标轴</param>
    /// <remarks>isWordAxis为false则是本地坐标轴：原点是坐标原点</remarks>
    public void Reset(Vector3 _orgPos, bool _isWorldAxis)
    {
        Vector3 _pos;
        if (_isWorldAxis)
        {
            _pos = _orgPos;
            // The end is set before the origin, so the first redraw stretches from the old origin
            // and the second collapses the line to zero length at _orgPos. If a point already
            // holds _orgPos, its setter skips the redraw.
            endWorldPoint = _pos;
            orgWorldPoint = _pos;
        }else
        {
            _pos = _orgPos;
            endLocalPoint = _pos;
            orgLocalPoint = _pos;
        }
    }
    #endregion

    #region private method
    /// <summary>
    /// 根据指定数值创建线
    /// </summary>
    /// <param name="_wide">线的厚度</param>
    /// <param name="_name">名称</param>
    /// <param name="_layerName">层名</param>
    /// <param name="_parent">父层级</param>
    /// <param name="_mat">材质球</param>
    /// <param name="_mats">材质球集合</param>
    /// <param name="_initPoint">初始坐标值</param>
    /// <param name="_isWordAxis">世界坐标轴</param>
    static DrawLine2D Create( float _wide, string _name, string _layerName, Transform _parent, Material _mat, Material[] _mats, Vector3 _initPoint, bool _isWordAxis)
    {
        // The cube is created at the world origin, and assigning parent keeps that world position.
        GameObject _go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Transform _trans = _go.transform;
        if (_parent != null)
        {
            _trans.parent = _parent;
        }
        _go.name = _name;
        int _layer = LayerMask.NameToLayer(_layerName);
        // NameToLayer gives -1 for an unknown name, which falls back to layer 0 with a warning.
        if (_layer == -1)
        {
            Debug.LogWarning(_layerName +"层次名不存在，请检查拼写！");
            _layer = 0;//Default
        }
        _go.layer = _layer;
        // The cube's own BoxCollider is turned off, so the line gets no 3D collision or raycast
        // hits.
        _go.GetComponent<BoxCollider>().enabled = false;
        // Zero X and Z scale give no visible length or depth until a draw sets X; Y is the
        // thickness.
        _trans.localScale = new Vector3(0, _wide, 0);
        if(_mat != null)
        {
            _go.GetComponent<Renderer>().material = _mat;
        }
        // When both are given, the materials array is applied last and replaces the single
        // material.
        if( _mats != null)
        {
            _go.GetComponent<Renderer>().materials = _mats;
        }
        DrawLine2D _drawLine = _go.AddComponent<DrawLine2D>();
        // A fresh component has all its points at zero, so an _initPoint of zero causes no redraw
        // and the cube keeps the scale set above.
        _drawLine.Reset(_initPoint, _isWordAxis);
        return _drawLine;
    }

    /// <summary>
    /// 按照世界点画线
    /// </summary>
    void DrawLineWorld()
    {
        Vector3 midPoint = (mOrgWorldPointVal + mEndWorldPointVal) / 2;
        float f1 = mOrgWorldPointVal.x - mEndWorldPointVal.x;
        float f2 = mOrgWorldPointVal.y - mEndWorldPointVal.y;
        // Dividing by PI/180 converts radians to degrees. Example: origin (0,0) and end (3,4) give
        // Atan2(-4, -3), about -126.87°; the cube is symmetric, so pointing its X axis from end to
        // origin draws the same line.
        float angle = Mathf.Atan2(f2, f1) / (Mathf.PI / 180f);
        Vector3 eulerAngle = new Vector3(0, 0, angle);
        transform.position = midPoint;//世界坐标
        transform.eulerAngles = eulerAngle;//世界坐标
        // Adding -x + distance sets the X scale to the 2D length and leaves thickness and depth
        // alone. In the example the midpoint is (1.5, 2) and the length is 5; Vector2.Distance
        // ignores Z.
        transform.localScale += new Vector3(-transform.localScale.x + Vector2.Distance(mOrgWorldPointVal, mEndWorldPointVal), 0, 0);
    }

    /// <summary>
    /// 本地画线
    /// </summary>
    void DrawLineLocal()
    {
        Vector3 midPoint = (mOrgLocalPointVal + mEndLocalPointVal) / 2;
        float f1 = mOrgLocalPointVal.x - mEndLocalPointVal.x;
        float f2 = mOrgLocalPointVal.y - mEndLocalPointVal.y;
        float angle = Mathf.Atan2(f2, f1) / (Mathf.PI / 180f);
        Vector3 eulerAngle = new Vector3(0, 0, angle);
        // Same geometry as DrawLineWorld, applied to localPosition and localEulerAngles relative
        // to the parent.
        transform.localPosition = midPoint;//本地坐标
        transform.localEulerAngles = eulerAngle;//本地坐标
        transform.localScale += new Vector3(-transform.localScale.x + Vector2.Distance(mOrgLocalPointVal, mEndLocalPointVal), 0, 0);
    }
    #endregion
}
