/*
 * Serializable leaderboard entry with a user id, name, header string, points and rank.
 */
using LitJson;

[System.Serializable]
public class RankingData
{
    public string header;
    public string id;
    public int point;
    public int rank;
    public string username;
}
