// The items and match play (I1-I11) in the Town CTF level: walk-over pick-ups, dropping, the
// loadout, the CTF flags and the end of the match, the counters, the para crates and the
// parachute, soccer and the bots.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the game through GameTest: each test hosts the Town CTF level on a team (or, in I6, opens
/// the Coop Test scene), teleports the local player by setting its transform, drives keys with
/// Press or Input.Press and Release, advances simulated time with Run, and asserts on game state
/// and Text contents. Waits are in seconds, so a state absent after one Run and present after the
/// next pins its moment between the two. Destroyed objects are checked with == null because a
/// destroyed UnityEngine.Object compares equal to null while the reference itself stays set.
/// </summary>
public class ItemTests : GameTest
{
    static Player_ScriptsRef Player()
    {
        // Single throws when no player, or more than one, is the local player, so this needs a
        // running scene with exactly one.
        return Object.FindObjectsOfType<Player_ID>().Single(p => p.isLocalPlayer).GetComponent<Player_ScriptsRef>();
    }

    /// <summary>
    /// Looked up on every read and never cached, so each use sees the instance the current scene
    /// holds, or null if it has none.
    /// </summary>
    static _LevelSettingsToPlayer LS { get { return Object.FindObjectOfType<_LevelSettingsToPlayer>(); } }

    /// <summary>Steps the player onto a point of the ground (its feet there) and stands a moment: the
    /// pick-up cast sees what is underfoot, however the player got there.</summary>
    static void StepOnto(Player_ScriptsRef p, Vector3 target, float seconds = 0.3f)
    {
        // Only x and z come from the target; the height is always 1.05, the standing height used
        // throughout these tests, so a target of (3, 0.5, 7) puts the player at (3, 1.05, 7).
        p.transform.position = new Vector3(target.x, 1.05f, target.z);
        // Cleared so that speed left from earlier moves does not carry the player off the spot
        // during the wait.
        p.rb.velocity = Vector3.zero;
        Run(seconds);
    }

    static DropItem Drop(System.Func<DropItem, bool> kind)
    {
        // First throws when no drop matches, so the item asked for must still lie in the level.
        return Object.FindObjectsOfType<DropItem>().First(kind);
    }

    [Fact]
    public void I1_WalkingOverItemsPicksThemUp()
    {
        Player_ScriptsRef p = HostTownCtf("Red Team");
        Player_PickupItems items = p.playerPickupItemsScript;
        Assert.Equal("AK", items.EquipedItem);
        // With the AK held, the first walk over the M4 only shows the drop tooltip, and the
        // equipped item stays AK until X empties the hands.
        StepOnto(p, Drop(d => d.isM4).transform.position);
        Assert.Equal("Press X to drop items (Tool Tip)", LS.toolTipText.text);
        Assert.Equal("AK", items.EquipedItem);

        Press(KeyCode.X);
        Run(0.1f);
        // The same M4 is looked up again; it is still in the level because the first walk did not
        // take it.
        StepOnto(p, Drop(d => d.isM4).transform.position);
        Assert.Equal("M4", items.EquipedItem);
        Assert.Equal("90", Find<Text>("Ammo Text").text);
        Assert.True(p.playerWeaponM4Script.weaponGM.activeSelf);

        StepOnto(p, Drop(d => d.isGrenade).transform.position);
        Assert.Equal(2, items.numOfGrenades);
        Assert.Equal("2", LS.GrenadeText.text);
        StepOnto(p, Drop(d => d.isCoin).transform.position);
        Assert.Equal("2", Find<Text>("Coin Text").text);
        StepOnto(p, Drop(d => d.isAviatorMask).transform.position);
        Assert.True(items.hasAviatorMask);
        // Every M4, grenade, coin and aviator mask drop must be gone, so each step above has to
        // take the item it stood on.
        Assert.Empty(Object.FindObjectsOfType<DropItem>().Where(d => d.isM4 || d.isGrenade || d.isCoin || d.isAviatorMask));
    }

    [Fact]
    public void I2_XDropsTheHeldWeaponWithItsAmmoAndTheDropGoes()
    {
        Player_ScriptsRef p = HostTownCtf("Red Team");
        // Distinctive values, so the asserts on the drop show that the held ammo and clip were
        // copied into it.
        p.playerWeaponAKScript.ammo = 42;
        p.playerWeaponAKScript.ammoInClip = 12;
        Press(KeyCode.X);
        Run(0.1f);
        Assert.Equal("None", p.playerPickupItemsScript.EquipedItem);
        Assert.False(p.playerWeaponAKScript.weaponGM.activeSelf);
        // The one AK marked isDetroyedAfterSeconds is the dropped weapon; Single fails if X
        // produced none or two.
        DropItem ak = Object.FindObjectsOfType<DropItem>().Single(d => d.isAK && d.isDetroyedAfterSeconds);
        Assert.Equal(42, ak.ammo);
        Assert.Equal(12, ak.ammoInClip);
        Assert.True(Vector3.Distance(ak.transform.position, p.transform.position) < 1.5f);
        // Readiness is still false about 1.1 s after the press and true by 2.1 s; the drop is gone
        // by 20.3 s (0.1 + 1 + 1 + 18.2).
        Run(1f);
        Assert.False(ak.isReadyToPickup);
        Run(1f);
        Assert.True(ak.isReadyToPickup);
        Run(18.2f);
        Assert.True(ak == null);
    }

    [Fact]
    public void I3_ANewPlayerGetsTheLoadoutAndALateCopyShowsTheItem()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        Player_PickupItems items = p.playerPickupItemsScript;
        // The Green Team loadout: the M4 in hand, the US helmet, and one grenade, shown as the
        // first belt grenade only.
        Assert.Equal("M4", items.EquipedItem);
        Assert.True(items.hasUsHelmet);
        Assert.Equal(1, items.numOfGrenades);
        Assert.True(p.playerThrowGrenadeScript.BeltGrenade1.activeSelf);
        Assert.False(p.playerThrowGrenadeScript.BeltGrenade2.activeSelf);
        Assert.True(p.playerWeaponM4Script.weaponGM.activeSelf);

        // Another player's copy arrives with its state: a sniper in the hands and a helmet on.
        var other = new NetworkConnection { connectionId = 1, address = "second client" };
        GameObject copy = (GameObject)Object.Instantiate(NetworkManager.singleton.playerPrefab);
        // Set before AddPlayerForConnection, so the copy is added already holding this state.
        copy.GetComponent<Player_PickupItems>().EquipedItem = "Sniper";
        copy.GetComponent<Player_PickupItems>().hasUsHelmet = true;
        NetworkServer.AddPlayerForConnection(other, copy, 0);
        Player_ScriptsRef late = copy.GetComponent<Player_ScriptsRef>();
        // The helmet is still hidden 1.2 s after the copy is added and shown by 1.7 s, so the late
        // copy shows it somewhere between the two.
        Run(1.2f);
        Assert.False(late.playerPickupItemsScript.usHelmetGM.activeSelf);
        Run(0.5f);
        Assert.True(late.playerPickupItemsScript.usHelmetGM.activeSelf);
        Assert.True(late.playerWeaponSniperScript.weaponGM.activeSelf);
    }

    static DropItem Flag(bool team1)
    {
        // SingleOrDefault gives null while no flag of that team lies in the level, as when a
        // player carries it, and throws if there are two.
        return Object.FindObjectsOfType<DropItem>().SingleOrDefault(d => team1 ? d.isFlagT1 : d.isFlagT2);
    }

    [Fact]
    public void I4_TheEnemyFlagCarriedHomeScoresAndFlagsComeBack()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        Player_PickupItems items = p.playerPickupItemsScript;
        Vector3 base1 = LS.flagBaseTeam1Script.flagAttachTrans.position, base2 = LS.flagBaseTeam2Script.flagAttachTrans.position;
        Run(1f);
        StepOnto(p, Flag(false).transform.position);
        Assert.True(items.hasFlagTeam2);
        Assert.True(items.flagTeam2.activeSelf);
        // Once picked up, the flag leaves the level and shows on the carrier instead, through
        // flagTeam2.
        Assert.Null(Flag(false));

        int coins = Object.FindObjectsOfType<DropItem>().Count(d => d.isCoin);
        // A Green Team player scores by bringing the team 2 flag to the team 1 base, counted in
        // Text Team1; in I5, Red's side is the mirror image.
        StepOnto(p, LS.flagBaseTeam1Script.transform.position);
        Assert.Equal("1", Find<Text>("Text Team1").text);
        Assert.False(items.hasFlagTeam2);
        Assert.False(items.flagTeam2.activeSelf);
        Assert.True(LS.musicPosAudioS.isPlaying);
        // The capture adds 16 coin drops to those counted before it.
        Assert.Equal(coins + 16, Object.FindObjectsOfType<DropItem>().Count(d => d.isCoin));
        Assert.True(Vector3.Distance(Flag(false).transform.position, base2) < 1f);

        // A second capture within 5 s is not counted.
        Run(1.5f);
        // About 2.1 s (1.5 + 0.3 + 0.3) have passed since the first capture, inside the window, so
        // the count stays at 1.
        StepOnto(p, Flag(false).transform.position);
        StepOnto(p, LS.flagBaseTeam1Script.transform.position);
        Assert.Equal("1", Find<Text>("Text Team1").text);

        // X drops a carried flag; the own flag walked over goes back to its base.
        Run(1.5f);
        StepOnto(p, Flag(false).transform.position);
        // Teleported off the base to (0, 1.05, -5) before X; the asserts follow Press with no Run,
        // so the drop must happen within Press itself.
        p.transform.position = new Vector3(0f, 1.05f, -5f);
        Press(KeyCode.X);
        Assert.False(items.hasFlagTeam2);
        Assert.True(Vector3.Distance(Flag(false).transform.position, p.transform.position) < 2f);
        // Moving the own flag off its base and then walking over it must send it back to within
        // 0.5 m of base1.
        Flag(true).transform.position = new Vector3(-10f, 0.5f, -5f);
        Run(1f);
        StepOnto(p, Flag(true).transform.position);
        Assert.True(Vector3.Distance(Flag(true).transform.position, base1) < 0.5f);

        // The dropped flag goes after its 20 s and a new one stands at its base; the one at the base stays.
        DropItem dropped = Flag(false), home = Flag(true);
        // Both flags were taken as references just above, so after the wait the asserts can tell
        // that the dropped object was destroyed while the home one lives on.
        Run(25f);
        Assert.True(dropped == null);
        Assert.True(Vector3.Distance(Flag(false).transform.position, base2) < 1f);
        Assert.True(home != null);

        // A lost flag comes back at its base within 5 s; Flag_Team2's return puts one there too.
        NetworkServer.Destroy(Flag(false).gameObject);
        Run(5.1f);
        Assert.True(Vector3.Distance(Flag(false).transform.position, base2) < 1f);
        Flag(false).transform.position = new Vector3(10f, 0.5f, -5f);
        // Called directly, and Assert.Equal uses Vector3.Equals, which compares components
        // exactly, unlike the approximate ==, so the return must put the flag exactly at base2
        // within the call.
        Flag(false).GetComponent<Flag_Team2>().CmdReturnFlag();
        Assert.Equal(base2, Flag(false).transform.position);
    }

    [Fact]
    public void I5_ReachingTheCapEndsTheMatchWithTheWinnerAndLoadsTheLobby()
    {
        // Set before hosting, so a cap limit of one makes the first capture end the match.
        PlayerPrefs.SetInt("serverFlagCapLimit", 1);
        Player_ScriptsRef p = HostTownCtf("Red Team");
        Run(1f);
        StepOnto(p, Flag(true).transform.position);
        // Red Team scores by carrying the team 1 flag to the team 2 base, counted in Text Team2.
        StepOnto(p, LS.flagBaseTeam2Script.transform.position);
        Assert.Equal("1", Find<Text>("Text Team2").text);
        Assert.NotNull(GameObject.Find("CanvasEndGame"));
        Assert.NotNull(GameObject.Find("Text Red Wins"));
        // GameObject.Find gives null for a missing or inactive object, so the green banner must
        // not be shown.
        Assert.Null(GameObject.Find("Text Green Wins"));
        // The level is still Level1_Town_CTF 7.5 s after the capture and Level0_Lobby by 8.5 s, so
        // the lobby loads between the two.
        Run(7.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
        Run(1f);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
    }

    [Fact]
    public void I7_ACrateLandsOpensUnderfootSpawnsItsItemsAndGoes()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        ParaCrate crate = Object.FindObjectsOfType<ParaCrate>().Single();
        Assert.StartsWith("u", crate.name);
        // It lands with the chute's rustle.
        while (crate.CrateStatic.GetComponent<SpringJoint>() != null && Time.time < 10f) Engine.Step(Frame);
        // The loop just above steps frame by frame until CrateStatic loses its SpringJoint, taken
        // as the landing, and gives up at Time.time 10; the sound is checked on that very frame
        // because a stub AudioSource reports isPlaying only for its clip's length over the pitch.
        Assert.True(crate.FabricAudio.isPlaying);
        Run(1f);
        Assert.True(crate.CrateStatic.transform.position.y < 1f);
        Assert.True(crate.GetComponent<SyncTransCust2>().enabled);
        Assert.Equal("CrateOpen", crate.CrateStatic.GetComponent<Collider>().tag);
        Vector3 chute = crate.rbCenter.velocity;
        Assert.True(new Vector2(chute.x, chute.z).magnitude > 0.5f);

        // The crate's items appear where it lies (the flags respawning at their bases don't count).
        Vector3 at = crate.CrateStatic.transform.position;
        System.Func<int> near = () => Object.FindObjectsOfType<DropItem>().Count(d => Vector3.Distance(d.transform.position, at) < 3f)
            + Object.FindObjectsOfType<Item_PogoStick>().Count(i => Vector3.Distance(i.transform.position, at) < 3f);
        // Counting before the opening lets the later assert take only the difference, whatever
        // already lay within 3 m.
        int before = near();
        // Turned 45°, it opens when walked into (by its own box, the player's hitboxes don't shove it off first).
        crate.CrateStatic.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        p.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        // Placed 2.5 m behind the crate along their shared 45° facing, whose forward is about
        // (0.71, 0, 0.71), so the player starts at the crate's x and z minus about 1.77 each, and
        // holding W for 0.8 s walks straight into it.
        p.transform.position = new Vector3(at.x, 1.05f, at.z) - p.transform.forward * 2.5f;
        p.rb.velocity = Vector3.zero;
        Input.Press(KeyCode.W);
        Run(0.8f);
        Input.Release(KeyCode.W);
        Assert.False(crate.CrateStatic.activeSelf);
        Assert.True(crate.CrateBroken.activeSelf);
        Assert.True(crate.BreakAudio.isPlaying);
        // The opened crate must leave 3 or 4 new drops or pogo sticks within 3 m.
        Assert.InRange(near() - before, 3, 4);
        // Moved away from the crate before the 10 s wait, after which the crate object must be
        // gone.
        p.transform.position = new Vector3(0f, 1.05f, 0f);
        Run(10f);
        Assert.True(crate == null);
    }

    [Fact]
    public void I8_TheParachuteOpensAndGoesTenSecondsAfterDestroyChute()
    {
        HostTownCtf("Green Team");
        Item_Parachute chute = Object.FindObjectOfType<Item_Parachute>();
        // Its wearer opens it and later lets it go (nothing in the scripts calls these yet).
        chute.OpenChute();
        Assert.False(chute.packBeforeOpened.GetComponent<MeshRenderer>().enabled);
        Assert.True(chute.packOpened.activeSelf);
        Assert.Null(chute.packOpened.transform.parent);
        // The blend shape is read back from the stub's stored weights: between 40 and 60 at 0.4 s
        // after opening, and 0 or below by 0.9 s.
        Run(0.4f);
        Assert.InRange(chute.ChuteMorph.GetBlendShapeWeight(0), 40f, 60f);
        Run(0.5f);
        Assert.True(chute.ChuteMorph.GetBlendShapeWeight(0) <= 0f);
        chute.DestroyChute();
        // After DestroyChute the parachute must last between 9.8 and 10.1 s.
        Run(9.8f);
        Assert.True(chute != null);
        Run(0.3f);
        Assert.True(chute == null);
    }

    [Fact]
    public void I9_TheBallIsKickedScoresInAGoalAndComesBack()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        Rigidbody ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>();
        SoccorGoal green = Find<SoccorGoal>("Soccer Goal Green");
        Vector3 rest = green.ballRestTrans.position;
        // A bounce plays its sound, louder the harder it lands.
        AudioSource bounce = ball.GetComponent<SoccorBall>().bounceSoundAudio;
        // Dropped from 4 m above the rest point; 1.2 s later a bounce sound must still be playing,
        // which with the stub AudioSource means a bounce began within the last clip length, and
        // its volume must lie in [0.02, 1].
        ball.position = rest + Vector3.up * 4f;
        Run(1.2f);
        Assert.True(bounce.isPlaying);
        Assert.InRange(bounce.volume, 0.02f, 1f);

        // Running into the ball kicks it.
        p.transform.position = ball.position + new Vector3(0f, 0.75f, -0.4f);
        // The player was placed 0.4 m behind the ball along -z and 0.75 m above it, and now moves
        // +z at 3 m/s; 0.1 s later the ball must move +z faster than 2 m/s.
        p.rb.velocity = new Vector3(0f, 0f, 3f);
        Run(0.1f);
        Assert.True(ball.velocity.z > 2f);

        // In the green goal it scores for red and goes back to its rest point.
        ball.position = green.transform.position;
        // Placing the ball at the green goal's position is enough to score: red's count goes to 1,
        // green's stays 0, and the ball returns to within 0.5 m of its rest point.
        Run(0.1f);
        Assert.Equal("1", Find<Text>("Soccer Score Red Text").text);
        Assert.Equal("0", Find<Text>("Soccer Score Green Text").text);
        Assert.True(green.goalPosAudio.isPlaying);
        Assert.True(Vector3.Distance(ball.position, rest) < 0.5f);

        // Farther than 10 m it is reset within 3 s.
        ball.position = rest + new Vector3(0f, 0f, -15f);
        // 15 m from rest is past the 10 m limit; 3.1 s covers the 3 s reset with 0.1 s to spare.
        Run(3.1f);
        Assert.True(Vector3.Distance(ball.position, rest) < 0.5f);
    }

    [Fact]
    public void I10_F2SpawnsABotThatWalksToItsPlayerAndAShotBotRagdollsAndGoes()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        p.transform.position = new Vector3(0f, 1.05f, -10f);
        Run(0.3f);
        // F2 is pressed while the player stands at z = -10, and the new bot follows this player by
        // name and by transform.
        Press(KeyCode.F2);
        AI_Player_Movement bot = Object.FindObjectOfType<AI_Player_Movement>();
        Assert.StartsWith("u", bot.name);
        Assert.Equal(p.name, bot.nameOfTransToFollow);
        Assert.Same(p.transform, bot.moveToTargetTrans);

        // Moved to z = 10 and turned 180°, so the player faces back along -z toward the bot; after
        // 6 s the bot must be past z = -7 with its Walk flag set.
        p.transform.position = new Vector3(0f, 1.05f, 10f);
        p.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Run(6f);
        Assert.True(bot.transform.position.z > -7f);
        Assert.True(bot.GetComponentInChildren<Animator>().GetBool("Walk"));

        // Holding the mouse for 0.3 s fires along that facing, at the bot.
        Press(KeyCode.Mouse0, 0.3f);
        // The shots that meet the fallen body knock chips off it, at a few metres a second: nothing is thrown back into the shooter.
        ImpactFragment[] chips = Object.FindObjectsOfType<ImpactFragment>();
        Assert.NotEmpty(chips);
        Assert.All(chips, c => Assert.InRange(c.GetComponent<Rigidbody>().velocity.magnitude, 0f, 10f));
        Run(0.5f);
        // Half a second later the shooter is unhurt and the bot is a ragdoll: its script off, its
        // root body kinematic with the capsule disabled, and the bone bodies under BonesParent
        // simulated.
        Assert.Equal(100, p.playerHealthScript.health);
        Assert.False(bot.enabled);
        Assert.True(bot.GetComponent<Rigidbody>().isKinematic);
        Assert.False(bot.GetComponent<CapsuleCollider>().enabled);
        Assert.False(bot.GetComponent<AI_Player_Death>().BonesParent.GetComponentInChildren<Rigidbody>().isKinematic);
        // The body must be gone 10.1 s (0.5 + 9.6) after the shooting.
        Run(9.6f);
        Assert.True(bot == null);
    }

    [Fact]
    public void I11_TheFriendBotTalksBefriendsOnYesAndChasesWhoPunchesIt()
    {
        Player_ScriptsRef p = HostTownCtf("Green Team");
        friendBot bot = Object.FindObjectOfType<friendBot>();
        p.transform.position = bot.transform.position + new Vector3(0f, 1.05f, 2.5f);
        // The player stands 2.5 m from the bot along +z; within 1.7 s the bot must target this
        // player and start talking.
        Run(1.7f);
        Assert.Same(p, bot.targetsPscripts);
        Assert.Equal("Hello \n", bot.talkText.text);
        // The lines build up over time: the second line by 5.7 s, the question by 46.7 s, and the
        // T tooltip by 48.7 s.
        Run(4f);
        Assert.Equal("Hello \nMy name is Botty.\n", bot.talkText.text);
        Run(41f);
        Assert.Equal("Is your name Lanrinia?", bot.talkText.text);
        Run(2f);
        Assert.Equal("Press T to answer Botty's question. (Tool Tip)", LS.toolTipText.text);

        // Answering yes in the speech bubble makes a friend, who gives coins.
        int coins = Object.FindObjectsOfType<DropItem>().Count(d => d.isCoin);
        Press(KeyCode.T);
        // T opens the speech bubble, and Type fills its InputField and ends the edit, sending Yes
        // as the answer.
        Type("InputField Speech Bubble", "Yes");
        Run(10.2f);
        Assert.Equal("Then we are best friends.", bot.talkText.text);
        // Assert.Same compares identity; the stub Renderer.material is a plain field, so this
        // holds only if the game set exactly eyesMatFriendly on it.
        Assert.Same(bot.eyesMatFriendly, bot.eyesTrans[0].GetComponent<MeshRenderer>().material);
        // The friend's gift must add between 1 and 9 coin drops within 10.2 s.
        Assert.InRange(Object.FindObjectsOfType<DropItem>().Count(d => d.isCoin) - coins, 1, 9);

        // A punch turns it on the puncher: it chases and swings at them.
        p.transform.position = bot.transform.position + bot.transform.forward * 0.6f + Vector3.up * 1.05f;
        // The player now stands 0.6 m in front of the bot and looks at the bot's position taken at
        // the player's own height, so the turn stays level; holding F for 0.3 s lands the punch.
        p.transform.LookAt(new Vector3(bot.transform.position.x, p.transform.position.y, bot.transform.position.z));
        Input.Press(KeyCode.F);
        Run(0.3f);
        Input.Release(KeyCode.F);
        Run(0.3f);
        Assert.True(bot.isSeekAndDestroy);
        Assert.Same(bot.eyesMatAngry, bot.eyesTrans[0].GetComponent<MeshRenderer>().material);
        // Stepping 3 m back, away from the bot, gives it room: the bot must cover more than 2 m in
        // the next second.
        p.transform.position += p.transform.forward * -3f;
        Vector3 before = bot.transform.position;
        Run(1f);
        Assert.True(Vector3.Distance(before, bot.transform.position) > 2f);
    }

    /// <summary>Puts the local player at a point facing +z, with a target 4 m ahead at the same height.</summary>
    static void FaceTarget(Player_ScriptsRef p, Transform target, float x)
    {
        // An identity rotation faces +z, so the target at (x, 1.05, 4) lies straight ahead;
        // clearing the velocity keeps the aim from drifting before the shot.
        p.transform.position = new Vector3(x, 1.05f, 0f);
        p.transform.rotation = Quaternion.identity;
        p.rb.velocity = Vector3.zero;
        target.position = new Vector3(x, 1.05f, 4f);
    }

    [Fact]
    public void I6_AKillCountsInTheKillsTextAndACoopEnemyInTheCounter()
    {
        OpenScene("Coop Test");
        // This test opens the Coop Test scene instead of the Town CTF level and waits 1 s before
        // looking up the local player.
        Run(1f);
        Player_ScriptsRef p = Player();
        Text counter = LS.COOP_EnemiesKilledText;
        Assert.Equal("0", counter.text);
        // One 0.1 s burst at an enemy 4 m ahead must kill it, and the kill is counted both in the
        // Text and in COOPEnemiesKilledCount.
        FaceTarget(p, Find("Coop Enemy").transform, 0f);
        Press(KeyCode.Mouse0, 0.1f);
        Run(0.5f);
        Assert.Equal("1", counter.text);
        Assert.Equal(1, LS.COOPEnemiesKilledCount);
        Assert.True(Find<AI_CoopEnemy>("Coop Enemy").isDead);

        // Another player killed by this one: "1 Kills".
        Player_ScriptsRef victim = JoiningClient.Join("Bob", 2, new Vector3(10f, 1.05f, 4f));
        // The joining player was placed at (10, 1.05, 4), which is 4 m ahead of where FaceTarget
        // puts the shooter at x = 10.
        Run(1f);
        FaceTarget(p, victim.transform, 10f);
        Run(0.1f);
        // Up to 20 rounds of aiming again, a 0.15 s burst and a 0.2 s wait, stopping once the
        // victim is dead; aiming again each round puts both back in place even if hits move them.
        for (int i = 0; i < 20 && !victim.playerHealthScript.isDead; i++) { FaceTarget(p, victim.transform, 10f); Press(KeyCode.Mouse0, 0.15f); Run(0.2f); }
        Assert.True(victim.playerHealthScript.isDead);
        Run(0.5f);
        Assert.Equal("1 Kills", LS.killsText.text);
    }
}
