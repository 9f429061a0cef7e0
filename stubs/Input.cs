// Stand-in for the Unity engine: input fed by the host, random numbers, logging, application and saved prefs (plain).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Percent = 37, Ampersand = 38, Quote = 39,
        LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        LeftCurlyBracket = 123, Pipe = 124, RightCurlyBracket = 125, Tilde = 126, Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293, F13 = 294, F14 = 295, F15 = 296,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightCommand = 309, LeftCommand = 310, LeftWindows = 311, RightWindows = 312, AltGr = 313,
        Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, KeyCode> s_Names = BuildNames();
        private static StringBuilder s_Typed = new StringBuilder();

        public static Vector3 mousePosition { get; set; }

        public static string inputString
        {
            get { return s_Typed.ToString(); }
        }

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static void Press(KeyCode key)
        {
            if (s_Held.Add(key))
            {
                s_Down.Add(key);
                string typed = Typed(key);
                if (typed != null)
                {
                    bool shift = s_Held.Contains(KeyCode.LeftShift) || s_Held.Contains(KeyCode.RightShift);
                    // Only letters change with Shift, so a shifted digit or symbol key still
                    // records its unshifted character (Shift+1 gives "1"), unlike Unity, which
                    // records what the keyboard layout types.
                    s_Typed.Append(shift ? typed.ToUpperInvariant() : typed);
                }
            }
        }

        public static void Release(KeyCode key)
        {
            if (s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        /// <summary>
        /// An axis that was never set reads 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return s_Axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return GetKey(ByName(name));
        }

        public static bool GetKeyDown(string name)
        {
            return GetKeyDown(ByName(name));
        }

        public static bool GetKeyUp(string name)
        {
            return GetKeyUp(ByName(name));
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Typed.Clear();
        }

        internal static void ResetState()
        {
            EndFrame();
            s_Held.Clear();
            s_Axes.Clear();
            mousePosition = Vector3.zero;
        }

        private static KeyCode ByName(string name)
        {
            if (name != null && s_Names.TryGetValue(name, out KeyCode key))
            {
                return key;
            }
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        private static string Typed(KeyCode key)
        {
            if (key == KeyCode.Backspace)
            {
                return "\b";
            }
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
            {
                return "\n";
            }
            if ((int)key >= 32 && (int)key < 127)
            {
                return ((char)(int)key).ToString();
            }
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
            {
                return ((char)('0' + (key - KeyCode.Keypad0))).ToString();
            }
            return null;
        }

        private static Dictionary<string, KeyCode> BuildNames()
        {
            Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>();
            for (int c = 32; c < 127; c++)
            {
                if (Enum.IsDefined(typeof(KeyCode), c))
                {
                    names[((char)c).ToString()] = (KeyCode)c;
                }
            }
            for (int i = 0; i <= 9; i++)
            {
                names["[" + i + "]"] = KeyCode.Keypad0 + i;
            }
            for (int i = 1; i <= 15; i++)
            {
                names["f" + i] = KeyCode.F1 + (i - 1);
            }
            for (int i = 0; i <= 6; i++)
            {
                names["mouse " + i] = KeyCode.Mouse0 + i;
            }
            string[] pairs =
            {
                "backspace", "Backspace", "tab", "Tab", "clear", "Clear", "return", "Return", "pause", "Pause", "escape", "Escape",
                "space", "Space", "delete", "Delete", "[.]", "KeypadPeriod", "[/]", "KeypadDivide", "[*]", "KeypadMultiply",
                "[-]", "KeypadMinus", "[+]", "KeypadPlus", "enter", "KeypadEnter", "equals", "KeypadEquals", "up", "UpArrow",
                "down", "DownArrow", "right", "RightArrow", "left", "LeftArrow", "insert", "Insert", "home", "Home", "end", "End",
                "page up", "PageUp", "page down", "PageDown", "numlock", "Numlock", "caps lock", "CapsLock", "scroll lock", "ScrollLock",
                "right shift", "RightShift", "left shift", "LeftShift", "right ctrl", "RightControl", "left ctrl", "LeftControl",
                "right alt", "RightAlt", "left alt", "LeftAlt", "right cmd", "RightCommand", "left cmd", "LeftCommand",
                "left windows", "LeftWindows", "right windows", "RightWindows", "alt gr", "AltGr", "help", "Help", "print", "Print",
                "sys req", "SysReq", "break", "Break", "menu", "Menu"
            };
            for (int i = 0; i < pairs.Length; i += 2)
            {
                names[pairs[i]] = (KeyCode)Enum.Parse(typeof(KeyCode), pairs[i + 1]);
            }
            return names;
        }
    }

    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        /// <summary>
        /// This stub seeds System.Random, so a given seed yields a different sequence of numbers
        /// than Unity's generator does for the same seed.
        /// </summary>
        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return minInclusive < maxExclusive ? s_Random.Next(minInclusive, maxExclusive) : s_Random.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)s_Random.NextDouble();
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Application
    {
        public static bool isPlaying { get; set; } = true;

        /// <summary>
        /// This stub only prints the URL and opens nothing, unlike Unity, which opens it in the
        /// platform's browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// The prefs live in a tab-separated text file in the working directory, unlike Unity,
        /// which uses platform storage such as the registry on Windows.
        /// </summary>
        private const string FileName = "PlayerPrefs.txt";
        private static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        private static bool s_Loaded;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (!s_Loaded)
                {
                    s_Loaded = true;
                    if (File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return s_Values;
            }
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string v) ? v : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        /// <summary>
        /// Nothing is written unless Save is called, unlike Unity, which also writes the prefs when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> kv in Values)
            {
                lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
            }
            File.WriteAllLines(FileName, lines);
        }

        internal static void ResetState()
        {
            s_Values.Clear();
            s_Loaded = true;
        }

        private static string Escape(string s)
        {
            return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string s)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    b.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    b.Append(s[i]);
                }
            }
            return b.ToString();
        }
    }
}
