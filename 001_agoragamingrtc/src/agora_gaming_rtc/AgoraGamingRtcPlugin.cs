/*
 * Declares the shared enums, the plugin interface and the volume struct of the agora_gaming_rtc
 * namespace; every enum member has an explicit integer value, so each one converts to a fixed
 * number.
 */
using System;
using UnityEngine;

namespace agora_gaming_rtc
{
    public enum CHANNEL_PROFILE
    {
        GAME_FREE_MODE = 2,
        GAME_COMMAND_MODE = 3
    }

    public enum LOG_FILTER
    {
        OFF = 0x00000000,
        /// <summary>
        /// The filters are bit masks that nest: DEBUG 0x80f contains INFO 0xf, which contains
        /// WARNING 0xe, ERROR 0xc and CRITICAL 0x8 in turn.
        /// </summary>
        DEBUG = 0x0000080f,  
        INFO = 0x0000000f,   
        WARNING = 0x0000000e, 
        ERROR = 0x0000000c,   
        CRITICAL = 0x00000008
    }

    public interface IAgoraGamingRtcPlugin
    {
        void InitPlugin(String appId);
    }

    internal enum MEDIA_ENGINE_EVENT_CODE
    {
        AUDIO_FILE_MIX_FINISH = 10
    }

    public enum CLIENT_ROLE
    {
        BROADCASTER = 1,    
        AUDIENCE = 2,

    }

    public enum USER_OFFLINE_REASON
    {    
        QUIT = 0,           
        DROPPED = 1,        
        BECOME_AUDIENCE = 2   
    }

    public enum AUDIO_ROUTE
    {
        DEFAULT = -1,
        HEADSET = 0,
        EARPIECE = 1,
        SPEAKERPHONE = 3, 
        BLUETOOTH = 5, 
    }

    public struct AudioVolumeInfo 
    {
        public uint uid; 
        public uint volume;
    }
}
