/*
 * Holds integer codes 100 through 103, one per system message kind.
 */
using UnityEngine;

public static class SYSTEM_MESSAGE {
	public const int NORMAL = 100;
	public const int ADD_FRIEND = 101;
	public const int DECLINE_FRIEND = 102;
	public const int ACCEPT_FRIEND = 103;

}
