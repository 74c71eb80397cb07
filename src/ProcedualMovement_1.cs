/*
 * Each enabled Update bumps iterations, moves this object by up to one unit randomly on each axis,
 * spawns a copy of SelfToClone there and disables itself; Awake arms this only when iterations
 * starts at zero.
 */
using UnityEngine;

public class ProcedualMovement_1 : MonoBehaviour
{

	public GameObject SelfToClone;
	public int iterations;
	public bool interate;

	public int maxIterations = 999;

	void Start ()
	{
	}

	void Awake ()
	{
		if (iterations == 0) {
			interate = true;
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (interate == true) {
			if (iterations < maxIterations) {
				iterations++;
				GameObject go = SelfToClone;

				Vector3 newPos = transform.position = transform.position + new Vector3 (
					Random.Range (-1.0f, 1.0f),
					Random.Range (-1.0f, 1.0f),
					Random.Range (-1.0f, 1.0f));

				Instantiate (go, newPos, transform.rotation);
				this.enabled = false;
			} else {
				this.enabled = false;
			}
		}
	}
}
