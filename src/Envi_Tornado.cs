/*
 * Moves forward 3 units per second along its local z axis and flings each rigidbody entering its
 * trigger upward with random spin, first breaking building pieces.
 */
using UnityEngine;

public class Envi_Tornado : MonoBehaviour {

	void Start () {
	
	}

	void Update () {
		transform.Translate(new Vector3(0,0,3) * Time.deltaTime);
	}

	void OnTriggerEnter (Collider col) {
		Rigidbody colrb = col.attachedRigidbody;
		if (colrb != null)
		{
			if (col.CompareTag ("BBreakPiece")) {
				col.GetComponent<Envi_BreakBuildingPiece> ().BreakPiece ();
			}
			// Integer ranges exclude the upper bound, so upward speed is 18 to 24.
			colrb.velocity = new Vector3 (Random.Range (-10, 10), Random.Range (18, 25), Random.Range (-10, 10));
			colrb.angularVelocity = new Vector3 (Random.Range (-10, 10), Random.Range (-10, 10), Random.Range (-10, 10));
		}
	}
}
