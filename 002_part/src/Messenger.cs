using System;
using System.Collections.Generic;

/// <summary>
/// Game-wide event table by event name. MessengerHelper empties it with Cleanup.
/// </summary>
public static class Messenger
{
    private static Dictionary<string, Delegate> mEventTable = new Dictionary<string, Delegate>();

    public static void Cleanup()
    {
        mEventTable.Clear();
    }
}
