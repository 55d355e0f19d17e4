/*
 * Keeps this object level with its target along z, leaving x and y unchanged.
 */
using System;
using UnityEngine;
using UnityScript.Lang;



[Serializable]
public class TunnelCollider : MonoBehaviour
{
    public Transform target;

    
    
    public virtual void Update()
    {
        // Nothing moves while target is unset or destroyed.
        if (target)
        {
            Vector3 vector = transform.position;

			vector.z = target.position.z;
            transform.position = vector;
        }
	}




    public virtual void Main()
    {
    }
}
