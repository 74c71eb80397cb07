/*
 * Holds a MeshRenderer reference that is assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_AviatorMask : NetworkBehaviour {

	public MeshRenderer rendMesh;

	void Start () {
		
	}
}
