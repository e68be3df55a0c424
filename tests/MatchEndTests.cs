/*
 * Plays whole matches in the World scene and checks what a death or a win leaves behind: the
 * end-match screen, the coin reward, the rewarded ad and the counters the menu shows afterwards.
 * Game.World builds the match and Game.Ground puts the player down. The tests then either let a
 * bot fight or call GameManager's Death and Win directly. Results are read back from ZPlayerPrefs,
 * or from the menu after Disconnect, and one test also checks that a result is already stored when
 * the app is restarted without quitting.
 */
using UnityEngine;
using Xunit;

public class MatchEndTests
{
    [Fact]
    public void ABotKillsThePlayerAndTheLossAndCoinsReachTheMenu()
    {
        Shell shell = Game.World(2);
        Game.Ground(shell);
        // Duel returns the opponent. It is armed and placed 12 units ahead and half a unit up so
        // that its shots can reach the player.
        Bot bot = Game.Duel();
        Player player = Game.Player;
        GameManager manager = Game.Manager;
        bot.GetComponent<BotController>().weaponsManager.AddWeapon("Ak-47", 30, 90);
        Vector3 p = player.transform.position;
        bot.transform.position = new Vector3(p.x, p.y + 0.5f, p.z + 12f);
        // Steps at most 600 frames until the first hit takes health below 100, then checks the
        // pain image, sound, damage indicator and bullet sound at that moment.
        for (int i = 0; i < 600 && player.health == 100; i++)
        {
            Game.Run(shell, "frames 1");
        }
        Assert.InRange(player.health, 1, 99);
        Assert.True(manager.painImage.color.a > 0.9f);
        Assert.Equal("Pain", manager.GetComponent<AudioSource>().clip.name);
        Assert.True(manager.damageIndicator.GetComponent<CanvasGroup>().alpha > 0.8f);
        Assert.Contains(Host.Active<BulletParticle>(), b => b.GetComponent<AudioSource>().isPlaying);

        string end = "";
        // Waits up to 60 seconds of game time for the player to die. The output of every wait is
        // kept so the end-screen text cannot be missed.
        for (int i = 0; i < 60 && player.health > 0; i++)
        {
            end += Game.Run(shell, "wait 1");
        }
        end += Game.Run(shell, "wait 1", "show");
        // Killed by the bot, the player is placed second and earns 100 coins, and the HUD no
        // longer appears in the screen dump.
        Assert.Contains("End Match Text: \"YOU HAS BEEN KILLED BY " + bot.username + ", YOU PLACED 2\"", end);
        Assert.Contains("End Match Coins: \"+100\"", end);
        Assert.Contains("Ad shown: rewardedVideo", end);
        Assert.DoesNotContain("  HUD", end);

        string menu = Game.Run(shell, "call GameManager.Disconnect", "wait 3", "show");
        Assert.Contains("Matches Lost: \"1\"", menu);
        Assert.Contains("BC Coins: \"100\"", menu);
    }

    [Fact]
    public void GearLowersTheDamageThePlayerTakes()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Player player = Game.Player;
        Look look = player.GetComponent<Look>();
        bool kickedUpOrRight = false;
        (float vest, float helmet, int damage)[] cases = { (0, 0, 25), (1, 0, 20), (2, 0, 15), (0, 1, 20), (0, 2, 15), (2, 2, 9) };
        foreach ((float vest, float helmet, int damage) in cases)
        {
            player.health = 100;
            player.gear = new Vector2(vest, helmet);
            Vector2 recoil = look.recoilRotation;
            player.Damage(25, "Bot");
            Assert.Equal(100 - damage, player.health);
            // The hit counts as a recoil kick if pitch fell or yaw rose in any case; one such kick
            // across all cases is enough to pass.
            kickedUpOrRight |= look.recoilRotation.x < recoil.x || look.recoilRotation.y > recoil.y;
        }
        Assert.True(kickedUpOrRight);
    }

    [Fact]
    public void TheLastOneAliveWinsAndTheWinReachesTheMenu()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        foreach (Bot bot in Host.Active<Bot>())
        {
            // 500 damage to the spine kills each bot and leaves the player alone. Two frames are
            // then enough for the win text, the 600 coins and the ad.
            bot.Damage(500, "Spine", Vector3.forward, 0);
        }
        string end = Game.Run(shell, "frames 2", "show");
        Assert.Contains("End Match Text: \"CONGRATULATIONS, YOU ARE THE LONE SURVIVOR!\"", end);
        Assert.Contains("End Match Coins: \"+600\"", end);
        Assert.Contains("Ad shown: rewardedVideo", end);
        Assert.False(Game.Player.GetComponent<Movement>().enabled);
        Game.Run(shell, "call GameManager.Pause", "frames 1");
        Assert.True(Game.Manager.pause.activeSelf);
        string menu = Game.Run(shell, "call GameManager.Disconnect", "wait 3", "show");
        Assert.Contains("Matches Won: \"1\"", menu);
        Assert.Contains("BC Coins: \"600\"", menu);

        // The app closed without quitting: the win and its coins were saved with the match's end.
        menu = Game.Run(Game.Start(System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")), "wait 3", "show");
        Assert.Contains("Matches Won: \"1\"", menu);
        Assert.Contains("BC Coins: \"600\"", menu);
    }

    [Fact]
    public void KillsAddCoinsOnceAMatchAndNoAdsHidesTheAd()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        GameManager manager = Game.Manager;
        // Three kills are set before two Death calls and a Win. Only the first result is recorded:
        // 400 coins, one loss and no win, while the kill line still reads 3.
        manager.playersKilled = 3;
        manager.Death("Bot", 7);
        manager.Death("Bot", 7);
        manager.Win();
        Assert.Equal(400, ZPlayerPrefs.GetInt("BC Coins"));
        Assert.Equal(1, ZPlayerPrefs.GetInt("Matches Loss"));
        Assert.Equal(0, ZPlayerPrefs.GetInt("Matches Won"));
        Assert.Equal("YOU KILLED 3 PLAYERS", manager.endMatchPlayersKilledText.text);

        shell = Game.World();
        Game.Ground(shell);
        Game.Manager.playersKilled = 2;
        // Setting NoAds before Win suppresses the rewarded ad, but the coins are still awarded.
        PlayerPrefs.SetInt("NoAds", 1);
        Assert.DoesNotContain("Ad shown", Game.Run(shell, "call GameManager.Win"));
        Assert.Equal(800, ZPlayerPrefs.GetInt("BC Coins"));
    }
}
