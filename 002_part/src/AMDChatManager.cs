/*
 * Joins and leaves voice channels with the Agora RTC engine. JoinChannel first asks the server for
 * the app key through PostToSevers and does all engine work inside that callback. The channel
 * joined is whatever currentChannel holds when the key arrives. LeaveChannel does nothing until an
 * engine has been made.
 */
using UnityEngine;
using agora_gaming_rtc;

/// <summary>
/// 语音聊天：房间、白天、夜晚频道的加入和离开
/// </summary>
public class AMDChatManager : MonoBehaviour
{
    public static AMDChatManager Instance;
    public string typeAndroomID;
    public string gameID;
    public string currentChannel;

    IRtcEngine mRtcEngine;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 获取频道Key后加入 currentChannel
    /// </summary>
    public void JoinChannel()
    {
        Callback<string> _call = (string _key) =>
        {
            mRtcEngine = IRtcEngine.GetEngine(_key.Trim());
            mRtcEngine.SetChannelProfile(CHANNEL_PROFILE.GAME_FREE_MODE);
            // 还在别的频道时先离开
            if (!string.IsNullOrEmpty(mRtcEngine.ChannelName))
            {
                mRtcEngine.LeaveChannel();
            }
            // The logged-in user's id is cast to uint and used as the voice uid, so the hall user
            // info must be loaded before a join.
            uint _uid = (uint)KillGameMainUI.Instance.userInfor.user.id;
            mRtcEngine.JoinChannel(currentChannel, string.Empty, _uid);
            Debuger.Log("加入语音频道  " + currentChannel);
        };
        PostToSevers.Instance.GetRtcAPPKey(_call);
    }

    public void LeaveChannel()
    {
        if (mRtcEngine == null)
            return;
        Debuger.Log("离开语音频道  " + mRtcEngine.ChannelName);
        mRtcEngine.LeaveChannel();
    }
}
