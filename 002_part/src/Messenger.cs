using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide event table by event name, open to all as the messenger's table is. MessengerHelper
/// empties it with Cleanup.
/// </summary>
public static class Messenger
{
    public static readonly Dictionary<string, Delegate> mEventTable = new Dictionary<string, Delegate>();

    public static void Cleanup()
    {
        mEventTable.Clear();
    }
}
