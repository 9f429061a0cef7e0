/*
 * Checks the mesh tracker's fluid blobs and track presses by building primitives, running frames
 * at 0.02 s and comparing positions, scales and mesh vertices with values worked out by hand.
 * Fluid builds a sphere blob that has its own collider, and Clones finds every fluid component
 * except the template, so spawn tests read the copies a template made. The blob numbers follow a
 * per-frame model: speed drops by drag·dt, position moves by speed·dt, and scale moves toward its
 * end value by a factor of 1 − drag·dt. Track tests check which vertices sink, how far, and that
 * shared meshes stay unchanged.
 */
using System.Linq;
using MeshTracker;
using UnityEngine;
using Xunit;

public class MeshTrackerTests : EngineTest
{
    const float Dt = 0.02f;

    /// <summary>
    /// Runs n frames of Dt; 25 frames are 0.5 s.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            Engine.Frame(Dt);
        }
    }

    static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tol, "expected " + expected + " got " + actual);
    }

    // A sphere blob as a user makes one; its own collider is in the way of its track.
    static MeshTracker_FluidEffect Fluid(Vector3 at, Quaternion rot, bool startOnStart = true)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        go.transform.position = at;
        go.transform.rotation = rot;
        MeshTracker_FluidEffect fluid = go.AddComponent<MeshTracker_FluidEffect>();
        // With this off, a template stays where it was placed and only its clones move.
        fluid.StartFluidOnStart = startOnStart;
        return fluid;
    }

    static MeshTracker_FluidEffect[] Clones(MeshTracker_FluidEffect template)
    {
        // FindObjectsOfType returns only live objects, so blobs destroyed at the end of their
        // lifetime drop out of the result.
        return Object.FindObjectsOfType(typeof(MeshTracker_FluidEffect)).Cast<MeshTracker_FluidEffect>().Where(f => f != template).ToArray();
    }

    [Fact]
    public void Fluid_MovesSlowsShrinksAndDies()
    {
        MeshTracker_FluidEffect fluid = Fluid(Vector3.zero, Quaternion.Euler(0f, 90f, 0f));
        // With a 1 s lifetime the blob is alive after 45 frames (0.9 s) and gone after 55 (1.1 s).
        fluid.FluidLifeTime = 1f;
        MeshTracker_FluidEffect kept = Fluid(Vector3.up * 5f, Quaternion.identity);
        // Speed 1 with drag 4 loses 0.08 per frame and is spent after 13 steps: 0.02·(13 −
        // 0.08·78) ≈ 0.135 along z.
        kept.FluidSpeed = 1f;
        kept.FluidDrag = 4f;
        // Kept alive past its lifetime, so it can still be checked after 55 frames.
        kept.DestroyFluidOnLifeTimeEnd = false;
        Frames(25);
        // n steps of 12 slowing by 2 per second: 12 n dt - 2 dt^2 n(n-1)/2.
        Near(new Vector3(12f * 25 * Dt - Dt * Dt * 25 * 24, 0f, 0f), fluid.transform.position, 0.01f);
        // The position check works out as 6 − 0.0004·600 = 5.76 along x for yaw 90; the scale
        // falls by 0.96 each frame, so 0.96^25 ≈ 0.36.
        Assert.Equal((float)System.Math.Pow(1f - 2f * Dt, 25), fluid.transform.localScale.x, 3);
        Frames(20);
        Assert.True(fluid);
        Frames(10);
        Assert.False(fluid);
        // The speed ran out first (1 slowing by 4 per second): it stopped and stays.
        Near(new Vector3(0f, 5f, 0.13f), kept.transform.position, 0.02f);
        Assert.True(kept);
    }

    [Fact]
    public void Fluid_BlobFanAndSideOffsets()
    {
        MeshTracker_FluidEffect template = Fluid(Vector3.zero, Quaternion.identity, false);
        Transform sender = new GameObject("Sender").transform;
        sender.position = new Vector3(1f, 2f, 3f);
        sender.rotation = Quaternion.Euler(0f, 30f, 0f);
        // Three blobs fan out 120 degrees apart from world heading 0, ignoring the sender's yaw of
        // 30; the side offsets use that yaw: 30 + 90 = 120 and 30 − 90 = -60.
        template.PUBLIC_BlobEffect_Count(3);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(sender);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_RightOffset(sender);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_LeftOffset(sender);
        MeshTracker_FluidEffect[] clones = Clones(template);
        float[] headings = { 0f, 120f, 240f, 120f, -60f };
        Assert.Equal(headings.Length, clones.Length);
        Frames(10);
        for (int i = 0; i < clones.Length; i++)
        {
            // Clones are hidden in the hierarchy, and in 10 frames each has moved more than 1 unit
            // from the sender along its heading.
            Assert.Equal(HideFlags.HideInHierarchy, clones[i].gameObject.hideFlags);
            Vector3 moved = clones[i].transform.position - sender.position;
            Assert.True(moved.magnitude > 1f);
            Near(Quaternion.Euler(0f, headings[i], 0f) * Vector3.forward, moved.normalized);
        }
        Assert.Equal(Vector3.zero, template.transform.position);
    }

    [Fact]
    public void Fluid_InstantiateWithParametersSetsTheClone()
    {
        MeshTracker_FluidEffect template = Fluid(Vector3.zero, Quaternion.identity, false);
        // Speed 5 with drag 0 for 50 frames is 1 s, so the clone heading yaw -90 ends 5 units
        // along −x from (0, 3, 0); it starts at scale 2.
        template.PUBLIC_InstantiateFluidAndSimulateFluid(new Vector3(0f, 3f, 0f), Quaternion.Euler(0f, -90f, 0f), 5f, 0f, 2f, 2f);
        MeshTracker_FluidEffect clone = Clones(template).Single();
        Assert.Equal(Vector3.one * 2f, clone.transform.localScale);
        Frames(50);
        Near(new Vector3(-5f, 3f, 0f), clone.transform.position, 0.01f);
        // The template keeps its own speed of 12 and scale of 1.
        Assert.Equal(12f, template.FluidSpeed);
        Assert.Equal(Vector3.one, template.transform.localScale);
    }

    [Fact]
    public void Fluid_ClonesOfStartOnStartTemplateRunOneSimulationEach()
    {
        // The template placed directly starts itself; each clone runs only the spawner's simulation.
        MeshTracker_FluidEffect template = Fluid(Vector3.up * 9f, Quaternion.identity);
        Transform sender = new GameObject("Sender").transform;
        template.PUBLIC_BlobEffect_Count(1);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(sender);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_RightOffset(sender);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_LeftOffset(sender);
        // Speed 5 with drag 0 for 0.5 s moves this clone 2.5 along −z.
        template.PUBLIC_InstantiateFluidAndSimulateFluid(Vector3.zero, Quaternion.Euler(0f, 180f, 0f), 5f, 0f, 1f, 1f);
        Frames(25);
        // 6 − 0.24 = 5.76, shared by the blob along +z and, with an unturned sender, by the side
        // offsets along +x and −x.
        float d = 12f * 25 * Dt - Dt * Dt * 25 * 24;
        Vector3[] ends = { new Vector3(0f, 0f, d), new Vector3(d, 0f, 0f), new Vector3(-d, 0f, 0f), new Vector3(0f, 0f, -2.5f) };
        MeshTracker_FluidEffect[] clones = Clones(template);
        Assert.Equal(ends.Length, clones.Length);
        for (int i = 0; i < ends.Length; i++)
        {
            Near(ends[i], clones[i].transform.position, 0.01f);
        }
        // The template covers the same d from its own start at y 9.
        Near(new Vector3(0f, 9f, d), template.transform.position, 0.01f);
    }

    [Fact]
    public void Fluid_CursorSenderStartsHalfUpFromTrackHit()
    {
        // A 4×1×4 cube under the cursor at y 1.2; one frame gives a hit on its top face at y 0.5.
        GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Cube);
        floor.AddComponent<MeshTracker_Object>();
        floor.transform.localScale = new Vector3(4f, 1f, 4f);
        MeshTracker_Track cursor = new GameObject("Cursor").AddComponent<MeshTracker_Track>();
        cursor.transform.position = new Vector3(1f, 1.2f, 0.5f);
        Frames(1);
        Near(new Vector3(1f, 0.5f, 0.5f), cursor.mmt_HitLocationHistory);
        MeshTracker_FluidEffect template = Fluid(Vector3.up * 9f, Quaternion.identity, false);
        template.FluidSpeed = 0.001f;
        // This right offset comes before CursorIsSender, so it starts at the cursor itself.
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_RightOffset(cursor.transform);
        // From here the right, left and blob spawns start 0.5 above the hit, at y 1.
        template.PUBLIC_CursorIsSender(true);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_RightOffset(cursor.transform);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_LeftOffset(cursor.transform);
        template.PUBLIC_BlobEffect_Count(1);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(cursor.transform);
        // The sender has no track, so this blob starts at the sender's own position, the origin.
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(new GameObject("NoTrack").transform);
        Vector3[] starts = Clones(template).Select(c => c.transform.position).ToArray();
        // Not the cursor as sender, or a sender without a track: the sender's own position.
        Near(cursor.transform.position, starts[0], 0.01f);
        Near(Vector3.zero, starts[4], 0.01f);
        Assert.All(starts.Skip(1).Take(3), p => Near(new Vector3(1f, 1f, 0.5f), p, 0.01f));
    }

    [Fact]
    public void Fluid_SimulateWithArgumentsStartsFromThem()
    {
        MeshTracker_FluidEffect placed = Fluid(Vector3.zero, Quaternion.identity, false);
        MeshTracker_FluidEffect tuned = Fluid(Vector3.zero, Quaternion.identity, false);
        Frames(1);
        // placed: default speed 12 and drag 2 over 50 steps give x = 12 − 0.0004·2450 = 11.02 at
        // height 4.
        placed.PUBLIC_SimulateFluid(new Vector3(0f, 4f, 0f), Quaternion.Euler(0f, 90f, 0f));
        // tuned: speed 3 and drag 0.5 heading −z give 3 − 0.245 = 2.755; the scale starts at 0.5
        // and closes on 2 by a factor of 0.99 each frame, about 1.09 at the end.
        tuned.PUBLIC_SimulateFluid(new Vector3(0f, -4f, 0f), Quaternion.Euler(0f, 180f, 0f), 3f, 0.5f, 0.5f, 2f);
        Frames(49);
        Near(new Vector3(12f * 50 * Dt - Dt * Dt * 50 * 49, 4f, 0f), placed.transform.position, 0.01f);
        Near(new Vector3(0f, -4f, -(3f * 50 * Dt - 0.5f * Dt * Dt * 50 * 49 / 2)), tuned.transform.position, 0.01f);
        Assert.Equal(2f - 1.5f * (float)System.Math.Pow(1f - 0.5f * Dt, 50), tuned.transform.localScale.x, 3);
    }

    [Fact]
    public void Track_PressesMeshWithinSizeAndDepth()
    {
        // The pressed body is a clone of an inactive template, as a prefab: their mesh is shared.
        GameObject template = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        template.AddComponent<MeshTracker_Object>();
        template.SetActive(false);
        Mesh shared = template.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] before = shared.vertices;
        GameObject body = Object.Instantiate(template);
        body.SetActive(true);
        MeshTracker_Track track = new GameObject("Track").AddComponent<MeshTracker_Track>();
        track.transform.position = new Vector3(0f, 1f, 0f);
        // Only vertices within 0.3 of the hit may be pressed.
        track.TrackLayer[0].mmt_Size = 0.3f;
        // Its own collider in the way is passed over.
        GameObject own = GameObject.CreatePrimitive(PrimitiveType.Cube);
        own.transform.SetParent(track.transform, false);
        own.transform.localPosition = new Vector3(0f, -0.2f, 0f);
        own.transform.localScale = Vector3.one * 0.1f;
        // The track at y 1 finds the unit sphere's top at y 0.5, passing over its child cube at y
        // 0.8.
        Frames(30);
        Near(new Vector3(0f, 0.5f, 0f), track.mmt_HitLocationHistory);
        Mesh pressed = body.GetComponent<MeshFilter>().sharedMesh;
        // The body gets its own mesh, and the template's shared vertices stay as they were.
        Assert.NotSame(shared, pressed);
        Assert.Equal(before, shared.vertices);
        Vector3[] after = pressed.vertices;
        Vector3 hit = track.mmt_HitLocationHistory;
        // Every original position outside the size still appears in the result.
        Assert.All(before.Where(p => Vector3.Distance(p, hit) >= 0.3f), p => Assert.Contains(p, after));
        // Within the size: along the cast only, the most at the centre, never past the depth.
        float[] sinks = Enumerable.Range(0, before.Length).Where(i => Vector3.Distance(before[i], hit) < 0.3f)
            .OrderBy(i => Vector3.Distance(before[i], hit)).Select(i => before[i].y - after[i].y).ToArray();
        // The nearest vertex, the pole under the hit, sinks the full 0.1; the farthest one inside
        // sinks less than 0.03, and no sink grows with distance.
        Assert.Equal(0.1f, sinks[0], 4);
        Assert.True(sinks[sinks.Length - 1] < 0.03f);
        for (int i = 1; i < sinks.Length; i++)
        {
            Assert.InRange(sinks[i], 0f, sinks[i - 1] + 1e-5f);
        }
        // x and z never change, and the lower half (y ≤ 0) is untouched.
        Assert.Equal(before.Select(p => new Vector2(p.x, p.z)), after.Select(p => new Vector2(p.x, p.z)));
        Assert.Equal(before.Where(p => p.y <= 0f), after.Where(p => p.y <= 0f));
    }

    [Fact]
    public void Track_FluidBlobsPressNarrowingTrailsFromCursorHit()
    {
        GameObject floor = GameObject.CreatePrimitive(PrimitiveType.Plane);
        floor.AddComponent<MeshTracker_Object>();
        // A 10×10 local plane scaled by 0.3 is 3×3 in the world, so 1 local unit is 0.3.
        floor.transform.localScale = new Vector3(0.3f, 1f, 0.3f);
        MeshTracker_Track cursor = new GameObject("Cursor").AddComponent<MeshTracker_Track>();
        // A cursor at x 0.3 hits the plane at (0.3, 0, 0), which is local x 1.
        cursor.transform.position = new Vector3(0.3f, 0.5f, 0f);
        MeshTracker_FluidEffect template = Fluid(Vector3.up * 9f, Quaternion.identity, false);
        template.GetComponent<MeshTracker_Track>().TrackLayer[0].mmt_Size = 1f;
        template.FluidSpeed = 2f;
        template.FluidDrag = 2f;
        template.PUBLIC_CursorIsSender(true);
        // Four blobs at speed 2 and drag 2 run out of speed after 50 frames, having covered 2 −
        // 0.98 = 1.02 in the world, about 3.4 local units.
        template.PUBLIC_BlobEffect_Count(4);
        // One frame first gives the cursor a hit before the spawn.
        Frames(1);
        Near(new Vector3(0.3f, 0f, 0f), cursor.mmt_HitLocationHistory);
        template.PUBLIC_InstantiateFluidAndSimulateFluid_Effect_Blob(cursor.transform);
        Frames(60);
        // After 60 frames every blob is gone.
        Assert.Empty(Clones(template));
        Vector3[] v = floor.GetComponent<MeshFilter>().sharedMesh.vertices;
        // Local grid step 1 is 0.3 in the world: the blobs ran a unit, from x 1 along +-x and +-z.
        float Sink(float x, float z) => 0f - v.Single(p => Mathf.Abs(p.x - x) < 1e-3f && Mathf.Abs(p.z - z) < 1e-3f).y;
        // Points 1 and 3 local units from the start along each of the four lines sink between 0.09
        // and 0.1.
        Assert.All(new[] { Sink(2f, 0f), Sink(4f, 0f), Sink(-2f, 0f), Sink(1f, 3f), Sink(1f, -3f) }, s => Assert.InRange(s, 0.09f, 0.1f));
        // Beside a line the dent fades out as the blob shrinks; nothing past the blob's end.
        Assert.True(Sink(2f, 1f) > Sink(3f, 1f) && Sink(3f, 1f) > Sink(4f, 1f));
        // Local x 5 is 1.2 from the start in the world, beyond the 1.02 run.
        Assert.Equal(0f, Sink(5f, 0f));
    }

    [Fact]
    public void Track_GameHoleDentsShipUntilTrackRemoved()
    {
        // Builds a full game scene; 1.2 s at 60 frames per second brings a ship whose holes carry
        // tracks.
        GameScene scene = GameScene.Build();
        scene.Game.STARTFINALGAME();
        Engine.Run(1.2f, 1f / 60);
        Transform ship = scene.ShipsRoot.GetChild(0);
        Mesh mesh = ship.GetComponent<MeshFilter>().sharedMesh;
        // The ship's name starts with its prefab's name, which picks the prefab holding the
        // original vertices; Single needs exactly one match.
        GameObject prefab = scene.Game.BodyPrefabs.Single(b => ship.name.StartsWith(b.name));
        Vector3[] original = prefab.GetComponent<MeshFilter>().sharedMesh.vertices;
        Transform[] holes = ship.GetComponentsInChildren<MeshTracker_Track>().Select(t => t.transform).ToArray();
        Assert.NotEmpty(holes);
        // The ship already has its own mesh, separate from the prefab's.
        Assert.NotSame(prefab.GetComponent<MeshFilter>().sharedMesh, mesh);
        // After another 0.5 s the holes' tracks are gone and some vertices have moved.
        Engine.Run(0.5f, 1f / 60);
        Assert.Empty(ship.GetComponentsInChildren<MeshTracker_Track>());
        Vector3[] dented = mesh.vertices;
        int moved = Enumerable.Range(0, original.Length).Count(i => original[i] != dented[i]);
        Assert.True(moved > 0);
        // Only the surface under a hole moved, within the hole's size (0.03).
        for (int i = 0; i < original.Length; i++)
        {
            if (original[i] != dented[i])
            {
                // TransformPoint takes the original vertex into world space so it can be compared
                // with the hole positions.
                Assert.Contains(holes, h => Vector3.Distance(ship.TransformPoint(original[i]), h.position) < 0.03f);
            }
        }
        // Holes moved to fresh spots of the surface press nothing any more.
        foreach (Transform h in holes)
        {
            // Each hole swings 40 degrees about the ship's vertical axis through its centre and
            // then faces the ship, over surface that hasn't been pressed.
            h.position = ship.position + Quaternion.Euler(0f, 40f, 0f) * (h.position - ship.position);
            h.LookAt(ship.position);
        }
        Engine.Run(0.2f, 1f / 60);
        // 0.2 s later the vertices are unchanged.
        Assert.Equal(dented, mesh.vertices);
    }
}
