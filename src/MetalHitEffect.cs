/*
 * A hit flash: the light turns off after 0.05 s, and the object is destroyed after 2 s.
 */
using UnityEngine;

public class MetalHitEffect : MonoBehaviour {
	
	public Light light;
	
	void Awake () 
	{	
		Invoke ("LightOff", 0.05f);
		Destroy (gameObject, 2);
	}
	
	void LightOff ()
	{	
		light.enabled = false;
	}
}
