/*
 * Replicates an object's world position, local Euler rotation and, when enabled, rigidbody
 * velocity and angular velocity from the server to clients through four synchronized Vector3
 * fields. On the server, Start seeds those fields and schedules SlowPulseSyncMethod and/or
 * ConstantSyncMethod, which write a value only once it has drifted past its threshold from the
 * last value sent. Each write goes through a Networksync* property that sets dirty bit 1, 2, 4 or
 * 8; OnSerialize sends only the dirty fields, and OnDeserialize passes them to the On* hooks,
 * which apply them. The isOn flag stops both sending and applying.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
/// <summary>
/// A sendInterval of 0.05 seconds limits dirty-field updates for this behaviour to about twenty per
/// second, on channel 1.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.05f)]

public class NetworkTranform_Custom : NetworkBehaviour
{

    
    [Header("Constant Sync?")]
    public bool isSyncPos = true; //you can set this false as i am using UNET own sync
    //sync bools
    public bool isSyncVel;
    public bool isSyncAngleVel;
    public bool isSyncRot;
    /// <summary>
    /// Read only in Start: the server then calls SlowPulseSyncMethod every
    /// slowPulseSyncEverySeconds, with the first call after that same delay.
    /// </summary>
    public bool slowPulseSync = true;
    public float slowPulseSyncEverySeconds = 1f;
    private Rigidbody rb;
    public bool isConstantSync;
    /// <summary>
    /// Sets the ConstantSyncMethod interval to 1 / ConstantSyncPerSec, so 20 gives a call every
    /// 0.05 seconds.
    /// </summary>
    public float ConstantSyncPerSec = 20f;


    /// <summary>
    /// A value is sent only when Vector3.Distance between it and the last sent value exceeds its
    /// threshold; rotation compares raw Euler angles, so a turn from 359 to 1 degree counts as a
    /// distance of about 358 and is sent.
    /// </summary>
    public float PosSyncThresh = 0.03f; //not needed, but many not sync all the time lol
    public float RotSyncThresh = 1f;
    public float VelSyncThresh = 0.5f;
    public float AngleVelSyncThresh = 0.1f;
    [Header("LERP?")]
    public bool isLerping;
    public float LerpSpeed = 15f;

    [Header("Sync This Trans Instead?")]
    public Transform SyncThisTransInstead; //you can see this is used at start where i check what notwork is assigned to what trans

    /// <summary>
    /// These fields must be written through the Networksync* properties so their dirty bits get
    /// set; assigning a field directly changes it only locally.
    /// </summary>
    [SyncVar(hook = "OnPos")] private Vector3 syncPos = new Vector3(0, 0, 0);
    [SyncVar(hook = "OnRot")] private Vector3 syncRot = new Vector3(0, 0, 0);
    [SyncVar(hook = "OnVel")] private Vector3 syncVel = new Vector3(0, 0, 0);
    [SyncVar(hook = "OnAngleVel")] private Vector3 syncAngleVel = new Vector3(0, 0, 0);
    /// <summary>
    /// The last* fields hold the value most recently sent, and are the baseline for the threshold
    /// checks.
    /// </summary>
    private Vector3 lastPos = new Vector3(0, 0, 0);
    private Vector3 lastRot = new Vector3(0, 0, 0);
    private Vector3 lastVel = new Vector3(0, 0, 0);
    private Vector3 lastAngleVel = new Vector3(0, 0, 0);
    private bool isSyncingTransInstead;
    /// <summary>
    /// Checked first in every send and apply method; setting it false freezes the object without
    /// cancelling the repeating invokes.
    /// </summary>
    public bool isOn = true;
    private _LevelSettingsToPlayer levelSettingsToPlayerScript;
    /// <summary>
    /// Set in the static constructor; it identifies the RpcSetTransToSyncVarsForClientStart message
    /// on send and on receive.
    /// </summary>
    private static int kRpcRpcSetTransToSyncVarsForClientStart;

    // Use this for initialization
    private void Awake()
    {
        if (isSyncVel || isSyncAngleVel)
        {
            rb = GetComponent<Rigidbody>();
        }
    }

	void Start ()
	{
		levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer> ();

        ////now check if we sync another trans instead
        if (SyncThisTransInstead != null)
        {
            isSyncingTransInstead = true;
        }


        ////now start invoking, but only server sends data!
        if (slowPulseSync && isServer)
        {
            InvokeRepeating("SlowPulseSyncMethod", slowPulseSyncEverySeconds, slowPulseSyncEverySeconds); //bascially same
        }
        
        if (isConstantSync && isServer)
        {
            InvokeRepeating("ConstantSyncMethod", 1f / ConstantSyncPerSec, 1f / ConstantSyncPerSec);
        }





        if (isSyncVel || isSyncAngleVel)
        {
            rb = GetComponent<Rigidbody>();
        }

        // Seeding the fields and the last* baselines with the current state means the first full
        // serialization carries real values and threshold checks measure from here.
        if (isServer)
        {
            if (isSyncPos)
            {
                this.NetworksyncPos = transform.position;
                lastPos = this.syncPos;
            }

            if (isSyncRot)
            {
                // Rotation is taken in local Euler angles, while position uses world space.
                this.NetworksyncRot = transform.localEulerAngles;
                lastRot = this.syncRot;
            }

            if (isSyncVel)
            {
                this.NetworksyncVel = rb.velocity;
                lastVel = this.syncVel;
            }

            if (isSyncAngleVel)
            {
                this.NetworksyncAngleVel = rb.angularVelocity;
                lastAngleVel = this.syncAngleVel;
            }
        }


        // Initial state is read in OnDeserialize straight into the fields without calling the
        // hooks, so a client copies them onto the object itself: once 0.1 seconds after Start and
        // again at 2 seconds.
        if (!isServer)
        {
            Invoke("SetTransToSyncVarsForClientStart", 0.1f);
            Invoke("SetTransToSyncVarsForClientStart", 2);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// Same body as SetTransToSyncVarsForClientStart, but run on every client when the server calls
    /// CallRpcSetTransToSyncVarsForClientStart.
    /// </summary>
    [ClientRpc]
    public void RpcSetTransToSyncVarsForClientStart()
    {
        if (!isOn) return;


        if (isSyncPos)
        {
            transform.position = this.syncPos;
        }

        if (isSyncRot)
        {
            transform.localEulerAngles = this.syncRot;
        }

        if (isSyncVel)
        {
            rb.velocity = this.syncVel;
        }

        if (isSyncAngleVel)
        {
            rb.angularVelocity = this.syncAngleVel;
        }
    }

    public void SetTransToSyncVarsForClientStart()
    {
        if (!isOn) return;


        if (isSyncPos)
        {
            transform.position = this.syncPos;
        }

        if (isSyncRot)
        {
            transform.localEulerAngles = this.syncRot;
        }

        if (isSyncVel)
        {
            rb.velocity = this.syncVel;
        }

        if (isSyncAngleVel)
        {
            rb.angularVelocity = this.syncAngleVel;
        }
    }

    /// <summary>
    /// Does nothing on the server or when isLerping is off; rotation is blended as a quaternion
    /// toward Quaternion.Euler(syncRot).
    /// </summary>
    [Client]
    private void ClientLerp()
    {
        //at this point we RE-USED our function for lerping...
        if (isServer)
        {
            return;
        }
        if (!isOn) return;

        if (isLerping)
        {
            if (isSyncPos)
            {
                transform.position = Vector3.Lerp(transform.position, this.syncPos, LerpSpeed * Time.deltaTime);
            }
            if (isSyncRot)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(syncRot), LerpSpeed * Time.deltaTime);
            }
        }
    }


    [Client]
    private void OnPos(Vector3 _pos)
    {
        if (!isOn) return;


        // When the property setter calls this hook, syncVarHookGuard is already true, so this
        // assignment just stores the value without calling the hook again.
        this.NetworksyncPos = _pos;
        transform.position = this.syncPos;
    }
    [Client]
    private void OnRot(Vector3 _rot)
    {
        if (!isOn) return;


        this.NetworksyncRot = _rot;
        transform.localEulerAngles = this.syncRot;
    }
    [Client]
    private void OnVel(Vector3 _vel)
    {
        if (!isOn) return;


        this.NetworksyncVel = _vel;
        rb.velocity = this.syncVel;
    }

    [Client]
    private void OnAngleVel(Vector3 _vel)
    {
        if (!isOn) return;


        this.NetworksyncAngleVel = _vel;
        rb.angularVelocity = this.syncAngleVel;
    }


    /// <summary>
    /// Runs only on the server; for example, a position step from (0,0,0) to (0,0.02,0) is 0.02,
    /// not above 0.03, so nothing is sent and lastPos stays put.
    /// </summary>
    void SlowPulseSyncMethod()
    {
        if (!isOn) return;


        if (isSyncPos)
        {
            //If you wanna sync more than 1 transform you use trans pos here...als you need diff transforms/thresholds/vars
            if (Vector3.Distance(transform.position, lastPos) > PosSyncThresh)
            {
                this.NetworksyncPos = transform.position;
                // lastPos moves only when a value is sent, so small steps add up until the total
                // drift passes the threshold.
                lastPos = transform.position;
            }
        }

        if (isSyncRot)
        {
            if (Vector3.Distance(transform.localEulerAngles, lastRot) > RotSyncThresh)
            {
                this.NetworksyncRot = transform.localEulerAngles;
                lastRot = transform.localEulerAngles;
            }
        }

        if (isSyncVel)
        {
            if (Vector3.Distance(rb.velocity, lastVel) > VelSyncThresh)
            {
                this.NetworksyncVel = rb.velocity;
                lastVel = rb.velocity;
            }
        }

        if (isSyncAngleVel)
        {
            if (Vector3.Distance(rb.angularVelocity, lastAngleVel) > AngleVelSyncThresh)
            {
                this.NetworksyncAngleVel = rb.angularVelocity;
                lastAngleVel = rb.angularVelocity;
            }
        }
    }

    /// <summary>
    /// Same checks as SlowPulseSyncMethod, run on the faster schedule set in Start, so either
    /// schedule can send a change first.
    /// </summary>
    void ConstantSyncMethod()
    {
        if (!isOn) return;

        if (isSyncPos)
        {
            //If you wanna sync more than 1 transform you use trans pos here...als you need diff transforms/thresholds/vars
            if (Vector3.Distance(transform.position, lastPos) > PosSyncThresh)
            {
                this.NetworksyncPos = transform.position;
                lastPos = transform.position;
            }
        }

        if (isSyncRot)
        {
            if (Vector3.Distance(transform.localEulerAngles, lastRot) > RotSyncThresh)
            {
                this.NetworksyncRot = transform.localEulerAngles;
                lastRot = transform.localEulerAngles;
            }
        }
        
        if (isSyncVel)
        {
            if (Vector3.Distance(rb.velocity, lastVel) > VelSyncThresh)
            {
                this.NetworksyncVel = rb.velocity;
                lastVel = rb.velocity;
            }
        }

        if (isSyncAngleVel)
        {
            if (Vector3.Distance(rb.angularVelocity, lastAngleVel) > AngleVelSyncThresh)
            {
                this.NetworksyncAngleVel = rb.angularVelocity;
                lastAngleVel = rb.angularVelocity;
            }
        }
    }

    private void UNetVersion()
    {
    }

    /// <summary>
    /// On a host, where a local client is active, the setter runs OnPos first so the host applies
    /// the value the way remote clients do; the guard stops the hook from re-entering this setter.
    /// </summary>
    public Vector3 NetworksyncPos
    {
        get
        {
            return this.syncPos;
        }
        set
        {
            Vector3 b = value;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.OnPos(value);
                base.syncVarHookGuard = false;
            }
            // Dirty bit 1 matches the position mask used in OnSerialize and OnDeserialize.
            base.SetSyncVar<UnityEngine.Vector3>(b, ref this.syncPos, 1u);
        }
    }

    public Vector3 NetworksyncRot
    {
        get
        {
            return this.syncRot;
        }
        set
        {
            Vector3 b = value;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.OnRot(value);
                base.syncVarHookGuard = false;
            }
            // Dirty bit 2 marks rotation.
            base.SetSyncVar<UnityEngine.Vector3>(b, ref this.syncRot, 2u);
        }
    }

    public Vector3 NetworksyncVel
    {
        get
        {
            return this.syncVel;
        }
        set
        {
            Vector3 b = value;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.OnVel(value);
                base.syncVarHookGuard = false;
            }
            // Dirty bit 4 marks velocity.
            base.SetSyncVar<UnityEngine.Vector3>(b, ref this.syncVel, 4u);
        }
    }

    public Vector3 NetworksyncAngleVel
    {
        get
        {
            return this.syncAngleVel;
        }
        set
        {
            Vector3 b = value;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard)
            {
                base.syncVarHookGuard = true;
                this.OnAngleVel(value);
                base.syncVarHookGuard = false;
            }
            // Dirty bit 8 marks angular velocity.
            base.SetSyncVar<UnityEngine.Vector3>(b, ref this.syncAngleVel, 8u);
        }
    }

    /// <summary>
    /// Runs for an incoming RPC message and calls RpcSetTransToSyncVarsForClientStart on the target
    /// object; it logs an error and returns if no client is active.
    /// </summary>
    protected static void InvokeRpcRpcSetTransToSyncVarsForClientStart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetTransToSyncVarsForClientStart called on server.");
            return;
        }
        ((NetworkTranform_Custom)obj).RpcSetTransToSyncVarsForClientStart();
    }

    /// <summary>
    /// Server-only sender: it writes the header fields, the RPC id and this object's netId, then
    /// sends on channel 0; the RPC takes no arguments.
    /// </summary>
    public void CallRpcSetTransToSyncVarsForClientStart()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetTransToSyncVarsForClientStart called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetTransToSyncVarsForClientStart);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendRPCInternal(networkWriter, 0, "RpcSetTransToSyncVarsForClientStart");
    }

    /// <summary>
    /// Registers the incoming RPC handler under its id, and registers this behaviour with
    /// NetworkCRC on channel 1, matching NetworkSettings above.
    /// </summary>
    static NetworkTranform_Custom()
    {
        kRpcRpcSetTransToSyncVarsForClientStart = -1545794145;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkTranform_Custom), kRpcRpcSetTransToSyncVarsForClientStart, new CmdDelegate(InvokeRpcRpcSetTransToSyncVarsForClientStart));
        NetworkCRC.RegisterBehaviour("NetworkTranform_Custom", 1);
    }

    /// <summary>
    /// With forceAll, all four vectors are written in a fixed order with no mask; otherwise the
    /// dirty mask is written once, before the first dirty field, then the dirty fields in bit
    /// order, e.g. mask 5 writes 5, position, velocity. If nothing is dirty, the mask is still
    /// written and false is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        if (forceAll)
        {
            writer.Write(this.syncPos);
            writer.Write(this.syncRot);
            writer.Write(this.syncVel);
            writer.Write(this.syncAngleVel);
            return true;
        }
        bool result = false;
        if ((syncVarDirtyBits & 1u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                result = true;
            }
            writer.Write(this.syncPos);
        }
        if ((syncVarDirtyBits & 2u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                result = true;
            }
            writer.Write(this.syncRot);
        }
        if ((syncVarDirtyBits & 4u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                result = true;
            }
            writer.Write(this.syncVel);
        }
        if ((syncVarDirtyBits & 8u) != 0u)
        {
            if (!result)
            {
                writer.WritePackedUInt32(this.syncVarDirtyBits);
                result = true;
            }
            writer.Write(this.syncAngleVel);
        }
        if (!result)
        {
            writer.WritePackedUInt32(this.syncVarDirtyBits);
        }
        return result;
    }

    /// <summary>
    /// Reads in exactly the order OnSerialize writes; the full-state branch assigns the fields
    /// without the hooks, while delta updates read the mask and pass each present vector to its
    /// hook, which stores and applies it.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            this.syncPos = reader.ReadVector3();
            this.syncRot = reader.ReadVector3();
            this.syncVel = reader.ReadVector3();
            this.syncAngleVel = reader.ReadVector3();
            return;
        }
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0)
        {
            this.OnPos(reader.ReadVector3());
        }
        if ((num & 2) != 0)
        {
            this.OnRot(reader.ReadVector3());
        }
        if ((num & 4) != 0)
        {
            this.OnVel(reader.ReadVector3());
        }
        if ((num & 8) != 0)
        {
            this.OnAngleVel(reader.ReadVector3());
        }
    }
}
