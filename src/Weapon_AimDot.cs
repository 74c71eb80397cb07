/*
 * Each frame, places an aim dot where a ray from raycastTrans hits the mask within 220 units and
 * grows it with distance, or parks it at a fixed local spot when nothing is hit.
 */
using UnityEngine;

public class Weapon_AimDot : MonoBehaviour {

	public Transform raycastTrans;
	public LayerMask mask;

	public GameObject dot;

	public bool isOnAimDot = true;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		AimDot ();

	}




	void AimDot(){


			RaycastHit hitInfoDot;
			if(Physics.Raycast (raycastTrans.position, raycastTrans.forward, out hitInfoDot, 220, mask)){
				if(hitInfoDot.collider != null){
					dot.transform.position = hitInfoDot.point;

				// The scale grows linearly with hit distance, so a hit at 90 units gives 0.05 +
				// 0.5 = 0.55 on each axis.
				dot.transform.localScale = new Vector3 (0.05f + hitInfoDot.distance / 180, 0.05f + hitInfoDot.distance / 180, 0.05f + hitInfoDot.distance / 180);
				}

			}
			else{

				dot.transform.localScale = new Vector3 (0.7f, 0.7f, 0.7f);
				// This is a local position, so on a miss the dot sits 100 units along its parent's
				// z axis.
				dot.transform.localPosition = new Vector3 (0, 0, 100);
			}

	}
}
