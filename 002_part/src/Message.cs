/*
 * Serializable record of one message: its text, creation time, id, and sender and receiver ids.
 */
using LitJson;

[System.Serializable]
public class Message
{
    public string content;
    public string created_at;
    public int id;
    public int receiver_id;
    public int sender_id;
    
};
