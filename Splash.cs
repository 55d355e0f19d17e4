using UnityEngine;

/// <summary>
/// Start loads the Game scene at once, so that scene must be in the build.
/// </summary>
public class Splash : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		//load the game
		Application.LoadLevel("Game");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
