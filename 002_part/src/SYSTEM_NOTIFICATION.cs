/*
 * Holds a single integer code, 500, for system notifications.
 */
using UnityEngine;

public static class SYSTEM_NOTIFICATION {
	
	public const int mSYSTEM_MOTIFICATION = 500;

}
