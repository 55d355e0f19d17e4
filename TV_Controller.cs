/*
 * Names six input schemes, from keyboard to two joystick variants, valued 0 to 5.
 */
using System;



[Serializable]
public enum TV_Controller : int {
	KEYBOARD,
	MOUSE,
	TOUCH,
	TILT,
	JOYSTIC_I,
	JOYSTIC_II,
}
