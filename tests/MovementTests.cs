/*
 * Drives EssKIT_Limits and EssKIT_Movement through the EngineTest simulation. Each test builds
 * objects, presses simulated keys or sets the mouse position, advances time in 0.02 s frames, and
 * checks positions, rotations, velocities, scales and event counts against hand-worked numbers.
 * Mover sets up a component while its GameObject is inactive and then activates it, so the values
 * are in place when Awake reads them. Turner and the per-test local builders add rotation,
 * rigidbody or controller settings on top of Mover. Hold drives every mover created before it with
 * the same input at once.
 */
using System;
using Essential_Kit;
using UnityEngine;
using Xunit;
using MT = Essential_Kit.EssKIT_Movement._MovementType;
using RT = Essential_Kit.EssKIT_Movement._RotationManager._RotationType;
using Dir = Essential_Kit.EssKIT_Movement._RotationManager._AllowedDirections;
using Force = Essential_Kit.EssKIT_Movement._Rigidbody._RIG_ForceMode;

public class MovementTests : EngineTest
{
    /// <summary>
    /// Compares whole vectors by the length of their difference, so float drift from many 0.02 s
    /// steps stays under the 0.001 tolerance.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
    }

    /// <summary>
    /// Compares orientations with Quaternion.Angle rather than Euler values, because one rotation
    /// can have several Euler triples and eulerAngles wraps negatives to 0–360.
    /// </summary>
    static void Turned(Vector3 euler, Transform t)
    {
        Assert.True(Quaternion.Angle(Quaternion.Euler(euler), t.rotation) < 0.05f, "expected " + euler + " got " + t.eulerAngles);
    }

    /// <summary>
    /// Keys go down before the run and up after it, so every frame of the span sees them held; one
    /// second at 0.02 s gives 50 frames.
    /// </summary>
    static void Hold(float seconds, params KeyCode[] keys)
    {
        foreach (KeyCode k in keys) Input.Press(k);
        // Fixed 0.02 s steps make the frame count exact, which the traced expected values below
        // depend on.
        Engine.Run(seconds, 0.02f);
        foreach (KeyCode k in keys) Input.Release(k);
    }

    // The inspector fields are set before Awake, as a scene's serialized values are.
    static EssKIT_Movement Mover(MT type, Action<GameObject, EssKIT_Movement> set = null)
    {
        GameObject go = new GameObject("Mover");
        // Kept inactive so Awake has not run yet when the setup callback writes the fields.
        go.SetActive(false);
        EssKIT_Movement m = go.AddComponent<EssKIT_Movement>();
        m.MovementType = type;
        // The callback gets the GameObject too, so it can add a Rigidbody or CharacterController
        // before the mover wakes.
        set?.Invoke(go, m);
        go.SetActive(true);
        return m;
    }

    static EssKIT_Movement Turner(Dir dirs, bool immediate, bool registry = false)
    {
        // MovementType None isolates rotation, so any position change would come from elsewhere.
        return Mover(MT.None, (go, m) =>
        {
            m.RotationManager.RotationType = RT.Keys;
            m.RotationManager.AllowedDirections = dirs;
            m.RotationManager.RotateImmediately = immediate;
            m.RotationManager.KeyFromOptionsRegistry = registry;
            // At 90 degrees per second, the half-second holds used below give exactly 45 degrees.
            m.RotationManager.RotationSpeed = 90f;
        });
    }

    /// <summary>
    /// Tagged MainCamera and set 10 units behind the origin, so the cursor tests have a camera to
    /// project from and their depth sums come out simply.
    /// </summary>
    static void MainCamera()
    {
        GameObject cam = new GameObject("Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 0f, -10f);
    }

    [Fact]
    public void Limits_HoldsPositionInCube()
    {
        GameObject go = new GameObject("Box");
        go.transform.position = new Vector3(5f, 0f, 0f);
        go.AddComponent<EssKIT_Limits>();
        // The first frame lets the component record the start position before the object is moved
        // out of range.
        Engine.Frame(0.02f);
        go.transform.position = new Vector3(10f, -1f, -9f);
        Engine.Frame(0.02f);
        Near(new Vector3(7f, -1f, -2f), go.transform.position);
    }

    [Fact]
    public void Limits_ClampsScaleAroundStartAndRotation()
    {
        GameObject go = new GameObject("Box");
        go.transform.localScale = new Vector3(2f, 2f, 2f);
        EssKIT_Limits lim = go.AddComponent<EssKIT_Limits>();
        lim.Limits_Position = false;
        lim.Limits_Scale = true;
        lim.Limits_Rotation = true;
        // A limit of 360 leaves y free, so 45 passes. x 70 is cut to 50 and z 30 to 20.
        lim.ROT_LIMITS_RotationLimits = new Vector3(50f, 360f, 20f);
        Engine.Frame(0.02f);
        go.transform.position = new Vector3(40f, 0f, 0f);
        go.transform.localScale = new Vector3(3.5f, 0.5f, 2.5f);
        go.transform.localRotation = Quaternion.Euler(70f, 45f, 30f);
        Engine.Frame(0.02f);
        Near(new Vector3(40f, 0f, 0f), go.transform.position);
        Near(new Vector3(3f, 1f, 2.5f), go.transform.localScale);
        Turned(new Vector3(50f, 45f, 20f), go.transform);
        // A rotation already inside the limits must come through unchanged, not be pulled to the
        // bounds.
        go.transform.localRotation = Quaternion.Euler(5f, 45f, 0f);
        Engine.Frame(0.02f);
        Turned(new Vector3(5f, 45f, 0f), go.transform);
    }

    [Fact]
    public void Movement_KeysMoveObjectByTransform()
    {
        EssKIT_Movement m = Mover(MT.DefaultTransform);
        Hold(1f, KeyCode.W, KeyCode.D);
        Near(new Vector3(5f, 0f, 5f), m.transform.position);
    }

    [Fact]
    public void Movement_RigidbodyForceModes()
    {
        // Gravity is off so only the mode's force changes velocity, and mass 2 makes the Impulse
        // case differ from Acceleration.
        EssKIT_Movement Body(Force mode) => Mover(MT.RigidbodyController, (go, m) =>
        {
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.mass = 2f;
            m.Rigidbody_Controller.RIG_ForceMode = mode;
        });
        EssKIT_Movement fluent = Body(Force.Fluent), accel = Body(Force.Acceleration), impulse = Body(Force.Impulse);
        // This mover has no Rigidbody at all; it ends disabled and never moves.
        EssKIT_Movement bare = Mover(MT.RigidbodyController);
        // 0.1 s is five fixed steps. Fluent: 5 × 0.1 = 0.5 on the transform with zero velocity.
        // Acceleration: 5 × 0.02 × 5 = 0.5 whatever the mass. Impulse: 5 × 5 / 2 kg = 12.5.
        Hold(0.1f, KeyCode.W);
        // Five fixed steps at speed 5: fluent moves the transform, acceleration ignores mass, impulse doesn't.
        Near(new Vector3(0f, 0f, 0.5f), fluent.transform.position);
        Near(Vector3.zero, fluent.GetComponent<Rigidbody>().velocity);
        Near(new Vector3(0f, 0f, 0.5f), accel.GetComponent<Rigidbody>().velocity);
        Near(new Vector3(0f, 0f, 12.5f), impulse.GetComponent<Rigidbody>().velocity);
        Assert.False(bare.enabled);
        Near(Vector3.zero, bare.transform.position);
    }

    [Fact]
    public void Movement_DirectionsAnd2DLock()
    {
        // The guide faces −z (yaw 180), so in Object mode W maps to −z and D to −x.
        Transform guide = new GameObject("Guide").transform;
        guide.rotation = Quaternion.Euler(0f, 180f, 0f);
        EssKIT_Movement Cc(EssKIT_Movement._MoveToDirection dir, bool free = true) => Mover(MT.CharacterController, (go, m) =>
        {
            go.AddComponent<CharacterController>();
            // Each controller faces +x (yaw 90), so in Self mode W maps to +x and D to −z, giving
            // (5,0,−5).
            go.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
            m.FreeMovement = free;
            m.MoveToDirection = dir;
            m.MoveToDirectionObject = guide;
        });
        EssKIT_Movement Flat(EssKIT_Movement._LockDimension axis) => Mover(MT.DefaultTransform, (go, m) =>
        {
            // In 2D mode one axis is locked. Locking X leaves only W's z motion, and locking Z
            // leaves only D's x motion.
            m.Dimension2D = true;
            m.LockDimension = axis;
        });
        EssKIT_Movement world = Cc(EssKIT_Movement._MoveToDirection.World), self = Cc(EssKIT_Movement._MoveToDirection.Self);
        EssKIT_Movement obj = Cc(EssKIT_Movement._MoveToDirection.Object), air = Cc(EssKIT_Movement._MoveToDirection.World, false);
        EssKIT_Movement lockX = Flat(EssKIT_Movement._LockDimension.X), lockZ = Flat(EssKIT_Movement._LockDimension.Z);
        Hold(1f, KeyCode.W, KeyCode.D);
        Near(new Vector3(5f, 0f, 5f), world.transform.position);
        Near(new Vector3(5f, 0f, -5f), self.transform.position);
        Near(new Vector3(-5f, 0f, -5f), obj.transform.position);
        // Without FreeMovement it walks at its speed and, with no floor below, falls ever faster (gravity 20).
        Near(new Vector3(5f, -10.2f, 5f), air.transform.position);
        Near(new Vector3(0f, 0f, 5f), lockX.transform.position);
        Near(new Vector3(5f, 0f, 0f), lockZ.transform.position);
    }

    [Fact]
    public void Movement_StartMovingAndIdleEvents()
    {
        // Both movers add listeners to the same counters, so any count from the events-disabled
        // one would break the totals.
        int moving = 0, idle = 0;
        EssKIT_Movement Counted(bool events) => Mover(MT.DefaultTransform, (go, m) =>
        {
            m.EnableEvents = events;
            m.EventsSystems.Event_OnStartMoving.AddListener(() => moving++);
            m.EventsSystems.Event_OnStartIdle.AddListener(() => idle++);
        });
        EssKIT_Movement m = Counted(true);
        Counted(false);
        Engine.Run(0.1f, 0.02f);
        // An idle event fires once at the start without any key, which is why idle is 1 before
        // anything moves.
        Assert.Equal((0, 1), (moving, idle));
        Input.Press(KeyCode.D);
        Engine.Run(0.1f, 0.02f);
        Assert.Equal((1, 1), (moving, idle));
        Assert.True(m.Moving);
        Input.Release(KeyCode.D);
        Engine.Run(0.1f, 0.02f);
        // Releasing D gives the second idle; moving stays at 1 because the held frames raise it
        // only once.
        Assert.Equal((1, 2), (moving, idle));
        Assert.False(m.Moving);
        Input.Press(KeyCode.W);
        Engine.Run(0.1f, 0.02f);
        Assert.Equal((2, 2), (moving, idle));
        Assert.False(m.Moving);
    }

    [Fact]
    public void Movement_FollowCursorReachesPointAtDepth()
    {
        MainCamera();
        // Depth 5 from a camera at z = −10 puts the goal on the plane z = −5.
        EssKIT_Movement m = Mover(MT.FollowCursor, (go, mv) => mv.CUR_Depth = 5f);
        Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.75f, 0f);
        Engine.Frame(0.02f);
        // After one frame the object is still near the origin, so it travels toward the cursor
        // over time instead of jumping there.
        Assert.True(m.transform.position.magnitude < 2f);
        Engine.Run(2f, 0.02f);
        // A quarter screen right and up, 5 units in front of the camera (vertical field of view 60).
        float h = (float)Math.Tan(Math.PI / 6) * 5f;
        Near(new Vector3(0.5f * h * Screen.width / Screen.height, 0.5f * h, -5f), m.transform.position);
    }

    [Fact]
    public void Movement_RotatesTowardTargetAndCursor()
    {
        MainCamera();
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(10f, 0f, 0f);
        // RotationSpeed 100 with a 0.1 s run is enough for these movers to settle on their final
        // direction before the checks.
        EssKIT_Movement Aim(bool reversed, bool cursor, bool onClick) => Mover(MT.None, (go, m) =>
        {
            m.RotationManager.RotationType = RT.TargetObject;
            m.RotationManager.Target = target;
            m.RotationManager.Reversed = reversed;
            m.RotationManager.UseCursorAsTarget = cursor;
            m.RotationManager.RotateAfterKeyClick = onClick;
            m.RotationManager.RotationSpeed = 100f;
        });
        // With the target at +x, the plain setting ends facing −x (away from it) and Reversed ends
        // facing it.
        EssKIT_Movement away = Aim(false, false, false), facing = Aim(true, false, false);
        EssKIT_Movement pointer = Aim(false, true, false), clicker = Aim(false, true, true);
        // The cursor at the top centre of the screen lies straight above the origin in view, so
        // the cursor-following mover ends with its right axis pointing up.
        Input.mousePosition = new Vector3(Screen.width * 0.5f, Screen.height, 0f);
        Engine.Run(0.1f, 0.02f);
        Near(Vector3.left, away.transform.forward);
        Near(Vector3.right, facing.transform.forward);
        Near(Vector3.up, pointer.transform.right);
        // RotateAfterKeyClick holds it at its start orientation until the mouse button is pressed;
        // a single frame with Mouse0 down then brings its right axis up.
        Near(Vector3.right, clicker.transform.right);
        Input.Press(KeyCode.Mouse0);
        Engine.Frame(0.02f);
        Near(Vector3.up, clicker.transform.right);
    }

    [Fact]
    public void Movement_RotationByKeys()
    {
        // Without RotateImmediately, D turns LeftRight around y and UpDown around x at 90 degrees
        // per second. With it, the turn is a mirror on scale: x for LeftRight, y for UpDown.
        EssKIT_Movement yaw = Turner(Dir.LeftRight, false), pitch = Turner(Dir.UpDown, false), flip = Turner(Dir.LeftRight, true), tilt = Turner(Dir.UpDown, true);
        Hold(0.5f, KeyCode.D);
        Turned(new Vector3(0f, 45f, 0f), yaw.transform);
        Turned(new Vector3(45f, 0f, 0f), pitch.transform);
        Turned(Vector3.zero, flip.transform);
        Assert.Equal(-1f, flip.transform.localScale.x);
        Assert.Equal(-1f, tilt.transform.localScale.y);
        // A held for the same time undoes the turns exactly and sets the flipped scales back to
        // +1.
        Hold(0.5f, KeyCode.A);
        Turned(Vector3.zero, yaw.transform);
        Turned(Vector3.zero, pitch.transform);
        Assert.Equal(1f, flip.transform.localScale.x);
        Assert.Equal(1f, tilt.transform.localScale.y);
    }

    [Fact]
    public void Movement_KeysFromOptionsRegistry()
    {
        // Saved as EssKIT_Options writes it ("Name=Key," per binding), Right and Left rebound to the arrows.
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Forward=w,Right=right,Back=s,Left=left,Jump=space,MouseHold=mouse 1,");
        // The walker and both turners read their bindings from the saved string, so the right
        // arrow now does what D did by default.
        EssKIT_Movement walker = Mover(MT.DefaultTransform, (go, m) => m.InputKeyboard.LoadInputFromOptionsRegistry = true);
        EssKIT_Movement yaw = Turner(Dir.LeftRight, false, true), pitch = Turner(Dir.UpDown, false, true);
        Hold(0.5f, KeyCode.RightArrow);
        // 0.5 s at speed 5 along +x gives 2.5.
        Near(new Vector3(2.5f, 0f, 0f), walker.transform.position);
        Turned(new Vector3(0f, 45f, 0f), yaw.transform);
        Turned(new Vector3(45f, 0f, 0f), pitch.transform);
        Hold(0.5f, KeyCode.LeftArrow);
        Near(Vector3.zero, walker.transform.position);
        Turned(Vector3.zero, yaw.transform);
        Turned(Vector3.zero, pitch.transform);
        // Once Right is bound to the right arrow, D moves and turns nothing.
        Hold(0.5f, KeyCode.D);
        Near(Vector3.zero, walker.transform.position);
        Turned(Vector3.zero, yaw.transform);
        // The rotate key too: the right mouse button turns it away from the target only while held.
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(10f, 0f, 0f);
        EssKIT_Movement aim = Mover(MT.None, (go, m) =>
        {
            m.RotationManager.RotationType = RT.TargetObject;
            m.RotationManager.Target = target;
            // Both flags are set in one chained assignment. With the registry, the rotate key
            // comes from the MouseHold binding (mouse 1), not a fixed button.
            m.RotationManager.RotateAfterKeyClick = m.RotationManager.KeyFromOptionsRegistry = true;
            m.RotationManager.RotationSpeed = 100f;
        });
        // While mouse 1 is held it turns to face away from the target at +x, so forward becomes
        // −x.
        Hold(0.1f, KeyCode.Mouse1);
        Near(Vector3.left, aim.transform.forward);
        target.position = new Vector3(0f, 0f, 10f);
        // With the button released, moving the target does not turn it, so forward stays −x.
        Engine.Run(0.1f, 0.02f);
        Near(Vector3.left, aim.transform.forward);
    }

    [Fact]
    public void Movement_GroundedControllerJumpsAndLands()
    {
        GameObject floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        // The floor's top face lies at y = 0 (centre −0.5, height 1), and the controller rests at
        // y = 1 on it.
        floor.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
        int jumps = 0, falls = 0;
        EssKIT_Movement m = Mover(MT.CharacterController, (go, mv) =>
        {
            go.AddComponent<CharacterController>();
            go.transform.position = Vector3.up;
            mv.EventsSystems.Event_OnJump.AddListener(() => jumps++);
            mv.EventsSystems.Event_OnStartFalling.AddListener(() => falls++);
        });
        // Standing still for 0.2 s shows it is grounded: no sinking, no falling event.
        Engine.Run(0.2f, 0.02f);
        Near(Vector3.up, m.transform.position);
        // Jump force 8 against gravity 20: the top, 1.6 up, comes after 0.4 s.
        Hold(0.02f, KeyCode.Space);
        Engine.Run(0.3f, 0.02f);
        // At 0.32 s after the jump the height is 8 × 0.32 − 10 × 0.32² ≈ 1.54, so y ≈ 2.54, which
        // clears 2.4 while still rising and before any fall event.
        Assert.True(m.transform.position.y > 2.4f);
        Assert.Equal((1, 0), (jumps, falls));
        // Past the top the falling event fires once, and the second follow-up second brings it
        // back to rest at y = 1.
        Engine.Run(1f, 0.02f);
        Assert.Equal((1, 1), (jumps, falls));
        Near(Vector3.up, m.transform.position);
    }

    [Fact]
    public void Movement_JumpOnAndSetNullParent()
    {
        Transform holder = new GameObject("Holder").transform;
        holder.position = new Vector3(0f, 3f, 0f);
        EssKIT_Movement m = Mover(MT.RigidbodyController, (go, mv) =>
        {
            go.AddComponent<Rigidbody>().useGravity = false;
            // It starts under a parent 3 units up; the SetNullParent check at the end needs that
            // offset.
            go.transform.parent = holder;
        });
        GameObject jump = new GameObject("Jump");
        // The sound source is on a child named "Jump" under the mover; JumpOn plays it and sets
        // its pitch from the argument.
        jump.transform.parent = m.transform;
        AudioSource sfx = jump.AddComponent<AudioSource>();
        sfx.clip = AudioClip.Create("jump", 44100, 1, 44100, false);
        m.JumpOn(2f);
        // One frame lets the physics step apply the force and the audio start.
        Engine.Frame(0.02f);
        Assert.True(sfx.isPlaying);
        Assert.Equal(0.6f, sfx.pitch, 4);
        // 3 * 2 newtons on a 1 kg body over one fixed step.
        Near(new Vector3(0f, 0.12f, 0f), m.GetComponent<Rigidbody>().velocity);
        Vector3 before = m.transform.position;
        m.SetNullParent();
        Assert.Null(m.transform.parent);
        // Detaching keeps the world position, so the object does not snap down by the parent's 3
        // units.
        Near(before, m.transform.position);
    }
}
