/*
 * Collects a player's sibling scripts, physics body, colliders and look-at transforms in one
 * component, so other scripts such as Player_Score reach them through a single GetComponent call.
 * Only the level settings reference is filled by code; every other field keeps whatever the scene
 * or prefab assigns.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_ScriptsRef : NetworkBehaviour
{
    //Player Scripts and Components
    public Player_Animation playerAnimScript;
    public Player_Shoot_secondAttempt playerShootScript;
    public PlayerMovement playerMovementScript;
    public Player_ThrowGrenade playerThrowGrenadeScript;
    public Player_RideOstrich playerRideOstrichScript;
    public Player_FaceAnimation playerFaceAnimationScript;
    public Player_PickupItems playerPickupItemsScript;
    public Player_PogoStick playerPogoStickScript;
    public Player_Vehicle_GoCart playerGocartScript;
    public Player_Vehicles playerVehiclesScript;
    public Player_Push playerPushScript;
    public Player_Weapon_Sniper playerWeaponSniperScript;
    public Player_Camera playerCamScript;
    public Player_Weapon_Recoil playerWeapRecoilScript;
    /// <summary>
    /// Every player instance looks up the same scene object, so they all share it. Player_Score
    /// reads its kill text and cause-of-death text from here.
    /// </summary>
    public _LevelSettingsToPlayer levelSettingsToPlayerScript;
    public Rigidbody rb;
    public Player_HelmetWobble playerHelmetWobbleScript;
    public Player_FaceAnimation playerFaceAnimScript;
    /// <summary>
    /// These are arrays, so a player can carry several body colliders and, separately, several
    /// hit-box colliders.
    /// </summary>
    public Collider[] playerCol;
    public Collider[] playerHitBoxCol;
    public Player_Death playerDeathScript;
    public Transform playerLookAtTarget;
    public Transform playerLookAtTargetLerpTrans1;
    public Transform playerLookAtTargetLerpTrans2;
    public Player_Weapon_M4 playerWeaponM4Script;
    public Player_Weapon_AK playerWeaponAKScript;
    public Player_Team playerTeamScript;
    public Player_Health playerHealthScript;
    public Player_Network playerNetworkScript;
    public Player_KickBall playerKickBallScript;
    public Player_Melee playerMeleeScript;
    public Player_Weapon_Bazooka playerBazookaScript;
    public Player_PushedByRocket playerPushedByRocketScript;
    public Player_PreBreakWallsForCol playerPreBreakWallsScript;
    public Player_ManageParenting playerManageParentingScript;
    public Player_ID playerIDScript;
    public Player_AnimMeshSlideCorrection playerAnimMeshSlideCorrectionScript;
    public Player_Ragdoll playerRagdollScript;
    public Player_Respawn playerRespawnScript;
    public Player_2DScaling player2dScalingScript;
    public Player_Admin playerAdminScript;
    public Player_SpeechBubble playerSpeechBubble;
    public Player_HitboxLimitHits playerHitBoxLimitScript;
    public Player_StartMovingPlatforms playerStartMovingPlatformScript;
    public Player_Bots playerBotsScript;
    //Works out the player scale
    public float pScale = 1;

    void Awake()
    {
        // This runs in Awake so the reference exists before any sibling Start reads it.
        // FindObjectOfType returns null when the scene has no active _LevelSettingsToPlayer, and
        // Player_Score's Start would then throw on its first access.
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
    }

    #region Unity Networking
    void UNetVersion() { }
    #endregion
}
