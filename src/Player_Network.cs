/*
 * Keeps a networked player's position, rotation, weapon aim and rigidbody velocity the same on
 * every client under UNET. Each physics step, the owning client compares its current values with
 * the last ones it sent. When a value has moved past a threshold, it sends that value to the
 * server in a Command. The server writes it into a SyncVar, which reaches the other clients
 * through the hooks at the bottom. On those clients, Update eases each remote copy toward the
 * synced values, and FixedUpdate copies the synced velocity onto its rigidbody.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// Channel 1 carries these SyncVar updates, and UNET sends them at most once every 0.05 seconds.
/// </summary>
[NetworkSettings (channel = 1, sendInterval = 0.05f)]
public class Player_Network : NetworkBehaviour 
{
    /// <summary>
    /// This is a per-second rate scaled by Time.deltaTime: at 0.02 s per frame, 15 moves the copy
    /// 30% of the remaining gap each frame.
    /// </summary>
    public float movementLerpRate = 15;
    public float rotationLerpRate = 15;
    /// <summary>
    /// These components and objects are switched off only on copies that this client does not own.
    /// </summary>
    public Behaviour[] compsToDisable;
    public GameObject[] gmToDisable;
    
    /// <summary>
    /// Holds the same PlayerMovement component as playerMovementScript; its v3Rotate vector is what
    /// gets sent and eased as weapon aim.
    /// </summary>
    PlayerMovement weaponEulerAnglesScript;

    [SyncVar (hook = "OnPlayerVelSynced")]
    Vector3 syncPlayerVelocity;

    Rigidbody rb;


    /// <summary>
    /// Position is synced one axis at a time, so a move along a single axis sends only one float.
    /// </summary>
    [SyncVar (hook = "OnPlayerPosXSynced")]
	float syncPlayerLocalPosX;

    [SyncVar (hook = "OnPlayerPosYSynced")]
    float syncPlayerLocalPosY;

    [SyncVar (hook = "OnPlayerPosZSynced")]
    float syncPlayerLocalPosZ;

	Transform playerTranform;

	[SyncVar (hook = "OnPlayerRotXSynced")]
    float syncPlayerRotationX;

    [SyncVar (hook = "OnPlayerRotYSynced")]
    float syncPlayerRotationY;

    [SyncVar (hook = "OnPlayerRotZSynced")]
    float syncPlayerRotationZ;

    [SyncVar (hook = "OnWeaponRotXSynced")]
    float syncPlayerWeaponRotationX;

    [SyncVar (hook = "OnWeaponRotYSynced")]
    float syncPlayerWeaponRotationY;


    //Cach
    float lastPlayerPosX;
    float lastPlayerPosY;
    float lastPlayerPosZ;
    float lastPlayerRotX;
    float lastPlayerRotY;
    float lastPlayerRotZ;
    float lastWeaponRotX;
    float lastWeaponRotY;

    /// <summary>
    /// Per-axis position change (and velocity distance) needed before a send: with last x 2.00, a
    /// new x of 2.02 stays quiet and 2.04 is sent.
    /// </summary>
    float posThreshold = 0.03f;
    float rotThreshold = 1f;

    //Buffer of rotations
    List<float> syncPlayerRotXList = new List<float>();
    List<float> syncPlayerRotYList = new List<float>();
    List<float> syncPlayerRotZList = new List<float>();
    List<float> syncWeaponRotList = new List<float>();
    /// <summary>
    /// The active rotation threshold in degrees; SetCloseEnoughThreshold switches it between the
    /// two values below.
    /// </summary>
    float closeEnough = 1f;
    float closeEnoughStart     = 1f;
    float closeEnoughLaser     = 0.05f;

    //Player Vel
    Vector3 lastPlaerVel;
    /// <summary>
    /// The hooks only store these two flags; no logic in this class reads them.
    /// </summary>
    [SyncVar (hook = "OnSyncPlayerBoolChange")]
    public bool syncPlayer = true;

    NetworkClient nClient;
    int latency;
    public Text latencyText;
    public Text fpsText;
    float fps;

    PlayerMovement playerMovementScript;
    Text debugText;
    
    [SyncVar (hook = "OnSyncLocalPositionBoolChange")]
    public bool syncLocalPosition;
    
    Player_Shoot_secondAttempt playerShootScript;
    _LevelSettingsToPlayer levelSettingsToPlayerScript;

    // Use this for initialization
    void Start ()
    {
        playerShootScript = this.GetComponent<Player_Shoot_secondAttempt>();
        // FixedUpdate reads canSendNetUpdate from this object, so a _LevelSettingsToPlayer must
        // exist in the scene.
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();

        // This must run before the first Update, since it also caches playerTranform, which every
        // send and ease method reads.
        DisableElements();
        nClient = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().client;
		weaponEulerAnglesScript = GetComponent <PlayerMovement> ();

        if (!isLocalPlayer)
        {
            // Copies owned by other clients are moved to layer 10.
            gameObject.layer = 10;
        }

        rb = GetComponent<Rigidbody>();

        playerMovementScript = GetComponent<PlayerMovement>();
    }

    void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            // While the level settings block sending, the owner sends nothing, and remote copies
            // keep easing toward the values last synced.
            if (!levelSettingsToPlayerScript.canSendNetUpdate)
                return;

            SendPlayerPosition();
            SendRotationNew();
            SendWeaponRotation();
            SendPlayerVelocty();
        }
        else
        {
            // Remote copies get the synced velocity every physics step, so their physics continues
            // between position updates.
            GetPlayerVelocity();
        }
    }

    void Update()
    {
        if (!isLocalPlayer)
        {
            LerpPlayerPosition();
            LerpRotationNew();
            LerpWeaponRotation(); 
        }

        if (isLocalPlayer)
        {
            // Only the owner's threshold matters, because only the owner runs the send checks that
            // use it.
            SetCloseEnoughThreshold();
        }
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.Log("Disconnected from server: " + info);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;
    }

    /// <summary>
    /// Besides caching the transform, this deactivates listed objects and disables listed
    /// components, skipping null component entries, so a remote copy does not run owner-only parts.
    /// </summary>
    void DisableElements()
    {
        playerTranform = GetComponent<Transform>();
        if (!isLocalPlayer)
        {
            for (int i = 0; i < gmToDisable.Length; i++)
            {
                gmToDisable[i].SetActive(false);
            }

            if (compsToDisable.Length > 0)
            {
                for (int i = 0; i < compsToDisable.Length; ++i)
                {
                    if (compsToDisable[i] != null)
                    {
                        compsToDisable[i].enabled = false;
                    }
                }
            }           
        }
    }

    /// <summary>
    /// Aiming tightens the rotation threshold from 1 degree to 0.05 degrees for both body and
    /// weapon: with last 10.00 and current 10.03, nothing is sent while aiming, and a change to
    /// 10.06 is.
    /// </summary>
    void SetCloseEnoughThreshold()
    {
        if (playerShootScript.isAiming)
        {
            if (closeEnough != closeEnoughLaser)
            {
                closeEnough = closeEnoughLaser;
            }
        }
        else if(closeEnough != closeEnoughStart)
        {
            closeEnough = closeEnoughStart;
        }
    }

    #region Player Velocity

    void GetPlayerVelocity()
    {
        rb.velocity = syncPlayerVelocity;
    }

    [Command]
    void CmdProvidePlayerVelToServer(Vector3 _rbVel)
    {
        // Runs on the server; setting the SyncVar sends the value on to every client.
        syncPlayerVelocity = _rbVel;
    }

    [ClientCallback]
    void SendPlayerVelocty()
    {
        if (!NetworkClient.active)
            return;

        if (Vector3.Distance(rb.velocity, lastPlaerVel) > posThreshold)
        {
            CmdProvidePlayerVelToServer(rb.velocity);
            lastPlaerVel = rb.velocity;
        }

    }

    #endregion

    #region Player Position

    /// <summary>
    /// Within 9 units, the copy glides toward the synced position; at 9 units or more it jumps
    /// there at once.
    /// </summary>
    void LerpPlayerPosition()
	{
		Vector3 posDelta = new Vector3(syncPlayerLocalPosX, syncPlayerLocalPosY, syncPlayerLocalPosZ); 

		if(Vector3.Distance(playerTranform.localPosition, posDelta) < 9)
		{
			playerTranform.localPosition = Vector3.Lerp(playerTranform.localPosition, posDelta, Time.deltaTime * movementLerpRate);
		}
		else
		{
			playerTranform.localPosition = posDelta;
		}
	}

    [Command]
    void CmdProvidePlayerPosXToServer(float _posX)
    {
        syncPlayerLocalPosX = _posX;
    }

    [Command]
    void CmdProvidePlayerPosYToServer(float _posY)
    {
        syncPlayerLocalPosY = _posY;
    }

    [Command]
    void CmdProvidePlayerPosZToServer(float _posZ)
    {
        syncPlayerLocalPosZ = _posZ;
    }
    

    [ClientCallback]
	void SendPlayerPosition()
	{
		if (!NetworkClient.active)
			return;

        if (Mathf.Abs(lastPlayerPosX - playerTranform.localPosition.x) > posThreshold)
        {
            CmdProvidePlayerPosXToServer(playerTranform.localPosition.x);
            lastPlayerPosX = playerTranform.localPosition.x;
        }

        if (Mathf.Abs(lastPlayerPosY - playerTranform.localPosition.y) > posThreshold)
        {
            CmdProvidePlayerPosYToServer(playerTranform.localPosition.y);
            lastPlayerPosY = playerTranform.localPosition.y;
        }

        if (Mathf.Abs(lastPlayerPosZ - playerTranform.localPosition.z) > posThreshold)
        {
            CmdProvidePlayerPosZToServer(playerTranform.localPosition.z);
            lastPlayerPosZ = playerTranform.localPosition.z;
        }

    }
    #endregion

    #region Player Rotation

    void LerpRotationNew()
    {
        LerpRotationFloatNew(syncPlayerRotationX, syncPlayerRotationY, syncPlayerRotationZ);
    }

    void LerpRotationFloatNew(float _rotX, float _rotY, float _rotZ)
    {
        Vector3 rotDelta = new Vector3(_rotX, _rotY, _rotZ);
        // Quaternion.Lerp takes the short way round, so synced angles of 359 and 1 blend across 0
        // and not through 180.
        playerTranform.localRotation = Quaternion.Lerp(playerTranform.localRotation, Quaternion.Euler(rotDelta), Time.deltaTime * rotationLerpRate);
    }

    [Command]
    void CmdProvideRotXToServer(float _roation)
    {
        syncPlayerRotationX = _roation;
    }

    [Command]
    void CmdProvideRotYToServer(float _roation)
    {
        syncPlayerRotationY = _roation;
    }

    [Command]
    void CmdProvideRotZToServer(float _roation)
    {
        syncPlayerRotationZ = _roation;
    }

    [ClientCallback]
    void SendRotationNew()
    {
        if (!NetworkClient.active)
            return;

        // Euler angles are compared raw, so a wrap from 359 to 1 counts as a change of 358 and is
        // always sent.
        if (CheckIfBeyondThreshold(playerTranform.localEulerAngles.x, lastPlayerRotX))
        {
            // The cache is updated before the Command, so the value sent and the value stored are
            // the same reading.
            lastPlayerRotX = playerTranform.localEulerAngles.x;
            CmdProvideRotXToServer(lastPlayerRotX);
        }

        if (CheckIfBeyondThreshold(playerTranform.localEulerAngles.y, lastPlayerRotY))
        {
            lastPlayerRotY = playerTranform.localEulerAngles.y;
            CmdProvideRotYToServer(lastPlayerRotY);
        }

        if (CheckIfBeyondThreshold(playerTranform.localEulerAngles.z, lastPlayerRotZ))
        {
            lastPlayerRotZ = playerTranform.localEulerAngles.z;
            CmdProvideRotZToServer(lastPlayerRotZ);
        }

    }

    /// <summary>
    /// Returns true when the two angles differ by more than the current closeEnough, strictly
    /// greater.
    /// </summary>
    bool CheckIfBeyondThreshold(float rot1, float rot2)
    {
        if (Mathf.Abs(rot1 - rot2) > closeEnough)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Weapon Rotation
    void LerpWeaponRotation()
	{
        LerpWeaponRotationFloat(syncPlayerWeaponRotationX, syncPlayerWeaponRotationY);
    }

	void LerpWeaponRotationFloat(float _rotAngleX, float _rotAngleY)
	{
        Vector3 weaponRot = new Vector3(_rotAngleX, _rotAngleY, 0);
        // Vector3.Lerp eases the angles as plain numbers, and z is always pushed toward 0.
        weaponEulerAnglesScript.v3Rotate = Vector3.Lerp(weaponEulerAnglesScript.v3Rotate, weaponRot, Time.deltaTime * rotationLerpRate);
    }

    [Command]
    void CmdProvideWeaponRotXToServer(float _weaponRoation)
    {
        syncPlayerWeaponRotationX = _weaponRoation;
    }

    [Command]
    void CmdProvideWeaponRotYToServer(float _weaponRoation)
    {
        syncPlayerWeaponRotationY = _weaponRoation;
    }

    [ClientCallback]
    void SendWeaponRotation()
    {
        if (!NetworkClient.active)
            return;

        // Weapon aim uses the same aiming-dependent threshold as body rotation.
        if (CheckIfBeyondThreshold(weaponEulerAnglesScript.v3Rotate.x, lastWeaponRotX))
        {
            lastWeaponRotX = weaponEulerAnglesScript.v3Rotate.x;
            CmdProvideWeaponRotXToServer(lastWeaponRotX);
        }

        if (CheckIfBeyondThreshold(weaponEulerAnglesScript.v3Rotate.y, lastWeaponRotY))
        {
            lastWeaponRotY = weaponEulerAnglesScript.v3Rotate.y;
            CmdProvideWeaponRotYToServer(lastWeaponRotY);
        }
    }

    #endregion

    #region Hooks X
    /// <summary>
    /// With a hook set, UNET does not store the incoming value itself, so each hook writes it back
    /// into its SyncVar.
    /// </summary>
    [Client]
    void OnPlayerRotXSynced(float _latestPlayerRotX)
    {
        syncPlayerRotationX = _latestPlayerRotX;
    }

    [Client]
    void OnPlayerRotYSynced(float _latestPlayerRotY)
    {
        syncPlayerRotationY = _latestPlayerRotY;
    }

    [Client]
    void OnPlayerRotZSynced(float _latestPlayerRotZ)
    {
        syncPlayerRotationZ = _latestPlayerRotZ;
    }

    [Client]
    void OnWeaponRotXSynced(float _latestWeaponRot)
    {
        syncPlayerWeaponRotationX = _latestWeaponRot;
        // Besides storing X, this appends every received X value to syncWeaponRotList.
        syncWeaponRotList.Add(syncPlayerWeaponRotationX);
    }

    [Client]
    void OnWeaponRotYSynced(float _latestWeaponRot)
    {
        syncPlayerWeaponRotationY = _latestWeaponRot;
    }

    [Client]
    void OnPlayerVelSynced(Vector3 _vel)
    {
        syncPlayerVelocity = _vel;
    }

    [Client]
    void OnPlayerPosXSynced(float _pos)
    {
        syncPlayerLocalPosX = _pos;
    }

    [Client]
    void OnPlayerPosYSynced(float _pos)
    {
        syncPlayerLocalPosY = _pos;
    }

    [Client]
    void OnPlayerPosZSynced(float _pos)
    {
        syncPlayerLocalPosZ = _pos;
    }

    /// <summary>
    /// Stores the new flag, as the other hooks do.
    /// </summary>
    void OnSyncPlayerBoolChange(bool _syncPlayer)
    {
        syncPlayer = _syncPlayer;
    }

    void OnSyncLocalPositionBoolChange(bool _syncLocalPosition)
    {
        syncLocalPosition = _syncLocalPosition;
    }
    #endregion
}
