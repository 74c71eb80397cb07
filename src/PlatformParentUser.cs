using UnityEngine;

public class PlatformParentUser : MonoBehaviour 
{
    Vector3 lastPos;
    bool iterComplete = true;
    Vector3 relPosChange;
    Rigidbody rb;
    MoveToCheckpointsArray moveToCheckpointsScript;
    bool playerPosUpdated = true;

	// Use this for initialization
	void Start () 
    {
        rb = GetComponent<Rigidbody>();
        moveToCheckpointsScript = GetComponentInParent<MoveToCheckpointsArray>();
	}
	
	// Update is called once per frame
	void Update () 
    {
    }
    void OnTriggerEnter(Collider _col)
    {
        // Parents everything touching the trigger except these tags, so riders move with the
        // platform.
        if(_col.tag != "PlayerHitboxes" && _col.tag != "Weapon" && _col.tag != "Buildings") 
        {
            _col.transform.parent = transform;
        }
        if(_col.tag == "Player")
        {
            // Any player entering starts the platform; the tag check is separate from the
            // parenting check above.
            moveToCheckpointsScript.StartPlatform = true;
        }
    }
    void OnTriggerExit(Collider _col)
    {
        // Unparents with the same tag filter used on entry, and only a rider this platform holds.
        if (_col.tag != "PlayerHitboxes" && _col.tag != "Weapon" && _col.tag != "Buildings" && _col.transform.parent == transform)
        {
            _col.transform.parent = null;
        }
    }
}
