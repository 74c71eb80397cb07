/*
 * Tracks a player's synced health, plays hurt sounds, and turns damage into death and respawn
 * events. TakeDamage lowers health and, on a kill, sends commands that print the cause of death,
 * credit the killer, aim this player's camera and push the ragdoll. Health changed on the server
 * reaches clients through the SyncVar hooks. Each frame CheckCondition compares health with the
 * shouldDie and isDead flags to raise DieEvent or RespawnEvent, and the local player can force
 * death with the Suicide button.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


public class Player_Health : NetworkBehaviour
{

    public delegate void DieDelegate();
    public delegate void RespawnDelegate();
    public event DieDelegate DieEvent;
    public event RespawnDelegate RespawnEvent;


    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;
    private Text healthText;
    /// <summary>
    /// Changed on the server and copied to clients, where OnHealthChanged runs; TakeDamage keeps it
    /// within 0 to 1500.
    /// </summary>
    [SyncVar(hook = "OnHealthChanged")]
    public int health = 100;
    [SyncVar(hook = "OnAiHealthChanged")]
    private int aiHealth = 30;

    public bool shouldDie;
    public bool isDead = false;
    private Player_ScriptsRef pScripts;
    private Player_Score playerScoreScript;
    private float ImpactSensitivityMultiplier = 4;
    private bool showCuror;
    private Player_FaceAnimation playerFaceAnimScript;

    public int setFaceAnimToHealth = 100;



    public bool isAI = false;
    private _LevelSettingsToPlayer levelSettingsToPlayerScript;


    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
        healthText = levelSettingsToPlayerScript.healthText;
        SetHealthText();
        playerScoreScript = GetComponent<Player_Score>();

        playerFaceAnimScript = GetComponent<Player_FaceAnimation>();
    }

    void Update()
    {
        CheckCondition();

        if (isLocalPlayer)
        {
            if (Input.GetButtonDown("Suicide"))
            {
                CmdSuicide();
            }
        }
    }

    /// <summary>
    /// Random volume (0.7 to 1) and pitch (1 to 1.2) make repeated hurt sounds differ; _clip must
    /// be a valid index into audioClip.
    /// </summary>
    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.7f, 1f);
        audioSource.pitch = Random.Range(1f, 1.2f);
        audioSource.Play();
    }

    /// <summary>
    /// Runs every frame on every instance. Health at or below zero sets shouldDie only while isDead
    /// is false, and in the same call DieEvent fires and shouldDie is cleared. RespawnEvent fires
    /// once health is above zero again with isDead still set, and clearing isDead keeps it from
    /// firing twice.
    /// </summary>
    private void CheckCondition()
    {
        if (health <= 0 && !shouldDie &&  !isDead)
        {
            shouldDie = true;
        }

        if (health <= 0 && shouldDie)
        {
            if (DieEvent != null)
            {
                DieEvent();
            }

            shouldDie = false;
        }
        if (health > 0 && isDead)
        {
            if (RespawnEvent != null)
            {
                RespawnEvent();
            }
            isDead = false;
        }

    }


    void SetHealthText()
    {
        // healthText is the level's shared UI, so only the local player's health is written to it.
        if (isLocalPlayer)
        {
            healthText.text = health.ToString();
        }
        
    }

    public void TakeDamage(int _damage, string _damagerID, 
            int _bulletDist, int _causeOfDamageID_2grenade,int _damageEffectID, 
            Vector3 _addForceToRagdoll)
    {
        int dmgAdjust = _damage;

        // With friendly fire off, a hit from a player whose team1or2 matches this one deals
        // nothing; a damager ID that no object is named after keeps full damage.
        if (!pScripts.levelSettingsToPlayerScript.friendlyFire)
        {
            GameObject damagerObj = GameObject.Find(_damagerID);
            if (damagerObj != null)
            {
                if (pScripts.playerTeamScript.team1or2 == damagerObj.GetComponent<Player_Team>().team1or2)
                {
                    dmgAdjust = 0;
                }
            }
        }

        if (health > 0)
        {
            health -= dmgAdjust;
            // Example: health 20 hit for 35 gives -15, which is clamped to 0 and enters the death
            // branch below; later hits are ignored because health is no longer above zero.
            health = Mathf.Clamp(health, 0, 1500);
            playerFaceAnimScript.playerHealth = health;
            playerFaceAnimScript.AnimNeutralSet = false;


            if (health == 0)
            {
                // "_causeOfDamageID_2grenade" is to make different death rag doll for bullets and shrapnel

                if (_damagerID != "Falling")
                {
                    // A killer who has left is named by his id.
                    GameObject killer = GameObject.Find(_damagerID);
                    string killerName = killer != null ? killer.GetComponent<Player_ID>().playerCustomName : _damagerID;

                    
                    CmdPrintCauseOfDeath(killerName,GetComponent<Player_ID>().playerCustomName,
                                Mathf.RoundToInt(GetComponent<Player_Score>().timeAlive),
                                    _bulletDist);
                    // Credits the damager with one point through the server.
                    CmdChangePlayersScore(_damagerID, 1);

                    //if the shooter just killed, set the shooter to cam target
                    Debug.Log("Kill distance " + _bulletDist + "m"); ;
                    // Points this player's camera at the killer on the server and on every client.
                    CmdSetCamTarget(_damagerID, false);

                    // Only cause IDs 2 and 0 add ragdoll force; any other ID leaves the body
                    // unpushed.
                    if (_causeOfDamageID_2grenade == 2)
                    {
                        GetComponent<Player_Ragdoll>().CmdAddForceToRagdoll(_addForceToRagdoll, 2);
                    }
                    if (_causeOfDamageID_2grenade == 0)
                    {
                        GetComponent<Player_Ragdoll>().CmdAddForceToRagdoll(_addForceToRagdoll, 0);
                    }

                }
                else
                {
                    // Fall deaths report "Falling" as the killer with distance 0 and give no
                    // score.
                    CmdPrintCauseOfDeath(_damagerID, GetComponent<Player_ID>().playerCustomName, Mathf.RoundToInt(GetComponent<Player_Score>().timeAlive), 0);
                    // but if the player committed suicide by falling, set the camera to 
                    // a lowset to the ground, just to look down at the falling body

                    //run on all clients
                    CmdSetCamTarget(_damagerID, true);


                }

            }
        }
        
    }


    [Command]
    void CmdKillBot(Vector3 _force,int id)
    {
        RpcKillBot(_force, id);
    }
    [ClientRpc]
    void RpcKillBot(Vector3 _force,int id)
    {
            GetComponent<AI_Player_Death>().AIPlayerDie(_force,id);
    }


    /// <summary>
    /// Applies the camera target to the server's copy and sends the same choice to all clients
    /// through RpcSetCamTarget; a killer no longer found by name leaves the camera as it was.
    /// </summary>
    [Command]
    void CmdSetCamTarget(string _damagerID, bool isFallDamage)
    {
        RpcSetCamTarget(_damagerID, isFallDamage);

        if (isFallDamage)
        {
            pScripts.playerCamScript.camLookAtTrans = pScripts.playerDeathScript.camLerpFallDamageTrans;
            pScripts.playerCamScript.isCamLookingAtTarget = true;
        }
        if (!isFallDamage)
        {
            GameObject damager = GameObject.Find(_damagerID);
            if (damager != null)
            {
                pScripts.playerCamScript.camLookAtTrans = damager.transform;
                pScripts.playerCamScript.isCamLookingAtTarget = true;
            }
        }
    }
    [ClientRpc]
    void RpcSetCamTarget(string _damagerID, bool isFallDamage)
    {
        if (isFallDamage)
        {
            pScripts.playerCamScript.camLookAtTrans = pScripts.playerDeathScript.camLerpFallDamageTrans;
            pScripts.playerCamScript.isCamLookingAtTarget = true;
        }
        if (!isFallDamage)
        {
            GameObject damager = GameObject.Find(_damagerID);
            if (damager != null)
            {
                pScripts.playerCamScript.camLookAtTrans = damager.transform;
                pScripts.playerCamScript.isCamLookingAtTarget = true;
            }
        }

    }


    [Command]
    void CmdPrintCauseOfDeath(string _killer, string _killed, int _timeAlive, int _bulletDist)
    {
        RpcPrintCauseOfDeath(_killer, _killed, _timeAlive, _bulletDist);

    }
    [ClientRpc]
    void RpcPrintCauseOfDeath(string _killer, string _killed, int _timeAlive, int _bulletDist)
    {
        GetComponent<Player_Score>().PrintCauseOfDeath(_killer, _killed,_timeAlive, _bulletDist);
    }

    /// <summary>
    /// Looks the killer up by object name on the server and adds one to player_score; if the killer
    /// has left, nothing changes.
    /// </summary>
    [Command]
    void CmdChangePlayersScore(string _playerID, int _points)
    {
        GameObject _player = GameObject.Find(_playerID);
        if (_player == null) return; //the killer has left
        Player_Score plScore = _player.GetComponent<Player_Score>();

        plScore.player_score += 1;
    }
    [ClientRpc]
    void RpcChangePlayersScore(string _playerID, int _points)
    {
    }

    /// <summary>
    /// Stores the new value itself, then refreshes the text; any value under 100 plays a random
    /// hurt clip, so a reset back to 100 stays silent.
    /// </summary>
    void OnHealthChanged(int _newHealthVal)
    {
        health = _newHealthVal;
        SetHealthText();
        if (health < 100)
        {
            PlaySound(Random.Range(0, audioClip.Length));
        }
    }
    void OnAiHealthChanged(int _newHealthVal)
    {
        aiHealth = _newHealthVal;
        if (aiHealth < 100)
        {
            PlaySound(Random.Range(0, audioClip.Length));
        }
    }
    /// <summary>
    /// Setting health above zero lets CheckCondition raise RespawnEvent on the next frame if isDead
    /// is set.
    /// </summary>
    public void ResetHealth()
    {
        health = 100;
    }

    public void ResetAmmo()
    {

    }

    /// <summary>
    /// Runs on the server and sets health straight to zero, skipping TakeDamage, so no cause of
    /// death or score change is sent; the synced value then drives the death check.
    /// </summary>
    [Command]
    public void CmdSuicide()
    {
        health = 0;
    }


}
