/*
 * Calls ImmersiveMode.AddCurrentActivity on wake and ignores the result.
 */
using UnityEngine;

public class ImmersiveModeInitializer : MonoBehaviour {

	void Awake() {
		ImmersiveMode.AddCurrentActivity();
	}

}
