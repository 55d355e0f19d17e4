/*
 * Drives the light's intensity along a 20-second cosine cycle between 0.3 and -0.7.
 */
using UnityEngine;

public class Sun : MonoBehaviour {
	
	float duration = 20.0f;
	
	void Update()
	{
		float t = Time.time/ duration * 2.0f * Mathf.PI;		
		float intensity = Mathf.Cos(t)*0.5f-0.2f;
		GetComponent<Light> ().intensity = intensity;
				
	}
}
