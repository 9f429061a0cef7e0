/*
 * Drives the kit's components through the test engine frame by frame and checks what they visibly
 * do: health events, camera shake, raycast lines, the camera rig in first-person, third-person and
 * orbital modes, and the mesh editor's point handles. Each test builds its own scene objects and
 * sets public fields. It then advances time with Engine.Frame or Engine.Run at a 0.02 s step and
 * feeds input through Input.SetAxis, Press and Release. The camera helpers set fields while the
 * object is inactive, so the component starts with them in place.
 */
using System;
using System.Linq;
using Essential_Kit;
using UnityEngine;
using Xunit;

public class KitTests : EngineTest
{
    /// <summary>
    /// Fixed frame step in seconds; Engine.Run(t, Dt) covers t / Dt frames, so 0.1 s is 5 frames
    /// and 3 s is 150.
    /// </summary>
    const float Dt = 0.02f;

    /// <summary>
    /// Passes when the two points are closer than tol in world units; the message prints both so a
    /// failure shows the miss.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tol, "expected " + expected + " got " + actual);
    }

    /// <summary>
    /// Compares world rotation by angle in degrees, so equal rotations written with different Euler
    /// angles still pass.
    /// </summary>
    static void Turned(Quaternion expected, Transform t, float tol = 0.05f)
    {
        Assert.True(Quaternion.Angle(expected, t.rotation) < tol, "expected " + expected.eulerAngles + " got " + t.eulerAngles);
    }

    /// <summary>
    /// Holds the axis at value for the given number of frames, then sets it back to zero so the
    /// following frames run without that input.
    /// </summary>
    static void Axis(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(Dt);
        }
        Input.SetAxis(axis, 0f);
    }

    // The fields are set before Awake, as the inspector does.
    static EssKIT_Camera KitCam(Action<EssKIT_Camera> set)
    {
        GameObject go = new GameObject("Main Camera");
        go.SetActive(false);
        // The MainCamera tag lets Camera.main find this camera, which the first-person zoom test
        // reads.
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        EssKIT_Camera cam = go.AddComponent<EssKIT_Camera>();
        set(cam);
        go.SetActive(true);
        return cam;
    }

    static void Orbital(EssKIT_Camera c, Transform target)
    {
        // Orbital mode with both smoothings off, so the tests can check the camera's place right
        // after a single frame of input.
        c.CameraType = EssKIT_Camera._CameraType.Orbital;
        c.target = target;
        c.SmoothMovement = false;
        c.SmoothRotation = false;
    }

    static GameObject Marker()
    {
        // A UI marker that the camera moves as it zooms; the zoom tests read its localPosition.
        GameObject marker = new GameObject("ZoomMarker", typeof(RectTransform));
        ((RectTransform)marker.transform).sizeDelta = new Vector2(40f, 10f);
        return marker;
    }

    [Fact]
    public void Health_EventFiresAtOrBelowThreshold()
    {
        AddEssential_Health health = new GameObject("Player").AddComponent<AddEssential_Health>();
        int fired = 0;
        health.MinimumHealthToExecuteEvent = 20f;
        // Off, so only the take and refill calls test the threshold, not the frame loop.
        health.CheckHealthEveryFrame = false;
        health.ExecuteEvent.AddListener(() => fired++);
        // Taking 70 then 10 fires the event only after the second hit; refilling to 50 sets Health
        // to 50 and fires nothing more.
        health.PUBLIC_TakeHealth(70f);
        Assert.Equal(0, fired);
        health.PUBLIC_TakeHealth(10f);
        Assert.Equal(1, fired);
        health.PUBLIC_RefillHealth(50f);
        Assert.Equal(50f, health.Health);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void Health_EveryFrameCheckFiresEachFrameAtThreshold()
    {
        AddEssential_Health health = new GameObject("Player").AddComponent<AddEssential_Health>();
        int fired = 0;
        health.MinimumHealthToExecuteEvent = 20f;
        health.ExecuteEvent.AddListener(() => fired++);
        // 0.1 s at Dt is 5 frames; with Health at its start value nothing fires.
        Engine.Run(0.1f, Dt);
        Assert.Equal(0, fired);
        health.Health = 20f;
        Engine.Run(0.1f, Dt);
        // Health exactly at the threshold of 20 fires once in each of the 5 frames, so the
        // every-frame check neither fires only once nor needs Health below the threshold.
        Assert.Equal(5, fired);
    }

    [Fact]
    public void CameraShake_LoopStaysNearRestAndTimedShakeStops()
    {
        GameObject cam = new GameObject("Camera");
        cam.transform.localRotation = Quaternion.Euler(20f, 90f, 0f);
        Quaternion rest = cam.transform.localRotation;
        AddEssential_CameraShake shake = cam.AddComponent<AddEssential_CameraShake>();
        // 300 frames are 6 s of looping shake; the largest angle from rest must be at least 2
        // degrees and at most the amount of 10 plus rounding.
        shake.CameraShake_Amount = 10f;
        shake.CameraShake_ShakeAtStart = true;
        float max = 0f;
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame(Dt);
            max = Math.Max(max, Quaternion.Angle(rest, cam.transform.localRotation));
        }
        Assert.InRange(max, 2f, 10.01f);
        Assert.True(shake.CameraShake_Shake);

        shake.CameraShake_Loop = false;
        // A 1 s shake with looping off is still on at 0.9 s and off by 1.1 s; after that the
        // rotation must stay exactly where it stopped.
        shake.PUBLIC_ShakeCamera(1f);
        Engine.Run(0.9f, Dt);
        Assert.True(shake.CameraShake_Shake);
        Engine.Run(0.2f, Dt);
        Assert.False(shake.CameraShake_Shake);
        Quaternion stopped = cam.transform.localRotation;
        Engine.Run(0.5f, Dt);
        Assert.Equal(0f, Quaternion.Angle(stopped, cam.transform.localRotation));
    }

    [Fact]
    public void Raycast_LineRunsToHitInEachDirectionAndMissHides()
    {
        GameObject caster = new GameObject("Caster");
        caster.transform.position = new Vector3(1f, 2f, 3f);
        // Yaw 90 turns the local axes: forward becomes world right, right becomes world back and
        // left becomes world forward, as the cases table lists.
        caster.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        AddEssential_Raycast ray = caster.AddComponent<AddEssential_Raycast>();
        LineRenderer line = new GameObject("Line").AddComponent<LineRenderer>();
        ray.rr_GraphicalLine = line;
        // A unit cube placed 5 units out has its near face 4.5 from the caster, where the line's
        // end must sit.
        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Vector3 o = caster.transform.position;
        var cases = new[]
        {
            (AddEssential_Raycast.rrDirection.Up, Vector3.up), (AddEssential_Raycast.rrDirection.Down, Vector3.down),
            (AddEssential_Raycast.rrDirection.Forward, Vector3.right), (AddEssential_Raycast.rrDirection.Back, Vector3.left),
            (AddEssential_Raycast.rrDirection.Right, Vector3.back), (AddEssential_Raycast.rrDirection.Left, Vector3.forward)
        };
        foreach (var (dir, world) in cases)
        {
            ray.rr_Direction = dir;
            wall.transform.position = o + world * 5f;
            Engine.Frame(Dt);
            Near(o, line.GetPosition(0));
            Near(o + world * 4.5f, line.GetPosition(1));
            Assert.True(line.gameObject.activeSelf);
        }
        // With the wall off the ray misses: the end goes 100 units along the last direction, Left,
        // which is world forward, and the line object is hidden.
        wall.SetActive(false);
        Engine.Frame(Dt);
        Near(o + Vector3.forward * 100f, line.GetPosition(1));
        Assert.False(line.gameObject.activeSelf);
    }

    [Fact]
    public void Raycast_LineKeptOnMissWhenSetAndShownAgainOnHit()
    {
        GameObject caster = GameObject.CreatePrimitive(PrimitiveType.Cube);
        AddEssential_Raycast ray = caster.AddComponent<AddEssential_Raycast>();
        LineRenderer line = new GameObject("Line").AddComponent<LineRenderer>();
        ray.rr_GraphicalLine = line;
        ray.rr_Direction = AddEssential_Raycast.rrDirection.Forward;
        // With deactivation off a miss keeps the line shown; turning it back on hides the line on
        // the next miss.
        ray.rr_DeactivateLineAfterMissHit = false;
        Engine.Frame(Dt);
        Near(Vector3.forward * 100f, line.GetPosition(1));
        Assert.True(line.gameObject.activeSelf);
        ray.rr_DeactivateLineAfterMissHit = true;
        Engine.Frame(Dt);
        Assert.False(line.gameObject.activeSelf);
        // A cube at z 3 has its near face at 2.5; the hit ends the line there and shows it again.
        GameObject.CreatePrimitive(PrimitiveType.Cube).transform.position = new Vector3(0f, 0f, 3f);
        Engine.Frame(Dt);
        Near(new Vector3(0f, 0f, 2.5f), line.GetPosition(1));
        Assert.True(line.gameObject.activeSelf);
    }

    [Fact]
    public void Camera_FirstPersonLooksWithRightButtonAndScrollZooms()
    {
        GameObject marker = Marker();
        EssKIT_Camera kit = KitCam(c => c.zoomPos = marker);
        Engine.Frame(Dt);
        // Mouse X without the right button turns nothing.
        Axis("Mouse X", 1f, 10);
        Turned(Quaternion.identity, kit.transform);
        Input.Press(KeyCode.Mouse1);
        // With Mouse1 held, 10 frames of Mouse X 1 end at yaw 80 once the 3 s settle has passed,
        // which is 8 degrees per frame of input.
        Axis("Mouse X", 1f, 10);
        Input.Release(KeyCode.Mouse1);
        Engine.Run(3f, Dt);
        Turned(Quaternion.Euler(0f, 80f, 0f), kit.transform);
        // One frame of scroll 0.1 narrows the field of view from 60 to 55 once settled.
        Axis("Mouse ScrollWheel", 0.1f, 1);
        Engine.Run(2.5f, Dt);
        Assert.Equal(55f, Camera.main.fieldOfView, 3);
        // The marker heights in these tests fit y = -119 + 4·(60 − fov): 55 gives -99 and 25 gives
        // 21, with x staying -20.
        Near(new Vector3(-20f, -99f, 0f), marker.transform.localPosition);
    }

    [Fact]
    public void Camera_ZoomStaysIn25To60AndResetsRestoreView()
    {
        GameObject marker = Marker();
        EssKIT_Camera kit = KitCam(c => c.zoomPos = marker);
        Camera cam = kit.GetComponent<Camera>();
        Engine.Frame(Dt);
        // Ten frames of scroll 0.1 would go below 25, so the view stops at that lower limit.
        Axis("Mouse ScrollWheel", 0.1f, 10);
        Engine.Run(2.5f, Dt);
        Assert.Equal(25f, cam.fieldOfView, 3);
        Near(new Vector3(-20f, 21f, 0f), marker.transform.localPosition);
        // ResetZoom brings the view back to 60 and the marker to -119; scrolling out from 60
        // doesn't widen the view.
        kit.ResetZoom();
        Engine.Run(2.5f, Dt);
        Assert.Equal(60f, cam.fieldOfView, 3);
        Near(new Vector3(-20f, -119f, 0f), marker.transform.localPosition);
        Axis("Mouse ScrollWheel", -0.1f, 1);
        Engine.Run(2.5f, Dt);
        Assert.Equal(60f, cam.fieldOfView, 3);

        Input.Press(KeyCode.Mouse1);
        // Five frames of Mouse Y 1 with Mouse1 held pitch to -40, the same 8 degrees per frame as
        // yaw; RESET turns back to identity.
        Axis("Mouse Y", 1f, 5);
        Input.Release(KeyCode.Mouse1);
        Engine.Run(3f, Dt);
        Turned(Quaternion.Euler(-40f, 0f, 0f), kit.transform);
        kit.RESET();
        Engine.Run(3f, Dt);
        Turned(Quaternion.identity, kit.transform);
    }

    [Fact]
    public void Camera_ThirdPersonFollowsTargetWithOffset()
    {
        Transform player = new GameObject("Player").transform;
        player.position = new Vector3(3f, 1f, 0f);
        EssKIT_Camera kit = KitCam(c =>
        {
            c.CameraType = EssKIT_Camera._CameraType.ThirdPerson;
            c.TargetIsUsingRigidbody = true;
            c.TargetSource = player;
        });
        kit.transform.position = new Vector3(0f, 2f, -3f);
        // After 3 s the camera sits at the player plus (0, 0, 5), whatever its starting spot, and
        // it sits there again after the player moves by (-6, 0, 4).
        Engine.Run(3f, Dt);
        Near(player.position + new Vector3(0f, 0f, 5f), kit.transform.position, 0.01f);
        player.position += new Vector3(-6f, 0f, 4f);
        Engine.Run(3f, Dt);
        Near(player.position + new Vector3(0f, 0f, 5f), kit.transform.position, 0.01f);
    }

    [Fact]
    public void Camera_OrbitTurnsZoomsAndPullsInBeforeObstacles()
    {
        Transform target = new GameObject("Target").transform;
        EssKIT_Camera kit = KitCam(c => Orbital(c, target));
        // A rigidbody target moves the orbit in FixedUpdate alone: the input counts once.
        EssKIT_Camera body = KitCam(c => { Orbital(c, target); c.TargetIsUsingRigidbody = true; });
        Engine.Frame(Dt);
        // Default orbit distance is 5 behind the target at the origin.
        Near(new Vector3(0f, 0f, -5f), kit.transform.position);
        // One frame of Mouse X 1 yaws the orbit 12 degrees; the rigidbody rig must match after
        // that single frame.
        Axis("Mouse X", 1f, 1);
        Quaternion yaw = Quaternion.Euler(0f, 12f, 0f);
        Near(yaw * new Vector3(0f, 0f, -5f), kit.transform.position);
        Turned(yaw, kit.transform);
        Turned(yaw, body.transform);
        // Scroll 0.1 shortens the distance from 5 to 4.5 on both rigs.
        Axis("Mouse ScrollWheel", 0.1f, 1);
        Near(yaw * new Vector3(0f, 0f, -4.5f), kit.transform.position);
        Near(yaw * new Vector3(0f, 0f, -4.5f), body.transform.position);

        GameObject wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // A unit cube 1.5 out along the orbit line, turned with it, spans 1.0 to 2.0 from the
        // target.
        wall.transform.position = yaw * new Vector3(0f, 0f, -1.5f);
        wall.transform.rotation = yaw;
        // With obstacles ignored the camera stays at 4.5, behind the wall.
        kit.IgnoreObstacles = true;
        Engine.Run(0.2f, Dt);
        Near(yaw * new Vector3(0f, 0f, -4.5f), kit.transform.position);
        // Once obstacles count again, the camera comes in to 1.0, the cube face nearest the
        // target, and keeps its yaw.
        kit.IgnoreObstacles = false;
        Engine.Run(0.2f, Dt);
        Near(yaw * new Vector3(0f, 0f, -1f), kit.transform.position);
        Near(yaw * new Vector3(0f, 0f, -1f), body.transform.position);
        Turned(yaw, kit.transform);
    }

    [Fact]
    public void Camera_OrbitPitchAndDistanceStayWithinLimits()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(1f, 1f, 1f);
        EssKIT_Camera kit = KitCam(c => Orbital(c, target));
        Engine.Frame(Dt);
        // A huge Mouse Y stops the pitch at 80 one way and at -20 the other, with the camera still
        // 5 from the target at (1, 1, 1).
        Axis("Mouse Y", -100f, 1);
        Quaternion up = Quaternion.Euler(80f, 0f, 0f);
        Turned(up, kit.transform);
        Near(target.position + up * new Vector3(0f, 0f, -5f), kit.transform.position);
        Axis("Mouse Y", 100f, 1);
        Quaternion down = Quaternion.Euler(-20f, 0f, 0f);
        Turned(down, kit.transform);
        // Scroll 10 and -10 stop the distance at 0.5 and at 15.
        Axis("Mouse ScrollWheel", 10f, 1);
        Near(target.position + down * new Vector3(0f, 0f, -0.5f), kit.transform.position);
        Axis("Mouse ScrollWheel", -10f, 1);
        Near(target.position + down * new Vector3(0f, 0f, -15f), kit.transform.position);
    }

    [Fact]
    public void Camera_OrbitTurnsOnlyWhileControlKeyHeld()
    {
        // The saved string maps Orbit to left ctrl, and the options rig below names that
        // preference key and the Orbit entry.
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Jump=space,Orbit=left ctrl,");
        Transform target = new GameObject("Target").transform;
        EssKIT_Camera byOptions = KitCam(c =>
        {
            Orbital(c, target);
            c.ControlByKeys = true;
            c.KeyToUseFromOptionsRegistry = true;
            c.KeyRegistryToControl = "GAME.KeyboardSettings=Orbit";
        });
        EssKIT_Camera byKey = KitCam(c =>
        {
            Orbital(c, target);
            c.ControlByKeys = true;
            c.KeyToControl = KeyCode.Mouse2;
        });
        Quaternion yaw = Quaternion.Euler(0f, 12f, 0f);
        Engine.Frame(Dt);
        // With no key held, neither rig turns.
        Axis("Mouse X", 1f, 1);
        Turned(Quaternion.identity, byOptions.transform);
        Turned(Quaternion.identity, byKey.transform);
        // LeftControl turns only the options rig, by 12 degrees; the Mouse2 rig waits for its own
        // key.
        Input.Press(KeyCode.LeftControl);
        Axis("Mouse X", 1f, 1);
        Input.Release(KeyCode.LeftControl);
        Turned(yaw, byOptions.transform);
        Turned(Quaternion.identity, byKey.transform);
        Input.Press(KeyCode.Mouse2);
        Axis("Mouse X", 1f, 1);
        Turned(yaw, byOptions.transform);
        Turned(yaw, byKey.transform);
    }

    /// <summary>
    /// Builds a cube primitive and makes it editable; the MeshCollider, when asked for, is added
    /// before the editor component.
    /// </summary>
    static EssKIT_MeshEditor EditableCube(Vector3 at, bool refreshCollider = true, bool meshCollider = false)
    {
        GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
        cube.transform.position = at;
        if (meshCollider)
        {
            cube.AddComponent<MeshCollider>();
        }
        EssKIT_MeshEditor editor = cube.AddComponent<EssKIT_MeshEditor>();
        editor.me_RefreshMeshCollider = refreshCollider;
        editor.ConvertMeshToEditable();
        return editor;
    }

    static Transform PointAt(EssKIT_MeshEditor editor, Vector3 world)
    {
        // Single throws unless exactly one handle lies within 1e-4 of world, so this also checks
        // that no two handles share a position.
        return editor.pointsRootinternal.transform.Cast<Transform>().Single(p => (p.position - world).magnitude < 1e-4f);
    }

    static int VerticesAt(EssKIT_MeshEditor editor, Vector3 p)
    {
        // p is compared directly with the mesh's stored vertex values.
        return editor.me_TargetMeshToEdit.sharedMesh.vertices.Count(v => (v - p).magnitude < 1e-4f);
    }

    [Fact]
    public void MeshEditor_MovedPointEditsVerticesAndColliderInEditMode()
    {
        // In edit mode a cube's 24 vertices share 8 corner positions, so 8 handles cover all 24
        // entries.
        Application.isPlaying = false;
        EssKIT_MeshEditor editor = EditableCube(new Vector3(2f, 0f, 0f), true, true);
        Assert.Equal(24, editor.internalme_pointsgm.Count);
        Assert.Equal(8, editor.pointsRootinternal.transform.childCount);
        Transform corner = PointAt(editor, new Vector3(2.5f, 0.5f, 0.5f));
        // Each handle's subtree, the handle included, has as many transforms as there are vertices
        // at its position: 3 for a cube corner.
        Assert.Equal(3, corner.GetComponentsInChildren<Transform>(true).Length);
        // Raising the corner by 1 moves all 3 vertices there on the next frame and lifts the
        // MeshCollider's top to 1.5.
        corner.position += Vector3.up;
        Engine.Frame(Dt);
        Assert.Equal(3, VerticesAt(editor, new Vector3(2.5f, 1.5f, 0.5f)));
        Assert.Equal(1.5f, editor.GetComponent<MeshCollider>().bounds.max.y, 3);
        GameObject root = editor.pointsRootinternal;
        // ConvertToStatic destroys the handle root, clears the hide flags and empties the entry
        // list.
        editor.ConvertToStatic();
        Assert.True(root == null);
        Assert.Equal(HideFlags.None, editor.gameObject.hideFlags);
        Assert.Empty(editor.internalme_pointsgm);

        GameObject ball = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        EssKIT_MeshEditor sphere = ball.AddComponent<EssKIT_MeshEditor>();
        sphere.ConvertMeshToEditable();
        // On a sphere, where the number of vertices per position varies, every handle is active
        // and its subtree size matches its vertex count.
        foreach (Transform p in sphere.pointsRootinternal.transform)
        {
            Assert.True(p.gameObject.activeSelf);
            Assert.Equal(VerticesAt(sphere, p.position), p.GetComponentsInChildren<Transform>(true).Length);
        }
    }

    [Fact]
    public void MeshEditor_EditsCopyOnlyWhenConvertedInEditMode()
    {
        GameObject source = GameObject.CreatePrimitive(PrimitiveType.Cube);
        Mesh shared = source.GetComponent<MeshFilter>().sharedMesh;
        // Converted while playing: moving its handle leaves the edited mesh with no vertex at the
        // new spot.
        EssKIT_MeshEditor inPlay = EditableCube(Vector3.zero);
        Application.isPlaying = false;
        EssKIT_MeshEditor noCollider = EditableCube(new Vector3(0f, 0f, 5f), false);
        // Swapping in a primitive's shared mesh and converting again replaces the old handle root
        // and rebuilds 24 entries.
        noCollider.GetComponent<MeshFilter>().sharedMesh = shared;
        GameObject oldRoot = noCollider.pointsRootinternal;
        noCollider.ConvertMeshToEditable(false);
        Assert.True(oldRoot == null);
        Assert.Equal(24, noCollider.internalme_pointsgm.Count);

        PointAt(inPlay, new Vector3(0.5f, 0.5f, 0.5f)).position += Vector3.up;
        PointAt(noCollider, new Vector3(0.5f, 0.5f, 5.5f)).position += Vector3.up;
        Engine.Frame(Dt);
        Assert.Equal(0, VerticesAt(inPlay, new Vector3(0.5f, 1.5f, 0.5f)));
        // Converting in edit mode edits a copy: its vertices move, no MeshCollider is added while
        // refresh is off, and the shared primitive mesh keeps every y below 0.6.
        Assert.Equal(3, VerticesAt(noCollider, new Vector3(0.5f, 1.5f, 5.5f)));
        Assert.Null(noCollider.GetComponent<MeshCollider>());
        Assert.Equal(0, shared.vertices.Count(v => v.y > 0.6f));
    }
}
