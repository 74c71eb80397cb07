/*
 * While isON is true, this object's local position is reset to its start value and its local
 * rotation to zero, once per second.
 */
using UnityEngine;

public class Player_AnimMeshSlideCorrection : MonoBehaviour {

	Vector3 RelSrtPos;
	public bool isON = true;

	void Start () {
		RelSrtPos = transform.localPosition;
		InvokeRepeating ("CorrectPosition", 0, 1);
	}
	
 
	void Update () {
	
	}


	void CorrectPosition(){
		if (isON) {
			transform.localPosition = RelSrtPos;
			transform.localEulerAngles = new Vector3(0,0,0);
		}
	}
}
