using UnityEngine;
using SocketIO;

/// <summary>
/// Listens on the chat room socket and only logs each message; nothing here changes game state.
/// </summary>
public class WolfKillChatSocketInfor : MonoBehaviour {

        public SocketIOComponent chatSocket;
        // Use this for initialization
        void Start()
        {
            chatSocket.On("message", EvenCallBack);
        }

        // Update is called once per frame
        void Update()
        {

        }
        void EvenCallBack(SocketIOEvent e)
        {

            Debuger.Log(e.data);
        }
}
