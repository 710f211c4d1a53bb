/*
 * Reports whether the Android player activity can be reached from Unity, and quits the app on the
 * Android back key. On every GUI event, OnGUI rebuilds a status message in lblMessage while
 * looking up the activity class and its static currentActivity, keeping the result in jo until the
 * next pass replaces it; orderBack writes any string it receives to the error log.
 */
using UnityEngine;
using agora_gaming_rtc; //<=== Agora

public class GtoPay : MonoBehaviour
{
    private string lblMessage;

    private AndroidJavaObject jo;
    private void Start()
    {
    }

    void Update()
    {
        //Back key to exit program
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void orderBack(string msg)
    {
        Debug.LogError(msg);
    }

    void OnGUI()
    {
        try
        {
            AndroidJavaClass playerActivity = new AndroidJavaClass("com.rect.avatar.MainActivity");
            if (playerActivity == null)
            {
                lblMessage = "AndroidJavaClass is error!\n";
                return;
            }

            // Assigning here rather than appending clears the previous pass's text before later
            // steps add to it.
            lblMessage = "AndroidJavaClass is OK!\n";
            // The previous activity reference is released first, so a failed lookup leaves jo null.
            if (jo != null)
            {
                jo.Dispose();
                jo = null;
            }
            jo = playerActivity.CallStatic<AndroidJavaObject>("currentActivity");
            playerActivity.Dispose();

        }
        catch (UnityException ex)
        {
            lblMessage += ex.Message;
        }
        catch (System.Exception ex)
        {
            lblMessage += ex.Message;
        }



        if (jo == null)
        {
            lblMessage += "AndroidJavaObject is error!\n";
            return;
        }

        lblMessage += "AndroidJavaObject is ok!\n";

        

        GUI.skin.button.fontSize = 40;
        GUI.skin.label.fontSize = 30;
        int marginTop = 100;
        int boxWidth = 250;
        int btnWidth = 350;
        int btnHeight = 120;

        Rect pos_btn1 = new Rect(boxWidth, marginTop, btnWidth, btnHeight);
        Rect pos_btn2 = new Rect(boxWidth, pos_btn1.yMax + marginTop, btnWidth, btnHeight);
        // With these values the first button spans y 100 to 220, the second runs from 220+100=320
        // to 440, and the label starts at 440+200=640 and measures 700 by 240.
        Rect pos_lbl1 = new Rect(boxWidth, pos_btn2.yMax + marginTop * 2, btnWidth * 2, btnHeight * 2);

      
    }
}
