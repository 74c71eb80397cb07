/*
 * Lays out a matrixSize by matrixSize grid of prefab copies spaced scaleFactor apart on x and z.
 * GenerateInstant places them all at once, and FixedUpdate places one per physics step. DeleteSnow
 * destroys every object tagged Snow and resets the grid counters.
 */
using UnityEngine;

public class Test_RayCastToFloorSpawer : MonoBehaviour {

	public GameObject rayCastToFloorPrefab;
	public int matrixSize = 10;
	private int i_column;
	private int i_row;
	private bool isStarted;
	public bool isInstant = true;
	private float scaleFactor = 1.5f;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
 
	}

	void FixedUpdate () {
		if (!isStarted) {
			return;
		}

		if (isInstant) {
			return;
		}

		if (i_row < matrixSize) {
			if (i_column < matrixSize) {
				
				Instantiate(rayCastToFloorPrefab, transform.position + new Vector3(i_column * scaleFactor, 0 , i_row * scaleFactor ), transform.rotation);
				
				i_column += 1;
			} else {
				// A step that finishes a row places nothing, so the default 10 by 10 grid takes
				// 110 steps.
				i_column = 0;
				i_row += 1;
			}
		}
	}

	void GenerateInstant () {
		while (i_row < matrixSize) {
			while (i_column < matrixSize) {
				
				Instantiate(rayCastToFloorPrefab, transform.position + new Vector3(i_column * scaleFactor, 0 , i_row * scaleFactor ), transform.rotation);

				i_column += 1;
			}
			i_column = 0;
			i_row += 1;
		}
	}

	void DeleteSnow () {
		i_column = 0;
		i_row = 0;

		GameObject[] snowArray = GameObject.FindGameObjectsWithTag("Snow");

		foreach (GameObject snowObject in snowArray) {

			Destroy(snowObject);


		}



	}
}
