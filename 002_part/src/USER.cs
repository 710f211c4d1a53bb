/*
 * Holds a single integer code, 300, for updating a user header.
 */
using UnityEngine;

public static class USER {
	public const int UPDATE_HEADER = 300;
}
