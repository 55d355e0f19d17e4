/*
 * Runs the menus, saved settings, scoring and endless tunnel generation. Start loads the music,
 * sound and control-side settings through ES2, stores the player found by name in the static
 * player field and hides it. A mode method sets currGameMode and calls Restart, which resets the
 * player and lays three tunnels 65 units apart. Each Update, when the player's PlayerScript.spawn
 * flag is set (a Tunnel sets it as it falls behind), one more tunnel is placed at
 * lastTunnelPosition and the flag is cleared. currTheme advances every 21 spawned tunnels and is
 * pushed to PlayerScript, where new tunnels read it.
 */
using System;
using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;



[Serializable]
public class SpawnManager : MonoBehaviour
{
    /// <summary>
    /// Tunnel prefabs: GetTunnel uses the t1 set for theme 0, the t2 set for theme 1 and the t3 set
    /// for theme 2.
    /// </summary>
    public GameObject t1t0;

    public GameObject t1t1;

    public GameObject t1t2;

    public GameObject t1t3;

    public GameObject t2t0;

    public GameObject t2t1;

    public GameObject t2t2;

    public GameObject t3t0;

    public GameObject t3t1;

    public GameObject t3t2;

    public GameObject t3t3;

    public GameObject t3t4;

    public GameObject t3t5;

    public GameObject t3t6;

    /// <summary>
    /// Ship index passed to PlayerScript.SetShip in Restart, loaded from the currentlySelectedIndex
    /// key or set to 0 when that key is missing.
    /// </summary>
    public int playerShipIndex;

    /// <summary>
    /// World z for the next tunnel. Restart resets it to 0 and each placed tunnel advances it by
    /// 65, so tunnels sit at 0, 65, 130 and so on.
    /// </summary>
    public float lastTunnelPosition;

    /// <summary>
    /// Static so other scripts can reach the player. Start sets it while the object is still
    /// active, because GameObject.Find skips inactive objects.
    /// </summary>
    [NonSerialized]
    public static GameObject player;

    /// <summary>
    /// Theme index from 0 to 2; Update wraps it back to 0 after 2.
    /// </summary>
    public int currTheme;

    public bool gameOver;

    public GameObject power2;

    [NonSerialized]
    public static int currMenuMode = 0;

    /// <summary>
    /// Holds every tunnel instantiated here; Restart destroys each entry.
    /// </summary>
    public UnityScript.Lang.Array tunnelList = new UnityScript.Lang.Array();

    /// <summary>
    /// Counts the tunnels spawned in the current theme; Update moves to the next theme at 21.
    /// </summary>
    private int tunnelsInTheme;

    public UIPanelManager gamePlayMenu;

    public UIPanelManager ReadyGoManager;

    public GameObject MenuBackgroundLayerBright;

    public GameObject leftRightText;

    /// <summary>
    /// True when the control sits on the left. It is saved under controllerLeft, and TutorialAnm
    /// reads it to place its hand.
    /// </summary>
    [NonSerialized]
    public static bool controllerLeft;

    public GameObject currScoreTextGamePlay;

    public GameObject GameOverHighestScore;

    public GameObject currScoreTextGameOver;

    /// <summary>
    /// Score of the current run. Restart zeroes it, SetHighScores compares it with the stored best,
    /// and power-ups in Update wait until it passes 300.
    /// </summary>
    [NonSerialized]
    public static int currScoreInt;

    /// <summary>
    /// 0 is survival, 1 mine and 2 pro, as set by the mode methods. It selects the high score key,
    /// and Tunnel reads it to decide whether to lay mines.
    /// </summary>
    public int currGameMode;

    /// <summary>
    /// Number of tunnel spawns left before another power-up may appear; it is set to 10 after each
    /// power-up.
    /// </summary>
    public int slowCounter;

    public Material flashingShip;

    /// <summary>
    /// Alpha change per second for flashingShip; Update flips it between +2 and -2.
    /// </summary>
    public float flashSpeed = 1.0f;

    [NonSerialized]
    public static bool music;

    [NonSerialized]
    public static bool sfx;

    public GameObject musicOnButton;

    public GameObject sfxOnButton;

    public AudioSource MenuMusic;

    public GameObject blackShadePrefabRef;

    public GameObject DebugText;

    public GameObject DebugText2;

    public GameObject GamePlayGlobal;

    /// <summary>
    /// Name of the current panel as last seen by Update.
    /// </summary>
    public string prevMenuName = "what";

    /// <summary>
    /// Prefab last picked by GetTunnel, handed out again until sameCounter runs out.
    /// </summary>
    public GameObject prevTunnel;

    /// <summary>
    /// Countdown for GetTunnel, which makes each newly picked prefab serve three calls in a row.
    /// </summary>
    public int sameCounter = 3;

    public GameObject HideThisOnScreenShot;

    public GameObject particleStars;

    public GameObject DestanceText;

    
    
    /// <summary>
    /// Flips music, starts or stops the menu track to match, and saves the new value so Start
    /// restores it on the next launch.
    /// </summary>
    public virtual void MusicOnOff ()
    {
        if (music)
        {
            music = false;
            MenuMusic.Stop();
        }
        else
        {
            music = true;
            MenuMusic.Play();
	    }

        ES2.Save(music, "MenuMusicB");

	}



    /// <summary>
    /// Flips the sound effects switch and saves it; no audio is started or stopped here.
    /// </summary>
    public virtual void SFXOnOff ()
    {
        if (sfx)
        {
            sfx = false;
	    }
	    else
        {
            sfx = true;
	    }

        ES2.Save(sfx, "SoundEffectsB");

	}

    
    
    public virtual void Start()
    {
        GamePlayGlobal = GameObject.Find("GamePlayGlobal");

        // Missing keys fall back to on, so a first launch has music and sound enabled.
        if (ES2.Exists("MenuMusicB"))
        {
            music = ES2.Load<bool>("MenuMusicB");
        }
        else
        {
            music = true;
	    }

        if (ES2.Exists("SoundEffectsB"))
        {
            sfx = ES2.Load<bool>("SoundEffectsB");
        }
        else
        {
            sfx = true;
	    }
      
        // Sets the toggle buttons' shown state to match the loaded values.
        if (music)
        {
            ((UIStateToggleBtn) musicOnButton.GetComponent("UIStateToggleBtn")).SetToggleState("On");
	    }
	    else
        {
            ((UIStateToggleBtn) musicOnButton.GetComponent("UIStateToggleBtn")).SetToggleState("Off");
	    }

        if (sfx)
        {
            ((UIStateToggleBtn) sfxOnButton.GetComponent("UIStateToggleBtn")).SetToggleState("On");
	    }
	    else
        {
            ((UIStateToggleBtn) sfxOnButton.GetComponent("UIStateToggleBtn")).SetToggleState("Off");
	    }


        if (music)
        {
           MenuMusic.Play();
	    }


        // The flashing ship starts fading in at 2 alpha per second.
        flashSpeed = 2.0f;
        slowCounter = 0;
        Input.multiTouchEnabled = false;

        gamePlayMenu.BringIn("Main Menu");

        
        // Find must run before the player is deactivated, since GameObject.Find only returns
        // active objects; the static field keeps the reference after that.
        player = GameObject.Find("Player");
        player.active = false;

        currMenuMode = 0;

        // Without a saved choice the control side defaults to right.
        if(ES2.Exists("controllerLeft"))
        {
            controllerLeft = ES2.Load<bool>("controllerLeft");
        }
        else
        {
            controllerLeft = false;
	    }

        if(controllerLeft == false)
        {
            ((SpriteText) leftRightText.GetComponent("SpriteText")).Text = "Right";
            controllerLeft = false;
	    }
	    else
        {
            ((SpriteText) leftRightText.GetComponent("SpriteText")).Text = "Left";
            controllerLeft = true;
	    }

	}



    /// <summary>
    /// Runs at game over. It reports points to UnlockManager, shows the score, and compares the
    /// score with the stored best for currGameMode. It saves and posts through GamePlayGlobal only
    /// when the score is strictly higher, so a tie keeps the old record and posts nothing. A mode
    /// other than 0, 1 or 2 leaves the best label unchanged.
    /// </summary>
    public virtual void SetHighScores()
    {

        // Points are the score divided by 10, rounded: 1235 gives 124.
        int points = (int) Mathf.Round((float) currScoreInt / 10);

        Debug.Log(points);
        
        // SendMessage calls SetGameOverPoints on the components of the object found by the name
        // UnlockManager, so an active object with that name must exist.
        GameObject.Find("UnlockManager").SendMessage("SetGameOverPoints", points);


        ((SpriteText) currScoreTextGameOver.GetComponent("SpriteText")).Text = currScoreInt.ToString();

        int prevHighestScore = 0;
        GameObject.Find("AddsManger").SendMessage("EnteringGameOverMenu");

        // Each mode has its own key: 1 uses mineHigh, 0 survivalHigh and 2 proHigh. Example: with
        // 900 stored, a score of 1200 is saved and shown as the best; a score of 800 leaves 900
        // shown.
        if(currGameMode == 1)
        {
            if(ES2.Exists("mineHigh"))
            {
                prevHighestScore = ES2.Load<int>("mineHigh");
            }
            else
            {
                prevHighestScore = 0;
            }

            if(currScoreInt > prevHighestScore)
            {
                prevHighestScore = currScoreInt;
                ES2.Save(currScoreInt, "mineHigh");
                GamePlayGlobal.SendMessage("PostMine", prevHighestScore);
            }
            
           
            ((SpriteText) GameOverHighestScore.GetComponent("SpriteText")).Text = prevHighestScore.ToString();

        }
        else if(currGameMode == 0)
        {
            if(ES2.Exists("survivalHigh"))
            {
                prevHighestScore = ES2.Load<int>("survivalHigh");
            }
            else
            {
                prevHighestScore = 0;
            }

            if(currScoreInt > prevHighestScore)
            {
                prevHighestScore = currScoreInt;
                ES2.Save(currScoreInt, "survivalHigh");
                GamePlayGlobal.SendMessage("PostSurvival", prevHighestScore);
            }
            
            
            ((SpriteText) GameOverHighestScore.GetComponent("SpriteText")).Text = prevHighestScore.ToString();
        }
        else if(currGameMode == 2)
        {
            if(ES2.Exists("proHigh"))
            {
                prevHighestScore = ES2.Load<int>("proHigh");
            }
            else
            {
                prevHighestScore = 0;
            }
            
            if(currScoreInt > prevHighestScore)
            {
                prevHighestScore = currScoreInt;
                ES2.Save(currScoreInt, "proHigh");
                GamePlayGlobal.SendMessage("PostProHigh", prevHighestScore);
            }
            
            
            ((SpriteText) GameOverHighestScore.GetComponent("SpriteText")).Text = prevHighestScore.ToString();
        }
	}




    /// <summary>
    /// Brings in the panel that matches currMenuMode, then sends ExitBuyShips to the AddsManger
    /// object in every case.
    /// </summary>
    public virtual void BackPressed()
    {
        if (currMenuMode == 0)
        {
            MenuBackgroundLayerBright.active = true;
            gamePlayMenu.BringIn("Main Menu");
            CountDown.help = true;
        }
        else 
        {
            if (currMenuMode == 1)
            {
                gamePlayMenu.BringIn("Pause Menu");
            }
            else 
            {
                if (currMenuMode == 2)
                {
                    gamePlayMenu.BringIn("GameOverMenu");
                }
            }
        }
        GameObject.Find("AddsManger").SendMessage("ExitBuyShips");

	}

    /// <summary>
    /// Each frame, animates the main menu ship, updates the score label, advances the theme and
    /// answers a tunnel spawn request.
    /// </summary>
    public virtual void Update()
    {

        if(gamePlayMenu.CurrentPanel)
        {
            if(prevMenuName != gamePlayMenu.CurrentPanel.name)
            {
                prevMenuName = gamePlayMenu.CurrentPanel.name;
            }


            // Being on the main menu sets currMenuMode to 0, which BackPressed later reads.
            if(gamePlayMenu.CurrentPanel.name == "Main Menu")
            {
                currMenuMode = 0;
                // Alpha swings between 0 and 1. At 2 per second a full fade takes half a second,
                // after which the sign of flashSpeed flips.
                float alpha = flashingShip.color.a + flashSpeed * Time.deltaTime;
                Color tempColor = flashingShip.color;

				tempColor.a = alpha;
                flashingShip.color = tempColor;

                if (flashingShip.color.a >= 1)
                {
                    flashSpeed = -2;
                }

                if (flashingShip.color.a <= 0)
                {
                    flashSpeed = 2;
                }
            }


        }

        if (player)
        {            
            ((SpriteText) currScoreTextGamePlay.GetComponent("SpriteText")).Text = currScoreInt.ToString();
            // This check runs before the spawn below increments the count, so the 21st tunnel of a
            // theme still uses the old theme and the switch happens on the next frame. Themes
            // cycle 0, 1, 2, 0.
            if (tunnelsInTheme == 21)
            {
                tunnelsInTheme = 0;
                currTheme += 1;
            }

            if (currTheme == 3)
            {
                currTheme = 0;
            }

            ((PlayerScript) player.GetComponent("PlayerScript")).currTheme = currTheme;

            // A Tunnel sets PlayerScript.spawn once it falls 35 units behind the player; here one
            // new tunnel is created and the flag is cleared.
            if (((PlayerScript) player.GetComponent("PlayerScript")).spawn)
            {
                tunnelsInTheme++;


                GameObject tunnel = GetTunnel();
                GameObject tempTunnel =
                (GameObject)
                UnityEngine.Object.Instantiate(tunnel, tunnel.transform.position,
                    tunnel.transform.rotation);
                
                
                // The prefab's x and y are kept; only z moves to the end of the line of tunnels.
                Vector3 vector = tempTunnel.transform.position;
                
                
				vector.z = lastTunnelPosition;
                tempTunnel.transform.position = vector;
                lastTunnelPosition += 65f;

                tunnelList.Push(tempTunnel);
                ((PlayerScript) player.GetComponent("PlayerScript")).spawn = false;

                slowCounter--;

                // A power-up needs a score above 300, a 1 in 8 roll on this spawn and at least 10
                // spawns since the last one, counted down by slowCounter.
                if ((currScoreInt > 300) && (UnityEngine.Random.Range(0, 8) == 0) && (slowCounter <= 0))
                {
                    // Values 0 to 3 choose a corner 3 units out on both axes, and 4 to 6 leave the
                    // power-up at x 0, y 0. Example: 2 gives x 3, y -3.
                    int randomNum = UnityEngine.Random.Range(0, 7);

                    int cornerOffset = 3;

                    int x = 0;
                    int y = 0;

                    if (randomNum == 0)
                    {
                        x += cornerOffset;
                        y += cornerOffset;
                    }

                    else if (randomNum == 1)
                    {
                        x -= cornerOffset;
                        y -= cornerOffset;
                    }

                    else if (randomNum == 2)
                    {
                        x += cornerOffset;
                        y -= cornerOffset;
                    }

                    else if (randomNum == 3)
                    {
                        x -= cornerOffset;
                        y += cornerOffset;
                    }

                    slowCounter = 10;

                    // The power-up takes the new tunnel's z.
                    UnityEngine.Object.Instantiate(power2,
                        new Vector3(x, y, tempTunnel.transform.position.z),
                        power2.transform.rotation);

                }
            }
        }
    }





    /// <summary>
    /// The mode methods only set currGameMode and restart, so the mode is in place before Restart
    /// builds the tunnels whose Start reads it.
    /// </summary>
    public virtual void MineMode()
    {
        currGameMode = 1;
        Restart();
    }




    public virtual void SurvivalMode()
    {
        currGameMode = 0;
        Restart();
    }




    public virtual void ProMode()
    {
        currGameMode = 2;
        Restart();
    }




    /// <summary>
    /// Hides the player and returns through BackPressed with mode 0, which brings in the main menu.
    /// </summary>
    public virtual void StopGame()
    {
        player.active = false;
        currMenuMode = 0;
        BackPressed();
    }




    /// <summary>
    /// Setting timeScale to 0 halts time-scaled motion. With music on, the game track from the
    /// player's CountDown pauses and the menu track plays; Resume reverses both.
    /// </summary>
    public virtual void Pause()
    {
        Time.timeScale = 0;
        currMenuMode = 1;
        if (music)
        {
            ((CountDown) player.GetComponent("CountDown")).GameMusic.Pause();
            MenuMusic.Play();
	    }

    }




    public virtual void Resume()
    {
        Time.timeScale = 1;
        if (music)
        {
            ((CountDown) player.GetComponent("CountDown")).GameMusic.Play();
            MenuMusic.Stop();
        }
    }




    /// <summary>
    /// Resets everything for a new run. It reads the saved ship, reactivates and repositions the
    /// player and resets its CountDown and PlayerScript. It then destroys the old tunnels and lays
    /// three new ones at z 0, 65 and 130, which leaves lastTunnelPosition at 195.
    /// </summary>
    public virtual void Restart()
    {
        
        GameObject.Find("AddsManger").SendMessage("EnteringGamePlayMenu");
        
        
        if(ES2.Exists("currentlySelectedIndex"))
        {
            playerShipIndex = ES2.Load<int>("currentlySelectedIndex");
        }
        else
        {
            playerShipIndex = 0;
	    }

        // The player is activated before the tunnels are made, because each Tunnel.Start finds it
        // by name.
        player.active = true;

        ((PlayerScript) player.GetComponent("PlayerScript")).SetJoyStick();


        MenuBackgroundLayerBright.active = false;
        currScoreInt = 0;
        Time.timeScale = 1;
        gameOver = false;

        player.transform.position = new Vector3(0, 0, 0);
        // Fixed start pose: at the origin, tilted 20 degrees in x, turned 180 in y, with no
        // velocity.
        player.transform.eulerAngles = new Vector3(20, 180, 0);
        player.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);

        ((CountDown) player.GetComponent("CountDown")).ReStart();
        ((PlayerScript) player.GetComponent("PlayerScript")).Restart();
        ((PlayerScript) player.GetComponent("PlayerScript")).SetShip(playerShipIndex);

        lastTunnelPosition = 0;
        
        int i = 0;
        while (i < tunnelList.length)
        {

            object oldTunnel = tunnelList[i];
            // The untyped Array returns object; Coerce converts any entry that is not already a
            // Unity object before Destroy.
            if (!(oldTunnel is UnityEngine.Object)) oldTunnel = Boo.Lang.Runtime.RuntimeServices.Coerce(oldTunnel, typeof(UnityEngine.Object));
            
            UnityEngine.Object.Destroy((UnityEngine.Object) oldTunnel);
            i++;
        }


        // Three tunnels form the starting line. Tunnel treats the one at z 0 specially: it gets no
        // mines, and in theme 2 it gets t3ob5.
        i = 0;
        while (i < 3)
        {
            GameObject tunnel = GetTunnel();
            GameObject tempTunnel =
                (GameObject)
                UnityEngine.Object.Instantiate(tunnel, tunnel.transform.position,
                    tunnel.transform.rotation);
            
            
            Vector3 vector = tempTunnel.transform.position;
            
            
			vector.z = lastTunnelPosition;
            tempTunnel.transform.position = vector;
            lastTunnelPosition += 65f;

            tunnelList.Push(tempTunnel);
            i += 1;
        }
	}




    /// <summary>
    /// Trace with sameCounter at 3: the first two calls lower it to 2 and 1 and return prevTunnel.
    /// The third call reaches 0, resets it to 3 and picks a fresh prefab, which the next two calls
    /// return again, so prefabs come in runs of three.
    /// </summary>
    public virtual GameObject GetTunnel()
    {
        sameCounter--;

        if(sameCounter <= 0)
        {
            sameCounter = 3;
        }
        else
        {

            return prevTunnel;
        }



        GameObject t = null;


        int rand;

        // The integer form of Random.Range excludes the upper bound, so (0, 4) gives 0 to 3, one
        // value per theme 0 prefab; theme 1 draws from three prefabs and theme 2 from seven.
        if (currTheme == 0)
        {
            rand = UnityEngine.Random.Range(0, 4);

            if (rand == 0)
            {
                t = t1t0;
            }

            else if (rand == 1)
            {
                t = t1t1;
            }

            else if (rand == 2)
            {
                t = t1t2;
            }

            else if (rand == 3)
            {
                t = t1t3;
            }
            
            
        }
       
        if (currTheme == 1)
        {
            rand = UnityEngine.Random.Range(0, 3);
            
            if (rand == 0)
            {
                t = t2t0;
            }
            
            else if (rand == 1)
            {
                t = t2t1;
            }
            
            else if (rand == 2)
            {
                t = t2t2;
            }

        }
        
        if (currTheme == 2)
        {
            rand = UnityEngine.Random.Range(0, 7);
            if (rand == 0)
            {
                t = t3t0;
            }
            
            else if (rand == 1)
            {
                t = t3t1;
            }
            
            else if (rand == 2)
            {
                t = t3t2;
            }
            
            else if (rand == 3)
            {
                t = t3t3;
            }
            
            else if (rand == 4)
            {
                t = t3t4;
            }
            
            else if (rand == 5)
            {
                t = t3t5;
            }
            
            else if (rand == 6)
            {
                t = t3t6;
            }
           
        }


        prevTunnel = t;

        return t;
    }




    public virtual void SetShipIndex (int index)
    {
        playerShipIndex = index;
    }




    /// <summary>
    /// Toggles the control side, updates the label and saves the choice so Start restores it.
    /// </summary>
    public virtual void LeftRightPressed()
    {

        if(controllerLeft == true)
        {
            controllerLeft = false;
            ((SpriteText) leftRightText.GetComponent("SpriteText")).Text = "Right";
            ES2.Save(false, "controllerLeft");
        }
        else
        {
            ((SpriteText) leftRightText.GetComponent("SpriteText")).Text = "Left";
            controllerLeft = true;
            ES2.Save(true, "controllerLeft");
	    }

	}




    public virtual void Main()
    {
    }
    


    static SpawnManager()
    {
    }
}
