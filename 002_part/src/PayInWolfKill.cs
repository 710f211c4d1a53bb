using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;


public class PayInWolfKill : MonoBehaviour
{
    private AndroidJavaObject jo;
    public static PayInWolfKill Instance;
    // Use this for initialization
    void Start()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SendPayInforToSDK(string _index1, int _index2 = 1)
    {
        try
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass jc = new AndroidJavaClass("com.rect.avatar.MainActivity");
            if (jc == null)
            {
                Debuger.LogError("jc is null");
            }
            jo = jc.CallStatic<AndroidJavaObject>("currentActivity");
#endif
            if (jo == null)
            {
                Debuger.Log("AndroidJavaObject is error!\n");
                return;
            }
            Debuger.Log("AndroidJavaObject is ok!\n");
        }
        catch (System.Exception _e) { Debuger.Log(_e); }
        jo.Call("startPay", _index1);
    }
}
