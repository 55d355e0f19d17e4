using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;



[Serializable]
public class ScreenHeightAdjustment : MonoBehaviour
{
    [NonSerialized]
    public static int deviceSize;


    public virtual void Start ()
    {
        //3 == ipad
      
        deviceSize = 1;
        // Screen height in inches; 5 or more counts as a large device (2), an iPad model overrides
        // to 3, otherwise 1. A dpi of 0 means the size is unknown, so it stays 1.
        float heightInInches = (float) Screen.height / Screen.dpi;
        if (Screen.dpi > 0f && heightInInches >= 5.0f)
        {
            deviceSize = 2;
	    }
        if(SystemInfo.deviceModel.Contains("iPad"))
        {
            deviceSize = 3;
        }
    }
    

    public virtual void Update()
    {
    }


    public virtual void Main()
    {
    }
}
