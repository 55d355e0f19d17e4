using System;
using UnityEngine;



[Serializable]
public class ObsticleScript : MonoBehaviour
{
    /// <summary>
    /// Set by Tunnel when the obstacle it belongs to is turned 90 degrees.
    /// </summary>
    public bool rotatedObject;
}
