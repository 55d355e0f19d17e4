/*
 * Fills one tunnel segment with hazards when it starts and removes it once the player has passed.
 * Start reads the theme from the player's PlayerScript and the mode from the SpawnManager on the
 * GamePlay object. Mode 1 lays seven mines along the segment; other modes add a fading black shade
 * and one obstacle for the theme, sometimes turned 90 degrees. Update destroys the segment 35
 * units behind the player and sets PlayerScript.spawn so SpawnManager places the next one. Hazards
 * are parented to the segment so they are destroyed with it.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;



[Serializable]
public class Tunnel : MonoBehaviour
{
    public GameObject player;

    public GameObject gamePlay;

    public int obsticleNumber;

    /// <summary>
    /// Obstacle prefabs by theme: six t1 prefabs for theme 0, five t2 prefabs for theme 1, and six
    /// t3 prefabs for theme 2, where t3ob5 is reserved for the segment at z 0.
    /// </summary>
    public GameObject t1ob0;

    public GameObject t1ob1;

    public GameObject t1ob2;

    public GameObject t1ob3;

    public GameObject t1ob4;

    public GameObject t1ob5;

    public GameObject t2ob0;

    public GameObject t2ob1;

    public GameObject t2ob2;

    public GameObject t2ob3;

    public GameObject t2ob4;

    public GameObject t3ob0;

    public GameObject t3ob1;

    public GameObject t3ob2;

    public GameObject t3ob3;

    public GameObject t3ob4;

    public GameObject t3ob5;

    /// <summary>
    /// Mine prefabs for mode 1, each equally likely in GetMine.
    /// </summary>
    public GameObject mine0;

    public GameObject mine1;

    public GameObject mine2;

    /// <summary>
    /// Theme copied from PlayerScript in Start and kept for the life of this segment.
    /// </summary>
    public int currTheme;

    /// <summary>
    /// Last roll made by GetMine or GetObsticle.
    /// </summary>
    public int randomnumber;

    /// <summary>
    /// Shade created in modes other than 1; Update fades it as the player nears.
    /// </summary>
    public GameObject blackShadeObject;

    
    
    public virtual void Start()
    {

        player = GameObject.Find("Player");
        gamePlay = GameObject.Find("GamePlay");

        currTheme = ((PlayerScript) player.GetComponent("PlayerScript")).currTheme;

        if (((SpawnManager) gamePlay.GetComponent("SpawnManager")).currGameMode == 1)
        {

            // The segment at z 0, the first one Restart lays, gets no mines.
            if (transform.position.z != 0)
            {
                
                
                // Seven mines 10 units apart, from z - 30 to z + 30. For a segment at 65 they sit
                // at 35, 45 and so on up to 95.
                float mineZ = transform.position.z - 30;
                
                for (int i = 0; i < 7; i++)
                {
                    GameObject obs = GetMine();
                    GameObject obsticle =
                        (GameObject)
                        UnityEngine.Object.Instantiate(obs, obs.transform.position,
                            obs.transform.rotation);
                    
                    
                    Vector3 depthPosition = obsticle.transform.position;
					depthPosition.z = mineZ;
                    obsticle.transform.position = depthPosition;
                    
                    
                    // The integer Range excludes its top value, so x and y fall between -6 and 5.
                    int randomX = UnityEngine.Random.Range(-6, +6);
                    
                    
                    Vector3 sidePosition = obsticle.transform.position;
					sidePosition.x = randomX;
                    obsticle.transform.position = sidePosition;
                    
                    
                    int randomY = UnityEngine.Random.Range(-6, +6);
                    
                    
                    Vector3 heightPosition = obsticle.transform.position;
					heightPosition.y = randomY;
                    obsticle.transform.position = heightPosition;
                    
                    
                    // Range(0, 5) == 1 is a 1 in 5 chance to put the mine on the player's current
                    // x and y, directly in the ship's path.
                    if (UnityEngine.Random.Range(0, 5) == 1)
                    {
                        
                        
                        Vector3 alignedX = obsticle.transform.position;
						alignedX.x = player.transform.position.x;
                        obsticle.transform.position = alignedX;
                        
                        
                        Vector3 alignedY = obsticle.transform.position;
						alignedY.y = player.transform.position.y;
                        obsticle.transform.position = alignedY;
                    }
                    
                    
                    mineZ = mineZ + 10;
                    
                    
                    // Setting the parent keeps the world position, and the mine is destroyed along
                    // with the segment.
                    obsticle.transform.parent = transform;
                }
            }


            // The mines are parented before this raise, so a T2TH2 segment lifts them 5 units with
            // it.
            if (tag == "T2TH2")
            {
                Vector3 raised = transform.position;
				raised.y = transform.position.y + 5;
                transform.position = raised;
            }


        }
        

        else
        {

            // The shade sits 32 units into the segment and is parented to it, so it goes when the
            // segment is destroyed.
            blackShadeObject =
                (GameObject)
                UnityEngine.Object.Instantiate(
                    ((SpawnManager) gamePlay.GetComponent("SpawnManager")).blackShadePrefabRef,
                    new Vector3(transform.position.x, transform.position.y, transform.position.z + 32),
                    transform.rotation);
                blackShadeObject.transform.parent = transform;


            GameObject obsticle = GetObsticle();
            GameObject tempObsticle =
                (GameObject)
                UnityEngine.Object.Instantiate(obsticle, obsticle.transform.position,
                    obsticle.transform.rotation);
            
            
            Vector3 obsticlePosition = tempObsticle.transform.position;
			// The obstacle goes at z + 32.3, just past the shade, and keeps the prefab's x and y.
			obsticlePosition.z = transform.position.z + 32.3f;
            tempObsticle.transform.position = obsticlePosition;


            // The obstacle is parented only after this raise, so unlike the mines it keeps its
            // world height and is not lifted.
            if (tag == "T2TH2")
            {
                Vector3 raised = transform.position;
				raised.y = transform.position.y + 5;
                transform.position = raised;
            }


            tempObsticle.transform.parent = transform;
            // Rotation is reset to identity after parenting, so the optional turn below starts
            // from no rotation.
            tempObsticle.transform.rotation = Quaternion.identity;


            // Children named 1 and Obsticle Colliders are skipped. Every other child needs an
            // ObsticleScript, whose rotatedObject flag is cleared first.
            foreach (Transform child in tempObsticle.transform)
            {

                if (!(child.name == "1" || child.name == "Obsticle Colliders"))
                {
                    ((ObsticleScript) child.GetComponent("ObsticleScript")).rotatedObject = false;
                }

            }


            // T1O1 obstacles are never turned.
            if (tempObsticle.tag == "T1O1")
            {
                return;
            }
            
            
            
            
            // Two in three obstacles are turned 90 degrees about z, and their children are flagged
            // rotatedObject true.
            if (UnityEngine.Random.Range(0, 3) != 0)
            {
                
                foreach (Transform child in tempObsticle.transform)
                {
					if (!(child.name == "1" || child.name == "Obsticle Colliders"))
                    {
                        ((ObsticleScript) child.GetComponent("ObsticleScript")).rotatedObject = true;
                    }
                }
                
                
                tempObsticle.transform.Rotate(new Vector3(0, 0, 90));
            }

        }

	}




    public virtual void Update()
    {
        if (player)
        {
            // Once it is 35 units behind the player, the segment requests a replacement and
            // destroys itself along with its children.
            if (transform.position.z < player.transform.position.z - 35)
            {
                ((PlayerScript) player.GetComponent("PlayerScript")).spawn = true;
                UnityEngine.Object.Destroy(gameObject);
            }

            
            if (blackShadeObject != null)
            {
                // Within 90 units ahead of the player, the shade's alpha drops by speed / 1000 per
                // second; at speed 200 that is 0.2 per second.
                if ((blackShadeObject.transform.position.z - player.transform.position.z) < 90)
                {
                    
                    
                    float currAlpha = blackShadeObject.GetComponent<Renderer>().material.color.a -
                                          ((PlayerScript) player.GetComponent("PlayerScript")).speed / 1000 * Time.deltaTime;
                    
                    Color currColor = blackShadeObject.GetComponent<Renderer>().material.color;
					currColor.a = currAlpha;
                    blackShadeObject.GetComponent<Renderer>().material.color = currColor;
                    
                }
                
            }

        }
    }




    public virtual GameObject GetMine()
    {
        GameObject mine = null;


        randomnumber = UnityEngine.Random.Range(0, 3);

        if (randomnumber == 0)
        {
            mine = mine0;
        }

        else if (randomnumber == 1)
        {
            mine = mine1;
        }

        else if (randomnumber == 2)
        {
            mine = mine2;
        }

        return mine;
    }




    /// <summary>
    /// Rolls within the current theme's set; for example, (0, 6) covers t1ob0 to t1ob5 because the
    /// top value is excluded.
    /// </summary>
    public virtual GameObject GetObsticle()
    {
        GameObject obsticle = null;
        if (currTheme == 0)
        {
            randomnumber = UnityEngine.Random.Range(0, 6);

            if (randomnumber == 0)
            {
                obsticle = t1ob0;
            }

            else if (randomnumber == 1)
            {
                obsticle = t1ob1;
            }

            else if (randomnumber == 2)
            {
                obsticle = t1ob2;
            }

            else if (randomnumber == 3)
            {
                obsticle = t1ob3;
            }

            else if (randomnumber == 4)
            {
                obsticle = t1ob4;
            }

            else if (randomnumber == 5)
            {
                obsticle = t1ob5;
            }

        }
       
        else if (currTheme == 1)
        {
            randomnumber = UnityEngine.Random.Range(0, 5);

            if (randomnumber == 0)
            {
                obsticle = t2ob0;
            }

            else if (randomnumber == 1)
            {
                obsticle = t2ob1;
            }

            else if (randomnumber == 2)
            {
                obsticle = t2ob2;
            }

            else if (randomnumber == 3)
            {
                obsticle = t2ob3;
            }

            else if (randomnumber == 4)
            {
                obsticle = t2ob4;
            }

        }
        
        else if (currTheme == 2)
        {
        
            // In theme 2 the segment at z 0 always gets t3ob5; other segments draw from t3ob0 to
            // t3ob4.
            if (transform.position.z == 0)
            {
                obsticle = t3ob5;
            }
            else
            {

                randomnumber = UnityEngine.Random.Range(0, 5);

                if (randomnumber == 0)
                {
                    obsticle = t3ob0;
                }

                else if (randomnumber == 1)
                {
                    obsticle = t3ob1;
                }

                else if (randomnumber == 2)
                {
                    obsticle = t3ob2;
                }

                else if (randomnumber == 3)
                {
                    obsticle = t3ob3;
                }

                else if (randomnumber == 4)
                {
                    obsticle = t3ob4;
                }

            }

        }

        return obsticle;
    }




    public virtual void Main()
    {
    }
}
