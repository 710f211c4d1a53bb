using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the text for a server result code on the child panel "Message" (its child "Text" holds
/// the text). The panel is switched on when a code is shown and off again after a short time.
/// </summary>
public class MessageCoding : MonoBehaviour
{
    public static MessageCoding Instance;

    private const float SHOW_SECONDS = 2f;

    private GameObject mPanel;
    private Text mText;

    void Awake()
    {
        Instance = this;
        mPanel = transform.FindChild("Message").gameObject;
        mText = mPanel.transform.FindChild("Text").GetComponent<Text>();
    }

    public void SetErrorTex(string _code)
    {
        switch (_code)
        {
            case "0":
                mText.text = "操作成功";
                break;
            case "103":
                mText.text = "房间密码错误";
                break;
            default:
                mText.text = "错误代码：" + _code;
                break;
        }
        // A new code restarts the display time.
        StopAllCoroutines();
        mPanel.SetActive(true);
        StartCoroutine(HidePanel());
    }

    IEnumerator HidePanel()
    {
        yield return new WaitForSeconds(SHOW_SECONDS);
        mPanel.SetActive(false);
    }
}
