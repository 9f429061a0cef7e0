/*
 * Tests EssKIT_DragDrop by building scenes in the test engine (camera, floor, crates, UI
 * elements), configuring the component while its host is inactive, then feeding mouse input and
 * frames through Input and Engine. 3D tests place the pointer by projecting world points through
 * Camera.main, so a MainCamera must exist before Mouse is called. 2D tests call the EventTrigger
 * drag handlers on UI elements directly, with no event system involved. After a fixed number of
 * frames, the tests check positions, collider state, joints, material effects and which objects
 * the filters let through.
 */
using System;
using Essential_Kit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DragDropTests : EngineTest
{
    public class Grabbable : MonoBehaviour
    {
    }

    /// <summary>
    /// Tagged MainCamera so that Camera.main finds it; Mouse projects every 3D pointer position
    /// through this camera.
    /// </summary>
    private static void Cam(Vector3 position, Quaternion rotation)
    {
        GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        cam.transform.position = position;
        cam.transform.rotation = rotation;
    }

    // The component is set up as in the inspector before it wakes.
    private static EssKIT_DragDrop Kit(Action<EssKIT_DragDrop> setup)
    {
        GameObject host = new GameObject("DragDrop");
        host.SetActive(false);
        EssKIT_DragDrop dd = host.AddComponent<EssKIT_DragDrop>();
        // setup is null when Scene is called without an argument, and the component then keeps its
        // field defaults.
        setup?.Invoke(dd);
        host.SetActive(true);
        return dd;
    }

    // A camera 10 above the origin looking down at a 100x100 floor.
    private static EssKIT_DragDrop Scene(Action<EssKIT_DragDrop> setup = null)
    {
        // Euler(90,0,0) pitches the camera so that its forward points straight down the world y
        // axis.
        Cam(new Vector3(0f, 10f, 0f), Quaternion.Euler(90f, 0f, 0f));
        // The floor's surface is at y = 0, which is why crates are placed at y = 0.5: a unit cube
        // centred there rests on it.
        GameObject.CreatePrimitive(PrimitiveType.Plane).transform.localScale = new Vector3(10f, 1f, 10f);
        return Kit(setup);
    }

    private static GameObject Box(string name, Vector3 position)
    {
        GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        box.name = name;
        box.transform.position = position;
        return box;
    }

    private static void Mouse(Vector3 world)
    {
        // WorldToScreenPoint returns the distance from the camera in z; it is dropped because the
        // mouse position only carries screen x and y.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        Input.mousePosition = new Vector3(s.x, s.y, 0f);
    }

    // Presses over `from`, then moves the mouse to `to` with the key held.
    private static void Hold(Vector3 from, Vector3 to)
    {
        Mouse(from);
        Input.Press(KeyCode.Mouse0);
        // The first frame sees the press at `from`, and the second sees the cursor at `to`.
        // Callers rely on exactly one drag update at `to`, each frame lasting 0.02 s.
        Engine.Frame(0.02f);
        Mouse(to);
        Engine.Frame(0.02f);
    }

    private static void Drop()
    {
        Input.Release(KeyCode.Mouse0);
        Engine.Frame(0.02f);
    }

    private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    private static RectTransform Ui(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.AddComponent<Image>();
        go.transform.parent = parent;
        go.transform.position = position;
        return (RectTransform)go.transform;
    }

    private static Transform Canvas() => new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;

    private static void BeginDrag(RectTransform rt, Vector3 mouse)
    {
        Input.mousePosition = mouse;
        // The mouse position is set before the handler runs so that anything reading Input during
        // the call sees the grab point.
        rt.GetComponent<EventTrigger>().OnBeginDrag(new PointerEventData(mouse));
    }

    private static void EndDrag(RectTransform rt) => rt.GetComponent<EventTrigger>().OnEndDrag(new PointerEventData(Input.mousePosition));

    [Fact]
    public void DragDrop3D_PicksUpMovesOntoSurfacesAndDrops()
    {
        Scene(d => d.HitOffset = new Vector3(0f, 0.5f, 0f));
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));
        GameObject ramp = Box("Ramp", new Vector3(-6f, 0f, 0f));
        ramp.transform.localScale = new Vector3(4f, 1f, 4f);
        ramp.transform.rotation = Quaternion.Euler(0f, 0f, 30f);

        // Pressing at (0,1,0) hits the crate's top face. With the cursor on the floor at (3,0,2),
        // HitOffset lifts the crate to (3,0.5,2).
        Hold(new Vector3(0f, 1f, 0f), new Vector3(3f, 0f, 2f));
        Near(new Vector3(3f, 0.5f, 2f), box.transform.position);
        // While the crate is carried its collider is expected to be off; the drop turns it back
        // on.
        Assert.False(box.GetComponent<Collider>().enabled);

        Mouse(new Vector3(-6f, 0f, 0f));
        Engine.Frame(0.02f);
        // The ramp is 1 unit thick, so its top face lies half a unit from its centre along its
        // tilted up vector.
        Vector3 up = ramp.transform.up;
        Vector3 top = ramp.transform.position + up * 0.5f;
        // Subtracting the world-space HitOffset from the crate's position must leave a point on
        // that top plane (distance along up is 0 to three decimals). So the offset itself is not
        // tilted with the ramp.
        Assert.Equal(0f, Vector3.Dot(box.transform.position - new Vector3(0f, 0.5f, 0f) - top, up), 3);
        Near(up, box.transform.up);

        Drop();
        Assert.True(box.GetComponent<Collider>().enabled);
        Vector3 dropped = box.transform.position;
        // After the drop, moving the cursor must leave the crate where it landed.
        Mouse(new Vector3(3f, 0f, -3f));
        Engine.Frame(0.02f);
        Near(dropped, box.transform.position);
    }

    [Fact]
    public void DragDrop2D_ElementFollowsMouseWithGrabOffset()
    {
        Transform canvas = Canvas();
        RectTransform a = Ui("A", canvas, new Vector3(100f, 100f, 0f));
        // Kit runs after A exists, so A is present when the component wakes. The canvas itself is
        // expected to get no EventTrigger.
        Kit(d => d.DragDrop2D = true);
        Assert.Null(canvas.GetComponent<EventTrigger>());

        // Grabbing at (110,90) over an element at (100,100) gives a grab offset of (-10,10). The
        // cursor at (400,300) therefore places it at (390,310).
        BeginDrag(a, new Vector3(110f, 90f, 0f));
        Input.mousePosition = new Vector3(400f, 300f, 0f);
        Engine.Frame(0.02f);
        Near(new Vector3(390f, 310f, 0f), a.position);

        EndDrag(a);
        Input.mousePosition = Vector3.zero;
        Engine.Frame(0.02f);
        Near(new Vector3(390f, 310f, 0f), a.position);
    }

    [Fact]
    public void Filters_TagNameAndBehaviourChooseWhatIsPicked()
    {
        EssKIT_DragDrop dd = Scene(d => d.AllObjectsDraggable = false);
        GameObject crate = Box("Crate", new Vector3(-3f, 0.5f, 0f));
        crate.tag = "Cargo";
        GameObject barrel = Box("Barrel", new Vector3(3f, 0.5f, 0f));
        GameObject cart = new GameObject("Cart");
        cart.transform.position = new Vector3(0f, 0f, 3f);
        Box("Wheel", new Vector3(0f, 0.5f, 3f)).transform.parent = cart.transform;

        // Drags whatever is under `from` toward `to`; tells whether `go` went there.
        bool Moves(GameObject go, Vector3 from, Vector3 to)
        {
            Vector3 before = go.transform.position;
            Hold(from, to);
            Drop();
            return Vector3.Distance(before, go.transform.position) > 1f;
        }

        // Each press point follows where earlier calls left the objects: the crate goes to z = -4
        // and is pressed there next. Reordering these checks changes what lies under the cursor.
        dd.UI_3d_DragElementsBy = EssKIT_DragDrop.UI_3d_DragElementsByInternal.Tag;
        dd.UI_3d_Name_or_Tag = "Cargo";
        // The untagged barrel is refused under the Cargo tag filter, while the tagged crate moves.
        Assert.False(Moves(barrel, new Vector3(3f, 1f, 0f), new Vector3(3f, 0f, -4f)));
        Assert.True(Moves(crate, new Vector3(-3f, 1f, 0f), new Vector3(-3f, 0f, -4f)));

        dd.UI_3d_DragElementsBy = EssKIT_DragDrop.UI_3d_DragElementsByInternal.Name;
        dd.UI_3d_Name_or_Tag = "Barrel";
        Assert.False(Moves(crate, new Vector3(-3f, 1f, -4f), new Vector3(-3f, 0f, 4f)));
        Assert.True(Moves(barrel, new Vector3(3f, 1f, 0f), new Vector3(3f, 0f, -4f)));

        // The check and the drag go to the root of what was hit.
        dd.UI_3d_Name_or_Tag = "Cart";
        // Pressing the Wheel child moves the Cart root. The root's origin lands exactly on the
        // floor point (-5,0,5), since this scene sets no HitOffset.
        Assert.True(Moves(cart, new Vector3(0f, 1f, 3f), new Vector3(-5f, 0f, 5f)));
        Near(new Vector3(-5f, 0f, 5f), cart.transform.position);

        dd.UI_3d_DragElementsBy = EssKIT_DragDrop.UI_3d_DragElementsByInternal.Behaviour;
        // The reference Grabbable sits on an unrelated Template object and the barrel carries
        // none, so the barrel must stay put.
        dd.UI_3d_Beh = new GameObject("Template").AddComponent<Grabbable>();
        Assert.False(Moves(barrel, new Vector3(3f, 1f, -4f), new Vector3(3f, 0f, 4f)));
    }

    [Fact]
    public void Filters_BehaviourAcceptsObjectsCarryingIt()
    {
        EssKIT_DragDrop dd = Scene(d =>
        {
            d.AllObjectsDraggable = false;
            d.UI_3d_DragElementsBy = EssKIT_DragDrop.UI_3d_DragElementsByInternal.Behaviour;
        });
        GameObject crate = Box("Crate", new Vector3(0f, 0.5f, 0f));
        // Here the reference component is on the crate itself, which is accepted. With no
        // HitOffset, its origin lands on the floor point (3,0,3).
        dd.UI_3d_Beh = crate.AddComponent<Grabbable>();
        Hold(new Vector3(0f, 1f, 0f), new Vector3(3f, 0f, 3f));
        Near(new Vector3(3f, 0f, 3f), crate.transform.position);
    }

    [Fact]
    public void Filters_DropsOntoAllowedSurfacesOnly()
    {
        Scene(d =>
        {
            d.AllObjectsDroppable = false;
            d.HitOffset = new Vector3(0f, 0.5f, 0f);
        });
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));
        // The test expects the untagged floor to take the crate and the box tagged Stone to refuse
        // it.
        Box("Stone", new Vector3(4f, 0.5f, 0f)).tag = "Stone";

        Hold(new Vector3(0f, 1f, 0f), new Vector3(-3f, 0f, 2f));
        Near(new Vector3(-3f, 0.5f, 2f), box.transform.position);

        // Over a refused surface it follows the cursor at the hit depth, not placed onto it.
        Mouse(new Vector3(4f, 1f, 0f));
        Engine.Frame(0.02f);
        // No HitOffset is added over the refused Stone: the crate sits at the hit point (4,1,0) on
        // its top, turned so that its forward is world up.
        Near(new Vector3(4f, 1f, 0f), box.transform.position);
        Near(Vector3.up, box.transform.forward);
    }

    [Fact]
    public void DragDrop3D_SnapsToGridAndEases()
    {
        Scene(d =>
        {
            d.SnapObject = true;
            d.EnableLinearInterpolation = true;
        });
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));

        Hold(new Vector3(0f, 1f, 0f), new Vector3(5.3f, 0f, -2.9f));
        // Easing moves dt × 12 per frame, so after the single drag update the crate is 0.24 of the
        // way from (0,0.5,0) to its target. The expected targets fit snapping each axis to the
        // nearest multiple of 4, e.g. (5.3,-2.9) becomes (4,-4).
        Near(Vector3.Lerp(new Vector3(0f, 0.5f, 0f), new Vector3(4f, 0f, -4f), 0.02f * 12f), box.transform.position);
        Engine.Run(1f, 0.02f);
        Near(new Vector3(4f, 0f, -4f), box.transform.position);

        // Dropped mid-way, it lands on the last snapped point.
        Mouse(new Vector3(6.2f, 0f, 1.1f));
        Engine.Frame(0.02f);
        Drop();
        // (6.2,1.1) snaps to (8,0) the same way. The drop places the crate there even though
        // easing had only covered part of the way.
        Near(new Vector3(8f, 0f, 0f), box.transform.position);
    }

    [Fact]
    public void DragDrop3D_FollowsCursorAtDepthWithOffset()
    {
        // This camera at (0,1,-10) looks along +z, so a world point at z = -4 lies exactly ZDepth
        // 6 in front of it.
        Cam(new Vector3(0f, 1f, -10f), Quaternion.identity);
        EssKIT_DragDrop dd = Kit(d =>
        {
            d.HitSurface = false;
            d.AutoGenerateZDepth = false;
            d.ZDepth = 6f;
            d.DragObjectOffset = Vector3.forward;
        });
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));
        Hold(new Vector3(0f, 0.5f, 0f), new Vector3(2f, 2f, -4f));
        // The cursor point at depth 6 is (2,2,-4); DragObjectOffset adds one unit forward, giving
        // (2,2,-3).
        Near(new Vector3(2f, 2f, -3f), box.transform.position);
        // With surface hits on and no surface under the cursor, the same depth holds.
        Drop();
        dd.HitSurface = true;
        Hold(new Vector3(2f, 2f, -3f), new Vector3(3f, 2f, -4f));
        Near(new Vector3(3f, 2f, -3f), box.transform.position);
    }

    [Fact]
    public void Physical_SpringJointPullsBodyToCursor()
    {
        Cam(new Vector3(0f, 1f, -10f), Quaternion.identity);
        Kit(d =>
        {
            d.PhysicallyBasedDragDrop = true;
            d.HitSurface = false;
        });
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));

        Hold(new Vector3(0f, 0.5f, 0f), new Vector3(2f, 2f, 0f));
        SpringJoint joint = box.GetComponent<SpringJoint>();
        Assert.NotNull(joint);
        Assert.True(joint.connectedBody.isKinematic);
        Assert.False(box.GetComponent<Rigidbody>().isKinematic);

        // It hangs below the cursor by the anchor and the spring's sag under gravity.
        Engine.Run(4f, 0.02f);
        // After 200 steps of 0.02 s, the crate is expected within 0.05 of the hanging point.
        Near(new Vector3(2f, 2f - 0.2f - 9.81f / 100f, 0f), box.transform.position, 0.05f);

        Drop();
        Assert.Null(box.GetComponent<SpringJoint>());
        float y = box.transform.position.y;
        Engine.Run(0.5f, 0.02f);
        // Free fall for 0.5 s covers about 0.5 × 9.81 × 0.25 ≈ 1.23 units, well beyond the 0.5 the
        // check needs.
        Assert.True(box.transform.position.y < y - 0.5f);
    }

    [Fact]
    public void Effects_AppliedWhileDraggingAndRestored()
    {
        EssKIT_DragDrop dd = Scene(d => d.EnableEventEffects = true);
        GameObject box = Box("Crate", new Vector3(0f, 0.5f, 0f));
        Renderer rend = box.GetComponent<Renderer>();
        rend.sharedMaterial.color = Color.red;
        Vector3 spot = new Vector3(2f, 0f, 0f);

        // Presses on the crate's top face and alternates the target between (2,0,0) and (-2,0,0),
        // so that every grab really moves it.
        void Grab()
        {
            Hold(box.transform.position + Vector3.up * 0.5f, spot);
            spot = -spot;
        }

        dd.EventEffect = EssKIT_DragDrop.EventEffectInternal.MaterialSwitch;
        dd.EFF_OnDrag_Material = new Material(Shader.Find("Standard"));
        Grab();
        // The drag material replaces the renderer's shared material outright; on drop the original
        // returns with its red colour intact.
        Assert.Same(dd.EFF_OnDrag_Material, rend.sharedMaterial);
        Drop();
        Assert.NotSame(dd.EFF_OnDrag_Material, rend.sharedMaterial);
        Assert.Equal(Color.red, rend.sharedMaterial.color);

        dd.EFF_OnDrop_MSwitchToOriginal = false;
        dd.EFF_OnDrop_Material = new Material(Shader.Find("Standard"));
        Grab();
        Drop();
        Assert.Same(dd.EFF_OnDrop_Material, rend.sharedMaterial);

        dd.EventEffect = EssKIT_DragDrop.EventEffectInternal.ColorSwitch;
        // The renderer still holds the drop material from the previous step, so that material is
        // the one coloured red and later restored.
        rend.sharedMaterial.color = Color.red;
        dd.EFF_OnDrag_Color = Color.green;
        Grab();
        Assert.Equal(Color.green, rend.sharedMaterial.color);
        Drop();
        Assert.Equal(Color.red, rend.sharedMaterial.color);

        dd.EventEffect = EssKIT_DragDrop.EventEffectInternal.Custom;
        int drags = 0, drops = 0;
        dd.EFF_OnDrag_Event.AddListener(() => drags++);
        dd.EFF_OnDrop_Event.AddListener(() => drops++);
        Grab();
        Assert.Equal((1, 0), (drags, drops));
        Drop();
        Assert.Equal((1, 1), (drags, drops));

        dd.EventEffect = EssKIT_DragDrop.EventEffectInternal.Animation;
        Animation anim = box.AddComponent<Animation>();
        dd.EFF_OnDrag_Animation = new AnimationClip { name = "lift", length = 5f };
        dd.EFF_OnDrop_Animation = new AnimationClip { name = "land", length = 5f };
        anim.AddClip(dd.EFF_OnDrag_Animation, "lift");
        anim.AddClip(dd.EFF_OnDrop_Animation, "land");
        Grab();
        Assert.True(anim.IsPlaying("lift"));
        Drop();
        Assert.True(anim.IsPlaying("land"));
    }

    [Fact]
    public void DragDrop2D_SnapsAndReturnsWhenDroppedOnAnotherElement()
    {
        Transform canvas = Canvas();
        RectTransform a = Ui("A", canvas, new Vector3(100f, 100f, 0f));
        Ui("Label", a, a.position);
        Ui("B", canvas, new Vector3(200f, 200f, 0f));
        Kit(d =>
        {
            d.DragDrop2D = true;
            d.SnapObject = true;
            d.GridSize = 50f;
            d.EnableEventEffects = true;
            d.EventEffect = EssKIT_DragDrop.EventEffectInternal.ColorSwitch;
            d.EFF_OnDrag_Color = Color.green;
        });
        Image img = a.GetComponent<Image>();

        // Grabbing at (105,95) gives an offset of (-5,5). The cursor at (190,215) then puts A at
        // (185,220), which snaps on the 50 grid to (200,200), right on top of B.
        BeginDrag(a, new Vector3(105f, 95f, 0f));
        Assert.Equal(Color.green, img.color);
        Input.mousePosition = new Vector3(190f, 215f, 0f);
        Engine.Frame(0.02f);
        Near(new Vector3(200f, 200f, 0f), a.position);
        // Ending the drag over B sends A back to (100,100) and sets its colour back to white, its
        // colour before the drag.
        EndDrag(a);
        Near(new Vector3(100f, 100f, 0f), a.position);
        Assert.Equal(Color.white, img.color);

        BeginDrag(a, new Vector3(100f, 100f, 0f));
        // With no grab offset, (290,160) is 5.8 and 3.2 grid steps, which round to 6 and 3, giving
        // (300,150). No element is there, so A stays.
        Input.mousePosition = new Vector3(290f, 160f, 0f);
        Engine.Frame(0.02f);
        EndDrag(a);
        Near(new Vector3(300f, 150f, 0f), a.position);
    }

    [Fact]
    public void DragDrop2D_OnlyListedElementsWhenNotAll()
    {
        Transform canvas = Canvas();
        RectTransform a = Ui("A", canvas, new Vector3(100f, 100f, 0f));
        RectTransform b = Ui("B", canvas, new Vector3(200f, 200f, 0f));
        Kit(d =>
        {
            d.DragDrop2D = true;
            d.AllUIElemenetsDraggable = false;
            d.UI_2d_SpecificUIElements.Add(b);
        });
        Assert.Null(a.GetComponent<EventTrigger>());
        // Only the listed element B is set up, with two trigger entries; A, left off the list,
        // gets no EventTrigger.
        Assert.Equal(2, b.GetComponent<EventTrigger>().triggers.Count);
    }
}
