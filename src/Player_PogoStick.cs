/*
 * Drives a pogo-stick ride for a networked player. Held movement keys push the rigidbody along its
 * own axes up to a speed cap, and a short ray from bounceTrans decides when a bounce fires. Each
 * bounce rewrites the vertical velocity from the landing speed, clears the ready flag for 0.1 s
 * and plays a thud whose volume follows the bounce strength. The owner's bounce sound is relayed
 * through the server to every client. The component switches itself off in Start and stays
 * inactive until it is enabled again.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_PogoStick : NetworkBehaviour
{
    public Transform bounceTrans;
    private bool isReadyToBounceAgain = true;
    bool isRidingPogoStick;
    Vector3 relVelocity;

    Rigidbody rb;
    Player_PickupItems playerItemsScript;
    /// <summary>
    /// Scaled by Time.deltaTime and applied as VelocityChange, so at 60 fps each held key adds
    /// about 200/60 ≈ 3.3 units of speed per frame.
    /// </summary>
    float airControlForce = 200;
    public AudioSource pogoAudioS;

    public LayerMask mask;

    // Use this for initialization
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        playerItemsScript = GetComponent<Player_PickupItems>();

        // Disabling does not abort this call, so rb and playerItemsScript are already cached when
        // the component is later enabled.
        this.enabled = false;
    }

    void ControlPogoStick()
    {
        // Velocity is taken in local space, so the ±7 caps below limit speed along the player's
        // own forward and side axes rather than world axes.
        relVelocity = transform.InverseTransformDirection(rb.velocity);

        // A direction only gets force while speed that way is under 7, so one frame's increment
        // can carry it slightly past the cap.
        if (Input.GetButton("Forward") && relVelocity.z < 7)
        {
            rb.AddRelativeForce(new Vector3(0, 0, airControlForce) * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetButton("Backwards") && relVelocity.z > -7)
        {
            rb.AddRelativeForce(new Vector3(0, 0, -airControlForce) * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetButton("Strafe Left") && relVelocity.x > -7)
        {
            rb.AddRelativeForce(new Vector3(-airControlForce, 0, 0) * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetButton("Strafe Right") && relVelocity.x < 7)
        {
            rb.AddRelativeForce(new Vector3(airControlForce, 0, 0) * Time.deltaTime, ForceMode.VelocityChange);
        }
    }

    void PogoRaycast()
    {
        float multiplier = 1;
        float boost = 1;

        // Holding Jump gains 10% plus 1 unit per bounce. Releasing it loses 15% with no boost, so
        // the bounces settle toward the clamp floor.
        if (Input.GetButton("Jump"))
        {
            multiplier = 1.1f;
            boost = 1;
        }
        else
        {
            multiplier = 0.85f;
            boost = 0;
        }

        relVelocity = transform.InverseTransformDirection(rb.velocity);

        RaycastHit bounceHit;
        if (Physics.Raycast(bounceTrans.position, bounceTrans.forward, out bounceHit, 0.6f, mask))
        {
            // Example: landing at 10 units/s with Jump held gives 10 × 1.1 + 1 = 12. Without Jump
            // it gives 8.5.
            float velocity = Mathf.Abs(rb.velocity.y) * multiplier + boost;

            // The new upward speed is clamped between a random floor of 2.5–3.5 and a random
            // ceiling. The integer Random.Range(18, 25) returns 18 to 24.
            rb.velocity = new Vector3(rb.velocity.x, Mathf.Clamp(velocity, Random.Range(2.5f, 3.5f), Random.Range(18, 25)), rb.velocity.z);
            isReadyToBounceAgain = false;
            Invoke("DelayBounce", 0.1f);

            // Maps bounce speed 2–20 onto volume 0.1–1. For example, a speed of 12 gives 0.6.
            float soundVolumeFromForce = Mathf.Clamp(velocity, 2, 20) / 20;
            PlaySound(soundVolumeFromForce);

            if (isLocalPlayer == true)
            {
                CmdPogoSound(soundVolumeFromForce);
            }
        }
    }

    void DelayBounce()
    {
        isReadyToBounceAgain = true;
    }

    [Command]
    void CmdPogoSound(float _volume)
    {
        RpcPogoSound(_volume);
    }

    [ClientRpc]
    void RpcPogoSound(float _volume)
    {
        PlaySound(_volume);
    }

    void PlaySound(float _volume)
    {
        pogoAudioS.volume = _volume;
        // Pitch is 0.8–1.2 plus a third of the volume, so louder bounces also sound higher. A
        // volume of 0.6 adds 0.2.
        pogoAudioS.pitch = Random.Range(0.8f, 1.2f) + _volume / 3;
        pogoAudioS.Play();
    }
}
