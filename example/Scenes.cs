// The host's part of Unity: the builders of the two scenes and of the prefabs, with the objects,
// names, tags, components, inspector values and children that the scripts look up. Art is blank.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes and the shared prefabs as plain objects. Register stores one builder per
/// scene and builds the prefabs once. BuildQuest and BuildGame create the objects and set the
/// inspector fields the game's scripts read, then each builder calls AfterBuild. The prefab statics
/// are filled by BuildPrefabs and read by both builders, so Register must run before either scene
/// is built.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Never cleared between tests, so the prefabs are built once per process while the builders
    /// are registered again on every Host.Start.
    /// </summary>
    static bool prefabsBuilt;
    /// <summary>Called after each scene is built (the host attaches the editor's extra components).</summary>
    public static Action AfterBuild;
    static GameObject railQuarter, railStraight, railProject, crash, explosion, repair, detailView;
    static GameObject[] locomotives, carriages, houses;
    static Material[] stationColors;
    static AudioClip[] clips;

    /// <summary>Registers the scene builders and the Resources prefabs (once).</summary>
    public static void Register()
    {
        SceneManager.RegisterBuilder("SceneQuest", () => { BuildQuest(); AfterBuild?.Invoke(); });
        SceneManager.RegisterBuilder("scene2", () => { BuildGame(); AfterBuild?.Invoke(); });
        if (prefabsBuilt) return;
        prefabsBuilt = true;
        // Register runs before SceneManager.Start in Host.Start, so the templates exist before
        // either builder wires them in.
        PlayerLoop.BuildScene(BuildPrefabs);
    }

    // ---- helpers -------------------------------------------------------------------------

    public static GameObject Obj(string name, Transform parent = null, string tag = null, bool active = true, params Type[] types)
    {
        // Components given in types are added as the object is created. The parent is set with
        // worldPositionStays false so local values stay as given, and deactivation comes last,
        // after the tag.
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>A UI element centred at (x, y) in its parent's space, of size w x h.</summary>
    public static GameObject UI(string name, Transform parent, float x, float y, float w, float h, bool active = true, params Type[] types)
    {
        // RectTransform goes first in the list so the cast below holds. For example, UI("X", p, 0,
        // -100, 300, 100) is a 300 by 100 box whose centre is 100 below the parent's.
        var go = Obj(name, parent, null, active, new[] { typeof(RectTransform) }.Concat(types).ToArray());
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        return go;
    }

    static GameObject Button(string name, Transform parent, float x, float y, UnityEngine.Object target, string method, float w = 120, float h = 120, bool active = true)
    {
        var go = UI(name, parent, x, y, w, h, active, typeof(Image), typeof(Button));
        // A null target leaves the button without a listener, as ButtonBuy is built. Method names
        // may carry an argument after a colon, such as "SetActive:True" or "SpawnRepair:3".
        if (target != null) go.GetComponent<Button>().onClick.AddPersistentListener(target, method);
        return go;
    }

    static Text Label(string name, Transform parent, float x, float y, float w = 400, float h = 40)
    {
        var t = UI(name, parent, x, y, w, h, true, typeof(Text)).GetComponent<Text>();
        // The text takes no rays, so a label over a button leaves the click to the button.
        t.raycastTarget = false;
        return t;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Renderer Mesh(string name, Transform parent, bool enabled = true)
    {
        var r = Add<MeshRenderer>(Obj(name, parent));
        r.enabled = enabled;
        return r;
    }

    static GameObject Canvas(out RectTransform rt)
    {
        var canvas = Obj("Canvas", null, null, true, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        rt = (RectTransform)canvas.transform;
        // The canvas is centred on the screen and sized to it at build time. At 1920 by 1080 its
        // centre is (960, 540), so an element at anchored (0, 0) lands mid-screen.
        rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas;
    }

    static ScreenFader Fader(Transform canvas)
    {
        // The fader covers the screen without catching rays. Both builders move it to the last
        // sibling after all other children, so it is drawn above every panel.
        var img = UI("FaderPanel", canvas, 0, 0, Screen.width, Screen.height, true, typeof(Image)).GetComponent<Image>();
        img.raycastTarget = false;
        return Add<ScreenFader>(img.gameObject);
    }

    static SoundManager Sounds()
    {
        var sm = Add<SoundManager>(Obj("SoundManager", null, null, true, typeof(AudioSource)));
        sm.audioSource = sm.GetComponent<AudioSource>();
        // The indices follow the order of the clip names in BuildPrefabs, 0 to 3.
        sm.clipGameStartTrain = clips[0];
        sm.clipGameFinishTrain = clips[1];
        sm.clipGameCrash = clips[2];
        sm.clipQuestBuy = clips[3];
        return sm;
    }

    static GameObject Prefab(GameObject go, string resourcePath = null)
    {
        // Only prefabs given a path are registered with Resources; the rest are reached through
        // the statics and fields set below.
        PlayerLoop.MakeAsset(go);
        if (resourcePath != null) Resources.Register(resourcePath, go);
        return go;
    }

    // ---- prefabs -------------------------------------------------------------------------

    static void BuildPrefabs()
    {
        clips = new[] { "StartTrain", "FinishTrain", "Crash", "QuestBuy" }.Select(n => new AudioClip { name = n }).ToArray();
        // Six materials, one per colour name, later handed to startup as StationsColor2.
        stationColors = new[] { "Red", "Yellow", "Green", "Blue", "Brown", "Gray" }.Select(n => new Material { name = n }).ToArray();

        foreach (var side in new[] { "Left", "Right" })
        {
            // Left portraits sit 600 left of centre and Right ones 600 right, each with a
            // full-size Image child.
            var p = UI("prefabDialog" + side, null, side == "Left" ? -600 : 600, 0, 300, 500, true, typeof(Animator));
            UI("Image", p.transform, 0, 0, 300, 500, true, typeof(Image));
            Prefab(p, "questImages/prefabDialog" + side);
            Prefab(UI("prefabDialogDotween" + side, null, 0, 200, 300, 500, true, typeof(Image)), "questImages/prefabDialogDotween" + side);
        }
        var tutorialPortrait = UI("prefabDialogTutorial", null, 600, 0, 200, 300, true, typeof(Image));
        tutorialPortrait.GetComponent<Image>().raycastTarget = false;
        Prefab(tutorialPortrait, "questImages/prefabDialogTutorial");
        Prefab(Obj("prefabTrash"), "questImages/prefabTrash");
        Prefab(UI("Level3NewsImgPrefab", null, 0, 0, 800, 600, true, typeof(Image)), "questImages/Level3NewsImgPrefab");

        var rate = UI("PanelRate", null, 0, 0, 800, 400, true, typeof(Image), typeof(RatePanel));
        // Both buttons call methods on the RatePanel of their own panel.
        Button("ButtonRate", rate.transform, -150, -100, rate.GetComponent<RatePanel>(), "OnClickRate", 200, 80);
        Button("ButtonLater", rate.transform, 150, -100, rate.GetComponent<RatePanel>(), "OnClickLater", 200, 80);
        Prefab(rate, "PanelRate");

        // The detail view is tagged DetailView and not put in Resources; DetailManager gets it
        // through prefabDetailView.
        detailView = UI("DetailView", null, -5, -5, 500, 100, true, typeof(DetailScript));
        detailView.tag = "DetailView";
        var ds = detailView.GetComponent<DetailScript>();
        // The buy button has no persistent listener and holds a localized text with the phrase
        // name Buy.
        ds.buyButton = Button("ButtonBuy", detailView.transform, 180, 0, null, null, 120, 80).GetComponent<Button>();
        var buyText = UI("Text", ds.buyButton.transform, 0, 0, 120, 80, true, typeof(Text), typeof(Lean.Localization.LeanLocalizedText));
        buyText.GetComponent<Lean.Localization.LeanLocalizedText>().PhraseName = "Buy";
        // The disable panel covers the whole view and starts inactive.
        ds.disablePanel = UI("PanelDisable", detailView.transform, 0, 0, 500, 100, false, typeof(Image));
        ds.textDetail = Label("TextDetail", detailView.transform, -60, 0, 360, 80);
        Prefab(detailView);

        railQuarter = Prefab(Rail("prefabRailQuarter", true));
        railStraight = Prefab(Rail("prefabRailStraight", false));

        railProject = Obj("prefabRailProject", null, null, true, typeof(RailProject));
        // State looks up this child by the name cancelButton, so the name has to stay. It is
        // raised 3, set back 10 from the project's origin, and has a 4 unit box.
        var cancel = Obj("cancelButton", railProject.transform, null, true, typeof(BoxCollider), typeof(cancelRailButton));
        cancel.transform.localPosition = new Vector3(0, 3, -10);
        cancel.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        Prefab(railProject);

        // Locomotive i takes speeds[i], so prefabLoco1 gets 3.2 and prefabLoco5 gets 8, with
        // prefab numbers 0 to 4.
        float[] speeds = { 3.2f, 5, 6, 7, 8 };
        locomotives = new GameObject[5];
        for (int i = 0; i < 5; i++) locomotives[i] = Prefab(Locomotive("prefabLoco" + (i + 1), i, speeds[i]));
        // The repair train gets prefab number 50, speed 10 and the repair colour, all set before
        // it becomes a prefab.
        repair = Locomotive("prefabRepair", 50, 10);
        repair.GetComponent<LocomotiveScript>().m_curColor = LocomotiveScript.ColorOfTrain.repair;
        Prefab(repair);

        carriages = new GameObject[14];
        for (int i = 0; i < 14; i++)
        {
            var c = Obj("Carriage" + (i + 1), null, "Carriage", true, typeof(CarriageScript), typeof(BoxCollider));
            // Prefab numbers run 0 to 13, while the names run Carriage1 to Carriage14.
            c.GetComponent<CarriageScript>().iPrefabNum = i;
            c.GetComponent<CarriageScript>().length_of_end_point = 4;
            c.GetComponent<BoxCollider>().size = new Vector3(4, 3, 8);
            Mesh("Col1", Obj("Carriage", c.transform).transform);
            carriages[i] = Prefab(c);
        }

        houses = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Each house is tagged StationBuild and has a Bisy child that holds the count text,
            // plus an inactive TextMinusMoney.
            var h = Obj("House" + (i + 1), null, "StationBuild", true, typeof(Station));
            var st = h.GetComponent<Station>();
            Mesh("Col1", Obj("Station", h.transform).transform);
            st.objectBisy = Obj("Bisy", h.transform);
            st.textCount = Add<TextMesh>(Obj("TextCount", st.objectBisy.transform));
            st.textMinusMoney = Add<TextMesh>(Obj("TextMinusMoney", h.transform, null, false));
            houses[i] = Prefab(h);
        }

        // The crash marker is tagged Crash and has a 4 unit box; the explosion's particle system
        // lasts 2.
        crash = Obj("Crash", null, "Crash", true, typeof(BoxCollider), typeof(CrashInfo));
        crash.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
        Prefab(crash);
        explosion = Obj("Explosion", null, null, true, typeof(ParticleSystem), typeof(Explosion));
        explosion.GetComponent<ParticleSystem>().duration = 2;
        Prefab(explosion);
    }

    static GameObject Rail(string name, bool quarter)
    {
        var go = Obj(name, null, null, true, typeof(Rail));
        var rail = go.GetComponent<Rail>();
        rail.b_isQuarter = quarter;
        rail.radius = 20;
        // Local end points: a quarter runs from (0,0,-20) to (-20,0,0), a straight from the
        // centre to (0,0,-20); the switches sit 5 along the piece from each end.
        // The switches stand above the trains' roofs, so a train never hides them from a click.
        Vector3 begSwitch = quarter ? new Vector3(-4.94f, 5, -19.38f) : new Vector3(0, 5, -5);
        Vector3 endSwitch = quarter ? new Vector3(-19.38f, 5, -4.94f) : new Vector3(0, 5, -15);
        // The quarter's middle (-14.14, 0, -14.14) lies 20 from the origin, as do its end points,
        // which matches the radius set above.
        Vector3 middle = quarter ? new Vector3(-14.14f, 0, -14.14f) : new Vector3(0, 0, -10);
        // Both switches are tagged Switch and have a sphere collider of radius 2.5. Their renderer
        // and collider start off, so they neither show nor take a click, and State leaves them out
        // until something enables one.
        var beg = Obj("loftBeg", go.transform, "Switch", true, typeof(MeshRenderer), typeof(SphereCollider), typeof(SwitchBeg));
        var end = Obj("loftEnd", go.transform, "Switch", true, typeof(MeshRenderer), typeof(SphereCollider), typeof(SwitchEnd));
        foreach (var (sw, pos) in new[] { (beg, begSwitch), (end, endSwitch) })
        {
            sw.transform.localPosition = pos;
            sw.GetComponent<SphereCollider>().radius = 2.5f;
            sw.GetComponent<SphereCollider>().enabled = false;
            sw.GetComponent<Renderer>().enabled = false;
        }
        rail.rendererBegSwitch = beg.GetComponent<Renderer>();
        rail.rendererEndSwitch = end.GetComponent<Renderer>();
        rail.colliderBegSwitch = beg.GetComponent<Collider>();
        rail.colliderEndSwitch = end.GetComponent<Collider>();
        rail.breakBeg = Obj("breakBeg", go.transform);
        rail.breakEnd = Obj("breakEnd", go.transform);
        // The catcher starts inactive. Its box is 6 wide and 4 high, and it sits 8 above the
        // middle of the piece.
        rail.railCatcher = Obj("railCatcher", go.transform, null, false, typeof(BoxCollider));
        // The catcher stands above the piece and its switches, so a click there meets it first.
        rail.railCatcher.transform.localPosition = middle + new Vector3(0, 8, 0);
        rail.railCatcher.GetComponent<BoxCollider>().size = new Vector3(6, 4, 6);
        Mesh("Substrate", Obj("loftMain", go.transform).transform);

        // Each Rail call builds its own signal prefab and stores it on that rail. The collider is
        // centred 4 up and is 8 high, so it covers the post from its base to 8 above. The red
        // light starts inactive and the green one active.
        var sv = Obj("Svetofor", null, "Svetofor", true, typeof(BoxCollider), typeof(Svetofor));
        sv.GetComponent<BoxCollider>().center = new Vector3(0, 4, 0);
        sv.GetComponent<BoxCollider>().size = new Vector3(2, 8, 2);
        var lite = Obj("traffLite", sv.transform);
        sv.GetComponent<Svetofor>().green = Mesh("green", lite.transform).transform;
        sv.GetComponent<Svetofor>().red = Mesh("red", lite.transform).transform;
        sv.GetComponent<Svetofor>().red.gameObject.SetActive(false);
        rail.prefabSvetofor = Prefab(sv).GetComponent<Svetofor>();
        return go;
    }

    static GameObject Locomotive(string name, int prefabNum, float speed)
    {
        // Locomotives are tagged Carriage and share the carriages' 4 by 3 by 8 box and end point
        // length, and they carry a looping smoke system.
        var go = Obj(name, null, "Carriage", true, typeof(LocomotiveScript), typeof(BoxCollider));
        var loco = go.GetComponent<LocomotiveScript>();
        loco.iPrefabNum = prefabNum;
        loco.fMaxSpeed = speed;
        loco.fForce = 6;
        loco.length_of_end_point = 4;
        go.GetComponent<BoxCollider>().size = new Vector3(4, 3, 8);
        Mesh("Col1", Obj("Loco", go.transform).transform);
        Obj("Particle System", go.transform, null, true, typeof(ParticleSystem), typeof(SmokeFromLoco)).GetComponent<ParticleSystem>().loop = true;
        return go;
    }

    // ---- SceneQuest ----------------------------------------------------------------------

    static void BuildQuest()
    {
        // The camera uses perspective and orbits the hangar at distance 30, kept between 10 and
        // 60, with its pitch limited to 5 to 80.
        var cam = Obj("Main Camera", null, "MainCamera", true, typeof(Camera), typeof(CameraRotateController));
        cam.GetComponent<Camera>().orthographic = false;
        var angar = Obj("Angar", null, null, false);
        var rot = cam.GetComponent<CameraRotateController>();
        rot.target = angar.transform;
        rot.distance = 30; rot.distanceMin = 10; rot.distanceMax = 60;
        rot.xSpeed = 0.2f; rot.ySpeed = 2; rot.xSpeedTouch = 0.05f; rot.ySpeedTouch = 0.5f;
        rot.yMinLimit = 5; rot.yMaxLimit = 80;

        // The hangar: Angar/<train>/<part> with an Animator and its good, bad or Add looks.
        var settings = JsonUtility.FromJson<QuestTrainInfo.Trains>(Resources.Load<TextAsset>("questSettings/settings").text);
        // Each part becomes an object under its train with a disabled Animator, and unrepaired
        // parts are made before repaired ones. RepairAdd parts get an inactive Add child. The
        // others get an inactive good child and an active bad one, so every such part starts with
        // bad shown.
        foreach (var train in settings.in_game)
        {
            var t = Obj(train.Name, angar.transform);
            foreach (var part in train.parts_unrepaired.Concat(train.parts_repaired))
            {
                var p = Obj(part.NameInternal, t.transform, null, true, typeof(Animator));
                p.GetComponent<Animator>().enabled = false;
                if (part.NameInternal.StartsWith("RepairAdd"))
                    Obj("Add", p.transform, null, false);
                else
                {
                    Obj("good", p.transform, null, false);
                    Obj("bad", p.transform);
                }
            }
        }
        Obj("Quest2");
        Obj("railObj");

        var canvas = Canvas(out var crt).transform;
        float w = Screen.width, h = Screen.height;
        var fader = Fader(canvas);
        var qm = Add<QuestManager>(Obj("QuestManager"));
        qm.screenFader = fader;
        qm.Angar = angar;
        qm.StartPanel = UI("StartPanel", canvas, 0, 0, w, h, true, typeof(Image));
        // The start button sits a quarter of the screen below centre; at 1080 high its y is -270.
        qm.startGameButton = Button("ButtonStart", qm.StartPanel.transform, 0, -h / 4, qm, "OnStart", 300, 100).GetComponent<Button>();

        // The image group starts inactive, and its two full-screen images catch no rays.
        qm.QuestImageGroup = UI("QuestImageGroup", canvas, 0, 0, w, h, false);
        foreach (var n in new[] { "QuestFullScreenImage", "QuestFullScreenImage2" })
            UI(n, qm.QuestImageGroup.transform, 0, 0, w, h, true, typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>().raycastTarget = false;
        UI("QuestFullScreenImageAnimationObj", qm.QuestImageGroup.transform, 0, 0, w, h);

        // The dialog layer is transparent, catches no rays, and uses its own Image as
        // imgBackDialog.
        var layer = UI("DialogPersonsLayer", canvas, 0, 0, w, h, true, typeof(Image), typeof(DialogLayer));
        layer.GetComponent<Image>().raycastTarget = false;
        layer.GetComponent<Image>().color = Color.clear;
        layer.GetComponent<DialogLayer>().imgBackDialog = layer.GetComponent<Image>();

        // A tap anywhere on the dialog moves it on.
        qm.panelDialog = Button("PanelDialog", canvas, 0, 0, qm, "OnNextDialog", w, h, false);
        // The text sits 100 above the bottom edge; at 1080 high its centre y is -440.
        qm.textDialog = Label("TextDialog", qm.panelDialog.transform, 0, -h / 2 + 100, 1200, 150);
        // The start-level button starts inactive at the bottom right, at (760, -440) on a 1920 by
        // 1080 screen.
        qm.startLevelButton = Button("ButtonStartLevel", canvas, w / 2 - 200, -h / 2 + 100, qm, "OnStartLevelButton", 300, 100, false);
        // No field keeps this button; only its click reaches QuestManager through
        // OnBuyDetailButton.
        Button("BuyDetailButton", canvas, 0, -h / 2 + 250, qm, "OnBuyDetailButton", 300, 100, false);

        // The repair list sits 300 from the left edge and starts inactive, with the unrepaired
        // list above the repaired one.
        var details = UI("RepairDetails", canvas, -w / 2 + 300, 0, 600, h, false, typeof(DetailManager));
        var dm = details.GetComponent<DetailManager>();
        dm.prefabDetailView = detailView;
        dm.rotateController = rot;
        dm.contentPlaceUnrepaired = Scroll("ScrollUnrepaired", details.transform, 200);
        dm.contentPlaceRepaired = Scroll("ScrollRepaired", details.transform, -250);
        // The bottom panel starts inactive and holds the money text.
        dm.bottomPanel = UI("BottomPanel", details.transform, 0, -h / 2 + 60, 600, 120, false, typeof(Image));
        dm.textWithMoney = Label("TextMoney", dm.bottomPanel.transform, 0, 0, 600, 120);
        qm.detailManager = dm;

        var pause = UI("PanelPause", canvas, 0, 0, w, h, false, typeof(Image));
        var pm = Add<PauseManager>(Obj("PauseManager"));
        pm.pausePanel = pause;
        Button("ButtonResume", pause.transform, 0, 80, pm, "ButtonResume", 300, 100);
        Button("ButtonExit", pause.transform, 0, -80, pm, "ButtonExit", 300, 100);
        // The fader is moved last after every other canvas child is added, so no panel is drawn
        // above it.
        fader.transform.SetAsLastSibling();
        Sounds();
    }

    static GameObject Scroll(string name, Transform parent, float y)
    {
        var scroll = UI(name, parent, 0, y, 560, 420, true, typeof(ScrollRect));
        var viewport = UI("Viewport", scroll.transform, 0, 0, 560, 420);
        // Content is placed at y 210, the viewport's top edge, with zero height.
        return UI("Content", viewport.transform, 0, 210, 560, 0);
    }

    // ---- scene2 --------------------------------------------------------------------------

    static void BuildGame()
    {
        float w = Screen.width, h = Screen.height;
        var canvasGo = Canvas(out var crt);
        var canvas = canvasGo.transform;
        var fader = Fader(canvas);
        // startup starts before the camera's script, which reads the bonuses it grants.
        var st = Add<startup>(canvasGo);
        // The camera carries both MainCameraScript and GamePause, and each gets startup below.
        var camGo = Obj("Main Camera", null, "MainCamera", true, typeof(Camera), typeof(MainCameraScript), typeof(GamePause));
        var mcs = camGo.GetComponent<MainCameraScript>();
        Obj("Light", null, null, true, typeof(Light));
        Obj("FPS", null, null, true, typeof(FPSDisplay));
        Sounds();
        st.prefabRailQuarter = railQuarter;
        st.prefabRailStraight = railStraight;
        st.prefabLocomotives = locomotives;
        st.prefabCarriage = carriages;
        st.prefabHouse = houses;
        st.prefabRepair = repair;
        st.crashPrefab = crash;
        st.crashExplosion = explosion;
        st.StationsColor2 = stationColors;
        st.mainCameraScript = mcs;
        // State walks the children of this container to list the rails.
        st.RailsContainer = Obj("RailsContainer").transform;
        camGo.GetComponent<GamePause>().st = st;
        mcs.startupComponent = st;

        var destroyer = Obj("RailDestroyer", null, null, true, typeof(RailDestroyer)).GetComponent<RailDestroyer>();
        destroyer.st = st;
        destroyer.materialSelected = new Material { name = "Selected" };
        var dialog = Obj("DialogDestroy", destroyer.transform);
        // OK and Cancel call the same handler and pass their own word after the colon.
        Button("OK", dialog.transform, 0, 0, destroyer, "OnClickDialogButton:OK", 100, 60);
        Button("Cancel", dialog.transform, 0, -4, destroyer, "OnClickDialogButton:Cancel", 100, 60);
        st.railDestroyer = destroyer;
        mcs.railDestroyer = destroyer;

        var manager = Obj("RailProjectManager", null, null, true, typeof(RailProjectManager)).GetComponent<RailProjectManager>();
        manager.st = st;
        manager.enabled = false;

        // Goal, year, level, money and trains views.
        var goalPanel = UI("PanelGoal", canvas, 0, h / 2 - 40, 600, 40, true);
        var goal = Label("TextGoal", goalPanel.transform, 0, 0, 600, 40);
        // The goal view gets its panel as parent and a second label, 50 lower, for an additional
        // goal.
        Add<GameGoalView>(goal.gameObject).parent = (RectTransform)goalPanel.transform;
        goal.GetComponent<GameGoalView>().additionalGoal = Label("TextGoalAdditional", canvas, 0, h / 2 - 90, 600, 40);
        Add<GameTimeView>(Label("TextYear", canvas, -w / 2 + 400, h / 2 - 40).gameObject);
        Add<GameLevelView>(Label("TextLevel", canvas, w / 2 - 400, h / 2 - 40).gameObject);
        // Both labels use GameMoneyView; only TextMoney sets isMoney, and TextTrains keeps the
        // default.
        Add<GameMoneyView>(Label("TextMoney", canvas, -w / 2 + 400, h / 2 - 90).gameObject).isMoney = true;
        Add<GameMoneyView>(Label("TextTrains", canvas, w / 2 - 400, h / 2 - 90).gameObject);

        // The right panel: a rail button for each piece and rotation that Drag2 knows.
        var right = UI("PanelInterfaceRight", canvas, w / 2 - 100, 0, 200, h, true, typeof(Image));
        var dragQuarter = DragPiece("DragQuarter", true, manager, canvas);
        var dragStraight = DragPiece("DragStraight", false, manager, canvas);
        int row = 0;
        foreach (var (piece, rotation) in new[] { ("Quarter", 45), ("Quarter", 135), ("Quarter", 225), ("Quarter", 315), ("Straight", 45), ("Straight", 315) })
        {
            // Rows 0 to 5 give y 375, 225, 75, -75, -225 and -375, spaced 150 about the centre.
            // Names such as ButtonQuarter45 are what Host.Drag strips to find its offsets, and
            // each button gets the quarter or the straight drag piece.
            var b = UI("Button" + piece + rotation, right.transform, 0, 375 - 150 * row++, 120, 120, true, typeof(Image), typeof(ButtonScript));
            b.tag = "RailButton";
            b.GetComponent<ButtonScript>().rotation = rotation;
            b.GetComponent<ButtonScript>().xxx = piece == "Quarter" ? dragQuarter : dragStraight;
        }

        // The left panel: hangar, bonuses, rail removal, repair, pause and restart.
        var left = UI("PanelInterfaceLeft", canvas, -w / 2 + 100, 0, 200, h, true, typeof(Image));
        var angar = Button("ButtonAngar", left.transform, 0, 420, mcs, "ToAngar");
        // The hangar button carries an AlertButton with an inactive alarm icon at its top right.
        Add<AlertButton>(angar).alarmIcon = UI("Alarm", angar.transform, 40, 40, 30, 30, false, typeof(Image));
        // The bonus buttons sit at y 280, 140 and 0; only the first two are kept on the camera
        // script.
        mcs.btnCallTrain = Bonus("ButtonCallTrain", left.transform, 280, mcs, "ClickCallTrain");
        mcs.btnIncreaseSpeed = Bonus("ButtonIncreaseSpeed", left.transform, 140, mcs, "ClickIncreaseSpeed");
        Bonus("ButtonDestroyRails", left.transform, 0, destroyer, "OnClickButtonDestroyRails");
        var repairPanel = UI("PanelRepair", canvas, 0, 0, w, h, false, typeof(Image));
        // The repair panel starts inactive, and this button opens it through SetActive:True.
        Button("ButtonRepair", left.transform, 0, -140, repairPanel, "SetActive:True");
        Button("ButtonPause", left.transform, 0, -280, mcs, "ToSettings");
        var cities = UI("RepairPanelWithCities", repairPanel.transform, 0, 0, 1000, 200);
        for (int i = 1; i <= 6; i++)
        {
            // For i = 1 to 6, x = -500 + 150i - 25, which gives -375, -225, -75, 75, 225 and 375.
            // Each button calls SpawnRepair with its number and then closes the panel, and its
            // colour is i cast to ColorOfTrain.
            var b = Button("Button" + i, cities.transform, -500 + 150 * i - 25, 0, st, "SpawnRepair:" + i);
            b.GetComponent<Button>().onClick.AddPersistentListener(repairPanel, "SetActive:False");
            Add<ButtonOneCityRepair>(b).clr = (LocomotiveScript.ColorOfTrain)i;
            // PanelBisy starts inactive over the button and catches no rays.
            UI("PanelBisy", b.transform, 0, 0, 120, 120, false, typeof(Image)).GetComponent<Image>().raycastTarget = false;
        }
        Button("ButtonCloseRepair", repairPanel.transform, 0, -300, repairPanel, "SetActive:False", 200, 80);

        mcs.pausePanel = UI("PanelPause", canvas, 0, 0, w, h, false, typeof(Image));
        Button("ButtonResume", mcs.pausePanel.transform, 0, 150, mcs, "ButtonResume", 300, 100);
        Button("ButtonExit", mcs.pausePanel.transform, 0, 0, mcs, "ButtonExit", 300, 100);
        mcs.restartLevelPanel = UI("PanelRestartLevel", canvas, 0, 0, w, h, false, typeof(Image));
        // Restart takes two steps: ButtonRestart in the pause panel opens the restart panel, whose
        // ButtonConfirmRestart calls ButtonRestartLevel.
        Button("ButtonRestart", mcs.pausePanel.transform, 0, -150, mcs.restartLevelPanel, "SetActive:True", 300, 100);
        Button("ButtonConfirmRestart", mcs.restartLevelPanel.transform, 0, 0, mcs, "ButtonRestartLevel", 300, 100);
        // Both ad images start inactive, beside the restart and confirm buttons.
        mcs.AdImage1 = UI("AdImage1", mcs.pausePanel.transform, 200, -150, 60, 60, false, typeof(Image));
        mcs.AdImage2 = UI("AdImage2", mcs.restartLevelPanel.transform, 200, 0, 60, 60, false, typeof(Image));
        mcs.nextLevelPanel = UI("PanelNextLevel", canvas, 0, 0, w, h, false, typeof(Image));
        mcs.nextLevelText = Label("TextNextLevel", mcs.nextLevelPanel.transform, 0, 150, 800, 100);
        Button("ButtonNextLevel", mcs.nextLevelPanel.transform, 0, -100, mcs, "ButtonNextLevel", 300, 100);
        mcs.gameoverPanel = UI("PanelGameover", canvas, 0, 0, w, h, false, typeof(Image));
        Button("ButtonRestartGameover", mcs.gameoverPanel.transform, 0, -100, mcs, "ButtonRestartGameover", 300, 100);

        // The tutorial panel starts inactive, and its TextTutorial label is what State reports.
        var tutorial = UI("TutorialPanel", canvas, 0, 0, w, h, false, typeof(RawImage), typeof(EventTrigger));
        var tutorialDialog = UI("PanelTutorialDialog", tutorial.transform, -200, -h / 2 + 100, 900, 150, true, typeof(Image));
        Label("TextTutorial", tutorialDialog.transform, 0, 0, 900, 150);
        UI("FingerImage", tutorial.transform, 0, 0, 60, 60, false, typeof(Image)).GetComponent<Image>().raycastTarget = false;
        mcs.tutorialPanel = tutorial;
        fader.transform.SetAsLastSibling();
    }

    static Drag2 DragPiece(string name, bool quarter, RailProjectManager manager, Transform canvas)
    {
        var go = Obj(name, null, null, true, typeof(Drag2));
        // Each drag piece starts at x and z of -200 and has a rail mesh child.
        go.transform.position = new Vector3(-200, 0.08890057f, -200);
        Mesh("rail", go.transform);
        var drag = go.GetComponent<Drag2>();
        drag.isQuarter = quarter;
        drag.prefabRailProject = railProject;
        drag.railProjectManager = manager;
        // The side panels shown while a piece is dragged: a drop over them cancels it.
        drag.panel1 = UI(name + "PanelLeft", canvas, -Screen.width / 2 + 100, 0, 200, Screen.height, false, typeof(Image));
        drag.panel2 = UI(name + "PanelRight", canvas, Screen.width / 2 - 100, 0, 200, Screen.height, false, typeof(Image));
        drag.panel1.GetComponent<Image>().raycastTarget = drag.panel2.GetComponent<Image>().raycastTarget = false;
        return drag;
    }

    /// <summary>
    /// A bonus button is the plain button plus a ButtonBonus. It has a label 40 below centre, an
    /// inactive text 40 above, and an inactive top panel over the button that catches no rays.
    /// </summary>
    static ButtonBonus Bonus(string name, Transform parent, float y, UnityEngine.Object target, string method)
    {
        var go = Button(name, parent, 0, y, target, method);
        var b = Add<ButtonBonus>(go);
        b.text = Label("Text", go.transform, 0, -40, 120, 40);
        b.textForAddBonus = UI("TextAddBonus", go.transform, 0, 40, 120, 40, false, typeof(Text));
        b.topPanel = UI("TopPanel", go.transform, 0, 0, 120, 120, false, typeof(Image));
        b.topPanel.GetComponent<Image>().raycastTarget = false;
        return b;
    }
}
