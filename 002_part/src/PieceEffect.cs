/*
 * Animates a UI Image piece that drifts along its own up axis and fades as its life runs down.
 * Once the life reaches zero, BrokenDown respawns it at a random spot with a new size, angle,
 * speed and life.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PieceEffect : MonoBehaviour {

    private Transform m_Transform;
    private float m_Speed;//移动的速度
    private Vector3 m_RotateAngle;//旋转角度
    private Image m_Image;

    private float m_LifeTime;
    private float m_LifeTimeConst;
    //缩放的种类
    private float[] m_Scale = { 0.05f, 0.17f, 0.3f, 0.5f };
    //颜色的种类
    private Color[] m_Color = { Color.blue, Color.cyan, Color.gray, Color.green, Color.red, Color.white, Color.yellow };
    //缩放的方向
    private Vector3[] m_Vector = { Vector3.back, Vector3.forward };

    private float Vx;//速度在x上的分量
    private float Vy;//y上的分量
    private float ay;

    void Awake()
    {
        m_Transform = GetComponent<Transform>();
        m_Image = GetComponent<Image>();
    }

    void Update()
    {
        m_Transform.Translate( Vector3.up * Time.deltaTime * m_Speed);
        m_LifeTime -= Time.deltaTime;
        // Alpha is remaining life over starting life, so a piece with an 8 s life is at 0.5 after
        // 4 s.
        m_Image.color =new Color( m_Image.color.r,m_Image.color.g,m_Image.color.b,m_LifeTime / m_LifeTimeConst);
        // Without an earlier BrokenDown call the life starts at 0, so the first Update already
        // respawns the piece.
        if(m_LifeTime <= 0)
        {
            //参数代表坐标位置
            this.BrokenDown(new Vector3(UnityEngine.Random.Range(-150, 150), -UnityEngine.Random.Range(-50, 150), 0));
        }
        
    }

    //摔碎函数
    public void BrokenDown(Vector3 pos)
    {
        // Float ranges include both ends, so the scale is 1 to 2; the integer range for the life
        // excludes 10, which gives 6 to 9 whole seconds.
        float a = UnityEngine.Random.Range(1f,2);
        //初始位置 
        m_Transform.localPosition = pos;
        //设置大小
        m_Transform.localScale = new Vector3(a, a, a);
        //旋转的角度
        m_RotateAngle = new Vector3(0f,0,UnityEngine.Random.Range(0, 360));
        m_Transform.localEulerAngles = m_RotateAngle;
        //移动的速度
        m_Speed = UnityEngine.Random.Range(60f, 100f);
        //生命时长
        m_LifeTime = UnityEngine.Random.Range(6, 10);
        //可以相应改变
        m_LifeTimeConst = m_LifeTime;
    }

}
