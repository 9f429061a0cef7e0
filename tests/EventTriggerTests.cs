/*
 * Tests EssKIT_EventTrigger by adding trigger components to objects, choosing an event source
 * (mouse, trigger, collision, keyboard, raycast, after start, or none) and an action category, and
 * filling that category's sector fields. The tests then run frames, or call the render methods
 * directly, and check the scene. Fire covers actions with no event source: it calls
 * etEvent_RenderEventTrigger at once, optionally passing a sender, which actions set to act on the
 * triggered object use as their target. EtStats and EtSpawned give the custom, save and
 * instantiate actions something to read, write and count.
 */
using System;
using System.IO;
using System.Reflection;
using Essential_Kit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Cat = Essential_Kit.EssKIT_EventTrigger.etEventSectorInternal.etEventActionCategoryInternal;
using Cu = Essential_Kit.EssKIT_EventTrigger.etEventCustom_Internal;
using Ev = Essential_Kit.EssKIT_EventTrigger.etEventSelection_Internal;
using Kb = Essential_Kit.EssKIT_EventTrigger.etEventType_KeyboardInternal;
using Object = UnityEngine.Object;
using Sector = Essential_Kit.EssKIT_EventTrigger.etEventSectorInternal;

/// <summary>
/// The starting values matter to the assertions: Score 5, Speed 1.5 and Label "Hello" are the bases
/// for the add, take and raycast checks. Ping counts the calls made by the method-call action.
/// </summary>
public class EtStats : MonoBehaviour
{
    public int Score = 5;
    public float Speed = 1.5f;
    public string Label = "Hello";
    public bool On;
    public int Pings;

    public void Ping()
    {
        Pings++;
    }
}

/// <summary>
/// Marks instantiated copies so that Spawned can count them.
/// </summary>
public class EtSpawned : MonoBehaviour
{
}

public class EventTriggerTests : EngineTest
{
    private static EssKIT_EventTrigger Trig(GameObject go, Ev ev, Cat cat, bool disable = true)
    {
        EssKIT_EventTrigger t = go.AddComponent<EssKIT_EventTrigger>();
        t.etEventSelection = ev;
        t.etEventSector.etEventActionCategory = cat;
        t.etDisableEventTriggerAfterAction = disable;
        return t;
    }

    // A trigger with no event of its own, fired at once as a script or a chain would.
    private static EssKIT_EventTrigger Fire(Cat cat, Action<Sector> setup, GameObject sender = null, bool disable = true)
    {
        // Ev.None means nothing fires this trigger on its own; it runs once here, with the given
        // sender or none.
        EssKIT_EventTrigger t = Trig(new GameObject("Fire"), Ev.None, cat, disable);
        setup(t.etEventSector);
        t.etEvent_RenderEventTrigger(sender);
        return t;
    }

    /// <summary>
    /// The counter lives in an array cell so that the listener lambda and the test share one
    /// mutable int.
    /// </summary>
    private static EssKIT_EventTrigger Counter(EssKIT_EventTrigger t, int[] n)
    {
        t.etEventSector.etEvent_catUnityEvent_Event.AddListener(() => n[0]++);
        return t;
    }

    private static void Frames(int n, float dt)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Frame(dt);
        }
    }

    /// <summary>
    /// A sphere collider with a gravity-free Rigidbody stays where it is placed. The Rigidbody is
    /// what lets trigger and collision messages reach the zones, which have none.
    /// </summary>
    private static GameObject Body(string name, Vector3 pos, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        go.transform.position = pos;
        go.AddComponent<SphereCollider>();
        go.AddComponent<Rigidbody>().useGravity = false;
        return go;
    }

    /// <summary>
    /// The unit cube's collider is widened to 4, so a zone spans 2 units either side of pos.
    /// `trigger` chooses between trigger messages and solid collisions.
    /// </summary>
    private static GameObject Zone(Vector3 pos, bool trigger)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.transform.position = pos;
        go.GetComponent<BoxCollider>().size = Vector3.one * 4f;
        go.GetComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    private static int Spawned()
    {
        return Object.FindObjectsOfType(typeof(EtSpawned)).Length;
    }

    [Fact]
    public void EventTrigger_MouseDownSetsText()
    {
        new GameObject("Cam", typeof(Camera)).tag = "MainCamera";
        GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.transform.position = new Vector3(0f, 0f, 5f);
        EssKIT_EventTrigger t = Trig(box, Ev.Mouse, Cat.Text);
        t.etEventType_Mouse = EssKIT_EventTrigger.etEventType_MouseInternal.OnMouseDown;
        t.etEventSector.etEvent_catTEXT_Type = Sector.etEvent_catTEXT_TypeInternal.UIText;
        Text label = new GameObject("Label").AddComponent<Text>();
        t.etEventSector.etTEXT_UIText = label;
        t.etEventSector.etTEXT_SourceText = "Clicked";

        // (100,100) is expected to miss the box five units ahead, so this click must not fire.
        Input.mousePosition = new Vector3(100f, 100f, 0f);
        Input.Press(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Input.Release(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Assert.Equal("", label.text);

        // Hovering over the box without pressing does not count as OnMouseDown.
        Input.mousePosition = new Vector3(960f, 540f, 0f);
        Engine.Frame(0.02f);
        Assert.Equal("", label.text);
        Input.Press(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Assert.Equal("Clicked", label.text);
        // Disabled after the action: a second click does nothing.
        label.text = "";
        Input.Release(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Input.Press(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Assert.Equal("", label.text);
    }

    [Fact]
    public void PhysicsEvents_TagFilterEnterExitAndStay()
    {
        GameObject zone = Zone(Vector3.zero, true);
        int[] enter = { 0 }, exit = { 0 }, stay = { 0 };
        Counter(Trig(zone, Ev.Trigger, Cat.UnityEvent), enter);
        // Both zone triggers default to the enter event; the second is switched to exit.
        Counter(Trig(zone, Ev.Trigger, Cat.UnityEvent), exit).etEventType_Trigger = EssKIT_EventTrigger.etEventType_TriggerInternal.OnTriggerExit;
        EssKIT_EventTrigger st = Counter(Trig(Zone(new Vector3(20f, 0f, 0f), false), Ev.Collision, Cat.UnityEvent), stay);
        st.etEventType_Collision = EssKIT_EventTrigger.etEventType_CollisionInternal.OnCollisionStay;
        // Unlike the zone triggers, this one accepts any body, so the untagged stranger counts.
        st.etAllowAllEntities = true;

        GameObject stranger = Body("Stranger", Vector3.zero);
        Engine.Run(0.1f, 0.02f);
        // The untagged stranger is refused by the zone's default filter; the Player-tagged body
        // entering at (1,0,0) is accepted.
        Assert.Equal(0, enter[0]);

        GameObject player = Body("Player", new Vector3(1f, 0f, 0f), "Player");
        Engine.Run(0.1f, 0.02f);
        Assert.Equal(1, enter[0]);
        player.transform.position = new Vector3(10f, 0f, 0f);
        // The player leaves the zone (half-width 2) for x = 10, while the stranger moves into the
        // solid zone at x = 20 and starts touching it.
        stranger.transform.position = new Vector3(20f, 0f, 0f);
        Engine.Run(0.1f, 0.02f);
        Assert.Equal(1, exit[0]);
        // Disabled after the action, later contact messages are ignored.
        Assert.Equal(1, stay[0]);
        Assert.False(st.enabled);
    }

    [Fact]
    public void Instantiate_CountIntervalParentForceAndCooldown()
    {
        GameObject prefab = new GameObject("Crate", typeof(EtSpawned));
        prefab.transform.parent = new GameObject("Prefabs").transform;
        // The prefab hangs under an inactive parent, and the counts below leave it out. The two
        // instant copies plus the first interval copy give Spawned 3.
        prefab.transform.parent.gameObject.SetActive(false);
        Transform spot = new GameObject("Spot").transform;
        spot.position = new Vector3(3f, 0f, 0f);
        Transform parent = new GameObject("Parent").transform;

        // Instant: all copies at once, parented, pushed along the direction object's forward.
        Sector s = Trig(new GameObject("Starter"), Ev.AfterStart, Cat.Instantiate).etEventSector;
        s.etEvent_catInstantiate_SourceToInstantiate = prefab;
        s.etEvent_catInstantiate_countOfInstantiations = 2;
        s.etEvent_catInstantiate_LocationToInstantiate = spot;
        s.etEvent_catInstantiate_ParentToInstantiate = parent;
        s.etEvent_catInstantiate_AdditionalForce = true;
        s.etEvent_catInstantiate_ForceDirection = new GameObject("Dir").transform;
        // AfterStart fires on the first frame, so both copies exist after it.
        Engine.Frame(0.02f);
        Assert.Equal(2, parent.childCount);
        Transform c = parent.GetChild(1);
        Assert.Equal(3f, c.position.x, 3);
        // The unrotated Dir object's forward is +z, so the copy's velocity points along z.
        Assert.Equal(2f, c.GetComponent<Rigidbody>().velocity.z, 2);

        // Interval: one copy per interval up to the count, each destroyed after its lifetime.
        EssKIT_EventTrigger iv = Fire(Cat.Instantiate, x =>
        {
            x.etEvent_catInstantiate_SourceToInstantiate = prefab;
            x.etEvent_catInstantiate_countOfInstantiations = 3;
            x.etEvent_catInstantiate_LocationToInstantiate = spot;
            x.etEvent_catInstantiate_interval = 1f;
            x.etEvent_catInstantiate_DestroyInInterval = true;
            x.etEvent_catInstantiate_DestroyInterval = 2.5f;
        }, null, false);
        Assert.Equal(3, Spawned());
        Engine.Run(1.1f, 0.05f);
        // The interval copies appear at t = 0, 1 and 2 s, each living 2.5 s. At 2.6 s the first is
        // gone (4 left); by 5.6 s the other two are too, and the count of 3 is spent, leaving only
        // the two instant copies.
        Assert.Equal(4, Spawned());
        Engine.Run(1f, 0.05f);
        Assert.Equal(5, Spawned());
        Engine.Run(0.5f, 0.05f);
        Assert.Equal(4, Spawned());
        Engine.Run(3f, 0.05f);
        Assert.Equal(2, Spawned());

        // Count 0: a cooldown; the first call starts the timer, the first call after it spawns.
        iv.etEventSector.etEvent_catInstantiate_countOfInstantiations = 0;
        iv.etEventSector.etEvent_catInstantiate_DestroyInInterval = false;
        // With a count of 0 the interval becomes a cooldown: this first call only starts the 1 s
        // timer.
        iv.RenderEventTrigger();
        Engine.Run(0.5f, 0.05f);
        // Only 0.5 s has passed, so nothing spawns.
        iv.RenderEventTrigger();
        Assert.Equal(2, Spawned());
        Engine.Run(0.6f, 0.05f);
        iv.RenderEventTrigger();
        // At 1.1 s the first of these two calls spawns, and the second meets a fresh cooldown; the
        // count rises by one only.
        iv.RenderEventTrigger();
        Assert.Equal(3, Spawned());

        // No spawn location: the copy appears at the sender, parented or by interval.
        GameObject from = new GameObject("From");
        from.transform.position = new Vector3(0f, 7f, 0f);
        Action<Sector> at = x =>
        {
            x.etEvent_catInstantiate_SourceToInstantiate = prefab;
            x.etEvent_catInstantiate_ParentToInstantiate = parent;
        };
        Fire(Cat.Instantiate, at, from);
        Fire(Cat.Instantiate, at, from, false);
        // Both new copies sit at the sender's position (0,7,0). Parent goes from 2 to 3 children,
        // so only one of them is parented.
        Assert.Equal(2, Array.FindAll(Object.FindObjectsOfType(typeof(EtSpawned)), o => ((EtSpawned)o).transform.position == from.transform.position).Length);
        Assert.Equal(3, parent.childCount);

        // Copying the sender, by count or by interval: each copy takes its name and is pushed
        // along the fixed vector (gravity is off on the copies).
        Action<Sector> own = x =>
        {
            x.etEvent_catInstantiate_TriggeredObject = x.etEvent_catInstantiate_AdditionalForce = true;
            x.etEvent_catInstantiate_ForceDirectionMode = false;
            x.etEvent_catInstantiate_ForceValue = 50f;
            x.etEvent_catInstantiate_countOfInstantiations = 2;
            x.etEvent_catInstantiate_LocationToInstantiate = spot;
            x.etEvent_catInstantiate_interval = 1f;
        };
        own(Trig(Zone(new Vector3(0f, 0f, 20f), true), Ev.Trigger, Cat.Instantiate).etEventSector);
        // The zone fires with the Ball entering it as sender, and Fire passes the Ball directly.
        // Each copies it twice.
        Fire(Cat.Instantiate, own, Body("Ball", new Vector3(0f, 0f, 20f), "Player"), false);
        Engine.Run(1.1f, 0.02f);
        // Four copies named Ball with upward velocity are expected; the original Ball has none and
        // is not counted.
        Assert.Equal(4, Array.FindAll(Object.FindObjectsOfType(typeof(Rigidbody)), r => r.name == "Ball" && ((Rigidbody)r).velocity.y > 0f).Length);
    }

    private static void Custom(EtStats target, Cu mode, string field, string value, GameObject sender = null)
    {
        EssKIT_EventTrigger t = Trig(new GameObject("Custom"), Ev.None, Cat.Custom);
        t.etEventCustom = mode;
        // With a sender, no behaviour is assigned, and the component is looked up on the sender by
        // the type name set below.
        t.etEventSector.etEvent_catCustom_TargetBehaviour = sender == null ? target : null;
        t.etEventSector.etEvent_catCustom_GetFromTriggered = sender != null;
        t.etEventSector.etEvent_catCustom_TargetNameBehaviour = "EtStats";
        t.etEventSector.etEvent_catCustom_PropertyName = field;
        t.etEventSector.etEvent_catCustom_PropertyValue = value;
        t.etEvent_RenderEventTrigger(sender);
    }

    [Fact]
    public void Custom_AddTakeEqualOnFieldsAndMethodCall()
    {
        EtStats st = new GameObject("Stats").AddComponent<EtStats>();
        Cu add = Cu.AddToVariable, take = Cu.TakeFromVariable, eq = Cu.EqualVariable;
        Custom(st, add, "Score", "3");
        Assert.Equal(8, st.Score);
        Custom(st, take, "Score", "10");
        // 5 + 3 = 8, then 8 - 10 = -2: integer fields add and subtract the parsed value.
        Assert.Equal(-2, st.Score);
        Custom(st, add, "Speed", "0.25");
        Custom(st, take, "Speed", "1");
        // 1.5 + 0.25 - 1 = 0.75 on the float field.
        Assert.Equal(0.75f, st.Speed, 4);
        Custom(st, add, "Label", " World");
        Assert.Equal("Hello World", st.Label);
        Custom(st, take, "Label", "12345678");
        // Taking from a string drops as many trailing characters as the value has: 11 characters
        // of "Hello World" minus 8 leaves "Hel".
        Assert.Equal("Hel", st.Label);
        Custom(st, eq, "On", "True");
        Custom(st, eq, "Score", "x");
        Assert.True(st.On);
        // An unparsable value for an int field sets it to 0.
        Assert.Equal(0, st.Score);
        // The component is found on the sender by type name.
        Custom(null, Cu.CallPublicMethod, "Ping", "", st.gameObject);
        Custom(st, eq, "Missing", "1");
        // Naming a field that does not exist changes nothing and throws nothing; the earlier
        // method call still counted once.
        Assert.Equal(1, st.Pings);
    }

    private static EssKIT_EventTrigger Key(GameObject go, Kb type, int[] n, bool disable = false)
    {
        EssKIT_EventTrigger t = Counter(Trig(go, Ev.Keyboard, Cat.UnityEvent, disable), n);
        t.etEventType_Keyboard = type;
        // Key triggers are not disabled by default, so they keep firing on every matching frame.
        t.etEventSelection_Mouse_Input = KeyCode.Space;
        return t;
    }

    [Fact]
    public void Keyboard_HeldPressedReleasedAndRegistryKey()
    {
        int[] held = { 0 }, pressed = { 0 }, up = { 0 }, fire = { 0 }, unset = { 0 };
        GameObject go = new GameObject("Keys");
        Key(go, Kb.KeyDown, held);
        Key(go, Kb.KeyPressed, pressed);
        Key(go, Kb.KeyUp, up);

        // The key name comes from the options registry, resolved when the trigger wakes.
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Jump=space,Fire=f");
        GameObject off = new GameObject("Registry");
        // These triggers sit on an inactive object that is activated only after the registry
        // string is stored, so the key lookup sees it.
        off.SetActive(false);
        EssKIT_EventTrigger r = Key(off, Kb.KeyPressed, fire, true);
        r.etEventSelection_Mouse_SpecialKeyInput = true;
        r.etEventSelection_Mouse_CustomSpecialInput = "GAME.KeyboardSettings=Fire";
        // A name with no stored key falls back to the inspector key.
        Key(off, Kb.KeyPressed, unset).etEventSelection_Mouse_SpecialKeyInput = true;
        off.SetActive(true);

        Input.Press(KeyCode.Space);
        Frames(3, 0.1f);
        // KeyDown fires on every frame the key is held (3), KeyPressed only on the first, and
        // KeyUp only on release.
        Assert.Equal(3, held[0]);
        Assert.Equal(1, pressed[0]);
        Assert.Equal(0, up[0]);
        Input.Release(KeyCode.Space);
        Engine.Frame(0.1f);
        Assert.Equal(1, up[0]);
        Assert.Equal(3, held[0]);
        // The trigger with the registry switch on but no name set still fired once on Space.
        Assert.Equal(1, unset[0]);

        Input.Press(KeyCode.F);
        Engine.Frame(0.1f);
        Input.Release(KeyCode.F);
        Engine.Frame(0.1f);
        Input.Press(KeyCode.F);
        Engine.Frame(0.1f);
        // Fire resolves to the F key and counts its first press only, after which it is disabled.
        Assert.Equal(1, fire[0]);
        Assert.False(r.enabled);
    }

    [Fact]
    public void Chain_PassesSenderThenDisablesOrDestroys()
    {
        GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        ball.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        EssKIT_EventTrigger first = Trig(ball, Ev.AfterStart, Cat.Debug);
        first.etEventSector.etEvent_catDebug_TextDebug = "Reached";
        EssKIT_EventTrigger paint = Trig(new GameObject("Paint"), Ev.None, Cat.Color);
        paint.etEventSector.etEvent_catCOLOR_Type = Sector.etEvent_catCOLOR_TypeInternal.MeshRenderer;
        paint.etEventSector.etEvent_catCOLOR__TriggeredObject = true;
        paint.etEventSector.etEvent_catColor_ChangeToColor = Color.red;
        paint.etDestroyEventTriggerAfterAction = true;
        // The null entry in the chain is skipped, and paint receives the ball as its triggered
        // object.
        first.etNextEventTriggers = new[] { null, paint };

        TextWriter old = Console.Out, log = new StringWriter();
        Console.SetOut(log);
        try
        {
            Engine.Frame(0.02f);
            // An empty web address prints nothing; only the second call writes an OpenURL line.
            Fire(Cat.OpenWeb, x => x.etEvent_catOpenWeb_WebAddress = "");
            Fire(Cat.OpenWeb, x => x.etEvent_catOpenWeb_WebAddress = "https://example.org");
        }
        finally
        {
            Console.SetOut(old);
        }
        // Carriage returns are stripped so that the comparison holds with either line ending.
        Assert.Equal("Reached\nOpenURL: https://example.org\n", log.ToString().Replace("\r", ""));
        Assert.Equal(Color.red, ball.GetComponent<MeshRenderer>().material.color);
        Assert.False(first.enabled);
        Assert.True(first != null);
        // The chained trigger destroys itself after acting, while the first is only disabled.
        Assert.True(paint == null);
    }

    [Fact]
    public void SaveLoad_RoundTripAndLoadLevel()
    {
        EtStats st = new GameObject("Stats").AddComponent<EtStats>();
        st.Score = 42;
        Action<Sector> save = x =>
        {
            x.etEvent_catSaveLoad_Behaviour = st;
            x.etEvent_catSaveLoad_BehaviourVariable = "Score";
            x.etEvent_catSaveLoad_KeyName = "Best";
        };
        Fire(Cat.SaveLoad, save);
        // Saving stores the field's value as the string "42" under the key Best.
        Assert.Equal("42", PlayerPrefs.GetString("Best"));
        st.Score = 0;
        Fire(Cat.SaveLoad, x => { save(x); x.etEvent_catSaveLoad_Save = false; });
        Assert.Equal(42, st.Score);
        Fire(Cat.SaveLoad, x => { save(x); x.etEvent_catSaveLoad_Save = false; x.etEvent_catSaveLoad_KeyName = "None"; });
        // Loading from a key never written leaves the field at 42.
        Assert.Equal(42, st.Score);

        int built = 0;
        SceneManager.Register("Menu", () => built++);
        Fire(Cat.LoadLevel, x => x.etEvent_catLoadLevel_LevelName = "Nowhere");
        // An unregistered level name loads nothing, so objects in the current scene survive.
        Assert.True(st != null);
        EssKIT_EventTrigger go = Trig(new GameObject("Go"), Ev.AfterStart, Cat.LoadLevel);
        go.etEventSector.etEvent_catLoadLevel_LevelName = "Menu";
        Engine.Frame(0.02f);
        Assert.Equal(1, built);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Loading Menu ran its builder once and destroyed the old scene's objects, including st.
        Assert.True(st == null);
        // LoadedLevel reloads the active scene, running Menu's builder a second time.
        Fire(Cat.LoadLevel, x => x.etEvent_catLoadLevel_LoadedLevel = true);
        Assert.Equal(2, built);
    }

    [Fact]
    public void Raycast_StayOnTaggedHitAndExitOnce()
    {
        GameObject eye = new GameObject("Eye");
        EssKIT_EventTrigger stay = Trig(eye, Ev.Raycast, Cat.Custom, false);
        // A straight ray of length 10 from the eye along +z; with no type chosen it acts on each
        // hit frame.
        stay.etEventType_Raycast_Linear = true;
        stay.etEventType_Raycast_Length = 10f;
        stay.etEventSector.etEvent_catCustom_GetFromTriggered = true;
        stay.etEventSector.etEvent_catCustom_TargetNameBehaviour = "EtStats";
        stay.etEventSector.etEvent_catCustom_PropertyName = "Score";
        stay.etEventSector.etEvent_catCustom_PropertyValue = "1";
        int[] exits = { 0 };
        EssKIT_EventTrigger exit = Counter(Trig(eye, Ev.Raycast, Cat.UnityEvent, false), exits);
        exit.etEventType_Raycast = EssKIT_EventTrigger.etEventType_RaycastInternal.RaycastExit;
        exit.etEventType_Raycast_Radius = 0.2f;

        GameObject stranger = Zone(new Vector3(0f, 0f, 6f), false);
        stranger.AddComponent<EtStats>();
        // For two frames the untagged stranger at z = 6 is the only thing on the ray, and it is
        // left alone.
        Engine.Run(0.1f, 0.05f);
        GameObject target = Zone(new Vector3(0f, 0f, 3f), false);
        target.tag = "Player";
        EtStats st = target.AddComponent<EtStats>();
        st.Score = 0;
        Frames(4, 0.05f);
        // With no mode set, Score goes from 0 to 4 over four frames, one step of the value "1" per
        // frame while the tagged target at z = 3 is hit.
        Assert.Equal(4, st.Score);
        // The stranger kept its starting 5, untouched while alone on the ray and afterwards with
        // the target in front of it.
        Assert.Equal(5, stranger.GetComponent<EtStats>().Score);
        Assert.Equal(0, exits[0]);

        target.transform.position = new Vector3(0f, 20f, 0f);
        Frames(4, 0.05f);
        Assert.Equal(4, st.Score);
        // Once the target is gone the stay action stops, and the exit trigger fires just once over
        // four frames.
        Assert.Equal(1, exits[0]);
    }

    [Fact]
    public void Transform_OffsetMovesTheTriggeredSender()
    {
        Transform marker = new GameObject("Marker").transform;
        marker.position = new Vector3(10f, 0f, 0f);
        GameObject[] players = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            Vector3 at = new Vector3(30f * i, 0f, 0f);
            EssKIT_EventTrigger t = Trig(Zone(at, true), Ev.Trigger, Cat.Transform);
            t.etEventSector.etEvent_catTransform__TriggeredObject = true;
            t.etEventSector.etEvent_catTransform_TargetTransform = i == 0 ? null : marker;
            t.etEventSector.etEvent_catTransform_SetLocationByOffsetMovemet = true;
            t.etEventSector.etEvent_catTransform_MoveToLocation = new Vector3(0f, 5f, 0f);
            // Each player starts 1 unit inside its zone, so both enter on the first frame.
            players[i] = Body("Player", at + Vector3.right, "Player");
        }
        Engine.Frame(0.02f);
        Assert.Equal(new Vector3(1f, 5f, 0f), players[0].transform.position);
        Assert.Equal(new Vector3(31f, 5f, 0f), players[1].transform.position);
        // The offset moves each sender by (0,5,0), whether the target transform is empty or the
        // marker, and the marker itself stays put.
        Assert.Equal(new Vector3(10f, 0f, 0f), marker.position);
        // No sender to offset from: nothing moves, and the trigger still completes.
        Assert.False(Fire(Cat.Transform, x => x.etEvent_catTransform__TriggeredObject = x.etEvent_catTransform_SetLocationByOffsetMovemet = true).enabled);
    }

    [Fact]
    public void Transform_SetsTargetByOffsetOrEasesToCustomTransform()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(2f, 0f, 0f);
        target.localScale = Vector3.one * 3f;
        EssKIT_EventTrigger t = Fire(Cat.Transform, x =>
        {
            x.etEvent_catTransform_TargetTransform = target;
            x.etEvent_catTransform_SetLocationByOffsetMovemet = true;
            x.etEvent_catTransform_MoveToLocation = new Vector3(0f, 1f, 0f);
            x.etEvent_catTransform_RotateToRotation = new Vector3(0f, 90f, 0f);
            x.etEvent_catTransform_KeepScale = true;
        });
        // The offset is added to (2,0,0), the rotation is set to 90 degrees about y, and KeepScale
        // leaves the scale at 3.
        Assert.Equal(new Vector3(2f, 1f, 0f), target.position);
        Assert.Equal(90f, target.eulerAngles.y, 2);
        Assert.Equal(Vector3.one * 3f, target.localScale);
        // The offset stays an offset, eased or not.
        t.RenderEventTrigger();
        // Rendering again adds the offset again: (2,1,0) becomes (2,2,0).
        Assert.Equal(new Vector3(2f, 2f, 0f), target.position);
        t.etEventSector.etEvent_catTransform_EnableLinearInterpolation = true;
        t.RenderEventTrigger();
        Engine.Run(0.5f, 0.05f);
        // Eased, the same +1 step completes within 0.5 s.
        Assert.Equal(new Vector3(2f, 3f, 0f), target.position);

        Transform goal = new GameObject("Goal").transform;
        goal.position = new Vector3(0f, 0f, 4f);
        goal.localScale = Vector3.one * 2f;
        Fire(Cat.Transform, x =>
        {
            x.etEvent_catTransform_TargetTransform = target;
            x.etEvent_catTransform_UseObjectAsTransform = true;
            x.etEvent_catTransform_CustomTransform = goal;
            x.etEvent_catTransform_EnableLinearInterpolation = true;
            x.etEvent_catTransform_LerpSpeed = 1f;
        });
        Engine.Run(0.5f, 0.05f);
        Assert.InRange(target.position.z, 1f, 3f);
        // Halfway through the ease, both position and scale lie strictly between start and goal.
        Assert.InRange(target.localScale.x, 2.1f, 2.9f);
        Engine.Run(0.6f, 0.05f);
        Assert.Equal(goal.position, target.position);
        Assert.Equal(Quaternion.identity, target.rotation);
        // By 1.1 s the target matches the goal's position, rotation and scale exactly.
        Assert.Equal(goal.localScale, target.localScale);

        // A kept location or a negative angle still ends the ease.
        Fire(Cat.Transform, x =>
        {
            x.etEvent_catTransform_TargetTransform = target;
            x.etEvent_catTransform_KeepLocation = x.etEvent_catTransform_EnableLinearInterpolation = true;
            x.etEvent_catTransform_RotateToRotation = new Vector3(0f, -90f, 0f);
        });
        Engine.Run(0.5f, 0.05f);
        // -90 degrees reads back as the equivalent 270.
        Assert.Equal(270f, target.eulerAngles.y, 2);
        target.position = target.localScale = Vector3.one * 5f;
        Engine.Frame(0.05f);
        // Position and scale set by hand hold through the next frame, so the ease has ended and
        // stopped writing them.
        Assert.Equal(Vector3.one * 10f, target.position + target.localScale);
    }

    [Fact]
    public void SceneActions_ImageDestroyActivationParentAnimationRigidbody()
    {
        Texture2D tex = new Texture2D(4, 2);
        MeshRenderer mr = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<MeshRenderer>();
        mr.sharedMaterial = new Material(Shader.Find("Standard"));
        Fire(Cat.Image, x => { x.etEvent_catIMAGE_Type = Sector.etEvent_catIMAGE_TypeInternal.Texture; x.etIMAGE_SourceTexture = tex; x.etIMAGE_Texture = mr; });
        // Texture mode puts the texture on the renderer's shared material.
        Assert.Same(tex, mr.sharedMaterial.mainTexture);
        Image ui = new GameObject("Ui").AddComponent<Image>();
        Fire(Cat.Image, x => { x.etIMAGE_SourceTexture = tex; x.etIMAGE_UIImage = ui; });
        // The Image component exposes no sprite getter, so the field is read by reflection to
        // check that a sprite was assigned.
        Assert.NotNull(typeof(Image).GetField("m_Sprite", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui));

        GameObject a = new GameObject("A"), b = new GameObject("B"), sender = new GameObject("Sender");
        Fire(Cat.Destroy, x => { x.etEvent_catDestroy_DestroyTargetObjects = new[] { a }; x.etEvent_catDestory_Interval = 1f; });
        Fire(Cat.Destroy, x => x.etEvent_catDestroy__TriggeredObject = true, sender);
        Engine.Frame(0.5f);
        Assert.True(a != null);
        // At 0.5 s the sender is already gone while A waits out its 1 s interval.
        Assert.True(sender == null);
        Engine.Frame(0.6f);
        Assert.True(a == null);

        GameObject c = new GameObject("C"), d = new GameObject("D");
        b.SetActive(false);
        Fire(Cat.Activation, x => { x.etEvent_catActivation_ActivateTargetObjects = new[] { b, c }; x.etEvent_catActivation_DeActivateTargetObjects = new[] { c }; });
        Fire(Cat.Activation, x => x.etEvent_catDeActivation__TriggeredObject = true, d);
        Assert.True(b.activeSelf);
        // C is both activated and deactivated and ends inactive; the deactivation wins.
        Assert.False(c.activeSelf);
        Assert.False(d.activeSelf);

        Transform box = new GameObject("Box").transform, item = new GameObject("Item").transform;
        box.position = new Vector3(5f, 0f, 0f);
        item.position = new Vector3(1f, 1f, 1f);
        Fire(Cat.SetParent, x =>
        {
            x.etEvent_catSetParent_ResetLocalPosition = true;
            x.etEvent_catSetParent_TargetTransform = item;
            x.etEvent_catSetParent_TargetTransformForParenting = box;
        });
        Assert.Same(box, item.parent);
        // ResetLocalPosition zeroes the item's local position, so its world position becomes the
        // box's (5,0,0).
        Assert.Equal(box.position, item.position);
        GameObject rider = new GameObject("Rider");
        Fire(Cat.SetParent, x => { x.etEvent_catSetParent__TriggeredObject = true; x.etEvent_catSetParent_TargetTransformForParenting = box; }, rider);
        Assert.Same(box, rider.transform.parent);
        // Without the reset, the rider keeps its world position at the origin after parenting.
        Assert.Equal(Vector3.zero, rider.transform.position);

        Animation anim = new GameObject("Anim").AddComponent<Animation>();
        AnimationClip open = new AnimationClip { name = "Open", length = 1f };
        anim.AddClip(open, "Open");
        Fire(Cat.Animation, x => { x.etEvent_catAnimation_TargetObjectWithAnim = anim; x.etEvent_catAnimation_SpecificAnimation = true; x.etEvent_catAnimation_AnimationToPlay = open; });
        Assert.True(anim.IsPlaying("Open"));
        // With no animation target the action does nothing, yet the trigger still completes and
        // disables itself.
        Assert.False(Fire(Cat.Animation, x => { }).enabled);

        Rigidbody rb = new GameObject("Rb").AddComponent<Rigidbody>();
        Fire(Cat.Rigidbody, x =>
        {
            Sector.RigidbodyInternal r = x.RigidbodyForEvent;
            r.TriggeredObject = r.LockXPosition = r.LockYRotation = true;
            r.AddForceToDirection = Vector3.up;
            r.Force = 10f;
        }, rb.gameObject);
        // The action turns gravity off on the triggered body and combines the two locks into one
        // constraint mask.
        Assert.False(rb.useGravity);
        Assert.Equal(RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY, rb.constraints);
        Engine.Frame(0.02f);
        // 10 along up over one 0.02 s step gives a velocity of 0.2, consistent with a force on a
        // mass of 1.
        Assert.Equal(0.2f, rb.velocity.y, 3);
    }
}
