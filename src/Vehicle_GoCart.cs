/*
 * Sets up a networked go-cart's wheel colliders so that on Awake all four wheels get 1000 brake
 * torque and no motor torque, which holds the cart still until other code changes them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Vehicle_GoCart : NetworkBehaviour{

	public WheelCollider wColFL;
	public WheelCollider wColFR;
	public WheelCollider wColBL;
	public WheelCollider wColBR;

	public GameObject wRenFL;
	public GameObject wRenFR;
	public GameObject wRenBL;
	public GameObject wRenBR;

	public Transform driverAttachTrans;

	public Rigidbody rb;

	void Awake(){
		wColFL.brakeTorque = 1000;
		wColFR.brakeTorque = 1000;
		wColBL.brakeTorque = 1000;
		wColBR.brakeTorque = 1000;

		wColFL.motorTorque = 0;
		wColFR.motorTorque = 0;
		wColBL.motorTorque = 0;
		wColBR.motorTorque = 0;
	}

    void UNetVersion()
    {

    }

    /// <summary>
    /// Writes nothing to the network stream and returns false, so this behaviour never marks any
    /// state as changed.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVar = false;
        return wroteSyncVar;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
} 
