/*
 * Request client variant that at start reads the saved token into the shared header and requests
 * the user's profile, skipping the other start-up requests, while keeping the inherited request
 * methods and declaring its own static Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using LitJson;
/// <summary>
/// 主场景里的和服务器交互脚本
/// </summary>

public class PostToSeversInMain : PostToSevers
{
    public static PostToSeversInMain Instance;
    public UserInforResult user;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        //保存token
        token = PlayerPrefs.GetString("token");
        Dictionary<string, string> header = new Dictionary<string, string>();
        header["Authorization"] = token;
        mHeader = header;
        GetUserInfor(token.Split('_')[0]);
        
    }

    void Update()
    {
        
    }
}
