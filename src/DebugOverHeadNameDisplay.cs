/*
 * Every two seconds, after a two-second delay, turns this object to face the main camera.
 */
using UnityEngine;

public class DebugOverHeadNameDisplay : MonoBehaviour {

	// Use this for initialization
	void Awake ()
    {
        InvokeRepeating("UpdateName", 2, 2);
    }

    private void UpdateName()
    {
        transform.LookAt(Camera.main.transform.position);
    }
}
