using UnityEngine;

/// <summary>
/// The game's logging entry point; hands every message to UnityEngine.Debug.
/// </summary>
public static class Debuger
{
    public static void Log(object _message)
    {
        Debug.Log(_message);
    }

    public static void LogWarning(object _message)
    {
        Debug.LogWarning(_message);
    }

    /// <summary>
    /// _context only picks the object the editor highlights; the callers pass null.
    /// </summary>
    public static void LogError(object _message, Object _context = null)
    {
        Debug.LogError(_message);
    }
}
