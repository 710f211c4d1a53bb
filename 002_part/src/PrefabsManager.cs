/*
 * Keeps the prefab references for the hall and room UI behind a static Instance. InstanceObj
 * clones a prefab and switches the clone on, so a prefab kept inactive still yields a visible
 * object.
 */
using UnityEngine;

/// <summary>
/// Holds the hall and room prefabs; InstanceObj makes an active copy the caller then parents.
/// </summary>
public class PrefabsManager : MonoBehaviour
{
    public static PrefabsManager Instance;

    public GameObject BagPrefabs;
    public GameObject ShorePropPrefabs;
    public GameObject SenderInMy;
    public GameObject SenderInFriends;
    public GameObject RecoverPrefabs;
    public GameObject WorldSpeakObj;
    public GameObject WorldSpeak;
    public GameObject VoteResultPrefabs;
    public GameObject VotePlayer;
    public GameObject UserInfor;
    public GameObject RoomPrefabs;
    public GameObject RankingPrefabs;
    public GameObject InvitedFriendsObj;
    public GameObject FriendsPrefabs;
    public GameObject FriendsAddInforPrefabs;
    public GameObject ChangleNameObj;

    void Awake()
    {
        Instance = this;
    }

    public GameObject InstanceObj(GameObject _prefab)
    {
        // No parent is given, so the copy starts at the scene root until the caller parents it.
        GameObject _obj = Instantiate(_prefab);
        _obj.SetActive(true);
        return _obj;
    }
}
