/*
 * Keeps a drifting sky of clouds. This object acts as a mover that slides along its local z axis,
 * and every cloud is parented to it so the clouds drift with it. Start finds the scene light,
 * fills the sky with an initial cluster and schedules three repeating jobs: a new cloud every 8 s,
 * a mover reset check every 20 s and a far-cloud cleanup every 10 s. Each cloud gets a random
 * prefab, size and flip, plus one or two light-ray children that take the light's rotation. A
 * reset moves the mover back to the origin without moving the clouds in the world.
 */
using UnityEngine;
using UnityEngine.Networking;


public class Environment_CloudSystem2 : NetworkBehaviour {
	public GameObject[] clouds_Prefab;
	public GameObject[] cloudLightRays;

	private Transform SunDirection;

	/// <summary>
	/// Units per second the mover travels; from z 0 it passes 300 after about 43 s, so the 20 s
	/// check resets it at about 60 s, near z 420.
	/// </summary>
	int cloudMoverSpeed = 7;
	// Use this for initialization
	void Start () {
		if (GameObject.Find ("Directional Light") != null) {
			SunDirection = GameObject.Find ("Directional Light").transform;
		} else {
			Debug.LogError ("no sun found by name of directional light");
		}
		// These jobs are looked up by method name string, so renaming any of those methods stops
		// it from being scheduled.
		InvokeRepeating ("CheckCloudMoverPos", 20f, 20f);
		InvokeRepeating ("SpawnClound", 8f, 8f);
		InvokeRepeating ("CheckEachCloudDist", 10f, 10f);

		SpawnClusterOfCloudsForRoundStart ();
	}

	// Update is called once per frame
	void Update () {
		transform.Translate (0, 0, cloudMoverSpeed * Time.deltaTime);
	}

	void SpawnClound(){
		GameObject cloud = (GameObject)Instantiate (clouds_Prefab [Random.Range (0, clouds_Prefab.Length)], 
			new Vector3 (Random.Range(-500, 500), Random.Range(50, 80), Random.Range(-500, -500)), 
			transform.rotation);

		// The int overload gives whole sizes from 1 to 5, and the same value scales the ray
		// offsets below.
		float random_Size = Random.Range (1, 6);
		cloud.transform.localScale = new Vector3 (random_Size, random_Size, random_Size);

		// Each value is 0 or 1, so each 180-degree flip happens half the time.
		int flipWhatAxisNum_1 = Random.Range (0, 2);
		int flipWhatAxisNum_2 = Random.Range (0, 2);
		if (flipWhatAxisNum_1 == 0) {
			cloud.transform.localEulerAngles += new Vector3(180,0,0);
		}
		if (flipWhatAxisNum_2 == 0) {
			cloud.transform.localEulerAngles += new Vector3(0,180,0);
		}

		// The int overload gives one or two ray objects per cloud.
		int raysNumber = Random.Range(1, 3);
		for (int i = 0; i < raysNumber; i++) {
			GameObject cloudRays = (GameObject)Instantiate (cloudLightRays [Random.Range (0, cloudLightRays.Length)], cloud.transform.position, SunDirection.rotation);
			// Spreads rays within plus or minus size on x and three times size on z; for size 4
			// that is ±4 and ±12.
			cloudRays.transform.position = cloudRays.transform.position + new Vector3 (
				Random.Range (-1f * random_Size, 1f * random_Size), 
				0, 
				Random.Range (-3f * random_Size, 3f * random_Size)
			);
			float randomRaysSize = Random.Range (1f, 3.2f);
			cloudRays.transform.localScale = new Vector3 (randomRaysSize, randomRaysSize, randomRaysSize);
			cloudRays.transform.parent = cloud.transform;
		}

		// Parented last so the cloud rides the translation applied to the mover in Update.
		cloud.transform.parent = transform;
	}
	void CheckCloudMoverPos(){
		if (transform.position.z > 300) {
			ResetCloudMoverPos ();
		}
	}
	void ResetCloudMoverPos(){
		// Detaching first keeps each cloud's world position while the mover jumps back to the
		// origin; reattaching afterwards lets the clouds keep drifting.
		Environment_Cloud2[] clouds = FindObjectsOfType<Environment_Cloud2> ();
		foreach (Environment_Cloud2 cloud in clouds) {
			cloud.gameObject.transform.parent = null;
		}

		transform.position = new Vector3 (0, 0, 0);
		foreach (Environment_Cloud2 cloud in clouds) {
			cloud.gameObject.transform.parent = transform;
		}
	}

	void CheckEachCloudDist(){
		int numOfClouds = 0;
		Environment_Cloud2[] clouds = FindObjectsOfType<Environment_Cloud2> ();
		foreach (Environment_Cloud2 cloud in clouds) {
			numOfClouds++;
			// Clouds carried past world z 500 are removed.
			if (cloud.transform.position.z > 500) {
				Destroy (cloud.gameObject);
			}
		}
	}

	void SpawnClusterOfCloudsForRoundStart(){
		for (int i = 0; i < 30; i++) {
			// Unlike the timed spawn, z spans -500 to 500, so these 30 clouds cover the whole sky
			// at round start.
			GameObject cloud = (GameObject)Instantiate (clouds_Prefab [Random.Range (0, clouds_Prefab.Length)], 
				new Vector3 (Random.Range(-500, 500), Random.Range(50, 80), Random.Range(-500, 500)), 
				transform.rotation);

			float random_Size = Random.Range (1, 6);
			cloud.transform.localScale = new Vector3 (random_Size, random_Size, random_Size);

			int flipWhatAxisNum_1 = Random.Range (0, 2);
			int flipWhatAxisNum_2 = Random.Range (0, 2);
			if (flipWhatAxisNum_1 == 0) {
				cloud.transform.localEulerAngles += new Vector3(180,0,0);
			}
			if (flipWhatAxisNum_2 == 0) {
				cloud.transform.localEulerAngles += new Vector3(0,180,0);
			}

			int raysNumber = Random.Range(1, 3);
			for (int j = 0; j < raysNumber; j++) {
				GameObject cloudRays = (GameObject)Instantiate (cloudLightRays [Random.Range (0, cloudLightRays.Length)], cloud.transform.position, SunDirection.rotation);
				cloudRays.transform.position = cloudRays.transform.position + new Vector3 (
					Random.Range (-1f * random_Size, 1f * random_Size), 
					0, 
					Random.Range (-3f * random_Size, 3f * random_Size)
				);
				float randomRaysSize = Random.Range (1f, 3.2f);
				cloudRays.transform.localScale = new Vector3 (randomRaysSize, randomRaysSize, randomRaysSize);
				cloudRays.transform.parent = cloud.transform;
			}

			cloud.transform.parent = transform;
		}
	}

	[Command]
	void CmdSpawnCloud(){
		GameObject cloud = (GameObject)Instantiate (clouds_Prefab [Random.Range (0, clouds_Prefab.Length)], 
			new Vector3 (0, 50, 0), 
			transform.rotation);
		// Only the server can spawn networked objects, which is why this runs as a Command.
		NetworkServer.Spawn (cloud);
	}
}
