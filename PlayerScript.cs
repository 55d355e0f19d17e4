using System;
using UnityEngine;



[Serializable]
public class PlayerScript : MonoBehaviour
{
    public int currTheme;

    /// <summary>
    /// Raised by a Tunnel that falls behind; SpawnManager then adds one and clears it.
    /// </summary>
    public bool spawn;

    public float speed = 60.0f;

    public GameObject[] ships;

    public GameObject joyStick;

    
    
    /// <summary>
    /// Flies along +z; the score is the whole distance flown.
    /// </summary>
    public virtual void Update()
    {
        Vector3 vector = transform.position;
        vector.z = vector.z + speed * Time.deltaTime;
        transform.position = vector;
        SpawnManager.currScoreInt = (int) transform.position.z;
    }



    public virtual void SetShip(int index)
    {
        for (int i = 0; i < ships.Length; i++)
        {
            ships[i].SetActive(i == index);
        }
    }



    /// <summary>
    /// Puts the joystick on the side SpawnManager.controllerLeft names, negative x being left.
    /// </summary>
    public virtual void SetJoyStick()
    {
        Vector3 vector = joyStick.transform.position;
        vector.x = Math.Abs(vector.x);
        if (SpawnManager.controllerLeft)
        {
            vector.x = -vector.x;
        }
        joyStick.transform.position = vector;
    }



    public virtual void Restart()
    {
        spawn = false;
    }



    /// <summary>
    /// Any hit (obstacle or mine) ends the run and brings in the game over menu.
    /// </summary>
    public virtual void OnCollisionEnter(Collision collision)
    {
        SpawnManager spawnManager = (SpawnManager) GameObject.Find("GamePlay").GetComponent("SpawnManager");
        spawnManager.gameOver = true;
        SpawnManager.currMenuMode = 2;
        gameObject.active = false;

        if (SpawnManager.music)
        {
            ((CountDown) GetComponent("CountDown")).GameMusic.Stop();
            spawnManager.MenuMusic.Play();
        }

        spawnManager.gamePlayMenu.BringIn("GameOverMenu");
        spawnManager.SetHighScores();
    }
}
