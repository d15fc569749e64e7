using UnityEngine;

/// <summary>
/// One place for the controls: the left pad and stick move, the right pad jumps and presses, and
/// Select pauses. Keys, a joystick or both drive them.
/// </summary>
public static class eInput {

	public static bool leftPadLeft { get { return Input.GetKey(KeyCode.LeftArrow); } }
	public static bool leftPadRight { get { return Input.GetKey(KeyCode.RightArrow); } }
	public static bool leftPadUp { get { return Input.GetKey(KeyCode.UpArrow); } }
	public static bool leftPadDown { get { return Input.GetKey(KeyCode.DownArrow); } }

	public static float leftJoyX { get { return Input.GetAxis("Horizontal"); } }
	public static float leftJoyY { get { return Input.GetAxis("Vertical"); } }

	public static bool rightPadDown { get { return Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.JoystickButton0); } }
	public static bool rightPadRight { get { return Input.GetKey(KeyCode.JoystickButton1); } }

	public static bool Select { get { return Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.JoystickButton6); } }

	/// <summary>
	/// "gamepad" while a joystick is connected, else "keyboard" without a touch screen, else "touch".
	/// </summary>
	public static string controlType {
		get {
			foreach(string joystick in Input.GetJoystickNames()){
				if(joystick != string.Empty) return "gamepad";
			}
			if(!Input.touchSupported) return "keyboard";
			return "touch";
		}
	}
}
