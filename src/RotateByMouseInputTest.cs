using UnityEngine;

public class RotateByMouseInputTest : MonoBehaviour
{
	public Camera cam;

	void Start ()
	{

	}

	void Update ()
	{
		// get the player to roate with mouse input
		transform.Rotate (-Input.GetAxisRaw ("Mouse Y") * 100 * Time.deltaTime, Input.GetAxisRaw ("Mouse X") * 100 * Time.deltaTime, 0);

		// center the z axis
		transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, 0);

		if (cam != null) {
			float scroll = Input.GetAxis ("Mouse ScrollWheel") * 25;
			cam.fieldOfView = cam.fieldOfView - scroll;
			// Scroll zooms by 25 degrees per wheel unit, kept in 5 to 100.
			cam.fieldOfView = Mathf.Clamp (cam.fieldOfView, 5, 100);
		}
	}
}
