/*
 * Checks the match HUD by issuing GameManager calls as shell commands: pause and resume, the map
 * and its player marker, the equipment screen, disconnecting back to the menu, dragging and saving
 * a HUD button across a rejoin, and the gas. Each test starts a seeded match with Game.World, then
 * reads GameManager fields, scene objects or the `show` printout. Most calls are followed by a
 * frame so their effects take hold before they are checked.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
    [Fact]
    public void PauseMapEquipmentAndDisconnect()
    {
        Shell shell = Game.World();
        Game.Run(shell, "wait 5");
        GameManager manager = Game.Manager;

        Game.Run(shell, "call GameManager.Pause", "frames 1");
        Assert.True(manager.pause.activeSelf && !manager.hud.activeSelf);
        Assert.True(manager.GetComponent<ControlManager>().paused);
        Game.Run(shell, "call GameManager.Resume", "frames 1");
        Assert.True(manager.hud.activeSelf && !manager.pause.activeSelf);

        string map = Game.Run(shell, "call GameManager.ShowMap", "frames 1", "show");
        Assert.Contains("Player Marker", map);
        Assert.DoesNotContain("  HUD", map);
        Vector3 p = manager.localPlayer.transform.position;
        // The marker sits at the player's world x and z, so world positions map one to one onto
        // the map.
        Assert.Equal(new Vector2(p.x, p.z), manager.GetComponent<MapManager>().playerMarker.anchoredPosition);
        Game.Run(shell, "call GameManager.HideMap");
        Assert.False(manager.map.activeSelf);

        Game.Run(shell, "call GameManager.ShowEquipment");
        Assert.True(manager.equipment.activeSelf && manager.paused);
        Game.Run(shell, "call GameManager.HideEquipment");
        // Hiding the equipment screen also clears the paused flag that showing it set.
        Assert.False(manager.equipment.activeSelf || manager.paused);

        Game.Run(shell, "call GameManager.Disconnect", "frames 1");
        Assert.Equal("Menu", Host.sceneName);
    }

    [Fact]
    public void HudButtonsAreDraggedSavedKeptAndReset()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German culture writes decimals with a comma, so the saved button position must
        // round-trip whatever the current culture; the finally block restores the culture for
        // later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Drag();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    private static void Drag()
    {
        Shell shell = Game.World();
        Game.Run(shell, "frames 1", "call GameManager.CustomizeHUD");
        GameManager manager = Game.Manager;
        GameObject fire = Game.Object("Fire Button");
        Assert.True(manager.saveHudButton.activeSelf && manager.resetHudButton.activeSelf);
        Assert.False(fire.GetComponent<Button>().interactable);

        // The touch point has fractional coordinates, so any loss in saving or loading the
        // position shows up in the exact comparisons.
        Game.Run(shell, "touch 0 began 500.5 420.25", "frames 1", "call Fire Button/CustomizableButton.Drag", "call GameManager.SaveHUD");
        Assert.Equal(new Vector3(500.5f, 420.25f, 0f), fire.transform.localPosition);
        Assert.True(fire.GetComponent<Button>().interactable);
        Assert.False(manager.hudCustomization);

        // The touch is ended so it stays out of later frames; the shell and its prefs file are
        // kept, so the rejoined match loads the saved position.
        Game.Run(shell, "touch 0 ended", "call GameManager.Disconnect", "wait 3");
        Game.Join(shell);
        fire = Game.Object("Fire Button");
        Assert.Equal(new Vector3(500.5f, 420.25f, 0f), fire.transform.localPosition);
        Game.Run(shell, "call GameManager.ResetHUD");
        // ResetHUD puts the button back to its default anchored position.
        Assert.Equal(fire.GetComponent<CustomizableButton>().defaultPosition, ((RectTransform)fire.transform).anchoredPosition);
    }

    [Fact]
    public void TheGasComesAfterAMinuteNarrowsAndHurtsWhoeverIsOutside()
    {
        Shell shell = Game.World();
        Game.Run(shell, "wait 59");
        Assert.Null(GameObject.FindGameObjectWithTag("Gas"));
        Game.Run(shell, "wait 2");
        GameObject gas = GameObject.FindGameObjectWithTag("Gas");
        Assert.NotNull(gas);
        // The safe area marker on the map becomes visible together with the gas.
        Assert.True(Game.Manager.GetComponent<MapManager>().safeAreaMarker.GetComponent<Image>().enabled);
        float scale = gas.transform.localScale.x;
        Game.Run(shell, "wait 2");
        Assert.True(gas.transform.localScale.x < scale);

        Game.Calm();
        Player player = Game.Player;
        Bot bot = Host.Find<Bot>();
        // Both stand 40 units above the gas centre and 5 units off it; at the gas's current size
        // they take no damage for 2 seconds.
        player.transform.position = gas.transform.position + new Vector3(0f, 40f, 5f);
        bot.transform.position = gas.transform.position + new Vector3(5f, 40f, 0f);
        Game.Run(shell, "frames 2");
        int playerHealth = player.health, botHealth = bot.health;
        Game.Run(shell, "wait 2");
        Assert.Equal(playerHealth, player.health);
        // Shrinking the gas to a scale of 2 leaves both outside it, and each must lose exactly 8
        // health in the next 2.1 seconds.
        gas.transform.localScale = new Vector3(2f, 500f, 2f);
        Game.Run(shell, "wait 2.1");
        Assert.Equal(playerHealth - 8, player.health);
        Assert.Equal(botHealth - 8, bot.health);
    }
}
