/*
 * Every 14 seconds, starting 14 seconds after Start, moves each test object back to the spawn
 * transform at its index and zeroes its rigidbody velocity.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PhysicsTester : MonoBehaviour {
    public GameObject[] testOBJs;
    public Transform[] testOBJsSpawnTrans; 
    // Use this for initialization
    void Start () {
        InvokeRepeating("ResetTestOBJsPos", 14, 14);
    }

	// Update is called once per frame
	void Update () {
	
	}

    void ResetTestOBJsPos()
    {

        int i = 0;
        foreach(GameObject go in testOBJs)
        {
            // testOBJsSpawnTrans needs at least as many entries as testOBJs.
            go.transform.position = testOBJsSpawnTrans[i].position;
            go.GetComponent<Rigidbody>().velocity = Vector3.zero;
            i++;
        }

    }
}
