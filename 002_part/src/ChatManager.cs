using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Room chat: the lists under "AllRoomInfor/MessageInfor/Scroll View/Viewport/Content" are the
/// channels by child index (0 public, 1 wolves). ShowInfor adds a line of text to a channel;
/// only the list in ChatPart is shown, and publicBtn/wolfBtn switch it.
/// </summary>
public class ChatManager : MonoBehaviour
{
    public static ChatManager Instance;

    public Transform publicChat;
    public RectTransform ChatPart;
    public Button publicBtn;
    public Button wolfBtn;

    private Transform mContent;
    private Transform mWolfChat;

    void Awake()
    {
        Instance = this;
        Transform _messageInfor = GameObject.Find("Canvas").transform.FindChild("AllRoomInfor/MessageInfor");
        mContent = _messageInfor.FindChild("Scroll View/Viewport/Content");
        publicChat = mContent.GetChild(0);
        mWolfChat = mContent.GetChild(1);
        publicBtn = _messageInfor.FindChild("PublicBtn").GetComponent<Button>();
        wolfBtn = _messageInfor.FindChild("WolfBtn").GetComponent<Button>();
        ChatPart = publicChat as RectTransform;
    }

    void Start()
    {
        publicBtn.onClick.AddListener(() =>
        {
            ChatPart = publicChat as RectTransform;
        });
        wolfBtn.onClick.AddListener(() =>
        {
            ChatPart = mWolfChat as RectTransform;
        });
    }

    void Update()
    {
        // Callers switch the list by setting ChatPart, so the shown list follows it every frame.
        publicChat.gameObject.SetActive(ChatPart == publicChat);
        mWolfChat.gameObject.SetActive(ChatPart == mWolfChat);
    }

    /// <summary>
    /// Adds "seat号 sender：content" to the channel's list; system lines pass an empty seat and
    /// show "sender：content".
    /// </summary>
    public void ShowInfor(string _content, string _sender, string _seat, int _channel = 0)
    {
        string _line = _sender + "：" + _content;
        if (!string.IsNullOrEmpty(_seat))
        {
            _line = _seat + "号 " + _line;
        }
        GameObject _infor = new GameObject("Infor");
        Text _text = _infor.AddComponent<Text>();
        _text.text = _line;
        _infor.transform.SetParent(mContent.GetChild(_channel));
        _infor.transform.localScale = Vector3.one;
    }
}
