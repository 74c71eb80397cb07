/*
 * Keeps a particle around the main camera: after caching the camera at 0.5 s, every 0.8 to 1.2 s
 * it faces the camera and, when 25 or more units away, jumps to a random nearby spot.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Envi_RelMotionParticle : MonoBehaviour {

	public Camera cam;

	void Start () {
	
	}

	void Awake () {
		InvokeRepeating ("AdjustParticle", 1f, Random.Range(0.8f, 1.2f));
		Invoke ("SetCam", 0.5f);
	}

	void Update () {
	
	}

	public void SetCam () {
		cam = Camera.main;
	}

	void AdjustParticle () {
		if (cam == null) return;
		transform.LookAt (cam.transform.position);
		if (Vector3.Distance (transform.position, cam.transform.position) < 25f) return;
		transform.position = cam.transform.position + new Vector3 (Random.Range (-25, 25), Random.Range (-20, 20), Random.Range (-25, 25));
		// A negative height gets a lift of at least its own depth, so the particle ends at or
		// above zero.
		if (transform.position.y < 0)
			transform.position += new Vector3 (0f, Random.Range (-transform.position.y, 25), 0f);
	}
}
