/*
 * Grows the tree trunk from 0.02 to growToScaleOf at growRate units per second, then disables
 * itself so Update stops; with the defaults of 0.6 and 2 this takes about 3.3 s.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Environment_TreeGrow : MonoBehaviour {
	public GameObject treeTrunk;
	public GameObject treeLeaves;
	public Rigidbody rb;

	public float growRate = 0.6f;
	public float growToScaleOf = 2f;
	// Use this for initialization
	void Start () {
		treeTrunk.transform.localScale = new Vector3 (0.02f, 0.02f, 0.02f);
	}
	
	void Awake () {}
	// Update is called once per frame
	void Update () {
		if (treeTrunk.transform.localScale.x < growToScaleOf) {
			treeTrunk.transform.localScale += new Vector3 (growRate, growRate, growRate) * Time.deltaTime;
		} else {
			this.enabled = false;
		}
	}
}
