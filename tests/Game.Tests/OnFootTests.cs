// The player on foot (P1-P18): hosted from the menu into the lobby, then moved by the keys and the
// mouse against what OnFootScenes.cs puts there (the wall with its ledge, the step, the box, the
// lift, the platforms, the breakable wall).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class OnFootTests : GameTest
{
    // An open spot of the lobby, away from the spawn areas, the pads and the course.
    static readonly Vector3 Open = new Vector3(-50f, 0f, -50f);
    Player_ScriptsRef p;
    PlayerMovement m;
    Rigidbody rb;

    void Host()
    {
        Load("MainMenu");
        Click("Button Host First");
        Click("Button Host");
        Run(1f);
        p = Object.FindObjectsOfType<Player_ID>().Single(x => x.isLocalPlayer).GetComponent<Player_ScriptsRef>();
        m = p.playerMovementScript;
        rb = p.rb;
    }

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
        p.transform.position = feet + Vector3.up;
        p.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
        rb.velocity = Vector3.zero;
        Run(0.3f);
    }

    void Hold(float seconds, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Input.Press(k);
        Run(seconds);
    }

    void Let(params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Input.Release(k);
        Engine.Step(Frame);
    }

    Vector3 Local(Vector3 v) { return p.transform.InverseTransformDirection(v); }
    string ToolTip { get { return Object.FindObjectOfType<_LevelSettingsToPlayer>().toolTipText.text; } }

    [Fact]
    public void P1_TheMouseTurnsTheBodyAndPitchesTheCameraAtTheSameSpeedOnTheSecondRun()
    {
        float Turn()
        {
            float yaw = p.transform.eulerAngles.y;
            Input.MoveMouse(60f, 0f);
            Engine.Step(Frame);
            return (p.transform.eulerAngles.y - yaw + 540f) % 360f - 180f;
        }
        Host();
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("playerMouseSensitivity"), 3);
        float first = Turn();
        Assert.Equal(1f, first, 2);
        Input.MoveMouse(0f, 10000f);
        Engine.Step(Frame);
        Assert.Equal(270f, m.CameraRotatePivot.localEulerAngles.x, 1);
        Assert.Equal(270f, m.WeaponHolder.transform.localEulerAngles.x, 1);
        Input.MoveMouse(0f, -100000f);
        Engine.Step(Frame);
        Assert.Equal(90f, m.CameraRotatePivot.localEulerAngles.x, 1);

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
        float k = m.moveSpeedMultiplyer;
        Hold(1f, KeyCode.W);
        Assert.InRange(Local(rb.velocity).z, 3.3f * k, 3.3f * k + 0.4f);
        Assert.True(m.feetDustParticleSys.isPlaying);
        Hold(1f, KeyCode.LeftShift);
        Assert.InRange(Local(rb.velocity).z, 5.8f * k, 5.8f * k + 0.4f);
        Let(KeyCode.LeftShift, KeyCode.W);
        Run(3f);
        Assert.False(m.feetDustParticleSys.isPlaying);

        Hold(1f, KeyCode.A);
        Assert.InRange(Local(rb.velocity).x, -3.3f * k - 0.4f, -3.3f * k);
        Let(KeyCode.A);
        Run(3f);
        Hold(1f, KeyCode.W, KeyCode.D);
        Vector3 v = Local(rb.velocity);
        Assert.InRange(v.z, 0.7f * 3.3f * k - 0.3f, 0.7f * 3.3f * k + 0.4f);
        Assert.InRange(v.x, 0.7f * 3.3f * k - 0.3f, 0.7f * 3.3f * k + 0.4f);
        Let(KeyCode.W, KeyCode.D);
        Assert.False(m.isDiving);
    }

    [Fact]
    public void P3_SpaceJumpsAndJumpsOffAWallInTheAir()
    {
        Host();
        Place(Open, 0f);
        Press(KeyCode.Space);
        Assert.InRange(rb.velocity.y, 4f, 5.5f);
        Run(2f);
        Assert.True(m.is_grounded);

        // Against the wall's face (z -29.5), facing it.
        Place(new Vector3(-30f, 0f, -29.15f), 180f);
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
        Animator anim = p.playerAnimScript.anim;
        Press(KeyCode.C);
        Assert.True(m.isCrouching && anim.GetBool("Crouch"));
        Assert.Equal(m.WeaponHolderLinkToShoulder.position, m.WeaponHolder.transform.position);
        Press(KeyCode.Z);
        Assert.True(m.isProne && !m.isCrouching && anim.GetBool("Prone") && !anim.GetBool("Crouch"));
        Press(KeyCode.W);
        Assert.False(m.isProne || m.isCrouching || anim.GetBool("Prone"));
    }

    [Fact]
    public void P5_ADoubleTapDivesGreatSpeedKnocksOverAndSpaceStandsUp()
    {
        Host();
        Place(Open, 0f);
        Press(KeyCode.W);
        Press(KeyCode.W);
        Assert.True(m.isDiving);
        Assert.Equal("Press Jump (Space) to stand back up (Tool Tip)", ToolTip);
        Assert.Equal(RigidbodyConstraints.None, rb.constraints);
        Run(1.5f);
        Press(KeyCode.Space);
        Run(3f);
        Assert.False(m.isDiving);
        Assert.True(p.transform.up.y > 0.99f);
        Assert.Equal(RigidbodyConstraints.FreezeRotation, rb.constraints);

        Run(3f);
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
        Input.Press(KeyCode.W);
        Press(KeyCode.Space);
        Run(0.3f);
        Assert.True(m.isGrabbingLedge);
        Assert.NotNull(p.GetComponent<HingeJoint>());
        Assert.Same(m.grabLedgeLHandTrans, p.playerAnimScript.ikTargetLeftHand);
        Assert.InRange(m.grabLedgeLHandTrans.position.y, 2.7f, 2.8f);
        Let(KeyCode.W);
        Press(KeyCode.W);
        Assert.False(m.isGrabbingLedge);
        Assert.InRange(rb.velocity.y, 4.5f, 5f);

        Run(2f);
        Place(new Vector3(-30f, 0f, -29.15f), 180f);
        Input.Press(KeyCode.W);
        Press(KeyCode.Space);
        Run(0.3f);
        Assert.True(m.isGrabbingLedge);
        Let(KeyCode.W);
        Press(KeyCode.S);
        Assert.False(m.isGrabbingLedge);
        Assert.Null(p.playerAnimScript.ikTargetLeftHand);
    }

    [Fact]
    public void P7_WalkingAtALowStepMovesThePlayerUpIt()
    {
        Host();
        // West of the step (x -26..-22, 0.2 high), facing east: the step ray looks along the body.
        Place(new Vector3(-28f, 0f, -24f), 90f);
        Hold(1.5f, KeyCode.W);
        Let(KeyCode.W);
        Assert.InRange(p.transform.position.x, -25.5f, -22f);
        Assert.InRange(p.transform.position.y, 1.18f, 1.25f);
        Assert.InRange(p.transform.position.z, -24.1f, -23.9f);
    }
}
