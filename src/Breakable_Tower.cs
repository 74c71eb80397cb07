using UnityEngine;
using UnityEngine.Networking;

public class Breakable_Tower : NetworkBehaviour
{

    public int damage;

    private Breakable_Wall[] ChildWallScript;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }




    public void TowerTakeDamage(int _damage)
    {
        // Damage accumulates; it is not reset after breaking, so later hits send the break again.
        damage += _damage;

        if (damage >= 200)
        {
            // The server tells clients and then breaks its own copy, since the RPC does not run on
            // the server unless it is also a client.
            RpcBreakTower();
            BreakTower();
            
        }
    }




    void BreakTower()
    {
        ChildWallScript = GetComponentsInChildren<Breakable_Wall>();

        foreach (Breakable_Wall _script in ChildWallScript)
        {
            _script.BreakWall();
        }
    }


    [ClientRpc]
    void RpcBreakTower()
    {
         // Breaks this tower, the one that took the damage.
         BreakTower();
        
    }

}
