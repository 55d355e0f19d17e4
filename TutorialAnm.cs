/*
 * Plays a timed tutorial hand motion on the control side. Start places the hand using
 * SpawnManager.controllerLeft and ScreenHeightAdjustment.deviceSize and records that spot. Once
 * startAnimating is set, Update runs a 3.7 second timeline, then hides the hand and clears the
 * flag.
 */
using System;
using UnityEngine;
using UnityScript.Lang;



[Serializable]
public class TutorialAnm : MonoBehaviour
{
    /// <summary>
    /// Nothing here sets it true; once it is set, one playback runs and Update clears it at the
    /// end.
    /// </summary>
    public bool startAnimating;

    /// <summary>
    /// Seconds since the current playback began.
    /// </summary>
    public float anmTimer;

    /// <summary>
    /// Start position recorded by Start and restored at 3.4 seconds.
    /// </summary>
    public float initialPosX;

    public float initialPosY;

    /// <summary>
    /// Places the tutorial hand at y -50 and x ±(85 + ScreenHeightAdjustment.deviceSize) on the chosen control side,
    /// then remembers that spot.
    /// </summary>
    public virtual void Start()
    {
        anmTimer = 0;
        startAnimating = false;


       int handX = 85;
        Vector3 localPosition = transform.position;
        
        localPosition.y = -50;
        transform.position = localPosition;
        handX += ScreenHeightAdjustment.deviceSize;


        if (SpawnManager.controllerLeft == false)
        {
            Vector3 rightPosition = transform.position;
			rightPosition.x = handX;
            transform.position = rightPosition;
        }
        else
        {
            Vector3 leftPosition = transform.position;

			leftPosition.x = -handX;
            transform.position = leftPosition;
        }
        
        
        initialPosX = transform.position.x;
        initialPosY = transform.position.y;
	}




    public virtual void Update()
    {
        if (startAnimating)
        {
            // Timeline at 70 units per second: from 0 to 0.6 s left about 42, from 0.6 to 1.7 s
            // right about 77, from 1.7 to 2.2 s left and down about 35 each, and from 2.2 to 3.2 s
            // up about 70, ending about 35 above the start. From 3.2 to 3.4 s it holds, at 3.4 s
            // it snaps back, and at 3.7 s it is hidden.
            anmTimer += Time.deltaTime;
            // Hiding sets y to -5000, and the timer is reset so a new start replays from zero.
            if (anmTimer >= 3.7f)
            {
                startAnimating = false;
                anmTimer = 0;
                Vector3 hidden = transform.position;
				hidden.y = -5000;
                transform.position = hidden;
            }
            else
            {

                // Phases are tested from latest to earliest, so each frame applies only the
                // current one.
                if (anmTimer >= 3.4f)
                {
                    Vector3 resetX = transform.position;
					resetX.x = initialPosX;
                    transform.position = resetX;
                    
                    
                    Vector3 resetY = transform.position;
					resetY.y = initialPosY;
                    transform.position = resetY;

                }
                else if (anmTimer < 3.2f)
                {

                        if (anmTimer >= 2.2f)
                        {
                            
                            Vector3 moveUp = transform.position;
							moveUp.y = transform.position.y + 70 * Time.deltaTime;
                            transform.position = moveUp;

                        }
                        else
                        {

                            if (anmTimer >= 1.7f)
                            {
                                
                                Vector3 moveLeft = transform.position;
								moveLeft.x = transform.position.x - 70 * Time.deltaTime;
                                transform.position = moveLeft;



                                
                                Vector3 moveDown = transform.position;
								moveDown.y = transform.position.y - 70 * Time.deltaTime;
                                transform.position = moveDown;
                                
                            }
                            else
                            {
                                
                                
                                if (anmTimer >= 0.6f)
                                {
                                    
                                    Vector3 moveRight = transform.position;
									moveRight.x = transform.position.x + 70 * Time.deltaTime;
                                    transform.position = moveRight;

                                    
                                }
                                else
                                {


                                    if (anmTimer >= 0)
                                    {
                                        Vector3 moveBack = transform.position;
										moveBack.x = transform.position.x - 70 * Time.deltaTime;
                                        transform.position = moveBack;
                                    }
                                }
                            }
                        }
                }
            }
            
            
        }

	}




    public virtual void Main()
    {
    }
}
