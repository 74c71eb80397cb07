// The player on foot (P1-P18): hosted from the menu into the lobby, then moved by the keys and the
// mouse against what OnFootScenes.cs puts there (the wall with its ledge, the step, the box, the
// lift, the platforms, the breakable wall).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the local host player with keys and the mouse, then checks movement, stance, ledges,
/// camera views, network sync, damage and props against fixed spots of the lobby. Every test first
/// calls Host or HostTownCtf, which fill p, m and rb from the one Player_ID whose isLocalPlayer is
/// set. All the helpers below read those fields, so one of the hosting calls must run first. Place
/// resets position, yaw and velocity before each action. Hold and Let keep keys down across several
/// Run calls, while Press is used for single taps.
/// </summary>
public class OnFootTests : GameTest
{
    // An open spot of the lobby, away from the spawn areas, the pads and the course.
    static readonly Vector3 Open = new Vector3(-50f, 0f, -50f);
    /// <summary>
    /// Null until a hosting call runs. Each hosting call looks them up again, so after P1's second
    /// Host they point at the new local player.
    /// </summary>
    Player_ScriptsRef p;
    PlayerMovement m;
    Rigidbody rb;

    /// <summary>
    /// Saves the name Ann before hosting, because P14's cause-of-death text expects it. Then it
    /// clicks the two host buttons of MainMenu and waits a second. Single throws if, by then, no
    /// local Player_ID exists or more than one does.
    /// </summary>
    void Host()
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        Load("MainMenu");
        Click("Button Host First");
        Click("Button Host");
        Run(1f);
        p = Object.FindObjectsOfType<Player_ID>().Single(x => x.isLocalPlayer).GetComponent<Player_ScriptsRef>();
        m = p.playerMovementScript;
        rb = p.rb;
    }

    /// <summary>
    /// After hosting, Escape opens the menu, Town CTF is loaded and the team button named by team
    /// is clicked. p, m and rb are looked up again afterwards, so they point at the local player
    /// present after the team choice.
    /// </summary>
    void HostTownCtf(string team)
    {
        Host();
        Press(KeyCode.Escape);
        Click("Button Load Town CTF");
        Run(0.5f);
        Click(team);
        Run(1f);
        p = Object.FindObjectsOfType<Player_ID>().Single(x => x.isLocalPlayer).GetComponent<Player_ScriptsRef>();
        m = p.playerMovementScript;
        rb = p.rb;
    }

    /// <summary>Stands the player with its feet at the spot, facing the given yaw.</summary>
    void Place(Vector3 feet, float yaw)
    {
        // The position is raised one unit above the feet. P7 relies on this: a 0.2 step gives a
        // position y of about 1.2.
        p.transform.position = feet + Vector3.up;
        p.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        // Clears any speed left from an earlier action; the 0.3 s run lets the body settle before
        // the next check.
        rb.velocity = Vector3.zero;
        Run(0.3f);
    }

    void Hold(float seconds, params KeyCode[] keys)
    {
        // Keys stay down after this returns and only Let releases them. A later Hold therefore
        // adds to keys still held, as P2 adds LeftShift to W.
        foreach (KeyCode k in keys) Input.Press(k);
        Run(seconds);
    }

    void Let(params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Input.Release(k);
        // One frame after the release, so the scripts see the key-up before the next assertion.
        Engine.Step(Frame);
    }

    /// <summary>
    /// Expresses a world vector in the player's axes: z is forward and x is right. The speed checks
    /// read these axes.
    /// </summary>
    Vector3 Local(Vector3 v) { return p.transform.InverseTransformDirection(v); }
    /// <summary>
    /// Reads the first _LevelSettingsToPlayer found, so it needs one in the scene.
    /// </summary>
    string ToolTip { get { return Object.FindObjectOfType<_LevelSettingsToPlayer>().toolTipText.text; } }

    [Fact]
    public void P1_TheMouseTurnsTheBodyAndPitchesTheCameraAtTheSameSpeedOnTheSecondRun()
    {
        // Gives the yaw change one frame after a 60-unit horizontal mouse move. Adding 540 and
        // taking the remainder maps the difference into -180..180, so a turn across 0 reads right.
        // From 359.5 to 0.5, the raw -359 becomes (181 % 360) - 180 = 1.
        float Turn()
        {
            float yaw = p.transform.eulerAngles.y;
            Input.MoveMouse(60f, 0f);
            Engine.Step(Frame);
            return (p.transform.eulerAngles.y - yaw + 540f) % 360f - 180f;
        }
        Host();
        // On the first run the stored sensitivity must be the default 0.1, and one such move must
        // turn the body one degree.
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("playerMouseSensitivity"), 3);
        float first = Turn();
        Assert.Equal(1f, first, 2);
        // A huge upward move, then a huge downward one, tests the pitch limits. The camera pivot
        // and weapon holder stop at 270 (that is, -90) one way and at 90 the other.
        Input.MoveMouse(0f, 10000f);
        Engine.Step(Frame);
        Assert.Equal(270f, m.CameraRotatePivot.localEulerAngles.x, 1);
        Assert.Equal(270f, m.WeaponHolder.transform.localEulerAngles.x, 1);
        Input.MoveMouse(0f, -100000f);
        Engine.Step(Frame);
        Assert.Equal(90f, m.CameraRotatePivot.localEulerAngles.x, 1);

        // Leaving to the menu and hosting again is the second run. The same mouse move must turn
        // the body the same amount to three places.
        Press(KeyCode.Escape);
        Click("Button Exit To Menu");
        Run(0.2f);
        Host();
        Assert.Equal(first, Turn(), 3);
    }

    [Fact]
    public void P2_WalkRunStrafeAndDiagonalsKeepToTheCapsAndKickUpDust()
    {
        Host();
        Place(Open, 270f);
        // The speed bounds scale with the moveSpeedMultiplyer read from the script, so they hold
        // whatever its value is. Each range allows 0.4 above the cap.
        float k = m.moveSpeedMultiplyer;
        Hold(1f, KeyCode.W);
        Assert.InRange(Local(rb.velocity).z, 3.3f * k, 3.3f * k + 0.4f);
        Assert.True(m.feetDustParticleSys.isPlaying);
        // W is still down from the Hold above, so this measures running at the run cap.
        Hold(1f, KeyCode.LeftShift);
        Assert.InRange(Local(rb.velocity).z, 5.8f * k, 5.8f * k + 0.4f);
        Let(KeyCode.LeftShift, KeyCode.W);
        // Three still seconds give the feet dust time to stop.
        Run(3f);
        Assert.False(m.feetDustParticleSys.isPlaying);

        Hold(1f, KeyCode.A);
        Assert.InRange(Local(rb.velocity).x, -3.3f * k - 0.4f, -3.3f * k);
        Let(KeyCode.A);
        Run(3f);
        // On a diagonal each axis stays near 0.7 of the walk cap, so the overall speed stays near
        // the walk cap. With k of 1, each axis is near 2.31 and the total is near 3.27, not 4.67.
        Hold(1f, KeyCode.W, KeyCode.D);
        Vector3 v = Local(rb.velocity);
        Assert.InRange(v.z, 0.7f * 3.3f * k - 0.3f, 0.7f * 3.3f * k + 0.4f);
        Assert.InRange(v.x, 0.7f * 3.3f * k - 0.3f, 0.7f * 3.3f * k + 0.4f);
        Let(KeyCode.W, KeyCode.D);
        // Walking and then letting go must not have started the dive that P5 sets off with a
        // double tap.
        Assert.False(m.isDiving);
    }

    [Fact]
    public void P3_SpaceJumpsAndJumpsOffAWallInTheAir()
    {
        Host();
        Place(Open, 0f);
        // A single tap gives an upward speed of 4 to 6. Two seconds later the player is back on
        // the ground.
        Press(KeyCode.Space);
        Assert.InRange(rb.velocity.y, 4f, 6f);
        Run(2f);
        Assert.True(m.is_grounded);

        // Against the wall's face (z -29.5), facing it.
        Place(new Vector3(-30f, 0f, -29.15f), 180f);
        // The first jump leaves the ground; the wall face is 0.35 behind the feet. The second
        // jump, in the air, must push off the wall in +z at 2.5 to 3.6 and upward at 5 to 6.5.
        Press(KeyCode.Space);
        Run(0.25f);
        Assert.False(m.is_grounded);
        Press(KeyCode.Space);
        Assert.InRange(rb.velocity.z, 2.5f, 3.6f);
        Assert.InRange(rb.velocity.y, 5f, 6.5f);
    }

    [Fact]
    public void P4_CrouchAndProneToggleTheStanceAndAMoveKeyCancels()
    {
        Host();
        Place(Open, 0f);
        // C crouches and Z goes prone, replacing the crouch. Each stance is checked both in the
        // script flags and in the animator bools.
        Animator anim = p.playerAnimScript.anim;
        Press(KeyCode.C);
        Assert.True(m.isCrouching && anim.GetBool("Crouch"));
        // While crouching, the weapon holder stays exactly at the shoulder link.
        Assert.Equal(m.WeaponHolderLinkToShoulder.position, m.WeaponHolder.transform.position);
        Press(KeyCode.Z);
        Assert.True(m.isProne && !m.isCrouching && anim.GetBool("Prone") && !anim.GetBool("Crouch"));
        // Any move key cancels prone and crouch together.
        Press(KeyCode.W);
        Assert.False(m.isProne || m.isCrouching || anim.GetBool("Prone"));
    }

    [Fact]
    public void P5_ADoubleTapDivesGreatSpeedKnocksOverAndSpaceStandsUp()
    {
        Host();
        Place(Open, 0f);
        // Two W taps in a row count as the double tap. The dive frees every rotation constraint,
        // so the body can tip over.
        Press(KeyCode.W);
        Press(KeyCode.W);
        Assert.True(m.isDiving);
        Assert.Equal("Press Jump (Space) to stand back up (Tool Tip)", ToolTip);
        Assert.Equal(RigidbodyConstraints.None, rb.constraints);
        // After 1.5 s of diving, Space stands the player up. Three seconds later the body must be
        // upright within about 8 degrees (up.y above 0.99), with rotation frozen again.
        Run(1.5f);
        Press(KeyCode.Space);
        Run(3f);
        Assert.False(m.isDiving);
        Assert.True(p.transform.up.y > 0.99f);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, rb.constraints);

        Run(3f);
        // A forward speed of 12, set with no key down, must on its own start the dive and show the
        // knocked-over tooltip.
        rb.velocity = p.transform.forward * 12f;
        Engine.Step(Frame);
        Assert.True(m.isDiving);
        Assert.StartsWith("Your player has been knocked over!", ToolTip);
    }

    [Fact]
    public void P6_RunningAtALedgeWithEmptyHandsGrabsItWClimbsSLetsGo()
    {
        Host();
        Place(new Vector3(-30f, 0f, -29.15f), 180f);
        // W stays held through the jump at the wall face. That is the run at the ledge that leads
        // to the grab.
        Input.Press(KeyCode.W);
        Press(KeyCode.Space);
        Run(0.4f);
        Assert.True(m.isGrabbingLedge);
        Assert.NotNull(p.GetComponent<HingeJoint>());
        Assert.Same(m.grabLedgeLHandTrans, p.playerAnimScript.ikTargetLeftHand);
        // The grab adds a HingeJoint and moves the left-hand IK target to the grab point, which
        // sits at ledge height, 2.35 to 2.45.
        Assert.InRange(m.grabLedgeLHandTrans.position.y, 2.35f, 2.45f);
        // The hinge without a connected body holds the player at the ledge.
        float hang = p.transform.position.y;
        Run(1f);
        Assert.Equal(hang, p.transform.position.y, 3);
        // A fresh W press (release, then press) climbs. The grab ends and the body rises at 4.5 to
        // 5.
        Let(KeyCode.W);
        Press(KeyCode.W);
        Assert.False(m.isGrabbingLedge);
        Assert.InRange(rb.velocity.y, 4.5f, 5f);
        // Up over the ledge, W walks onto its top (1 m deep).
        Run(0.2f);
        // A position y of 3.3 to 3.4 puts the feet on the ledge top, about 2.3 to 2.4 up. The z
        // range -30.5 to -29.5 is the ledge's 1 m depth.
        Hold(0.35f, KeyCode.W);
        Let(KeyCode.W);
        Assert.True(m.is_grounded);
        Assert.InRange(p.transform.position.y, 3.3f, 3.4f);
        Assert.InRange(p.transform.position.z, -30.5f, -29.5f);

        Place(new Vector3(-30f, 0f, -29.15f), 180f);
        Input.Press(KeyCode.W);
        Press(KeyCode.Space);
        Run(0.4f);
        Assert.True(m.isGrabbingLedge);
        Let(KeyCode.W);
        hang = p.transform.position.y;
        // S lets go. The grab ends, the hand IK target is cleared, and within 0.3 s the player has
        // dropped more than 0.2.
        Press(KeyCode.S);
        Assert.False(m.isGrabbingLedge);
        Assert.Null(p.playerAnimScript.ikTargetLeftHand);
        Run(0.3f);
        Assert.True(p.transform.position.y < hang - 0.2f);
    }

    [Fact]
    public void P7_WalkingAtALowStepMovesThePlayerUpIt()
    {
        Host();
        // West of the step (x -26..-22, 0.2 high), facing east: the step ray looks along the body.
        Place(new Vector3(-28f, 0f, -24f), 90f);
        // From x -28, 1.5 s of walking reaches the step, which starts at -26. A y of 1.18 to 1.25
        // is the step's 0.2 top plus Place's one unit, and z may drift at most 0.1.
        Hold(1.5f, KeyCode.W);
        Let(KeyCode.W);
        Assert.InRange(p.transform.position.x, -25.5f, -22f);
        Assert.InRange(p.transform.position.y, 1.18f, 1.25f);
        Assert.InRange(p.transform.position.z, -24.1f, -23.9f);
    }

    [Fact]
    public void P8_AnimatorBoolsSoundsAndHandIkFollowTheKeysAndTheWeapon()
    {
        // A team in Town CTF gives the player an M4, and the hand IK checks below need it.
        HostTownCtf("Green Team");
        Place(Open, 0f);
        Player_Animation pa = p.playerAnimScript;
        Hold(0.3f, KeyCode.W);
        // Walking sets Walk and plays the footstep source. Shift adds Run, and letting go clears
        // both.
        Assert.True(pa.anim.GetBool("Walk") && pa.audioSource.isPlaying);
        Hold(0.3f, KeyCode.LeftShift);
        Assert.True(pa.anim.GetBool("Run"));
        Let(KeyCode.W, KeyCode.LeftShift);
        Assert.False(pa.anim.GetBool("Run") || pa.audioSource.isPlaying);
        Press(KeyCode.Space);
        // The jump sound is a private field, read through Field.
        Assert.True(((AudioSource)Field(pa, "audioSourceJump")).isPlaying);
        // The left hand follows the M4's hand target. The animator's IK goal and look-at position
        // must equal their targets exactly.
        Assert.Same(p.playerWeaponM4Script.handTargetL, pa.ikTargetLeftHand);
        Assert.Equal(pa.ikTargetLeftHand.position, pa.anim.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(pa.LookAtTarget.position, pa.anim.lookAtPosition);
    }

    [Fact]
    public void P9_Keys123ChangeTheViewTheThirdPersonCameraStopsAtAWallAndTheHeadHides()
    {
        Host();
        // Back to the wall (its far face at z -29.5): the third-person point is behind it.
        Place(new Vector3(-30f, 0f, -28.3f), 0f);
        Player_Camera cam = p.playerCamScript;
        Run(1f);
        // After a second the third-person camera is held at the wall, at z -29.6 to -29.3 around
        // the face at -29.5, not behind it.
        Assert.InRange(cam.PlayerCam.transform.position.z, -29.6f, -29.3f);
        // Each view key saves its number to PlayerView and swaps CamTargetTrans. First person
        // hides the head meshes and the head collider's renderer, and view 3 shows them again.
        Press(KeyCode.Alpha1);
        Run(1f);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerView"));
        Assert.Same(cam.CamTransFP, cam.CamTargetTrans);
        Assert.False(cam.HeadMeshesToHideInFP.activeSelf || cam.headColMeshRenderToHideInFP.enabled);
        Press(KeyCode.Alpha2);
        Run(1f);
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerView"));
        Assert.Same(cam.CamTransFP2, cam.CamTargetTrans);
        Press(KeyCode.Alpha3);
        Run(1f);
        Assert.Equal(3, PlayerPrefs.GetInt("PlayerView"));
        Assert.True(cam.HeadMeshesToHideInFP.activeSelf && cam.headColMeshRenderToHideInFP.enabled);
    }

    [Fact]
    public void P10_PlayerNetworkSyncVarsFollowThePlayerAndACopyReadingThemMoves()
    {
        Host();
        Place(Open, 0f);
        Player_Network net = p.playerNetworkScript;
        // The player walks, pitches the mouse, then stands still for four seconds, so the SyncVars
        // end on the final pose. The z position must match within 0.1, and the yaw and weapon
        // pitch to the nearest unit.
        Hold(1f, KeyCode.W);
        Input.MoveMouse(0f, 300f);
        Engine.Step(Frame);
        Let(KeyCode.W);
        Run(4f);
        Assert.InRange((float)Field(net, "syncPlayerLocalPosZ") - p.transform.localPosition.z, -0.1f, 0.1f);
        Assert.Equal(p.transform.localEulerAngles.y, (float)Field(net, "syncPlayerRotationY"), 0);
        Assert.Equal(m.v3Rotate.x, (float)Field(net, "syncPlayerWeaponRotationX"), 0);

        // Another client's copy of this player, given the SyncVars as UNet's transport would.
        GameObject copy = Object.Instantiate(Find<NetworkManager>("_NetworkManager").playerPrefab, Open + new Vector3(0f, 1f, -3f), Quaternion.identity);
        Run(0.1f);
        Player_Network copyNet = copy.GetComponent<Player_Network>();
        // For 60 frames, every field marked SyncVar is copied by reflection from the host's
        // Player_Network into the copy's, each frame before stepping. The copy then moves to the
        // synced pose.
        for (int i = 0; i < 60; i++)
        {
            foreach (FieldInfo f in typeof(Player_Network).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.IsDefined(typeof(SyncVarAttribute))) f.SetValue(copyNet, f.GetValue(net));
            Engine.Step(Frame);
        }
        // The copy takes the remote player layer that Scenes defines.
        Assert.Equal(RemotePlayerLayer(), copy.layer);
        // From 3 m away up to the player, whose hitboxes hold it off (no layer matrix here).
        Assert.True((copy.transform.position - p.transform.position).magnitude < 0.5f);
        PlayerMovement copyMove = copy.GetComponent<PlayerMovement>();
        // The synced weapon pitch reaches the copy's v3Rotate and its holder rotation within one
        // degree.
        Assert.Equal(m.v3Rotate.x, copyMove.v3Rotate.x, 0);
        Assert.True(Angle(Quaternion.Euler(m.v3Rotate.x, 0f, 0f), copyMove.WeaponHolder.transform.localRotation) < 1f);

        // While walking, the position goes out at the level's send rate, not every physics step.
        int sends = 0;
        Input.Press(KeyCode.W);
        for (int i = 0; i < 60; i++)
        {
            object z = Field(net, "syncPlayerLocalPosZ");
            Engine.Step(Frame);
            if (!z.Equals(Field(net, "syncPlayerLocalPosZ"))) sends++;
        }
        Let(KeyCode.W);
        Assert.InRange(sends, 10, 30);
    }

    static int RemotePlayerLayer() { return Scenes.RemotePlayerLayer; }

    [Fact]
    public void P11_HPushesTheBoxInFront()
    {
        Host();
        // Just south of the box and facing +z, H must at once give the box more than 5 m/s forward
        // and carry it past z -18 within two seconds.
        Place(new Vector3(-36f, 0f, -21.2f), 0f);
        Rigidbody box = Find<Rigidbody>("Push Box");
        Press(KeyCode.H);
        Assert.True(box.velocity.z > 5f);
        Run(2f);
        Assert.True(box.position.z > -18f);
    }

    [Fact]
    public void P12_TOpensTheBubbleTypingShowsInItEnterClosesItAndItHides()
    {
        Host();
        Player_SpeechBubble bubble = p.playerSpeechBubble;
        // T opens the bubble and disables PlayerMovement while typing. Submitting the field
        // through Type closes typing and enables movement again.
        Press(KeyCode.T);
        Assert.True(bubble.SpeechBubbleTrans.gameObject.activeSelf && bubble.isTyping);
        Assert.False(m.enabled);
        Type("InputField Speech Bubble", "Over here");
        Assert.Equal("Over here", bubble.TypedText);
        Assert.Equal("Over here", bubble.SpeechBubbleText.text);
        Assert.True(m.enabled && !bubble.isTyping);
        // Thirteen seconds later the bubble has hidden by itself.
        Run(13f);
        Assert.False(bubble.SpeechBubbleTrans.gameObject.activeSelf);
    }

    [Fact]
    public void P13_FiringAndBeingHitChangeTheFaceAndFiringWobblesTheHelmet()
    {
        HostTownCtf("Green Team");
        SkinnedMeshRenderer face = p.playerFaceAnimScript.model1FaceAnim;
        Transform helmet = p.playerHelmetWobbleScript.helmetWobbleTrans;
        Quaternion still = helmet.localRotation;
        // Firing raises face blend shape 0 above 50 and turns the helmet more than 10 degrees from
        // rest. The face drops below 10 again within three seconds.
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.True(face.GetBlendShapeWeight(0) > 50f);
        Assert.True(Angle(still, helmet.localRotation) > 10f);
        Run(3f);
        Assert.True(face.GetBlendShapeWeight(0) < 10f);
        float calm = face.GetBlendShapeWeight(1);
        // Sixty points of damage, labelled Falling, must lower blend shape 1 below its calm value.
        p.playerHealthScript.TakeDamage(60, "Falling", 0, 0, 0, Vector3.zero);
        Run(1f);
        Assert.True(face.GetBlendShapeWeight(1) < calm);
    }

    [Fact]
    public void P14_AHardLandingPlaysAnImpactSoundAndFallingDamageKills()
    {
        Host();
        // An 8 m fall: Player_FallDamage's own figure for the speed at the ground (mass 50).
        Place(Open + Vector3.up * 8f, 0f);
        float speed = 0f;
        // Keeps the last downward speed before is_grounded turns true. That landing speed feeds
        // the damage figure below.
        while (!m.is_grounded) { speed = -rb.velocity.y; Engine.Step(Frame); }
        Run(0.2f);
        Assert.True(p.GetComponent<Player_ImpactSounds>().audioSource.isPlaying);
        // Expected damage is speed × 50 × speed / 180, rounded. At 12 m/s that is 12 × 50 × 12 /
        // 180 = 40, so health must be 57 to 63. The HUD health text must show the same number.
        int health = p.playerHealthScript.health, damage = Mathf.RoundToInt(speed * 50f * speed / 180f);
        Assert.InRange(health, 100 - damage - 3, 100 - damage + 3);
        Assert.Equal(health.ToString(), Object.FindObjectOfType<_LevelSettingsToPlayer>().healthText.text);
        // From the height dev mode flies to, a fall kills.
        Place(Open + Vector3.up * 36f, 0f);
        // Four seconds covers the 36 m fall. The death text names Ann, the name Host saved.
        Run(4f);
        Assert.True(p.playerHealthScript.isDead);
        Assert.Equal("Falling killed Ann", Object.FindObjectOfType<_LevelSettingsToPlayer>().causeOfDeathText.text);
    }

    [Fact]
    public void P15_EStartsTheLiftWithThePlayerAndThePlatformCarriesItsRider()
    {
        Host();
        GameObject lift = Find("Lift");
        // West of the lift, facing east: W walks up onto it.
        Place(new Vector3(-40f, 0f, -28f), 90f);
        Input.Press(KeyCode.W);
        // Walks for at most 120 frames and stops early once the lift becomes the parent. If that
        // never happens, the parent assertion fails.
        for (int i = 0; i < 120 && p.transform.parent != lift.transform; i++) Engine.Step(Frame);
        Let(KeyCode.W);
        Run(0.3f);
        Assert.Same(lift.transform, p.transform.parent);
        Assert.Equal("Press E to start lift (Tool Tip)", ToolTip);
        Press(KeyCode.E);
        Run(0.5f);
        // Half a second after E, the lift has risen to 3 to 4.1.
        Assert.InRange(lift.transform.position.y, 3f, 4.1f);
        // E again on the way to the second checkpoint starts it over from the first.
        Run(0.3f);
        float z = lift.transform.position.z;
        Press(KeyCode.E);
        Run(0.1f);
        Assert.True(lift.transform.position.z > z);
        Run(1.5f);
        // After the restart the lift ends exactly at (-36, 4.1, -32). The rider is still 1.05 to
        // 1.15 above it and within half a metre of its z.
        Assert.Equal(new Vector3(-36f, 4.1f, -32f), lift.transform.position);
        Assert.InRange(p.transform.position.y - lift.transform.position.y, 1.05f, 1.15f);
        Assert.InRange(p.transform.position.z, -32.5f, -31.5f);

        // Placing in the open first takes the player off the lift. The drop onto the carrier
        // platform must then make its rider zone the parent.
        Place(Open, 0f);
        Place(new Vector3(-22f, 0.2f, -30f), 0f);
        Transform platform = Find("Carrier Platform").transform;
        Assert.Same(Find("Carrier Platform Rider Zone").transform, p.transform.parent);
        // While the platform moves into z -28.4 to -27.4, the rider's offset from it must hold
        // within 5 cm for two seconds.
        Vector3 ride = p.transform.position - platform.position;
        Run(2f);
        Assert.InRange(platform.position.z, -28.4f, -27.4f);
        Assert.True((p.transform.position - platform.position - ride).magnitude < 0.05f);
    }

    [Fact]
    public void P16_TheTeamPicksTheModelAndTheLowDetailSwapShowsTheHitboxes()
    {
        // The red team must get the Rebel model and no US model.
        HostTownCtf("Red Team");
        Run(1f);
        Player_Meshes meshes = p.GetComponent<Player_Meshes>();
        Assert.Equal("Rebel", meshes.playerModel);
        Assert.True(Find("Model Rebel") != null && GameObject.Find("Model US") == null);
        // The RPC is called directly on the host. The model is removed and the hips hitbox
        // renderer shows, with the red team's material.
        p.GetComponent<Player_SimplifyCharactersForProformance>().RpcSimplifyAllMeshes();
        Assert.Null(GameObject.Find("Model Rebel"));
        MeshRenderer hips = Find<MeshRenderer>("Hitbox Hips");
        Assert.True(hips.enabled);
        Assert.Equal("Team Red", hips.material.name);
    }

    [Fact]
    public void P17_TheDriftCorrectionResetsTheMeshEverySecond()
    {
        Host();
        // The mesh is shifted and turned by hand. Within 1.05 s the correction puts back both
        // position and rotation exactly.
        Transform mesh = p.playerAnimScript.transform;
        Vector3 start = mesh.localPosition;
        mesh.localPosition = start + new Vector3(0.3f, 0f, 0.2f);
        mesh.localEulerAngles = new Vector3(0f, 30f, 0f);
        Run(1.05f);
        Assert.Equal(start, mesh.localPosition);
        Assert.Equal(Vector3.zero, mesh.localEulerAngles);
    }

    [Fact]
    public void P18_RunningFastIntoBreakablePiecesBreaksThem()
    {
        Host();
        // A fall from 12 m meets the wall's top at more than 13 m/s: the pieces below break first.
        Place(new Vector3(-36.5f, 12f, -24f), 0f);
        Run(1.5f);
        // Exactly two pieces break from the landing. Each has become non-kinematic and has lost
        // the BBreakPiece tag.
        Envi_BreakBuildingPiece[] broken = Object.FindObjectsOfType<Envi_BreakBuildingPiece>().Where(b => b.isBroken).ToArray();
        Assert.Equal(2, broken.Length);
        Assert.All(broken, b => Assert.False(b.GetComponent<Rigidbody>().isKinematic || b.CompareTag("BBreakPiece")));

        // A running dive (W twice) into its other end breaks what it hits.
        p.playerHealthScript.health = 100;
        Place(new Vector3(-35f, 0f, -18.8f), 180f);
        // The player runs south for 0.8 s, releases W and taps it twice with Shift still held, and
        // dives into the wall's other end. One or two more pieces break, 3 or 4 in all.
        Hold(0.8f, KeyCode.W, KeyCode.LeftShift);
        Let(KeyCode.W);
        Press(KeyCode.W);
        Press(KeyCode.W);
        Let(KeyCode.LeftShift);
        Run(0.2f);
        Assert.True(m.isDiving);
        Assert.InRange(Object.FindObjectsOfType<Envi_BreakBuildingPiece>().Count(b => b.isBroken), 3, 4);
    }
}
