/*
 * Enums for acceleration state and steering direction, each starting at 0.
 */
using System;
using UnityEngine;



[Serializable]
public enum accleration : int {
	NONE,
	UP,
	DOWN,
}




[Serializable]
public enum direction : int {
	STRAIGHT,
	LEFT,
	RIGHT,
}
