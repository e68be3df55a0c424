using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's host on a prefs file of its own and reads what it prints.
public static class Game
{
    public static Shell Start(string prefs = null)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs ?? NewPrefs());
        PlayerPrefs.Forget();
        return Shell.Start();
    }

    public static string NewPrefs()
    {
        return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
    }

    public static string Run(Shell shell, params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string line in lines)
            {
                shell.Execute(line);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // From the menu into a match, with the random numbers fixed.
    public static Shell World(int seed = 1, params string[] menu)
    {
        Shell shell = Start();
        UnityEngine.Random.InitState(seed);
        Run(shell, "wait 2");
        Run(shell, menu);
        Run(shell, "call MenuManager.FindGame", "wait 2");
        return shell;
    }

    public static GameManager Manager
    {
        get { return Host.Find<GameManager>(); }
    }

    public static Player Player
    {
        get { return Manager.localPlayer.GetComponent<Player>(); }
    }

    public static void Land(Shell shell)
    {
        for (int i = 0; i < 90 && !Player.GetComponent<Parachute>().landed; i++)
        {
            Run(shell, "wait 1");
        }
        Assert.True(Player.GetComponent<Parachute>().landed);
    }

    // The bots stop in their tracks and hold their fire.
    public static void Calm()
    {
        foreach (BotController bot in Host.Active<BotController>())
        {
            bot.enabled = false;
        }
        foreach (BotWeapon weapon in Host.Active<BotWeapon>())
        {
            weapon.enabled = false;
        }
    }

    public static GameObject Object(string name)
    {
        foreach (GameObject go in Host.Objects())
        {
            if (go.name == name)
            {
                return go;
            }
        }
        return null;
    }
}
