// Shared by the tests: a fresh scene of the example in its own data folder, restarts, clicks,
// what the player sees, and the log.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    /// <summary>A new game: the example's scene with no saved progress, after its first frame.</summary>
    public static GM Fresh()
    {
        EnginePlayer.Unload();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "crusher-tests", Guid.NewGuid().ToString("N"));
        Application.systemLanguage = SystemLanguage.English;
        return Start();
    }

    /// <summary>Quits and starts again on the same saved data, as a player reopening the game.</summary>
    public static GM Restart()
    {
        EnginePlayer.Quit();
        EnginePlayer.Unload();
        return Start();
    }

    static GM Start()
    {
        GM gm = Scene.Build();
        EnginePlayer.Frame();
        return gm;
    }

    public static void Wait(float seconds) => EnginePlayer.Run(seconds);

    public static string Click(string name, int n = 1) => Program.Click(name, n);

    public static string Text(string name) => UnityEngine.Object.FindObjectsOfType<Text>().Single(t => t.name == name).text;

    public static bool Shown(string name) => GameObject(name)?.activeInHierarchy == true;

    public static bool Usable(string name) => GameObject(name).GetComponent<Selectable>().interactable;

    /// <summary>The first object of that name in the scene, shown or not.</summary>
    public static GameObject GameObject(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => Below(t, name)).FirstOrDefault(g => g != null);

    static GameObject Below(Transform t, string name)
    {
        if (t.name == name) return t.gameObject;
        for (int i = 0; i != t.childCount; i++) { var found = Below(t.GetChild(i), name); if (found) return found; }
        return null;
    }

    public static int Blocks(string name) => UnityEngine.Object.FindObjectsOfType<Square>().Count(s => s.name == name);

    /// <summary>What the game logs while the action runs.</summary>
    public static string Log(Action action)
    {
        var old = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try { action(); }
        finally { Console.SetError(old); }
        return log.ToString();
    }
}
