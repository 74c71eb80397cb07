using UnityEngine;

public class Test_LookAtMousePointer : MonoBehaviour {

		// Use this for initialization
		void Start () {
	
		}
	
		// Update is called once per frame
		void Update () {


				// Points the object at a spot 4 units along the ray through the mouse cursor.
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				Vector3 P = ray.GetPoint(4f);
				transform.LookAt(P);

		}
}
