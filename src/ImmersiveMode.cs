/*
 * Each of its five methods returns false and does nothing else.
 */
using UnityEngine;

public static class ImmersiveMode {

	public static bool AddCurrentActivity() {
		return false;
	}

	public static bool Clear() {
		return false;
	}

	public static bool ContainsCurrentActivity() {
		return false;
	}

	public static bool DeviceHasKey(int keyCode) {
		return false;
	}

	public static bool RemoveCurrentActivity() {
		return false;
	}

}
