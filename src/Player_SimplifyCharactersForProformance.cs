/*
 * Lets the server have every client hide this character's animated body meshes and helmet, then
 * switch it to the hitbox mesh set.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_SimplifyCharactersForProformance : NetworkBehaviour {

	float fps;
	int i;
	public GameObject[] characterAnimatedMeshs;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	[ClientRpc]
	public void RpcSimplifyAllMeshes(){
		// Runs on each client, the host included.
		SimplifyCharacters();
		
	}

	void SimplifyCharacters(){
		foreach(GameObject bodyPart in characterAnimatedMeshs){
			bodyPart.SetActive(false);
		}
		GetComponent<Player_PickupItems>().usHelmetGM.SetActive(false);
		GetComponent<Player_Meshes>().SetPlayerMeshes("Hitboxes");
	}

}
