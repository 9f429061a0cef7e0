/*
 * Drives the game scene through a fixed-step engine at 60 frames per second and checks music, ship
 * arrival, hole placement, the countdown, scoring and the saved scoreboard. Helpers build the menu
 * scene, seed UnityEngine.Random and press Play, then advance simulated time or fake key presses,
 * button clicks and mouse clicks on holes. Tests must call Menu before Play so the scene exists,
 * and Round waits until holes are placed and the timer runs. Input, Camera.main and PlayerPrefs
 * are shared engine state that the helpers and tests read and write directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Essential_Kit;
using MeshTracker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game as the example builds it; seed 0 brings the cube ship with its parts on and three holes
// all in sight of the camera, seed 1 the sphere ship with no parts on.
public class GameTests : EngineTest
{
    /// <summary>
    /// One 60 Hz frame. Key and Press also spend frames, so their time adds to the durations that
    /// the tests assert.
    /// </summary>
    const float Step = 1f / 60f;

    static void Run(float seconds)
    {
        Engine.Run(seconds, Step);
    }

    /// <summary>
    /// The key is held for one frame and released on the next, so code that looks for a key-down
    /// sees exactly one press; this costs two frames, about 0.033 s.
    /// </summary>
    static void Key(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame(Step);
        Input.Release(key);
        Engine.Frame(Step);
    }

    /// <summary>
    /// Invokes onClick on the named child's Button directly instead of simulating a pointer, then
    /// runs one frame so that anything the click starts gets an update.
    /// </summary>
    static void Press(GameObject screen, string button)
    {
        screen.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        Engine.Frame(Step);
    }

    static GameManaget Menu()
    {
        // The extra frame lets the scene's setup run before any assertion reads it.
        GameManaget game = GameScene.Build().Game;
        Engine.Frame(Step);
        return game;
    }

    static GameManaget Play(GameManaget game, int seed)
    {
        // The seed is set before Play because the draw for body, parts and hole places happens
        // from the click; the same seed repeats the same ship.
        Random.InitState(seed);
        Press(game.MenuGUI, "Play");
        return game;
    }

    // Started, holes placed and the timer running.
    static GameManaget Round(int seed)
    {
        // 2.1 s matches the timeline in Holes_PlacedOnShipSurfaceThenTimerStarts: holes appear
        // between 0.9 and 1.1 s, trackers go by 1.6 s and the timer runs by 2.1 s.
        GameManaget game = Play(Menu(), seed);
        Run(2.1f);
        return game;
    }

    static Transform Ship(GameManaget game)
    {
        // Returns null when shipsRoot has no children, so tests can check that a ship was removed.
        return game.shipsRoot.childCount > 0 ? game.shipsRoot.GetChild(0) : null;
    }

    static List<Transform> Holes(GameManaget game)
    {
        Transform ship = Ship(game);
        List<Transform> holes = new List<Transform>();
        // The loop tests ship for null first, so with no ship the list comes back empty.
        for (int i = 0; ship != null && i < ship.childCount; i++)
        {
            // Only direct children carrying EssKIT_EventTrigger count as holes; other children
            // such as engines and wings are skipped.
            if (ship.GetChild(i).GetComponent<EssKIT_EventTrigger>() != null)
            {
                holes.Add(ship.GetChild(i));
            }
        }
        return holes;
    }

    static void Click(Transform hole)
    {
        // Puts the mouse on the hole's screen projection, which needs the hole to be in view of
        // the main camera, as it is for seed 0.
        Input.mousePosition = Camera.main.WorldToScreenPoint(hole.position);
        Key(KeyCode.Mouse0);
    }

    static int PartsOn(Transform ship, string part)
    {
        // Counts the active parts among part1 to part3; for "Engines" it checks Engines1, Engines2
        // and Engines3.
        return Enumerable.Range(1, 3).Count(i => ship.Find(part + i).gameObject.activeSelf);
    }

    static void Win(GameManaget game, int times)
    {
        for (int i = 0; i < times; i++)
        {
            game.Win();
            Run(3.1f);
            // After 3.1 s the next ship has arrived and the timer has been reset to 30 minus the
            // level; after the first win the level is 1, so the timer must lie in [28.9, 29].
            Assert.InRange(game.currentTimer, 29.9f - game.currentTimerLevel, 30f - game.currentTimerLevel);
            // Two more seconds let the holes appear and the timer start before the next win.
            Run(2f);
        }
    }

    [Fact]
    public void Music_PlaysClipsInTurnWrapsAndSkipsWithE()
    {
        GameManaget game = Menu();
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        Assert.True(game.OSTAudio.isPlaying);
        // Soundtrack1 ends between 2.8 and 3.1 s into play, and Soundtrack2 between 3.8 and 4.1 s.
        Run(2.8f);
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        Run(0.3f);
        Assert.Equal("Soundtrack2", game.OSTAudio.clip.name);
        Run(3.8f);
        Assert.Equal("Soundtrack2", game.OSTAudio.clip.name);
        Run(0.3f);
        // After the second clip, playback wraps back to the first.
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        Key(KeyCode.E);
        Assert.Equal("Soundtrack2", game.OSTAudio.clip.name);
        Assert.True(game.OSTAudio.isPlaying);
    }

    [Fact]
    public void Music_AfterSkipOneLoopChangesClipOnceAtItsEnd()
    {
        GameManaget game = Menu();
        Run(1f);
        // E skips to Soundtrack2 and starts it from the beginning, so its full length must pass
        // again before the next change.
        Key(KeyCode.E);
        Run(3.8f);
        Assert.Equal("Soundtrack2", game.OSTAudio.clip.name);
        Run(0.3f);
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        // Soundtrack1 is still playing 2.8 s later, so the skip caused only one change at the
        // clip's end and no second jump.
        Run(2.8f);
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        Assert.True(game.OSTAudio.isPlaying);
    }

    [Fact]
    public void Start_ResetsScreensAndBringsShipWithParts()
    {
        GameManaget game = Menu();
        // Every field is dirtied before Play so that the assertions prove Play resets each one.
        game.gameOver = true;
        game.currentTimerLevel = 4;
        game.holesCount = 11;
        game.repairedHoles = 2;
        game.spawnedHoles = 5;
        game.holesInfoStats.text = "2 of 5 issues fixed";
        game.timerInfoStats.text = "3.0";
        game.queueInfoStats.text = "4";
        game.GameOverGUI.SetActive(true);
        Play(game, 0);
        Assert.False(game.gameOver);
        Assert.False(game.gameStarted);
        Assert.Equal(new[] { 0, 3, 0, 0 }, new[] { game.currentTimerLevel, game.holesCount, game.repairedHoles, game.spawnedHoles });
        Assert.Equal(30f, game.currentTimer);
        Assert.Equal(new[] { "", "", "0" }, new[] { game.holesInfoStats.text, game.timerInfoStats.text, game.queueInfoStats.text });
        Assert.True(game.GameGUI.activeSelf);
        Assert.False(game.GameOverGUI.activeSelf);
        Assert.True(game.MenuGUI.GetComponent<Animation>().IsPlaying("GUIMenu_FuckOff"));
        Assert.True(game.ShipAnimator.IsPlaying("ShipComin"));
        Assert.Equal(1, game.shipsRoot.childCount);
        Transform ship = Ship(game);
        Assert.Equal("ShipCube(Clone)", ship.name);
        Assert.Equal(Vector3.zero, ship.localPosition);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, -20f, 10f), ship.localRotation) < 0.01f);
        Assert.Equal(1, PartsOn(ship, "Engines"));
        Assert.Equal(1, PartsOn(ship, "Wings"));
        // The menu stays active until its leaving animation finishes, between 0.9 and 1.1 s after
        // Play.
        Run(0.9f);
        Assert.True(game.MenuGUI.activeSelf);
        Run(0.2f);
        Assert.False(game.MenuGUI.activeSelf);
    }

    [Fact]
    public void Start_OtherDrawBringsOtherBodyWithPartsOff()
    {
        GameManaget game = Play(Menu(), 1);
        Transform ship = Ship(game);
        Assert.Equal("ShipSphere(Clone)", ship.name);
        // Seed 1 draws the sphere body with a different rotation and every part switched off.
        Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 30f, 0f), ship.localRotation) < 0.01f);
        Assert.Equal(0, PartsOn(ship, "Engines"));
        Assert.Equal(0, PartsOn(ship, "Wings"));
    }

    [Fact]
    public void Holes_PlacedOnShipSurfaceThenTimerStarts()
    {
        GameManaget game = Play(Menu(), 2);
        Run(0.9f);
        Assert.Empty(Holes(game));
        Run(0.2f);
        Transform ship = Ship(game);
        List<Transform> holes = Holes(game);
        Assert.Equal(3, holes.Count);
        Assert.Equal(3, game.spawnedHoles);
        Assert.Equal("0 of 3 issues fixed", game.holesInfoStats.text);
        foreach (Transform hole in holes)
        {
            // In the ship's local space the unit cube's faces lie 0.5 from the centre, so the
            // largest absolute coordinate must be 0.5.
            Vector3 local = ship.InverseTransformPoint(hole.position);
            float face = Mathf.Max(Mathf.Abs(local.x), Mathf.Max(Mathf.Abs(local.y), Mathf.Abs(local.z)));
            Assert.True(Mathf.Abs(face - 0.5f) < 0.01f, "off the surface: " + local);
            Assert.True(Vector3.Distance(hole.position, game.shipsRoot.position) <= 0.15f);
            Assert.True(hole.GetComponent<Collider>().enabled);
            Assert.NotNull(hole.GetComponent<MeshTracker_Track>());
        }
        // Both walls are used: holes from the near wall land in front, from the far one behind.
        Assert.Contains(holes, h => h.position.z < 0f);
        Assert.Contains(holes, h => h.position.z > 0f);
        // Trackers stay on until between 1.4 and 1.6 s after Play, then they are removed.
        Run(0.3f);
        Assert.All(holes, h => Assert.NotNull(h.GetComponent<MeshTracker_Track>()));
        Run(0.2f);
        Assert.All(holes, h => Assert.Null(h.GetComponent<MeshTracker_Track>()));
        Assert.False(game.gameStarted);
        Run(0.5f);
        Assert.True(game.gameStarted);
        Assert.Equal("29.9", game.timerInfoStats.text);
    }

    [Fact]
    public void Holes_DiscardedBeyondRangeOrOffFinishSurface()
    {
        GameManaget game = null;
        // Each run resets the engine, then scales and tags every body prefab before Play, so the
        // spawned ship carries those values; it runs 1.1 s, past hole placement.
        void Start(int seed, float scale, string tag)
        {
            Engine.Reset();
            game = Menu();
            foreach (GameObject body in game.BodyPrefabs)
            {
                body.transform.localScale *= scale;
                body.tag = tag;
            }
            Play(game, seed);
            Run(1.1f);
        }
        // Grown by 1.28, the sphere's surface is 0.16 from the root, the cube's faces about 0.13.
        Start(1, 1.28f, "Finish");
        // The sphere's surface at 0.16 is beyond the 0.15 range, so all its holes are discarded
        // along with their trackers, while the cube's faces at about 0.13 keep all three.
        Assert.Equal(0, game.spawnedHoles);
        Assert.Equal("0 of 0 issues fixed", game.holesInfoStats.text);
        Assert.Empty(Object.FindObjectsOfType(typeof(MeshTracker_Track)));
        Start(0, 1.28f, "Finish");
        Assert.Equal(3, game.spawnedHoles);
        Assert.Equal(3, Holes(game).Count);
        // A body not tagged Finish leaves the holes on the walls, out of range.
        Start(0, 1f, "Untagged");
        Assert.Equal(0, game.spawnedHoles);
        Assert.Empty(Object.FindObjectsOfType(typeof(MeshTracker_Track)));
    }

    [Fact]
    public void Fix_ClickedHolesSendShipOffAndBringNext()
    {
        GameManaget game = Round(0);
        Transform ship = Ship(game);
        List<Transform> holes = Holes(game);
        Click(holes[0]);
        Assert.Equal("1 of 3 issues fixed", game.holesInfoStats.text);
        // Unity's == reports a destroyed object as null, which Assert.Null would not see.
        Assert.True(holes[0] == null);
        Click(holes[1]);
        Assert.Equal("2 of 3 issues fixed", game.holesInfoStats.text);
        Click(holes[2]);
        Assert.Equal("Well Done!\nNext ship arriving...", game.holesInfoStats.text);
        Assert.False(game.gameStarted);
        Assert.True(game.ShipAnimator.IsPlaying("ShipLeavin"));
        Assert.Equal("1", game.queueInfoStats.text);
        // The timer text is frozen while the ship leaves.
        string timer = game.timerInfoStats.text;
        Run(2.8f);
        Assert.True(Ship(game) == ship);
        Assert.Equal(timer, game.timerInfoStats.text);
        Run(0.2f);
        // The old ship is destroyed between 2.8 and 3.0 s after the last fix, and the new one
        // starts at 30 - 1 = 29.
        Assert.True(ship == null);
        Assert.NotNull(Ship(game));
        Assert.Equal(29f, game.currentTimer);
        Run(1.1f);
        // Each ship brings two more holes than the last, 3 then 5.
        Assert.Equal(5, game.spawnedHoles);
        Assert.Equal("0 of 5 issues fixed", game.holesInfoStats.text);
    }

    [Fact]
    public void Fix_HolesCapAt15AndHarderFromLevel15()
    {
        GameManaget game = Menu();
        game.HolePrefabs[0].GetComponent<MeshTracker_Track>().TrackLayer.Clear();
        Play(game, 0);
        Run(2.1f);
        AddEssential_CameraShake shake = Camera.main.GetComponent<AddEssential_CameraShake>();
        // Six wins give 3 + 2 * 6 = 15 holes, and eight more leave the count at the cap of 15.
        Win(game, 6);
        Assert.Equal(15, game.holesCount);
        Assert.Equal(15, game.spawnedHoles);
        Win(game, 8);
        Assert.Equal(15, game.holesCount);
        Assert.Equal("14", game.queueInfoStats.text);
        Assert.False(game.harder.activeSelf);
        Assert.Equal(0.235f, shake.CameraShake_Amount);
        // The fifteenth win turns on the harder marker and a stronger, faster camera shake.
        Win(game, 1);
        Assert.Equal("15", game.queueInfoStats.text);
        Assert.True(game.harder.activeSelf);
        Assert.Equal(1f, shake.CameraShake_Amount);
        Assert.Equal(8f, shake.CameraShake_Rate);
        // Level 30 would leave 30 - 30 = 0 seconds, but the timer stays at 10.
        game.currentTimerLevel = 29;
        game.Win();
        Run(3.1f);
        Assert.Equal(10f, game.currentTimer);
    }

    [Fact]
    public void Timer_CountsDownToGameOverWithScores()
    {
        // The scoreboard is stored as name-level pairs, each ended by an underscore.
        PlayerPrefs.SetString("ScoreBoard", "Ann-3_Bob-5_");
        GameManaget game = Menu();
        // Both values are set to 3, so the round starts with 3 seconds on the clock.
        game.startingTimer = game.minimumTime = 3f;
        Play(game, 0);
        Run(2.1f);
        float first = float.Parse(game.timerInfoStats.text);
        Run(1f);
        // The comparison is to one decimal place, since the text shows tenths.
        Assert.Equal(first - 1f, float.Parse(game.timerInfoStats.text), 1);
        Assert.False(game.gameOver);
        Run(2f);
        Assert.True(game.gameOver);
        Assert.Equal("0.0", game.timerInfoStats.text);
        Assert.True(game.ShipAnimator.IsPlaying("ShipLeavin"));
        Assert.True(game.EndSound.isPlaying);
        Assert.Equal("you have fixed <b>0</b> ships!", game.finalStats.text);
        Assert.Equal("Ann fixed 3 ships\nBob fixed 5 ships\n", game.scoreboardContent.text);
        Assert.True(game.GameOverGUI.activeSelf);
        Assert.False(game.GameGUI.activeSelf);
        // The leaving ship is removed within 3.1 s of game over.
        Run(3.1f);
        Assert.Equal(0, game.shipsRoot.childCount);
    }

    [Fact]
    public void Timer_EscapeEndsRoundAtFixedLevel()
    {
        GameManaget game = Round(0);
        Win(game, 1);
        Run(1f);
        Assert.True(game.currentTimer < 29f);
        Key(KeyCode.Escape);
        Assert.True(game.gameOver);
        Assert.Equal("you have fixed <b>1</b> ships!", game.finalStats.text);
        // With no saved scores the listing is empty.
        Assert.Equal("", game.scoreboardContent.text);
        // The last hole fixed after the time is up adds no ship to the score to save.
        game.Win();
        Assert.Equal(1, game.currentTimerLevel);
    }

    [Fact]
    public void Save_StoresNamesAndLevelsListedAtNextGameOver()
    {
        GameManaget game = Round(0);
        Win(game, 1);
        Key(KeyCode.Escape);
        // The underscore shows up as a space in the listing, and Save clears the field.
        game.playerName.text = "Max_Power";
        Press(game.GameOverGUI, "Save");
        Assert.Equal("", game.playerName.text);
        // Saving with an empty field stores the entry under DefaultPlayer.
        Press(game.GameOverGUI, "Save");
        Run(3.1f);
        Press(game.GameOverGUI, "Back");
        Play(game, 0);
        Run(2.1f);
        Key(KeyCode.Escape);
        // Entries are listed in the order they were saved.
        Assert.Equal("Max Power fixed 1 ships\nDefaultPlayer fixed 1 ships\n", game.scoreboardContent.text);
    }

    [Fact]
    public void Save_OnlyLastTenScoresStay()
    {
        GameManaget game = Round(0);
        Key(KeyCode.Escape);
        // Eleven saves push out the oldest entry, leaving P2 to P11, each with level 0.
        for (int i = 1; i <= 11; i++)
        {
            game.playerName.text = "P" + i;
            Press(game.GameOverGUI, "Save");
        }
        string[] kept = PlayerPrefs.GetString("ScoreBoard").Split('_').Where(s => s != "").ToArray();
        Assert.Equal(Enumerable.Range(2, 10).Select(i => "P" + i + "-0"), kept);
    }

    [Fact]
    public void Back_ShowsMenuWithItsBackAnimation()
    {
        GameManaget game = Round(0);
        Key(KeyCode.Escape);
        Run(3.1f);
        // By now the old ship has left, so Back only switches screens.
        Press(game.GameOverGUI, "Back");
        Assert.False(game.GameOverGUI.activeSelf);
        Assert.True(game.MenuGUI.activeSelf);
        Assert.True(game.MenuGUI.GetComponent<Animation>().IsPlaying("GUIMenu_Back"));
        Play(game, 0);
        Assert.False(game.gameOver);
        Assert.Equal(1, game.shipsRoot.childCount);
    }

    [Fact]
    public void Back_RestartWhileShipLeavesKeepsNewShip()
    {
        GameManaget game = Round(0);
        Key(KeyCode.Escape);
        Press(game.GameOverGUI, "Back");
        // Play comes straight after Back while the old ship is still leaving; 3.1 s later only the
        // new ship remains and it still has its three holes.
        Play(game, 0);
        Transform ship = Ship(game);
        Run(3.1f);
        Assert.Equal(1, game.shipsRoot.childCount);
        Assert.True(Ship(game) == ship);
        Assert.Equal(3, Holes(game).Count);
    }

    [Fact]
    public void Keys_SetQualityVolumetricsAndDeletePrefs()
    {
        GameManaget game = Menu();
        Behaviour aura = Camera.main.GetComponent<Aura2API.AuraCamera>();
        PlayerPrefs.SetString("ScoreBoard", "Ann-3_");
        PlayerPrefs.SetString("Other", "x");
        // Alpha2 selects quality level 1 and turns off the volumetric camera effect; Alpha1
        // selects level 0 and turns it back on.
        Key(KeyCode.Alpha2);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(aura.enabled);
        Key(KeyCode.Alpha1);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(aura.enabled);
        // While the name field is focused, R, E and Alpha2 are ignored, so typing a name triggers
        // no shortcut.
        game.playerName.ActivateInputField();
        Key(KeyCode.R);
        Key(KeyCode.E);
        Key(KeyCode.Alpha2);
        Assert.Equal("Ann-3_", PlayerPrefs.GetString("ScoreBoard"));
        Assert.Equal("Soundtrack1", game.OSTAudio.clip.name);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(aura.enabled);
        game.playerName.DeactivateInputField();
        // With the field unfocused, R deletes every stored preference, not only the scoreboard.
        Key(KeyCode.R);
        Assert.Equal("", PlayerPrefs.GetString("ScoreBoard"));
        Assert.Equal("", PlayerPrefs.GetString("Other"));
    }

    [Fact]
    public void Shortcuts_WinLostAndOpenUrl()
    {
        GameManaget game = Menu();
        TextWriter console = System.Console.Out;
        StringWriter captured = new StringWriter();
        // Console output is captured because opening a link in this engine writes an "OpenURL:"
        // line; the finally block restores the console even if the click throws.
        System.Console.SetOut(captured);
        try
        {
            Press(game.MenuGUI, "Website");
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Contains("OpenURL: " + GameScene.WebAddress, captured.ToString());
        Play(game, 0);
        Run(2.1f);
        // Win sends the ship off as if every hole had been fixed.
        game.Win();
        Assert.Equal("1", game.queueInfoStats.text);
        Assert.Equal("Well Done!\nNext ship arriving...", game.holesInfoStats.text);
        Run(5.1f);
        Assert.True(game.gameStarted);
        // Lost ends the round only after a delay of between 0.9 and 1.1 s.
        game.Lost();
        Run(0.9f);
        Assert.False(game.gameOver);
        Run(0.2f);
        Assert.True(game.gameOver);
    }
}
