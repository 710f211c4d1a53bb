// Stands in for the socket.io asset's JSONObject: a JSON value tree read by the game and printed back as JSON text.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
    enum Kind { Null, Object, Array, String, Number, Bool }

    Kind mKind;
    double mNumber;
    public string str;
    public bool b;
    // 数组的元素，或对象的值（与 keys 一一对应）
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();

    /// <summary>
    /// Starts as an empty object, so printing a fresh instance gives "{}"; in the socket.io asset,
    /// the parameterless constructor leaves a null value, which prints as "null" and turns into an
    /// object only on its first AddField.
    /// </summary>
    public JSONObject()
    {
        mKind = Kind.Object;
    }

    public JSONObject(string _json) : this(JsonSerializer.Deserialize<JsonElement>(_json))
    {
    }

    internal JSONObject(JsonElement _e)
    {
        switch (_e.ValueKind)
        {
            case JsonValueKind.Object:
                mKind = Kind.Object;
                foreach (JsonProperty _p in _e.EnumerateObject())
                {
                    keys.Add(_p.Name);
                    list.Add(new JSONObject(_p.Value));
                }
                break;
            case JsonValueKind.Array:
                mKind = Kind.Array;
                foreach (JsonElement _item in _e.EnumerateArray())
                {
                    list.Add(new JSONObject(_item));
                }
                break;
            case JsonValueKind.String: mKind = Kind.String; str = _e.GetString(); break;
            case JsonValueKind.Number: mKind = Kind.Number; mNumber = _e.GetDouble(); break;
            case JsonValueKind.True: mKind = Kind.Bool; b = true; break;
            case JsonValueKind.False: mKind = Kind.Bool; break;
            default: mKind = Kind.Null; break;
        }
    }

    public float n { get { return (float)mNumber; } }
    public int Count { get { return list.Count; } }
    public bool IsNull { get { return mKind == Kind.Null; } }

    public JSONObject this[string _key]
    {
        get
        {
            int _index = keys.IndexOf(_key);
            return _index < 0 ? null : list[_index];
        }
    }

    public JSONObject this[int _index] { get { return list[_index]; } }

    public void AddField(string _name, JSONObject _value)
    {
        keys.Add(_name);
        list.Add(_value);
    }

    public void AddField(string _name, int _value)
    {
        AddField(_name, new JSONObject { mKind = Kind.Number, mNumber = _value });
    }

    public void AddField(string _name, bool _value)
    {
        AddField(_name, new JSONObject { mKind = Kind.Bool, b = _value });
    }

    public void AddField(string _name, string _value)
    {
        AddField(_name, new JSONObject { mKind = _value == null ? Kind.Null : Kind.String, str = _value });
    }

    public override string ToString()
    {
        StringBuilder _sb = new StringBuilder();
        Print(_sb);
        return _sb.ToString();
    }

    void Print(StringBuilder _sb)
    {
        switch (mKind)
        {
            case Kind.Object:
            case Kind.Array:
                _sb.Append(mKind == Kind.Object ? '{' : '[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        _sb.Append(',');
                    if (mKind == Kind.Object)
                    {
                        Quote(_sb, keys[i]);
                        _sb.Append(':');
                    }
                    list[i].Print(_sb);
                }
                _sb.Append(mKind == Kind.Object ? '}' : ']');
                break;
            case Kind.String: Quote(_sb, str); break;
            case Kind.Bool: _sb.Append(b ? "true" : "false"); break;
            case Kind.Null: _sb.Append("null"); break;
            default:
                // 整数不带小数部分
                if (mNumber == System.Math.Floor(mNumber) && System.Math.Abs(mNumber) < 1e15)
                    _sb.Append(((long)mNumber).ToString(CultureInfo.InvariantCulture));
                else
                    _sb.Append(mNumber.ToString("R", CultureInfo.InvariantCulture));
                break;
        }
    }

    static void Quote(StringBuilder _sb, string _s)
    {
        _sb.Append('"');
        foreach (char c in _s)
        {
            if (c == '"' || c == '\\')
                _sb.Append('\\').Append(c);
            else if (c < ' ')
                _sb.Append("\\u").Append(((int)c).ToString("x4"));
            else
                _sb.Append(c);
        }
        _sb.Append('"');
    }
}
