/*
 * Reads the saved no-ads purchase flag at start and passes it to the child ad reader. A reported
 * purchase sets the flag, saves it and stops all ads. Each frame, V saves a numbered screenshot
 * and Escape asks whether to quit. Three posting methods send a score to the high score object,
 * each with a fixed leaderboard id and label.
 */
using UnityEngine;

public class GamePlayGlobal : MonoBehaviour {

	public bool bPurchasedNoAdds;

	private int screenShotCounter;
	public GameObject jHighScoreScript;

	// Use this for initialization
	void Start () {

		// Stays false when no saved key exists, such as on first launch.
		bPurchasedNoAdds = false;
		if (ES2.Exists ("bPurchasedNoAdds")) {
			bPurchasedNoAdds = ES2.Load<bool> ("bPurchasedNoAdds");
		}

		GetComponentInChildren<jAddsReader>().SetShowAdds(bPurchasedNoAdds);

	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyUp (KeyCode.V)) {
			// Captures at four times screen resolution, named Screenshot0.png, then
			// Screenshot1.png on the next press.
			Application.CaptureScreenshot("Screenshot" + screenShotCounter + ".png", 4);

			screenShotCounter++;
		} 

		if (Input.GetKeyUp (KeyCode.Escape)) {
			AndroidDialog dialog = AndroidDialog.Create("Quit App", "Are you sure you want to quit Tunnel Trouble 3D ?", "Yes", "No");
			// Quits only if the player answers Yes.
			dialog.OnComplete += OnBackPressed;
		
		}

	}

	void OnBackPressed(AndroidDialogResult result) {
		switch(result) {
		case AndroidDialogResult.YES:
			Application.Quit();
			break;
		case AndroidDialogResult.NO:
			break;
		}
	}

	public void PostMine(int highScoreToPost)	{	

		string leaderboardId = "LEADERBOARD_ID_MINE";
		string displayPlayerName = "Mine Mode";	

		// jHighScoreScript must be assigned and carry a JHighScore component.
		jHighScoreScript.GetComponent<JHighScore>().PostScore (leaderboardId,displayPlayerName,highScoreToPost);
	}

	public void PostSurvival(int highScoreToPost)	{	

		string leaderboardId = "LEADERBOARD_ID_SURVIVAL";
		string displayPlayerName = "Survival Mode";	
		
		jHighScoreScript.GetComponent<JHighScore>().PostScore (leaderboardId,displayPlayerName,highScoreToPost);
	}

	public void PostProHigh(int highScoreToPost)	{	
		
		string leaderboardId = "LEADERBOARD_ID_PRO";
		string displayPlayerName = "Pro Only HighScores";	
		
		jHighScoreScript.GetComponent<JHighScore>().PostScore (leaderboardId,displayPlayerName,highScoreToPost);
	}

	public void PurchasedNoAdds() {

		bPurchasedNoAdds = true;

		// Uses the key Start reads, so ads stay off from the next launch on.
		ES2.Save (bPurchasedNoAdds,"bPurchasedNoAdds");

		Debug.Log ("purchased");

		GetComponentInChildren <jAddsReader>().StopAllAdds();

	}
}
