/*
 * Drives a loadout menu where the player previews weapons, previews and buys skins with a coin
 * balance, and equips a chosen skin. SelectWeapon shows the weapon model and skin panel whose
 * GameObject names equal the chosen weapon. SelectSkin parses a "weapon,skin" string, swaps the
 * matching mesh material, remembers the pair in two fields and shows either a priced buy button or
 * an equip button. BuySkin and EquipSkin act only on those remembered fields, so a SelectSkin call
 * must come first. Owned skins are kept in PlayerPrefs as a comma-terminated list per weapon, the
 * balance under "BC Coins" through ZPlayerPrefs, and the equipped skin as an index per weapon.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadoutManager : MonoBehaviour
{
    /// <summary>
    /// Weapon preview objects, matched against the weapon name by their GameObject name, so each
    /// must be named exactly like the string passed to SelectWeapon.
    /// </summary>
    public GameObject[] weapons;
    /// <summary>
    /// Skin selection panels, one per weapon, also matched by GameObject name against the same
    /// weapon string.
    /// </summary>
    public GameObject[] weaponSkins;

    /// <summary>
    /// Renderer whose material SelectSkin replaces; the skin array below it is indexed in the same
    /// order EquipSkin stores, with 0 for Default.
    /// </summary>
    public MeshRenderer akMesh;
    /// <summary>
    /// SelectSkin reads indices 0 to 4, so this array needs at least five materials in the order
    /// Default, Forest, Urban, Golden, Veteran.
    /// </summary>
    public Material[] akSkins;
    public MeshRenderer M16Mesh;
    public Material[] M16Skins;
    public MeshRenderer umpMesh;
    public Material[] umpSkins;
    public MeshRenderer sniperRifleMesh;
    public Material[] sniperRifleSkins;
    public MeshRenderer m1911Mesh;
    /// <summary>
    /// SelectSkin reads only indices 0 to 3 here, as the M1911 has four skins.
    /// </summary>
    public Material[] m1911Skins;

    /// <summary>
    /// The price is written into a Text on this button's first child, so that child must exist and
    /// carry a Text component.
    /// </summary>
    public GameObject buyButton;
    public GameObject equipButton;

    /// <summary>
    /// Set by SelectSkin and read by BuySkin and EquipSkin; while still null no branch in either
    /// method matches and they only play the click sound.
    /// </summary>
    private string lastSelectedWeaponName;
    private string lastSelectedSkinName;

    void Start()
    {
        
    }
   
    void Update()
    {
        
    }

    //Cosmetics
    public void SelectWeapon(string weaponName)
    {
        // Only objects whose name equals weaponName stay active; with no match every weapon
        // preview is hidden.
        foreach (GameObject weapon in weapons)
        {
            if (weaponName == weapon.name)
            {
                weapon.SetActive(true);
            }
            else
            {
                weapon.SetActive(false);
            }
        }

        foreach (GameObject weaponSkin in weaponSkins)
        {
            if (weaponName == weaponSkin.name)
            {
                weaponSkin.SetActive(true);
            }
            else
            {
                weaponSkin.SetActive(false);
            }
        }

        // Both action buttons are hidden because no skin of the newly shown weapon is selected
        // yet; the next SelectSkin call shows one of them again.
        buyButton.SetActive(false);
        equipButton.SetActive(false);

        // Needs a MenuManager on this same GameObject.
        GetComponent<MenuManager>().ClickSound();
    }

    public void SelectSkin(string data)
    {
        //Name,SkinName
        string[] splittedData = data.Split(","[0]);
        string weaponName = splittedData[0];
        string skinName = splittedData[1];

        // Kept so the buy and equip buttons, which call BuySkin and EquipSkin without arguments,
        // know what was last previewed.
        lastSelectedWeaponName = weaponName;
        lastSelectedSkinName = skinName;

        // Owned non-default skins get the equip button here; the weapon blocks below only call
        // ShowBuyButton for unowned skins, so for a listed skin exactly one of the two buttons
        // ends up visible.
        if (skinName != "Default")
        {
            if (IsPurchased(weaponName, skinName))
            {
                ShowEquipButton();
            }
        }
        

        //Ak-47
        if (weaponName == "Ak-47")
        {
            // Default is always treated as owned: it skips the purchase check and always gets the
            // equip button.
            if(skinName == "Default")
            {
                akMesh.material = akSkins[0];
                ShowEquipButton();
            }
            else if (skinName == "Forest")
            {
                // The material is swapped before the ownership check, so unowned skins are
                // previewed on the model as well.
                akMesh.material = akSkins[1];
                if (!IsPurchased(weaponName, skinName))
                {
                    // This price must match the amount BuySkin checks and deducts for the same
                    // skin, or the shown and charged prices differ.
                    ShowBuyButton(5000);
                }
            }
            else if (skinName == "Urban")
            {
                akMesh.material = akSkins[2];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(8000);
                }
            }
            else if (skinName == "Golden")
            {
                akMesh.material = akSkins[3];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(18000);
                }
            }
            else if (skinName == "Veteran")
            {
                akMesh.material = akSkins[4];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(30000);
                }
            }
        }

        //M-16
        if (weaponName == "M-16")
        {
            // Same pattern as the Ak-47 block: index 0 is Default and indices 1 to 4 are the
            // priced skins, in the order EquipSkin stores.
            if (skinName == "Default")
            {
                M16Mesh.material = M16Skins[0];
                ShowEquipButton();
            }
            else if (skinName == "Forest")
            {
                M16Mesh.material = M16Skins[1];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(5000);
                }
            }
            else if (skinName == "Vulcan")
            {
                M16Mesh.material = M16Skins[2];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(8000);
                }
            }
            else if (skinName == "Water")
            {
                M16Mesh.material = M16Skins[3];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(18000);
                }
            }
            else if (skinName == "Sporting")
            {
                M16Mesh.material = M16Skins[4];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(30000);
                }
            }
        }

        //Ump-45
        if (weaponName == "Ump-45")
        {
            // Ump-45 prices run lower, from 3000 to 26000, and again must mirror the amounts in
            // BuySkin.
            if (skinName == "Default")
            {
                umpMesh.material = umpSkins[0];
                ShowEquipButton();
            }
            else if (skinName == "Rust")
            {
                umpMesh.material = umpSkins[1];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(3000);
                }
            }
            else if (skinName == "Wild")
            {
                umpMesh.material = umpSkins[2];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(6000);
                }
            }
            else if (skinName == "Vector")
            {
                umpMesh.material = umpSkins[3];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(12000);
                }
            }
            else if (skinName == "Ghost")
            {
                umpMesh.material = umpSkins[4];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(26000);
                }
            }
        }

        //Sniper Rifle
        if (weaponName == "Sniper Rifle")
        {
            if (skinName == "Default")
            {
                sniperRifleMesh.material = sniperRifleSkins[0];
                ShowEquipButton();
            }
            else if (skinName == "Polymer")
            {
                sniperRifleMesh.material = sniperRifleSkins[1];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(8000);
                }
            }
            else if (skinName == "Carbon")
            {
                sniperRifleMesh.material = sniperRifleSkins[2];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(16000);
                }
            }
            else if (skinName == "Snake")
            {
                sniperRifleMesh.material = sniperRifleSkins[3];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(28000);
                }
            }
            else if (skinName == "Hex")
            {
                sniperRifleMesh.material = sniperRifleSkins[4];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(42000);
                }
            }
        }

        //M1911
        if (weaponName == "M1911")
        {
            // Only four entries here, so an M1911 skin name other than these four changes nothing
            // and shows no button.
            if (skinName == "Default")
            {
                m1911Mesh.material = m1911Skins[0];
                ShowEquipButton();
            }
            else if (skinName == "Elite")
            {
                m1911Mesh.material = m1911Skins[1];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(4000);
                }
            }
            else if (skinName == "Ghost")
            {
                m1911Mesh.material = m1911Skins[2];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(8000);
                }
            }
            else if (skinName == "Golden")
            {
                m1911Mesh.material = m1911Skins[3];
                if (!IsPurchased(weaponName, skinName))
                {
                    ShowBuyButton(18000);
                }
            }
        }

        GetComponent<MenuManager>().ClickSound();
    }

    //Buttons
    public void ShowBuyButton(int cost)
    {
        // Hiding the equip button keeps a single action offered for the previewed skin.
        buyButton.SetActive(true);
        equipButton.SetActive(false);

        buyButton.transform.GetChild(0).GetComponent<Text>().text = cost.ToString();

        // Red marks an unaffordable price: with 12000 coins, a cost of 18000 turns red, while a
        // cost exactly equal to the balance stays white, matching the >= test in BuySkin.
        if(cost > ZPlayerPrefs.GetInt("BC Coins"))
        {
            buyButton.transform.GetChild(0).GetComponent<Text>().color = Color.red;
        }
        else
        {
            buyButton.transform.GetChild(0).GetComponent<Text>().color = Color.white;
        }
    }

    public void ShowEquipButton()
    {
        // Called both from SelectSkin and after a successful purchase in BuySkin, so a bought skin
        // can be equipped straight away.
        buyButton.SetActive(false);
        equipButton.SetActive(true);
    }

    //BuySkin
    public void BuySkin()
    {
        // Each priced branch checks the balance, deducts the price, appends "Skin," to that
        // weapon's owned list and switches to the equip button. With too few coins nothing changes
        // and the buy button stays. For example, 20000 coins and Golden at 18000 leave 2000 and
        // turn "Forest," into "Forest,Golden,". It does not itself check ownership, relying on the
        // buy button being shown only for unowned skins.
        if (lastSelectedWeaponName == "Ak-47")
        {
            // Default needs no purchase; this branch just stores index 0 as the equipped skin, the
            // same value EquipSkin writes.
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 0);
            }
            else if (lastSelectedSkinName == "Forest")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 5000)
                {
                    // The balance is read again for the write; buying does not equip the skin,
                    // which is left to EquipSkin.
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 5000);
                    // A missing key reads as an empty string, so the first purchase stores
                    // "Forest,"; the trailing comma keeps entries apart for the split in
                    // IsPurchased.
                    PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Forest,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Urban")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);
                    PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Urban,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Golden")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);
                    PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Golden,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Veteran")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 30000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 30000);
                    PlayerPrefs.SetString("Owned Ak-47 Skins", PlayerPrefs.GetString("Owned Ak-47 Skins") + "Veteran,");
                    ShowEquipButton();
                }
            }
        }

        if (lastSelectedWeaponName == "M-16")
        {
            if (lastSelectedSkinName == "Default")
            {
                // Equipped-skin key is the weapon name with "Skin" appended and no space, e.g.
                // "M-16Skin".
                PlayerPrefs.SetInt("M-16Skin", 0);
            }
            else if (lastSelectedSkinName == "Forest")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 5000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 5000);
                    PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Forest,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Vulcan")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);
                    PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Vulcan,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Water")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);
                    PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Water,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Sporting")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 30000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 30000);
                    PlayerPrefs.SetString("Owned M-16 Skins", PlayerPrefs.GetString("Owned M-16 Skins") + "Sporting,");
                    ShowEquipButton();
                }
            }
        }

        if (lastSelectedWeaponName == "Ump-45")
        {
            if (lastSelectedSkinName == "Default")
            {
                // Owned-list key follows "Owned " + weapon + " Skins", the exact form IsPurchased
                // builds, so both must stay in step.
                PlayerPrefs.SetInt("Ump-45Skin", 0);
            }
            else if (lastSelectedSkinName == "Rust")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 3000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 3000);
                    PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Rust,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Wild")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 6000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 6000);
                    PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Wild,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Vector")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 12000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 12000);
                    PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Vector,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Ghost")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 26000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 26000);
                    PlayerPrefs.SetString("Owned Ump-45 Skins", PlayerPrefs.GetString("Owned Ump-45 Skins") + "Ghost,");
                    ShowEquipButton();
                }
            }
        }

        if (lastSelectedWeaponName == "Sniper Rifle")
        {
            if (lastSelectedSkinName == "Default")
            {
                // The space in the weapon name carries into the keys, giving "Sniper RifleSkin"
                // and "Owned Sniper Rifle Skins".
                PlayerPrefs.SetInt("Sniper RifleSkin", 0);
            }
            else if (lastSelectedSkinName == "Polymer")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);
                    PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Polymer,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Carbon")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 16000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 16000);
                    PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Carbon,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Snake")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 28000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 28000);
                    PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Snake,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Hex")
            {
                // At 42000 this is the highest price in the menu.
                if (ZPlayerPrefs.GetInt("BC Coins") >= 42000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 42000);
                    PlayerPrefs.SetString("Owned Sniper Rifle Skins", PlayerPrefs.GetString("Owned Sniper Rifle Skins") + "Hex,");
                    ShowEquipButton();
                }
            }
        }

        if (lastSelectedWeaponName == "M1911")
        {
            if (lastSelectedSkinName == "Default")
            {
                // M1911 branches stop at Golden, its fourth skin.
                PlayerPrefs.SetInt("M1911Skin", 0);
            }
            else if (lastSelectedSkinName == "Elite")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 4000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 4000);
                    PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Elite,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Ghost")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 8000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 8000);
                    PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Ghost,");
                    ShowEquipButton();
                }
            }
            else if (lastSelectedSkinName == "Golden")
            {
                if (ZPlayerPrefs.GetInt("BC Coins") >= 18000)
                {
                    ZPlayerPrefs.SetInt("BC Coins", ZPlayerPrefs.GetInt("BC Coins") - 18000);
                    PlayerPrefs.SetString("Owned M1911 Skins", PlayerPrefs.GetString("Owned M1911 Skins") + "Golden,");
                    ShowEquipButton();
                }
            }
        }

        // Played whether or not the purchase went through.
        GetComponent<MenuManager>().ClickSound();
    }

    //Reset
    public void ResetWeapons()
    {
        // Hides every weapon preview, skin panel and both buttons, whereas SelectWeapon keeps the
        // chosen weapon shown. The last selected weapon and skin are not cleared, so a later
        // BuySkin or EquipSkin still acts on them.
        foreach (GameObject weapon in weapons)
        {
                weapon.SetActive(false);
        }

        foreach (GameObject weaponSkin in weaponSkins)
        {
            weaponSkin.SetActive(false);
        }

        buyButton.SetActive(false);
        equipButton.SetActive(false);
    }

    //IsPurchased
    public bool IsPurchased(string weaponName, string skinName)
    {
        // Builds the key from the weapon name, e.g. "Owned Ump-45 Skins", and splits its
        // comma-terminated value: "Rust,Ghost," yields "Rust", "Ghost" and a trailing empty entry.
        string[] skinNames = PlayerPrefs.GetString("Owned " + weaponName + " Skins").Split(","[0]);

        foreach (string ownedSkinName in skinNames)
        {
            // Matching is exact and case-sensitive. With no purchases the stored value is empty,
            // the split yields a single empty entry, and any non-empty skin name returns false.
            if(skinName == ownedSkinName)
            {
                return true;
            }
        }

        return false;
    }

    public void EquipSkin()
    {
        // Stores the selected skin as an index under the weapon name plus "Skin", in the same
        // order as the material arrays, e.g. Ump-45 with Vector stores 3. No ownership check is
        // made here; it relies on the equip button being shown only for Default or owned skins.
        if (lastSelectedWeaponName == "Ak-47")
        {
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 0);
            }
            else if (lastSelectedSkinName == "Forest")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 1);
            }
            else if (lastSelectedSkinName == "Urban")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 2);
            }
            else if (lastSelectedSkinName == "Golden")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 3);
            }
            else if (lastSelectedSkinName == "Veteran")
            {
                PlayerPrefs.SetInt("Ak-47Skin", 4);
            }
        }

        if (lastSelectedWeaponName == "M-16")
        {
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("M-16Skin", 0);
            }
            else if (lastSelectedSkinName == "Forest")
            {
                PlayerPrefs.SetInt("M-16Skin", 1);
            }
            else if (lastSelectedSkinName == "Vulcan")
            {
                PlayerPrefs.SetInt("M-16Skin", 2);
            }
            else if (lastSelectedSkinName == "Water")
            {
                PlayerPrefs.SetInt("M-16Skin", 3);
            }
            else if (lastSelectedSkinName == "Sporting")
            {
                PlayerPrefs.SetInt("M-16Skin", 4);
            }
        }

        if (lastSelectedWeaponName == "Ump-45")
        {
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("Ump-45Skin", 0);
            }
            else if (lastSelectedSkinName == "Rust")
            {
                PlayerPrefs.SetInt("Ump-45Skin", 1);
            }
            else if (lastSelectedSkinName == "Wild")
            {
                PlayerPrefs.SetInt("Ump-45Skin", 2);
            }
            else if (lastSelectedSkinName == "Vector")
            {
                PlayerPrefs.SetInt("Ump-45Skin", 3);
            }
            else if (lastSelectedSkinName == "Ghost")
            {
                PlayerPrefs.SetInt("Ump-45Skin", 4);
            }
        }

        if (lastSelectedWeaponName == "Sniper Rifle")
        {
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("Sniper RifleSkin", 0);
            }
            else if (lastSelectedSkinName == "Polymer")
            {
                PlayerPrefs.SetInt("Sniper RifleSkin", 1);
            }
            else if (lastSelectedSkinName == "Carbon")
            {
                PlayerPrefs.SetInt("Sniper RifleSkin", 2);
            }
            else if (lastSelectedSkinName == "Snake")
            {
                PlayerPrefs.SetInt("Sniper RifleSkin", 3);
            }
            else if (lastSelectedSkinName == "Hex")
            {
                PlayerPrefs.SetInt("Sniper RifleSkin", 4);
            }
        }

        // M1911 indices stop at 3, matching its four-entry material array.
        if (lastSelectedWeaponName == "M1911")
        {
            if (lastSelectedSkinName == "Default")
            {
                PlayerPrefs.SetInt("M1911Skin", 0);
            }
            else if (lastSelectedSkinName == "Elite")
            {
                PlayerPrefs.SetInt("M1911Skin", 1);
            }
            else if (lastSelectedSkinName == "Ghost")
            {
                PlayerPrefs.SetInt("M1911Skin", 2);
            }
            else if (lastSelectedSkinName == "Golden")
            {
                PlayerPrefs.SetInt("M1911Skin", 3);
            }
        }

        // Played even when no branch matched.
        GetComponent<MenuManager>().ClickSound();
    }
}
