/*
 * Breaks building pieces in front of a fast-moving player before the physics collision happens.
 * Each frame it capsule-casts along the direction of travel when speed passes a scale-dependent
 * threshold, when forced, or while a rocket pushes the player. It calls BreakPiece on every hit
 * tagged BBreakPiece. It also keeps the local relative velocity up to date and aims an arrow
 * transform along it, and both the cast and other scripts read these.
 */
using UnityEngine;
using UnityEngine.Networking;

// Handles Breaking walls before a collision
public class Player_PreBreakWallsForCol : NetworkBehaviour
{
    public Vector3 relVelocity = Vector3.zero;
    public Transform relVelPosTrans;
    Player_ScriptsRef pScripts;

    public Transform relVelArrowTrans;
    public LayerMask castForWallMask;

    public bool isForcingCastForBreakingWalls = false;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Update()
    {
        // Runs before CalRelVelVars, so the cast uses the arrow direction and relVelocity from the
        // previous frame.
        CheckForWallsToBreak();
        CalRelVelVars();
    }
    void CalRelVelVars()
    {
        relVelocity = transform.InverseTransformDirection(pScripts.rb.velocity);
        // The marker sits at velocity/8 in local space so that LookAt can turn the arrow along the
        // direction of travel.
        relVelPosTrans.transform.localPosition = Vector3.zero + relVelocity / 8;

        relVelArrowTrans.LookAt(relVelPosTrans);
    }

    void CheckForWallsToBreak()
    {
        // The speed threshold is 14 − pScale, clamped to 0.1–14. For example, with pScale 4, walls
        // break above speed 10.
        if (pScripts.rb.velocity.magnitude > Mathf.Clamp(14 - pScripts.pScale, 0.1f, 14) || isForcingCastForBreakingWalls || pScripts.playerPushedByRocketScript.isPlayerBeingPushedByRocket)
        {
            // The capsule spans ±0.65 × pScale along local up. Cast length is forward relative
            // speed/20 clamped to 0.2–2, times pScale, so z = 30 gives 1.5 × pScale.
            RaycastHit[] wallHits = Physics.CapsuleCastAll(transform.position + transform.up * -0.65f * pScripts.pScale,
                transform.position + transform.up * 0.65f * pScripts.pScale, pScripts.playerMovementScript.playerMovementCol0CapUpperBody.radius * pScripts.pScale,
                        relVelArrowTrans.forward, Mathf.Clamp(relVelocity.z / 20, 0.2f, 2) * pScripts.pScale, castForWallMask);
            foreach (RaycastHit hit in wallHits)
            {
                if (hit.collider.CompareTag("BBreakPiece"))
                {
                    hit.collider.GetComponent<Envi_BreakBuildingPiece>().BreakPiece();
                }
            }
        }
    }
}
