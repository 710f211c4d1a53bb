/*
 * Holds integer codes 100 to 106; 100 and 101 repeat values also used in SYSTEM_MESSAGE.
 */
using UnityEngine;

public static class WAIT {
	public const int ACCEPT = 100;
	public const int REFUSE = 101;

	public const int ON_GET_LIST = 102;
	public const int ON_TIME_OUT = 103;
	public const int ON_ACCEPT = 104;
	public const int ON_REFUSE = 105;
	public const int ON_MATCHED = 106;

}
