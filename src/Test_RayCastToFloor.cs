/*
 * On waking, casts a ray straight down from this object and puts cubeFinish where it lands, scaled
 * and turned at random. On a hit the marker faces along the surface normal and becomes a child of
 * the hit object. On a miss it sits maxRayDist below. Afterwards the LineRenderer component and
 * the cubeStart object are destroyed.
 */
using UnityEngine;

public class Test_RayCastToFloor : MonoBehaviour {

	public LineRenderer lr;
	public GameObject cubeStart;
	public GameObject cubeFinish;
	private float maxRayDist = 500;
	private float scaleFactor = 1.5f;

	// Use this for initialization
	void Awake () {

		RaycastHit hit;
		if (Physics.Raycast(transform.position, -transform.up, out hit, maxRayDist)) {
			lr.SetPosition(0, transform.position);
			lr.SetPosition(1, hit.point);
			cubeFinish.transform.position = hit.point;
			cubeFinish.transform.localEulerAngles +=  new Vector3(0, Random.Range(-360,360), 0);
			cubeFinish.transform.rotation = Quaternion.LookRotation(hit.normal);
			// Only x and y grow by scaleFactor, because after LookRotation the local z runs along
			// the surface normal and sets the marker's thickness.
			cubeFinish.transform.localScale = new Vector3(cubeFinish.transform.localScale.x * scaleFactor, cubeFinish.transform.localScale.y * scaleFactor, cubeFinish.transform.localScale.z);
			cubeFinish.transform.localScale = cubeFinish.transform.localScale * Random.Range(0.8f,1.4f);
			cubeFinish.transform.parent = hit.transform;

		} else {
			lr.SetPosition(0, transform.position);
			lr.SetPosition(1, transform.position+ -transform.up * maxRayDist);
			cubeFinish.transform.position = transform.position+ -transform.up * maxRayDist;
			cubeFinish.transform.localScale = new Vector3(cubeFinish.transform.localScale.x * scaleFactor, cubeFinish.transform.localScale.y * scaleFactor, cubeFinish.transform.localScale.z);
			cubeFinish.transform.localScale = cubeFinish.transform.localScale * Random.Range(0.8f,1.4f);
			cubeFinish.transform.localEulerAngles +=  new Vector3(0, Random.Range(-360,360), 0);
		}

		TurnOffLR();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void TurnOffLR () {

		Destroy(lr);
		Destroy(cubeStart);
	}
}
