/*
 * Carries a player along with a rocket after a hit. The server relays the hit to all clients, and
 * each one shows the attached rocket model pointing along the push direction. Only the owning
 * client applies forces, teleports to the rocket's position and leaves ostrich, ledge-grab and
 * biplane states. While the effect is active, FixedUpdate keeps pushing the owner, harder when
 * slow, and a repeating box cast adds lift when a wall is ahead. After seven seconds, or when
 * ExplodePushRocket is called, the owner explodes the rocket and tells the server, which turns the
 * effect off on the other clients.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PushedByRocket : NetworkBehaviour
{
    public GameObject pushRocketGM;
    public bool isPlayerBeingPushedByRocket = false;
    /// <summary>
    /// Scaled by fixedDeltaTime as VelocityChange, so at the default 0.02 s step this adds
    /// pushDirection × 18 each step.
    /// </summary>
    float pushForce = 900;
    /// <summary>
    /// Switched between 400 and 0 by RayCastForWallToCrashInto and applied only on the owner.
    /// </summary>
    float pushForceLift = 0;
    public Vector3 pushDirection = Vector3.zero;
    public LayerMask castForWallMask;
    Player_ScriptsRef pScripts;
    public Transform spineToAttachRocketTo;
    public string playerWhoShotTheRocket;
    /// <summary>
    /// A Time.time deadline. A value of 0 means no deadline is set.
    /// </summary>
    public float explodeTime;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
        // Parented to the spine so the rocket model follows the body.
        pushRocketGM.transform.parent = spineToAttachRocketTo;
        pushRocketGM.transform.position = spineToAttachRocketTo.position;
    }

    void FixedUpdate()
    {
        CarriedByRocket();
    }

    void CarriedByRocket()
    {
        if (pushDirection == Vector3.zero || isPlayerBeingPushedByRocket == false)
            return;

        // Runs on every client so that remote copies also turn the rocket along the push.
        pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);

        // Only the owning client moves the body and checks the deadline.
        if (isLocalPlayer == false)
            return;

        if (explodeTime != 0 && Time.time > explodeTime)
        {
            // This clears isPlayerBeingPushedByRocket, but the rest of this call still applies
            // this step's push.
            ExplodePushRocket(playerWhoShotTheRocket);
        }

        // Only do if player isnt going faster than speed
        if (pScripts.rb.velocity.magnitude < 18)
        {
            // 1) If player is going slow in here, give him an extra push to make sure he always always always crashes into a wall
            if (pScripts.playerPreBreakWallsScript.relVelocity.z < 1.5f)
            {
                // Three tiers by forward relative speed from the pre-break script: below 1.5
                // doubles the push, below 6 uses 1.2×, and anything else uses 1×. All tiers apply
                // only while total speed is under 18.
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 2f * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }
            // 2) Else If player small boost, so he knows its better to not get caught in rocket, but still able to break through wall maybe
            else if (pScripts.playerPreBreakWallsScript.relVelocity.z < 6)
            {
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * 1.2f * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }
            else// Give player regular push direction, so he can still belt for a while, but end up somewhere else
            {
                pScripts.rb.AddForceAtPosition(pushDirection * pushForce * Time.fixedDeltaTime, transform.position, ForceMode.VelocityChange);
            }
        }

        // Always give a small push up, so push ability doesnt end so easy when you fly towards hills
        pScripts.rb.AddForce(0, pushForceLift * Time.fixedDeltaTime, 0, ForceMode.VelocityChange);
        pushRocketGM.transform.rotation = Quaternion.LookRotation(pushDirection);
    }

    void RayCastForWallToCrashInto()
    {
        if (isPlayerBeingPushedByRocket == false)
            return;

        RaycastHit wallHit;
        // Box with half-extents 1.5, cast up to 15 units along the travel arrow. A hit on the wall
        // mask turns on 400 lift.
        if (Physics.BoxCast(transform.position, new Vector3(1.5f, 1.5f, 1.5f), pScripts.playerPreBreakWallsScript.relVelArrowTrans.forward, out wallHit, transform.rotation, 15, castForWallMask))
        {
            pushForceLift = 400;
        }
        else
        {
            pushForceLift = 0;
        }
    }

    [Command]
    public void CmdPushPlayerByRocket(string rocketName, string _hitPlayerName, Vector3 _rocketPos, Vector3 _pushDirection, string _nameOfShooter)
    {
        // The hit player is found by name on the server. The RPC is then called on that player's
        // own component, so every client acts on that object.
        if (GameObject.Find(_hitPlayerName) != null)
        {
            GameObject.Find(_hitPlayerName).GetComponent<Player_PushedByRocket>().RpcPushPlayerByRocket(rocketName, _rocketPos, _pushDirection, _nameOfShooter);
        }
        else
        {
            DebugConsole.Log("Server Failed to find player " + _hitPlayerName + " by name");
        }
    }

    [ClientRpc]
    public void RpcPushPlayerByRocket(string _rocketName, Vector3 _rocketPos, Vector3 _pushDirection, string _nameOfRocketShooter)
    {
        // Destroy rocket shot in air from shooter if Rocket still exist
        GameObject rocketGM = GameObject.Find(_rocketName);
        // Removes the flying rocket on every client where it still exists.
        if (rocketGM != null)
        {
            rocketGM.GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
        }

        playerWhoShotTheRocket = _nameOfRocketShooter;

        isPlayerBeingPushedByRocket = true;

        // Shown and placed on every client before the owner-only part. The owner places it again
        // after teleporting.
        pushRocketGM.transform.position = transform.position;
        pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
        pushRocketGM.SetActive(true);

        pushDirection = _pushDirection;

        if (isLocalPlayer == false)
            return;

        // Runs the wall check every 0.5 s until ExplodePushRocket cancels it.
        InvokeRepeating("RayCastForWallToCrashInto", 0.5f, 0.5f);

        // Stop using pScal abilities if are using them
        // Ostrich
        if (pScripts.playerRideOstrichScript.isRidingOstrich == true)
        {
            pScripts.playerRideOstrichScript.Exit();
            // Exits the ostrich locally and also asks the server to run its exit.
            pScripts.playerRideOstrichScript.CmdExit();
        }

        // Ledge Grab
        if (pScripts.playerMovementScript.isGrabbingLedge == true)
        {
            pScripts.playerMovementScript.LetGoOfLedge();
        }

        // Vehicles
        if (pScripts.playerVehiclesScript.isBiplanePilot == true && pScripts.playerVehiclesScript.isBiplanePilot == true)
        {
            pScripts.playerVehiclesScript.biplaneScript.ExitPlane(name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }
        if (pScripts.playerVehiclesScript.isBiplaneCoPilot == true)
        {
            pScripts.playerVehiclesScript.biplaneScript.ExitPlaneCoPilot(name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }

        // Seven-second deadline, checked in CarriedByRocket.
        explodeTime = Time.time + 7;

        // Teleport and push Player
        pScripts.rb.velocity += _pushDirection * 6.5f;
        // Velocity has just been raised by 6.5 × direction, and now the player is moved to the
        // rocket's position.
        transform.position = _rocketPos;

        pushRocketGM.transform.position = transform.position;
        pushRocketGM.transform.rotation = Quaternion.LookRotation(_pushDirection);
        pushRocketGM.SetActive(true);
    }

    public void ExplodePushRocket(string _nameOfPlayerWhoShotRocket)
    {
        isPlayerBeingPushedByRocket = false;
        // Only the owner spawns the explosion, stops the wall check and notifies the server. The
        // RPC below turns the effect off on other clients.
        if (isLocalPlayer == true)
        {
            // Explode Rocket GFX
            pScripts.playerBazookaScript.Explode(pushRocketGM.transform.position, "", _nameOfPlayerWhoShotRocket);
            CancelInvoke("RayCastForWallToCrashInto");

            CmdTurnOffPushedByRocketAfterExplosion();
        }

        pushRocketGM.SetActive(false);
    }

    [Command]
    void CmdTurnOffPushedByRocketAfterExplosion()
    {
        RpcTurnOffPushedByRocketAfterExplosion();
    }

    [ClientRpc]
    void RpcTurnOffPushedByRocketAfterExplosion()
    {
        // Only do if we are not owner
        if (isLocalPlayer == true)
            return;

        // The owner already cleared this in ExplodePushRocket, which is why it returns above.
        isPlayerBeingPushedByRocket = false;
        pushRocketGM.SetActive(false);
    }
}
