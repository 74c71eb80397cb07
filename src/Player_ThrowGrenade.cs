/*
 * Gives each networked player three reusable grenade objects that are thrown, flown and exploded
 * in step across all peers. The owning client starts a throw from input, plays it at once and
 * sends a command. The server then lowers the grenade count and replays the throw on every other
 * copy through an RPC. Timed Invoke calls show a dummy in hand and release a pooled grenade with a
 * velocity. Only on the owner do they also light a fuse, whose blast sends damage and force
 * requests before CmdExplode relays a visual blast to the other copies. While grenades fly, the
 * owner streams their positions into three SyncVars that remote copies lerp toward, and a shot
 * belt grenade goes off on the server copy with kill credit given to the shooter.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Each player object carries one instance of this component. Every Cmd runs on the server copy of
/// the sending player's instance, and every Rpc runs on all client copies of that same player.
/// </summary>
public class Player_ThrowGrenade : NetworkBehaviour
{
  /// <summary>
  /// Three pooled grenades, reused in turn by grenadeIDtoThrowNext (1, 2, 3). Start unparents them
  /// so they fly in world space, apart from the player.
  /// </summary>
  public GameObject grenade1GM;
  public GameObject grenade2GM;
  public GameObject grenade3GM;
  /// <summary>
  /// Last reported world position of grenade 1. Server code writes it only through
  /// Networkgrenade1PosSV, which sets dirty bit 1 so the value reaches clients; remote copies lerp
  /// grenade1GM toward it.
  /// </summary>
  [SyncVar]
  private Vector3 grenade1PosSV;
  /// <summary>
  /// Same as above for grenade 2, using dirty bit 2.
  /// </summary>
  [SyncVar]
  private Vector3 grenade2PosSV;
  /// <summary>
  /// Same as above for grenade 3, using dirty bit 4.
  /// </summary>
  [SyncVar]
  private Vector3 grenade3PosSV;
  public Transform grenadeInHandTrans;
  /// <summary>
  /// A visual-only grenade shown in the hand from 0.2 s to 0.9 s of a throw; it plays no part in
  /// the physics.
  /// </summary>
  public GameObject GrenadeInHandDummy;
  /// <summary>
  /// True from StartGrenadeThrow until StopThrowAnim at 1.5 s. Update refuses a new throw while it
  /// is set, so each player runs at most one throw at a time.
  /// </summary>
  public bool isThrowingGrenade;
  /// <summary>
  /// Belt grenades are hidden from the top down as the count falls (see PutGrenadeInHand).
  /// BeltGrenade1 also marks where a shot belt grenade explodes.
  /// </summary>
  public GameObject BeltGrenade1;
  public GameObject BeltGrenade2;
  public GameObject BeltGrenade3;
  /// <summary>
  /// Minimum move of 0.03 units before SendGrenadesPos sends a grenade's position again, so a
  /// grenade lying still sends nothing.
  /// </summary>
  private float currentPosToLastPosTresh = 3f / 100f;
  /// <summary>
  /// Rate at which the remote lerp closes the gap. At 60 fps, 14 × 0.0167 ≈ 0.23, so about a
  /// quarter of the remaining distance is closed each frame.
  /// </summary>
  private float lerpSpeed = 14f;
  /// <summary>
  /// Position last sent for each grenade, compared with the current one to apply the 0.03
  /// threshold.
  /// </summary>
  private Vector3 lastGrenade1SendPos = Vector3.zero;
  private Vector3 lastGrenade2SendPos = Vector3.zero;
  private Vector3 lastGrenade3SendPos = Vector3.zero;
  /// <summary>
  /// Reused by both explosion paths to hold the OverlapSphere results of the latest blast.
  /// </summary>
  private Collider[] hitColliders;
  public LayerMask explotionMask;
  public LayerMask lineCastMask;
  public GameObject grenadeFxPrefab;
  public AudioSource audioSource;
  /// <summary>
  /// Slot for the next throw, cycling 1, 2, 3, 1. Only the owner advances it in ReleaseGrenade;
  /// remote copies take it from the RPC.
  /// </summary>
  private int grenadeIDtoThrowNext = 1;
  private int grenadeIDtoExplodeNext = 1;
  /// <summary>
  /// Seconds from release to blast. Since release comes 0.9 s into the throw, the blast comes 3.9 s
  /// after the button press.
  /// </summary>
  private float fuseTime = 3f;
  /// <summary>
  /// Blast radius before scaling by pScale; with pScale 2 the overlap sphere reaches 10.8 units.
  /// </summary>
  private float explotionRadius = 5.4f;
  /// <summary>
  /// Set for a collider that is a player hitbox, so the generic rigidbody push skips it; cleared at
  /// the end of every loop iteration.
  /// </summary>
  private bool hasHit;
  private Player_ScriptsRef pScripts;
  /// <summary>
  /// Name that gets the kill credit while a shot belt grenade explodes. It is empty at all other
  /// times, so damage is credited to this player.
  /// </summary>
  public string nameOfPlayerWhoShotGrenadeOnBlet = string.Empty;
  /// <summary>
  /// Message ids for each Cmd and Rpc. They are set in the static constructor and written at the
  /// head of every outgoing message, so the receiver can find the matching Invoke method.
  /// </summary>
  private static int kCmdCmdStartGrenadeThrow;
  private static int kRpcRpcStartGrenadeThrow;
  private static int kCmdCmdExplodeBletGrenade;
  private static int kRpcRpcExplodeBletGrenade;
  private static int kCmdCmdAddExplosionForceToHitPlayer;
  private static int kRpcRpcAddExplosionForceToHitPlayer;
  private static int kCmdCmdMakePlayerCallTakeDamageFromServer;
  private static int kCmdCmdExplode;
  private static int kRpcRpcExplode;
  private static int kCmdCmdSendGrenade1Pos;
  private static int kCmdCmdSendGrenade2Pos;
  private static int kCmdCmdSendGrenade3Pos;

  private void Start()
  {
    // Detaching the grenades lets their rigidbodies fly free of the player's transform. All three
    // start hidden, as does the hand dummy. pScripts must be fetched here because almost every
    // other method reads it.
    this.grenade1GM.transform.parent = null;
    this.grenade2GM.transform.parent = null;
    this.grenade3GM.transform.parent = null;
    this.grenade1GM.SetActive(false);
    this.grenade2GM.SetActive(false);
    this.grenade3GM.SetActive(false);
    this.pScripts = this.GetComponent<Player_ScriptsRef>();
    this.GrenadeInHandDummy.SetActive(false);
  }

  private void Update()
  {
    // Remote copies only follow synced positions, and do nothing at all while no grenade is
    // active.
    if (!this.isLocalPlayer)
    {
      if (!this.grenade1GM.activeSelf && !this.grenade2GM.activeSelf && !this.grenade3GM.activeSelf)
        return;
      this.RecieveAndLerpGrenadesPos();
    }
    else
    {
      // A throw needs a button press, at least one grenade, no throw already running and no chat
      // typing. The count is checked here on the client; the server lowers it in
      // CmdStartGrenadeThrow.
      if (Input.GetButtonDown("ThrowGrenade") && this.pScripts.playerPickupItemsScript.numOfGrenades > 0 && (!this.isThrowingGrenade && !this.pScripts.playerSpeechBubble.isTyping))
      {
        // The throw plays locally at once; the command then makes the server replay it on the
        // other copies with the same slot id.
        this.StartGrenadeThrow(this.grenadeIDtoThrowNext);
        this.CallCmdStartGrenadeThrow(this.grenadeIDtoThrowNext);
      }
      // Positions are sent only while at least one grenade is active.
      if (!this.grenade1GM.activeSelf && !this.grenade2GM.activeSelf && !this.grenade3GM.activeSelf)
        return;
      this.SendGrenadesPos();
    }
  }

  public void StartGrenadeThrow(int _grenadeID)
  {
    // Shared entry point for the owner and for remote copies. It stores the slot, marks the throw
    // and schedules three timed steps relative to this call: the hand dummy at 0.2 s, the release
    // at 0.9 s and the end of the animation at 1.5 s.
    this.grenadeIDtoThrowNext = _grenadeID;
    this.isThrowingGrenade = true;
    this.pScripts.playerAnimScript.playAnim("GrenadeThrow", true);
    this.pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 3f);
    // While grabbing a ledge the left hand keeps its IK; otherwise both hands drop their IK so the
    // throw animation drives them.
    if (!this.pScripts.playerMovementScript.isGrabbingLedge)
      this.pScripts.playerAnimScript.ikWeightLeftHand = 0.0f;
    this.pScripts.playerAnimScript.ikWeightRightHand = 0.0f;
    // The recoil base follows the left hand bone during the throw; StopThrowAnim puts it back on
    // the weapon holder.
    this.pScripts.playerShootScript.RecoilBaseTrans.parent = this.GetComponent<Player_Melee>().handBoneLeft;
    this.Invoke("StopThrowAnim", 1.5f);
    this.Invoke("PutGrenadeInHand", 0.2f);
    this.Invoke("ReleaseGrenade", 0.9f);
  }

  private void PutGrenadeInHand()
  {
    // Shows the dummy and hides the belt grenade that matches the count read at this moment: 2
    // hides the third, 1 the second and 0 the first. Any other count hides none.
    this.GrenadeInHandDummy.SetActive(true);
    if (this.pScripts.playerPickupItemsScript.numOfGrenades == 2)
      this.BeltGrenade3.SetActive(false);
    else if (this.pScripts.playerPickupItemsScript.numOfGrenades == 1)
      this.BeltGrenade2.SetActive(false);
    else if (this.pScripts.playerPickupItemsScript.numOfGrenades == 0)
      this.BeltGrenade1.SetActive(false);
    // Only the owner's HUD shows the count, and at zero the grenade HUD set is hidden.
    if (!this.isLocalPlayer)
      return;
    this.pScripts.levelSettingsToPlayerScript.GrenadeText.text = this.pScripts.playerPickupItemsScript.numOfGrenades.ToString();
    if (this.pScripts.playerPickupItemsScript.numOfGrenades == 0)
      this.pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive(false);
    else
      this.pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive(true);
  }

  private void ReleaseGrenade()
  {
    this.GrenadeInHandDummy.SetActive(false);
    // Slot 1 is the fallback, so an id outside 1 to 3 still throws grenade1GM.
    GameObject grenade = this.grenade1GM;
    if (this.grenadeIDtoThrowNext == 1)
      grenade = this.grenade1GM;
    if (this.grenadeIDtoThrowNext == 2)
      grenade = this.grenade2GM;
    if (this.grenadeIDtoThrowNext == 3)
      grenade = this.grenade3GM;
    // Grenades take the player's pScale, the same factor later passed to Explode for the blast
    // radius and effect size.
    grenade.transform.localScale = new Vector3(this.pScripts.pScale, this.pScripts.pScale, this.pScripts.pScale);
    grenade.SetActive(true);
    grenade.transform.position = this.grenadeInHandTrans.position;
    grenade.transform.rotation = this.grenadeInHandTrans.rotation;
    // Launch velocity is 14 units/s along the weapon holder's forward, plus the player's own
    // velocity. For example, forward (0,0,1) while running at (2,0,0) gives (2,0,14). Remote
    // copies set this velocity too and are then pulled toward the synced positions.
    grenade.GetComponent<Rigidbody>().velocity = this.pScripts.playerMovementScript.WeaponHolder.transform.forward * 14f + this.pScripts.rb.velocity;
    // Only the owner lights the fuse; other copies lose the grenade when RpcExplode arrives.
    if (!this.isLocalPlayer)
      return;
    if (this.grenadeIDtoThrowNext == 1)
      this.Invoke("ExplodeGrenade1", this.fuseTime);
    if (this.grenadeIDtoThrowNext == 2)
      this.Invoke("ExplodeGrenade2", this.fuseTime);
    if (this.grenadeIDtoThrowNext == 3)
      this.Invoke("ExplodeGrenade3", this.fuseTime);
    // Advance the slot: 3 becomes 4 and wraps to 1, so the fourth throw reuses grenade 1.
    ++this.grenadeIDtoThrowNext;
    if (this.grenadeIDtoThrowNext != 4)
      return;
    this.grenadeIDtoThrowNext = 1;
  }

  /// <summary>
  /// Each fuse handler reads its grenade's position at the moment of the blast, and hides the
  /// grenade only after Explode has used that position.
  /// </summary>
  private void ExplodeGrenade1()
  {
    this.Explode(this.grenade1GM.transform.position, 1, this.pScripts.pScale);
    this.grenade1GM.SetActive(false);
  }

  private void ExplodeGrenade2()
  {
    this.Explode(this.grenade2GM.transform.position, 2, this.pScripts.pScale);
    this.grenade2GM.SetActive(false);
  }

  private void ExplodeGrenade3()
  {
    this.Explode(this.grenade3GM.transform.position, 3, this.pScripts.pScale);
    this.grenade3GM.SetActive(false);
  }

  private void Explode(Vector3 _pos, int nadeID, float _scaleFactor)
  {
    // Runs the full blast on the copy that sets it off, which is the owner for thrown grenades and
    // the server for a belt grenade. It shows the effect, sends damage and force requests from
    // here, then calls CmdExplode so the other copies show the blast.
    GameObject grenadeFx = Instantiate(this.grenadeFxPrefab, _pos, Quaternion.Euler(Vector3.zero));
    // Effect size scales with the thrower's pScale, multiplying the prefab's own scale.
    grenadeFx.transform.localScale = grenadeFx.transform.localScale * _scaleFactor;
    this.ExplodeLocalPlayerSide(_pos, _scaleFactor);
    this.CallCmdExplode(_pos, nadeID, _scaleFactor);
  }

  private void StopThrowAnim()
  {
    // Restores both hands' IK to full weight and snaps the recoil base back onto the weapon holder
    // in position and rotation. Clearing isThrowingGrenade last re-enables the throw input.
    this.pScripts.playerAnimScript.playAnim("GrenadeThrow", false);
    this.pScripts.playerAnimScript.ikWeightLeftHand = 1f;
    this.pScripts.playerAnimScript.ikWeightRightHand = 1f;
    this.pScripts.playerShootScript.RecoilBaseTrans.parent = this.GetComponent<PlayerMovement>().WeaponHolder.transform;
    this.pScripts.playerShootScript.RecoilBaseTrans.position = this.GetComponent<PlayerMovement>().WeaponHolder.transform.position;
    this.pScripts.playerShootScript.RecoilBaseTrans.rotation = this.GetComponent<PlayerMovement>().WeaponHolder.transform.rotation;
    this.isThrowingGrenade = false;
  }

  [Command]
  private void CmdStartGrenadeThrow(int _grenadeID)
  {
    // The server spends the grenade here, not the client. The RPC then starts the throw animation
    // on every copy except the owner's.
    this.pScripts.playerPickupItemsScript.numOfGrenades--;
    this.CallRpcStartGrenadeThrow(_grenadeID);
  }

  [ClientRpc]
  private void RpcStartGrenadeThrow(int _grenadeID)
  {
    // The owner already started the throw from Update; running it again there would schedule a
    // second release and a second fuse.
    if (!this.isLocalPlayer)
      this.StartGrenadeThrow(_grenadeID);
  }

  [Command]
  public void CmdExplodeBletGrenade(string _nameOfPlayerWhoThrewThisGrenade, string _NameOfGrenadeOwner)
  {
    // Runs on the server copy of whoever sent it. The first name becomes the kill credit and the
    // second picks the player whose belt grenade goes off; an unknown owner name ends the command
    // with no effect.
    GameObject grenadeOwner = GameObject.Find(_NameOfGrenadeOwner);
    if (grenadeOwner == null)
      return;
    // The RPC runs on the owner's component on every client, which is where the belt grenade
    // explodes. The owner's grenade count also drops by one.
    grenadeOwner.GetComponent<Player_ThrowGrenade>().CallRpcExplodeBletGrenade(_nameOfPlayerWhoThrewThisGrenade);
    grenadeOwner.GetComponent<Player_PickupItems>().numOfGrenades--;
  }

  [ClientRpc]
  public void RpcExplodeBletGrenade(string _whoGetsCreditForKills)
  {
    // The shooter gets the credit for this blast only; the wearer's own grenades stay his.
    this.nameOfPlayerWhoShotGrenadeOnBlet = _whoGetsCreditForKills;
    // Only the owning player's screen shows the warning, for 4 s.
    if (this.isLocalPlayer)
      this.pScripts.levelSettingsToPlayerScript.ToolTip("A grenade on your belt was shot!", 4f, 1);
    // The server's copy sets it off, once; the other clients see it through RpcExplode.
    if (this.isServer)
      this.Explode(this.BeltGrenade1.transform.position, 0, this.pScripts.pScale);
    // On a host, the damage commands run inside Explode, so they still read the shooter's name
    // before it is cleared here.
    this.nameOfPlayerWhoShotGrenadeOnBlet = string.Empty;
  }

  private void ExplodeLocalPlayerSide(Vector3 _pos, float _scaleFactor)
  {
    // Collects every collider on explotionMask within 5.4 × scale units of the blast. Each
    // collider is then handled by its tag, and each of a player's several hitboxes is handled on
    // its own.
    this.hitColliders = Physics.OverlapSphere(_pos, this.explotionRadius * _scaleFactor, this.explotionMask);
    foreach (Collider hitCollider in this.hitColliders)
    {
      if (hitCollider.tag == "PlayerHitboxes")
      {
        Player_Hitboxes hitbox = hitCollider.GetComponent<Player_Hitboxes>();
        // The hitbox's limit script decides whether it accepts damage from this player's name. A
        // refused hitbox still counts as hit, so it gets no generic push.
        if (hitbox.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(this.transform.name))
        {
          bool canSeeExplosion = false;
          // Line of sight runs from 0.15 units above the blast to the hit player's root, not to
          // the hitbox. Anything on lineCastMask in between shields the player completely.
          if (!Physics.Linecast(_pos + new Vector3(0.0f, 0.15f, 0.0f), hitCollider.GetComponent<Player_Hitboxes>().hitBoxPScripts.transform.position, this.lineCastMask))
            canSeeExplosion = true;
          if (canSeeExplosion)
          {
            float distFromExp = Vector3.Distance(hitCollider.transform.position, _pos);
            // Force request of 400 using the unscaled radius; the server relays it to every copy
            // of the hit player.
            this.CallCmdAddExplosionForceToHitPlayer(hitbox.playerID.name, 400f, _pos, this.explotionRadius);
            // Damage falls with distance as 150 / d: for example 75 at 2 units and 300 at 0.5
            // units.
            int _damage = Mathf.RoundToInt(150f / Vector3.Distance(hitCollider.gameObject.transform.position, _pos));
            // Credit goes to the belt grenade's shooter when one is set, otherwise to this player.
            string damagerID = this.transform.name;
            if (!string.IsNullOrEmpty(this.nameOfPlayerWhoShotGrenadeOnBlet))
              damagerID = this.nameOfPlayerWhoShotGrenadeOnBlet;
            // With friendly fire off, a teammate takes zero damage but is still pushed and can
            // still be knocked over.
            if (!this.pScripts.levelSettingsToPlayerScript.friendlyFire && this.pScripts.playerTeamScript.team1or2 == hitbox.hitBoxPScripts.playerTeamScript.team1or2)
              _damage = 0;
            float hitboxDist = Vector3.Distance(hitCollider.gameObject.transform.position, _pos);
            // Effect id 1 is sent for hitboxes nearer than 1.1 units and 0 otherwise. Cause id 2
            // and bullet distance 0 are sent in both cases.
            if (hitboxDist < 1.1f)
              this.CallCmdMakePlayerCallTakeDamageFromServer(hitbox.playerID.name, _damage, damagerID, 0, 2, 1, _pos);
            else
              this.CallCmdMakePlayerCallTakeDamageFromServer(hitbox.playerID.name, _damage, damagerID, 0, 2, 0, _pos);
            // Within 3.5 × scale units the hit player is also knocked over, for example within 3.5
            // units at scale 1.
            if (distFromExp < 3.5f * _scaleFactor)
              this.pScripts.playerShootScript.CmdKnockOverPlayerAndApplyForce(hitbox.playerID.name, _pos, Vector3.zero);
          }
        }
        this.hasHit = true;
      }
      // An AI hitbox anywhere in the sphere kills its AI at once, with no line-of-sight or
      // distance check.
      if (hitCollider.tag == "AIHitboxes")
        hitCollider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(_pos, 2);
      if (hitCollider.tag == "BBreakPiece")
      {
        // Building pieces take 150 × scale / d damage, for example 50 at 3 units with scale 1, and
        // get an impulse of 100.
        int _damage = Mathf.RoundToInt(150f * _scaleFactor / Vector3.Distance(hitCollider.gameObject.transform.position, _pos));
        hitCollider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(_damage);
        hitCollider.GetComponent<Rigidbody>().AddExplosionForce(100f, _pos, this.explotionRadius, 0.0f, ForceMode.Impulse);
      }
      // Any collider not marked as a player hitbox that has an attached rigidbody gets an impulse
      // of 100 here, on top of any tag-specific push.
      if (!this.hasHit && hitCollider.attachedRigidbody != null)
        hitCollider.attachedRigidbody.AddExplosionForce(100f, _pos, this.explotionRadius, 0.0f, ForceMode.Impulse);
      if (hitCollider.tag == "Tree")
      {
        // Trees take 600 / d damage, for example 200 at 3 units, applied to the Environment_Tree
        // found in a parent.
        int _damage = Mathf.RoundToInt(600f / Vector3.Distance(hitCollider.gameObject.transform.position, _pos));
        hitCollider.GetComponentInParent<Environment_Tree>().DamageTree(_damage);
      }
      if (hitCollider.tag == "Vehicle")
      {
        string vehicleName = hitCollider.transform.name;
        // Vehicles take 50 / d damage, for example 25 at 2 units. The damage is reported to the
        // server by vehicle name through this player's Player_Shoot_secondAttempt command.
        int _damage = Mathf.RoundToInt(50f / Vector3.Distance(hitCollider.gameObject.transform.position, _pos));
        GameObject.Find(this.transform.name).GetComponent<Player_Shoot_secondAttempt>().CmdTellServerBiplaneWasShot(vehicleName, _damage);
        hitCollider.attachedRigidbody.AddExplosionForce(100f, _pos, this.explotionRadius, 0.0f, ForceMode.Impulse);
      }
      // Reset so the next collider starts unmarked.
      this.hasHit = false;
    }
  }

  [Command]
  private void CmdAddExplosionForceToHitPlayer(string _playerToApplyForceTo, float _force, Vector3 _explosionPos, float explosionRadius)
  {
    // The server finds the hit player by name and calls the RPC on that player's component, so
    // every copy of that player applies the impulse. An unknown name is ignored.
    GameObject playerID = GameObject.Find(_playerToApplyForceTo);
    if (playerID == null)
      return;
    playerID.GetComponent<Player_ThrowGrenade>().CallRpcAddExplosionForceToHitPlayer(_force, _explosionPos, explosionRadius);
  }

  [ClientRpc]
  public void RpcAddExplosionForceToHitPlayer(float _force, Vector3 _explosionPos, float explosionRadius)
  {
    // Applied as an impulse to this player's main rigidbody, with no upward modifier.
    this.pScripts.rb.AddExplosionForce(_force, _explosionPos, explosionRadius, 0.0f, ForceMode.Impulse);
  }

  /// <summary>
  /// Reach is the fixed 5.4 + 2 = 7.4 units and is not scaled by pScale. Negative damage is
  /// refused, while zero passes through.
  /// </summary>
  [Command]
  private void CmdMakePlayerCallTakeDamageFromServer(string _nameOfPlayerToTakeDamage, int _damage, string _damagerID, int _bulletDist, int _causeOfDamageID_2grenade, int _damageEffectID, Vector3 _addForceToRagdoll)
  {
    GameObject playerIDSrv = GameObject.Find(_nameOfPlayerToTakeDamage);
    // The server takes a blast only from its thrower (or the shooter of this player's belt grenade) and on a player within its reach.
    if (_damagerID != (string.IsNullOrEmpty(this.nameOfPlayerWhoShotGrenadeOnBlet) ? this.transform.name : this.nameOfPlayerWhoShotGrenadeOnBlet) || _damage < 0 || playerIDSrv != null && Vector3.Distance(playerIDSrv.transform.position, _addForceToRagdoll) > this.explotionRadius + 2f)
      return;
    // A name that matches no object passes the checks above and ends here with a log line instead
    // of damage.
    if (playerIDSrv != null)
      playerIDSrv.GetComponent<Player_Health>().TakeDamage(_damage, _damagerID, _bulletDist, _causeOfDamageID_2grenade, _damageEffectID, _addForceToRagdoll);
    else
      DebugConsole.Log("CmdMakePlayerCallTakeDamageFromServer failded because player to damage by name not found");
  }

  private void ExplodeClientSide(Vector3 _pos, float _scaleFactor)
  {
    // Shows the blast on copies that did not set it off. It uses the same effect and overlap
    // sphere, but only damages building pieces and pushes vehicles; player damage, AI deaths and
    // trees are left to the copy that ran ExplodeLocalPlayerSide.
    GameObject grenadeFx = Instantiate(this.grenadeFxPrefab, _pos, Quaternion.Euler(Vector3.zero));
    grenadeFx.transform.localScale = grenadeFx.transform.localScale * _scaleFactor;
    this.hitColliders = Physics.OverlapSphere(_pos, this.explotionRadius * _scaleFactor, this.explotionMask);
    foreach (Collider hitCollider in this.hitColliders)
    {
      if (hitCollider.tag == "BBreakPiece")
      {
        int _damage = Mathf.RoundToInt(150f * _scaleFactor / Vector3.Distance(hitCollider.gameObject.transform.position, _pos));
        hitCollider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(_damage);
        hitCollider.GetComponent<Rigidbody>().AddExplosionForce(100f, _pos, this.explotionRadius, 0.0f, ForceMode.Impulse);
      }
      if (hitCollider.tag == "Vehicle")
        hitCollider.attachedRigidbody.AddExplosionForce(100f, _pos, this.explotionRadius, 0.0f, ForceMode.Impulse);
    }
  }

  [Command]
  private void CmdExplode(Vector3 _pos, int _nadeID, float _scaleFactor)
  {
    // The server only relays the blast to all clients; RpcExplode filters out the copy that
    // already ran it.
    this.CallRpcExplode(_pos, _nadeID, _scaleFactor);
  }

  [ClientRpc]
  private void RpcExplode(Vector3 _pos, int _nadeID, float _scaleFactor)
  {
    // A thrown grenade (1-3) already went off on its thrower, a belt grenade (0) on the server.
    if (_nadeID == 0 ? this.isServer : this.isLocalPlayer)
      return;
    // The id hides the matching flying grenade; id 0, a belt grenade, hides none.
    if (_nadeID == 1)
      this.grenade1GM.SetActive(false);
    if (_nadeID == 2)
      this.grenade2GM.SetActive(false);
    if (_nadeID == 3)
      this.grenade3GM.SetActive(false);
    this.ExplodeClientSide(_pos, _scaleFactor);
  }

  private void SendGrenadesPos()
  {
    // Owner side. Nothing is sent while canSendNetUpdate is false, and the last-sent values stay
    // as they were, so the next allowed frame compares against them.
    if (!this.pScripts.levelSettingsToPlayerScript.canSendNetUpdate)
      return;
    // A grenade is sent only once it has moved more than 0.03 units from its last sent position.
    if (Vector3.Distance(this.grenade1GM.transform.position, this.lastGrenade1SendPos) > this.currentPosToLastPosTresh)
    {
      this.CallCmdSendGrenade1Pos(this.grenade1GM.transform.position);
      this.lastGrenade1SendPos = this.grenade1GM.transform.position;
    }
    if (Vector3.Distance(this.grenade2GM.transform.position, this.lastGrenade2SendPos) > this.currentPosToLastPosTresh)
    {
      this.CallCmdSendGrenade2Pos(this.grenade2GM.transform.position);
      this.lastGrenade2SendPos = this.grenade2GM.transform.position;
    }
    // The third check returns early instead of nesting, but applies the same rule as the first
    // two.
    if (Vector3.Distance(this.grenade3GM.transform.position, this.lastGrenade3SendPos) <= this.currentPosToLastPosTresh)
      return;
    this.CallCmdSendGrenade3Pos(this.grenade3GM.transform.position);
    this.lastGrenade3SendPos = this.grenade3GM.transform.position;
  }

  [Command]
  private void CmdSendGrenade1Pos(Vector3 _pos)
  {
    // Runs on the server. The property setter marks dirty bit 1 so the position is replicated to
    // clients.
    this.Networkgrenade1PosSV = _pos;
  }

  [Command]
  private void CmdSendGrenade2Pos(Vector3 _pos)
  {
    // Same as above for grenade 2, using dirty bit 2.
    this.Networkgrenade2PosSV = _pos;
  }

  [Command]
  private void CmdSendGrenade3Pos(Vector3 _pos)
  {
    // Same as above for grenade 3, using dirty bit 4.
    this.Networkgrenade3PosSV = _pos;
  }

  private void RecieveAndLerpGrenadesPos()
  {
    // Remote copies pull each active grenade toward its synced position. A gap above 3 units snaps
    // at once; anything smaller closes by lerp at lerpSpeed × deltaTime per frame.
    if (this.grenade1GM.activeSelf)
    {
      if (Vector3.Distance(this.grenade1GM.transform.position, this.grenade1PosSV) > 3f)
        this.grenade1GM.transform.position = this.grenade1PosSV;
      else
        this.grenade1GM.transform.position = Vector3.Lerp(this.grenade1GM.transform.position, this.grenade1PosSV, this.lerpSpeed * Time.deltaTime);
    }
    if (this.grenade2GM.activeSelf)
    {
      if (Vector3.Distance(this.grenade2GM.transform.position, this.grenade2PosSV) > 3f)
        this.grenade2GM.transform.position = this.grenade2PosSV;
      else
        this.grenade2GM.transform.position = Vector3.Lerp(this.grenade2GM.transform.position, this.grenade2PosSV, this.lerpSpeed * Time.deltaTime);
    }
    if (!this.grenade3GM.activeSelf)
      return;
    if (Vector3.Distance(this.grenade3GM.transform.position, this.grenade3PosSV) > 3f)
      this.grenade3GM.transform.position = this.grenade3PosSV;
    else
      this.grenade3GM.transform.position = Vector3.Lerp(this.grenade3GM.transform.position, this.grenade3PosSV, this.lerpSpeed * Time.deltaTime);
  }

  private void UNetVersion()
  {
  }

  public Vector3 Networkgrenade1PosSV
  {
    get
    {
      return this.grenade1PosSV;
    }
    set
    {
      // SetSyncVar stores the value and sets dirty bit 1, which must match the bit OnSerialize and
      // OnDeserialize test for grenade1PosSV.
      this.SetSyncVar<Vector3>(value, ref this.grenade1PosSV, 1U);
    }
  }

  public Vector3 Networkgrenade2PosSV
  {
    get
    {
      return this.grenade2PosSV;
    }
    set
    {
      // Dirty bit 2, matching the serializer's test for grenade2PosSV.
      this.SetSyncVar<Vector3>(value, ref this.grenade2PosSV, 2U);
    }
  }

  public Vector3 Networkgrenade3PosSV
  {
    get
    {
      return this.grenade3PosSV;
    }
    set
    {
      // Dirty bit 4, matching the serializer's test for grenade3PosSV.
      this.SetSyncVar<Vector3>(value, ref this.grenade3PosSV, 4U);
    }
  }

  protected static void InvokeCmdCmdStartGrenadeThrow(NetworkBehaviour obj, NetworkReader reader)
  {
    // Server-side entry for a received CmdStartGrenadeThrow. It reads the arguments in the order
    // CallCmdStartGrenadeThrow wrote them and runs the command on the target instance; off the
    // server it only logs.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdStartGrenadeThrow called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdStartGrenadeThrow((int) reader.ReadPackedUInt32());
    }
  }

  protected static void InvokeCmdCmdExplodeBletGrenade(NetworkBehaviour obj, NetworkReader reader)
  {
    // Reads two strings, credit name then owner name, in the order CallCmdExplodeBletGrenade
    // writes them.
    if (!NetworkServer.active)
      Debug.LogError((object) "Command CmdExplodeBletGrenade called on client.");
    else
      ((Player_ThrowGrenade) obj).CmdExplodeBletGrenade(reader.ReadString(), reader.ReadString());
  }

  protected static void InvokeCmdCmdAddExplosionForceToHitPlayer(NetworkBehaviour obj, NetworkReader reader)
  {
    // The read order string, float, Vector3, float must match the write order in
    // CallCmdAddExplosionForceToHitPlayer.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdAddExplosionForceToHitPlayer called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdAddExplosionForceToHitPlayer(reader.ReadString(), reader.ReadSingle(), reader.ReadVector3(), reader.ReadSingle());
    }
  }

  protected static void InvokeCmdCmdMakePlayerCallTakeDamageFromServer(NetworkBehaviour obj, NetworkReader reader)
  {
    // Packed ints are read back as uint and cast to int, mirroring the writes, so a negative
    // damage arrives as the same negative int.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdMakePlayerCallTakeDamageFromServer called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdMakePlayerCallTakeDamageFromServer(reader.ReadString(), (int) reader.ReadPackedUInt32(), reader.ReadString(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), (int) reader.ReadPackedUInt32(), reader.ReadVector3());
    }
  }

  protected static void InvokeCmdCmdExplode(NetworkBehaviour obj, NetworkReader reader)
  {
    // Reads a Vector3, a packed id and a float, in the order CallCmdExplode writes them.
    if (!NetworkServer.active)
      Debug.LogError((object) "Command CmdExplode called on client.");
    else
      ((Player_ThrowGrenade) obj).CmdExplode(reader.ReadVector3(), (int) reader.ReadPackedUInt32(), reader.ReadSingle());
  }

  protected static void InvokeCmdCmdSendGrenade1Pos(NetworkBehaviour obj, NetworkReader reader)
  {
    // Each position command reads a single Vector3.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdSendGrenade1Pos called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdSendGrenade1Pos(reader.ReadVector3());
    }
  }

  protected static void InvokeCmdCmdSendGrenade2Pos(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdSendGrenade2Pos called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdSendGrenade2Pos(reader.ReadVector3());
    }
  }

  protected static void InvokeCmdCmdSendGrenade3Pos(NetworkBehaviour obj, NetworkReader reader)
  {
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "Command CmdSendGrenade3Pos called on client.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).CmdSendGrenade3Pos(reader.ReadVector3());
    }
  }

  public void CallCmdStartGrenadeThrow(int _grenadeID)
  {
    // Logs if no client is active. When this copy is also the server (a host), it runs the command
    // directly. Otherwise it writes two short header values, the command id, this object's netId
    // and the arguments, and sends the message on channel 0.
    if (!NetworkClient.active)
    {
      Debug.LogError((object) "Command function CmdStartGrenadeThrow called on server.");
    }
    else
    {
      if (this.isServer)
      {
        this.CmdStartGrenadeThrow(_grenadeID);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdStartGrenadeThrow);
        writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint) _grenadeID);
        this.SendCommandInternal(writer, 0, "CmdStartGrenadeThrow");
      }
    }
  }

  public void CallCmdExplodeBletGrenade(string _nameOfPlayerWhoThrewThisGrenade, string _NameOfGrenadeOwner)
  {
    // Same pattern as above; both names are written as strings in argument order.
    if (!NetworkClient.active)
      Debug.LogError((object) "Command function CmdExplodeBletGrenade called on server.");
    else if (this.isServer)
    {
      this.CmdExplodeBletGrenade(_nameOfPlayerWhoThrewThisGrenade, _NameOfGrenadeOwner);
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 5);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdExplodeBletGrenade);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_nameOfPlayerWhoThrewThisGrenade);
      writer.Write(_NameOfGrenadeOwner);
      this.SendCommandInternal(writer, 0, "CmdExplodeBletGrenade");
    }
  }

  public void CallCmdAddExplosionForceToHitPlayer(string _playerToApplyForceTo, float _force, Vector3 _explosionPos, float explosionRadius)
  {
    // Same pattern; the write order here is the order InvokeCmdCmdAddExplosionForceToHitPlayer
    // reads.
    if (!NetworkClient.active)
      Debug.LogError((object) "Command function CmdAddExplosionForceToHitPlayer called on server.");
    else if (this.isServer)
    {
      this.CmdAddExplosionForceToHitPlayer(_playerToApplyForceTo, _force, _explosionPos, explosionRadius);
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 5);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdAddExplosionForceToHitPlayer);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_playerToApplyForceTo);
      writer.Write(_force);
      writer.Write(_explosionPos);
      writer.Write(explosionRadius);
      this.SendCommandInternal(writer, 0, "CmdAddExplosionForceToHitPlayer");
    }
  }

  public void CallCmdMakePlayerCallTakeDamageFromServer(string _nameOfPlayerToTakeDamage, int _damage, string _damagerID, int _bulletDist, int _causeOfDamageID_2grenade, int _damageEffectID, Vector3 _addForceToRagdoll)
  {
    // Same pattern; the four ints go out packed as uint, and the blast position, passed in as
    // _addForceToRagdoll, goes out as a Vector3.
    if (!NetworkClient.active)
    {
      Debug.LogError((object) "Command function CmdMakePlayerCallTakeDamageFromServer called on server.");
    }
    else
    {
      if (this.isServer)
      {
        this.CmdMakePlayerCallTakeDamageFromServer(_nameOfPlayerToTakeDamage, _damage, _damagerID, _bulletDist, _causeOfDamageID_2grenade, _damageEffectID, _addForceToRagdoll);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdMakePlayerCallTakeDamageFromServer);
        writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
        writer.Write(_nameOfPlayerToTakeDamage);
        writer.WritePackedUInt32((uint) _damage);
        writer.Write(_damagerID);
        writer.WritePackedUInt32((uint) _bulletDist);
        writer.WritePackedUInt32((uint) _causeOfDamageID_2grenade);
        writer.WritePackedUInt32((uint) _damageEffectID);
        writer.Write(_addForceToRagdoll);
        this.SendCommandInternal(writer, 0, "CmdMakePlayerCallTakeDamageFromServer");
      }
    }
  }

  public void CallCmdExplode(Vector3 _pos, int _nadeID, float _scaleFactor)
  {
    // Same pattern for the blast relay; the nade id is written packed between the position and the
    // scale.
    if (!NetworkClient.active)
    {
      Debug.LogError((object) "Command function CmdExplode called on server.");
    }
    else
    {
      if (this.isServer)
      {
        this.CmdExplode(_pos, _nadeID, _scaleFactor);
      }
      else
      {
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short) 0);
        writer.Write((short) 5);
        writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdExplode);
        writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
        writer.Write(_pos);
        writer.WritePackedUInt32((uint) _nadeID);
        writer.Write(_scaleFactor);
        this.SendCommandInternal(writer, 0, "CmdExplode");
      }
    }
  }

  public void CallCmdSendGrenade1Pos(Vector3 _pos)
  {
    // Called from SendGrenadesPos for grenade 1; on a host it sets the SyncVar directly.
    if (!NetworkClient.active)
      Debug.LogError((object) "Command function CmdSendGrenade1Pos called on server.");
    else if (this.isServer)
    {
      this.CmdSendGrenade1Pos(_pos);
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 5);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdSendGrenade1Pos);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_pos);
      this.SendCommandInternal(writer, 0, "CmdSendGrenade1Pos");
    }
  }

  public void CallCmdSendGrenade2Pos(Vector3 _pos)
  {
    // Same as above for grenade 2.
    if (!NetworkClient.active)
      Debug.LogError((object) "Command function CmdSendGrenade2Pos called on server.");
    else if (this.isServer)
    {
      this.CmdSendGrenade2Pos(_pos);
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 5);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdSendGrenade2Pos);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_pos);
      this.SendCommandInternal(writer, 0, "CmdSendGrenade2Pos");
    }
  }

  public void CallCmdSendGrenade3Pos(Vector3 _pos)
  {
    // Same as above for grenade 3.
    if (!NetworkClient.active)
      Debug.LogError((object) "Command function CmdSendGrenade3Pos called on server.");
    else if (this.isServer)
    {
      this.CmdSendGrenade3Pos(_pos);
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 5);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kCmdCmdSendGrenade3Pos);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_pos);
      this.SendCommandInternal(writer, 0, "CmdSendGrenade3Pos");
    }
  }

  protected static void InvokeRpcRpcStartGrenadeThrow(NetworkBehaviour obj, NetworkReader reader)
  {
    // Client-side entry for RpcStartGrenadeThrow: reads the slot id and runs the RPC on this copy;
    // off a client it only logs.
    if (!NetworkClient.active)
    {
      Debug.LogError((object) "RPC RpcStartGrenadeThrow called on server.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).RpcStartGrenadeThrow((int) reader.ReadPackedUInt32());
    }
  }

  protected static void InvokeRpcRpcExplodeBletGrenade(NetworkBehaviour obj, NetworkReader reader)
  {
    // Reads the credit name and runs the belt-grenade RPC on this copy.
    if (!NetworkClient.active)
      Debug.LogError((object) "RPC RpcExplodeBletGrenade called on server.");
    else
      ((Player_ThrowGrenade) obj).RpcExplodeBletGrenade(reader.ReadString());
  }

  protected static void InvokeRpcRpcAddExplosionForceToHitPlayer(NetworkBehaviour obj, NetworkReader reader)
  {
    // Reads a float, a Vector3 and a float, in the order CallRpcAddExplosionForceToHitPlayer
    // writes them.
    if (!NetworkClient.active)
    {
      Debug.LogError((object) "RPC RpcAddExplosionForceToHitPlayer called on server.");
    }
    else
    {
      ((Player_ThrowGrenade) obj).RpcAddExplosionForceToHitPlayer(reader.ReadSingle(), reader.ReadVector3(), reader.ReadSingle());
    }
  }

  protected static void InvokeRpcRpcExplode(NetworkBehaviour obj, NetworkReader reader)
  {
    // Reads the position, packed id and scale, in the order CallRpcExplode writes them.
    if (!NetworkClient.active)
      Debug.LogError((object) "RPC RpcExplode called on server.");
    else
      ((Player_ThrowGrenade) obj).RpcExplode(reader.ReadVector3(), (int) reader.ReadPackedUInt32(), reader.ReadSingle());
  }

  public void CallRpcStartGrenadeThrow(int _grenadeID)
  {
    // Broadcasts RpcStartGrenadeThrow from the server. The header's second short is 2 here, where
    // commands write 5, followed by the RPC id, the netId and the slot; without an active server
    // it only logs.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "RPC Function RpcStartGrenadeThrow called on client.");
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 2);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kRpcRpcStartGrenadeThrow);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.WritePackedUInt32((uint) _grenadeID);
      this.SendRPCInternal(writer, 0, "RpcStartGrenadeThrow");
    }
  }

  public void CallRpcExplodeBletGrenade(string _whoGetsCreditForKills)
  {
    // Sends the credit name with the RPC to every client copy of this player.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "RPC Function RpcExplodeBletGrenade called on client.");
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 2);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kRpcRpcExplodeBletGrenade);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_whoGetsCreditForKills);
      this.SendRPCInternal(writer, 0, "RpcExplodeBletGrenade");
    }
  }

  public void CallRpcAddExplosionForceToHitPlayer(float _force, Vector3 _explosionPos, float explosionRadius)
  {
    // Sends the force, blast position and radius to every client copy of the hit player.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "RPC Function RpcAddExplosionForceToHitPlayer called on client.");
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 2);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kRpcRpcAddExplosionForceToHitPlayer);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_force);
      writer.Write(_explosionPos);
      writer.Write(explosionRadius);
      this.SendRPCInternal(writer, 0, "RpcAddExplosionForceToHitPlayer");
    }
  }

  public void CallRpcExplode(Vector3 _pos, int _nadeID, float _scaleFactor)
  {
    // Sends the blast to every client copy; the receiving side skips the copy that already ran it.
    if (!NetworkServer.active)
    {
      Debug.LogError((object) "RPC Function RpcExplode called on client.");
    }
    else
    {
      NetworkWriter writer = new NetworkWriter();
      writer.Write((short) 0);
      writer.Write((short) 2);
      writer.WritePackedUInt32((uint) Player_ThrowGrenade.kRpcRpcExplode);
      writer.Write(((Component) this).GetComponent<NetworkIdentity>().netId);
      writer.Write(_pos);
      writer.WritePackedUInt32((uint) _nadeID);
      writer.Write(_scaleFactor);
      this.SendRPCInternal(writer, 0, "RpcExplode");
    }
  }

  static Player_ThrowGrenade()
  {
    // Registers each Cmd and Rpc id with its Invoke method for this type. The Call methods write
    // these same static fields, so sender and receiver agree as long as every peer uses the same
    // values.
    Player_ThrowGrenade.kCmdCmdStartGrenadeThrow = 75018484;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdStartGrenadeThrow, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdStartGrenadeThrow));
    Player_ThrowGrenade.kCmdCmdExplodeBletGrenade = -326710534;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdExplodeBletGrenade, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdExplodeBletGrenade));
    Player_ThrowGrenade.kCmdCmdAddExplosionForceToHitPlayer = 607525448;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdAddExplosionForceToHitPlayer, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdAddExplosionForceToHitPlayer));
    Player_ThrowGrenade.kCmdCmdMakePlayerCallTakeDamageFromServer = 1640187414;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdMakePlayerCallTakeDamageFromServer, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdMakePlayerCallTakeDamageFromServer));
    Player_ThrowGrenade.kCmdCmdExplode = 156871323;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdExplode, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdExplode));
    Player_ThrowGrenade.kCmdCmdSendGrenade1Pos = 1510400451;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdSendGrenade1Pos, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdSendGrenade1Pos));
    Player_ThrowGrenade.kCmdCmdSendGrenade2Pos = 1510430242;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdSendGrenade2Pos, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdSendGrenade2Pos));
    Player_ThrowGrenade.kCmdCmdSendGrenade3Pos = 1510460033;
    NetworkBehaviour.RegisterCommandDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kCmdCmdSendGrenade3Pos, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeCmdCmdSendGrenade3Pos));
    Player_ThrowGrenade.kRpcRpcStartGrenadeThrow = 1468527582;
    NetworkBehaviour.RegisterRpcDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kRpcRpcStartGrenadeThrow, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeRpcRpcStartGrenadeThrow));
    Player_ThrowGrenade.kRpcRpcExplodeBletGrenade = -77601456;
    NetworkBehaviour.RegisterRpcDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kRpcRpcExplodeBletGrenade, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeRpcRpcExplodeBletGrenade));
    Player_ThrowGrenade.kRpcRpcAddExplosionForceToHitPlayer = 1992999198;
    NetworkBehaviour.RegisterRpcDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kRpcRpcAddExplosionForceToHitPlayer, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeRpcRpcAddExplosionForceToHitPlayer));
    Player_ThrowGrenade.kRpcRpcExplode = -1368806907;
    NetworkBehaviour.RegisterRpcDelegate(typeof (Player_ThrowGrenade), Player_ThrowGrenade.kRpcRpcExplode, new NetworkBehaviour.CmdDelegate(Player_ThrowGrenade.InvokeRpcRpcExplode));
    NetworkCRC.RegisterBehaviour("Player_ThrowGrenade", 0);
  }

  public override bool OnSerialize(NetworkWriter writer, bool forceAll)
  {
    // A full snapshot writes all three positions with no mask and reports a change. A delta writes
    // the dirty mask once before the first dirty value, then only the dirty values in bit order.
    // For example, mask 5 writes the mask, then grenade1PosSV, then grenade3PosSV.
    if (forceAll)
    {
      writer.Write(this.grenade1PosSV);
      writer.Write(this.grenade2PosSV);
      writer.Write(this.grenade3PosSV);
      return true;
    }
    bool flag = false;
    if (((int) this.syncVarDirtyBits & 1) != 0)
    {
      if (!flag)
      {
        writer.WritePackedUInt32(this.syncVarDirtyBits);
        flag = true;
      }
      writer.Write(this.grenade1PosSV);
    }
    if (((int) this.syncVarDirtyBits & 2) != 0)
    {
      if (!flag)
      {
        writer.WritePackedUInt32(this.syncVarDirtyBits);
        flag = true;
      }
      writer.Write(this.grenade2PosSV);
    }
    if (((int) this.syncVarDirtyBits & 4) != 0)
    {
      if (!flag)
      {
        writer.WritePackedUInt32(this.syncVarDirtyBits);
        flag = true;
      }
      writer.Write(this.grenade3PosSV);
    }
    // With nothing dirty the mask is still written, so the reader always finds one; returning
    // false reports that nothing changed.
    if (!flag)
      writer.WritePackedUInt32(this.syncVarDirtyBits);
    return flag;
  }

  public override void OnDeserialize(NetworkReader reader, bool initialState)
  {
    // Mirrors OnSerialize. The initial state reads all three positions in order; a delta reads the
    // mask, then only the values whose bits are set, in bit order 1, 2, 4.
    if (initialState)
    {
      this.grenade1PosSV = reader.ReadVector3();
      this.grenade2PosSV = reader.ReadVector3();
      this.grenade3PosSV = reader.ReadVector3();
    }
    else
    {
      int num = (int) reader.ReadPackedUInt32();
      if ((num & 1) != 0)
        this.grenade1PosSV = reader.ReadVector3();
      if ((num & 2) != 0)
        this.grenade2PosSV = reader.ReadVector3();
      if ((num & 4) == 0)
        return;
      this.grenade3PosSV = reader.ReadVector3();
    }
  }
}
