/*
 * Hides its own mesh, shows one random bullet hole, scales itself by 0.8–1.2 and removes itself
 * after 20 seconds.
 */
using UnityEngine;

public class Player_bloodSplat : MonoBehaviour
{

	public GameObject[] bulletHoles;

	void Start ()
	{
		GetComponent<MeshRenderer> ().enabled = false;
		bulletHoles [Random.Range (0, bulletHoles.Length)].SetActive (true);	

		gameObject.transform.localScale = gameObject.transform.localScale * Random.Range (0.8f, 1.2f);
		
		Destroy (gameObject, 20f);
	}

	void Update ()
	{
	}
}
