/*
 * Runs the client side of matchmaking from socket events. A push with a server address opens the
 * match socket. The player list fills the MatchContent panel and its accept and refuse buttons,
 * and accept events mark players as accepted. Refusal, timeout and a finished match all end
 * through StopMatch, which hides the panels, clears the stored players and closes the socket.
 * mMatchPlayers keeps the order of the received list, so a later accept maps to the slot with the
 * same index. A finished match hands its room data to KillGameMainUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SocketIO;

/// <summary>
/// 匹配系统：匹配中界面(Matching)、匹配列表界面(MatchContent)和匹配服务器连接
/// </summary>
public class MatchSystem : MonoBehaviour
{
    public static MatchSystem Instance;
    List<JSONObject> mMatchPlayers = new List<JSONObject>();

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 显示或关闭匹配中界面，关闭时匹配列表一起关闭
    /// </summary>
    public void StartMatch(bool _isMatching)
    {
        Transform _halfContent = KillGameOnClick.Instance.halfContent;
        _halfContent.FindChild("Matching").gameObject.SetActive(_isMatching);
        if (!_isMatching)
        {
            _halfContent.FindChild("MatchContent").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 推送800：连接匹配服务器
    /// </summary>
    public void GetMatckSocket(SocketIOEvent e)
    {
        SocketIOComponent _matchSocket = RoomInforSocket.Instance.matchSocket;
        if (_matchSocket.IsConnected)
        {
            // A connection left from an earlier match is closed before the url is replaced.
            _matchSocket.Close();
        }
        string _token = PlayerPrefs.GetString("token");
        // The address is built from the pushed host and the socket.io websocket path, followed by
        // the match value as its JSON text and the saved token as query values.
        _matchSocket.url = "wss://" + e.data["url"].str + "/socket.io/?EIO=4&transport=websocket&match=" + e.data["match"].ToString() + "&auth_code=" + _token;
        _matchSocket.AddLisent();
        _matchSocket.Connect();
    }

    /// <summary>
    /// 匹配102：显示匹配到的玩家，接受或拒绝
    /// </summary>
    public void GetMatchLis(SocketIOEvent e)
    {
        mMatchPlayers = new List<JSONObject>(e.data["players"].list);
        Transform _halfContent = KillGameOnClick.Instance.halfContent;
        _halfContent.FindChild("Matching").gameObject.SetActive(false);
        Transform _matchContent = _halfContent.FindChild("MatchContent");
        _matchContent.gameObject.SetActive(true);

        int _index = 0;
        foreach (Transform _player in _matchContent.FindChild("Players"))
        {
            // Slots past the end of the list are hidden. With 3 players and 5 slots, slots 0 to 2
            // get names and slots 3 and 4 are hidden.
            _player.gameObject.SetActive(_index < mMatchPlayers.Count);
            if (_index < mMatchPlayers.Count)
            {
                _player.FindChild("Name").GetComponent<Text>().text = mMatchPlayers[_index]["username"].str;
                _player.FindChild("Accepted").gameObject.SetActive(false);
            }
            _index++;
        }

        Button _accept = _matchContent.FindChild("Accept").GetComponent<Button>();
        Button _refuse = _matchContent.FindChild("Refuse").GetComponent<Button>();
        _accept.interactable = true;
        _refuse.interactable = true;
        // Old listeners are removed first, so a new match list does not add a second handler to
        // each button.
        _accept.onClick.RemoveAllListeners();
        _refuse.onClick.RemoveAllListeners();
        _accept.onClick.AddListener(() =>
        {
            RoomInforSocket.Instance.AcceptMatch();
            // Either choice disables both buttons, so only one answer is sent per list.
            _accept.interactable = false;
            _refuse.interactable = false;
        });
        _refuse.onClick.AddListener(() =>
        {
            RoomInforSocket.Instance.RefuseMatch();
            _accept.interactable = false;
            _refuse.interactable = false;
        });
    }

    /// <summary>
    /// 匹配104：某人接受
    /// </summary>
    public void PlayerAccptMatch(SocketIOEvent e)
    {
        int _id = (int)e.data["user_id"].n;
        // The player's slot is its index in the stored list, which matches the child order filled
        // in GetMatchLis.
        int _index = mMatchPlayers.FindIndex(p => (int)p["id"].n == _id);
        Transform _players = KillGameOnClick.Instance.halfContent.FindChild("MatchContent/Players");
        _players.GetChild(_index).FindChild("Accepted").gameObject.SetActive(true);
    }

    /// <summary>
    /// 匹配105：有人拒绝
    /// </summary>
    public void PlayerRefuseMatch()
    {
        Debuger.Log("有人拒绝匹配");
        StopMatch();
    }

    /// <summary>
    /// 匹配103：等待超时
    /// </summary>
    public void MatchTimeOut()
    {
        Debuger.Log("匹配超时");
        StopMatch();
    }

    /// <summary>
    /// 匹配106：都已接受，进入房间
    /// </summary>
    public void Matched(SocketIOEvent e)
    {
        StopMatch();
        string _url = e.data["url"].str;
        string _game = e.data["game"].str;
        string _roomName = e.data["name"].str;
        WolfKillSocket.Instance.isMatch = true;
        // The game value is split on ':', and the part after the first colon is passed before the
        // part before it. For "a:b" that is "b" then "a".
        KillGameMainUI.Instance.JoinRoomUI(_roomName, _url, _game.Split(':')[1], _game.Split(':')[0], string.Empty);
    }

    void StopMatch()
    {
        StartMatch(false);
        mMatchPlayers.Clear();
        RoomInforSocket.Instance.matchSocket.Close();
    }
}
