/*
 * Turns a seed into a tree. Five seconds after Awake, it instantiates one random prefab from
 * PossibleTrees at its own position with a random yaw, then destroys itself. Awake also randomises
 * growRate and growToScaleOf.
 */
using UnityEngine;
using System.Collections;

public class Menu_TreeSeed : MonoBehaviour {

	void Start () {
	
	}

	public GameObject[]	PossibleTrees;

	public bool			isReadyToGrowTree;




	public float		growRate = 0.6f;
	public float		growToScaleOf = 2;
	private int			maxNumOfTrees = 100;
	private int			maxNumOfSeeds = 20;

	public bool			isLocalPlayer_TreeSeed;
	
	void Awake () 
	{
		growRate = Random.Range(0.01f, 0.1f);
		growToScaleOf = Random.Range(0.5f, 2f);
		isReadyToGrowTree = false;
		// SpawnTree destroys this object, so the repeating call fires once.
		InvokeRepeating ("GrowTreeCheck", 5f, 5f);
	}
	

	void Update () {
	
	}


	int countTreesInSceen()
	{
		int counter = 0;
		
		// Counts the trees by enumerating every Environment_Tree found in the scene.
		Environment_Tree[] AllTrees = FindObjectsOfType(typeof(Environment_Tree)) as Environment_Tree[];
		
		foreach(Environment_Tree tree in AllTrees)
		{
			counter++;
		}
		
		return counter;
		
	}
	
	int countSeedsInSceen()
	{
		int counter = 0;
		
		Environment_TreeSeed[] AllSeeds = FindObjectsOfType(typeof(Environment_TreeSeed)) as Environment_TreeSeed[];
		
		foreach(Environment_TreeSeed seed in AllSeeds)
		{
			counter++;
		}
		
		return counter;
		
	}
	void GrowTreeCheck()
	{
			SpawnTree();
	}
	
	IEnumerator GrowTree()
	{
		yield return new WaitForSeconds(3);
		
		isReadyToGrowTree = true;
		
		SpawnTree();
	}
	
	void SpawnTree ()
	{
		GameObject SpawnedTree;
		// PossibleTrees must not be empty. The int Random.Range gives a yaw from -180 to 179
		// degrees.
		SpawnedTree = (GameObject)Instantiate(PossibleTrees[Random.Range(0, PossibleTrees.Length)],transform.position, Quaternion.Euler(new Vector3(0,Random.Range(-180, 180),0)));
		
		Destroy (gameObject);
	}
}
