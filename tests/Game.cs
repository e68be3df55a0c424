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
        // Set before the host starts, so it reads and writes this file; passing the same path
        // again keeps prefs across restarts.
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
            // Restored in finally, so a line that throws does not leave Console redirected for
            // later tests.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // From the menu into a match, with the random numbers fixed.
    public static Shell World(int seed = 1, params string[] menu)
    {
        Shell shell = Start();
        // Seeded after the host starts and before the menu, so every run draws the same numbers
        // from here on.
        UnityEngine.Random.InitState(seed);
        Run(shell, "wait 3");
        Run(shell, menu);
        Join(shell);
        return shell;
    }

    // Finds a game and runs the World's first second, however long the connecting takes.
    public static void Join(Shell shell)
    {
        Run(shell, "call MenuManager.FindGame");
        // No frame limit: this never returns if the scene never becomes World.
        while (Host.sceneName != "World")
        {
            Run(shell, "frames 1");
        }
        Run(shell, "wait 1");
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
        // At most 90 s of falling.
        for (int i = 0; i < 90 && !Player.GetComponent<Parachute>().landed; i++)
        {
            Run(shell, "wait 1");
        }
        Assert.True(Player.GetComponent<Parachute>().landed);
    }

    // The player set down on the ground at once, the bots calmed.
    public static void Ground(Shell shell)
    {
        Calm();
        Transform player = Player.transform;
        player.position = new Vector3(player.position.x, Terrain.activeTerrain.SampleHeight(player.position) + 1f, player.position.z);
        Run(shell, "frames 2");
    }

    // A copy of an item prefab lying on the ground ahead of the player, the player looking down at it.
    public static Item Drop(Shell shell, string name)
    {
        Item prefab = System.Array.Find(Player.items, item => item.itemName == name);
        Vector3 at = Player.transform.position + Player.transform.forward * 1.5f;
        at.y = Terrain.activeTerrain.SampleHeight(at);
        Item copy = UnityEngine.Object.Instantiate(prefab.gameObject, at, Quaternion.identity).GetComponent<Item>();
        // A pitch of 50 tilts the view down onto the item.
        Player.GetComponent<Look>().currentRotation.x = 50f;
        Run(shell, "frames 2");
        return copy;
    }

    // Every bot but one gone: the one left faces the player alone.
    public static Bot Duel()
    {
        Bot left = null;
        foreach (Bot bot in Host.Active<Bot>())
        {
            // Keeps the first active bot and destroys the rest, then turns its controller and
            // every weapon back on, undoing Calm.
            if (left == null)
            {
                left = bot;
            }
            else
            {
                UnityEngine.Object.Destroy(bot.gameObject);
            }
        }
        left.GetComponent<BotController>().enabled = true;
        foreach (GameObject weapon in left.GetComponent<BotController>().weaponsManager.weapons)
        {
            weapon.GetComponent<BotWeapon>().enabled = true;
        }
        return left;
    }

    // A bot's gear: none, or the one piece Bot.EquipGear puts on.
    public static void Dress(Bot bot, int gear)
    {
        // All four pieces go off first, so at most the one piece for gear is on; a value below
        // zero leaves the bot bare.
        foreach (GameObject piece in new[] { bot.chestPlate, bot.heavyChestPlate, bot.helmet, bot.heavyHelmet })
        {
            piece.SetActive(false);
        }
        if (gear >= 0)
        {
            bot.EquipGear(gear);
        }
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
            // First match by name; null when there is none.
            if (go.name == name)
            {
                return go;
            }
        }
        return null;
    }
}
