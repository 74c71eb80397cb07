/*
 * Networked seed that turns into a tree. Awake schedules a check every 5 s, and on the server the
 * first check spawns a random tree prefab at the seed's position with a random yaw, then destroys
 * the seed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Environment_TreeSeed : NetworkBehaviour {
	public GameObject[] PossibleTrees;
	public bool isReadyToGrowTree = false;
	public bool isLocalPlayer_TreeSeed = false;

	public float growRate = 0.6f;
	public float growToScaleOf = 2f;
	int maxNumOfTrees = 100;
	int maxNumOfSeeds = 20;
	// Use this for initialization
	void Start () {
	}
	void Awake(){
		// Each seed gets its own random growth values before Start runs.
		growRate = Random.Range (0.01f, 0.1f);
		growToScaleOf = Random.Range (0.5f, 2f);
		isReadyToGrowTree = false;
		InvokeRepeating ("GrowTreeCheck", 5.0f, 5.0f);
	}
	
	// Update is called once per frame
	void Update () {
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

	void GrowTreeCheck(){
		if (isServer) {
			CmdSpawnTree ();
		}
	}

	IEnumerator GrowTree(){
		yield return new WaitForSeconds (3);
		isReadyToGrowTree = true;
		CmdSpawnTree ();
	}

	[Command]
	void CmdSpawnTree(){
		// The int overload makes the yaw a whole number from -180 to 179 degrees.
		GameObject tree = (GameObject)Instantiate (PossibleTrees [Random.Range (0, PossibleTrees.Length)], transform.position, Quaternion.Euler (new Vector3(0, Random.Range(-180,180), 0)));
		NetworkServer.Spawn (tree);
		// Destroying the seed right after spawning means each seed yields one tree.
		NetworkServer.Destroy(gameObject);
	}
}
