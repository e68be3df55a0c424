/*
 * Drives the menu's loadout, the free-coin ad and the no-ads purchase through scripted shell
 * commands, then checks scene objects and stored preferences. Most tests start from OpenLoadout,
 * which boots the game, waits for the menu, seeds the coin balance and selects the Ak-47, so later
 * skin calls act on that weapon. The tests read coins through ZPlayerPrefs and read owned-skin
 * lists and equipped-skin indices through plain PlayerPrefs. The no-ads test depends on the order
 * of its store calls and on a quit and restart that reuse the same prefs file.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class LoadoutTests
{
    /// <summary>
    /// The coin balance is written only after the three-second wait, once the menu is up. The
    /// weapon is selected last, so the SelectSkin and BuySkin calls that follow target the Ak-47.
    /// </summary>
    private static Shell OpenLoadout(int coins)
    {
        Shell shell = Game.Start();
        Game.Run(shell, "wait 3");
        ZPlayerPrefs.SetInt("BC Coins", coins);
        Game.Run(shell, "call MenuManager.OpenLoadout", "call LoadoutManager.SelectWeapon Ak-47");
        return shell;
    }

    /// <summary>
    /// The price label is the first child of the Buy Button. Its text holds the price, and its
    /// colour shows whether the balance covers it.
    /// </summary>
    private static Text Price()
    {
        return Game.Object("Buy Button").transform.GetChild(0).GetComponent<Text>();
    }

    [Fact]
    public void ASkinIsPreviewedBoughtAndEquipped()
    {
        // 6000 coins covers the 5000 Forest price, so after BuySkin the balance should be 1000.
        Shell shell = OpenLoadout(6000);
        LoadoutManager loadout = Host.Find<LoadoutManager>();
        Assert.True(loadout.weapons[0].activeSelf);
        Assert.False(loadout.weapons[1].activeSelf);

        Game.Run(shell, "call LoadoutManager.SelectSkin Ak-47,Forest");
        Assert.Equal("Forest", loadout.akMesh.material.name);
        Assert.True(loadout.buyButton.activeSelf);
        Assert.Equal("5000", Price().text);
        Assert.Equal(Color.white, Price().color);

        Game.Run(shell, "call LoadoutManager.BuySkin");
        Assert.Equal(1000, ZPlayerPrefs.GetInt("BC Coins"));
        Assert.True(loadout.IsPurchased("Ak-47", "Forest"));
        Assert.True(loadout.equipButton.activeSelf);
        Game.Run(shell, "call LoadoutManager.EquipSkin");
        Assert.Equal(1, PlayerPrefs.GetInt("Ak-47Skin"));
        // Sets the M1911 to a nonzero skin index so the later BuySkin on its Default skin can be
        // seen resetting the stored index to 0.
        PlayerPrefs.SetInt("M1911Skin", 2);
        Game.Run(shell, "call LoadoutManager.SelectWeapon M1911", "call LoadoutManager.SelectSkin M1911,Default", "call LoadoutManager.BuySkin");
        Assert.Equal(0, PlayerPrefs.GetInt("M1911Skin"));

        // This is the rotation of the previewed weapons' parent pivot. A horizontal drag over ten
        // frames should turn it by more than 5 degrees.
        Quaternion before = loadout.weapons[0].transform.parent.rotation;
        Game.Run(shell, "touch 0 began 900 500", "touch 0 moved 12 0", "frames 10", "touch 0 ended", "frames 1");
        Assert.True(Quaternion.Angle(before, loadout.weapons[0].transform.parent.rotation) > 5f);

        // After joining a match, AddWeapon hands the player an Ak-47. The two frames let its skin
        // manager apply the equipped Forest material.
        Game.Join(shell);
        Game.Ground(shell);
        Game.Player.playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon("Ak-47", 30, 60);
        Game.Run(shell, "frames 2");
        Assert.Equal("Forest", Game.Player.currentWeapon.GetComponent<WeaponSkinManager>().weaponMesh.material.name);
    }

    [Fact]
    public void ShortCoinsShowTheRedPriceAndBuyNothing()
    {
        // 4000 is below the 5000 price, so the label turns red and BuySkin leaves the coins, the
        // ownership and the buttons unchanged.
        Shell shell = OpenLoadout(4000);
        LoadoutManager loadout = Host.Find<LoadoutManager>();
        Game.Run(shell, "call LoadoutManager.SelectSkin Ak-47,Forest");
        Assert.Equal(Color.red, Price().color);

        Game.Run(shell, "call LoadoutManager.BuySkin");
        Assert.Equal(4000, ZPlayerPrefs.GetInt("BC Coins"));
        Assert.False(loadout.IsPurchased("Ak-47", "Forest"));
        Assert.True(loadout.buyButton.activeSelf);
        Assert.False(loadout.equipButton.activeSelf);
    }

    [Fact]
    public void AnOwnedSkinOffersEquipNotBuy()
    {
        Shell shell = OpenLoadout(0);
        LoadoutManager loadout = Host.Find<LoadoutManager>();
        // The owned list is a comma-separated string with a trailing comma. Golden is in it, so
        // Golden offers Equip; Urban is not, so Urban still offers Buy at 8000.
        PlayerPrefs.SetString("Owned Ak-47 Skins", "Forest,Golden,");
        Game.Run(shell, "call LoadoutManager.SelectSkin Ak-47,Golden");
        Assert.Equal("Golden", loadout.akMesh.material.name);
        Assert.False(loadout.buyButton.activeSelf);
        Assert.True(loadout.equipButton.activeSelf);
        Game.Run(shell, "call LoadoutManager.SelectSkin Ak-47,Urban");
        Assert.True(loadout.buyButton.activeSelf);
        Assert.Equal("8000", Price().text);
    }

    [Fact]
    public void TheRewardedAdAddsFiveHundredCoins()
    {
        Shell shell = Game.Start();
        Game.Run(shell, "wait 3");
        string shown = Game.Run(shell, "call MenuManager.FreeCoinsAd", "frames 1", "show");
        Assert.Contains("Ad shown: rewardedVideo", shown);
        Assert.Contains("BC Coins: \"500\"", shown);
    }

    [Fact]
    public void NoAdsIsBoughtOnlyWhenTheStorePays()
    {
        // NewPrefs gives a fresh prefs file, so the first boot shows an ad. The same path is
        // reused for the restart below.
        string prefs = Game.NewPrefs();
        Shell shell = Game.Start(prefs);
        Assert.Contains("Ad shown", Game.Run(shell, "wait 3"));
        Assert.Contains("OnPurchaseFailed", Game.Run(shell, "call IAPManager.BuyNoAds"));
        Assert.False(PlayerPrefs.HasKey("NoAds"));
        try
        {
            // The flag is reset in finally so that a failed assertion cannot leave a paying store
            // in place for later tests.
            UnityPurchasing.testStorePays = true;
            Assert.Contains("ProcessPurchase: PASS", Game.Run(shell, "call IAPManager.BuyNoAds"));
        }
        finally
        {
            UnityPurchasing.testStorePays = false;
        }
        Host.Quit();

        // With NoAds bought and Sessions raised to 2, the restart on the same prefs file must show
        // neither the "NO VIP" text nor an ad.
        PlayerPrefs.SetInt("Sessions", 2);
        Host.Quit();
        shell = Game.Start(prefs);
        string start = Game.Run(shell, "wait 3");
        Assert.DoesNotContain("NO VIP", start);
        Assert.DoesNotContain("Ad shown", start);
    }
}
