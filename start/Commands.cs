using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands that stand in for the touch screen: call, touch, wait, show, quit. Frames
/// run in real time, or with a fixed delta when one is given (tests).
/// </summary>
public class Commands
{
    const float FrameTime = 1f / 60f;

    readonly TextWriter _out;
    readonly float _fixedDelta;
    readonly Stopwatch _clock = Stopwatch.StartNew();
    double _lastFrame;

    public bool Quit { get; private set; }

    public Commands(TextWriter output = null, float fixedDelta = 0f)
    {
        _out = output ?? Console.Out;
        _fixedDelta = fixedDelta;
    }

    /// <summary>Runs one frame: with the fixed delta, or paced at 60 fps with the real time passed.</summary>
    public void Frame()
    {
        if (_fixedDelta > 0)
        {
            PlayerLoop.RunFrame(_fixedDelta);
            return;
        }
        double wait = _lastFrame + FrameTime - _clock.Elapsed.TotalSeconds;
        if (wait > 0)
            Thread.Sleep(TimeSpan.FromSeconds(wait));
        double now = _clock.Elapsed.TotalSeconds;
        float dt = (float)Math.Min(now - _lastFrame, 1f / 3f);
        _lastFrame = now;
        PlayerLoop.RunFrame(dt);
    }

    /// <summary>Runs frames for that many seconds of game time.</summary>
    public void Wait(float seconds)
    {
        if (_fixedDelta > 0)
        {
            for (float t = 0; t < seconds; t += _fixedDelta)
                Frame();
            return;
        }
        double end = _clock.Elapsed.TotalSeconds + seconds;
        while (_clock.Elapsed.TotalSeconds < end)
            Frame();
    }

    /// <summary>Executes one command line; a wrong one prints why and changes nothing.</summary>
    public void Execute(string line)
    {
        var words = (line ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
            return;
        try
        {
            switch (words[0])
            {
                case "call" when words.Length >= 2:
                    Call(words[1], words.Skip(2).ToArray());
                    break;
                case "touch" when words.Length == 4:
                    Touch(words[1], new Vector2(Number(words[2]), Number(words[3])));
                    break;
                case "wait" when words.Length == 2:
                    Wait(Number(words[1]));
                    break;
                case "show":
                    Show(words.Length > 1 ? words[1] : null);
                    break;
                case "quit":
                    Quit = true;
                    break;
                default:
                    _out.WriteLine("usage: call <Type>[<n>|<name>].<Method> [args] | touch down|move|up <x> <y> | wait <seconds> | show [Type[<n>|<name>] | object] | quit");
                    break;
            }
        }
        catch (Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            _out.WriteLine("error: " + e.Message);
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Touch(string phase, Vector2 position)
    {
        switch (phase)
        {
            case "down": Input.TouchDown(position); break;
            case "move": Input.TouchMove(position); break;
            case "up": Input.TouchUp(position); break;
            default: throw new ArgumentException("touch takes down, move or up");
        }
    }

    /// <summary>
    /// Calls a public method on the active component of a type (or the one named by index or object
    /// name in brackets), converting the arguments.
    /// </summary>
    void Call(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        if (dot <= 0)
            throw new ArgumentException("call takes <Type>.<Method>");
        var comp = Target(target.Substring(0, dot));
        var type = comp.GetType();
        string name = target.Substring(dot + 1);
        var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == name && Fits(m, args.Length)).ToList();
        if (methods.Count == 0)
            throw new ArgumentException($"{type.Name} has no public method {name} taking {args.Length} argument(s)");
        Exception last = null;
        foreach (var m in methods)
        {
            object[] values;
            try { values = Convert(m.GetParameters(), args); }
            catch (Exception e) { last = e; continue; }
            var result = m.Invoke(comp, values);
            if (result is Task task)
                task.ContinueWith(t => _out.WriteLine($"error: {type.Name}.{name}: {t.Exception.GetBaseException().Message}"),
                    TaskContinuationOptions.OnlyOnFaulted);
            else if (m.ReturnType != typeof(void))
                _out.WriteLine(Describe(result));
            return;
        }
        throw last;
    }

    static bool Fits(MethodInfo m, int count)
    {
        var ps = m.GetParameters();
        return count <= ps.Length && count >= ps.Count(p => !p.IsOptional)
            || ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(string) && count > ps.Length;
    }

    static object[] Convert(ParameterInfo[] ps, string[] args)
    {
        if (args.Length > ps.Length)
            args = args.Take(ps.Length - 1).Append(string.Join(" ", args.Skip(ps.Length - 1))).ToArray();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? ConvertOne(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
        return values;
    }

    static object ConvertOne(string word, Type type)
    {
        if (type == typeof(string))
            return word;
        if (type.IsEnum)
            return Enum.Parse(type, word, true);
        if (type == typeof(bool))
            return bool.Parse(word);
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>A game type by full name, else by simple name (the one outside a namespace first); null if none.</summary>
    static Type FindType(string name)
    {
        var types = new[] { typeof(GameManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes());
        return types.FirstOrDefault(t => t.FullName == name)
            ?? types.Where(t => t.Name == name).OrderBy(t => t.Namespace != null).FirstOrDefault();
    }

    /// <summary>
    /// "Type" is the active component of that type; "Type[n]" the n-th (from 0) in the scene, and
    /// "Type[name]" the one on the object of that name or path, hidden ones included.
    /// </summary>
    static Component Target(string target)
    {
        int open = target.IndexOf('[');
        string typeName = open > 0 && target.EndsWith("]") ? target.Substring(0, open) : target;
        var type = FindType(typeName) ?? throw new ArgumentException("no type " + typeName);
        if (!typeof(Component).IsAssignableFrom(type))
            throw new ArgumentException(type.Name + " is not a component");
        if (typeName == target)
            return Active(type);
        string which = target.Substring(open + 1, target.Length - open - 2);
        var all = InScene(type).ToList();
        return (int.TryParse(which, out int n) ? all.ElementAtOrDefault(n) : all.FirstOrDefault(c => Named(c, which)))
            ?? throw new ArgumentException($"no {target} in the scene ({all.Count} of {type.Name})");
    }

    /// <summary>
    /// The live component of that type, active ones first; else one on a hidden object, as a
    /// button wired in the scene still reaches it (prefabs aside).
    /// </summary>
    static Component Active(Type type)
    {
        var all = Live(type).ToList();
        return all.FirstOrDefault(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
            ?? all.FirstOrDefault()
            ?? InScene(type).FirstOrDefault()
            ?? throw new ArgumentException("no " + type.Name + " in the scene");
    }

    /// <summary>The components of that type in the scene, hidden ones too, prefabs aside, in the order they were made.</summary>
    static IEnumerable<Component> InScene(Type type)
    {
        return UnityEngine.Object.FindObjectsOfType(type, true).OfType<Component>().Where(c => !Path(c.transform).StartsWith("Prefabs/"));
    }

    static IEnumerable<Component> Live(Type type)
    {
        return UnityEngine.Object.FindObjectsOfType(type).OfType<Component>();
    }

    /// <summary>
    /// Prints the texts on screen and the open panels, the fields of one component, or whether the
    /// objects of that name (or ending in that path) are active.
    /// </summary>
    void Show(string what)
    {
        if (what != null && FindType(what.Split('[')[0]) == null)
        {
            var objects = InScene(typeof(Transform)).Where(t => Named(t, what)).ToList();
            if (objects.Count == 0)
                throw new ArgumentException("no type or object " + what);
            foreach (var t in objects)
                _out.WriteLine($"  {Path(t.transform)}: {State(t.gameObject)}");
            return;
        }
        if (what != null)
        {
            var comp = Target(what);
            for (var t = comp.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
                        _out.WriteLine($"  {f.Name} = {Describe(f.GetValue(comp))}");
            return;
        }
        var panels = Live(typeof(RectTransform)).Select(c => c.transform)
            .Where(t => t.parent != null && t.parent.parent == null && t.parent.name == "Canvas" && OnScreen(t) && !SceneKit.AtRest(t.GetComponent<Animator>())).ToList();
        _out.WriteLine("panels: " + string.Join(", ", panels.Select(p => p.name)));
        foreach (var text in Live(typeof(Text)).Cast<Text>().Where(t => OnScreen(t.transform) && !string.IsNullOrEmpty(t.text) && panels.Any(p => Path(t.transform).StartsWith(p.name + "/"))))
            _out.WriteLine($"  {Path(text.transform)}: {text.text}");
    }

    /// <summary>Active, and not parked off screen (the panels move up by 10000 to hide).</summary>
    public static bool OnScreen(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
            return false;
        for (; t != null; t = t.parent)
            if (t is RectTransform r && r.anchoredPosition.y >= 5000)
                return false;
        return true;
    }

    /// <summary>Whether the object has that name, or its path ends in that path (e.g. OptionPanelUI/sliderBGM).</summary>
    static bool Named(Component c, string name)
    {
        return ("/" + Path(c.transform)).EndsWith("/" + name);
    }

    static string State(GameObject go)
    {
        return !go.activeInHierarchy ? "inactive" : OnScreen(go.transform) ? "active" : "active, off screen";
    }

    static string Path(Transform t)
    {
        var names = new List<string>();
        for (; t != null && t.name != "Canvas"; t = t.parent)
            names.Insert(0, t.name);
        return string.Join("/", names);
    }

    static string Describe(object value)
    {
        switch (value)
        {
            case null: return "null";
            case GameObject go: return go ? $"GameObject \"{go.name}\" ({State(go)})" : "null (destroyed)";
            case Component c: return c ? $"{c.GetType().Name} \"{c.name}\" ({State(c.gameObject)})" : "null (destroyed)";
            case UnityEngine.Object o: return o ? $"{o.GetType().Name} \"{o.name}\"" : "null (destroyed)";
            case string s: return "\"" + s + "\"";
            case System.Collections.IEnumerable list:
                return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
            default: return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
