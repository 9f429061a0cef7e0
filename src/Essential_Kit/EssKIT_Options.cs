/*
 * Keeps a settings menu for video, sound and key bindings in step with the engine and with
 * PlayerPrefs. Awake fills the controls from the live engine state, loads any saved values over
 * them, builds one button row per key binding, and saves again. Start then hides the menu and
 * rebuilds the resolution dropdown. A click on a binding row arms Update to capture the next mouse
 * button or key into that binding. The Load and Save methods share a comma-separated format.
 * Action__OPTIONS_Init is the only method that pushes the control values into the engine and audio
 * sources.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Essential_Kit
{
    [AddComponentMenu("Pat Sample/Essential Kit/Packs/Options")]
    public class EssKIT_Options : MonoBehaviour
    {
        /// <summary>
        /// Every UI reference, default binding and startup flag the component uses lives in this
        /// one serialized block.
        /// </summary>
        [Header("Options Manager")]
        [Tooltip("Main options manager")]
        [Space(5)]
        public MENU_Options Options;
        /// <summary>
        /// The PlayerPrefs key names for the three saved strings. Renaming them in the inspector
        /// leaves earlier saved data under the old keys, where it is no longer read.
        /// </summary>
        [Tooltip("Customize & Edit registry headers for each category")]
        [Space(5)]
        public RegistryKeys_Manager RegistryManager;

        /// <summary>
        /// Set by Internal_OPTIONS_InitKeyboardButton and cleared by Update once a key is captured.
        /// While it is true, Update treats the next mouse button or key press as a new binding.
        /// </summary>
        bool AttemptToChangeKeyboard;
        /// <summary>
        /// The binding button whose label Update overwrites. It is only read while
        /// AttemptToChangeKeyboard is true.
        /// </summary>
        Button TargetButton;

        /// <summary>
        /// Serialized so the three key names can be edited in the inspector. The defaults below
        /// apply to a freshly added component.
        /// </summary>
        [System.Serializable]
        public class RegistryKeys_Manager
        {
            public string VideoSettings = "GAME.VideoSettings";
            public string SoundSettings = "GAME.SoundSettings";
            public string KeyboardSettings = "GAME.KeyboardSettings";
        }

        private void Awake()
        {
            // Snapshots the bindings before anything is loaded, so RevertToOriginal restores the
            // inspector values and not the saved ones. New entries are created so that later edits
            // to Keys do not alter the snapshot.
            if (Options.Keyboard.Keys.Count > 0)
            {
                foreach (MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
                {
                    MENU_Options.OPTIONS_Keyboard._Keys NewkeyEntry = new MENU_Options.OPTIONS_Keyboard._Keys();
                    NewkeyEntry.Name = entry.Name;
                    NewkeyEntry.Key = entry.Key;
                    NewkeyEntry.Description = entry.Description;

                    Options.Keyboard.OriginalKeys.Add(NewkeyEntry);
                }
            }

            // Seeds the controls from the running engine first. Any field that Load cannot fill
            // then still shows a real value.
            Action__OPTIONS_RecognizeCurrentSettings();

            // Saved values overwrite the engine-derived ones here. This only updates controls and
            // does not apply them; Action__OPTIONS_Init does that.
            if (Options.LoadOptionsAfterStart) Action__OPTIONS_Load();

            // The key rows are built after loading, so their labels show the loaded bindings.
            Internal_OPTIONS_SetUpKeyboard();

            // Writes the merged state back at once, so the stored strings exist and are complete
            // even on a first run.
            if (Options.RegisterOptionsAfterStart) Action__OPTIONS_Save();
        }

        private void Start()
        {
            // The menu starts hidden. The rest of this method still runs in the same call, after
            // the object is deactivated.
            gameObject.SetActive(false);

            // When this flag is off, the dropdown keeps whatever options it had in the scene.
            if (!Options.InitResolutionOptionsAfterStart) return;

            //Wipe out current resolution options
            Options.Video.OPT_Resolution.options.Clear();

            // Val ends as the index of the current screen size in the dropdown. It counts the
            // entries before the match, or all entries when nothing matches, which is the index of
            // the custom entry appended below.
            bool isFound = false;
            int Val = 0;

            //Find presets from resolution options and get values
            foreach (string entry in Options.Video.OPT_Resolution_KnownResolutions)
            {
                Options.Video.OPT_Resolution.options.Add(new Dropdown.OptionData(entry));

                // The known entries must use the same "WxH" spelling as this string to match, for
                // example "1920x1080".
                if (Screen.width.ToString() + "x" + Screen.height.ToString() == entry) isFound = true;

                // Worked example for a 1280x1024 screen: 800x600, 1024x768 and 1280x768 each raise
                // Val, giving 3. The match sets isFound before this check, so Val stays 3, the
                // index of "1280x1024".
                if (!isFound) Val++;
            }

            //Add custom resolution
            if (!isFound) Options.Video.OPT_Resolution.options.Add(new Dropdown.OptionData(Screen.width.ToString() + "x" + Screen.height.ToString()));

            //Update current resolution value
            Options.Video.OPT_Resolution.captionText.text = Screen.width.ToString() + "x" + Screen.height.ToString();
            // The caption is set as well as the value, because Action__OPTIONS_Init reads the
            // resolution from captionText and not from the dropdown index.
            Options.Video.OPT_Resolution.value = Val;
        }

        /// <summary>
        /// Captures one input per frame while a rebind is armed. The branches differ only in the
        /// label they write, and each one then ends the capture the same way.
        /// </summary>
        void Update()
        {
            // Mouse buttons, modifiers, Enter and Backspace are tested before the generic
            // Input.anyKey branch. Mouse buttons and modifiers produce no typed text, and Enter
            // and Backspace would otherwise become control characters, so these get readable names
            // instead.
            if (AttemptToChangeKeyboard)
            {
                // The label text object was renamed to the binding's Name by
                // Internal_OPTIONS_SetUpKeyboard. Passing that name lets
                // Internal_OPTIONS_RefreshKeyboard find the binding the new key belongs to.
                if (Input.GetMouseButtonDown(0))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "mouse 0";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    // Hides the "press a key" holder and disarms capture, so the next input goes
                    // to normal gameplay.
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetMouseButtonDown(1))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "mouse 1";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetMouseButtonDown(2))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "mouse 2";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.LeftControl))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "left ctrl";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.LeftAlt))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "left alt";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.LeftShift))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "left shift";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.RightControl))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "right ctrl";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.RightAlt))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "right alt";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.RightShift))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "right shift";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.KeypadEnter))
                {
                    // The keypad Enter key stores the same "return" label as the main Return key,
                    // so the two are indistinguishable as bindings.
                    TargetButton.GetComponentInChildren<Text>().text = "return";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.Return))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "return";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.GetKeyDown(KeyCode.Backspace))
                {
                    TargetButton.GetComponentInChildren<Text>().text = "backspace";

                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
                else if (Input.anyKey)
                {
                    // inputString holds the characters typed this frame. A space becomes the word
                    // "space" so it matches the default Jump binding's spelling.
                    switch (Input.inputString)
                    {
                        default:
                            TargetButton.GetComponentInChildren<Text>().text = Input.inputString;
                            break;
                        case " ":
                            TargetButton.GetComponentInChildren<Text>().text = "space";
                            break;
                        case "":
                            TargetButton.GetComponentInChildren<Text>().text = "a";
                            break;
                    }

                    // Stores the label just written as the binding's Key. The button text and the
                    // binding therefore always hold the same string.
                    Internal_OPTIONS_RefreshKeyboard(TargetButton.GetComponentInChildren<Text>().name, TargetButton.GetComponentInChildren<Text>().text);

                    TargetButton = null;
                    Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(false);

                    AttemptToChangeKeyboard = false;
                }
            }
        }

        #region Buttons
        /// <summary>
        /// Reads back the three strings written by Action__OPTIONS_Save and splits each on commas.
        /// A missing or malformed entry makes a parse throw, and the empty catch then ends the
        /// load. Controls already set before the failure keep their new values.
        /// </summary>
        public void Action__OPTIONS_Load()
        {
            try
            {
                // The video fields are read by position: fullscreen, resolution index, quality,
                // shadows, antialiasing index, vsync, pixel light index. The sound fields are
                // master, music, then sound volume.
                string[] PlayerPrefsSettings = PlayerPrefs.GetString(RegistryManager.VideoSettings).Split(',');
                string[] PlayerPrefsSound = PlayerPrefs.GetString(RegistryManager.SoundSettings).Split(',');
                // Saved bindings look like "Forward=w,Right=d,". The trailing comma leaves one
                // extra empty element at the end of the array.
                string[] PlayerPrefsKeyboard = PlayerPrefs.GetString(RegistryManager.KeyboardSettings).Split(',');

                if (PlayerPrefsSettings.Length > 0)
                {
                    // bool.Parse accepts the "True" and "False" text that Save produced by
                    // concatenating the toggle states.
                    Options.Video.OPT_FullScreen.isOn = bool.Parse(PlayerPrefsSettings[0]);
                    Options.Video.OPT_Resolution.value = int.Parse(PlayerPrefsSettings[1]);
                    Options.Video.OPT_QualitySettings.value = int.Parse(PlayerPrefsSettings[2]);
                    Options.Video.OPT_Shadows.isOn = bool.Parse(PlayerPrefsSettings[3]);
                    Options.Video.OPT_Antialiasing.value = int.Parse(PlayerPrefsSettings[4]);
                    Options.Video.OPT_Vsync.isOn = bool.Parse(PlayerPrefsSettings[5]);
                    Options.Video.OPT_PixelLightCount.value = int.Parse(PlayerPrefsSettings[6]);
                }
                else
                {
                    Action__OPTIONS_RecognizeCurrentSettings();
                    return;
                }

                // These are parsed in the invariant culture, matching how Save wrote them.
                Options.Sounds.OPT_MasterVolume.value = float.Parse(PlayerPrefsSound[0], CultureInfo.InvariantCulture);
                Options.Sounds.OPT_MusicVolume.value = float.Parse(PlayerPrefsSound[1], CultureInfo.InvariantCulture);
                Options.Sounds.OPT_SoundVolume.value = float.Parse(PlayerPrefsSound[2], CultureInfo.InvariantCulture);

                if(PlayerPrefsKeyboard.Length > 0)
                {
                    int iter = 0;
                    foreach (MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
                    {
                        // Saved bindings are matched to Keys by position, and a saved value is
                        // only applied when the name at that position also matches. If there are
                        // more entries in Keys than saved bindings, the index runs past the array
                        // and the catch ends the load.
                        var Comp = PlayerPrefsKeyboard[iter];
                        var index = Comp.LastIndexOf('='); //Remove old key name

                        // The name is everything before the last '='. For "Jump=space", index is
                        // 4, so Key is "Jump" and the value is Substring(5, 10 - 4 - 1) = "space".
                        var Key = Comp.Substring(0, index);

                        if (entry.Name == Key)
                            entry.Key = Comp.Substring(Key.Length + 1, Comp.Length - Key.Length - 1);

                        iter++;
                    }
                }
            }
            catch { };
        }

        /// <summary>
        /// Writes three strings in the exact field order Action__OPTIONS_Load reads back. Any new
        /// field must be appended in the same position in both methods.
        /// </summary>
        public void Action__OPTIONS_Save()
        {
            // Booleans concatenate as "True" or "False" and dropdown values as their integer
            // index. For example: "True,5,2,True,1,True,2".
            string VideoData = Options.Video.OPT_FullScreen.isOn + ","
                                + Options.Video.OPT_Resolution.value + ","
                                + Options.Video.OPT_QualitySettings.value + ","
                                + Options.Video.OPT_Shadows.isOn + ","
                                + Options.Video.OPT_Antialiasing.value + ","
                                + Options.Video.OPT_Vsync.isOn + ","
                                + Options.Video.OPT_PixelLightCount.value;

            // Volumes are written and read back in the invariant culture, so a decimal comma
            // never splits a value.
            string SoundData = Options.Sounds.OPT_MasterVolume.value.ToString(CultureInfo.InvariantCulture) + ","
                                + Options.Sounds.OPT_MusicVolume.value.ToString(CultureInfo.InvariantCulture) + ","
                                + Options.Sounds.OPT_SoundVolume.value.ToString(CultureInfo.InvariantCulture);

            // Each binding is written as "Name=Key,". With no bindings the stored string is empty.
            string KeyboardData = "";

            if (Options.Keyboard.Keys.Count > 0)
            {
                foreach (MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
                    KeyboardData += entry.Name + "=" + entry.Key + ",";
            }

            // Only the stored strings change here. Nothing is applied to the engine.
            PlayerPrefs.SetString(RegistryManager.VideoSettings, VideoData);
            PlayerPrefs.SetString(RegistryManager.SoundSettings, SoundData);
            PlayerPrefs.SetString(RegistryManager.KeyboardSettings, KeyboardData);
        }

        /// <summary>
        /// Removes the three stored strings. The controls and the engine keep their current values.
        /// </summary>
        public void Action__OPTIONS_ClearRegister()
        {
            PlayerPrefs.DeleteKey(RegistryManager.VideoSettings);
            PlayerPrefs.DeleteKey(RegistryManager.SoundSettings);
            PlayerPrefs.DeleteKey(RegistryManager.KeyboardSettings);
        }

        /// <summary>
        /// Resets the controls to fixed defaults and the bindings to the Awake snapshot. Like the
        /// other menu actions, it does not apply the values until Action__OPTIONS_Init runs.
        /// </summary>
        public void Action__OPTIONS_RevertToOriginal()
        {
            Options.Video.OPT_FullScreen.isOn = true;
            Options.Video.OPT_QualitySettings.value = 0;
            Options.Video.OPT_Shadows.isOn = true;
            Options.Video.OPT_Antialiasing.value = 0;
            Options.Video.OPT_Vsync.isOn = true;
            Options.Video.OPT_PixelLightCount.value = 0;
            Options.Sounds.OPT_MasterVolume.value = 1;
            Options.Sounds.OPT_MusicVolume.value = 1;
            Options.Sounds.OPT_SoundVolume.value = 1;
            // The resolution dropdown index is left alone. Only the caption is set to the current
            // screen size, and that caption is what Init reads.
            Options.Video.OPT_Resolution.captionText.text = Screen.width.ToString() + "x" + Screen.height.ToString();

            // A snapshot value is only restored when the names at the same index agree. A binding
            // whose position changed after Awake therefore keeps its current key.
            for (int i = 0; i < Options.Keyboard.Keys.Count; i++)
            {
                if (Options.Keyboard.Keys[i].Name == Options.Keyboard.OriginalKeys[i].Name)
                    Options.Keyboard.Keys[i].Key = Options.Keyboard.OriginalKeys[i].Key;
            }

            // Rebuilds the rows so the button labels show the restored keys.
            Internal_OPTIONS_SetUpKeyboard();
        }

        /// <summary>
        /// Copies the live engine state into the controls. Pixel light, music and sound have no
        /// engine value read here, so they get fixed values.
        /// </summary>
        public void Action__OPTIONS_RecognizeCurrentSettings()
        {
            Options.Video.OPT_FullScreen.isOn = Screen.fullScreen;
            Options.Video.OPT_QualitySettings.value = QualitySettings.GetQualityLevel();
            if (QualitySettings.shadows == ShadowQuality.Disable) Options.Video.OPT_Shadows.isOn = false;
            else Options.Video.OPT_Shadows.isOn = true;
            // Maps MSAA sample counts 0, 2, 4 and 8 to dropdown indices 0 to 3. Any other count
            // leaves the dropdown as it was.
            if (QualitySettings.antiAliasing == 0) Options.Video.OPT_Antialiasing.value = 0;
            else if (QualitySettings.antiAliasing == 2) Options.Video.OPT_Antialiasing.value = 1;
            else if (QualitySettings.antiAliasing == 4) Options.Video.OPT_Antialiasing.value = 2;
            else if (QualitySettings.antiAliasing == 8) Options.Video.OPT_Antialiasing.value = 3;
            if (QualitySettings.vSyncCount > 0) Options.Video.OPT_Vsync.isOn = true; else Options.Video.OPT_Vsync.isOn = false;
            // This sets a dropdown index, not a light count. Init later reads the count from that
            // option's caption text.
            Options.Video.OPT_PixelLightCount.value = 2;
            Options.Sounds.OPT_MasterVolume.value = AudioListener.volume;
            Options.Sounds.OPT_MusicVolume.value = 1;
            Options.Sounds.OPT_SoundVolume.value = 1;
            Options.Video.OPT_Resolution.captionText.text = Screen.width.ToString() + "x" + Screen.height.ToString();
        }

        /// <summary>
        /// Pushes the current control values into Screen, QualitySettings, AudioListener and the
        /// listed audio sources. This is the step that makes loaded or edited options take effect.
        /// </summary>
        public void Action__OPTIONS_Init()
        {
            // The caption must have the form "WxH". For "1920x1080", splitting on 'x' gives W =
            // 1920 and H = 1080. A caption without a number on both sides makes int.Parse throw.
            int W = int.Parse(Options.Video.OPT_Resolution.captionText.text.Split('x')[0]);
            int H = int.Parse(Options.Video.OPT_Resolution.captionText.text.Split('x')[1]);

            Screen.SetResolution(W, H, Options.Video.OPT_FullScreen.isOn);
            QualitySettings.SetQualityLevel(Options.Video.OPT_QualitySettings.value);
            if (Options.Video.OPT_Shadows.isOn) QualitySettings.shadows = ShadowQuality.All;
            else QualitySettings.shadows = ShadowQuality.Disable;
            // This is the reverse of the mapping in RecognizeCurrentSettings: index 2 becomes 4
            // samples, for example.
            if (Options.Video.OPT_Antialiasing.value == 0) QualitySettings.antiAliasing = 0;
            else if (Options.Video.OPT_Antialiasing.value == 1) QualitySettings.antiAliasing = 2;
            else if (Options.Video.OPT_Antialiasing.value == 2) QualitySettings.antiAliasing = 4;
            else if (Options.Video.OPT_Antialiasing.value == 3) QualitySettings.antiAliasing = 8;
            if (Options.Video.OPT_Vsync.isOn) QualitySettings.vSyncCount = 1;
            else QualitySettings.vSyncCount = 0;
            // The light count comes from the selected option's label, so every option in that
            // dropdown must be an integer.
            QualitySettings.pixelLightCount = int.Parse(Options.Video.OPT_PixelLightCount.captionText.text);
            AudioListener.volume = Options.Sounds.OPT_MasterVolume.value;

            // Music and effect sources get their own slider values. The master level is applied
            // once, through AudioListener.volume.
            if (Options.Sounds.OPT_MusicSource.Length > 0)
            {
                foreach (AudioSource music in Options.Sounds.OPT_MusicSource)
                    music.volume = Options.Sounds.OPT_MusicVolume.value;
            }

            if (Options.Sounds.OPT_SoundSource.Length > 0)
            {
                foreach (AudioSource sound in Options.Sounds.OPT_SoundSource)
                    sound.volume = Options.Sounds.OPT_SoundVolume.value;
            }
        }

        /// <summary>
        /// Finds every EssKIT_Movement in the loaded scenes and asks each to refresh its controls.
        /// This gives them a chance to pick up changed bindings.
        /// </summary>
        public void Action__OPTIONS_UpdateEssentialsInScene()
        {
            foreach (EssKIT_Movement player in (EssKIT_Movement[])FindObjectsOfType(typeof(EssKIT_Movement)))
                player.Action__RefreshControls();
        }
        #endregion

        #region Internal_Functions
        /// <summary>
        /// Shows the capture prompt and arms Update for this button. The button comes from the
        /// click listener set up in Internal_OPTIONS_SetUpKeyboard.
        /// </summary>
        void Internal_OPTIONS_InitKeyboardButton(Button SelfButton)
        {
            Options.Keyboard.CurrentlyChangingKeyHolder.SetActive(true);
            TargetButton = SelfButton;
            AttemptToChangeKeyboard = true;
        }

        /// <summary>
        /// Clears the rows and creates one row per binding from KeyPrefabButton. The prefab must
        /// have children named "Name", "Value" (with a Button and a child Text) and "Desc". Destroy
        /// only takes effect at the end of the frame, so childCount stays the same while this loop
        /// runs.
        /// </summary>
        void Internal_OPTIONS_SetUpKeyboard()
        {
            //Remove old children
            for (int i = 0; i < Options.Keyboard.KeysContent.transform.childCount; i++)
                Destroy(Options.Keyboard.KeysContent.transform.GetChild(i).gameObject);

            foreach (MENU_Options.OPTIONS_Keyboard._Keys key in Options.Keyboard.Keys)
            {
                // The transform is reset after parenting so every row starts at unit scale, zero
                // offset and no rotation, whatever the prefab held.
                GameObject newKey = Instantiate(Options.Keyboard.KeyPrefabButton, Options.Keyboard.KeysContent.transform);
                newKey.transform.localScale = Vector3.one;
                newKey.transform.localPosition = Vector3.zero;
                newKey.transform.localRotation = Quaternion.identity;

                //Update Keyboard Settings
                newKey.transform.Find("Name").GetComponent<Text>().text = key.Name;
                newKey.transform.Find("Value").GetComponentInChildren<Text>().text = key.Key;
                // Renaming the label's object to the binding name is how Update later tells which
                // binding a captured key belongs to.
                newKey.transform.Find("Value").GetComponentInChildren<Text>().name = key.Name;
                newKey.transform.Find("Desc").GetComponent<Text>().text = key.Description;

                //Define OnClick Event
                newKey.transform.Find("Value").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // newKey is declared inside the loop, so each listener refers to its own row's
                    // button.
                    Internal_OPTIONS_InitKeyboardButton(newKey.transform.Find("Value").GetComponent<Button>());
                });
            }
        }

        /// <summary>
        /// Sets the key on the first binding whose Name equals EntryName and returns at once. If
        /// two bindings share a name, only the first one is changed.
        /// </summary>
        void Internal_OPTIONS_RefreshKeyboard(string EntryName, string EntryKey)
        {
            foreach (MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
            {
                if (entry.Name == EntryName)
                {
                    entry.Key = EntryKey;
                    return;
                }
            }

            Internal_OPTIONS_SetUpKeyboard();
        }
        #endregion

        //---------- Public functions for requesting specific key names etc... ------------------

        #region Requests
        /// <summary>
        /// Bringing back the current key name from Options.
        /// </summary>
        /// <param name="KeyName">Name of the key to return from keyboard</param>
        public string Action__OPTIONS_GetKey(string KeyName)
        {
            // The lookup is by Name and the first match wins.
            foreach (MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
            {
                if(entry.Name == KeyName)
                    return entry.Key;
            }

            // When no binding has this name, the result is "a".
            return "a";
        }

        /// <summary>
        /// Use this function to fetch custom attached categories and return their containing options.
        /// TIP: Options.Keyboard.Keys[].Category
        /// </summary>
        /// <param name="CategoryName">Category name to fetch</param>
        /// <returns array>
        public string[] Action__OPTIONS_GetKeysFromCategory(string CategoryName, GetKeyCategoryOptions ReturnOptions)
        {
            // Filters the bindings by their Category string. When nothing matches, an empty array
            // is returned.
            List<string> KeysReturn = new List<string>();

            foreach(MENU_Options.OPTIONS_Keyboard._Keys entry in Options.Keyboard.Keys)
            {
                if(entry.Category == CategoryName)
                {
                    switch(ReturnOptions)
                    {
                        // ReturnBoth produces "Name=Key", the same format the static
                        // Action__OPTIONS_GetKey overload parses.
                        case GetKeyCategoryOptions.ReturnBoth:
                            KeysReturn.Add(entry.Name + "=" + entry.Key);
                            break;
                        case GetKeyCategoryOptions.ReturnJustKey:
                            KeysReturn.Add(entry.Key);
                            break;
                        case GetKeyCategoryOptions.ReturnJustName:
                            KeysReturn.Add(entry.Name);
                            break;
                    }
                    
                }
            }

            return KeysReturn.ToArray();
        }

        /// <summary>
        /// Utility function for returning key name by searching its origin name (this is not dependant from our options fetching system).
        /// </summary>
        /// <param name="KeyName">Keyboard name to Fetch</param>
        /// <param name="KeyFormatEntry">Input system fetcher result (array)</param>
        public static string Action__OPTIONS_GetKey(string KeyName, string[] KeyFormatEntry)
        {
            // Scans the "Name=Key" entries, such as those from Action__OPTIONS_GetKeysFromCategory
            // with ReturnBoth. It does not touch the component's own bindings.
            if(KeyFormatEntry.Length > 0)
            {
                foreach (string Comp in KeyFormatEntry)
                {
                    try
                    {
                        // If an entry has no '=', LastIndexOf gives -1 and Substring throws. The
                        // catch then returns an empty string at once, without checking the entries
                        // after it.
                        var index = Comp.LastIndexOf('='); //Remove old key name
                        var Key = Comp.Substring(0, index);

                        // Only an exact, case-sensitive name match returns a value. For "Left=a",
                        // the result is "a".
                        if (KeyName == Key)
                            return Comp.Substring(Key.Length + 1, Comp.Length - Key.Length - 1);
                    }
                    catch { return ""; }
                }
            }

            // An empty array, or no matching entry, also gives an empty string.
            return "";
        }
        #endregion

        /// <summary>
        /// These are the values that Awake and Start act on. The nested groups hold the UI controls
        /// for each category.
        /// </summary>
        [System.Serializable]
        public class MENU_Options
        {
            public OPTIONS_Video Video;
            public OPTIONS_Sound Sounds;
            public OPTIONS_Keyboard Keyboard;

            /// <summary>
            /// When enabled, Awake overlays saved values on the engine-derived ones. When disabled,
            /// the menu only shows the live engine state.
            /// </summary>
            [Tooltip("Load & Initialize options after game startup")]
            public bool LoadOptionsAfterStart = true;
            [Tooltip("Load 'known resolutions' into resolution dropdown")]
            public bool InitResolutionOptionsAfterStart = true;
            [Tooltip("Register options after start")]
            public bool RegisterOptionsAfterStart = true;

            /// <summary>
            /// These controls are the source values for both Save and Init. Their dropdown indices
            /// are meaningful, so the option order in the scene must match the mappings used in
            /// this file.
            /// </summary>
            [System.Serializable]
            public class OPTIONS_Video
            {
                public Toggle OPT_FullScreen;
                public Dropdown OPT_Resolution;
                /// <summary>
                /// Each entry must be written as width, 'x', height, because Start compares it with
                /// the screen size and Init parses it back into numbers.
                /// </summary>
                public string[] OPT_Resolution_KnownResolutions = new string[] { "800x600", "1024x768", "1280x768", "1280x1024", "1680x1050", "1920x1080", "2048x1080", "4096x2160" };
                public Dropdown OPT_QualitySettings;
                public Toggle OPT_Shadows;
                public Dropdown OPT_Antialiasing;
                public Toggle OPT_Vsync;
                public Dropdown OPT_PixelLightCount;
            }

            /// <summary>
            /// Each slider drives AudioListener.volume or the listed sources, but only when Init
            /// runs.
            /// </summary>
            [System.Serializable]
            public class OPTIONS_Sound
            {
                public Slider OPT_MasterVolume;
                public Slider OPT_MusicVolume;
                public AudioSource[] OPT_MusicSource;
                public Slider OPT_SoundVolume;
                public AudioSource[] OPT_SoundSource;
            }

            [System.Serializable]
            public class OPTIONS_Keyboard
            {
                #region Constructor
                /// <summary>
                /// Gives a new component five default movement bindings. Serialized inspector data
                /// replaces this list when one exists.
                /// </summary>
                public OPTIONS_Keyboard()
                {
                    List<_Keys> L = new List<_Keys>();
                    L.Add(new _Keys() { Name = "Forward", Key = "w", Category = "Movement", Description = "Forward motion" });
                    L.Add(new _Keys() { Name = "Right", Key = "d", Category = "Movement", Description = "Right motion" });

                    L.Add(new _Keys() { Name = "Back", Key = "s", Category = "Movement", Description = "Back motion" });
                    L.Add(new _Keys() { Name = "Left", Key = "a", Category = "Movement", Description = "Left motion" });

                    L.Add(new _Keys() { Name = "Jump", Key = "space", Category = "Movement", Description = "Jump motion" });

                    // OriginalKeys starts empty and is filled once in Awake.
                    Keys = L;
                    OriginalKeys = new List<_Keys>();
                }
                #endregion

                /// <summary>
                /// The order of this list is part of the saved format, because Load pairs saved
                /// bindings with entries by position.
                /// </summary>
                [Header("Customize Input Keybinding")]
                public List<_Keys> Keys;

                /// <summary>
                /// Hidden because it is runtime state copied from Keys in Awake. It is not meant to
                /// be edited by hand.
                /// </summary>
                [HideInInspector]
                public List<_Keys> OriginalKeys;

                /// <summary>
                /// KeyPrefabButton is instantiated once per binding under KeysContent by
                /// Internal_OPTIONS_SetUpKeyboard.
                /// </summary>
                public GameObject KeyPrefabButton;
                public RectTransform KeysContent;

                /// <summary>
                /// Shown while a rebind is waiting for input and hidden again by Update.
                /// </summary>
                [Space(10)]
                public GameObject CurrentlyChangingKeyHolder;

                /// <summary>
                /// Name is the binding's identity across saving, lookup and the row buttons, so it
                /// should be unique and must not contain '=' or ','.
                /// </summary>
                [System.Serializable]
                public class _Keys
                {
                    [Tooltip("Representative Key Name [Example: Jump, Shot...]")]
                    public string Name;
                    /// <summary>
                    /// Holds the label text that Update writes, for example "w", "space", "left
                    /// shift" or "mouse 0".
                    /// </summary>
                    [Tooltip("Representative Key Char [Example: a, b, c...]")]
                    public string Key;
                    [Tooltip("Optional Description [example: Basics of jumping...]")]
                    public string Description;
                    [Tooltip("Optional Category [example: Movement, Action...]")]
                    public string Category;
                }
            }
        }

        /// <summary>
        /// Chooses the string shape returned by Action__OPTIONS_GetKeysFromCategory for each
        /// matching binding.
        /// </summary>
        public enum GetKeyCategoryOptions
        {
            ReturnBoth, ReturnJustKey, ReturnJustName
        }
    }
}
