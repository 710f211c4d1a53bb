/*
 * Serializable room description with server ids, URL, status and owner; every field except owner
 * is a string, so values like players and locked are text.
 */
using LitJson;

[System.Serializable]
public class Rooms
{
    public string game_type;
    public string id;
    public string logic_server_id;
    public string logic_server_url;
    public string locked;
    public string name;
    public string owner_id;
    public string players;
    public string status;
    public string server_id;
    public owner owner;
}
