/*
 * Animates a skinned mesh's blend shapes every frame: shape 3 falls from 100 to 0 in ten frames,
 * while shapes 0–2 each bounce between about 0 and 100 at their own random speed, and the object
 * spins one degree about z per frame.
 */
using UnityEngine;

public class RocketTrailTest : MonoBehaviour
{
	public SkinnedMeshRenderer smr;
	private float val0 = 0f;
	private float val1 = 0f;
	private float val2 = 0f;
	private float val3 = 100f;
	
	private bool val0GoingUp = true;
	private bool val1GoingUp = true;
	private bool val2GoingUp = true;
	
	/// <summary>
	/// Per-frame step sizes, re-rolled in Awake and at every turnaround to between 14 and 20.
	/// </summary>
	private float val0BlendRate = 3f;
	private float val1BlendRate = 3f;
	private float val2BlendRate = 3f;
	
	private float randBlendRateMin = 14f;
	private float randBlendRateMax = 20f;
	
	void Awake ()
	{
		val0BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
		val1BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
		val2BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
	}

	// Update is called once per frame
	void Update ()
	{	
		transform.Rotate (0, 0, 1);
		
		if (val3 > 0) {
			val3 -= 10f;
			smr.SetBlendShapeWeight (3, val3);
		}
		
		// The step is applied before the bound is checked, so a value can pass 100 or 0 by up to
		// one step; from 90 with a step of 17 it reaches 107, and only the next frame flips
		// direction and picks a new step.
		if (val0GoingUp == true) {
			if (val0 < 100) {
				val0 += val0BlendRate;
			} else {
				val0GoingUp = false;
				val0BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		} else {
			if (val0 > 0) {
				val0 -= val0BlendRate;
			} else {
				val0GoingUp = true;
				val0BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		}
		
		//val1
		if (val1GoingUp == true) {
			if (val1 < 100) {
				val1 += val1BlendRate;
			} else {
				val1GoingUp = false;
				val1BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		} else {
			if (val1 > 0) {
				val1 -= val1BlendRate;
			} else {
				val1GoingUp = true;
				val1BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		}
		
		//val2		
		if (val2GoingUp == true) {
			if (val2 < 100) {
				val2 += val2BlendRate;
			} else {
				val2GoingUp = false;
				val2BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		} else {
			if (val2 > 0) {
				val2 -= val2BlendRate;
			} else {
				val2GoingUp = true;
				val2BlendRate = Random.Range (randBlendRateMin, randBlendRateMax);
			}
		}
		
		smr.SetBlendShapeWeight (0, val0);
		smr.SetBlendShapeWeight (1, val1);
		smr.SetBlendShapeWeight (2, val2);
	}
}
