/*
 * Builds the scene from small helpers: each makes a named object under an optional parent,
 * optionally deactivates it, gives it a single-component child, binds a button through Host.Bind,
 * or makes a blank sprite or a one-colour Standard material. Build works top down: shaders, the
 * manager object, the camera rig, the walls and their panels, grounds, the spinner and scoreboard,
 * the gameplay canvas, decorations, and last the login canvas, then returns MainManager. Panels
 * that the game reveals later start inactive, so their buttons cannot be tapped until the game
 * activates them.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as the engine would load it: every object that a script's field
/// points at is named as the field, and each button is bound to its handler. Art is blank.
/// </summary>
public static class SceneBuilder
{
    /// <summary>
    /// Adds the given components at creation. With a null parent the object stays at the scene
    /// root; otherwise its transform is reparented.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Deactivated right after creation, so it and everything later placed under it are inactive in
    /// the hierarchy, and Host.Tap refuses such buttons.
    /// </summary>
    static GameObject Hidden(string name, GameObject parent, params Type[] components)
    {
        GameObject go = Make(name, parent, components);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Makes a child that holds one component of type T and returns that component, for fields
    /// typed as the component rather than the object.
    /// </summary>
    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A blank texture of the given size, with a sprite covering all of it and its pivot at the
    /// centre; show prints the sprite's rect as width x height.
    /// </summary>
    static Sprite Art(string name, int width, int height)
    {
        var texture = new Texture2D(width, height) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
    }

    static Material Paint(string name, string property, Color color)
    {
        var material = new Material(Shader.Find("Standard")) { name = name };
        material.SetColor(property, color);
        return material;
    }

    /// <summary>
    /// Binds under the object's name, so the command "tap NAME" runs the handler.
    /// </summary>
    static GameObject Button(Host host, string name, GameObject parent, Action handler)
    {
        GameObject button = Make(name, parent, typeof(Button));
        host.Bind(button, handler);
        return button;
    }

    /// <summary>
    /// Makes a spinner at the scene root, named by its id, with its stats on FidgetProps and a
    /// child named gear holding FidgetGear. Every spinner uses the same 0.022 inner bearing
    /// diameter, and every spinner has a child named gear, so that name is not unique. The finished
    /// object is passed to Engine.Prefab.
    /// </summary>
    static GameObject Spinner(string id, string fidgetname, bool owned, float weight, float diameter, float friction)
    {
        GameObject spinner = Make(id, null, typeof(MeshRenderer), typeof(FidgetProps));
        FidgetProps props = spinner.GetComponent<FidgetProps>();
        props.id = id;
        props.fidgetname = fidgetname;
        props.owned = owned;
        props.weight = weight;
        props.diameter = diameter;
        props.inner_bearing_diameter = 0.022f;
        props.friction = friction;
        Make("gear", spinner, typeof(FidgetGear));
        Engine.Prefab(spinner);
        return spinner;
    }

    public static MainManager Build(Host host)
    {
        // Loaded before any material below is created with Shader.Find on these names.
        foreach (string shader in new[] { "Standard", "Particles/Additive", "Hidden/Post FX/Uber Shader", "Hidden/Post FX/Bloom" })
            Engine.LoadShader(shader);

        // One object carries all four manager scripts, so main, settings and env are all fetched
        // from it.
        GameObject managers = Make("MainManager", null, typeof(MainManager), typeof(GameSettings), typeof(EnvManager), typeof(HUDFPS));
        MainManager main = managers.GetComponent<MainManager>();
        GameSettings settings = managers.GetComponent<GameSettings>();
        EnvManager env = managers.GetComponent<EnvManager>();
        managers.GetComponent<HUDFPS>().showHUD = true;

        // Camera: the views move the owner, which turns for the orbit's yaw; its child 0, the camera,
        // turns for the pitch.
        main.mainCameraOwner = Make("mainCameraOwner", null, typeof(FromTo), typeof(CameraController));
        // Made as the owner's first child, so it is the child 0 that the pitch turns; it sits at
        // -2.77 on the owner's local z axis.
        GameObject camera = Make("pitch_object", main.mainCameraOwner, typeof(FromTo), typeof(Shake), typeof(AudioListener), typeof(PostProcessingBehaviour));
        CameraController orbit = main.mainCameraOwner.GetComponent<CameraController>();
        orbit.yaw_object = main.mainCameraOwner;
        orbit.pitch_object = camera;
        camera.transform.localPosition = new Vector3(0f, 0f, -2.77f);
        // The settings reach the listener and the post-processing on the camera child through
        // these fields.
        settings.audioListener = camera.GetComponent<AudioListener>();
        settings.post_proc = camera.GetComponent<PostProcessingBehaviour>();

        // The walls: each fades its material and shows its panel of buttons (child 0).
        main.homeWall = Make("homeWall", null, typeof(MeshRenderer), typeof(MaterialFadeIn));
        main.homeWall.GetComponent<MeshRenderer>().material = Paint("home_wall", "_Color", Color.black);
        // The hidden child 0 of the home wall, kept only in the local home. Every home button
        // below is made inside it, so none can be tapped until the panel is activated.
        GameObject home = Hidden("home_panel", main.homeWall);
        main.exitwall = Make("exitwall", null, typeof(MeshRenderer), typeof(MaterialFadeIn));
        main.exitwall.GetComponent<MeshRenderer>().material = Paint("exit_wall", "_Color", Color.black);
        // Also hidden, so quit_button can be tapped only once the panel is shown.
        main.exit_panel = Hidden("exit_panel", main.exitwall);
        Button(host, "quit_button", main.exit_panel, main.ApplicationQuit);

        Button(host, "share_button", home, main.ShareGame);
        Button(host, "rate_button", home, main.RateGame);
        Button(host, "like_button", home, main.FBLike);
        Button(host, "leaderboard_button", home, main.GP_ShowLeaderBoard);
        Button(host, "achievements_button", home, main.GP_ShowAchievements);
        Button(host, "floor_button", home, main.GoOnFLOOR);
        // Button returns the button object, which becomes the parent of a child Image stored as
        // that quality level's marker; all four markers start active.
        settings.LowImage = Make("LowImage", Button(host, "quality_low_button", home, settings.NowOn_Quality_Low), typeof(Image));
        settings.NormalImage = Make("NormalImage", Button(host, "quality_normal_button", home, settings.NowOn_Quality_Normal), typeof(Image));
        settings.HighImage = Make("HighImage", Button(host, "quality_high_button", home, settings.NowOn_Quality_High), typeof(Image));
        settings.UltraImage = Make("UltraImage", Button(host, "quality_ultra_button", home, settings.NowOn_Quality_Ultra), typeof(Image));
        GameObject sound = Button(host, "sound_button", home, settings.ToogleSound);
        // The sound button starts with AudioON shown and AudioOFF hidden.
        settings.AudioON = Make("AudioON", sound, typeof(Image));
        settings.AudioOFF = Hidden("AudioOFF", sound, typeof(Image));
        Button(host, "ground_button", home, env.Change);

        // The grounds, each with its material for every quality.
        GameObject groundsRoot = Make("grounds", null);
        // Each ground gets its own white low, normal and high materials named after it, for
        // example ground_marble_high; no ultra material is set.
        string[] groundNames = { "ground_wood", "ground_marble", "ground_carpet" };
        env.grounds = new GameObject[groundNames.Length];
        for (int i = 0; i < groundNames.Length; i++)
        {
            GameObject ground = Make(groundNames[i], groundsRoot, typeof(MeshRenderer), typeof(QualitySettingsMaterial));
            QualitySettingsMaterial quality = ground.GetComponent<QualitySettingsMaterial>();
            quality.low = Paint(groundNames[i] + "_low", "_Color", Color.white);
            quality.normal = Paint(groundNames[i] + "_normal", "_Color", Color.white);
            quality.high = Paint(groundNames[i] + "_high", "_Color", Color.white);
            env.grounds[i] = ground;
        }
        // env and main share the same array object, so a change to an element is seen through
        // both.
        main.groundsList = env.grounds;

        // The spinner: swipemananger turns its child 0, where the chosen spinner is placed.
        GameObject swipeObject = Make("swipeman", null, typeof(swipemananger));
        swipemananger swipe = swipeObject.GetComponent<swipemananger>();
        main.swipeman = swipe;
        // Made before any other child so that it is child 0.
        swipe.spinnerOwner = Make("spinnerOwner", swipeObject);
        swipe.smoke_vfx = Add<ParticleSystem>("smoke_vfx", swipeObject);
        swipe.nos_vfx = Add<ParticleSystem>("nos_vfx", swipeObject);
        swipe.as_fidget_spinner_vfx1 = Add<AudioSource>("as_fidget_spinner_vfx1", swipeObject);
        swipe.as_fidget_spinner_vfx2 = Add<AudioSource>("as_fidget_spinner_vfx2", swipeObject);
        swipe.as_nos_erogation1 = Add<AudioSource>("as_nos_erogation1", swipeObject);
        // Only the first spinner is owned. The three spinners are root objects named by id and are
        // not placed under spinnerOwner here.
        swipe.spinners_list = new[]
        {
            Spinner("fid001", "Classic", true, 0.05f, 0.075f, 0.95f),
            Spinner("fid002", "Tri-Blade", false, 0.06f, 0.08f, 0.9f),
            Spinner("fid009", "Gold", false, 0.08f, 0.085f, 0.8f)
        };

        GameObject scoreboard = Make("scoreboard", null, typeof(BillboardFaced));
        scoreboard.transform.localPosition = new Vector3(0f, 2f, 3f);
        // The scoreboard at (0, 2, 3) faces the camera child and holds the four TextMesh counters.
        scoreboard.GetComponent<BillboardFaced>().target = camera;
        swipe.text_mesh_rounds = Add<TextMesh>("text_mesh_rounds", scoreboard);
        swipe.text_mesh_bestrounds = Add<TextMesh>("text_mesh_bestrounds", scoreboard);
        swipe.text_mesh_time = Add<TextMesh>("text_mesh_time", scoreboard);
        swipe.text_mesh_rpm = Add<TextMesh>("text_mesh_rpm", scoreboard);
        // The shadow copies the spinner owner's transform, not the transform of any single
        // spinner.
        Make("spinner_shadow", null, typeof(CopyTransform)).GetComponent<CopyTransform>().target = swipe.spinnerOwner.transform;

        // The gameplay canvas.
        main.gameplay_canvas = Make("gameplay_canvas", null);
        GameObject canvas = main.gameplay_canvas;
        Button(host, "home_button", canvas, main.GoOnHOMEWALL);
        swipe.speedometer1 = Add<Image>("speedometer1", canvas);
        swipe.speedometer2 = Add<Image>("speedometer2", canvas);
        swipe.speedometer3 = Add<Image>("speedometer3", canvas);
        GameObject coinPanel = Make("coin_panel", canvas);
        // The coin counter's Text and CoinsCash share one object, while its two AudioSources are
        // siblings under coin_panel.
        CoinsCash coins = Make("coins", coinPanel, typeof(Text), typeof(CoinsCash)).GetComponent<CoinsCash>();
        coins.audiosrc = Add<AudioSource>("audiosrc", coinPanel);
        coins.asNoCashSound = Add<AudioSource>("asNoCashSound", coinPanel);
        SpriteSheetAnimation coinIcon = Make("coin_icon", coinPanel, typeof(Image), typeof(SpriteSheetAnimation)).GetComponent<SpriteSheetAnimation>();
        // Four blank frames, 64, 48, 16 and 48 wide and 64 high; show prints each by name and
        // size, for example coin_2 16x64.
        coinIcon.sprites = new[] { Art("coin_0", 64, 64), Art("coin_1", 48, 64), Art("coin_2", 16, 64), Art("coin_3", 48, 64) };
        coinIcon.offsetTime = 0.1f;

        swipe.gui_swipe_elements = Make("gui_swipe_elements", canvas);
        swipe.finger_tutorial = Make("finger_tutorial", swipe.gui_swipe_elements, typeof(RectTransform), typeof(Image), typeof(FingerTutorialAnimation));
        swipe.finger_tutorial.GetComponent<Image>().sprite = Art("finger", 128, 128);
        swipe.finger_text_tutorial = Label("finger_text_tutorial", swipe.gui_swipe_elements, "Swipe to spin").gameObject;
        // The tutorial label gets a FloatingGUI with uniform scaling by 10 and a scale duration of
        // 2.
        FloatingGUI floating = swipe.finger_text_tutorial.AddComponent<FloatingGUI>();
        floating.enable_scaling = true;
        floating.uniform_scale = true;
        floating.scaleFactor = new Vector3(10f, 10f, 10f);
        floating.scale_duration = 2f;
        swipe.spin_selector_button = Button(host, "spin_selector_button", canvas, swipe.ChangeSpinner);
        swipe.spin_brake_button = Button(host, "spin_brake_button", canvas, swipe.Brake);
        // Made through Button so that it is bound, then deactivated, so "tap spin_brake_button"
        // fails until the game shows it.
        swipe.spin_brake_button.SetActive(false);
        // A hidden buy panel; both buy buttons inside it cannot be tapped until it is activated.
        swipe.gui_buy_elements = Hidden("gui_buy_elements", canvas);
        Button(host, "buy_cash_button", swipe.gui_buy_elements, swipe.BuyCurrentFidget_Cash);
        Button(host, "buy_iap_button", swipe.gui_buy_elements, swipe.BuyCurrentFidget_IAP);
        // Label makes active objects, so this one is deactivated separately, as are the two login
        // panels further down.
        swipe.gui_buying_failed = Label("gui_buying_failed", canvas, "Purchase failed").gameObject;
        swipe.gui_buying_failed.SetActive(false);
        // The NOS group starts hidden. Inside it the inactive indicator is shown and the active
        // one is hidden.
        swipe.gui_nos_elements = Hidden("gui_nos_elements", canvas);
        swipe.nos_button = Button(host, "nos_button", swipe.gui_nos_elements, swipe.NOS_PushFast_Button);
        swipe.nos_inactive = Make("nos_inactive", swipe.gui_nos_elements, typeof(Image));
        swipe.nos_active = Hidden("nos_active", swipe.gui_nos_elements, typeof(Image));
        swipe.nos_bars_image = Add<Image>("nos_bars_image", swipe.gui_nos_elements);
        swipe.nos_release_back_image = Add<Image>("nos_release_back_image", swipe.gui_nos_elements);
        swipe.nos_release_bars_image = Add<Image>("nos_release_bars_image", swipe.gui_nos_elements);
        swipe.newRecordImage = Hidden("newRecordImage", canvas, typeof(Image), typeof(AudioSource));
        swipe.text_mesh_fidget_info_name = Add<Text>("text_mesh_fidget_info_name", canvas);
        swipe.text_mesh_fidget_info_weight = Add<Text>("text_mesh_fidget_info_weight", canvas);
        swipe.text_mesh_fidget_info_diameter = Add<Text>("text_mesh_fidget_info_diameter", canvas);
        swipe.text_mesh_fidget_info_friction = Add<Text>("text_mesh_fidget_info_friction", canvas);

        GameObject table = Make("table", null, typeof(MeshRenderer));
        table.GetComponent<MeshRenderer>().material = Paint("table_wood", "_Color", Color.white);
        // Made with Make rather than Button because its handler belongs to the TempMaterialChanger
        // added next, so it is bound directly once that exists.
        GameObject changer = Make("material_button", canvas, typeof(Button));
        TempMaterialChanger tableChanger = changer.AddComponent<TempMaterialChanger>();
        tableChanger.target = table;
        // The list ends with a second material named table_wood, a separate object from the one
        // the table starts with.
        tableChanger.materials = new[] { Paint("table_metal", "_Color", Color.white), Paint("table_glass", "_Color", Color.white), Paint("table_wood", "_Color", Color.white) };
        host.Bind(changer, tableChanger.Change);

        // The frame, name text and user image are children of the visual, while GuestImage is a
        // sprite that is not placed in the scene.
        main.userLoggedVisual = Make("userLoggedVisual", canvas, typeof(UserLoggedVisual)).GetComponent<UserLoggedVisual>();
        main.userLoggedVisual.frame = Add<Image>("frame", main.userLoggedVisual.gameObject);
        main.userLoggedVisual.userName = Add<Text>("userName", main.userLoggedVisual.gameObject);
        main.userLoggedVisual.userImage = Add<Image>("userImage", main.userLoggedVisual.gameObject);
        main.userLoggedVisual.GuestImage = Art("guest", 64, 64);

        // Neon glows: a material, a sprite and an image.
        GameObject neonSign = Make("neon_sign", null, typeof(MeshRenderer), typeof(PulsingNeonGlow));
        // Uses the additive particle shader and its _TintColor property instead of Paint, which
        // builds Standard materials.
        var neon = new Material(Shader.Find("Particles/Additive")) { name = "neon" };
        neon.SetColor("_TintColor", new Color(1f, 0.2f, 0.8f, 1f));
        neonSign.GetComponent<MeshRenderer>().material = neon;
        neonSign.GetComponent<PulsingNeonGlow>().type = PulsingNeonGlow.TYPE.MATERIAL;
        GameObject neonSprite = Make("neon_sprite", null, typeof(SpriteRenderer), typeof(PulsingNeonGlow));
        neonSprite.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.8f, 1f, 1f);
        neonSprite.GetComponent<SpriteRenderer>().sprite = Art("neon_tube", 256, 32);
        neonSprite.GetComponent<PulsingNeonGlow>().type = PulsingNeonGlow.TYPE.SPRITE;
        GameObject neonImage = Make("neon_image", canvas, typeof(Image), typeof(PulsingNeonGlow));
        neonImage.GetComponent<Image>().color = new Color(1f, 0.9f, 0.1f, 1f);
        neonImage.GetComponent<PulsingNeonGlow>().type = PulsingNeonGlow.TYPE.IMAGE;
        // Each glow's type matches what it pulses (material, sprite or image), and all three share
        // a targetMaxVal of 1.
        foreach (PulsingNeonGlow glow in new[] { neonSign, neonSprite, neonImage }.Select(g => g.GetComponent<PulsingNeonGlow>()))
            glow.targetMaxVal = 1f;

        Make("clouds", null, typeof(SimpleTransformation)).GetComponent<SimpleTransformation>().rotation = new Vector3(0f, 0.1f, 0f);
        GameObject wheel = Make("wheel", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(ExampleWheelController));
        var motion = new Material(Shader.Find("Standard")) { name = "wheel_motion" };
        wheel.GetComponent<MeshRenderer>().material = motion;
        ExampleWheelController wheelController = wheel.GetComponent<ExampleWheelController>();
        wheelController.acceleration = 0.5f;
        // The controller gets the wheel's own MeshRenderer, which carries the wheel_motion
        // material.
        wheelController.motionVectorRenderer = wheel.GetComponent<MeshRenderer>();

        // The login screen, over everything.
        GameObject login = Make("login_canvas", null);
        main.startLogin_auth_panel = Make("startLogin_auth_panel", login);
        // Everything for sign-in sits under startLogin_auth_panel, and the four auth buttons sit
        // in social_auth_panel inside it.
        main.loading_icon_spinner = Make("loading_icon_spinner", main.startLogin_auth_panel, typeof(Image));
        main.loading_icon_spinner.GetComponent<Image>().sprite = Art("loading", 64, 64);
        main.login_text = Label("login_text", main.startLogin_auth_panel, "");
        main.social_auth_panel = Make("social_auth_panel", main.startLogin_auth_panel);
        main.auth_google_button = Button(host, "auth_google_button", main.social_auth_panel, main.Start_Login_Google);
        main.auth_facebook_button = Button(host, "auth_facebook_button", main.social_auth_panel, main.Start_Login_Facebook);
        main.auth_guest_button = Button(host, "auth_guest_button", main.social_auth_panel, main.Start_Login_Guest);
        main.auth_none_button = Button(host, "auth_none_button", main.social_auth_panel, main.StartGame_Without_Auth);
        swipe.panel_retreive_data_from_firebase = Label("panel_retreive_data_from_firebase", login, "Loading your data...").gameObject;
        swipe.panel_retreive_data_from_firebase.SetActive(false);
        swipe.panel_game_up_to_date = Label("panel_game_up_to_date", login, "A new version of the game is out: please update it").gameObject;
        swipe.panel_game_up_to_date.SetActive(false);
        return main;
    }
}
