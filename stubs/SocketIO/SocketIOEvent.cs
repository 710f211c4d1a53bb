// Stands in for the socket.io asset's SocketIOEvent: an event name and its JSON data.
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string _name, JSONObject _data)
        {
            name = _name;
            data = _data;
        }
    }
}
