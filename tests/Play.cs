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
    /// <summary>
    /// A new game in English: the example's scene after its first frame, with nothing saved but
    /// the given PlayerPrefs (an int or a string each).
    /// </summary>
    public static GM Fresh(params (string key, object value)[] saved)
    {
        EnginePlayer.Unload();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "crusher-tests", Guid.NewGuid().ToString("N"));
        Application.systemLanguage = SystemLanguage.English;
        foreach (var (key, value) in saved)
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetString(key, value.ToString());
        return Start();
    }

    /// <summary>Quits and starts again on the same saved data, as a player reopening the game.</summary>
    public static GM Restart()
    {
        EnginePlayer.Quit();
        EnginePlayer.Unload();
        return Start();
    }

    /// <summary>The example's scene after its first frame, on whatever is saved.</summary>
    public static GM Start()
    {
        GM gm = Scene.Build();
        EnginePlayer.Frame();
        return gm;
    }

    public static void Wait(float seconds) => EnginePlayer.Run(seconds);

    /// <summary>Plays on in tenths of a second until the condition holds; false if it never does.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.1f)
        {
            if (condition()) return true;
            Wait(0.1f);
        }
        return condition();
    }

    public static string Click(string name, int n = 1) => Program.Click(name, n);

    public static string Label(string name) => UnityEngine.Object.FindObjectsOfType<Text>().Single(t => t.name == name).text;

    public static bool Shown(string name) => Find(name)?.activeInHierarchy == true;

    public static bool Usable(string name) => Find(name).GetComponent<Selectable>().interactable;

    /// <summary>The first object of that name in the scene, shown or not.</summary>
    public static GameObject Find(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => Below(t, name)).FirstOrDefault(g => g != null);

    static GameObject Below(Transform t, string name)
    {
        if (t.name == name) return t.gameObject;
        for (int i = 0; i != t.childCount; i++)
        {
            var found = Below(t.GetChild(i), name);
            if (found) return found;
        }
        return null;
    }

    public static Toggle[] Skins()
    {
        Transform list = Find("SkinList").transform;
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).GetComponent<Toggle>()).ToArray();
    }

    /// <summary>
    /// Clicks a collect button and checks that the amount its label shows ("$ N") is paid, give
    /// or take what falling blocks pay meanwhile; returns that amount.
    /// </summary>
    public static ulong Collect(GM gm, string amountLabel, string button)
    {
        ulong money = gm.CurrentMoney, amount = ulong.Parse(Label(amountLabel).Substring(2));
        Click(button);
        Assert.InRange(gm.CurrentMoney, money + amount, money + amount + 20);
        return amount;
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
