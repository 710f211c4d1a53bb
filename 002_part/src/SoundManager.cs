using UnityEngine;

/// <summary>
/// Component of the "SoundManager" object (its child "BGMusicSpeaker" plays the background
/// music). PlayTempSound plays a clip on a new object that is destroyed when the clip ends.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static GameObject PlayTempSound(AudioClip _clip, float _volume = 1, float _pitch = 1)
    {
        GameObject _obj = new GameObject("TempSound_" + _clip.name);
        AudioSource _source = _obj.AddComponent<AudioSource>();
        _source.clip = _clip;
        _source.volume = _volume;
        _source.pitch = _pitch;
        _source.Play();
        Destroy(_obj, _clip.length);
        return _obj;
    }
}
