/*
 * Drives the game without the engine. Main reads options, sets EngineLoop's data path and
 * platform, registers HostScenes, loads the first scene and steps two frames, then reads commands
 * from standard input one line at a time. Run turns each command into key changes on EngineLoop
 * followed by Step. Step advances the frames, prints any exception a frame throws instead of
 * stopping, and ends the run once EngineLoop reports a quit request. Show builds the text snapshot
 * of the scene tree that the show command prints.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part. Sets the data folder and platform, registers the scene
    /// builders, loads the first scene and runs frames as typed commands ask (see Usage).
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: Host [--data DIR] [--platform NAME] [--scene NAME]\n" +
            "commands (one a line):\n" +
            "  press KEY    key down for one frame, up the next (2 frames)\n" +
            "  hold KEY     key down from now on, then 1 frame\n" +
            "  release KEY  key up from now on, then 1 frame\n" +
            "  wait N       N frames (1/60 s each)\n" +
            "  show         active scene, selected UI object, active objects (no frame)\n" +
            "  quit         end the run\n" +
            "KEY is a KeyCode name, any case (Return, Space, Escape, UpArrow, W ...).";

        public static int Main(string[] args)
        {
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
            string scene = "Main Menu";
            for (int i = 0; i < args.Length; i++)
            {
                // value is null when the option is the last argument; --platform reports that
                // itself, the others are caught by the check after the switch.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data":
                        data = value;
                        i++;
                        break;
                    case "--platform":
                        // TryParse ignores case and also accepts numbers, so "999" would parse to
                        // a RuntimePlatform value with no name; IsDefined refuses it.
                        if (value == null || !Enum.TryParse(value, true, out platform) || !Enum.IsDefined(typeof(RuntimePlatform), platform))
                        {
                            Console.Error.WriteLine("unknown platform '" + value + "'; one of: " + string.Join(", ", Enum.GetNames(typeof(RuntimePlatform))));
                            return 2;
                        }
                        i++;
                        break;
                    case "--scene":
                        scene = value;
                        i++;
                        break;
                    case "--help":
                    case "-h":
                        Console.WriteLine(Usage);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown option '" + args[i] + "'\n" + Usage);
                        return 2;
                }
                // An option takes its value by i++, so i reaching the end means the value was
                // missing: for args { "--scene" }, i goes from 0 to 1, which equals Length, and
                // the message names args[0].
                if (i >= args.Length)
                {
                    Console.Error.WriteLine("option " + args[i - 1] + " needs a value\n" + Usage);
                    return 2;
                }
            }

            // GetFullPath makes a relative --data folder absolute against the current directory.
            EngineLoop.PersistentDataPath = Path.GetFullPath(data);
            EngineLoop.Platform = platform;
            HostScenes.RegisterAll();
            SceneManager.LoadScene(scene);
            // The load happens at the end of the first frame; the second runs the scene's Start.
            if (!Step(2))
            {
                // A quit during the first two frames ends the run with exit code 0.
                return 0;
            }

            // Commands are echoed only when input comes from a file or pipe, so the output reads
            // as a transcript; typed commands are already visible on the terminal.
            bool echo = Console.IsInputRedirected;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped, so a command script can carry
                // notes.
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (echo)
                {
                    Console.WriteLine("> " + line);
                }
                if (!Run(line))
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>Applies one command; false when the run ends.</summary>
        public static bool Run(string line)
        {
            // The split makes at most two parts, the command and the rest. Main passes only
            // trimmed, non-empty lines, so words[0] exists.
            string[] words = line.Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words[0].ToLowerInvariant();
            string argument = words.Length > 1 ? words[1].Trim() : null;
            KeyCode key;
            switch (command)
            {
                case "press":
                    if (!ParseKey(argument, out key))
                    {
                        // ParseKey has already printed the message; no frame runs and the session
                        // goes on.
                        return true;
                    }
                    EngineLoop.Press(key);
                    // Two frames: the key is down in the first and goes up in the second, as the
                    // usage text says.
                    return Step(2);
                case "hold":
                    if (!ParseKey(argument, out key))
                    {
                        return true;
                    }
                    EngineLoop.SetKey(key, true);
                    return Step(1);
                case "release":
                    if (!ParseKey(argument, out key))
                    {
                        return true;
                    }
                    EngineLoop.SetKey(key, false);
                    return Step(1);
                case "wait":
                    int frames;
                    // Non-numbers and negative counts are refused. 0 is accepted and runs no
                    // frame, so Step returns true.
                    if (argument == null || !int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out frames) || frames < 0)
                    {
                        Console.WriteLine("wait needs a number of frames");
                        return true;
                    }
                    return Step(frames);
                case "show":
                    Console.Write(Show());
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command '" + words[0] + "'\n" + Usage);
                    return true;
            }
        }

        private static bool ParseKey(string name, out KeyCode key)
        {
            // The digit check refuses names like "3", which Enum.TryParse would read as a numeric
            // value; IsDefined then drops numbers that have no named key, such as "-1". Digit keys
            // still parse by their names, e.g. Alpha1.
            if (name != null && !char.IsDigit(name[0]) && Enum.TryParse(name, true, out key) && Enum.IsDefined(typeof(KeyCode), key))
            {
                return true;
            }
            key = KeyCode.None;
            Console.WriteLine("unknown key '" + name + "' (a KeyCode name, e.g. Return, Space, Escape, UpArrow, W)");
            return false;
        }

        /// <summary>Runs frames one by one; false once Application.Quit was called.</summary>
        private static bool Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Each frame is guarded on its own, so an exception is printed and the remaining
                // frames still run.
                try
                {
                    EngineLoop.Step();
                }
                catch (Exception e)
                {
                    Console.WriteLine("frame error: " + e);
                }
                // Checked after every frame, so no frame runs once Application.Quit has been
                // called.
                if (EngineLoop.QuitRequested)
                {
                    Console.WriteLine("Application quit");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The active scene, the selected UI object, then every active object (indented under its
        /// parent) with its world position and the text it shows (a checkbox shows [x] or [ ], a
        /// slider its value).
        /// </summary>
        public static string Show()
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("scene: " + SceneManager.GetActiveScene().name + "  (frame " + Time.frameCount + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + ")");
            EventSystem system = EventSystem.current;
            GameObject selected = system != null ? system.currentSelectedGameObject : null;
            text.AppendLine("selected: " + (selected != null ? PathOf(selected.transform) : "(none)"));
            // A walk starts only at roots and ShowTree reaches the children, so each object is
            // printed once, under its parent.
            foreach (Transform transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform.parent == null)
                {
                    ShowTree(transform, 0, text);
                }
            }
            return text.ToString();
        }

        private static void ShowTree(Transform transform, int depth, StringBuilder text)
        {
            // An inactive object's children are inactive in the hierarchy too, so returning here
            // leaves out the whole subtree.
            if (!transform.gameObject.activeInHierarchy)
            {
                return;
            }
            Vector3 p = transform.position;
            // The indent is two spaces plus two per level: a root gets 2 spaces, its child 4.
            text.Append(' ', 2 + depth * 2);
            text.Append(transform.name);
            // Uses at most two decimals and the invariant culture, e.g. (1.5, -200).
            text.Append(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##})", p.x, p.y));
            string shown = ShownText(transform.gameObject);
            if (shown != null)
            {
                // Newlines are escaped so each object stays on one output line.
                text.Append(" \"" + shown.Replace("\n", "\\n") + "\"");
            }
            text.AppendLine();
            foreach (Transform child in transform)
            {
                ShowTree(child, depth + 1, text);
            }
        }

        private static string ShownText(GameObject go)
        {
            // Checked in the order Text, TextMesh, Toggle, Slider, and the first match wins. A
            // disabled Text is passed over, so the later checks still run.
            Text label = go.GetComponent<Text>();
            if (label != null && label.enabled)
            {
                return label.text;
            }
            TextMesh mesh = go.GetComponent<TextMesh>();
            if (mesh != null)
            {
                return mesh.text;
            }
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                return toggle.isOn ? "[x]" : "[ ]";
            }
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
            {
                return slider.value.ToString("0.00", CultureInfo.InvariantCulture);
            }
            return null;
        }

        private static string PathOf(Transform transform)
        {
            // Recurses up to the root first, giving "Root/Child/Grandchild".
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }
    }
}
