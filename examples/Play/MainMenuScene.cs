// The scene "MainMenu": the network manager, the menu with its UI, the menu character, the lights,
// the spinning centre piece, the turning camera and a tree seed.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The SMTP server the feedback e-mail goes to: one on this machine that the run starts.</summary>
    public static string SmtpServer = "127.0.0.1";
    /// <summary>
    /// Read together with SmtpServer each time Email runs. A new value reaches only mail components
    /// built after it is set; components already built keep the copy they were given.
    /// </summary>
    public static int SmtpPort = 2525;

    /// <summary>The feedback e-mail, sent to that server.</summary>
    static void Email(GameObject go, string from)
    {
        // Adds the mailer to the given object and copies in the server, the port and the fixed
        // "feedback@localhost" recipient. The level sends from "server@localhost", the menu from
        // "menu@localhost".
        EmailTextComments email = go.AddComponent<EmailTextComments>();
        email.smtpServer = SmtpServer;
        email.smtpPort = SmtpPort;
        email.fromAddress = from;
        email.toAddress = "feedback@localhost";
    }

    /// <summary>
    /// Builds the menu scene. The network manager comes first, which builds the player prefab or
    /// reuses the cached one. Then come the camera, lights, centre piece, character and tree seed,
    /// and finally the MainMenu component and its canvas; each part is wired into a menu field as
    /// it is made.
    /// </summary>
    static void MainMenuScene()
    {
        NetworkManager net = Add<NetworkManager>("_NetworkManager");
        // Starting a session loads "Level0_Lobby", the lobby level. Stopping returns to
        // "MainMenu".
        net.onlineScene = "Level0_Lobby";
        net.offlineScene = "MainMenu";
        // Built on the first call and cached afterwards, until an engine reset destroys it.
        net.playerPrefab = PlayerPrefab();

        // The camera stands 4 m out on +z at eye height 1.6 m and is turned 180 degrees. It looks
        // back along -z at the character at the origin and the centre piece at z -3.
        Camera cam = Add<Camera>("Main Camera", null, new Vector3(0f, 1.6f, 4f));
        cam.tag = "MainCamera";
        cam.transform.rotation = Quaternion.Euler(10f, 180f, 0f);
        cam.gameObject.AddComponent<AudioListener>();
        cam.gameObject.AddComponent<Scene_MainCameraRotate>();

        // Three lights that MainMenu controls: a 0.8 directional sun, a 6.5 spot light 4 m up and
        // 2 m toward the camera, and a 1.0 point light.
        Light sun = MakeLight("Sun", null, LightType.Directional, 0.8f, new Vector3(0f, 10f, 0f));
        Light spot = MakeLight("Spot Light", null, LightType.Spot, 6.5f, new Vector3(0f, 4f, 2f));
        Light point = MakeLight("Point Light", null, LightType.Point, 1f, new Vector3(1f, 2f, 1f));
        // MainMenu receives only the centre piece's transform; the 2 by 0.5 by 2 m shape sits at z
        // -3, behind the character as seen from the camera.
        Transform centrePiece = Blank("Spinning Center Piece", null, new Vector3(0f, 0f, -3f), new Vector3(2f, 0.5f, 2f)).transform;

        MenuCharacter();

        // The seed sits 3 m to the side and 2 m behind the character. Its two tree prefabs, an oak
        // 4 m tall and a pine 6 m tall, are made from blanks at the origin.
        GameObject seed = Obj("Tree Seed", null, new Vector3(3f, 0f, -2f));
        seed.AddComponent<Menu_TreeSeed>().PossibleTrees = new[] {
            Engine.MakePrefab(Blank("Menu Tree Oak", null, Vector3.zero, new Vector3(1f, 4f, 1f))),
            Engine.MakePrefab(Blank("Menu Tree Pine", null, Vector3.zero, new Vector3(1f, 6f, 1f))) };

        GameObject menuGo = Obj("Main Menu");
        Email(menuGo, "menu@localhost");
        // The mailer was added to this object just before, so MainMenu and EmailTextComments share
        // one GameObject.
        MainMenu menu = menuGo.AddComponent<MainMenu>();
        menu.sun = sun;
        menu.spotLight = spot;
        menu.pointLight = point;
        menu.spinningCenterPieceTrans = centrePiece;

        // This canvas is built directly rather than through MakeCanvas, with the same two steps: a
        // root UI object plus a Canvas.
        Transform canvas = UI("Canvas Main Menu", null).transform;
        canvas.gameObject.AddComponent<Canvas>();
        // hostButtonFirst and buttonHost are two separate objects, both labelled "Host".
        menu.hostButtonFirst = MakeButton("Button Host First", canvas, "Host");
        menu.buttonHost = MakeButton("Button Host", canvas, "Host");
        menu.buttonHostInternet = MakeButton("Button Host Internet", canvas, "Host Internet");
        menu.buttonJoinByIP = MakeButton("Button Join By IP", canvas, "Join");
        menu.buttonQuit = MakeButton("Button Quit", canvas, "Quit");
        menu.buttonHomepage = MakeButton("Button Homepage", canvas, "Homepage");
        menu.supportBuy = MakeButton("Button Support Buy", canvas, "Support");
        menu.buttonSM_FB = MakeButton("Button SM FB", canvas, "Facebook");
        menu.buttonSM_IG = MakeButton("Button SM IG", canvas, "Instagram");
        menu.buttonSM_Patreon = MakeButton("Button SM Patreon", canvas, "Patreon");
        menu.buttonSM_PayPalDonate = MakeButton("Button SM PayPal Donate", canvas, "Donate");
        menu.buttonSM_Home = MakeButton("Button SM Home", canvas, "Home");
        menu.buttonSM_Twitter = MakeButton("Button SM Twitter", canvas, "Twitter");
        menu.buttonSM_Steam = MakeButton("Button SM Steam", canvas, "Steam");
        menu.buttonSM_YouTube = MakeButton("Button SM YouTube", canvas, "YouTube");
        menu.buttonPlayerModel1 = MakeButton("Button Player Model US", canvas, "US");
        menu.buttonPlayerModel2 = MakeButton("Button Player Model Rebel", canvas, "Rebel");

        menu.inputFieldPlayerName = MakeInputField("InputField Player Name", canvas, "Enter Name");
        // Each text field is read from the input field made on the line before, so it must come
        // after MakeInputField. It holds whatever Text that builder set as textComponent.
        menu.textPlayerName = menu.inputFieldPlayerName.textComponent;
        menu.inputFieldServerName = MakeInputField("InputField Server Name", canvas, "Server Name");
        menu.textServerName = menu.inputFieldServerName.textComponent;
        menu.inputFieldIP = MakeInputField("InputField IP", canvas, "IP Address");
        menu.textIP = menu.inputFieldIP.textComponent;
        menu.sendMeMessageInputField = MakeInputField("InputField Send Me Message", canvas, "Send us a message");
        menu.sendMeMessageText = menu.sendMeMessageInputField.textComponent;
        menu.sendMeMessageButton = MakeButton("Button Send Me Message", canvas, "Send");

        // Round time runs 1 to 30 from 7 and the capture limit 1 to 10 from 3, the same ranges and
        // defaults as the level's server settings. The labels are literals matching those
        // defaults.
        menu.sliderRoundTime = MakeSlider("Slider Round Time", canvas, 1f, 30f, 7f, true);
        menu.textRoundTime = MakeText("Text Round Time", canvas, "Round Time: 7 Minutes");
        menu.sliderFlagCaptureLimit = MakeSlider("Slider Flag Capture Limit", canvas, 1f, 10f, 3f, true);
        menu.textFlagCapLimit = MakeText("Text Flag Capture Limit", canvas, "Flag Capture Limit: 3");
        menu.toggleFriendlyFire = MakeToggle("Toggle Friendly Fire", canvas, true);
        menu.toggleBloodEffects = MakeToggle("Toggle Blood Effects", canvas, true);
        // All three mode controls start on deathmatch: the CTF toggle is off, the DM toggle is on,
        // and the dropdown's first option, index 0, is "Deathmatch".
        menu.toggleGameModeCTF = MakeToggle("Toggle Game Mode CTF", canvas, false);
        menu.toggleGameModeDM = MakeToggle("Toggle Game Mode DM", canvas, true);
        menu.dropdownGameMode = MakeDropdown("Dropdown Game Mode", canvas, "Deathmatch", "Capture The Flag");
        menu.playDateText = MakeText("Text Play Date", canvas, "");
    }

    /// <summary>
    /// Builds the menu character at the origin, turned 180 degrees so it faces the camera at z 4.
    /// It holds the two models with their faces, three lights, a speech bubble and a weapon rig.
    /// </summary>
    static void MenuCharacter()
    {
        GameObject ch = Obj("Menu Character", null, new Vector3(0f, 0f, 0f));
        ch.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        ch.AddComponent<Animator>();
        Menu_Character mc = ch.AddComponent<Menu_Character>();
        GameObject us = Obj("Model US", ch.transform);
        GameObject rebel = Obj("Model Rebel", ch.transform);
        // Each model field is a one-element array holding just that model's object.
        mc.Model1 = new[] { us };
        mc.Model2 = new[] { rebel };
        // Both faces sit 1.7 m up on their own model, so each moves with the model it belongs to.
        mc.model1FaceAnim = Add<SkinnedMeshRenderer>("Face US", us.transform, new Vector3(0f, 1.7f, 0f));
        mc.model2FaceAnim = Add<SkinnedMeshRenderer>("Face Rebel", rebel.transform, new Vector3(0f, 1.7f, 0f));
        mc.light1 = MakeLight("Character Light 1", ch.transform, LightType.Point, 1.2f, new Vector3(1f, 2f, -1f));
        mc.light2 = MakeLight("Character Light 2", ch.transform, LightType.Point, 0.8f, new Vector3(-1f, 2f, -1f));
        mc.light3 = MakeLight("Character Light 3", ch.transform, LightType.Spot, 2f, new Vector3(0f, 3f, -1f));
        mc.speechbubble = Obj("Speech Bubble", ch.transform, new Vector3(0f, 2.3f, 0f));
        // The weapon and its aim helper start at the same point: 0.3 m right, 1.3 m up, 0.3 m
        // forward. The hand targets are children of the weapon, 0.1 m and 0.4 m along its forward
        // axis, so they turn with it.
        mc.weaponLookAtMouseTrans = Obj("Weapon", ch.transform, new Vector3(0.3f, 1.3f, 0.3f)).transform;
        mc.weaponLookAtLerpRotTrans = Obj("Weapon Aim Helper", ch.transform, new Vector3(0.3f, 1.3f, 0.3f)).transform;
        mc.ikTargetRightHand = Obj("IK Right Hand", mc.weaponLookAtMouseTrans, new Vector3(0f, 0f, 0.1f)).transform;
        mc.ikTargetLeftHand = Obj("IK Left Hand", mc.weaponLookAtMouseTrans, new Vector3(0f, 0f, 0.4f)).transform;
        // The look-at target is the aim helper, not the weapon transform that the hand targets
        // hang on.
        mc.LookAtTarget = mc.weaponLookAtLerpRotTrans;
    }
}
