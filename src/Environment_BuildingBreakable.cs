/*
 * Manages a networked building made of rigidbody pieces and names those pieces so clients can find
 * them. As pieces report breaking, it swaps to the broken models. Once over 70% are broken, it
 * breaks the rest on every client and has the building destroyed 20 seconds later.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Environment_BuildingBreakable : NetworkBehaviour {

	private Rigidbody[] piecesRB;
	public GameObject breakFX_Prefab;
	private bool isNameSet;
	private int nameNumberer;

	public int numOfBrokenPieces = 0;
	public int numOfPieces = 0;

	public Transform audioSourceTrans;
	public AudioSource audioSource;
	public AudioClip[] breakAndImpactSounds;

	public string nameOfPieceToBreak = string.Empty;
	public bool hasPieceToBreak = false;

	public MeshRenderer[] BeforeBrokenModels;
	public MeshRenderer[] BrokenMeshRenderers;
	public bool hasSwitchToBrokenModel = false;

	void Awake () {
		// An empty name marks the building as not yet named, and Update fills it in later.
		transform.name = string.Empty;
	}

	void Start () {
		// Every child rigidbody counts as one piece, giving the total used by the 70% threshold in
		// CountBrokenPieces.
		piecesRB = GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody rb in piecesRB) {
			rb.mass = 35f;
			numOfPieces++;
		}
		if (isServer) {
			foreach (Envi_BreakBuildingPiece piece in GetComponentsInChildren<Envi_BreakBuildingPiece>())
				piece.isServerMyVar = true;
		}
		foreach (MeshRenderer model in BeforeBrokenModels)
			model.enabled = true;
		foreach (MeshRenderer model in BrokenMeshRenderers)
			model.enabled = false;
	}

	void Update () {
		if (!isNameSet) {
			// Naming takes two frames: the building's name is set first, and collider names only
			// on a later frame.
			if (transform.name == string.Empty) {
				transform.name = "BreakableBuilding " + GetComponent<NetworkIdentity> ().netId.ToString ();
			} else {
				foreach (Collider col in GetComponentsInChildren<Collider>()) {
					// Each collider gets BB, the network id, an underscore and a running index,
					// such as BB5_0 and BB5_1, so RpcBreakSpecificPiece can look pieces up by
					// name.
					col.gameObject.name = "BB" + GetComponent<NetworkIdentity> ().netId.ToString () + "_" + nameNumberer.ToString ();
					nameNumberer++;
				}
				isNameSet = true;
			}
		}
	}

	public void CountBrokenPieces (int _numBroken) {
		numOfBrokenPieces += _numBroken;
		// With 20 pieces the limit is 14, so the call that brings the count to 15 triggers the
		// full break.
		if (numOfBrokenPieces > numOfPieces * 0.7f) {
			foreach (Envi_BreakBuildingPiece piece in GetComponentsInChildren<Envi_BreakBuildingPiece>()) {
				if (!piece.isBroken)
					piece.BreakPiece ();
			}
			// Off the server the method returns here, so only the server sends CmdBreakObject and
			// schedules CmdDestroyObject, and the model swap below is skipped on this path.
			if (!isServer)
				return;
			CmdBreakObject ();
			Invoke ("CmdDestroyObject", 20f);
		}
		// The first reported break swaps to the broken renderers, and the flag keeps the swap to a
		// single run.
		if (!hasSwitchToBrokenModel) {
			foreach (MeshRenderer model in BeforeBrokenModels)
				model.enabled = false;
			foreach (MeshRenderer model in BrokenMeshRenderers)
				model.enabled = true;
			hasSwitchToBrokenModel = true;
		}
			
	}

	[Command]
	public void CmdBreakSpecificPiece (string _nameOfPiece) {
		RpcBreakSpecificPiece (_nameOfPiece);
	}

	[ClientRpc]
	void RpcBreakSpecificPiece (string _nameOfPiece) {
		GameObject pieceObj = GameObject.Find (_nameOfPiece);
		if (pieceObj != null && pieceObj.GetComponent<Envi_BreakBuildingPiece>() != null && !pieceObj.GetComponent<Envi_BreakBuildingPiece>().isBroken) {
			pieceObj.GetComponent<Envi_BreakBuildingPiece> ().BreakPiece ();
		}
	}

	[Command]
	void CmdBreakObject () {
		RpcBreakObject ();
	}

	[ClientRpc]
	void RpcBreakObject () {
		foreach (Envi_BreakBuildingPiece piece in GetComponentsInChildren<Envi_BreakBuildingPiece>()) {
			if (!piece.isBroken)
				piece.BreakPiece ();
		}
	}

	[Command]
	void CmdDestroyObject () {
		NetworkServer.Destroy (gameObject);
	}
}
