using System;
using System.Collections.Generic;
using GameServer;
using SocketIOClient;
using SocketIOClient.Transport;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Builds the few scene objects a job looks up (the scenes are not written).</summary>
public static class Layout
{
    /// <summary>Finds or creates every segment of _path under _root (or a new root object when _root is null).</summary>
    public static Transform Path(Transform _root, string _path)
    {
        Transform _cur = _root;
        foreach (string _name in _path.Split('/'))
        {
            Transform _next = _cur == null ? GameObject.Find(_name)?.transform : _cur.FindChild(_name);
            if (_next == null)
            {
                _next = new GameObject(_name, typeof(RectTransform)).transform;
                if (_cur != null)
                    _next.SetParent(_cur);
            }
            _cur = _next;
        }
        return _cur;
    }

    /// <summary>The component T on the object at _path, added when missing.</summary>
    public static T Add<T>(Transform _root, string _path) where T : Component
    {
        GameObject _go = Path(_root, _path).gameObject;
        return _go.GetComponent<T>() ?? _go.AddComponent<T>();
    }

    /// <summary>Adds a component of each type in _types at each of _paths.</summary>
    public static void With(Transform _root, Type[] _types, params string[] _paths)
    {
        foreach (string _path in _paths)
            foreach (Type _type in _types)
                if (Path(_root, _path).GetComponent(_type) == null)
                    Path(_root, _path).gameObject.AddComponent(_type);
    }

    /// <summary>A click as the player makes it: nothing happens on an inactive or disabled button.</summary>
    public static void Click(Button _button)
    {
        _button.OnPointerClick(new PointerEventData(null));
    }
}

/// <summary>A test with the game-server stand-in running on loopback and the engine pointed at it.</summary>
public abstract class ServerFrame : Frame
{
    protected readonly StandInServer Server;

    protected ServerFrame()
    {
        Server = StandInServer.Start();
        Environment.SetEnvironmentVariable("WOLFKILL_SERVER", Server.Host);
    }

    /// <summary>Registers a user and saves its token as the login does.</summary>
    protected User LogIn(string _phone, string _password, string _name)
    {
        lock (Server.State)
        {
            User _user = Server.State.AddUser(_phone, _password, _name);
            PlayerPrefs.SetString("token", Server.State.Login(_user));
            return _user;
        }
    }

    /// <summary>Small frames until every goods picture the hall asked for is in the pool: the header looks its
    /// decoration up 2 s of game time after the profile arrives, and game time runs faster than the network here.</summary>
    public static bool LoadGoodsPictures(StandInServer _server)
    {
        return EngineHost.RunUntil(() => _server.State.Catalogue.TrueForAll(g => PublicResPool.totalTexture2DsDic.ContainsKey(g.Id.ToString())), 10f, 0.002f);
    }

    /// <summary>Another player's socket.io connection to the stand-in (no engine objects), joined when it returns;
    /// _handlers are put on it before it connects.</summary>
    public static SocketIOClient.SocketIO OpenSocket(string _host, IEnumerable<KeyValuePair<string, string>> _query, Action<SocketIOClient.SocketIO> _handlers = null)
    {
        SocketIOClient.SocketIO _s = new SocketIOClient.SocketIO(new Uri("http://" + _host),
            new SocketIOOptions { EIO = 4, Transport = TransportProtocol.WebSocket, Query = _query, Reconnection = false });
        _handlers?.Invoke(_s);
        _s.ConnectAsync().Wait();
        System.Threading.SpinWait.SpinUntil(() => _s.Connected, 5000); // an emit before the namespace is joined is dropped
        return _s;
    }

    protected static bool Wait(Func<bool> _condition, float _seconds = 10f)
    {
        return EngineHost.RunUntil(_condition, _seconds);
    }

    public override void Dispose()
    {
        base.Dispose();
        Environment.SetEnvironmentVariable("WOLFKILL_SERVER", null);
        Server.Dispose();
    }
}
