/*
 * Keeps a player object in step across a Unity UNET session and shows ping, server IP and FPS on a
 * pause overlay. On the local player's copy, FixedUpdate reads position, the three rotation
 * angles, the weapon holder's pitch and the rigidbody velocity. Each value is sent to the server
 * by a Command once it has moved past a threshold. The server stores it in a SyncVar, which
 * replicates to every client. There the hook stores it on remote copies, Update lerps their
 * transforms toward it, and FixedUpdate copies the velocity into their rigidbody. Start caches the
 * scene lookups that the per-frame methods rely on.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Puts this behaviour's network traffic on channel 0 and gives its SyncVar updates a send interval
/// of 0.5 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.5f)]
public class Player_NetworkBeforRevert : NetworkBehaviour
{

    #region Fields
    /// <summary>
    /// Multiplied by Time.deltaTime to give the lerp fraction: at 60 fps, 15/60 = 0.25, so a remote
    /// copy covers a quarter of the remaining gap each frame.
    /// </summary>
    public float movementLerpRate = 15;
    public float rotationLerpRate = 15;
    /// <summary>
    /// Components in this array are switched off only on copies that are not the local player, and
    /// null entries are skipped.
    /// </summary>
    public Behaviour[] compsToDisable;
    public GameObject[] gmToDisable;
    PlayerMovement weaponEulerAnglesScript;

    /// <summary>
    /// Written by the server from the local player's Command, then applied straight to the remote
    /// rigidbody in FixedUpdate.
    /// </summary>
    [SyncVar(hook = "OnPlayerVelSynced")]
    Vector3 syncPlayerVelocity;
    Rigidbody rb;

    [SyncVar(hook = "OnPlayerPosSynced")]
    Vector3 syncPlayerPosition;
    /// <summary>
    /// One distance threshold used both for position and for velocity vectors.
    /// </summary>
    float posThreshold = 0.03f;


    [SyncVar(hook = "OnPlayerRotXSynced")]
    float syncPlayerRotationX;
    [SyncVar(hook = "OnPlayerRotYSynced")]
    float syncPlayerRotationY;
    [SyncVar(hook = "OnPlayerRotZSynced")]
    float syncPlayerRotationZ;
    float rotThreshold = 1f;

    [SyncVar(hook = "OnWeaponRotSynced")]
    float syncPlayerWeaponRotationX;
    Transform WeaponHolderTrans;

    // Catches last values
    Vector3 lastPlaerPos;
    /// <summary>
    /// Last values actually sent, so a Command goes out only when the current value differs from
    /// these by more than the threshold.
    /// </summary>
    float lastPlayerRotX, lastPlayerRotY, lastPlayerRotZ;
    float lastWeaponRotX;
    Vector3 lastPlayerVel;

    // Server connected userData
    [SyncVar(hook = "OnServerIpSynced")]
    string serverIP = "000.000.0.000";

    /// <summary>
    /// Current rotation threshold in degrees, switched between closeEnoughStart (1) and
    /// closeEnoughLaser (0.05) by SetCloseEnoughThreshold.
    /// </summary>
    float closeEnough = 1; // Accuracy
    float closeEnoughStart = 1; // Accuracy

    NetworkClient nClient;
    float closeEnoughLaser = .05f;
    int latency;

    public Text latencyText;
    public Text serverIpText;
    public Text fpsText;
    /// <summary>
    /// Holds a smoothed frame time in seconds, not frames per second; it is inverted only for
    /// display.
    /// </summary>
    float fps;
    SceneManager sceneManager;
    PlayerMovement playerMovementScript;
    Text debugText;

    /// <summary>
    /// When false, no values are sent or lerped on any copy, but latency and FPS still update.
    /// </summary>
    [SyncVar(hook = "OnSyncPlayerBoolChange")]
    public bool syncPlayer = true;

    /// <summary>
    /// Picks local or world space for both sending and lerping; because it is a SyncVar, sender and
    /// receivers use the same space.
    /// </summary>
    [SyncVar(hook = "OnSyncLocalPositionBoolChange")]
    public bool syncLocalPosition;
    #endregion Fields

    #region UNET
    void Start()
    {
        
        // Start needs a PlayerMovement with a WeaponHolder on this object, and scene objects named
        // "_NetworkManager", "Latency Text", "SceneManager", "FPS Text" and "DebugText"; Find
        // returns null if one is missing.
        WeaponHolderTrans = GetComponent<PlayerMovement>().WeaponHolder.transform;

        DisableElements();
        nClient = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().client;
        latencyText = GameObject.Find("Latency Text").GetComponent<Text>();
        serverIpText = GameObject.Find("SceneManager").GetComponent<SceneManager>().serverIpText;
        fpsText = GameObject.Find("FPS Text").GetComponent<Text>();
        weaponEulerAnglesScript = GetComponent<PlayerMovement>();
        debugText = GameObject.Find("DebugText").GetComponent<Text>();
        sceneManager = GameObject.Find("SceneManager").GetComponent<SceneManager>();

        if (!isLocalPlayer)
        {
            // Remote copies go to layer 10 so they can be told apart from the local player.
            gameObject.layer = 10; // PlayerRemote Layer
        }

        rb = GetComponent<Rigidbody>();

        // Overlay texts stay hidden until the pause panel is opened with Escape.
        latencyText.enabled = false;
        serverIpText.enabled = false;
        fpsText.enabled = false;


        playerMovementScript = GetComponent<PlayerMovement>();
        // Only the server instance writes serverIP; the SyncVar then carries it to clients and
        // fires OnServerIpSynced there.
        if (isServer)
        {
           
            serverIP = Network.player.ipAddress.ToString();

        }

    }
    void FixedUpdate()
    {
        if (syncPlayer)
        {
            if (isLocalPlayer)
            {
                SendPlayerPosition();
                SendRotation();
                SendWeaponRotation();
                SendPlayerVelocty();

            }
            if (!isLocalPlayer)
            {
                // Runs every physics step, so the remote body keeps moving at the last synced
                // velocity between updates while Update also lerps its position.
                GetPlayerVelocity();
            }
        }
    }
    void Update()
    {
        if (syncPlayer)
        {
            if (!isLocalPlayer)
            {
                LerpPlayerPosition();
                LerpRotation();
                LerpWeaponRotation();
            }

            if (isLocalPlayer)
            {
                SetCloseEnoughThreshold();
            }
        }

        DisplayLatency();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Enable FPS display, latency, ip
            if (sceneManager.escapePressed)
            {
                latencyText.enabled = true;
                serverIpText.enabled = true;
                fpsText.enabled = true;
            }
            else // Disable again when no focus on pause panel
            {
                latencyText.enabled = false;
                serverIpText.enabled = false;
                fpsText.enabled = false;
            }
        }

        if (sceneManager.escapePressed)
        {
            // Exponential moving average with factor 0.1. For example, with fps 0.02 and deltaTime
            // 0.01 it becomes 0.019, shown as 53. Starting from 0 with deltaTime 0.016 it first
            // gives 0.0016 and shows 625, then settles.
            fps += (Time.deltaTime - fps) * 0.1f;

            fpsText.text = "FPS " + Mathf.RoundToInt(1f / fps);
        }

    }
    /// <summary>
    /// Unity Message: Called when the client has disconnected from the server.
    /// </summary>
    /// <param name="info">the reason for the disconnect</param>
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.Log("Disconnected from server: " + info);
        // Frees the cursor so menus can be used after losing the connection.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

    }
    void DisableElements()
    {
        if (!isLocalPlayer)
        {
            foreach (GameObject game in gmToDisable)
            {
                game.SetActive(false);
            }
            if (compsToDisable.Length > 0)
            {
                foreach (Behaviour comp in compsToDisable)
                {
                    if (comp != null)
                        comp.enabled = false;
                }
            }
        }
    }
    void SetCloseEnoughThreshold()
    {
        // The two checks write closeEnough only when it needs to change. Aiming lowers the
        // threshold so small rotations are sent while aiming.
        if (playerMovementScript.isAiming && closeEnough != closeEnoughLaser)
            closeEnough = closeEnoughLaser;
        else if (!playerMovementScript.isAiming && closeEnough != closeEnoughStart)
            closeEnough = closeEnoughStart;

    }
    #endregion UNET

    #region Player sync Velocity
    void GetPlayerVelocity()
    {
        rb.velocity = syncPlayerVelocity;
    }

    [Command] // Clinet calls Server
    void CmdProvidePlayerVelToServer(Vector3 _rbVel)
    {
        syncPlayerVelocity = _rbVel;
    }

    // Only called on client
    [ClientCallback]
    void SendPlayerVelocty()
    {
        if (!NetworkClient.active) return;

        if (isLocalPlayer)
        {
            // Compares whole velocity vectors: going from (0,0,0) to (0,0,0.02) gives distance
            // 0.02, which is under 0.03, so nothing is sent.
            if (Vector3.Distance(rb.velocity, lastPlayerVel) > posThreshold)
            {
                CmdProvidePlayerVelToServer(rb.velocity);
                lastPlayerVel = rb.velocity;
            }
        }
    }
    #endregion Player sync Velocity

    #region Player Sync Position
    void LerpPlayerPosition()
    {
        if (!isLocalPlayer)
        {
            if (syncLocalPosition)
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, syncPlayerPosition, Time.deltaTime * movementLerpRate);
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, syncPlayerPosition, Time.deltaTime * movementLerpRate);
            }

        }
    }

    [Command] // Clinet calls Server
    void CmdProvidePlayerPosToServer(Vector3 _position)
    {
        syncPlayerPosition = _position;
    }

    // Only called on client
    [ClientCallback]
    void SendPlayerPosition()
    {
        // Each Send method returns early when no client is active.
        if (!NetworkClient.active) return;

        if (syncLocalPosition)
        {
            if (isLocalPlayer)
            {
                // lastPlaerPos holds whichever space was last sent, so after syncLocalPosition
                // changes the first comparison mixes local and world values.
                if (Vector3.Distance(transform.localPosition, lastPlaerPos) > posThreshold)
                {
                    CmdProvidePlayerPosToServer(transform.localPosition);
                    lastPlaerPos = transform.localPosition;
                }
            }
        }
        else
        {
            if (isLocalPlayer)
            {
                if (Vector3.Distance(transform.position, lastPlaerPos) > posThreshold)
                {
                    CmdProvidePlayerPosToServer(transform.position);
                    lastPlaerPos = transform.position;
                }
            }
        }
    }
    #endregion Player Sync Position

    #region Player rotation
    void LerpRotation()
    {
        // Rebuilds one rotation from three separately synced angles; each may arrive in a
        // different update.
        Vector3 lerpRotVector = new Vector3(syncPlayerRotationX, syncPlayerRotationY, syncPlayerRotationZ);
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(lerpRotVector), Time.deltaTime * rotationLerpRate);

    }

    // Change the Player rotation: x only
    [Command] // Clinet calls Server
    void CmdProvideRotXToServer(float _roationX)
    {
        syncPlayerRotationX = _roationX;
    }
    [Command] // Clinet calls Server
    void CmdProvideRotYToServer(float _roationY)
    {
        syncPlayerRotationY = _roationY;

    }

    [Command] // Clinet calls Server    
    void CmdProvideRotZToServer(float _roationZ)
    {
        syncPlayerRotationZ = _roationZ;
    }

    // Only called on client
    [ClientCallback]
    void SendRotation()
    {
        if (!NetworkClient.active) return;

        // Unity reports local Euler angles in 0–360, so turning from 359 to 1 gives a difference
        // of 358 and is sent.
        if (CheckIfBeyondThreshold(transform.localEulerAngles.x, lastPlayerRotX))
        {
            lastPlayerRotX = transform.localEulerAngles.x;
            CmdProvideRotXToServer(lastPlayerRotX);
        }

        if (CheckIfBeyondThreshold(transform.localEulerAngles.y, lastPlayerRotY))
        {
            lastPlayerRotY = transform.localEulerAngles.y;
            CmdProvideRotYToServer(lastPlayerRotY);
        }

        if (CheckIfBeyondThreshold(transform.localEulerAngles.z, lastPlayerRotZ))
        {
            lastPlayerRotZ = transform.localEulerAngles.z;
            CmdProvideRotZToServer(lastPlayerRotZ);
        }
    }

    /// <summary>
    /// Checks if the current rotation is beyond the last rotation by the threshold
    /// Returns true if distance is greater than threshold. 
    /// </summary>
    /// <param name="rot1"></param>
    /// <param name="rot2"></param>
    /// <returns></returns>
    bool CheckIfBeyondThreshold(float rot1, float rot2)
    {
        // With closeEnough 1, angles 10.4 and 10 differ by 0.4 and return false; with 0.05 while
        // aiming the same change returns true.
        if (Mathf.Abs(rot1 - rot2) > closeEnough)
        {
            return true;
        }
        else
            return false;
    }
    #endregion Player rotation

    /// Clients Calls Server
    #region Weapon rotation
    void LerpWeaponRotation()
    {
        // Only pitch is synced; yaw and roll of the remote weapon holder are forced to zero.
        Vector3 weaponNewRot = new Vector3(syncPlayerWeaponRotationX, 0, 0);
        WeaponHolderTrans.localRotation = Quaternion.Lerp(WeaponHolderTrans.localRotation, Quaternion.Euler(weaponNewRot), Time.deltaTime * rotationLerpRate);
    }

    // Change the weapon rotation: x only

    [Command] // Clinet calls Server    
    void CmdProvideWeaponRotXToServer(float _weaponRoation)
    {
        syncPlayerWeaponRotationX = _weaponRoation;
    }
    // Only called on client
    [ClientCallback]
    void SendWeaponRotation()
    {
        if (!NetworkClient.active) return;

        // Uses the same aim-dependent closeEnough as the body rotation.
        if (CheckIfBeyondThreshold(WeaponHolderTrans.localEulerAngles.x, lastWeaponRotX))
        {
            lastWeaponRotX = WeaponHolderTrans.localEulerAngles.x;
            CmdProvideWeaponRotXToServer(lastWeaponRotX);
        }
    }
    #endregion Weapon rotation

    /// Server Calls Client ... Get the latest value from the server
    #region Hook function 
    /// <summary>
    /// Only called on clients / We Get the latest position from server
    /// </summary>
    /// <param name="_latestPlayerRot"></param>
    [Client] void OnPlayerRotXSynced(float _latestPlayerRot)
    {
        // In UNET a SyncVar with a hook is not assigned automatically, so the hook must store the
        // value; the local player skips this and ignores its own values coming back.
        if (!isLocalPlayer)
        {
            syncPlayerRotationX = _latestPlayerRot;
        }
    }
    [Client] void OnPlayerRotYSynced(float _latestPlayerRot)
    {
        if (!isLocalPlayer)
        {
            syncPlayerRotationY = _latestPlayerRot;
        }
    }
    [Client] void OnPlayerRotZSynced(float _latestPlayerRot)
    {
        if (!isLocalPlayer)
        {
            syncPlayerRotationZ = _latestPlayerRot;
        }
    }
    [Client] void OnWeaponRotSynced(float _latestWeaponRot)
    {
        if (!isLocalPlayer)
        {
            syncPlayerWeaponRotationX = _latestWeaponRot;
        }
    }
    [Client] void OnPlayerVelSynced(Vector3 _vel)
    {
        if (!isLocalPlayer)
        {
            syncPlayerVelocity = _vel;
        }
    }
    [Client] void OnPlayerPosSynced(Vector3 _pos)
    {
        if (!isLocalPlayer)
        {
            syncPlayerPosition = _pos;
        }
    }

    #endregion Hook function

    #region User Data
    void DisplayLatency()
    {

        if (isLocalPlayer)
        {
            // GetRTT gives the round-trip time in milliseconds to the server; only the local
            // player's copy updates the shared text.
            latency = nClient.GetRTT();
            latencyText.text = "Ping: " + latency.ToString();
        }
    }
    void OnServerIpSynced(string _serverIP)
    {
        serverIP = _serverIP;
        // Hides both texts again after setting the label, so a late IP update closes an open
        // overlay.
        serverIpText.text = "Server IP Address (LAN) = " + serverIP;

        latencyText.enabled = false;
        serverIpText.enabled = false;
    }
    #endregion User Data

    #region Toggle sync 
    void OnSyncPlayerBoolChange(bool _syncPlayer)
    {
        // Stores the value itself, since UNET leaves that to the hook.
        syncPlayer = _syncPlayer;
    }
    void OnSyncLocalPositionBoolChange(bool _syncLocalPosition)
    {
        syncLocalPosition = _syncLocalPosition;
    }
    #endregion Toggle sync 
    void UNetVersion()
    {

    }

}
