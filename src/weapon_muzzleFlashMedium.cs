/*
 * Picks one random muzzle flash variant on spawn, enlarges it, spins it a random angle of up to
 * 200 degrees either way about local Z, and shows it. It also turns the sprite flash toward the
 * main camera and destroys the whole object after 0.04 s.
 */
using UnityEngine;

public class weapon_muzzleFlashMedium : MonoBehaviour 
{
	public GameObject[] muzzleFlashes;
	public GameObject spriteFlash;
	
	void Awake()
	{
		float scaleModifier = Random.Range (0.4f, 0.6f);
		float angle = Random.Range (-200f, 200f);
		int rand = Random.Range (0, muzzleFlashes.Length);
	
		// Adds to the existing scale, so a variant at scale 1 ends between 1.4 and 1.6.
		muzzleFlashes [rand].transform.localScale += new Vector3 (scaleModifier, scaleModifier, scaleModifier);
		muzzleFlashes [rand].transform.localEulerAngles += new Vector3 (0, 0, angle);
		muzzleFlashes [rand].SetActive (true);
	
		if (Camera.main != null) {
			spriteFlash.transform.LookAt (Camera.main.transform.position, Vector3.up);
		}
	
	
		Destroy (gameObject, 0.04f);
	}
}
