/*
 * Each frame, casts a ray straight ahead from this object and sets the end of a line renderer to
 * the hit distance, or to 120 units when nothing on the mask is hit.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WeaponLaserSight : NetworkBehaviour {


	public LineRenderer lr;
	public LayerMask mask;
	float LaserMaxDistance = 120f;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {


		LaserOn();

	}



	void LaserOn(){

		RaycastHit hitInfo;
		// Only layers in mask can stop the beam, and the cast stops at LaserMaxDistance, so
		// nothing past 120 units is ever detected.
		if(Physics.Raycast (transform.position, transform.forward, out hitInfo, LaserMaxDistance, mask)){
			if(hitInfo.collider != null){
				lr.SetPosition (1, new Vector3 (0, 0, (hitInfo.distance)));
			}
		}
		else{
			// On a miss the beam is drawn at full length rather than left where the last hit put
			// it.
			lr.SetPosition (1, new Vector3 (0, 0, LaserMaxDistance));
		}

	}
        
    void UNetVersion()
    {

    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVar = false;
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
} 
