/*
 * Tests EssKIT_Options by building a menu of UI controls the way a kit user wires it, then
 * checking what it loads from PlayerPrefs, saves back, shows on its key buttons and applies to
 * Screen, QualitySettings and audio. Menu builds everything under an inactive root, runs the
 * caller's setup, activates it and runs one frame so startup loading, list building and resolution
 * filling have happened before any assertion. The menu is inactive again afterwards, so tests that
 * click buttons or press keys reactivate it first. KeyRow, Label and Rebind work on the generated
 * key rows by their Name text, which ties the checks to the displayed labels rather than to child
 * order.
 */
using System.Globalization;
using System.Linq;
using Essential_Kit;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OptionsTests : EngineTest
{
    private static GameObject Ui(string name, Transform parent)
    {
        // A RectTransform is given at creation because the UI components added later need one.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.parent = parent;
        return go;
    }

    private static Dropdown Drop(Transform parent, params string[] items)
    {
        // Each dropdown gets its option texts in order, so a dropdown value is an index into these
        // lists.
        Dropdown d = Ui("Dropdown", parent).AddComponent<Dropdown>();
        foreach (string s in items)
        {
            d.options.Add(new Dropdown.OptionData(s));
        }
        return d;
    }

    // The menu as a kit user wires it: controls, a key list content, a template key button and a "press a key" holder.
    private static EssKIT_Options Menu(System.Action<EssKIT_Options> setup = null)
    {
        GameObject menu = Ui("OptionsMenu", null);
        // Inactive while being wired, so startup code sees every reference already filled in.
        menu.SetActive(false);
        EssKIT_Options o = menu.AddComponent<EssKIT_Options>();
        Transform t = menu.transform;
        var v = o.Options.Video;
        v.OPT_FullScreen = Ui("FullScreen", t).AddComponent<Toggle>();
        v.OPT_Resolution = Drop(t);
        // Six quality entries, matching indices 0–5 used as quality levels below.
        v.OPT_QualitySettings = Drop(t, "Very Low", "Low", "Medium", "High", "Very High", "Ultra");
        v.OPT_Shadows = Ui("Shadows", t).AddComponent<Toggle>();
        v.OPT_Antialiasing = Drop(t, "Off", "2x", "4x", "8x");
        v.OPT_Vsync = Ui("Vsync", t).AddComponent<Toggle>();
        v.OPT_PixelLightCount = Drop(t, "0", "1", "2", "3", "4");
        o.Options.Sounds.OPT_MasterVolume = Ui("Master", t).AddComponent<Slider>();
        o.Options.Sounds.OPT_MusicVolume = Ui("Music", t).AddComponent<Slider>();
        o.Options.Sounds.OPT_SoundVolume = Ui("Sound", t).AddComponent<Slider>();
        Transform panel = Ui("Keyboard", t).transform;
        o.Options.Keyboard.KeysContent = (RectTransform)Ui("Content", panel).transform;
        // The template's Name, Value (a Button with a Text child) and Desc children are the parts
        // looked up by name in each generated row.
        GameObject template = Ui("KeyButton", panel);
        Ui("Name", template.transform).AddComponent<Text>();
        GameObject value = Ui("Value", template.transform);
        value.AddComponent<Button>();
        Ui("Text", value.transform).AddComponent<Text>();
        Ui("Desc", template.transform).AddComponent<Text>();
        o.Options.Keyboard.KeyPrefabButton = template;
        o.Options.Keyboard.CurrentlyChangingKeyHolder = Ui("PressAKey", t);
        // The "press a key" holder starts hidden; it shows only while a rebind waits for a key.
        o.Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);
        setup?.Invoke(o);
        menu.SetActive(true);
        Engine.Frame(0.02f);
        return o;
    }

    private static Transform KeyRow(EssKIT_Options o, string name)
    {
        Transform content = o.Options.Keyboard.KeysContent;
        // Single fails the test unless exactly one live row carries that name. The gameObject
        // check skips rows that still exist but have been destroyed.
        return Enumerable.Range(0, content.childCount).Select(content.GetChild)
            .Single(r => r.gameObject && r.Find("Name").GetComponent<Text>().text == name);
    }

    private static string Label(EssKIT_Options o, string name)
    {
        // The search includes inactive children, so the label is read even when the Text is
        // hidden.
        return KeyRow(o, name).Find("Value").GetComponentInChildren<Text>(true).text;
    }

    // Host click on the key's button, then the given key pressed for one frame.
    private static void Rebind(EssKIT_Options o, string name, KeyCode key)
    {
        // The button's onClick is invoked directly rather than through input, so the click needs
        // no event system.
        KeyRow(o, name).Find("Value").GetComponent<Button>().onClick.Invoke();
        Assert.True(o.Options.Keyboard.CurrentlyChangingKeyHolder.activeSelf);
        Input.Press(key);
        Engine.Frame(0.02f);
        Input.Release(key);
        // The key is released and a further frame runs, so the next rebind starts with no key
        // held.
        Engine.Frame(0.02f);
    }

    [Fact]
    public void Options_RebindByClickIsSavedAndLoaded()
    {
        EssKIT_Options o = Menu();
        Assert.False(o.gameObject.activeSelf);
        // Five default bindings (Forward, Right, Back, Left, Jump) give five rows, and the menu
        // hides itself after its startup frame.
        Assert.Equal(5, o.Options.Keyboard.KeysContent.childCount);
        Assert.Equal("space", Label(o, "Jump"));
        o.gameObject.SetActive(true);
        Rebind(o, "Jump", KeyCode.E);
        Assert.False(o.Options.Keyboard.CurrentlyChangingKeyHolder.activeSelf);
        Assert.Equal("e", Label(o, "Jump"));
        // The new key is both shown on the row and returned by GetKey straight away, before any
        // save.
        Assert.Equal("e", o.Action__OPTIONS_GetKey("Jump"));
        // Saved in a locale with a decimal comma.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo was = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = comma;
        o.Options.Sounds.OPT_MasterVolume.value = 0.5f;
        o.Options.Sounds.OPT_MusicVolume.value = 0.25f;
        o.Action__OPTIONS_Save();

        EssKIT_Options fresh = Menu();
        // The culture is restored only after the fresh menu has loaded, since loading happens
        // inside Menu.
        CultureInfo.CurrentCulture = was;
        // Sound volume was never moved, so it comes back at the slider default of 1.
        Assert.Equal((0.5f, 0.25f, 1f), (fresh.Options.Sounds.OPT_MasterVolume.value, fresh.Options.Sounds.OPT_MusicVolume.value, fresh.Options.Sounds.OPT_SoundVolume.value));
        Assert.Equal("e", fresh.Action__OPTIONS_GetKey("Jump"));
        Assert.Equal("e", Label(fresh, "Jump"));
        Assert.Equal("w", fresh.Action__OPTIONS_GetKey("Forward"));
    }

    [Fact]
    public void Rebind_NamedKeysAndMouseGetFixedLabels()
    {
        EssKIT_Options o = Menu();
        o.gameObject.SetActive(true);
        // A key pressed with no rebind under way changes no binding.
        Input.Press(KeyCode.Q);
        Engine.Frame(0.02f);
        Input.Release(KeyCode.Q);
        Assert.Equal("w", o.Action__OPTIONS_GetKey("Forward"));
        // Each pair is a key and the text stored and shown for it. Return and KeypadEnter both
        // become "return", and the mouse buttons become "mouse 0" to "mouse 2".
        var cases = new (KeyCode, string)[]
        {
            (KeyCode.LeftShift, "left shift"), (KeyCode.RightShift, "right shift"), (KeyCode.LeftControl, "left ctrl"),
            (KeyCode.RightControl, "right ctrl"), (KeyCode.LeftAlt, "left alt"), (KeyCode.RightAlt, "right alt"),
            (KeyCode.Return, "return"), (KeyCode.KeypadEnter, "return"), (KeyCode.Backspace, "backspace"),
            (KeyCode.Space, "space"), (KeyCode.Mouse0, "mouse 0"), (KeyCode.Mouse1, "mouse 1"), (KeyCode.Mouse2, "mouse 2"),
            (KeyCode.F1, "a"), (KeyCode.Alpha7, "7")
        };
        foreach ((KeyCode key, string label) in cases)
        {
            Rebind(o, "Forward", key);
            Assert.Equal(label, o.Action__OPTIONS_GetKey("Forward"));
            Assert.Equal(label, Label(o, "Forward"));
        }
        // Rebinding Forward many times never touches the Right binding.
        Assert.Equal("d", o.Action__OPTIONS_GetKey("Right"));
    }

    [Fact]
    public void Load_PartialSaveStopsAndAwakeSavesComplete()
    {
        // The master slider falls back to this listener volume when the saved sound values are not
        // loaded.
        AudioListener.volume = 0.4f;
        // Only three of the seven video values are saved (fullscreen, resolution index, quality),
        // so the video load stops partway. The saved sound and keyboard strings are then ignored,
        // as the 0.4 and "w" checks show.
        PlayerPrefs.SetString("GAME.VideoSettings", "False,0,3");
        PlayerPrefs.SetString("GAME.SoundSettings", "0.1,0.2,0.3");
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Forward=up,");
        EssKIT_Options o = Menu();
        Assert.False(o.Options.Video.OPT_FullScreen.isOn);
        Assert.Equal(3, o.Options.Video.OPT_QualitySettings.value);
        Assert.True(o.Options.Video.OPT_Vsync.isOn);
        Assert.Equal(2, o.Options.Video.OPT_PixelLightCount.value);
        Assert.Equal(0.4f, o.Options.Sounds.OPT_MasterVolume.value);
        Assert.Equal("w", o.Action__OPTIONS_GetKey("Forward"));
        // At startup the full set is written back in the order fullscreen, resolution, quality,
        // shadows, antialiasing, vsync, pixel lights, with defaults filling the missing four.
        Assert.Equal("False,0,3,True,0,True,2", PlayerPrefs.GetString("GAME.VideoSettings"));
        Assert.Equal("Forward=w,Right=d,Back=s,Left=a,Jump=space,", PlayerPrefs.GetString("GAME.KeyboardSettings"));

        // Keys are matched by position and name; the first unreadable entry ends the load.
        PlayerPrefs.SetString("GAME.VideoSettings", "True,0,1,False,3,False,4");
        PlayerPrefs.SetString("GAME.SoundSettings", "0.1,0.2,0.3");
        // Forward=up sits at Forward's position and is applied. Jump=x sits at Right's position
        // and is not. Nothing after "broken" is read, so Left=j and Jump=k change nothing.
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Forward=up,Jump=x,broken,Left=j,Jump=k,");
        // With RegisterOptionsAfterStart off, startup does not rewrite the save, so the odd
        // keyboard string is still there at the end.
        o = Menu(m => m.Options.RegisterOptionsAfterStart = false);
        Assert.Equal(new[] { 1, 3, 4 }, new[] { o.Options.Video.OPT_QualitySettings.value, o.Options.Video.OPT_Antialiasing.value, o.Options.Video.OPT_PixelLightCount.value });
        Assert.False(o.Options.Video.OPT_Shadows.isOn);
        Assert.Equal(0.3f, o.Options.Sounds.OPT_SoundVolume.value);
        Assert.Equal(new[] { "up", "d", "s", "a", "space" }, o.Options.Keyboard.Keys.Select(k => k.Key));
        Assert.Equal("up", Label(o, "Forward"));
        Assert.Equal("Forward=up,Jump=x,broken,Left=j,Jump=k,", PlayerPrefs.GetString("GAME.KeyboardSettings"));
    }

    [Fact]
    public void RevertAndClear_RestoreDefaultsAndDropSave()
    {
        // These saved values are what revert must override; Forward and Right are rebound away
        // from their defaults.
        PlayerPrefs.SetString("GAME.VideoSettings", "True,0,1,True,0,True,2");
        PlayerPrefs.SetString("GAME.SoundSettings", "1,1,1");
        PlayerPrefs.SetString("GAME.KeyboardSettings", "Forward=up,Right=k,");
        EssKIT_Options o = Menu();
        Assert.Equal("up", o.Action__OPTIONS_GetKey("Forward"));
        o.gameObject.SetActive(true);
        var v = o.Options.Video;
        v.OPT_FullScreen.isOn = false;
        v.OPT_Resolution.value = 2;
        v.OPT_QualitySettings.value = 4;
        v.OPT_Shadows.isOn = false;
        v.OPT_Antialiasing.value = 3;
        v.OPT_Vsync.isOn = false;
        o.Options.Sounds.OPT_MusicVolume.value = 0.2f;
        // Revert puts back the built-in defaults, not the saved values: quality, antialiasing 0,
        // pixel lights 2, all toggles on, volumes 1, and keys w and d.
        o.Action__OPTIONS_RevertToOriginal();
        Engine.Frame(0.02f);
        Assert.True(v.OPT_FullScreen.isOn && v.OPT_Shadows.isOn && v.OPT_Vsync.isOn);
        Assert.Equal(new[] { 0, 0, 0, 2 }, new[] { v.OPT_QualitySettings.value, v.OPT_Antialiasing.value, v.OPT_PixelLightCount.value, v.OPT_Resolution.value });
        Assert.Equal("1920x1080", v.OPT_Resolution.captionText.text);
        Assert.Equal(1f, o.Options.Sounds.OPT_MusicVolume.value);
        Assert.Equal(new[] { "w", "d" }, o.Options.Keyboard.Keys.Take(2).Select(k => k.Key));
        // The rows are rebuilt for the reverted keys, and there are still exactly five.
        Assert.Equal(5, o.Options.Keyboard.KeysContent.childCount);
        Assert.Equal("w", Label(o, "Forward"));

        // Clearing empties all three PlayerPrefs strings but leaves the controls as they are.
        o.Action__OPTIONS_ClearRegister();
        Assert.Equal("", PlayerPrefs.GetString("GAME.VideoSettings") + PlayerPrefs.GetString("GAME.SoundSettings") + PlayerPrefs.GetString("GAME.KeyboardSettings"));
        Assert.True(v.OPT_FullScreen.isOn);
    }

    [Fact]
    public void Init_AppliesEverySettingAndRecognizeReadsItBack()
    {
        AudioSource m = new GameObject("Music").AddComponent<AudioSource>();
        AudioSource s = new GameObject("Sound").AddComponent<AudioSource>();
        EssKIT_Options o = Menu(x =>
        {
            // Music and sound sources are given so Init has something to set their volumes on.
            x.Options.Sounds.OPT_MusicSource = new[] { m };
            x.Options.Sounds.OPT_SoundSource = new[] { s };
        });
        var v = o.Options.Video;
        v.OPT_FullScreen.isOn = false;
        // Index 3 in the resolution list is 1280x1024; Init applies it together with the
        // fullscreen toggle, off here.
        v.OPT_Resolution.value = 3;
        v.OPT_QualitySettings.value = 2;
        v.OPT_Shadows.isOn = false;
        // Antialiasing index 3 is the "8x" entry and applies as 8 samples; pixel light index 3
        // applies as 3 lights.
        v.OPT_Antialiasing.value = 3;
        v.OPT_Vsync.isOn = false;
        v.OPT_PixelLightCount.value = 3;
        o.Options.Sounds.OPT_MasterVolume.value = 0.5f;
        o.Options.Sounds.OPT_MusicVolume.value = 0.3f;
        o.Options.Sounds.OPT_SoundVolume.value = 0.7f;
        o.Action__OPTIONS_Init();
        Assert.Equal((1280, 1024, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal((8, 0, 3), (QualitySettings.antiAliasing, QualitySettings.vSyncCount, QualitySettings.pixelLightCount));
        Assert.Equal((0.5f, 0.3f, 0.7f), (AudioListener.volume, m.volume, s.volume));

        v.OPT_Antialiasing.value = 0;
        v.OPT_QualitySettings.value = 5;
        v.OPT_FullScreen.isOn = true;
        // Reading the live settings back overwrites the edits made since Init: 8 samples gives
        // antialiasing index 3, quality level 2 gives 2, and windowed gives fullscreen off.
        o.Action__OPTIONS_RecognizeCurrentSettings();
        Assert.False(v.OPT_FullScreen.isOn || v.OPT_Shadows.isOn || v.OPT_Vsync.isOn);
        Assert.Equal(new[] { 2, 3, 2 }, new[] { v.OPT_QualitySettings.value, v.OPT_Antialiasing.value, v.OPT_PixelLightCount.value });
        Assert.Equal("1280x1024", v.OPT_Resolution.captionText.text);
        // The music slider ends at 1 here, even though the music source was set to 0.3.
        Assert.Equal(1f, o.Options.Sounds.OPT_MusicVolume.value);

        v.OPT_Shadows.isOn = true;
        v.OPT_Vsync.isOn = true;
        v.OPT_Antialiasing.value = 1;
        o.Action__OPTIONS_Init();
        // Shadows on applies as ShadowQuality.All, index 1 ("2x") as 2 samples, and vsync on as a
        // count of 1.
        Assert.Equal((ShadowQuality.All, 2, 1), (QualitySettings.shadows, QualitySettings.antiAliasing, QualitySettings.vSyncCount));
    }

    [Fact]
    public void ResolutionList_AddsCurrentSizeOnlyWhenUnknown()
    {
        Dropdown known = Menu().Options.Video.OPT_Resolution;
        // With a screen size already in the list, there are 8 entries and index 5, 1920x1080, is
        // selected.
        Assert.Equal(8, known.options.Count);
        Assert.Equal(5, known.value);
        Assert.Equal("1920x1080", known.captionText.text);

        // An unknown size is appended as a ninth entry and selected.
        Screen.SetResolution(1366, 768, true);
        Dropdown custom = Menu().Options.Video.OPT_Resolution;
        Assert.Equal(9, custom.options.Count);
        Assert.Equal("1366x768", custom.options[8].text);
        Assert.Equal(8, custom.value);

        // With InitResolutionOptionsAfterStart off, the resolution dropdown keeps the empty list
        // Drop built.
        Dropdown off = Menu(x => x.Options.InitResolutionOptionsAfterStart = false).Options.Video.OPT_Resolution;
        Assert.Empty(off.options);
    }

    [Fact]
    public void Requests_GetKeyAndCategory()
    {
        // Fire is added before startup in its own Action category, so the category queries can
        // tell it apart from the five Movement keys.
        EssKIT_Options o = Menu(x => x.Options.Keyboard.Keys.Add(new EssKIT_Options.MENU_Options.OPTIONS_Keyboard._Keys { Name = "Fire", Key = "mouse 0", Category = "Action" }));
        Assert.Equal("mouse 0", o.Action__OPTIONS_GetKey("Fire"));
        Assert.Equal("a", o.Action__OPTIONS_GetKey("Crouch"));
        Assert.Equal(new[] { "Fire" }, o.Action__OPTIONS_GetKeysFromCategory("Action", EssKIT_Options.GetKeyCategoryOptions.ReturnJustName));
        // Category results keep list order, so ReturnBoth gives "Name=Key" strings and Back, third
        // in the list, is "Back=s".
        Assert.Equal(new[] { "w", "d", "s", "a", "space" }, o.Action__OPTIONS_GetKeysFromCategory("Movement", EssKIT_Options.GetKeyCategoryOptions.ReturnJustKey));
        string[] both = o.Action__OPTIONS_GetKeysFromCategory("Movement", EssKIT_Options.GetKeyCategoryOptions.ReturnBoth);
        Assert.Equal("Back=s", both[2]);
        Assert.Empty(o.Action__OPTIONS_GetKeysFromCategory("None", EssKIT_Options.GetKeyCategoryOptions.ReturnBoth));

        Assert.Equal("space", EssKIT_Options.Action__OPTIONS_GetKey("Jump", both));
        // Splitting "Eq=x=y" gives exactly one "y" between the two lookups, so the two names do
        // not both match.
        Assert.Equal("y", EssKIT_Options.Action__OPTIONS_GetKey("Eq", new[] { "Eq=x=y" }) + EssKIT_Options.Action__OPTIONS_GetKey("Eq=x", new[] { "Eq=x=y" }));
        // An entry with no "=" before the wanted name ends the search with an empty result.
        Assert.Equal("", EssKIT_Options.Action__OPTIONS_GetKey("Jump", new[] { "Forward=w", "broken", "Jump=e" }));
        Assert.Equal("", EssKIT_Options.Action__OPTIONS_GetKey("Crouch", both));
    }

    [Fact]
    public void UpdateEssentials_RefreshesMovementFromSave()
    {
        EssKIT_Options o = Menu();
        GameObject player = new GameObject("Player");
        player.SetActive(false);
        EssKIT_Movement move = player.AddComponent<EssKIT_Movement>();
        // The movement component reads its keys from the saved keyboard string when it wakes, so
        // Jump starts as "space".
        move.InputKeyboard.LoadInputFromOptionsRegistry = true;
        player.SetActive(true);
        Assert.Equal("space", move.InputKeyboard.JumpCustom);

        o.gameObject.SetActive(true);
        Rebind(o, "Jump", KeyCode.E);
        // Updating right after a rebind changes nothing, because the scene update reads the saved
        // string, not the menu's unsaved keys.
        o.Action__OPTIONS_UpdateEssentialsInScene();
        Assert.Equal("space", move.InputKeyboard.JumpCustom);
        o.Action__OPTIONS_Save();
        o.Action__OPTIONS_UpdateEssentialsInScene();
        // Once saved, the update pushes the new Jump key to the movement component, and the keys
        // left alone stay at their defaults.
        Assert.Equal("e", move.InputKeyboard.JumpCustom);
        Assert.Equal("a", move.InputKeyboard.LeftCustom);
    }
}
