using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the voice button prefab: clipArray collects one speech's clips, and a click on the button
/// plays them one after another from the first.
/// </summary>
public class ChatButtonVoice : MonoBehaviour
{
    public List<AudioClip> clipArray;

    private GameObject mCurrSound;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickPlay);
    }

    void OnClickPlay()
    {
        // A second click starts the clips again from the first.
        StopAllCoroutines();
        if (mCurrSound != null)
        {
            Destroy(mCurrSound);
        }
        StartCoroutine(PlayClips());
    }

    IEnumerator PlayClips()
    {
        for (int _i = 0; _i < clipArray.Count; _i++)
        {
            AudioClip _clip = clipArray[_i];
            mCurrSound = SoundManager.PlayTempSound(_clip);
            yield return new WaitForSeconds(_clip.length);
        }
        mCurrSound = null;
    }
}
