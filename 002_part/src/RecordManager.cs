/*
 * Records from the default microphone into a non-looping clip of at most 120 seconds at 16000 Hz;
 * a non-null mClip means a recording is running. A speech recording stopped with saving is written
 * to 321.aac as 16-bit PCM samples behind a WAV header. SendFileToSever uploads that file with the
 * token fetched by GetUpLoadToken. It always answers the speech request through WolfKillSocket,
 * with either the returned key or an empty string.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 录音管理：挂在聊天按钮上，发言录音保存为 321.aac 并上传，房间内点击按钮开关麦克风
/// </summary>
public class RecordManager : MonoBehaviour
{
    public static RecordManager Instance;
    const int mMaxRecordSeconds = 120;
    const int mFrequency = 16000;
    const string mUpLoadHost = "http://up-z2.qiniu.com";

    AudioClip mClip;
    bool mIsSpeech;
    string mToken;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // 游戏外（enabled）点击按钮开关实时说话
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Clicks are ignored while the component is disabled. Otherwise a click either starts
            // a non-speech recording or stops the running one without saving.
            if (!enabled)
                return;
            if (mClip == null)
                PlayerStartRecord(false);
            else
                PlayerStopRecord(false);
        });
    }

    /// <summary>
    /// 开始录音，_isSpeech 为发言录音（结束时可保存上传）
    /// </summary>
    public void PlayerStartRecord(bool _isSpeech)
    {
        if (mClip != null)
        {
            // A running recording is ended first, since the new Start replaces mClip.
            Microphone.End(null);
        }
        mIsSpeech = _isSpeech;
        mClip = Microphone.Start(null, false, mMaxRecordSeconds, mFrequency);
        Debuger.Log("开始录音  " + _isSpeech);
    }

    /// <summary>
    /// 结束录音，_save 为真且是发言录音时保存到 persistentDataPath/321.aac
    /// </summary>
    public void PlayerStopRecord(bool _save)
    {
        if (mClip == null)
            return;
        // The sample position is read before End, giving the number of samples recorded per
        // channel so far.
        int _length = Microphone.GetPosition(null);
        Microphone.End(null);
        if (_save && mIsSpeech)
        {
            SaveClip(mClip, _length, Application.persistentDataPath + "/321.aac");
        }
        Debuger.Log("结束录音  " + _save);
        mClip = null;
    }

    /// <summary>
    /// 16位PCM（WAV头）写出录音采样
    /// </summary>
    void SaveClip(AudioClip _clip, int _length, string _path)
    {
        // Example: 5 seconds of mono at 16000 Hz gives 80000 samples and a data size of 160000
        // bytes, so the RIFF size written is 160036.
        float[] _samples = new float[_length * _clip.channels];
        _clip.GetData(_samples, 0);
        using (BinaryWriter _writer = new BinaryWriter(File.Create(_path)))
        {
            int _dataSize = _samples.Length * 2;
            _writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            _writer.Write(36 + _dataSize);
            _writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
            _writer.Write(16);
            _writer.Write((short)1);
            _writer.Write((short)_clip.channels);
            _writer.Write(_clip.frequency);
            // The byte rate is the frequency times the channels times 2 bytes; for mono at 16000
            // Hz that is 32000.
            _writer.Write(_clip.frequency * _clip.channels * 2);
            _writer.Write((short)(_clip.channels * 2));
            _writer.Write((short)16);
            _writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            _writer.Write(_dataSize);
            foreach (float _sample in _samples)
            {
                // Samples are clamped to -1..1 before being scaled by 32767, so the cast to short
                // cannot wrap.
                _writer.Write((short)(Mathf.Clamp(_sample, -1f, 1f) * short.MaxValue));
            }
        }
        Debuger.Log("录音保存  " + _path);
    }

    /// <summary>
    /// 获取上传语音的 Token
    /// </summary>
    public void GetUpLoadToken()
    {
        Callback<string> _call = (string _str) =>
        {
            JSONObject _json = new JSONObject(_str);
            // The token is only stored here. An upload that starts before this reply arrives sends
            // the previous value.
            mToken = _json["token"].str;
        };
        StartCoroutine(PostToSevers.Instance.GetFromSever("/users/avatar-token", _call));
    }

    /// <summary>
    /// 上传发言录音，并把返回的地址回应给发言请求
    /// </summary>
    public void SendFileToSever(string _path)
    {
        // 发言超时结束时录音仍在进行，先保存
        if (mClip != null && mIsSpeech)
        {
            PlayerStopRecord(true);
        }
        StartCoroutine(UpLoadSpeech(_path));
    }

    IEnumerator UpLoadSpeech(string _path)
    {
        // 没有录音时回应空内容（回放里空内容不播放）
        if (!File.Exists(_path))
        {
            Debuger.Log("没有录音文件");
            WolfKillSocket.Instance.SetSpeechRequest(string.Empty);
            yield break;
        }
        WWWForm _wwwform = new WWWForm();
        _wwwform.AddField("token", mToken);
        _wwwform.AddBinaryData("file", File.ReadAllBytes(_path), Path.GetFileName(_path), "audio/aac");
        WWW _www = new WWW(mUpLoadHost, _wwwform);
        yield return _www;
        // Each path through this coroutine answers SetSpeechRequest exactly once, so the speech
        // request is never left waiting. The file is kept after an error.
        if (_www.error != null)
        {
            Debuger.Log(_www.error);
            WolfKillSocket.Instance.SetSpeechRequest(string.Empty);
        }
        else
        {
            Debuger.Log("语音上传成功  " + _www.text);
            JSONObject _json = new JSONObject(_www.text);
            WolfKillSocket.Instance.SetSpeechRequest(_json["key"].str);
            // 已上传的录音删除，避免下一次发言重复上传
            File.Delete(_path);
        }
    }
}
