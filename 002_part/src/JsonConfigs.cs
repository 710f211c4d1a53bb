using System.Collections.Generic;
using UnityEngine;

// JsonUtility targets: field names match the server's JSON keys, so a renamed field stays unset.
// Fields the server does not send (headerTexture, wasReprot, evaluate, evaluateIdentity, count,
// Image) are filled by the client.

[System.Serializable]
public class UserInforResult
{
    public UserInfor user;
}

[System.Serializable]
public class UserInfor
{
    public int id;
    public string username;
    /// <summary>
    /// Text, unlike coins and point, because it goes straight into a Text.
    /// </summary>
    public string scores;
    public int coins;
    public int point;
    public string image;
    public string header;
    public int sex;
    public string bio;
    public int all_game_amount;
    public int all_win_game_amount;
    public int good_character;

    public Texture2D headerTexture;
    public bool wasReprot;
    public string evaluate;
    public string evaluateIdentity;
    public int count;
}

[System.Serializable]
public class FriendsInforResult
{
    public List<FriendsInfor> list;
}

[System.Serializable]
public class FriendsInfor
{
    public int id;
    public string username;
    public string header;
}

[System.Serializable]
public class FriendsAddInforResult
{
    public List<FriendsAddList> list;
}

[System.Serializable]
public class FriendsAddList
{
    public int id;
    public string username;
    public string header;
}

[System.Serializable]
public class RankingInforResult
{
    public List<RankingData> list;
}

[System.Serializable]
public class PropInfor
{
    /// <summary>
    /// Text: parsed for the id ranges and used as the texture name.
    /// </summary>
    public string id;
    public string name;
    public int amount;
    public string description;
}

[System.Serializable]
public class GoodsPropInfor
{
    public string id;
    public string name;
    public string description;
    /// <summary>
    /// The price as text.
    /// </summary>
    public string point;
    public Texture2D Image;
}

[System.Serializable]
public class owner
{
    public string username;
    public string header;
}

[System.Serializable]
public class RoomConfig
{
    public List<Rooms> rooms;
}

[System.Serializable]
public class MilitaryConfig
{
    public MilitaryRank rank;
}

[System.Serializable]
public class MilitaryRank
{
    public int all_game_amount;
    public int all_win_game_amount;
    public int wolf_game_amount;
    public int wolf_win_game_amount;
    public int witch_game_amount;
    public int witch_win_game_amount;
    public int prophet_game_amount;
    public int prophet_win_game_amount;
    public int villager_game_amount;
    public int villager_win_game_amount;
    public int hunter_game_amount;
    public int hunter_win_game_amount;
    public int idiot_game_amount;
    public int idiot_win_game_amount;
}
