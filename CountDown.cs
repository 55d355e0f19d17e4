using System;
using UnityEngine;



[Serializable]
public class CountDown : MonoBehaviour
{
    /// <summary>
    /// Set again when the main menu is reached, so the tutorial hand shows on the next run.
    /// </summary>
    [NonSerialized]
    public static bool help = true;

    public AudioSource GameMusic;

    public TutorialAnm tutorialHand;

    
    
    public virtual void ReStart()
    {
        if (SpawnManager.music)
        {
            ((SpawnManager) GameObject.Find("GamePlay").GetComponent("SpawnManager")).MenuMusic.Stop();
            GameMusic.Play();
        }

        if (help)
        {
            tutorialHand.startAnimating = true;
            help = false;
        }
    }
}
