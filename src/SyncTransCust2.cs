/*
 * Replicates a transform's position and local Euler rotation, and optionally a rigidbody's
 * velocity, from the server to clients through UNet sync variables. On the server, Update calls
 * SendSyncInfo, which throttles sends and writes a value through the NetworkPos, NetworkRot or
 * NetworkVel setter only once it has moved past a threshold from the last value sent. Each setter
 * marks its own dirty bit (1, 2 or 4). OnSerialize then writes the dirty mask followed by only the
 * changed vectors, in Pos, Rot, Vel order, and OnDeserialize reads them back in that same order.
 * On clients, Update calls RecieveSyncInfo, which applies the received values either directly or
 * smoothed with Lerp, depending on the mode flags.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Networking;

public class SyncTransCust2 : NetworkBehaviour
{
	public Transform transToSync;
	public Rigidbody rbToSync;

	public bool isSyncingVel;
	public bool isRawSync;
	public bool isLerpSync;
	public bool isMoveTowardsSync;

	private float lastUpdateSendTime;
	private _LevelSettingsToPlayer lvlSetToPlayerScript;
	private Vector3 testlerptopostarget;

	[SyncVar(hook = "PosSV")]
    private Vector3 Pos = Vector3.zero;
	
	[SyncVar(hook = "RotSV")]
    private Vector3 Rot = Vector3.zero;
    
    [SyncVar(hook = "VelSV")]
    private Vector3 Vel = Vector3.zero;


	private Vector3 lastPosSent = Vector3.zero;
	private Vector3 lastRotSent = Vector3.zero;
	private Vector3 lastVelSent = Vector3.zero;
    /// <summary>
    /// A change smaller than these distances is not sent; the position threshold is also used for
    /// velocity.
    /// </summary>
    private float posSendThresh = 0.03f;
    private float RotSendThresh = 0.1f;
	
	public float rotLerpRate = 15.0f;
	public float posLerpRate = 15.0f;
	public bool isSyncingPos = true, isSyncingRot = true;
	/// <summary>
	/// Sets the minimum gap between throttled sends: at 20 the gap is 1/20 = 0.05 s.
	/// </summary>
	public float maxUpdatesASecond = 20f;

	void Start()
	{
		lvlSetToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
	
		if(transToSync == null)
		{
			transToSync = transform;
		}

		if(rbToSync == null && isSyncingVel)
		{
			rbToSync = transToSync.GetComponent<Rigidbody> ();
		}
		
		// Seeds the synced values with the starting pose by going through the property setters,
		// which also mark them dirty.
		NetworkPos = transToSync.position;
		NetworkRot = transToSync.localEulerAngles;
	}
	
	void Update()
	{
		if(transToSync == null)
		{
			return;
		}
	
		if(isServer)
		{
			SendSyncInfo();
		}
		else
		{
			RecieveSyncInfo();
		}
	}
	
	void SendSyncInfo()
	{
	
		if(lvlSetToPlayerScript == null)
		{
			// With no level settings object, sending is throttled locally; with one, only its
			// canSendNetUpdate flag decides.
			if(LimitMaxUpdatesSentPerSecond())
			{
				return;
			}
		}
		else if(!lvlSetToPlayerScript.canSendNetUpdate)
		{
			return;
		}
	
		if(isSyncingPos && Vector3.Distance(transToSync.position,lastPosSent) > posSendThresh)
	    {
			NetworkPos = transToSync.position;
			// Stores the value now held in Pos, so the next comparison measures movement since
			// this send.
			lastPosSent = Pos;
	    }
	
		// The distance is taken between Euler-angle vectors, so a turn from 359 to 1 degree counts
		// as a change of 358.
		if(isSyncingRot && Vector3.Distance(transToSync.localEulerAngles,lastRotSent) > RotSendThresh)
	    {
			NetworkRot = transToSync.localEulerAngles;
			lastRotSent = Rot;
	    }
        
		if(isSyncingVel && rbToSync != null)
	    {
			if(Vector3.Distance(rbToSync.velocity,lastVelSent) > posSendThresh)
			{
				NetworkVel = rbToSync.velocity;
				lastVelSent = Vel;
			}
	    }
	}
	
	void RecieveSyncInfo()
	{
		// The modes are not exclusive: if raw and lerp are both on, the lerp step runs after the
		// snap in the same frame.
		if(isRawSync)
		{
			if(isSyncingPos)
			{
				// A zero vector is treated as "nothing received yet", so an object truly at the
				// origin is never applied; a zero velocity is applied once a position has come.
				if(Pos != Vector3.zero)
				{
					transToSync.position = Pos;
				}
			}
			
			if(isSyncingRot)
			{
				if(Rot != Vector3.zero)
				{
					transToSync.localEulerAngles = Rot;
				}
			}
			
			if(isSyncingVel && rbToSync != null)
			{
				if(Vel != Vector3.zero || Pos != Vector3.zero)
				{
					rbToSync.velocity = Vel;
				}
			}
		}
	
		
		if(isLerpSync)
		{
			if(isSyncingPos)
			{
				if(Pos != Vector3.zero)
				{
					// Covers posLerpRate*deltaTime of the remaining gap each frame, which is 0.25
					// at a rate of 15 and 60 fps; Lerp clamps this fraction to 1 on long frames.
					transToSync.position = Vector3.Lerp(transToSync.position, Pos, posLerpRate*Time.deltaTime);
				}
			}
			
			if(isSyncingRot)
			{
				if(Rot != Vector3.zero)
				{
					transToSync.localRotation = Quaternion.Lerp(transToSync.localRotation, Quaternion.Euler(Rot), rotLerpRate*Time.deltaTime);
				}
			}
			
			if(isSyncingVel && rbToSync != null)
			{
				if(Vel != Vector3.zero || Pos != Vector3.zero)
				{
					rbToSync.velocity = Vector3.Lerp(rbToSync.velocity, Vel, posLerpRate*Time.deltaTime);
				}
			}
		}
		
		if(isMoveTowardsSync)
		{

		
		}
	}

	/// <summary>
	/// The hooks route each received value back through its setter; the hook guard there stops the
	/// setter from calling the hook again.
	/// </summary>
	void PosSV(Vector3 vec3)
	{
		NetworkPos = vec3;
	}
	
	void RotSV(Vector3 vec3)
	{
		NetworkRot = vec3;
	}
	
	void VelSV(Vector3 vec3)
	{
		NetworkVel = vec3;
	}

	bool LimitMaxUpdatesSentPerSecond()
	{
		// Returns true to skip this send. With a limit of 20 per second, a call 0.03 s after the
		// last send is skipped, and lastUpdateSendTime stays unchanged until 0.05 s have passed.
		if(Mathf.Abs(Time.time - lastUpdateSendTime) < 1/maxUpdatesASecond)
		{
			return true;
		}
		lastUpdateSendTime = Time.time;
		return false;
	}

	void UNetVersion()
    {
    }

	public Vector3 NetworkPos
    {
        get
		{ 
			return Pos;
		}
        [param: In]
        set
        {
            Vector3 b = value;
            uint dirtyBit = 1;
            // The guard is set around the hook call so that the hook's own call back into this
            // setter skips the hook and only stores the value.
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) 
			{
                base.syncVarHookGuard = true;
                PosSV(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<Vector3>(b, ref Pos, dirtyBit);
        }
    }

	public Vector3 NetworkRot
    {
        get
		{ 
			return Rot;
		}
        [param: In]
        set
        {
            Vector3 b = value;
            uint dirtyBit = 2;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) 
			{
                base.syncVarHookGuard = true;
                RotSV(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<Vector3>(b, ref Rot, dirtyBit);
        }
    }

	public Vector3 NetworkVel
    {
        get
		{ 
			return Vel;
		}
        [param: In]
        set
        {
            Vector3 b = value;
            uint dirtyBit = 4;
            if (NetworkServer.localClientActive && !base.syncVarHookGuard) 
			{
                base.syncVarHookGuard = true;
                VelSV(value);
                base.syncVarHookGuard = false;
            }
            base.SetSyncVar<Vector3>(b, ref Vel, dirtyBit);
        }
    }
    
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // The full state has no mask and carries all three vectors in a fixed order, which matches
        // the initialState branch of OnDeserialize.
        if (forceAll)
        {
            writer.Write(Pos);
			writer.Write(Rot);
			writer.Write(Vel);
            return true;
        }
        bool dirty = false;
        // The mask is written once, before the first dirty vector. If none is dirty, it is still
        // written at the end, because the reader always reads one.
        if ((base.syncVarDirtyBits & 1u) != 0u) 
		{
            if (!dirty) 
			{
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirty = true;
            }
            writer.Write(Pos);
        }
        if ((base.syncVarDirtyBits & 2u) != 0u) 
		{
            if (!dirty) 
			{
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirty = true;
            }
            writer.Write(Rot);
        }
        if ((base.syncVarDirtyBits & 4u) != 0u) 
		{
            if (!dirty) 
			{
                writer.WritePackedUInt32(base.syncVarDirtyBits);
                dirty = true;
            }
            writer.Write(Vel);
        }
        if (!dirty)
        {
            writer.WritePackedUInt32(base.syncVarDirtyBits);
        }
        return dirty;
    }
    
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        if (initialState)
        {
            Pos = reader.ReadVector3();
			Rot = reader.ReadVector3();
			Vel = reader.ReadVector3();
            return;
        }
        // The mask bits are checked in the writer's order, so each vector is read only if it was
        // written.
        int num = (int)reader.ReadPackedUInt32();
        if ((num & 1) != 0) 
		{
            PosSV(reader.ReadVector3());
        }
        if ((num & 2) != 0) 
		{
            RotSV(reader.ReadVector3());
        }
        if ((num & 4) != 0) 
		{
            VelSV(reader.ReadVector3());
        }
    }
}
