/*
 * Breaks any building piece it touches outright and deals 10000 damage to any tree it passes
 * through.
 */
using UnityEngine;

public class Biplane_WallSmasherTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "BBreakPiece")
        {
            col.GetComponent<Envi_BreakBuildingPiece>().BreakPiece();
        }

        if (col.tag == "Tree")
        {
            col.GetComponentInParent<Environment_Tree>().DamageTree(10000);
        }
    }
}
