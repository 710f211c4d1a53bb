/*
 * Waits for a picked avatar image to appear as image.png in persistentDataPath, then uploads a
 * named file from that folder as a form carrying the stored upload token. OnLoadHeader only starts
 * the wait, and the caller's callback decides when LoadTexture runs. mToken must be set before
 * that.
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// 头像上传：等待相册选出的图片（persistentDataPath/image.png），用 mToken 上传
/// </summary>
public class AvatarSample : MonoBehaviour
{
    public static AvatarSample Instance;
    public string mToken;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 图片出现后回调
    /// </summary>
    public void OnLoadHeader(Callback _call)
    {
        StartCoroutine(WaitHeaderImage(_call));
    }

    IEnumerator WaitHeaderImage(Callback _call)
    {
        string _path = Application.persistentDataPath + "/image.png";
        // The file is checked once per frame, and the loop ends only when the file exists, so the
        // callback never runs while no image has been picked.
        while (!File.Exists(_path))
        {
            yield return null;
        }
        Debuger.Log("选好头像  " + _path);
        _call();
    }

    /// <summary>
    /// 上传头像
    /// </summary>
    public IEnumerator LoadTexture(string _name)
    {
        string _path = Application.persistentDataPath + "/" + _name;
        WWWForm _wwwform = new WWWForm();
        _wwwform.AddField("token", mToken);
        _wwwform.AddBinaryData("file", File.ReadAllBytes(_path), _name, "image/png");
        WWW _www = new WWW("http://up-z2.qiniu.com", _wwwform);
        yield return _www;
        // After an error the file is kept, so a later upload can send it again.
        if (_www.error != null)
        {
            Debuger.Log(_www.error);
        }
        else
        {
            Debuger.Log("success            " + _www.text);
            // 已上传的图片删除，下次等待新选的图片
            File.Delete(_path);
        }
    }
}
