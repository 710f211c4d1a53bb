using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loaded resources by name. LoadRes fills textures, sounds and animator controllers; the scene's
/// sprite list on this component is registered by sprite name in Awake.
/// </summary>
public class PublicResPool : MonoBehaviour
{
    public static Dictionary<string, Texture2D> totalTexture2DsDic = new Dictionary<string, Texture2D>();
    public static Dictionary<string, AudioClip> totalSoundsDic = new Dictionary<string, AudioClip>();
    public static Dictionary<string, RuntimeAnimatorController> totalAniControllersDic = new Dictionary<string, RuntimeAnimatorController>();
    public static Dictionary<string, Sprite> totalSpriteDic = new Dictionary<string, Sprite>();

    public Sprite[] sprites;

    void Awake()
    {
        // A later sprite with the same name replaces the earlier one.
        foreach (Sprite _sprite in sprites)
        {
            totalSpriteDic[_sprite.name] = _sprite;
        }
    }
}
