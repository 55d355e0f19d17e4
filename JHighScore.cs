/*
 * Links a Unity scene to Google Play leaderboards and achievements and to Android share intents.
 * Awake subscribes to the player_connected event; showLeaderBoard connects first when needed, and
 * once that event fires it runs again to submit saved high scores and open the leaderboards UI.
 * Achievements unlock at most once, tracked by ES2 save tags. Three coroutines grab a full-screen
 * screenshot at end of frame and pass it to a share intent.
 */
using UnityEngine;
using System.Collections;

public class JHighScore : BaseIOSFeaturePreview
{
	/// <summary>
	/// Set only by OnPlayerConnected; until then showLeaderBoard connects instead of submitting.
	/// </summary>
	bool connected;

	/// <summary>
	/// Overwritten by PostScore and showLeaderBoard, so it holds whichever id was used last.
	/// </summary>
	public string LEADERBOARD_ID =  string.Empty;
	/// <summary>
	/// These values are saved under ES2 tags in SubmitAchievements; only the tag's presence is
	/// checked later.
	/// </summary>
	string TEST_ACHIEVEMENT_1_ID = "ONE";
	string TEST_ACHIEVEMENT_2_ID = "LIKE_A_BOSS";
	string TEST_ACHIEVEMENT_3_ID = "Pro";
	string TEST_ACHIEVEMENT_4_ID = "Drifter";
	string TEST_ACHIEVEMENT_5_ID = "Addicted";



	static bool IsInitialized =  false;
	void Awake() {
		GooglePlayConnection.instance.addEventListener("player_connected", OnPlayerConnected);


		}

	void OnPlayerConnected()  
	{
		// Guards against repeated connect events opening the leaderboards again.
		if(!connected) 
		{
			connected = true;
			showLeaderBoard();
		}
	}

	public void ShowScores()
	{
		showLeaderBoard ();

	}

	public void PostScore(string leadernameorid , string leadername, int score)
	{
		LEADERBOARD_ID = leadernameorid;
		GooglePlayManager.instance.SubmitScoreById(LEADERBOARD_ID, score);
	}

	public void ShowAchievements()
	{
		// Needs a PlayServiceExample component on the same GameObject.
		GetComponent<PlayServiceExample>().showAchievementsUI();
	}


	public void SubmitAchievements(int id)
	{
		// ES2 tag is checked, then saved before unlocking, so each id 1–5 unlocks once per save
		// data. Example: SubmitAchievements(2) first saves the tag and unlocks; a second call
		// finds the tag and does nothing. Other ids do nothing.
		if(id == 1   &&  !ES2.Exists("TEST_ACHIEVEMENT_1_ID"))
		{
			ES2.Save(TEST_ACHIEVEMENT_1_ID,"TEST_ACHIEVEMENT_1_ID");
			GooglePlayManager.instance.UnlockAchievementById ("ACHIEVEMENT_ID_1");
		}
		else if(id == 2    && !ES2.Exists("TEST_ACHIEVEMENT_2_ID"))
		{
			ES2.Save(TEST_ACHIEVEMENT_2_ID,"TEST_ACHIEVEMENT_2_ID");
			GooglePlayManager.instance.UnlockAchievementById ("ACHIEVEMENT_ID_2");
		}else if(id == 3   && !ES2.Exists("TEST_ACHIEVEMENT_3_ID"))
		{
			ES2.Save(TEST_ACHIEVEMENT_3_ID,"TEST_ACHIEVEMENT_3_ID");
			GooglePlayManager.instance.UnlockAchievementById ("ACHIEVEMENT_ID_3");
		}else if(id == 4   && !ES2.Exists("TEST_ACHIEVEMENT_4_ID"))
		{
			ES2.Save(TEST_ACHIEVEMENT_4_ID,"TEST_ACHIEVEMENT_4_ID");
			GooglePlayManager.instance.UnlockAchievementById ("ACHIEVEMENT_ID_4");
		}else if(id == 5  && !ES2.Exists("TEST_ACHIEVEMENT_5_ID"))
		{
			ES2.Save(TEST_ACHIEVEMENT_5_ID,"TEST_ACHIEVEMENT_5_ID");
			GooglePlayManager.instance.UnlockAchievementById ("ACHIEVEMENT_ID_5");
		}



	}

	public void PostTwitter()
	{
		StartCoroutine(PostTwitterScreenshot());

	}

	IEnumerator PostTwitterScreenshot() {
		
		// We should only read the screen buffer after rendering is complete
		yield return new WaitForEndOfFrame();
		
		
		int width = Screen.width;
		int height = Screen.height;
		// Texture matches the screen size, e.g. 1920×1080 gives a 1920×1080 RGB24 texture with no
		// mipmaps.
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false  );
		
		tex.ReadPixels( new Rect(0, 0,width, height), 0, 0 );
		// Apply pushes the pixels read by ReadPixels into the texture before it is shared.
		tex.Apply();
		
		// Empty last argument sets no target package, unlike PostFBScreenshot.
		AndroidSocialGate.StartShareIntent("Fun Game....", "Tunnel Trouble https://play.google.com/store/apps/details?id=com.garmetix.maddrift", tex, string.Empty);
	
		
		
		Destroy(tex);
	}


	public void PostFB()
	{
		StartCoroutine(PostFBScreenshot());
		
	}
	
	IEnumerator PostFBScreenshot() {
		
		// We should only read the screen buffer after rendering is complete
		yield return new WaitForEndOfFrame();
		
		
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
		
		tex.ReadPixels( new Rect(0, 0,width, height), 0, 0 );
		tex.Apply();
		
		// Last argument names one target package for the share.
		AndroidSocialGate.StartShareIntent("Fun Game....", "Tunnel Trouble https://play.google.com/store/apps/details?id=com.garmetix.maddrift", tex, "facebook.katana");
		
		

	
		
		Destroy(tex);
	}
	
	

	public void ShareScreenShot()
	{
		
		// Same capture as PostTwitter; the three coroutines differ only in the share call's last
		// argument.
		StartCoroutine(PostScreenshot());
	}

		IEnumerator PostScreenshot() {
			
			// We should only read the screen buffer after rendering is complete
			yield return new WaitForEndOfFrame();
			
			
			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D( width, height, TextureFormat.RGB24, false );
			// Read screen contents into the texture
			tex.ReadPixels( new Rect(0, 0,width, height), 0, 0 );
			tex.Apply();
			
			AndroidSocialGate.StartShareIntent("Fun Game....", "Tunnel Trouble https://play.google.com/store/apps/details?id=com.garmetix.maddrift", tex, string.Empty);
		
			
		
		Destroy(tex);
	}






	public void showLeaderBoard()
	{
		//Checking if player is connected if not connecting

		if(!connected)
		{
			// When connected, the player_connected event leads OnPlayerConnected back here.
			GooglePlayConnection.instance.connect();
		}
		else
		{

				int score  =  0;

				// Each saved high score is submitted only if its ES2 key exists; missing keys are
				// skipped.
				if(ES2.Exists("mineHigh"))
				{	score = ES2.Load<int>("mineHigh");
					LEADERBOARD_ID  = "LEADERBOARD_ID_MINE";
					GooglePlayManager.instance.SubmitScoreById(LEADERBOARD_ID, score);
						}


				if(ES2.Exists("survivalHigh"))
				{	score = ES2.Load<int>("survivalHigh");
					LEADERBOARD_ID  =  "LEADERBOARD_ID_SURVIVAL";
					GooglePlayManager.instance.SubmitScoreById(LEADERBOARD_ID, score);
				}


				if(ES2.Exists("proHigh"))
				{	score = ES2.Load<int>("proHigh");
					LEADERBOARD_ID  = "LEADERBOARD_ID_PRO";
					GooglePlayManager.instance.SubmitScoreById(LEADERBOARD_ID, score);
				}







			

			// Field ends set to the survival id whatever was submitted above.
			LEADERBOARD_ID  =  "LEADERBOARD_ID_SURVIVAL";

			GooglePlayManager.instance.ShowLeaderBoardsUI();
		}
	}


	

}
