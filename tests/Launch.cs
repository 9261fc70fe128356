using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One launch of the game through the example host, from fresh process state: the host, the game and
/// the stand-ins are loaded into a load context of their own, as a new process would load them.
/// </summary>
sealed class Launch
{
    sealed class GameContext : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return name.Name == "Example" || name.Name == "Game" || name.Name == "Stubs" ? LoadFromAssemblyPath(path) : null;
        }
    }

    readonly GameContext context = new GameContext();
    readonly StringWriter log = new StringWriter();
    public readonly string Save;
    public dynamic Host;

    public static string NewSave()
    {
        return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    }

    /// <summary>Starts the host on the save folder and builds the scene; nothing runs until frames.</summary>
    public Launch(string save, params string[] options)
    {
        Save = save;
        Type host = context.LoadFromAssemblyName(new AssemblyName("Example")).GetType("Host");
        Captured(() => Host = Activator.CreateInstance(host, new object[] { new[] { save }.Concat(options).ToArray() }));
    }

    public string Log { get { return log.ToString(); } }

    /// <summary>Plays the commands, one a line, and returns what was printed on standard output.</summary>
    public string Do(string commands)
    {
        return Captured(() =>
        {
            foreach (string line in commands.Split('\n'))
                if (!Host.Command(line)) break;
        });
    }

    /// <summary>Ends the launch as the program does at the end of its input.</summary>
    public void Stop() { Static("UnityEngine.Engine", "Stop"); }

    /// <summary>Runs the action on the game's loop, as a tap is run.</summary>
    public string Run(Action action) { return Captured(() => Static("UnityEngine.Engine", "Run", action)); }

    public object Static(string type, string method, params object[] args)
    {
        Assembly assembly = context.Assemblies.First(a => a.GetType(type) != null);
        return assembly.GetType(type).GetMethod(method).Invoke(null, args);
    }

    /// <summary>The component of that type on the first scene object of that name.</summary>
    public dynamic Component(string objectName, string typeName)
    {
        foreach (object go in (System.Collections.IEnumerable)Static("UnityEngine.Engine", "SceneObjects"))
        {
            if ((string)((dynamic)go).name != objectName) continue;
            Type type = context.Assemblies.Select(a => a.GetType(typeName)).First(t => t != null);
            return go.GetType().GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null);
        }
        return null;
    }

    public string File(string name) { return System.IO.File.ReadAllText(Path.Combine(Save, name)); }

    public Newtonsoft.Json.Linq.JObject Json(string name) { return Newtonsoft.Json.Linq.JObject.Parse(File(name)); }

    string Captured(Action action)
    {
        TextWriter output = Console.Out, error = Console.Error;
        var printed = new StringWriter();
        Console.SetOut(printed);
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(output);
            Console.SetError(error);
        }
        return printed.ToString();
    }

    /// <summary>One launch that plays the commands and ends.</summary>
    public static Launch Play(string save, string commands, params string[] options)
    {
        var launch = new Launch(save, options);
        launch.Output = launch.Do(commands);
        launch.Stop();
        return launch;
    }

    public string Output;
}
