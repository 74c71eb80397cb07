/*
 * Spawns 500 particle objects as children around the main camera, or around this object when there
 * is no main camera. It then slowly raises the whole group and snaps it back to (0, -50, 0) every
 * 300 seconds.
 */
using UnityEngine;

public class Envi_RelMotionParticles : MonoBehaviour {

	public GameObject particlePrefab;

	private int maxNumOfParticles = 500;
	private int numOfParticles = 0;
	private int randPosRangeMin = 10;
	private int randPosRangeMax = -10;

	private GameObject[] particles;

	void Start () {
		if (!this.enabled) return;
		// Each pass spawns one particle in either branch, so the loop ends after exactly 500
		// spawns.
		while (numOfParticles < maxNumOfParticles) {
			if (Camera.main != null) {
				GameObject particle = (GameObject)Instantiate (particlePrefab, Camera.main.transform.position + new Vector3 (Random.Range (randPosRangeMin, randPosRangeMax), Random.Range (randPosRangeMin, randPosRangeMax), Random.Range (randPosRangeMin, randPosRangeMax)), transform.rotation);
				// Parenting lets the particles move with this object in Update and
				// AdjustParticles.
				particle.transform.parent = this.transform;
				particle.transform.LookAt (Camera.main.transform.position);
				numOfParticles++;
			}
			else {
				GameObject particle = (GameObject)Instantiate (particlePrefab, transform.position + new Vector3 (Random.Range (randPosRangeMin, randPosRangeMax), Random.Range (randPosRangeMin, randPosRangeMax), Random.Range (randPosRangeMin, randPosRangeMax)), transform.rotation);
				particle.transform.parent = this.transform;
				numOfParticles++;
			}
		}
		particles = GameObject.FindGameObjectsWithTag ("RelMoParticle");
		InvokeRepeating ("AdjustParticles", 300, 300);
	}

	void Update () {
		// At 0.1 units per second the group climbs 30 units in each 300-second interval before
		// AdjustParticles resets it.
		transform.position += new Vector3 (0f, 0.1f, 0f) * Time.deltaTime;
	}

	void AdjustParticles () {
		transform.position = new Vector3 (0f, -50f, 0f);
	}

}
