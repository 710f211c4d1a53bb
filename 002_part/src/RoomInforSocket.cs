/*
 * Routes server messages from two Socket.IO connections to the UI and matchmaking singletons, and
 * sends match replies back on one of them. Start registers the handlers and sets Instance. Each
 * "message" handler reads the numeric "type" field and switches on it to pick a handler.
 * inforSocket carries friend requests, friend messages, world chat, invites, quick-join results,
 * avatar changes and payment notices, while matchSocket carries the match-confirmation flow. Both
 * sockets share the same connect and disconnect logging handlers.
 */
using UnityEngine;
using SocketIO;
public class RoomInforSocket : MonoBehaviour {

        public static RoomInforSocket Instance;
        /// <summary>
        /// 获取房间整个房间消息
        /// </summary>
        public SocketIOComponent inforSocket;
        public SocketIOComponent matchSocket;
        static Callback<string> jn;
        void Start()
        {
            // Instance is assigned in Start rather than Awake, so it is only set once this
            // component has started.
            Instance = this;
            inforSocket.On("message", MessageEvenCallback);
            inforSocket.On("connect", ConnectEvenCallBack);
            inforSocket.On("disconnect", DisConnectEvenCallBack);

            matchSocket.On("message", MatchEvenCallBack);
            matchSocket.On("connect", ConnectEvenCallBack);
            matchSocket.On("disconnect", DisConnectEvenCallBack);
        }
        void Update()
        {

        }
        void ConnectEvenCallBack(SocketIOEvent e)
        {
                Debuger.Log("连接成功");
        }
        void DisConnectEvenCallBack(SocketIOEvent e)
        {
             Debuger.Log("断连成功");
        }
        /// <summary>
        /// 快速加入
        /// </summary>
        /// <param name="e"></param>
        public void QuickJoin(SocketIOEvent e)
        {
            // The fields "url", "game" and "name" are all read from the message payload.
            string tt = e.data["url"].str;
            string ss = e.data["game"].str;
            string roomName = e.data["name"].str;
            Debuger.Log(ss);

            Debuger.Log(ss);
            // The match flag is cleared before the join screen opens.
            WolfKillSocket.Instance.isMatch = false;
            // "game" is expected as two parts joined by a colon, and the parts are passed in
            // reverse order: "a:b" sends "b" as the third argument and "a" as the fourth. A value
            // with no colon makes index 1 throw, and the room is not joined.
            KillGameMainUI.Instance.JoinRoomUI(roomName, tt, ss.Split(':')[1], ss.Split(':')[0], string.Empty);
        }
        /// <summary>
        /// 回调
        /// </summary>
        void MessageEvenCallback(SocketIOEvent e)
        {

                Debuger.Log(e.data);
                // The type is parsed from the JSON node's text, so a non-numeric value throws here
                // and the message is dropped. Codes with no matching case do nothing.
                int code = int.Parse(e.data["type"].ToString());
                // PlayerPrefs returns an empty string when "token" is unset, so the splits below
                // then yield an empty name rather than throwing.
                string truePalyerName = PlayerPrefs.GetString("token");
                switch (code)
                {
                    case 101:
                     
                        Debuger.Log("收到添加好友请求");
                        SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["AcceptInfor"], 1f);
                     
                        // Fetches the pending friend requests and passes the returned string to
                        // the UI once the request completes.
                        PostToSevers.Instance.GetFriendRequest(1, (string t) => {
                            //接收到添加好友的请求
                              KillGameMainUI.Instance.SetAddFirendsInfor(t);
                        });
                       
                        break;
                    case 103:
                     
                        Debuger.Log("收到同意添加好友请求");
                         SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["AcceptInfor"], 1f);
                        KillGameMainUI.Instance.GetFirendsList();
                        break;
                    case 102:
                      
                        Debuger.Log("收到拒绝添加好友请求");
                     
                        break;
                    case 200:
                       //获取到了好友信息
                          SoundManager.PlayTempSound(PublicResPool.totalSoundsDic["AcceptInfor"], 1f);
                          KillGameMainUI.Instance.AcceptFriendsInfor(e);
                        Debuger.Log("收到好友信息");
                        break;
                    case 800:
                          //接收到的匹配信息
                        Debuger.Log("收到匹配成功信息");
                        MatchSystem.Instance.GetMatckSocket(e);
                        break;
                    case 801:
                            //匹配失败
                        Debuger.Log("收到匹配失败信息");
                        MatchSystem.Instance.StartMatch(false);
                        break;
                    case 700:
                           //快速加入回调
                        Debuger.Log("快速加入成功");
                        QuickJoin(e);
                       break;
                    case 701:
                          //快速加入回调
                        Debuger.Log("快速加入失败");
                      break;
                    case 600:
                      KillGameMainUI.Instance.SetWorldSpeak(e);
                      //world speak
                      break;
                    case 400:
                      KillGameMainUI.Instance.SetInviteJoin(e);
                      break;    
                    case 300:
                      Debuger.Log("修改头像");
                            // Only the token text before the first underscore is sent, so
                            // "abc_123" requests "abc".
                            PostToSevers.Instance.GetUserInfor(truePalyerName.Split('_')[0]);
                      //修改头像
                      break;
                    case 1001:
                      Debuger.Log("支付成功");
                       MessageCoding.Instance.SetErrorTex("0");
                            // The user info is refreshed the same way as for an avatar change.
                            PostToSevers.Instance.GetUserInfor(truePalyerName.Split('_')[0]);
                      break;
                }

        
        }
        void MatchEvenCallBack(SocketIOEvent e)
        {
                Debuger.Log(e.data);
	            // These codes are separate from inforSocket's codes. For example, 102 and 103 mean
	            // different things on each socket.
	            int code = int.Parse(e.data["type"].ToString());
                switch (code)
                {
                  case 102:
                        //匹配列表
                        Debuger.Log("收到匹配列表");
                        MatchSystem.Instance.GetMatchLis(e);

                                break;
                case 103:
                           Debuger.Log("收到等待超时");
                         MatchSystem.Instance.MatchTimeOut();
                     break;
                case 105:
                            Debuger.Log("收到拒绝匹配");
                                MatchSystem.Instance.PlayerRefuseMatch();
                         break;
                    case 104:
                            Debuger.Log("收到有人接受匹配");
	              MatchSystem.Instance.PlayerAccptMatch(e);
                            break;
                   case 106:
                         Debuger.Log("所有人都接受匹配");
	                      MatchSystem.Instance.Matched(e);
                     break;
                }
        }
        public void AcceptMatch()
        {
            JSONObject js = new JSONObject();
            // The reply is a JSON object holding only a type field. 100 accepts the match, and
            // RefuseMatch sends 101.
            js.AddField("type", 100);
            matchSocket.Emit("message", js);
        }
        public void RefuseMatch()
        {
            JSONObject js = new JSONObject();
            js.AddField("type", 101);
           matchSocket.Emit("message", js);
            

        }
}
