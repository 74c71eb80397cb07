/*
 * Networked parachute item: Start tunes the drag of its jointed rigidbodies, OpenChute swaps the
 * packed model for the open canopy once, and from then on Update unfolds the canopy's blend shape
 * until its weight reaches zero.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Item_Parachute : NetworkBehaviour {

	public GameObject[] StrapsToHingeToCharacter;

	//Pack Opening Stuff
	public GameObject packBeforeOpened;
	public GameObject packOpened;
	public GameObject packBone;

	//Joint Stuff
	public Rigidbody rbCenter;
	public Rigidbody[] rbRing1;
	public Rigidbody[] rbRing2;
	public Rigidbody[] rbStraps;

	//Morphs
	public SkinnedMeshRenderer ChuteMorph;
	float morphBlend = 100.0f;

	public bool ChuteOpened = false;

	//Renderer
	public MeshRenderer rendMesh;

    //Audio Stuff
    public AudioSource ParachuteAudioScource;
    
	// Use this for initialization
	void Start () {

		//Center
		rbCenter.drag = 8.0f;
		rbCenter.angularDrag = 10.0f;
		rbCenter.mass = 1.0f;

		//Ring1 - 
		foreach(Rigidbody rigid in rbRing1) {
			// Drag steps down from the centre (8) through ring 1 (7) and ring 2 (6) to the straps
			// (2), all at mass 1, so the centre slows most and the straps least.
			rigid.drag = 7.0f;
			rigid.angularDrag = 10.0f;
			rigid.mass = 1.0f;
		}

		//Ring2 - 
		foreach(Rigidbody rigid in rbRing2) {
			rigid.drag = 6.0f;
			rigid.angularDrag =10.0f;
			rigid.mass = 1.0f;
		}

		//Straps
		foreach(Rigidbody rigid in rbStraps) {
			rigid.drag = 2.0f;
			rigid.angularDrag = 4.0f;
			rigid.mass = 1.0f;
		}

	}

	// Update is called once per frame
	void Update () {

		//Opening Morph Chute
		MorphChuteOpening();
	}


	void MorphChuteOpening() {

		if (ChuteOpened) {
			if (morphBlend > 0.0f) {
				// Weight starts at 100 and drops 120 per second, so the canopy is fully open after
				// about 0.83 s; the last step can take it slightly below zero.
				morphBlend -= 120.0f * Time.deltaTime;
				ChuteMorph.SetBlendShapeWeight(0, morphBlend);
			}
		}
	}


	//Open Chute
	public void OpenChute () {
        
		// Setting the flag makes repeat calls do nothing and starts the morph in Update.
		if (!ChuteOpened) {
			packBeforeOpened.GetComponent<Rigidbody>().isKinematic = true;
			packBeforeOpened.GetComponent<BoxCollider> ().enabled = false;
			packBeforeOpened.GetComponent<MeshRenderer> ().enabled = false;
			packOpened.transform.parent = null;
			packBone.GetComponentInChildren<Collider>().enabled = false; //Ignore pack collider for free fall

			//Activate Chute
			packOpened.SetActive(true);
			ChuteOpened = true;
		}
	}


	public void DestroyChute() {

		// The network removal runs 10 seconds after this call.
		Invoke("CmdDestroyItem", 10.0f);

	}

	[Command]
	void CmdDestroyItem() {
		NetworkServer.Destroy(gameObject);
	}
}
