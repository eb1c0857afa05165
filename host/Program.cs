// The start (does Unity's part): registers the layer table, prefabs and scenes, loads the first scene and
// then plays the keyboard, mouse and screen: it reads commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// Runs a game scene as a console program. Main either starts the Photon server mode or calls
/// Setup, loads a scene, runs one frame and then executes one command per input line until input
/// ends or a quit is requested. Execute parses a command and changes engine input (mouse, buttons,
/// axes, pause) or acts on a UI widget found by name through FindActive, then runs a frame. Click
/// and TypeInto call NGUI callbacks directly, and Report logs whatever they throw without stopping
/// the loop. Show prints the scene state: the camera, the widgets under UI Root, a sorted count of
/// visible world sprites, audio and IMGUI labels.
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // The Photon server stand-in runs as its own process, started by this program.
        if (args.Length > 0 && args[0] == "PhotonServer")
        {
            // A first argument of "PhotonServer" runs only the server loop and returns its exit
            // code, with no scene setup.
            return PhotonServer.Run();
        }
        Setup();
        // The first argument names the scene to load, and "Main menu" is used without one; if the
        // loaded level name is still empty after the load, the program exits with 1.
        Engine.LoadScene(args.Length > 0 ? args[0] : "Main menu");
        if (string.IsNullOrEmpty(Application.loadedLevelName))
        {
            return 1;
        }
        // One frame runs before any command is read, so the scene's first Start and Update have
        // happened before the first show.
        Engine.RunFrame();

        string line;
        // The loop ends when input runs out (ReadLine returns null) or when game code requests a
        // quit.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try
            {
                // The frame count lets the loop tell commands that ran frames from show, which
                // runs none and so never gets the extra frame.
                int frame = Time.frameCount;
                Execute(line);
                // A frame that loaded a scene is followed by the new scene's first frame (Start, Update), which
                // Unity runs before it draws the scene.
                if (Time.frameCount != frame && Time.timeSinceLevelLoad == 0f && !Engine.QuitRequested)
                {
                    Engine.RunFrame();
                }
            }
            catch (Exception e)
            {
                // An exception from one command is logged and the loop goes on with the next line.
                Report(e);
            }
        }
        return 0;
    }

    // Unity's part before the first scene: the layer table, the screen, the mouse, the prefabs and the scenes.
    public static void Setup()
    {
        // The invariant culture makes float parsing and printing use "." as the decimal point,
        // whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        // These names must match the ones the scenes and prefabs look up with
        // LayerMask.NameToLayer: "Planet" and the four soldier layers, 9 to 12, in blue, yellow,
        // green, red order.
        Engine.SetLayer(8, "Planet");
        Engine.SetLayer(9, "Soldier/Blue");
        Engine.SetLayer(10, "Soldier/Yellow");
        Engine.SetLayer(11, "Soldier/Green");
        Engine.SetLayer(12, "Soldier/Red");
        Engine.SetScreen(960, 640);
        // The mouse starts over the middle of the screen, away from the edges that pan the camera.
        Engine.SetMouse(480, 320);

        // Prefabs register first because the scene builders read Prefabs.LevelSlot, ExplosionPiece
        // and PerformanceSoldier when they run.
        Prefabs.Register();
        MainMenuScene.Register();
        DefaultScene.Register();
        DevScenes.Register();
    }

    // Runs one command line; every command but show and wait is followed by one frame.
    internal static void Execute(string line)
    {
        // The command is the first word, rest is everything after it, and words is rest split on
        // spaces; for "mouse 480 320" that gives "mouse", "480 320" and ["480", "320"].
        string text = line.Trim();
        if (text.Length == 0)
        {
            return;
        }
        int space = text.IndexOf(' ');
        string command = space < 0 ? text : text.Substring(0, space);
        string rest = space < 0 ? "" : text.Substring(space + 1).Trim();
        string[] words = rest.Length == 0 ? new string[0] : rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float a, b;

        // A known command with the wrong number or form of arguments breaks out of the switch and
        // is reported as an unknown command, just as an unknown word is.
        switch (command)
        {
            case "show":
                Show();
                return;
            case "wait":
                // wait hands its number to Engine.Run without parsing it further.
                if (words.Length != 1 || !Number(words[0], out a))
                {
                    break;
                }
                Engine.Run(a);
                return;
            case "click":
                if (words.Length == 0)
                {
                    break;
                }
                // The whole rest is the name, so "click" accepts names or paths that contain
                // spaces.
                bool gui = Click(rest);
                Engine.RunFrame();
                // An IMGUI button with that caption took the click in that frame; if none did, it is still armed.
                if (gui && GUILayout.Button(rest))
                {
                    Console.WriteLine("not found: " + rest);
                }
                return;
            case "type":
                if (words.Length == 0)
                {
                    break;
                }
                // TEXT is everything after the single space that follows NAME (it may be empty).
                string typed = line.TrimStart().Substring(command.Length).TrimStart(' ').TrimEnd('\r');
                // For "type name_input Ann  Lee" the text is "Ann  Lee" with its inner spaces
                // kept; "type name_input" alone gives the empty text, and a trailing '\r' from
                // CRLF input is dropped.
                int nameEnd = typed.IndexOf(' ');
                TypeInto(words[0], nameEnd < 0 ? "" : typed.Substring(nameEnd + 1));
                Engine.RunFrame();
                return;
            case "slide":
                if (words.Length != 2 || !Number(words[1], out a))
                {
                    break;
                }
                Slide(words[0], a);
                Engine.RunFrame();
                return;
            case "mouse":
                if (words.Length != 2 || !Number(words[0], out a) || !Number(words[1], out b))
                {
                    break;
                }
                Engine.SetMouse(a, b);
                Engine.RunFrame();
                return;
            case "point":
                if (words.Length != 2 || !Number(words[0], out a) || !Number(words[1], out b))
                {
                    break;
                }
                Point(a, b);
                Engine.RunFrame();
                return;
            case "press":
            case "release":
                if (words.Length != 0)
                {
                    break;
                }
                // Button 0 stays held after press until a release command.
                Engine.SetMouseButton(0, command == "press");
                Engine.RunFrame();
                return;
            case "scroll":
                if (words.Length != 1 || !Number(words[0], out a))
                {
                    break;
                }
                // Scroll is a one-frame impulse: the axis is set for one frame, then reset to 0.
                Engine.SetAxis("Mouse ScrollWheel", a);
                Engine.RunFrame();
                Engine.SetAxis("Mouse ScrollWheel", 0f);
                return;
            case "keys":
                if (words.Length != 2 || !Number(words[0], out a) || !Number(words[1], out b))
                {
                    break;
                }
                // The axes stay at these values through later frames until another keys command
                // changes them.
                Engine.SetAxis("Horizontal", a);
                Engine.SetAxis("Vertical", b);
                Engine.RunFrame();
                return;
            case "pause":
            case "resume":
                if (words.Length != 0)
                {
                    break;
                }
                // The paused state stays until the opposite command.
                Engine.SetApplicationPaused(command == "pause");
                Engine.RunFrame();
                return;
        }
        Console.WriteLine("unknown command: " + text);
    }

    static bool Number(string word, out float value)
    {
        // NumberStyles.Float accepts a sign, a decimal point and an exponent such as "1e2", but
        // not thousands separators.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    // click NAME: the active UI object NAME as NGUI would click it; else the IMGUI button captioned NAME is
    // armed for the next frame (returns true then).
    static bool Click(string name)
    {
        // If no active object has that name, the text is taken as an IMGUI caption and true tells
        // Execute to check after the frame whether a button took it.
        GameObject target = FindActive(name);
        if (target == null)
        {
            Engine.ClickGUIButton(name);
            return true;
        }
        // A disabled button takes no clicks at all.
        UIButton button = target.GetComponent<UIButton>();
        UIImageButton imageButton = target.GetComponent<UIImageButton>();
        // A disabled button returns false without calling anything, so Execute does not print "not
        // found" for it.
        if ((button != null && !button.isEnabled) || (imageButton != null && !imageButton.isEnabled))
        {
            return false;
        }
        UIEventTrigger trigger = target.GetComponent<UIEventTrigger>();
        UIEventTrigger.current = trigger;
        // The callbacks run in order: UIButton.onClick, then the trigger's onClick, then any
        // OnClick method found by SendMessage; current is reset in finally even when one of them
        // throws.
        try
        {
            if (button != null)
            {
                EventDelegate.Execute(button.onClick);
            }
            if (trigger != null)
            {
                EventDelegate.Execute(trigger.onClick);
            }
            target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            UIEventTrigger.current = null;
        }
        return false;
    }

    static void TypeInto(string name, string text)
    {
        GameObject target = FindActive(name);
        UIInput input = target == null ? null : target.GetComponent<UIInput>();
        if (input == null)
        {
            Console.WriteLine("not found: " + name);
            return;
        }
        // The value is set before Submit, so the submit handlers see the typed text.
        input.value = text;
        input.Submit();
    }

    static void Slide(string name, float value)
    {
        GameObject target = FindActive(name);
        UISlider slider = target == null ? null : target.GetComponent<UISlider>();
        if (slider == null)
        {
            Console.WriteLine("not found: " + name);
            return;
        }
        // The slider's value is set directly; the frame that follows in Execute runs the scripts.
        slider.value = value;
    }

    // An exception from game code that the host called directly is logged, as Unity logs it, and play goes on.
    static void Report(Exception e)
    {
        // Exceptions thrown through reflection arrive wrapped, so the loop unwraps them to log the
        // innermost exception that was raised.
        while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
        {
            e = e.InnerException;
        }
        Debug.LogException(e);
    }

    // point X Y: the mouse goes to the screen pixel over world point X,Y.
    static void Point(float x, float y)
    {
        // Point needs the tagged main camera; z = 0 is the world plane the point is taken on.
        Camera camera = Camera.main;
        if (camera == null)
        {
            Console.WriteLine("no main camera");
            return;
        }
        Vector3 screen = camera.WorldToScreenPoint(new Vector3(x, y, 0f));
        Engine.SetMouse(screen.x, screen.y);
    }

    // The active object NAME (or a path ending in NAME, such as slot2/colorPicker): depth-first over the
    // scene roots, UI Root first.
    static GameObject FindActive(string name)
    {
        // A path such as "slot2/colorPicker" is split into its parts, and a bare name is a
        // one-part path.
        string[] path = name.Split('/');
        List<GameObject> roots = new List<GameObject>();
        foreach (GameObject root in Engine.SceneRoots())
        {
            // Insert(0) moves UI Root to the front, so UI widgets win over world objects that have
            // the same name.
            if (root.name == "UI Root")
            {
                roots.Insert(0, root);
            }
            else
            {
                roots.Add(root);
            }
        }
        foreach (GameObject root in roots)
        {
            GameObject found = Search(root.transform, path);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    static GameObject Search(Transform node, string[] path)
    {
        // An inactive object ends the search down its branch, so nothing under a hidden panel can
        // be found, even if it is active itself.
        if (!node.gameObject.activeSelf)
        {
            return null;
        }
        // An object is tested before its children, so the first match in depth-first order wins.
        if (EndsWith(node, path))
        {
            return node.gameObject;
        }
        for (int i = 0; i < node.childCount; i++)
        {
            GameObject found = Search(node.GetChild(i), path);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    static bool EndsWith(Transform node, string[] path)
    {
        // The path is matched upward from the node's own name; for ["slot2", "colorPicker"] the
        // node must be colorPicker and its parent slot2. The path need not reach the root, and
        // running out of parents returns false.
        for (int i = path.Length - 1; i >= 0; i--)
        {
            if (node == null || node.name != path[i])
            {
                return false;
            }
            node = node.parent;
        }
        return true;
    }

    // show: the scene, the camera, the visible NGUI widgets, the world's sprites and the IMGUI labels.
    static void Show()
    {
        // Only UI Root's children are listed as widgets, and every other active root is scanned
        // for world sprites.
        Console.WriteLine("scene " + Application.loadedLevelName);
        Camera camera = Camera.main;
        if (camera != null)
        {
            Vector3 position = camera.transform.position;
            Console.WriteLine("camera " + Fixed(position.x) + " " + Fixed(position.y) + " size " + Fixed(camera.orthographicSize));
        }
        else
        {
            Console.WriteLine("camera none");
        }

        // The ordinal sort keeps the "world:" line in a fixed order from run to run.
        SortedDictionary<string, int> sprites = new SortedDictionary<string, int>(StringComparer.Ordinal);
        foreach (GameObject root in Engine.SceneRoots())
        {
            if (!root.activeSelf)
            {
                continue;
            }
            if (root.name == "UI Root")
            {
                for (int i = 0; i < root.transform.childCount; i++)
                {
                    ShowWidgets(root.transform.GetChild(i), "");
                }
            }
            else
            {
                CountSprites(root.transform, sprites);
            }
        }

        StringBuilder world = new StringBuilder("world: ");
        // An empty count prints "world: none", and the loop then adds nothing.
        if (sprites.Count == 0)
        {
            world.Append("none");
        }
        bool first = true;
        foreach (KeyValuePair<string, int> entry in sprites)
        {
            world.Append(first ? "" : ", ").Append(entry.Key).Append(' ').Append(entry.Value);
            first = false;
        }
        Console.WriteLine(world.ToString());

        Console.WriteLine("audio: volume " + Fixed(AudioListener.volume) + "; " + string.Join(", ", Engine.Sounding()));

        foreach (string label in Engine.GUILabels)
        {
            Console.WriteLine("gui: " + Quote(label));
        }
    }

    static void ShowWidgets(Transform node, string parentPath)
    {
        GameObject go = node.gameObject;
        if (!go.activeSelf)
        {
            return;
        }
        // Paths are built from UI Root's children down, so the quit button shows as
        // "menu/btn_quit"; one object can print several lines, one for each widget kind it
        // carries.
        string path = parentPath + go.name;
        UILabel label = go.GetComponent<UILabel>();
        if (label != null && label.enabled)
        {
            Console.WriteLine(path + ": label " + Quote(label.text));
        }
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null && sprite.enabled)
        {
            Console.WriteLine(path + ": sprite " + sprite.spriteName);
        }
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && button.enabled)
        {
            Console.WriteLine(path + ": button " + (button.isEnabled ? "enabled" : "disabled"));
        }
        UIImageButton imageButton = go.GetComponent<UIImageButton>();
        if (imageButton != null && imageButton.enabled)
        {
            Console.WriteLine(path + ": button " + (imageButton.isEnabled ? "enabled" : "disabled"));
        }
        UIInput input = go.GetComponent<UIInput>();
        if (input != null && input.enabled)
        {
            Console.WriteLine(path + ": input " + Quote(input.value));
        }
        UISlider slider = go.GetComponent<UISlider>();
        if (slider != null && slider.enabled)
        {
            Console.WriteLine(path + ": slider " + Fixed(slider.value));
        }
        UICenterOnChild center = go.GetComponent<UICenterOnChild>();
        if (center != null && center.enabled && center.centeredObject != null)
        {
            Console.WriteLine(path + ": centred on " + center.centeredObject.name);
        }
        for (int i = 0; i < node.childCount; i++)
        {
            ShowWidgets(node.GetChild(i), path + "/");
        }
    }

    static void CountSprites(Transform node, SortedDictionary<string, int> sprites)
    {
        GameObject go = node.gameObject;
        if (!go.activeSelf)
        {
            return;
        }
        SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
        // A sprite counts only if its object and renderer are active and enabled, it has a sprite,
        // its alpha is above 0, and its position is on screen; fully transparent copies such as
        // the planet's fade sprite are left out.
        if (renderer != null && renderer.enabled && renderer.sprite != null && renderer.color.a > 0f && OnScreen(node.position))
        {
            // A sprite tinted away from white (a highlight, a team colour) is counted apart.
            Color tint = renderer.color;
            // The tint check uses only r, g and b, so "planet-blue" tinted in any of them is
            // counted under "planet-blue (tinted)".
            string name = renderer.sprite.name + (tint.r < 1f || tint.g < 1f || tint.b < 1f ? " (tinted)" : "");
            sprites.TryGetValue(name, out int count);
            sprites[name] = count + 1;
        }
        for (int i = 0; i < node.childCount; i++)
        {
            CountSprites(node.GetChild(i), sprites);
        }
    }

    static bool OnScreen(Vector3 position)
    {
        Camera camera = Camera.main;
        if (camera == null)
        {
            // With no main camera, every position counts as on screen.
            return true;
        }
        Vector3 screen = camera.WorldToScreenPoint(position);
        // The bounds are inclusive, so a point exactly on the screen edge counts.
        return screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
    }

    static string Fixed(float value)
    {
        // Numbers always print with two decimals, so 12 prints as "12.00".
        return value.ToString("0.00", CultureInfo.InvariantCulture);
    }

    static string Quote(string text)
    {
        // Null prints as "" and newlines are escaped as \n, so each label or input stays on one
        // output line.
        return "\"" + (text ?? "").Replace("\n", "\\n") + "\"";
    }
}
