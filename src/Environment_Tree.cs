/*
 * Networked tree that grows from a tiny scale to a server-chosen size, takes damage until it
 * breaks and falls under physics, and is then removed on the server a few seconds later. The
 * server picks the rotation, target scale and health in Start, SyncVar hooks copy those values on
 * clients, and Update scales the tree up locally each frame. Breaking goes from CmdBreakTree to
 * RpcBreakTree on every client, followed by CmdDestroyTree after 5 s. A one-second delayed check
 * breaks every tree once the tagged-tree count reaches the limit.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Environment_Tree : NetworkBehaviour {
	bool isBroken = false;
	bool nameSet = false;
	int i = 0;

	[SyncVar(hook="OnSyncRotChange")]
	Vector3 syncRot;
	int secondsAlive = 0;
	[SyncVar(hook="OnHealthChange")]
	public int health = 300;

	public GameObject trunk;
	public GameObject leaves;

	public GameObject seedPrefab;
	int maxNumOfTrees = 60;
	int maxNumOfSeeds = 1;
	bool isDoneGrowing = false;

	[SyncVar(hook="OnGrowRateChange")]
	float growRate = 0.1f;
	[SyncVar(hook="OnRrowToScaleOfChange")]
	float growToScaleOf = 1f;

	// Use this for initialization
	void Start () {
		// The name is cleared here and rebuilt from the network id in Update.
		transform.name = string.Empty;
		Invoke ("CmdSpawnClusterOfTrees", 1);

		transform.localScale = new Vector3 (0.02f, 0.02f, 0.02f);
		if (isServer) {
			syncRot = transform.localEulerAngles;
			// The int range is 0 to 24, so a large tree (scale 4 to 8) comes up about 1 time in
			// 25.
			int addBonusTree = Random.Range (0, 25);
			if (addBonusTree == 5) {
				growToScaleOf = Random.Range (4, 8.0f);
			} else {
				growToScaleOf = Random.Range (0.7f, 1.5f);
			}

			// Base health of 300 to 499 times the target scale; for example, 400 × 1.2 gives 480.
			health = Mathf.RoundToInt (Random.Range (300, 500) * growToScaleOf);
		}
	}
	// Update is called once per frame
	void Update () {
		if (!isDoneGrowing) {
			if (transform.localScale.x < growToScaleOf) {
				// At 0.1 per second, growing from 0.02 to 1.0 takes about 10 s, and a scale-8 tree
				// takes about 80 s.
				transform.localScale += new Vector3 (growRate, growRate, growRate) * Time.deltaTime;
			} else {
				isDoneGrowing = true;
			}
		}

		//makes sure the name is not still "" else every tree will have no name and then the collision will not work
		if (!nameSet && transform.name == string.Empty) {
			transform.name = "Tree " + GetComponent<NetworkIdentity> ().netId.ToString ();
			if (transform.name != string.Empty) {
				Collider[] cs = GetComponentsInChildren<Collider> ();
				foreach (Collider c in cs) {
					c.name = "T" + i + GetComponent<NetworkIdentity> ().netId.ToString ();
				}
				nameSet = true;
			}
		}
	}
	void OnGrowRateChange(float _grow){
		growRate = _grow;
	}
	void OnRrowToScaleOfChange(float _grow){
		growToScaleOf = _grow;
	}
	void OnSyncRotChange(Vector3 _rot){
		transform.localEulerAngles = _rot;
	}
	void OnHealthChange(int _h){
		health = _h;
	}

	void GrowTree(){
		if (transform.localScale.x < growToScaleOf) {
			transform.localScale += new Vector3 (growRate, growRate, growRate) * Time.deltaTime;
		} else {
			CancelInvoke ("GrowTree");
		}
	}

	public void DamageTree(int _damage){
		// isBroken is set in RpcBreakTree and keeps later hits from breaking the tree again.
		if (!isBroken) {
			health = health - _damage;
			if (health <= 0) {
				CmdBreakTree ();
			}
		}
	}

	int countTreesInSceen(){
		int numOfTrees = 0;
		Environment_Tree[] allTrees = FindObjectsOfType<Environment_Tree> ();
		foreach (Environment_Tree tree in allTrees) {
			numOfTrees++;
		}

		return numOfTrees;
	}
	int countSeedsInSceen(){
		int numOfSeeds = 0;
		Environment_TreeSeed[] allSeeds = FindObjectsOfType<Environment_TreeSeed> ();
		foreach (Environment_TreeSeed seed in allSeeds) {
			numOfSeeds++;
		}

		return numOfSeeds;
	}

	[Command]
	public void CmdBreakTree(){
		RpcBreakTree ();
		Invoke ("CmdDestroyTree", 5.0f);
	}
	[ClientRpc]
	void RpcBreakTree(){
		MeshCollider[] m_Colliders = GetComponentsInChildren<MeshCollider> ();
		foreach (MeshCollider mc in m_Colliders) {
			// Unity needs convex mesh colliders on a non-kinematic rigidbody; clearing the tag
			// drops the tree from the tag count in CmdSpawnClusterOfTrees.
			mc.convex = true;
			mc.tag = "Untagged";
		}
		if (leaves.GetComponent<Collider> () != null) {
			leaves.GetComponent<Collider> ().enabled = false;
		}
		isBroken = true;

		GetComponent<Rigidbody> ().isKinematic = false;
		GetComponent<Rigidbody> ().ResetCenterOfMass ();
	}
	[Command]
	void CmdDestroyTree(){
		NetworkServer.Destroy (gameObject);
	}

	[Command]
	void CmdSpawnSeed(){
		// Each call counts as 10 s of age, so the sixth call breaks the tree.
		secondsAlive += 10;
		if (secondsAlive >= 60) {
			RpcBreakTree ();
		}

		// With maxNumOfSeeds at 1, a seed is thrown only when no seed exists.
		if (countSeedsInSceen () < maxNumOfSeeds) {
			GameObject seed = (GameObject)Instantiate (seedPrefab, transform.position + new Vector3 (0f , 10f, 0), Quaternion.Euler (new Vector3(0f, 0f, 0f)));
			seed.GetComponent<Rigidbody> ().AddForce (new Vector3(Random.Range(-7, 7), Random.Range(2, 5), Random.Range(-7,7)), ForceMode.Impulse);
			NetworkServer.Spawn (seed);
		}
	}

	[Command]
	void CmdSpawnClusterOfTrees(){
		// Integer division: 121 tagged objects count as 60, which reaches the limit of 60.
		if ((GameObject.FindGameObjectsWithTag ("Tree").Length / 2) >= maxNumOfTrees) {
			Environment_Tree[] allTrees = FindObjectsOfType<Environment_Tree> ();
			foreach (Environment_Tree tree in allTrees) {
				tree.CmdBreakTree ();
			}
		}
	}
}
