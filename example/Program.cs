// The example host: builds the scene and plays it from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const string Help = "commands: wait SECONDS | click NAME [N] | focus on|off | show | quit";

    public static void Main()
    {
        Scene.Build();
        // One frame runs before the first prompt, so the first show already reflects the scene
        // after that frame.
        EnginePlayer.Frame();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries makes runs of spaces act as one separator and turns a blank line
            // into zero words, which the next line skips.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            // Seconds are parsed with the invariant culture, so 0.5 reads the same on any machine;
            // a bad number or an extra word falls through to the help text.
            if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                EnginePlayer.Run(seconds);
            else if (words[0] == "click" && words.Length >= 2)
                Console.WriteLine(Click(words[1], words.Length > 2 && int.TryParse(words[2], out int n) ? n : 1));
            else if (words[0] == "focus" && words.Length == 2 && (words[1] == "on" || words[1] == "off"))
                EnginePlayer.Focus(words[1] == "on");
            else if (words[0] == "show")
                Console.Write(Show());
            else
                Console.WriteLine(Help);
        }
        // Reached on quit and also when input ends, because ReadLine then returns null.
        EnginePlayer.Quit();
    }

    /// <summary>
    /// Clicks the n-th active Button or Toggle of that name, as a player's tap would, then lets
    /// one frame run.
    /// </summary>
    public static string Click(string name, int n = 1)
    {
        // Skip(n - 1) picks the n-th match in search order, so click Tap 2 skips one Tap; an n of
        // 0 or less skips nothing and gives the first match.
        var target = UnityEngine.Object.FindObjectsOfType<Selectable>().Where(s => s.name == name).Skip(n - 1).FirstOrDefault();
        // Null both when no object has the name and when n is larger than the number of matches.
        if (target == null) return "there is no " + name + " to click";
        if (!target.interactable) return name + " is not usable now";
        // A listener's exception is logged instead of thrown, so the frame below still runs and
        // the command loop goes on.
        try
        {
            if (target is Toggle toggle) toggle.isOn = true;
            else ((Button)target).onClick.Invoke();
        }
        catch (Exception e) { Debug.LogError(e); }
        EnginePlayer.Frame();
        return "clicked " + name;
    }

    /// <summary>The screen as text: the texts, the buttons and the blocks in play.</summary>
    public static string Show()
    {
        var texts = UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != "").Select(t => t.name + ": " + t.text);
        var buttons = UnityEngine.Object.FindObjectsOfType<Selectable>().Select(s => s.name + (s.interactable ? "" : " (not usable)"));
        // Blocks are counted per name and sorted by it, so three blocks named Square0 read Square0
        // x3.
        var blocks = UnityEngine.Object.FindObjectsOfType<Square>().GroupBy(s => s.name).OrderBy(g => g.Key).Select(g => g.Key + " x" + g.Count());
        return string.Join(Environment.NewLine, texts) + Environment.NewLine
            + "buttons: " + string.Join(", ", buttons) + Environment.NewLine
            + "blocks: " + string.Join(", ", blocks) + Environment.NewLine;
    }
}
