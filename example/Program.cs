/*
 * Runs the built scene as a console session: Main builds it, plays one frame, then reads commands
 * until input ends and saves PlayerPrefs. Run turns each command into UI calls or simulated input,
 * most of them followed by frames of Step seconds. PrintChanges then prints each active Text whose
 * content differs from its last print. s_Shown is the only state carried between commands, and
 * s_Scene gives Look the ship parent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Essential_Kit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the game from typed commands, one a line, and prints every shown Text that changed.
/// </summary>
public static class Program
{
    /// <summary>
    /// Frame length of 1/60 s, about 0.0167 s; Hold spends two frames on each press.
    /// </summary>
    private const float Step = 1f / 60f;
    /// <summary>
    /// Entries outlive a Text being hidden, so a Text shown again with unchanged text is not
    /// printed again.
    /// </summary>
    private static readonly Dictionary<Text, string> s_Shown = new Dictionary<Text, string>();
    private static GameScene s_Scene;

    public static void Main()
    {
        s_Scene = GameScene.Build();
        Engine.Frame(Step);
        PrintChanges();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty words are dropped, so repeated spaces do no harm; type also gets the trimmed
            // line so it can keep the spaces inside its text.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Run(words, line.Trim());
            PrintChanges();
        }
        PlayerPrefs.Save();
    }

    private static void Run(string[] words, string line)
    {
        switch (words[0])
        {
            case "click":
                // Only buttons on active screens are found; onClick is invoked directly and one
                // frame follows.
                Button button = Find<Button>(words[1]);
                if (button == null)
                {
                    Console.WriteLine("no button " + words[1] + " is shown");
                    return;
                }
                button.onClick.Invoke();
                Engine.Frame(Step);
                break;
            case "type":
                InputField field = Find<InputField>(words[1]);
                if (field == null)
                {
                    Console.WriteLine("no field " + words[1] + " is shown");
                    return;
                }
                // The text is cut after the first NAME found from index 4, past the word type. For
                // 'type PlayerName Ann Lee', NAME is at 5, the cut starts at 15 and Trim leaves
                // 'Ann Lee'. No frame follows.
                field.text = line.Substring(line.IndexOf(words[1], 4, StringComparison.Ordinal) + words[1].Length).Trim();
                break;
            case "key":
                KeyCode key;
                if (!Enum.TryParse(words[1], true, out key))
                {
                    Console.WriteLine("no key " + words[1]);
                    return;
                }
                Hold(key);
                break;
            case "tap":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0f);
                Hold(KeyCode.Mouse0);
                break;
            case "drag":
                // The axes stay set through both frames of Hold and are zeroed after it.
                Input.SetAxis("Mouse X", Number(words[1]));
                Input.SetAxis("Mouse Y", Number(words[2]));
                Hold(KeyCode.Mouse1);
                Input.SetAxis("Mouse X", 0f);
                Input.SetAxis("Mouse Y", 0f);
                break;
            case "scroll":
                Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                Engine.Frame(Step);
                Input.SetAxis("Mouse ScrollWheel", 0f);
                break;
            case "wait":
                Engine.Run(Number(words[1]), Step);
                break;
            case "look":
                // Clearing the record makes PrintChanges reprint every active Text before the
                // holes are listed.
                s_Shown.Clear();
                PrintChanges();
                Look();
                break;
            default:
                Console.WriteLine("commands: click NAME, type NAME TEXT, key KEY, tap X Y, drag DX DY, scroll V, wait SECONDS, look");
                break;
        }
    }

    private static float Number(string word)
    {
        // The invariant culture always reads '.' as the decimal point; a word that is not a number
        // throws FormatException.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The key is down in one frame and up in the next.
    /// </summary>
    private static void Hold(KeyCode key)
    {
        Input.Press(key);
        Engine.Frame(Step);
        Input.Release(key);
        Engine.Frame(Step);
    }

    private static T Find<T>(string name) where T : Component
    {
        foreach (T found in (T[])UnityEngine.Object.FindObjectsOfType(typeof(T)))
        {
            if (found.name == name)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// Each Text prints as 'name: text', with trailing newlines dropped and later lines indented by
    /// four spaces: 'A\nB\n' on FinalStats prints 'FinalStats: A' and then '    B'.
    /// </summary>
    private static void PrintChanges()
    {
        foreach (Text text in (Text[])UnityEngine.Object.FindObjectsOfType(typeof(Text)))
        {
            if (text.transform.parent != null && text.transform.parent.GetComponent<Button>() != null)
            {
                continue;
            }
            string old;
            if (!s_Shown.TryGetValue(text, out old) || old != text.text)
            {
                s_Shown[text] = text.text;
                Console.WriteLine(text.name + ": " + text.text.TrimEnd('\n').Replace("\n", "\n    "));
            }
        }
    }

    /// <summary>
    /// Holes are told apart from body parts such as Engines1 by carrying an EssKIT_EventTrigger;
    /// only direct children of the first ship are listed.
    /// </summary>
    private static void Look()
    {
        Camera camera = Camera.main;
        if (s_Scene.ShipsRoot.childCount == 0)
        {
            Console.WriteLine("no ship");
            return;
        }
        Transform ship = s_Scene.ShipsRoot.GetChild(0);
        Console.WriteLine("ship " + ship.name);
        foreach (Transform hole in ship)
        {
            if (hole.GetComponent<EssKIT_EventTrigger>() == null)
            {
                continue;
            }
            Vector3 point = camera.WorldToScreenPoint(hole.position);
            RaycastHit hit;
            // A hole counts as seen only when a ray cast back through its projected pixel hits the
            // hole's own collider first; the rounded pixel that is printed can be passed to tap.
            bool seen = Physics.Raycast(camera.ScreenPointToRay(point), out hit) && hit.collider.gameObject == hole.gameObject;
            Console.WriteLine("hole at " + Mathf.Round(point.x) + " " + Mathf.Round(point.y) + (seen ? " seen" : " hidden"));
        }
    }
}
