using UnityEngine;

/// <summary>
/// Shows a banner, an interstitial and a looping image "video" ad. The video's frames are listed in
/// a text file that SetShowAdds downloads, and showAdds false blocks every show call here.
/// </summary>
public class jAddsReader : MonoBehaviour 
{
    public bool showAdds = true;
    //adds



    WWW wwtext;
    bool gotText = false;
    string GAMELINKURL;
    private string MyGameName = "TunnelTrouble3D";
    public GameObject jAddsMenu;
    public GameObject MovieTextureObject;
    public bool PlayingVideo = false;
    public int numberOfFrames;//THIS IS SET BY THE TXT FILE
    //readimages
    public Texture[] images;
    public string[] urls;
    public WWW[] wwwList;
    private int currentFrame;
    private float frameTimer;//time on the current frame, up to totalTimeFrame
    private float totalTimeFrame;//set in the txt file
    private float  lastSeenAddTimer;
    private bool readyToPlay = false;

    

/// <summary>
/// The flags are reset so that Update parses the newly downloaded file. initAdds runs after 1.5 s
/// and the first banner after 3 s, so the banner is requested after the start call.
/// </summary>
public void SetShowAdds(bool purchased)
  {
      if (purchased)
      {
          showAdds = false;
      }
      else
      {
          showAdds = true;
      }

      if (showAdds)
      {
          readyToPlay = false;
          PlayingVideo = false;
          gotText = false;

          //FIRST ADS BIT
          wwtext = new WWW("http://norrelia.com/glownight/GlowNightAdds.txt");
          
          Invoke("initAdds", 1.5f);
          Invoke("StartAdds", 3.0f);

      }
  }
    
    
    void initAdds()
    {
        HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
    }

    void StartAdds()
    {
        PlayBanner();
    }
    public void EnteringBuyShips()
    {
        HideBanner();
    }
    public void ExitBuyShips()
    {
        PlayBanner();
    }
    public void EnteringGamePlayMenu()
    {
        HideBanner();
    }
    public void EnteringGameOverMenu()
    {
        // An interstitial plays at most once per 45 s of game time. The timer restarts here,
        // before the 2 s delay, and counts from 0 when this object is created.
        if (lastSeenAddTimer >= 45)
        {
            lastSeenAddTimer = 0;
            //delay show the inter ad
            Invoke("PlayInterAdd", 2f);
        }
        
        PlayBanner();
    }

    public void PlayInterAdd()
    {
        // showAdds is read when the delayed call runs, so a purchase made during the 2 s delay
        // cancels the interstitial.
        if (showAdds == true)
        {
            HZInterstitialAd.show("default");
        }
        
    }

    public void PlayBanner()
    {
        if (showAdds == true)
        {
            HZBannerAd.show(HZBannerAd.POSITION_TOP);
        }
    }
    public void HideBanner()
    {
        HZBannerAd.hide();
    }

    public void PlayVideoAddGlowNight()
    {
        if (readyToPlay)
        {
            if (showAdds == true)
            {
                PlayingVideo = true;
                jAddsMenu.SetActive(true);
            }
        }
        
    }
    private void StopVideoAdd()
    {
        PlayingVideo = false;
        jAddsMenu.SetActive(false);
    }


    //when user clicks buy
    public void StopAllAdds()
    {
        showAdds = false;
        StopVideoAdd();
        HZBannerAd.hide();
    }

	void Update() 
    {
        //inter timer increase until this var is 45 - this is the max time between showing full screen ads.
        lastSeenAddTimer += Time.deltaTime;

        //have retrieved the url of the .txt with links
        if (gotText && showAdds)
        {
            // Downloads are polled only while no video plays. Once readyToPlay is true it stays
            // true until SetShowAdds runs again.
            bool allDone = true;

            if (numberOfFrames > 0)
            {
                for (int i = 0; i < numberOfFrames; i++)
                {
                    if (PlayingVideo == false)
                    {
                        if (wwwList[i].isDone == false)
                        {
                            allDone = false;
                        }
                    }
                }

                if (readyToPlay == false)
                {
                    if (allDone)
                    {
                        for (int i = 0; i < numberOfFrames; i++)//copy from wwwlist to images list
                        {
                            images[i] = wwwList[i].texture;
                        }
                        readyToPlay = true;
                    }
                }
            }



            //we think video is playing
            if (PlayingVideo)
            {
                if (jAddsMenu.activeSelf == true)
                {
                    //video timer
                    frameTimer += Time.deltaTime;

                    // With totalTimeFrame 0.5 and 3 frames, the loop lasts 1.5 s. The first image
                    // drawn is images[1], because the index moves before drawing.
                    if (frameTimer >= totalTimeFrame)
                    {
                        currentFrame++;

                        if (currentFrame >= numberOfFrames)
                        {
                            currentFrame = 0;
                        }
                        frameTimer = 0;
                        MovieTextureObject.GetComponent<Renderer>().material.mainTexture = images[currentFrame];
                    }
                }
            }

            

            
        }

        //if we have retrieved the url of the .txt with links and parameters.
        if (showAdds && wwtext != null && wwtext.error == null && wwtext.isDone && !gotText )
        {
            // This is set before parsing, so a file that fails the checks below is not parsed
            // again until SetShowAdds. A failed download leaves it false, and then no frames are
            // ever fetched.
            gotText = true;

            
            
            //use the information in the txt file
            string[] myLines = wwtext.text.Split("\n" [0]);
            

            //select a random line & split by *
            int myLine = Random.Range(0,myLines.Length - 1);
            myLine = 2; //always select line 3
            // A file with fewer than three lines leaves the ad with no frames.
            if (myLine >= myLines.Length)
            {
                numberOfFrames = 0;
                return;
            }
            string[] myParms = myLines[myLine].Split("*" [0]);

            //there is a chance this ones ur own game
            if (myParms[0] == MyGameName)
            {
                //go next line
                 myLine++;
                 //overflow flip to first
                 if (myLine >= myLines.Length){
                    // When your own game is on the last line, this wraps to the first line.
                    myLine = 0;
                 }
                 myParms = myLines[myLine].Split("*" [0]);
            }

            // The fields are: 0 game name, 1 image base URL, 2 frame count, 3 seconds per frame, 4
            // store link.
            if (myParms.Length < 5)
            {
                numberOfFrames = 0;
                return;
            }


            // An unparsable value leaves totalTimeFrame at 0, so the frame changes on every
            // Update.
            float.TryParse(myParms[3],out totalTimeFrame);//4 is time
            GAMELINKURL = myParms[4];//5 is google play link
            Debug.Log(GAMELINKURL);

            // A negative or unparsable count gives empty arrays and starts no downloads.
            if (!int.TryParse(myParms[2],out numberOfFrames) || numberOfFrames < 0)
            {
                numberOfFrames = 0;
            }
            Debug.Log(numberOfFrames);

            images = new Texture[numberOfFrames];
            urls = new string[numberOfFrames];
            wwwList = new WWW[numberOfFrames];

            for (int i = 0;i < numberOfFrames;i++){
                // A base of "ad" with 3 frames requests "ad0.png", "ad1.png" and "ad2.png".
                urls[i] = myParms[1] + i + ".png";
                wwwList[i] = new WWW(urls[i]); 
            

           }
    

        }
    }

    public void YesPressed()
    {
        StopVideoAdd();
        // GAMELINKURL is null until a line has been parsed.
        Application.OpenURL(GAMELINKURL);
    }
    public void NoPressed()
    {
        StopVideoAdd();
        Debug.Log("NO");
    }


}
