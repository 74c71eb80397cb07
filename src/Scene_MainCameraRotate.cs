using UnityEngine;

public class Scene_MainCameraRotate : MonoBehaviour {
	public float speed = 9f;

	// Use this for initialization
	void Start ()
	{
		
	}//void Start ()
	
	// Update is called once per frame
	void Update ()
	{
		transform.Rotate (0, speed * Time.deltaTime, 0);
	}//void Update ()
}//public class Scene_MainCameraRotate : MonoBehaviour {
