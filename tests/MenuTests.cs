/*
 * Checks the main menu: the connecting screen giving way to the stats panel, the settings defaults
 * and their persistence, panel switching, and the link, banner and find-game calls. Each test
 * boots with Game.Start and lets about three seconds pass before using the menu. The tests match
 * the text dump from "show" against labels followed by quoted values.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartConnectsThenShowsTheStatsCoinsAndNetwork()
    {
        // The fixed seed makes any random choices during startup repeat from run to run.
        Random.InitState(2);
        Shell shell = Game.Start();
        // Prefs are initialised and the stats written before any frame runs, so the menu shows
        // these values once connecting ends.
        ZPlayerPrefs.Initialize("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
        ZPlayerPrefs.SetInt("Matches Won", 2);
        ZPlayerPrefs.SetInt("Headshots", 7);
        ZPlayerPrefs.SetInt("BC Coins", 900);

        // CONNECTING is still up after 1.1 seconds and gone one second later, so the stats are
        // read about 2.1 seconds in.
        Assert.Contains("CONNECTING", Game.Run(shell, "frames 1", "show"));
        Assert.Contains("CONNECTING", Game.Run(shell, "wait 1.1", "show"));
        string menu = Game.Run(shell, "wait 1", "show");

        Assert.DoesNotContain("CONNECTING", menu);
        Assert.Contains("Matches Won: \"2\"", menu);
        Assert.Contains("Matches Lost: \"0\"", menu);
        Assert.Contains("Headshots: \"7\"", menu);
        Assert.Contains("BC Coins: \"900\"", menu);
        Assert.Contains("Network Status: \"", menu);
    }

    [Fact]
    public void SettingsStartAtTheDefaultsAndAreKeptAcrossRuns()
    {
        // A fresh prefs file yields the defaults, including a username of "Player" followed by
        // digits.
        string prefs = Game.NewPrefs();
        Shell shell = Game.Start(prefs);
        string first = Game.Run(shell, "wait 3", "call MenuManager.OpenSettings", "frames 1", "show");
        Assert.Matches("Username \\[input \"Player\\d+\"\\]", first);
        Assert.Contains("Graphics Quality Value: \"3\"", first);
        Assert.Contains("Look Sensitivity Value: \"0.5\"", first);
        Assert.Contains("Rendering Distance Value: \"1000\"", first);
        Assert.Contains("Resolution Scale Value: \"100%\"", first);

        // Sliders and the username change, and one frame applies them. The quality level is
        // checked at once; the other settings are read back after a restart on the same file.
        Game.Run(shell, "slide Graphics Quality 5", "slide Look Sensitivity 0.8", "slide Resolution Scale 70", "type Username Sniper Wolf", "frames 1");
        Assert.Equal(5, QualitySettings.GetQualityLevel());
        Host.Quit();

        shell = Game.Start(prefs);
        string second = Game.Run(shell, "wait 3", "call MenuManager.OpenSettings", "frames 1", "show");
        Assert.Contains("Username [input \"Sniper Wolf\"]", second);
        Assert.Contains("Graphics Quality Value: \"5\"", second);
        Assert.Contains("Look Sensitivity Value: \"0.8\"", second);
        Assert.Contains("Resolution Scale Value: \"70%\"", second);
    }

    [Fact]
    public void PanelsSwitchWithAClickAndTheBannerCloses()
    {
        Shell shell = Game.Start();
        Game.Run(shell, "wait 3");
        GameObject main = Game.Object("Main Menu");

        Game.Run(shell, "call MenuManager.OpenSettings");
        Assert.True(Game.Object("Settings").activeSelf);
        Assert.False(main.activeSelf);
        // The menu's AudioSource plays the button click on a panel switch.
        AudioSource click = Host.Find<MenuManager>().GetComponent<AudioSource>();
        Assert.True(click.isPlaying);
        Assert.Equal("Button Click", click.clip.name);

        // Each panel is opened from the main menu. Opening the loadout also turns on the weapon
        // camera used for the preview.
        Game.Run(shell, "call MenuManager.OpenMainMenu", "call MenuManager.OpenLoadout");
        Assert.True(Game.Object("Loadout").activeSelf);
        Assert.True(Game.Object("Weapon Camera").activeSelf);
        Game.Run(shell, "call MenuManager.OpenMainMenu", "call MenuManager.OpenShop");
        Assert.True(Game.Object("Shop").activeSelf);
        Game.Run(shell, "call MenuManager.OpenMainMenu");
        Assert.True(main.activeSelf);
        Assert.False(Game.Object("Settings").activeSelf || Game.Object("Loadout").activeSelf || Game.Object("Shop").activeSelf);

        // OpenTwitterPage is checked only by the page address appearing in its output.
        Assert.Contains("https://twitter.com/example_studio", Game.Run(shell, "call MenuManager.OpenTwitterPage"));
        Assert.Contains("Free Coins Banner", Game.Run(shell, "call MenuManager.ShowFreeCoinsBanner", "show"));
        Assert.DoesNotContain("Free Coins Banner", Game.Run(shell, "call MenuManager.CloseFreeCoinsBanner", "show"));
    }

    [Fact]
    public void FindGameLoadsTheWorld()
    {
        Shell shell = Game.Start();
        // One frame after FindGame the scene is still Menu; two seconds later it is World, and
        // OnLeftRoom returns to Menu.
        Game.Run(shell, "wait 3", "call MenuManager.FindGame", "frames 1");
        Assert.Equal("Menu", Host.sceneName);
        Game.Run(shell, "wait 2");
        Assert.Equal("World", Host.sceneName);
        Game.Run(shell, "call GameManager.OnLeftRoom", "frames 1");
        Assert.Equal("Menu", Host.sceneName);
    }
}
