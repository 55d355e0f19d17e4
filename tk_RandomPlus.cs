/*
 * Option sets for a part's travel direction and its spin, each valued from 0.
 */
using System;



[Serializable]
public enum PartDirection : int {
	NONE,
	LEFT,
	RIGHT,
	UP,
	DOWN,
	RANDOM,
	RANDOM_VERTICAL,
	RANDOM_HORIZONTAL,
}




[Serializable]
public enum PartRotation : int {
	NONE,
	LEFT,
	RIGHT,
	RANDOM_ROTATION,
}
