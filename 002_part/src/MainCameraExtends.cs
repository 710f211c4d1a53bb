/*
 * On each left click, casts a ray from the mouse through the camera into the 3D physics scene and
 * passes the transform of the hit collider to the static onClick handler.
 */
using UnityEngine;

/// <summary>
/// 主相机扩展类
/// </summary>
/// <example>
/// 主相机绑定此脚本
/// void DoSomething(Transform trans) {}
/// void BindEventDoSomething()
/// { MainCameraExtends.onClick = DoSomething; }
/// </example>
/// <remarks>
/// 注意要正确对应到绑定在主相机上</remarks>
/// <remarks>
/// 注意在Other设置里修改Order in Layer为-1保证能够优先获取3dCollider</remarks>
public class MainCameraExtends : MonoBehaviour
{
    public Camera mainCamera;
    /// <summary>
    /// Static, so one handler serves all instances, and each assignment replaces the previous one.
    /// </summary>
    public static VoidDelegate onClick;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (mainCamera == null)
            {
                // Falls back to Camera.main on the first click that finds no camera set.
                mainCamera = Camera.main;
            }
            if (onClick != null)
            {
                Ray _ray = mainCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit _hit;
                if (Physics.Raycast(_ray, out _hit))
                {
                    Transform _t = _hit.collider.transform;
                    onClick(_t);
                }
            }

        }
    }

    public delegate void VoidDelegate(Transform _trans);
}
