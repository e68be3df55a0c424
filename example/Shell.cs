/*
 * Drives the host from text commands. Execute splits a line into a command word and the rest, then
 * runs frames, invokes methods by reflection, sets sliders and input fields, feeds simulated
 * touches or prints the UI and tagged objects. Touch state lives in the fingers map between
 * commands: Touch only edits it, and RunFrames turns it into Input.touches each frame before
 * calling Host.Frame. Start must run first, since it registers both scenes and loads Menu.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The host's input and output: runs frames, feeds touches, calls what a UI button would call,
// prints the screen and the players.
public class Shell
{
    /// <summary>
    /// One finger's state between frames: position advances by step on each Moved frame, and began
    /// and ended are one-shot flags that RunFrames reads.
    /// </summary>
    private class Finger
    {
        public Vector2 position;
        public Vector2 step;
        public bool began;
        public bool ended;
    }

    private readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

    public static Shell Start()
    {
        Host.RegisterScene("Menu", MenuScene.Build);
        Host.RegisterScene("World", WorldScene.Build);
        Host.Load("Menu");
        return new Shell();
    }

    // Runs one command line; false when the host is to quit.
    public bool Execute(string line)
    {
        int hash = line.IndexOf('#');
        // Text after # is dropped and the line splits once at the first space. For example, "slide
        // Look Sensitivity 0.5 # half" gives command slide and rest "Look Sensitivity 0.5"; a
        // blank line gives the empty command, which does nothing.
        string[] words = (hash >= 0 ? line.Substring(0, hash) : line).Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "":
                break;
            case "frames":
                RunFrames(int.Parse(rest));
                break;
            case "wait":
                // Seconds become whole frames rounded up, less 0.001 so that float error on an
                // exact multiple adds no frame; with a frame time of 0.02, wait 0.1 gives
                // ceil(4.999) = 5.
                RunFrames(Mathf.CeilToInt(Number(rest) / Host.FrameTime - 0.001f));
                break;
            case "call":
                Call(rest);
                break;
            case "slide":
                Named<Slider>(rest, (slider, value) => slider.value = Number(value));
                break;
            case "type":
                Named<InputField>(rest, (field, value) => field.text = value);
                break;
            case "touch":
                Touch(rest.Split(' '));
                break;
            case "show":
                Show();
                break;
            case "scene":
                Scene(rest == "" ? "Player" : rest);
                break;
            case "quit":
                return false;
            default:
                System.Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
        return true;
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    public void RunFrames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Input.touches.Clear();
            foreach (KeyValuePair<int, Finger> pair in fingers)
            {
                Finger f = pair.Value;
                // Began outranks ended, and a step is ignored on the Began frame. For example,
                // touch 0 began 10 10, touch 0 moved 5 0, frames 3 gives Began at (10, 10), then
                // Moved to (15, 10) and (20, 10).
                TouchPhase phase = f.began ? TouchPhase.Began : f.ended ? TouchPhase.Ended : f.step != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
                Vector2 delta = phase == TouchPhase.Moved ? f.step : Vector2.zero;
                f.position += delta;
                Input.touches.Add(new Touch { fingerId = pair.Key, position = f.position, deltaPosition = delta, phase = phase });
                f.began = false;
            }
            Host.Frame();
            // Ended fingers are dropped only after Host.Frame, so the frame's scripts still see
            // the Ended touch.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Ended)
                {
                    fingers.Remove(touch.fingerId);
                }
            }
        }
    }

    private void Touch(string[] words)
    {
        int id = int.Parse(words[0]);
        Finger finger;
        // An id with no began gets a throwaway Finger that is never stored, so moved, hold or
        // ended on it changes nothing.
        if (!fingers.TryGetValue(id, out finger))
        {
            finger = new Finger();
        }
        switch (words[1])
        {
            case "began":
                // began replaces any earlier state for the id, clearing its step and ended flag.
                finger = new Finger { position = new Vector2(Number(words[2]), Number(words[3])), began = true };
                fingers[id] = finger;
                break;
            case "moved":
                // The step repeats on every later frame until hold or ended; nothing moves until
                // frames run.
                finger.step = new Vector2(Number(words[2]), Number(words[3]));
                break;
            case "hold":
                finger.step = Vector2.zero;
                break;
            case "ended":
                finger.ended = true;
                break;
        }
    }

    // What a button or pointer event does: [OBJECT/]COMPONENT.METHOD [ARG].
    private static void Call(string rest)
    {
        int slash = rest.IndexOf('/');
        int dot = rest.IndexOf('.', slash + 1);
        int space = rest.IndexOf(' ', dot);
        // Parsing example: "A/B.C D E" gives object A, component B, method C and argument "D E";
        // without a slash any object name matches.
        string objectName = slash >= 0 ? rest.Substring(0, slash) : null;
        string component = rest.Substring(slash + 1, dot - slash - 1);
        string method = space >= 0 ? rest.Substring(dot + 1, space - dot - 1) : rest.Substring(dot + 1);
        string arg = space >= 0 ? rest.Substring(space + 1) : "";
        foreach (MonoBehaviour mb in Host.Active<MonoBehaviour>())
        {
            // Only the first active behaviour matching by class name, and by object name when one
            // is given, is tried; a missing method there ends the search.
            if (mb.GetType().Name == component && (objectName == null || mb.name == objectName))
            {
                MethodInfo m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                if (m == null)
                {
                    System.Console.WriteLine("No method " + method + " on " + component);
                    return;
                }
                // A method with parameters gets the argument text as its single string; one
                // without gets none, and the text is ignored.
                Host.Run(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg }));
                return;
            }
        }
        System.Console.WriteLine("No active " + component + " in the scene");
    }

    // OBJECT VALUE, where the object's name may hold spaces: the longest active name that fits.
    private static void Named<T>(string rest, System.Action<T, string> set) where T : Component
    {
        T target = null;
        foreach (T c in Host.Active<T>())
        {
            // The longest matching name wins, so with both "A" and "A B" active, "A B 3" picks "A
            // B" and passes "3". A name matches only as the whole text or when followed by a
            // space.
            if ((rest == c.name || rest.StartsWith(c.name + " ")) && (target == null || c.name.Length > target.name.Length))
            {
                target = c;
            }
        }
        if (target == null)
        {
            System.Console.WriteLine("No active " + typeof(T).Name + " for " + rest);
            return;
        }
        set(target, rest.Substring(target.name.Length).Trim());
    }

    // The screen: each active object under the Canvas with what it shows, and the GUI labels.
    public static void Show()
    {
        foreach (GameObject go in Host.Objects())
        {
            if (go.name == "Canvas" && go.transform.parent == null && go.activeInHierarchy)
            {
                Show(go.transform, 0);
            }
        }
        foreach (string label in GUI.labels)
        {
            System.Console.WriteLine("label: " + label);
        }
    }

    private static void Show(Transform t, int depth)
    {
        string line = new string(' ', depth * 2) + t.name;
        Text text = t.GetComponent<Text>();
        if (text != null)
        {
            line += ": \"" + text.text + "\"" + (text.color == Color.white ? "" : " " + text.color);
        }
        Slider slider = t.GetComponent<Slider>();
        if (slider != null)
        {
            line += " [slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]";
        }
        InputField field = t.GetComponent<InputField>();
        if (field != null)
        {
            line += " [input \"" + field.text + "\"]";
        }
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (group != null)
        {
            line += " [alpha " + group.alpha.ToString("F2", CultureInfo.InvariantCulture) + "]";
        }
        Image image = t.GetComponent<Image>();
        if (image != null && image.enabled && image.color != Color.white)
        {
            line += " [image " + image.color + "]";
        }
        System.Console.WriteLine(line);
        foreach (Transform child in t)
        {
            // Children are checked with activeSelf, so an inactive child and everything under it
            // are skipped.
            if (child.gameObject.activeSelf)
            {
                Show(child, depth + 1);
            }
        }
    }

    // The renderer's stand-in: each active object with the tag, where it is, how it is turned, its material.
    public static void Scene(string tag)
    {
        // Rotation prints as eulerAngles, each in 0 to 360, so a turn of -90 about y shows as 270.
        foreach (GameObject go in GameObject.FindGameObjectsWithTag(tag))
        {
            MeshRenderer mesh = go.GetComponent<MeshRenderer>();
            System.Console.WriteLine(go.name + " " + go.transform.position + " turned " + go.transform.rotation.eulerAngles + (mesh == null ? "" : " " + mesh.material.name));
        }
    }
}
