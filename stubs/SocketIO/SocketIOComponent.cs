// Stands in for the socket.io asset's SocketIOComponent: hands the socket.io work (EIO 4, WebSocket) to SocketIOClient,
// queues what arrives on the socket threads and raises it to the On handlers on the main thread in Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Transport;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        public string url;

        Dictionary<string, List<Action<SocketIOEvent>>> mHandlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
        ConcurrentQueue<KeyValuePair<SocketIOClient.SocketIO, SocketIOEvent>> mReceived = new ConcurrentQueue<KeyValuePair<SocketIOClient.SocketIO, SocketIOEvent>>();
        SocketIOClient.SocketIO mClient;
        // 发送与关闭按调用顺序排队
        Task mSending = Task.CompletedTask;

        public bool IsConnected { get { return mClient != null && mClient.Connected; } }

        public void On(string _ev, Action<SocketIOEvent> _callback)
        {
            if (!mHandlers.ContainsKey(_ev))
                mHandlers[_ev] = new List<Action<SocketIOEvent>>();
            mHandlers[_ev].Add(_callback);
        }

        /// <summary>为当前 url 建立连接对象（查询参数原样交给服务器），收到的事件交给 On 注册的回调</summary>
        public void AddLisent()
        {
            Close();
            Uri _uri = new Uri(EngineHost.MapUrl(url));
            List<KeyValuePair<string, string>> _query = new List<KeyValuePair<string, string>>();
            foreach (string _pair in _uri.Query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] _kv = _pair.Split('=', 2);
                if (_kv[0] != "EIO" && _kv[0] != "transport")
                    _query.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(_kv[0]), _kv.Length > 1 ? Uri.UnescapeDataString(_kv[1]) : string.Empty));
            }
            Uri _server = new UriBuilder(_uri.Scheme == "wss" || _uri.Scheme == "https" ? "https" : "http", _uri.Host, _uri.Port).Uri;
            SocketIOClient.SocketIO _client = new SocketIOClient.SocketIO(_server, new SocketIOOptions
            {
                Path = _uri.AbsolutePath.TrimEnd('/'),
                Query = _query,
                EIO = 4,
                Transport = TransportProtocol.WebSocket,
            });
            _client.OnConnected += (s, a) => Receive(_client, "connect", null);
            _client.OnDisconnected += (s, _reason) => Receive(_client, "disconnect", null);
            _client.OnAny((_name, _response) => Receive(_client, _name, _response.Count > 0 ? new JSONObject(_response.GetValue(0)) : null));
            mClient = _client;
        }

        void Receive(SocketIOClient.SocketIO _client, string _name, JSONObject _data)
        {
            mReceived.Enqueue(new KeyValuePair<SocketIOClient.SocketIO, SocketIOEvent>(_client, new SocketIOEvent(_name, _data)));
        }

        public void Connect()
        {
            if (mClient == null)
                AddLisent();
            mClient.ConnectAsync();
        }

        public void Emit(string _ev, JSONObject _data)
        {
            SocketIOClient.SocketIO _client = mClient;
            JsonElement _arg = JsonSerializer.Deserialize<JsonElement>(_data.ToString());
            mSending = mSending.ContinueWith(t => _client.EmitAsync(_ev, _arg)).Unwrap();
        }

        /// <summary>主动断开：之后这条连接的事件（包括 disconnect）不再派发</summary>
        public void Close()
        {
            if (mClient == null)
                return;
            SocketIOClient.SocketIO _client = mClient;
            mClient = null;
            // 不再重连，也不 Dispose：服务器同时断开时 SocketIOClient 的重连会取消已释放的令牌，在线程池抛出未捕获异常
            _client.Options.Reconnection = false;
            mSending = mSending.ContinueWith(t => _client.DisconnectAsync()).Unwrap();
        }

        void Update()
        {
            while (mReceived.TryDequeue(out KeyValuePair<SocketIOClient.SocketIO, SocketIOEvent> _item))
            {
                List<Action<SocketIOEvent>> _handlers;
                if (_item.Key != mClient || !mHandlers.TryGetValue(_item.Value.name, out _handlers))
                    continue;
                foreach (Action<SocketIOEvent> _handler in _handlers.ToArray())
                    _handler(_item.Value);
            }
        }

        void OnDestroy()
        {
            Close();
        }
    }
}
