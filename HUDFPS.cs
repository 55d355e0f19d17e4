using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public GameObject fpss;

	public float updateInterval = 0.5f;
	private float accum = 0; // FPS accumulated over the interval
	private int frames = 0; // Frames drawn over the interval
	private float timeleft; // Left time for current interval

	void Start()
	{
		timeleft = updateInterval;  
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds this frame's rate, scaled by time scale; e.g. 30 frames at 60 FPS give accum 1800
		// and an average of 60.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - start new interval
		if( timeleft <= 0.0 )
		{
			// two fractional digits (f2 format)
			float fps = accum/frames;
			string format = string.Format("{0:F2} FPS",fps);
			fpss.GetComponent<SpriteText>().Text = format;

			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
