/*
 * Drives the game from a text script. The constructor reads the options, sets the phone accounts
 * that the sign-in services hand out, starts the engine on the save folder and builds the scene,
 * which fills the button table through Bind. Play passes each input line to Command until input
 * ends or the game asks to quit, then stops the engine. Every command acts through the engine:
 * frames advances time, tap runs a bound handler once the button can be pressed, swipe and key
 * feed input over several frames, and show prints the scene using reflection and Format.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: starts the engine on the save folder, builds the scene, gives the phone's
/// accounts to the sign-in services and plays the commands (frames, tap, swipe, key, show).
/// </summary>
public class Host
{
    /// <summary>
    /// Handlers keyed by the button object's name. Bind overwrites the handler when a name repeats,
    /// and Tap looks the name up here after finding the object in the scene.
    /// </summary>
    readonly Dictionary<string, Action> buttons = new Dictionary<string, Action>();

    public MainManager Main { get; private set; }

    /// <summary>args: SAVE_DIR [--editor] [--google NAME ID_TOKEN IMAGE_URL | --no-google]
    /// [--facebook ID NAME TOKEN | --no-facebook]</summary>
    public Host(string[] args)
    {
        // Defaults used when no option changes them: an Android phone with a Play Games account
        // and a Facebook account both signed in.
        var platform = RuntimePlatform.Android;
        // A file URI for player.png beside this assembly, used as the default Play Games player's
        // image.
        string image = new Uri(Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "player.png")).AbsoluteUri;
        PlayGamesPlatform.PhonePlayer = new PlayGamesLocalUser("Play Games Player", "play-games-id-token", image);
        FB.PhoneAccount = new FacebookAccount { id = "100001", name = "Facebook Player", token = "facebook-access-token" };
        // Starts at 1 because args[0] is the save folder. --google and --facebook advance i past
        // their three values, and too few words throw IndexOutOfRangeException. A later option
        // overrides an earlier one: for example, --google A B C --no-google leaves no Play Games
        // player.
        for (int i = 1; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--editor": platform = RuntimePlatform.WindowsEditor; break;
                case "--google": PlayGamesPlatform.PhonePlayer = new PlayGamesLocalUser(args[++i], args[++i], args[++i]); break;
                case "--no-google": PlayGamesPlatform.PhonePlayer = null; break;
                case "--facebook": FB.PhoneAccount = new FacebookAccount { id = args[++i], name = args[++i], token = args[++i] }; break;
                case "--no-facebook": FB.PhoneAccount = null; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        // Runs only after every option has been read, so an unknown option throws before the
        // engine starts.
        Engine.Start(args[0], platform);
        Main = SceneBuilder.Build(this);
    }

    /// <summary>Plays the commands to their end or to Application.Quit, then stops the engine.</summary>
    public static Host Play(string[] args, TextReader commands)
    {
        var host = new Host(args);
        string line;
        // The loop stops at the first line after which quit was requested, and the rest of the
        // script is left unread.
        while ((line = commands.ReadLine()) != null && host.Command(line)) { }
        Engine.Stop();
        return host;
    }

    public void Bind(GameObject button, Action handler) { buttons[button.name] = handler; }

    /// <summary>Runs one command; false once the game has quit.</summary>
    public bool Command(string line)
    {
        // Runs of spaces and tabs separate words, so a blank line or a line starting with # does
        // nothing. A missing word throws IndexOutOfRangeException; for example, "swipe 0 0 10" has
        // no frame count.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "frames": Frames(int.Parse(words[1])); break;
            case "tap": Tap(words[1]); break;
            case "swipe": Swipe(new Vector2(float.Parse(words[1]), float.Parse(words[2])), new Vector2(float.Parse(words[3]), float.Parse(words[4])), int.Parse(words[5])); break;
            // Takes a KeyCode name and an optional frame count that defaults to 1; for example,
            // "key Space 3" holds Space for three frames.
            case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words.Length > 2 ? int.Parse(words[2]) : 1); break;
            case "show": if (words.Length > 1) Show(words[1]); else Show(); break;
            default: Console.WriteLine("unknown command: " + line); break;
        }
        // Checked after every command, so a handler that quits ends Play straight away.
        return !Engine.QuitRequested;
    }

    void Frames(int count)
    {
        // Stops early once quit is requested, so "frames 100" may run fewer than 100 frames.
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Frame();
    }

    /// <summary>
    /// Returns the first object with that name, so names must be unique for tap and show to reach
    /// the intended object.
    /// </summary>
    static GameObject Find(string name) { return Engine.SceneObjects().FirstOrDefault(g => g.name == name); }

    void Tap(string name)
    {
        GameObject go = Find(name);
        // Prints a message instead of throwing when the name is unknown or unbound, when the
        // object is inactive in the hierarchy (for example a button under a hidden panel), or when
        // its Button component is disabled. Only then does it run the handler through Engine.Run.
        if (go == null || !buttons.ContainsKey(name)) Console.WriteLine("tap " + name + ": there is no such button");
        else if (!go.activeInHierarchy) Console.WriteLine("tap " + name + ": cannot be tapped, it is not active");
        else if (!go.GetComponent<Button>().enabled) Console.WriteLine("tap " + name + ": cannot be tapped, the button is disabled");
        else Engine.Run(buttons[name]);
    }

    void Swipe(Vector2 from, Vector2 to, int frames)
    {
        // Began and Ended take one frame each, with frames-1 evenly spaced Moved steps between
        // them. For example, "swipe 0 0 100 0 4" sends Began (0,0), Moved (25,0), (50,0), (75,0)
        // and Ended (100,0): five frames. A count of 1 or less sends no Moved step.
        Engine.Touch(TouchPhase.Began, from);
        Frames(1);
        for (int i = 1; i < frames; i++)
        {
            Engine.Touch(TouchPhase.Moved, Vector3.Lerp(from, to, (float)i / frames));
            Frames(1);
        }
        Engine.Touch(TouchPhase.Ended, to);
        Frames(1);
        Engine.Touch(null, to);
    }

    void Key(KeyCode key, int frames)
    {
        // The key is held for the given number of frames; the release runs no frame of its own.
        Engine.Key(key, true);
        Frames(frames);
        Engine.Key(key, false);
    }

    /// <summary>One line for each active object that shows something, then the GUI labels.</summary>
    void Show()
    {
        // Skips inactive objects, collects what each remaining object shows, and prints the object
        // only when something was collected.
        foreach (GameObject go in Engine.SceneObjects().Where(g => g.activeInHierarchy))
        {
            var shown = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                // Text and Image are listed only while enabled. TextMesh and SpriteRenderer are
                // listed in any state, and Button is always listed together with its enabled
                // state.
                if (c is Text text && text.enabled) shown.Add(Format(text.text));
                if (c is TextMesh mesh) shown.Add(Format(mesh.text));
                if (c is Image image && image.enabled)
                    shown.Add("fill " + Format(image.fillAmount) + " colour " + image.color + (image.sprite ? " sprite " + Format(image.sprite) : ""));
                if (c is SpriteRenderer sprite) shown.Add("colour " + sprite.color + (sprite.sprite ? " sprite " + Format(sprite.sprite) : ""));
                if (c is Button button) shown.Add(button.enabled ? "button" : "button (disabled)");
            }
            if (shown.Count > 0) Console.WriteLine(go.name + ": " + string.Join("; ", shown));
        }
        foreach (string label in Engine.Labels) Console.WriteLine("[gui] " + label);
    }

    /// <summary>One object in full: its pose and the public values of each component.</summary>
    void Show(string name)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            Console.WriteLine("show " + name + ": there is no such object");
            return;
        }
        Transform t = go.transform;
        // The two values differ when a parent is inactive; for example, a button inside the hidden
        // home_panel prints active False (self True).
        Console.WriteLine(name + ": active " + go.activeInHierarchy + " (self " + go.activeSelf + ")");
        Console.WriteLine("  position " + t.position + " rotation " + t.rotation.eulerAngles + " scale " + t.localScale);
        foreach (Component c in go.GetComponents<Component>())
        {
            var values = new List<string>();
            // Walks from the component's own type up through its base classes and stops before
            // Component or Transform, so a Transform lists nothing here. DeclaredOnly keeps each
            // member at the class that declares it, and indexers are skipped because they need
            // arguments.
            for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (MemberInfo member in type.GetFields(flags).Cast<MemberInfo>().Concat(type.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0)))
                {
                    object value = member is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)member).GetValue(c);
                    string formatted = Format(value);
                    // Members that Format cannot render, such as a plain class or a non-primitive
                    // struct, are left out.
                    if (formatted != null) values.Add(member.Name + " " + formatted);
                }
            }
            if (values.Count > 0) Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", values));
        }
    }

    static string Format(object value)
    {
        // Case order matters. string comes before IEnumerable because a string is enumerable, and
        // Material and Sprite come before the general UnityEngine.Object case.
        switch (value)
        {
            case null: return "null";
            case string s: return "\"" + s + "\"";
            // Up to three decimals in invariant culture: 0.33333f gives 0.333 and 2f gives 2.
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            case Material m:
                return m.name + " {" + string.Join(", ", m.colors.Select(p => p.Key + " " + p.Value).Concat(m.floats.Select(p => p.Key + " " + Format(p.Value)))) + "}";
            case Sprite s: return s.name + " " + s.rect.width + "x" + s.rect.height;
            // An object whose bool conversion is false prints as null.
            case UnityEngine.Object o: return o ? o.name : "null";
            case Quaternion q: return q.eulerAngles.ToString();
            // Elements are formatted recursively; an element that Format cannot render becomes an
            // empty entry.
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            case Vector2 _: case Vector3 _: case Color _: case Enum _: return value.ToString();
        }
        // Other primitives, such as int, double and bool, use invariant culture. Anything else
        // gives null, which Show(name) drops.
        return value.GetType().IsPrimitive ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
    }
}
