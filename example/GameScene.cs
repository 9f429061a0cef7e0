/*
 * Assembles the whole scene in code: a main camera, four canvases whose labels, input field and
 * buttons go to the game manager, a nested ship rig, two spawn walls, inactive ship-body and hole
 * templates, and audio. The manager's object stays inactive until every field is filled, and
 * switching it on is the last step. Ship bodies carry MeshTracker_Object and holes carry
 * MeshTracker_Track, so a hole held over a body within reach dents it. Build returns the scene so
 * that callers can reach the manager and ShipsRoot.
 */
using Essential_Kit;
using MeshTracker;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part of loading the game's scene: builds its objects in code and wires
/// GameManaget's fields to them. Templates sit under an inactive object, as prefabs.
/// </summary>
public sealed class GameScene
{
    public const string WebAddress = "https://example.com/";

    public GameManaget Game;
    /// <summary>
    /// Parent of ship instances, two levels under ShipAnimator; Program.Look treats its first child
    /// as the ship.
    /// </summary>
    public Transform ShipsRoot;

    public static GameScene Build()
    {
        GameScene scene = new GameScene();

        GameObject cameraObject = new GameObject("Main Camera");
        // Camera.main finds this camera through the MainCamera tag, and Program.Look relies on
        // that.
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.transform.position = new Vector3(0f, 0f, -0.6f);
        cameraObject.transform.LookAt(Vector3.zero);
        cameraObject.AddComponent<Aura2API.AuraCamera>();
        cameraObject.AddComponent<AddEssential_CameraShake>().CameraShake_ShakeAtStart = true;

        GameObject managerObject = new GameObject("GameManager");
        // The object is deactivated before GameManaget is added. In Unity a component on an
        // inactive object gets no Awake or OnEnable until the object is switched on, so the
        // manager starts only at the SetActive(true) at the end, with every field already set.
        managerObject.SetActive(false);
        GameManaget game = managerObject.AddComponent<GameManaget>();
        scene.Game = game;

        game.GameGUI = Screen("GameGUI", false);
        game.holesInfoStats = Label(game.GameGUI, "HolesInfo");
        game.timerInfoStats = Label(game.GameGUI, "TimerInfo");
        game.queueInfoStats = Label(game.GameGUI, "QueueInfo");
        GameObject zoomMarker = new GameObject("ZoomMarker", typeof(RectTransform));
        zoomMarker.transform.SetParent(game.GameGUI.transform, false);

        game.MenuGUI = Screen("MenuGUI", true);
        Animation menuAnimation = game.MenuGUI.AddComponent<Animation>();
        menuAnimation.AddClip(Clip("GUIMenu_FuckOff", 1f), "GUIMenu_FuckOff");
        menuAnimation.AddClip(Clip("GUIMenu_Back", 1f), "GUIMenu_Back");
        // Button object names double as their label text and as the names Program's click command
        // looks up.
        ButtonOn(game.MenuGUI, "Play").onClick.AddListener(game.STARTFINALGAME);
        ButtonOn(game.MenuGUI, "Website").onClick.AddListener(() => game.OpenURL(WebAddress));

        game.GameOverGUI = Screen("GameOverGUI", false);
        game.finalStats = Label(game.GameOverGUI, "FinalStats");
        game.playerName = Child(game.GameOverGUI, "PlayerName").AddComponent<InputField>();
        game.scoreboardContent = Label(game.GameOverGUI, "Scoreboard");
        ButtonOn(game.GameOverGUI, "Save").onClick.AddListener(game.ApplyPlayer);
        ButtonOn(game.GameOverGUI, "Back").onClick.AddListener(game.BackToMenu);
        game.harder = Screen("Harder", false);

        // The rig chain is ShipAnimator, then ShipPivot, then ShipsRoot: animating the top or
        // turning the pivot with its first-person EssKIT_Camera moves every ship under ShipsRoot.
        GameObject shipAnimator = new GameObject("ShipAnimator");
        game.ShipAnimator = shipAnimator.AddComponent<Animation>();
        game.ShipAnimator.AddClip(Clip("ShipComin", 1f), "ShipComin");
        game.ShipAnimator.AddClip(Clip("ShipLeavin", 1f), "ShipLeavin");
        GameObject pivot = new GameObject("ShipPivot");
        pivot.transform.SetParent(shipAnimator.transform, false);
        EssKIT_Camera turner = pivot.AddComponent<EssKIT_Camera>();
        turner.CameraType = EssKIT_Camera._CameraType.FirstPerson;
        turner.zoomPos = zoomMarker;
        scene.ShipsRoot = new GameObject("ShipsRoot").transform;
        scene.ShipsRoot.SetParent(pivot.transform, false);
        game.shipsRoot = scene.ShipsRoot;

        game.spawnWall1 = Wall("SpawnWall1", -2f);
        game.spawnWall2 = Wall("SpawnWall2", 2f);

        // An inactive parent keeps its templates out of play while their own active flags stay
        // true, so copies made from them start active.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        game.BodyPrefabs = new[]
        {
            Body(prefabs, PrimitiveType.Sphere, 0.25f, new Vector3(0f, 30f, 0f)),
            Body(prefabs, PrimitiveType.Cube, 0.2f, new Vector3(0f, -20f, 10f))
        };
        game.HolePrefabs = new[] { Hole(prefabs, game) };

        game.OST = new[] { Sound("Soundtrack1", 3f), Sound("Soundtrack2", 4f) };
        game.OSTAudio = managerObject.AddComponent<AudioSource>();
        game.DefaultAudio = managerObject.AddComponent<AudioSource>();
        game.ShipComing = Sound("ShipComing", 1f);
        game.ShipLeaving = Sound("ShipLeaving", 1f);
        game.ShipFixDefault = Sound("ShipFixDefault", 0.5f);
        game.ShipFixCorrect = Sound("ShipFixCorrect", 0.5f);
        game.EndSound = managerObject.AddComponent<AudioSource>();
        game.EndSound.clip = Sound("EndSound", 2f);

        managerObject.SetActive(true);
        return scene;
    }

    /// <summary>
    /// A hidden screen keeps its children, but FindObjectsOfType skips objects that are inactive in
    /// the hierarchy, so Program can neither click nor print anything on it.
    /// </summary>
    private static GameObject Screen(string name, bool shown)
    {
        GameObject screen = new GameObject(name, typeof(RectTransform));
        screen.AddComponent<Canvas>();
        screen.SetActive(shown);
        return screen;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name, typeof(RectTransform));
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    private static Text Label(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }

    /// <summary>
    /// The label is a child named Text that shows the button's name; Program.PrintChanges skips any
    /// Text under a Button, so these labels never print.
    /// </summary>
    private static Button ButtonOn(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        Label(button, "Text").text = name;
        return button.AddComponent<Button>();
    }

    /// <summary>
    /// Mono at 44100 Hz, with seconds times 44100 samples cut to a whole number: 3 s gives 132300
    /// and 0.5 s gives 22050. No sample data is written.
    /// </summary>
    private static AudioClip Sound(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }

    /// <summary>
    /// Only a name and a length are set; the clip has no curves, so playing it animates nothing.
    /// </summary>
    private static AnimationClip Clip(string name, float seconds)
    {
        return new AnimationClip { name = name, length = seconds };
    }

    /// <summary>
    /// Disabled, so it takes no part in raycasts or collisions until something enables it.
    /// </summary>
    private static BoxCollider Wall(string name, float z)
    {
        BoxCollider wall = new GameObject(name).AddComponent<BoxCollider>();
        wall.transform.position = new Vector3(0f, 0f, z);
        wall.size = new Vector3(0.4f, 0.4f, 0.1f);
        wall.enabled = false;
        return wall;
    }

    private static GameObject Body(GameObject prefabs, PrimitiveType shape, float size, Vector3 startRot)
    {
        GameObject body = GameObject.CreatePrimitive(shape);
        body.name = "Ship" + shape;
        body.tag = "Finish";
        body.transform.SetParent(prefabs.transform, false);
        body.transform.localScale = Vector3.one * size;
        body.AddComponent<MeshTracker_Object>().startRot = startRot;
        // Each part is found by name right after it is made; the six names differ, so Find returns
        // the new child and switches it off.
        foreach (string part in new[] { "Engines1", "Engines2", "Engines3", "Wings1", "Wings2", "Wings3" })
        {
            new GameObject(part).transform.SetParent(body.transform, false);
            body.transform.Find(part).gameObject.SetActive(false);
        }
        return body;
    }

    private static GameObject Hole(GameObject prefabs, GameManaget game)
    {
        GameObject hole = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        hole.name = "Hole";
        hole.transform.SetParent(prefabs.transform, false);
        hole.transform.localScale = Vector3.one * 0.05f;
        MeshTracker_Track track = hole.AddComponent<MeshTracker_Track>();
        // Reaches only the surface the hole sits on, not through the ship to another hole below.
        track.mmt_RaycastDistance = 0.03f;
        // The list starts with one layer. Size 0.03 and depth 0.01 sink a vertex under the hit
        // point by 0.01 and a vertex 0.015 away by 0.005.
        MeshTracker_Track.mmt_TrackLayer dent = track.TrackLayer[0];
        dent.mmt_Size = 0.03f;
        dent.mmt_Depth = 0.01f;
        // fix is set to the Mouse selection with OnMouseDown and to call the public member
        // HoleDestoryed on the game manager; remove is listed as its next trigger.
        EssKIT_EventTrigger fix = hole.AddComponent<EssKIT_EventTrigger>();
        EssKIT_EventTrigger remove = hole.AddComponent<EssKIT_EventTrigger>();
        fix.etEventSelection = EssKIT_EventTrigger.etEventSelection_Internal.Mouse;
        fix.etEventType_Mouse = EssKIT_EventTrigger.etEventType_MouseInternal.OnMouseDown;
        fix.etEventCustom = EssKIT_EventTrigger.etEventCustom_Internal.CallPublicMethod;
        fix.etEventSector.etEventActionCategory = EssKIT_EventTrigger.etEventSectorInternal.etEventActionCategoryInternal.Custom;
        fix.etEventSector.etEvent_catCustom_TargetBehaviour = game;
        fix.etEventSector.etEvent_catCustom_PropertyName = "HoleDestoryed";
        fix.etNextEventTriggers = new[] { remove };
        // remove has no event selection of its own and is set to destroy the triggered object.
        remove.etEventSelection = EssKIT_EventTrigger.etEventSelection_Internal.None;
        remove.etEventSector.etEventActionCategory = EssKIT_EventTrigger.etEventSectorInternal.etEventActionCategoryInternal.Destroy;
        remove.etEventSector.etEvent_catDestroy__TriggeredObject = true;
        return hole;
    }
}
