// Stands in for the Agora voice SDK's IRtcEngine: one engine per app key that keeps which channel it is in; it carries no audio.
using System.Collections.Generic;

namespace agora_gaming_rtc
{
    public class IRtcEngine
    {
        static Dictionary<string, IRtcEngine> mEngines = new Dictionary<string, IRtcEngine>();

        // 当前所在频道，未加入时为 null
        public string ChannelName { get; private set; }

        public static IRtcEngine GetEngine(string _appId)
        {
            if (!mEngines.ContainsKey(_appId))
                mEngines[_appId] = new IRtcEngine();
            return mEngines[_appId];
        }

        public int SetChannelProfile(CHANNEL_PROFILE _profile)
        {
            return 0;
        }

        public int JoinChannel(string _channelName, string _info, uint _uid)
        {
            ChannelName = _channelName;
            return 0;
        }

        public int LeaveChannel()
        {
            ChannelName = null;
            return 0;
        }
    }
}
