/*
 * Steps through pictures named Pic_1 to Pic_7 under rolePar, showing the one at a shared index.
 * The left and right buttons move that index and swap the active child, and the close button
 * passes rolePar's parent to KillGameOnClick.Instance.MoveSecondUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class RoleMove : Button
{
    public RectTransform rolePar;
    public Button leftBtn;
    public Button rightBtn;
    public Button closeBtn;

    private bool Moving;
    /// <summary>
    /// Index of the shown Pic_ child; it starts at 4 and OnClick keeps it within 1 to 7.
    /// </summary>
    private int mCurrIndex = 4;
    private float mPointX;
    private Vector2 onPressPos;
    private Vector2 movePressPos;
    public List<RectTransform> rolePicArray = new List<RectTransform>();

    void Start()
    {
        leftBtn.onClick.AddListener(() =>
        {
          OnClick(true);
        });
        rightBtn.onClick.AddListener(() =>
        {
          OnClick(false);
        });
        closeBtn.onClick.AddListener(() =>{
           KillGameOnClick.Instance.MoveSecondUI(rolePar.parent,1);
        });
    }
    void Update() {
    }

    private void OnClick(bool left)
    {
        float starX = 0.1f;
        Vector2 starVec = new Vector2(168, 212.8f);
        // Found before the index changes so the old picture can be hidden once the new one is
        // shown.
        Transform currTran = rolePar.FindChild("Pic_" + mCurrIndex);
        if (left)
        {
            // Left counts up and right counts down; at a bound it returns unchanged, so at 7 a
            // left click leaves Pic_7 shown.
            if (mCurrIndex == 7)
            {
                return;
            }
            mCurrIndex++;
        }
        else
        {
            if (mCurrIndex == 1)
            {
                return;
            }
            mCurrIndex--;
        }
        
        Transform targetTran = rolePar.FindChild("Pic_" + mCurrIndex);
        targetTran.gameObject.SetActive(true);
        currTran.gameObject.SetActive(false);
    }
    protected override void DoStateTransition(SelectionState state, bool instant)
    { 
       base.DoStateTransition(state, instant); 
       switch (state) 
       { 
           // The pointer position is saved only on the Pressed state, after the base Button
           // transition has run.
           case SelectionState.Pressed:
                onPressPos = UnityEngine.Input.mousePosition;                   
                Debug.Log("这是测试点击：" + onPressPos);
                break; 
           default: 
                break; 
       }  
   } 
}
