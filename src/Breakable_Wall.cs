using UnityEngine;

public class Breakable_Wall : MonoBehaviour
{

    private FixedJoint wallJoint;
    

    // Start is called before the first frame update
    void Start()
    {
        // Fetched in Start, so BreakWall before Start destroys a null joint and leaves the wall
        // jointed.
        wallJoint = GetComponent<FixedJoint>();
    }

    public void BreakWall()
    {
        Destroy(wallJoint);
        GetComponent<Rigidbody>().isKinematic = false;
        // Loose wall pieces are removed 20 s after breaking.
        Destroy(gameObject, 20f);

    }


}
