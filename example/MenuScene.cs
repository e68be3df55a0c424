/*
 * Builds the Menu scene in one pass. A single manager object carries the audio source,
 * MenuManager, LoadoutManager and IAPManager, and the Canvas hierarchy is then created with each
 * screen, text, slider and field stored into those managers' public fields. Only the connection
 * screen starts active; the menu and its sub-screens, the free-coins banner, the weapon camera and
 * the preview weapons start hidden. The loadout part keeps one index per weapon in Make.Weapons
 * across the preview objects, meshes, skin materials and skin panels.
 */
using UnityEngine;
using UnityEngine.UI;

// The Menu scene: the menu's screens, the loadout's preview weapons and the store.
public static class MenuScene
{
    public static void Build()
    {
        GameObject managerObject = new GameObject("Menu Manager");
        managerObject.AddComponent<AudioSource>();
        MenuManager menu = managerObject.AddComponent<MenuManager>();
        LoadoutManager loadout = managerObject.AddComponent<LoadoutManager>();
        managerObject.AddComponent<IAPManager>();
        menu.buttonClickSound = new AudioClip("Button Click");

        Transform canvas = Make.Ui("Canvas", null).transform;
        menu.connection = Make.Ui("Connection", canvas);
        Make.Text("Connecting Text", menu.connection.transform, "CONNECTING...");
        menu.menu = Make.Ui("Menu", canvas, 0f, 0f, false);
        Transform top = menu.menu.transform;
        menu.bcCoins = Make.Text("BC Coins", top);
        menu.networkStatusText = Make.Text("Network Status", top);
        menu.info = Make.Text("Info", top);

        menu.mainMenu = Make.Ui("Main Menu", top);
        Transform main = menu.mainMenu.transform;
        menu.matchesWonValue = Make.Text("Matches Won", main);
        menu.matchesLossValue = Make.Text("Matches Lost", main);
        menu.playersKilledValue = Make.Text("Players Killed", main);
        menu.headshotsKilledValue = Make.Text("Headshots", main);
        foreach (string button in new[] { "Find Game", "Settings", "Loadout", "Shop", "Twitter", "Free Coins" })
        {
            // Each button is named with " Button" appended and labelled in capitals, e.g. "Free
            // Coins" gives "Free Coins Button" reading "FREE COINS"; no listener is added here.
            Make.Button(button + " Button", main, button.ToUpper());
        }
        menu.freeCoinsBanner = Make.Ui("Free Coins Banner", top, 0f, 0f, false);
        Make.Text("Free Coins Text", menu.freeCoinsBanner.transform, "WATCH AN AD FOR 500 BC COINS");
        Make.Button("Close Banner Button", menu.freeCoinsBanner.transform, "X");

        menu.settings = Make.Ui("Settings", top, 0f, 0f, false);
        Transform settings = menu.settings.transform;
        menu.usernameField = Make.Ui("Username", settings).AddComponent<InputField>();
        menu.graphicsQualitySlider = Make.Slider("Graphics Quality", settings, 0f, 5f, true);
        menu.graphicsQualityValue = Make.Text("Graphics Quality Value", settings);
        menu.lookSensitivitySlider = Make.Slider("Look Sensitivity", settings, 0f, 1f, false);
        menu.lookSensitivityValue = Make.Text("Look Sensitivity Value", settings);
        menu.renderingDistanceSlider = Make.Slider("Rendering Distance", settings, 100f, 3000f, true);
        menu.renderingDistanceValue = Make.Text("Rendering Distance Value", settings);
        menu.resolutionScaleSlider = Make.Slider("Resolution Scale", settings, 50f, 100f, true);
        menu.resolutionScaleValue = Make.Text("Resolution Scale Value", settings);

        menu.loadout = Make.Ui("Loadout", top, 0f, 0f, false);
        Transform panel = menu.loadout.transform;
        menu.weaponCamera = Make.Node("Weapon Camera", null, new Vector3(0f, 0f, -2f));
        menu.weaponCamera.AddComponent<Camera>();
        menu.weaponCamera.SetActive(false);
        // The camera is a root object outside the Canvas, so Show never lists it. The preview sits
        // 2 units ahead of it, which with the camera at z -2 and unturned puts the weapons at the
        // world origin.
        Transform preview = Make.Node("Weapon Preview", menu.weaponCamera.transform, new Vector3(0f, 0f, 2f)).transform;
        // All five weapons are children of this transform, so whatever RotateGesture does to it
        // carries to each of them.
        preview.gameObject.AddComponent<RotateGesture>();
        loadout.weapons = new GameObject[Make.Weapons.Length];
        loadout.weaponSkins = new GameObject[Make.Weapons.Length];
        MeshRenderer[] meshes = new MeshRenderer[Make.Weapons.Length];
        Material[][] skins = new Material[Make.Weapons.Length][];
        for (int i = 0; i < Make.Weapons.Length; i++)
        {
            string weapon = Make.Weapons[i];
            loadout.weapons[i] = Make.Node(weapon, preview, Vector3.zero);
            loadout.weapons[i].SetActive(false);
            meshes[i] = loadout.weapons[i].AddComponent<MeshRenderer>();
            skins[i] = Make.Materials(Make.Skins(weapon));
            // Every mesh starts on its first material, the Default skin each list in Make.Skins
            // begins with.
            meshes[i].material = skins[i][0];
            // Each weapon gets a hidden panel named after it holding one button per skin, while
            // the weapon's own button sits directly on the loadout panel.
            loadout.weaponSkins[i] = Make.Ui(weapon, panel, 0f, 0f, false);
            Make.Button(weapon + " Button", panel, weapon);
            foreach (string skin in Make.Skins(weapon))
            {
                // Make.Skins builds a fresh array on each call, so these button names come from a
                // separate array from the materials but hold the same skins in the same order.
                Make.Button(skin, loadout.weaponSkins[i].transform);
            }
        }
        // These fields take indexes 0 to 4 by hand, so they match only while Make.Weapons keeps
        // the order Ak-47, M-16, Ump-45, Sniper Rifle, M1911.
        loadout.akMesh = meshes[0];
        loadout.akSkins = skins[0];
        loadout.M16Mesh = meshes[1];
        loadout.M16Skins = skins[1];
        loadout.umpMesh = meshes[2];
        loadout.umpSkins = skins[2];
        loadout.sniperRifleMesh = meshes[3];
        loadout.sniperRifleSkins = skins[3];
        loadout.m1911Mesh = meshes[4];
        loadout.m1911Skins = skins[4];
        // Built from Ui rather than Make.Button, the buy button has no Image, and its one Text
        // child is named Price and starts empty.
        loadout.buyButton = Make.Ui("Buy Button", panel, 0f, 0f, false);
        Make.Text("Price", loadout.buyButton.transform);
        loadout.buyButton.AddComponent<Button>();
        loadout.equipButton = Make.Button("Equip Button", panel, "EQUIP", false);

        menu.shop = Make.Ui("Shop", top, 0f, 0f, false);
        Make.Button("No Ads Button", menu.shop.transform, "NO ADS");
    }
}
