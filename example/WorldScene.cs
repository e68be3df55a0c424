/*
 * Builds the whole World scene in code. Build first generates the island terrain, because the
 * towns sample its height for their spawn points and buildings. It then derives item prefabs from
 * the gun table and creates the effect prefabs, a Manager object with the HUD wired into its
 * components, and the player, bot and gas prefabs. The gun table's order is shared by the item
 * indices, the player's weapon array, the bot's weapon array and the weapon pickups, so index i
 * means the same gun everywhere. Pick links items to the managers by name, and the layer constants
 * and masks decide what shots and pickups can hit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

// The World scene: the match's manager and HUD, the island terrain with its towns, and the player,
// bot, item, gas and effect prefabs the scripts copy.
public static class WorldScene
{
    // Layers: the terrain and scenery on Default (0), the local player's controller, the bots'
    // controllers, the bots' bone boxes and the items each on their own.
    public const int PlayerLayer = 8;
    public const int BotLayer = 9;
    public const int BoneLayer = 10;
    public const int ItemLayer = 11;

    // A player's weapon hits scenery and bones, never a controller; a bot's weapon also hits the
    // player's controller; the player picks up items on the ground.
    public const int WeaponMask = 1 | 1 << BoneLayer;
    public const int BotWeaponMask = 1 | 1 << PlayerLayer | 1 << BoneLayer;
    public const int PickupMask = 1 | 1 << ItemLayer;
    /// <summary>
    /// Only the Default layer (terrain and buildings), given to the bot controller as its
    /// layerMask.
    /// </summary>
    public const int StuckMask = 1;

    /// <summary>
    /// The terrain is placed at -TerrainSize/2 on x and z, so the world spans -500 to 500 m with
    /// the island centred on the origin. Heights are stored as fractions of TerrainHeight.
    /// </summary>
    public const float TerrainSize = 1000f;
    public const float TerrainHeight = 100f;
    /// <summary>
    /// 129 samples give 128 cells of 1000 / 128 = 7.8125 m each.
    /// </summary>
    public const int HeightmapResolution = 129;
    public const int AlphamapResolution = 128;
    /// <summary>
    /// Used as the movement limit for both the player and bots, 20 m inside the terrain's 500 m
    /// edge.
    /// </summary>
    public const float MapLimit = 480f;

    /// <summary>
    /// Holds one weapon's fixed stats plus three clips named after it. The player weapon and bot
    /// weapon built from the same Gun therefore share the same clip objects.
    /// </summary>
    private sealed class Gun
    {
        public readonly string name;
        public readonly Weapon.weaponType type;
        public readonly float range;
        public readonly float rateOfFire;
        public readonly int damage;
        public readonly int magazine;
        public readonly int totalBullets;
        public readonly float spread;
        public readonly float botSpread;
        public readonly float reloadTime;
        public readonly Vector2 recoil;
        public readonly bool attachments;
        public readonly float aimFovFactor;
        public readonly float sensitivityFactor;
        public readonly AudioClip shot;
        public readonly AudioClip silencedShot;
        public readonly AudioClip reload;

        public Gun(string name, Weapon.weaponType type, float range, float rateOfFire, int damage, int magazine,
            int totalBullets, float spread, float botSpread, float reloadTime, Vector2 recoil, bool attachments,
            float aimFovFactor, float sensitivityFactor)
        {
            this.name = name;
            this.type = type;
            this.range = range;
            this.rateOfFire = rateOfFire;
            this.damage = damage;
            this.magazine = magazine;
            this.totalBullets = totalBullets;
            this.spread = spread;
            this.botSpread = botSpread;
            this.reloadTime = reloadTime;
            this.recoil = recoil;
            this.attachments = attachments;
            this.aimFovFactor = aimFovFactor;
            this.sensitivityFactor = sensitivityFactor;
            shot = new AudioClip(name + " Shot");
            silencedShot = new AudioClip(name + " Silenced Shot");
            reload = new AudioClip(name + " Reload");
        }
    }

    // In Make.Weapons order: name, type, range (m), seconds between shots, damage, magazine, bullets
    // with a picked-up weapon, spread of the player's and of a bot's shots (bots engage at a third of
    // the range), reload seconds, recoil,
    // takes attachments, aiming zoom, aiming sensitivity divisor. The sniper rifle fires as a
    // "shotgun" with almost no spread: eight rays on one line, 80 damage a body hit.
    private static Gun[] Guns()
    {
        // Order matters: BuildItems gives weapon item index i + 1 in this order, and both weapon
        // managers fill their arrays in the same order.
        return new[]
        {
            new Gun("Ak-47", Weapon.weaponType.automatic, 300f, 0.1f, 25, 30, 60, 0.02f, 0.1f, 2.5f, new Vector2(0.4f, 1f), true, 20f, 2f),
            new Gun("M-16", Weapon.weaponType.automatic, 320f, 0.085f, 22, 30, 60, 0.015f, 0.08f, 2.2f, new Vector2(0.3f, 0.8f), true, 20f, 2f),
            new Gun("Ump-45", Weapon.weaponType.automatic, 150f, 0.07f, 18, 25, 50, 0.025f, 0.12f, 2f, new Vector2(0.3f, 0.6f), true, 15f, 1.6f),
            new Gun("Sniper Rifle", Weapon.weaponType.shotgun, 600f, 1.5f, 10, 5, 15, 0.002f, 0.02f, 3.5f, new Vector2(0.5f, 3f), true, 40f, 4f),
            new Gun("M1911", Weapon.weaponType.semiAutomatic, 100f, 0.25f, 20, 7, 21, 0.03f, 0.12f, 1.6f, new Vector2(0.3f, 1.2f), false, 10f, 1.4f)
        };
    }

    /// <summary>
    /// Town centres in world metres. Build also uses the resulting town transforms as the manager's
    /// spawn points.
    /// </summary>
    private static readonly (string name, float x, float z)[] Towns =
    {
        ("Central Town", 0f, 0f),
        ("North Town", 0f, 380f),
        ("North-West Town", -250f, 250f),
        ("North-East Town", 250f, 250f),
        ("South-West Town", -250f, -250f),
        ("South-East Town", 250f, -250f)
    };

    // Rock outcrops: a plateau of this radius rising 22 m over 8 m, steep enough for cliffs.
    private static readonly (float x, float z, float radius)[] Cliffs =
    {
        (120f, -120f, 30f),
        (-130f, 110f, 25f),
        (390f, -20f, 35f),
        (-20f, -390f, 30f),
        (-400f, -60f, 25f)
    };

    // The effect prefabs weapons copy.
    private sealed class Effects
    {
        /// <summary>
        /// Filled once by BuildEffects. Player weapons use the four bullet-hole variants, while bot
        /// weapons use the impact prefab for every surface.
        /// </summary>
        public GameObject tracer;
        public GameObject bulletHole;
        public GameObject dirtBulletHole;
        public GameObject concreteBulletHole;
        public GameObject metalBulletHole;
        public GameObject blood;
        public GameObject impact;
    }

    /// <summary>
    /// Builds the whole scene in a fixed order: the terrain must exist before BuildTowns, and the
    /// gun table must exist before the items, player and bot.
    /// </summary>
    public static void Build()
    {
        Terrain terrain = BuildTerrain();
        Transform[] towns = BuildTowns(terrain);
        Gun[] guns = Guns();
        Effects effects = BuildEffects();
        Item[] items = BuildItems(guns);
        // Array.Find yields null for a missing name, so a weapon name missing from the items would
        // leave a null entry rather than throw.
        Item[] weaponItems = Pick(items, Make.Weapons);

        // The single object tagged Manager carries the game, control, equipment, map and item
        // managers, plus one AudioSource.
        GameObject managerObject = new GameObject("Manager");
        managerObject.tag = "Manager";
        GameManager manager = managerObject.AddComponent<GameManager>();
        ControlManager control = managerObject.AddComponent<ControlManager>();
        EquipmentManager equipment = managerObject.AddComponent<EquipmentManager>();
        MapManager map = managerObject.AddComponent<MapManager>();
        ItemManager itemManager = managerObject.AddComponent<ItemManager>();
        managerObject.AddComponent<AudioSource>();
        manager.botCount = 20;
        manager.spawnPoints = towns;
        manager.hitPlayerSound = new AudioClip("Hit Player");
        manager.hitPlayerHeadshotSound = new AudioClip("Hit Player Headshot");
        manager.painSound = new AudioClip("Pain");
        // The common and rare pools are taken from the same prefabs by name. Medkit is listed in
        // both, while the heavy gear, the Ak-47, the sniper rifle, Acog and Scope are only rare.
        itemManager.items = Pick(items, "M-16", "Ump-45", "M1911", "Chestplate", "Helmet", "Medkit", "Red Dot", "Silencer");
        itemManager.rareItems = Pick(items, "Ak-47", "Sniper Rifle", "Heavy Chestplate", "Heavy Helmet", "Medkit", "Acog",
            "Scope");
        // Needs the manager components created above, because BuildHud writes its UI references
        // straight into their fields.
        BuildHud(manager, control, equipment, map);

        // The camera sits 250 m up and 550 m south of the origin, just past the -500 m terrain
        // edge, looking at the island's centre.
        manager.standbyCamera = Make.Node("Standby Camera", null, new Vector3(0f, 250f, -550f));
        manager.standbyCamera.transform.LookAt(Vector3.zero);
        manager.standbyCamera.AddComponent<Camera>();
        manager.standbyCamera.AddComponent<AudioListener>();

        GameObject display = Make.Node("Display", null, Vector3.zero);
        display.AddComponent<ScreenResolutionManager>();
        display.AddComponent<Status>();

        // Player, bot and gas are stored as prefabs on the manager, not placed in the scene.
        manager.player = BuildPlayer(guns, effects, items, weaponItems);
        manager.bot = BuildBot(guns, effects, items, weaponItems);
        manager.gas = BuildGas();
    }

    // Terrain ------------------------------------------------------------------------------------

    private static float Smooth(float t)
    {
        // Smoothstep, 3t² − 2t³. It maps 0 to 0, 0.5 to 0.5 and 1 to 1, with zero slope at both
        // ends, so the blends below have no creases.
        return t * t * (3f - 2f * t);
    }

    // Height in metres at world x, z: an island of gentle hills, a sandy shore and a few outcrops.
    private static float GroundHeight(float x, float z)
    {
        // A Chebyshev distance scaled so that 0 is the centre and 1 is the terrain's edge, which
        // makes the island's outline square.
        float edge = Mathf.Max(Mathf.Abs(x), Mathf.Abs(z)) / (TerrainSize / 2f);
        // InverseLerp clamps, so island is 1 while both |x| and |z| are at most 360 m and 0 beyond
        // 480 m. For example, x = 420, z = 0 gives edge 0.84, t = 0.5 and island 0.5.
        float island = 1f - Smooth(Mathf.InverseLerp(0.72f, 0.96f, edge));
        // Ranges between 24 − 13 = 11 m and 24 + 13 = 37 m.
        float hills = 24f + 8f * Mathf.Sin(x / 90f) * Mathf.Cos(z / 110f) + 5f * Mathf.Sin((x + z) / 60f);
        // The sea floor stays at 2 m beyond 480 m, where island is 0.
        float height = 2f + island * hills;
        foreach ((float cx, float cz, float radius) in Cliffs)
        {
            float distance = Mathf.Sqrt((x - cx) * (x - cx) + (z - cz) * (z - cz));
            // Each outcrop adds the full 22 m inside its radius and nothing past radius + 8 m. The
            // largest height is 2 + 37 + 22 = 61 m, below TerrainHeight, so the normalised value
            // stays under 1.
            height += 22f * (1f - Smooth(Mathf.InverseLerp(radius, radius + 8f, distance)));
        }
        return height;
    }

    private static Terrain BuildTerrain()
    {
        TerrainData data = new TerrainData();
        data.name = "Island";
        data.heightmapResolution = HeightmapResolution;
        data.size = new Vector3(TerrainSize, TerrainHeight, TerrainSize);
        float cell = TerrainSize / (HeightmapResolution - 1);
        float[,] heights = new float[HeightmapResolution, HeightmapResolution];
        for (int y = 0; y < HeightmapResolution; y++)
        {
            for (int x = 0; x < HeightmapResolution; x++)
            {
                // The heightmap is indexed [row, column] = [z, x]. Subtracting 500 m turns sample
                // indices into the world coordinates GroundHeight expects, and dividing by
                // TerrainHeight normalises the result. For example, x = 64 gives 64 × 7.8125 − 500
                // = 0 m, the centre.
                heights[y, x] = GroundHeight(x * cell - TerrainSize / 2f, y * cell - TerrainSize / 2f) / TerrainHeight;
            }
        }
        data.SetHeights(0, 0, heights);
        data.alphamapResolution = AlphamapResolution;
        data.alphamapLayers = 3;
        // The detail map uses the splat map's 128 resolution with 8 per patch.
        data.SetDetailResolution(AlphamapResolution, 8);

        // A fixed seed on a separate System.Random gives the same 300 trees every run, unaffected
        // by the --seed passed to UnityEngine.Random.
        System.Random random = new System.Random(7);
        TreeInstance[] trees = new TreeInstance[300];
        for (int i = 0; i < trees.Length; i++)
        {
            // Normalised terrain coordinates from 0.02 to 0.98, which keeps trees out of the outer
            // 20 m.
            float u = 0.02f + 0.96f * (float)random.NextDouble();
            float v = 0.02f + 0.96f * (float)random.NextDouble();
            // Tree positions are normalised. The interpolated height in metres is divided by
            // TerrainHeight, so each tree stands on the ground.
            trees[i].position = new Vector3(u, data.GetInterpolatedHeight(u, v) / TerrainHeight, v);
        }
        data.treeInstances = trees;

        // Offsetting by half the size puts the heightmap's centre at the world origin, matching
        // GroundHeight's coordinates.
        GameObject go = Make.Node("Terrain", null, new Vector3(-TerrainSize / 2f, 0f, -TerrainSize / 2f));
        go.tag = "Terrain";
        Terrain terrain = go.AddComponent<Terrain>();
        terrain.terrainData = data;
        go.AddComponent<TerrainCollider>();
        TerrainGeneration generation = go.AddComponent<TerrainGeneration>();
        generation.beachHeight = 8f;
        generation.beachSize = 4f;
        generation.cliffSteepness = 40f;
        generation.detailGrassDensity = 8;
        generation.treeHeight = 10f;
        generation.GenerateSplatMap = true;
        generation.GenerateDetailMap = true;
        generation.UpdateTrees = true;
        return terrain;
    }

    // Each town holds twelve item spawn points on two rings, on the ground.
    private static Transform[] BuildTowns(Terrain terrain)
    {
        // Returns one transform per entry of Towns, in the same order.
        Transform[] towns = new Transform[Towns.Length];
        for (int t = 0; t < Towns.Length; t++)
        {
            (string name, float x, float z) = Towns[t];
            GameObject town = Make.Node(name, null, OnGround(terrain, x, z));
            town.tag = "Town";
            towns[t] = town.transform;
            for (int i = 0; i < 12; i++)
            {
                // The first six points lie 12 m out, at 0°, 60° … 300°. The next six lie 26 m out,
                // turned 30° to 30°, 90° … 330°. For example, i = 7 gives 450° ≡ 90°, which is the
                // point (x, z + 26).
                float radius = i < 6 ? 12f : 26f;
                float angle = (i * 60f + (i < 6 ? 0f : 30f)) * Mathf.Deg2Rad;
                // The point is parented first and then given a world position, so its height
                // follows the terrain, not the town's own height.
                GameObject point = Make.Node("Item Spawn Point", town.transform, Vector3.zero);
                point.tag = "Item Spawn Point";
                point.transform.position = OnGround(terrain, x + radius * Mathf.Cos(angle), z + radius * Mathf.Sin(angle));
            }
            // The wall and the container stand 19 m north and south of the centre, between the two
            // rings.
            Building("Wall", "Concrete", town.transform, OnGround(terrain, x, z + 19f), new Vector3(8f, 3f, 0.4f));
            Building("Container", "Metal", town.transform, OnGround(terrain, x, z - 19f), new Vector3(6f, 2.6f, 2.4f));
        }
        return towns;
    }

    // A building's box standing on the ground, on the default layer: it stops shots and walking bots.
    private static void Building(string name, string tag, Transform town, Vector3 ground, Vector3 size)
    {
        GameObject building = Make.Node(name, town, Vector3.zero);
        building.tag = tag;
        building.transform.position = ground;
        BoxCollider box = building.AddComponent<BoxCollider>();
        // Raising the box centre by half its height puts the box's bottom at the pivot, on the
        // ground.
        box.center = new Vector3(0f, size.y / 2f, 0f);
        box.size = size;
    }

    private static Vector3 OnGround(Terrain terrain, float x, float z)
    {
        Vector3 position = new Vector3(x, 0f, z);
        // SampleHeight returns height relative to the terrain, so the terrain's own y is added.
        // The y of 0 passed in plays no part in the sample.
        position.y = terrain.transform.position.y + terrain.SampleHeight(position);
        return position;
    }

    // Effects, items and gas ----------------------------------------------------------------------

    private static GameObject Prop(string name, Transform parent, Vector3 localPosition, bool active = true)
    {
        // A visible object whose material shares its name. It can be built inactive, for pieces
        // shown only when equipped or triggered.
        GameObject go = Make.Node(name, parent, localPosition);
        go.AddComponent<MeshRenderer>().material = new Material(name);
        go.SetActive(active);
        return go;
    }

    private static GameObject Prefab(string name)
    {
        return Host.Prefab(Prop(name, null, Vector3.zero));
    }

    private static Effects BuildEffects()
    {
        Effects effects = new Effects();
        effects.tracer = Prefab("Bullet Tracer");
        // Tracers are copied by both player and bot weapons at this speed.
        effects.tracer.AddComponent<BulletTracer>().speed = 400f;
        effects.bulletHole = Prefab("Bullet Hole");
        effects.dirtBulletHole = Prefab("Dirt Bullet Hole");
        effects.concreteBulletHole = Prefab("Concrete Bullet Hole");
        effects.metalBulletHole = Prefab("Metal Bullet Hole");
        // Only blood and the generic impact carry sound, through Impact; the bullet-hole prefabs
        // are silent.
        effects.blood = Impact(Prefab("Blood"));
        effects.impact = Impact(Prefab("Bullet Impact"));
        return effects;
    }

    // A hit that snaps or thuds when it lands near the local player.
    private static GameObject Impact(GameObject go)
    {
        go.AddComponent<AudioSource>();
        BulletParticle particle = go.AddComponent<BulletParticle>();
        particle.bulletImpactSound = new AudioClip("Bullet Impact");
        particle.bulletSnapSound = new AudioClip("Bullet Snap");
        return go;
    }

    // Five weapons (Make.Weapons order), four gear, the medkit and four attachments.
    private static Item[] BuildItems(Gun[] guns)
    {
        // Indices restart at 1 for each item type: weapons 1 to 5 (Ak-47 1, M1911 5), gear 1 to 4,
        // medkit 1, and attachments 1 to 4 (Acog 1, Silencer 4).
        List<Item> items = new List<Item>();
        for (int i = 0; i < guns.Length; i++)
        {
            Item item = ItemPrefab(guns[i].name, Item.ItemType.Weapon, i + 1);
            WeaponItem weapon = item.gameObject.AddComponent<WeaponItem>();
            // A picked-up weapon holds a full magazine plus a reserve, for example 30 and 60 for
            // the Ak-47.
            weapon.currentMagazine = guns[i].magazine;
            weapon.totalBullets = guns[i].totalBullets;
            items.Add(item);
        }
        string[] gear = { "Chestplate", "Heavy Chestplate", "Helmet", "Heavy Helmet" };
        for (int i = 0; i < gear.Length; i++)
        {
            items.Add(ItemPrefab(gear[i], Item.ItemType.Gear, i + 1));
        }
        items.Add(ItemPrefab("Medkit", Item.ItemType.Heal, 1));
        string[] attachments = { "Acog", "Red Dot", "Scope", "Silencer" };
        for (int i = 0; i < attachments.Length; i++)
        {
            items.Add(ItemPrefab(attachments[i], Item.ItemType.Attachment, i + 1));
        }
        return items.ToArray();
    }

    private static Item ItemPrefab(string name, Item.ItemType type, int index)
    {
        GameObject go = Prefab(name);
        go.tag = "Item";
        // Putting items on ItemLayer makes the pickup ray (Default plus items) find them, while
        // WeaponMask lets shots pass through them.
        go.layer = ItemLayer;
        BoxCollider box = go.AddComponent<BoxCollider>();
        // A 0.8 × 0.3 × 0.8 m box whose bottom sits at the item's pivot.
        box.center = new Vector3(0f, 0.15f, 0f);
        box.size = new Vector3(0.8f, 0.3f, 0.8f);
        Item item = go.AddComponent<Item>();
        item.itemType = type;
        item.itemName = name;
        item.index = index;
        return item;
    }

    /// <summary>
    /// Keeps the order and any repeats of the names given. An unknown name gives a null entry.
    /// </summary>
    private static Item[] Pick(Item[] items, params string[] names)
    {
        List<Item> picked = new List<Item>();
        foreach (string name in names)
        {
            picked.Add(System.Array.Find(items, item => item.itemName == name));
        }
        return picked.ToArray();
    }

    // The safe zone: a trigger sphere of 500 m at first, narrowed by GameManager toward 100 m.
    private static GameObject BuildGas()
    {
        GameObject gas = Host.Prefab(new GameObject("Gas"));
        gas.tag = "Gas";
        // A capsule of radius 0.5 and height 2, scaled by 1000, 500 and 1000, becomes radius 500 m
        // and height 1000 m. Because the height is twice the radius, the capsule is a sphere.
        gas.transform.localScale = new Vector3(1000f, 500f, 1000f);
        CapsuleCollider zone = gas.AddComponent<CapsuleCollider>();
        zone.isTrigger = true;
        zone.radius = 0.5f;
        zone.height = 2f;
        return gas;
    }

    // HUD ------------------------------------------------------------------------------------------

    private static GameObject Place(GameObject go, float x, float y, float width = 100f, float height = 100f)
    {
        // The cast throws unless the object has a RectTransform, so only objects from Make.Ui,
        // Make.Text or Make.Button may be passed in.
        RectTransform rect = (RectTransform)go.transform;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return go;
    }

    private static Text Label(string name, Transform parent, float x, float y, string text, bool active = true)
    {
        Text label = Make.Text(name, parent, text, active);
        Place(label.gameObject, x, y, 400f, 50f);
        return label;
    }

    private static GameObject Picture(string name, Transform parent, float x, float y, float size, bool active = true)
    {
        GameObject go = Place(Make.Ui(name, parent, 0f, 0f, active), x, y, size, size);
        go.AddComponent<Image>();
        return go;
    }

    private static GameObject Button(string name, Transform parent, float x, float y, string label, bool active = true)
    {
        return Place(Make.Button(name, parent, label, active), x, y, 160f, 80f);
    }

    private static void BuildHud(GameManager manager, ControlManager control, EquipmentManager equipment, MapManager map)
    {
        // Centred elements are placed at 960, 540, the middle of this 1920 by 1080 canvas.
        Transform canvas = Place(Make.Ui("Canvas", null), 0f, 0f, 1920f, 1080f).transform;
        // A full-canvas image, fully transparent at start.
        manager.painImage = Picture("Pain", canvas, 960f, 540f, 1920f).GetComponent<Image>();
        manager.painImage.color = new Color(0f, 0f, 0f, 0f);

        manager.hud = Make.Ui("HUD", canvas);
        Transform hud = manager.hud.transform;
        // The slider's 0 to 100 range and full value match the player's starting health of 100.
        manager.healthBar = Make.Slider("Health Bar", hud, 0f, 100f, false);
        manager.healthBar.value = 100f;
        Place(manager.healthBar.gameObject, 960f, 60f, 600f, 30f);
        manager.healthBarFill = Picture("Health Bar Fill", manager.healthBar.transform, 0f, 0f, 30f).GetComponent<Image>();
        manager.weaponNameText = Label("Weapon Name", hud, 1500f, 140f, "-");
        manager.weaponAmmoText = Label("Weapon Ammo", hud, 1500f, 100f, "-/-");
        manager.playersAliveCount = Label("Players Alive", hud, 1820f, 1040f, "");
        // The kill count and the kill feed start inactive, unlike the alive count.
        manager.playersKilledCount = Label("Players Killed", hud, 1820f, 1000f, "", false);
        manager.killFeed = Label("Kill Feed", hud, 960f, 860f, "", false);
        manager.crosshair = Picture("Crosshair", hud, 960f, 540f, 40f);
        manager.crosshair.AddComponent<CanvasGroup>();
        manager.hitMarker = Picture("Hit Marker", hud, 960f, 540f, 40f, false);
        GameObject indicator = Picture("Damage Indicator", hud, 960f, 540f, 300f);
        indicator.AddComponent<CanvasGroup>().alpha = 0f;
        manager.damageIndicator = (RectTransform)indicator.transform;
        manager.pickUp = Button("Pick Up Button", hud, 1250f, 540f, "", false);
        // Assumes Make.Button puts the button's Text as its first child.
        manager.pickUpText = manager.pickUp.transform.GetChild(0).GetComponent<Text>();
        manager.attachments = Button("Attachments Button", hud, 1780f, 760f, "ATTACHMENTS", false);

        GameObject joystick = Picture("Joystick", hud, 300f, 300f, 200f);
        // The joystick starts invisible through its CanvasGroup, while its object stays active.
        joystick.AddComponent<CanvasGroup>().alpha = 0f;
        Picture("Knob", joystick.transform, 0f, 0f, 80f);
        control.joystick = (RectTransform)joystick.transform;

        (string name, string label, float x, float y)[] controls =
        {
            ("Fire Button", "FIRE", 1700f, 300f),
            ("Aim Button", "AIM", 1820f, 480f),
            ("Jump Button", "JUMP", 1820f, 160f),
            ("Crouch Button", "CROUCH", 1620f, 120f),
            ("Reload Button", "RELOAD", 1560f, 420f),
            ("Switch Weapons Button", "SWITCH", 1440f, 220f),
            ("Medkit Button", "MEDKIT", 1360f, 100f)
        };
        // The array follows the controls order. Each button keeps its starting position in
        // defaultPosition so a customised layout can be reset.
        manager.customizableHudButtons = new GameObject[controls.Length];
        for (int i = 0; i < controls.Length; i++)
        {
            GameObject button = Button(controls[i].name, hud, controls[i].x, controls[i].y, controls[i].label);
            CustomizableButton customizable = button.AddComponent<CustomizableButton>();
            customizable.manager = manager;
            customizable.defaultPosition = new Vector2(controls[i].x, controls[i].y);
            manager.customizableHudButtons[i] = button;
        }
        // The medkit count is parented to its button by name, so it moves with that button when
        // the HUD is rearranged.
        GameObject medkitButton = System.Array.Find(manager.customizableHudButtons, button => button.name == "Medkit Button");
        manager.medkitCountText = Label("Medkit Count", medkitButton.transform, 40f, 40f, "0");
        // The pause, map and gear buttons are not customizable and are not stored on the manager.
        Button("Pause Button", hud, 60f, 1040f, "II");
        Button("Map Button", hud, 180f, 1040f, "MAP");
        Button("Equipment Button", hud, 300f, 1040f, "GEAR");

        manager.pause = Make.Ui("Pause", canvas, 0f, 0f, false);
        Label("Paused Text", manager.pause.transform, 960f, 800f, "PAUSED");
        Button("Resume Button", manager.pause.transform, 960f, 600f, "RESUME");
        Button("Customize HUD Button", manager.pause.transform, 960f, 480f, "CUSTOMIZE HUD");
        Button("Disconnect Button", manager.pause.transform, 960f, 360f, "DISCONNECT");
        // Save and reset sit directly on the canvas, not on the pause panel, and start hidden.
        manager.saveHudButton = Button("Save HUD Button", canvas, 860f, 1000f, "SAVE", false);
        manager.resetHudButton = Button("Reset HUD Button", canvas, 1060f, 1000f, "RESET", false);

        manager.endMatch = Make.Ui("End Match", canvas, 0f, 0f, false);
        // The end panel starts both inactive and transparent.
        manager.endMatch.AddComponent<CanvasGroup>().alpha = 0f;
        manager.endMatchText = Label("End Match Text", manager.endMatch.transform, 960f, 700f, "");
        manager.endMatchPlayersKilledText = Label("End Match Players Killed", manager.endMatch.transform, 960f, 600f, "");
        manager.endMatchCoinsText = Label("End Match Coins", manager.endMatch.transform, 960f, 500f, "");
        Button("Back To Menu Button", manager.endMatch.transform, 960f, 300f, "BACK TO MENU");

        manager.map = Make.Ui("Map", canvas, 0f, 0f, false);
        // Sized to TerrainSize, the map image is 1000 px across, one pixel per world metre at this
        // size.
        GameObject mapImage = Picture("Map Image", manager.map.transform, 960f, 540f, TerrainSize);
        map.map = (RectTransform)mapImage.transform;
        map.playerMarker = (RectTransform)Picture("Player Marker", mapImage.transform, 0f, 0f, 20f).transform;
        GameObject safeArea = Picture("Safe Area Marker", mapImage.transform, 0f, 0f, 200f);
        // The marker's image starts disabled while its object stays active.
        safeArea.GetComponent<Image>().enabled = false;
        map.safeAreaMarker = (RectTransform)safeArea.transform;
        Button("Close Map Button", manager.map.transform, 1820f, 1000f, "X");

        manager.attachmentsMenu = Make.Ui("Attachments Menu", canvas, 0f, 0f, false);
        string[] attachments = { "Acog", "Red Dot", "Scope", "Silencer" };
        Transform menu = manager.attachmentsMenu.transform;
        manager.attachmentsButtons = new GameObject[attachments.Length];
        for (int i = 0; i < attachments.Length; i++)
        {
            // The buttons are spaced 240 px apart, at x = 600, 840, 1080 and 1320, in the same
            // order as the attachment items, and use the item names.
            manager.attachmentsButtons[i] = Button(attachments[i], menu, 600f + 240f * i, 540f, attachments[i].ToUpper(), false);
        }
        Button("Close Attachments Button", menu, 1820f, 1000f, "X");

        manager.equipment = Make.Ui("Equipment", canvas, 0f, 0f, false);
        Transform screen = manager.equipment.transform;
        // Light and heavy pieces share a spot (chest at 760, head at 1160), with each icon hidden
        // until used.
        equipment.chestplateIcon = Picture("Chestplate Icon", screen, 760f, 540f, 160f, false);
        equipment.heavyChestplateIcon = Picture("Heavy Chestplate Icon", screen, 760f, 540f, 160f, false);
        equipment.helmetIcon = Picture("Helmet Icon", screen, 1160f, 540f, 160f, false);
        equipment.heavyHelmetIcon = Picture("Heavy Helmet Icon", screen, 1160f, 540f, 160f, false);
        Button("Close Equipment Button", screen, 1820f, 1000f, "X");
    }

    // Player ---------------------------------------------------------------------------------------

    private static GameObject BuildPlayer(Gun[] guns, Effects effects, Item[] items, Item[] weaponItems)
    {
        GameObject root = Host.Prefab(new GameObject("Player"));
        root.tag = "Player";
        // The player's own controller is on layer 8, which only BotWeaponMask includes.
        root.layer = PlayerLayer;
        CharacterController controller = root.AddComponent<CharacterController>();
        controller.radius = 0.4f;
        controller.height = 2f;
        root.AddComponent<AudioSource>();
        Player player = root.AddComponent<Player>();
        Movement movement = root.AddComponent<Movement>();
        Look look = root.AddComponent<Look>();
        Parachute parachute = root.AddComponent<Parachute>();
        Footsteps footsteps = root.AddComponent<Footsteps>();

        // With the 2 m controller centred on the root, the eyes sit 1.7 m above the feet.
        GameObject camera = Make.Node("Camera", root.transform, new Vector3(0f, 0.7f, 0f));
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        camera.AddComponent<BloomOptimized>();
        camera.AddComponent<VignetteAndChromaticAberration>();
        camera.AddComponent<CameraDepthBuffer>();
        Pickup pickup = camera.AddComponent<Pickup>();
        // Reaches 4 m. Because the mask includes Default, a wall between the eyes and an item
        // blocks the pickup ray.
        pickup.range = 4f;
        pickup.layer = PickupMask;

        GameObject weapons = Make.Node("Weapons", camera.transform, new Vector3(0.15f, -0.15f, 0.25f));
        WeaponsManager weaponsManager = weapons.AddComponent<WeaponsManager>();
        Animator weaponsAnimator = weapons.AddComponent<Animator>();
        List<Reticle> reticles = new List<Reticle>();
        // One inactive child per gun, in table order. The shared reticle list collects all three
        // sights of every weapon, 15 in all, for Look.
        weaponsManager.weapons = new GameObject[guns.Length];
        for (int i = 0; i < guns.Length; i++)
        {
            weaponsManager.weapons[i] = PlayerWeapon(guns[i], weapons.transform, effects, reticles);
        }
        // Pickups line up with the weapons array by index.
        weaponsManager.weaponPickups = weaponItems;

        GameObject weaponCamera = Make.Node("Weapon Camera", camera.transform, Vector3.zero);
        weaponCamera.AddComponent<Camera>().fieldOfView = 60f;
        GameObject scopeCamera = Make.Node("Scope Camera", camera.transform, Vector3.zero);
        // A 15° view, a quarter of the weapon camera's 60°.
        scopeCamera.AddComponent<Camera>().fieldOfView = 15f;
        scopeCamera.AddComponent<NetworkScopeCamera>();

        // The parachute arms start hidden. Their hands follow the camera's rotation through
        // FollowRotation.
        GameObject arms = Prop("Parachute Arms", root.transform, new Vector3(0f, 0.5f, 0.3f), false);
        FollowRotation follow = arms.AddComponent<FollowRotation>();
        follow.bone = Prop("Hands", arms.transform, new Vector3(0f, 0.3f, 0f)).transform;
        follow.targetBone = camera.transform;
        parachute.arms = arms;
        parachute.parachute = Prop("Parachute", root.transform, new Vector3(0f, 4f, 0f), false);
        parachute.parachuteSound = new AudioClip("Parachute Wind");

        player.username = "You";
        player.health = 100;
        player.playerCamera = camera;
        player.weaponCamera = weaponCamera.GetComponent<Camera>();
        player.playerWeapons = weapons;
        player.items = items;
        player.pickupSound = new AudioClip("Pickup");

        movement.walkSpeed = 3.5f;
        movement.crouchSpeed = 1.8f;
        movement.runSpeed = 6.5f;
        movement.jumpSpeed = 6f;
        movement.gravity = 20f;
        movement.parachuteSpeed = 12f;
        movement.parachuteGravity = 1.5f;
        movement.weaponsAnimator = weaponsAnimator;
        // Clamps the player to ±480 m on both axes.
        movement.limit = new Vector2(MapLimit, MapLimit);

        look.playerCamera = camera.transform;
        look.playerWeapons = weapons.transform;
        look.reticles = reticles.ToArray();
        look.swayAmount = 0.02f;
        look.swaySmooth = 4f;
        look.sensitivity = 5.5f;

        footsteps.grassSteps = Clips("Grass Step", 3);
        footsteps.concreteSteps = Clips("Concrete Step", 3);
        footsteps.walkRate = 0.5f;
        footsteps.runRate = 0.3f;
        return root;
    }

    /// <summary>
    /// Clip names are numbered from 1, for example "Grass Step 1" to "Grass Step 3".
    /// </summary>
    private static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++)
        {
            clips[i] = new AudioClip(name + " " + (i + 1));
        }
        return clips;
    }

    // Weapon (child 0: the kick that recoil moves, holding the model that aiming moves, which holds
    // the muzzle flash and the attachments).
    private static GameObject PlayerWeapon(Gun gun, Transform parent, Effects effects, List<Reticle> reticles)
    {
        GameObject go = Make.Node(gun.name, parent, Vector3.zero);
        // Every weapon starts inactive under the holder.
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        Weapon weapon = go.AddComponent<Weapon>();
        weapon.weaponAnimator = go.AddComponent<Animator>();
        GameObject kick = Make.Node(gun.name + " Kick", go.transform, Vector3.zero);
        GameObject model = Prop(gun.name + " Model", kick.transform, Vector3.zero);
        WeaponSkinManager skins = go.AddComponent<WeaponSkinManager>();
        // The skin materials are chosen from the gun's name.
        skins.skins = Make.Materials(Make.Skins(gun.name));
        skins.weaponMesh = model.GetComponent<MeshRenderer>();
        skins.weaponName = gun.name;

        weapon.type = gun.type;
        weapon.range = gun.range;
        weapon.rateOfFire = gun.rateOfFire;
        weapon.damage = gun.damage;
        weapon.force = 30;
        weapon.shotSound = gun.shot;
        weapon.silencedShotSound = gun.silencedShot;
        weapon.reloadSound = gun.reload;
        // Shots hit scenery and bone boxes but pass through character controllers and items.
        weapon.layer = WeaponMask;
        weapon.bulletHole = effects.bulletHole;
        weapon.dirtBulletHole = effects.dirtBulletHole;
        weapon.concreteBulletHole = effects.concreteBulletHole;
        weapon.metalBulletHole = effects.metalBulletHole;
        weapon.blood = effects.blood;
        weapon.bulletTracer = effects.tracer;
        weapon.recoil = gun.recoil;
        // Guns of shotgun type, here the sniper rifle, get three times the recoil factor of the
        // others.
        weapon.recoilFactor = gun.type == Weapon.weaponType.shotgun ? 0.15f : 0.05f;
        weapon.spread = gun.spread;
        weapon.magazineSize = gun.magazine;
        weapon.reloadTime = gun.reloadTime;
        weapon.muzzleFlash = Prop("Muzzle Flash", model.transform, new Vector3(0f, 0.05f, 0.8f)).GetComponent<MeshRenderer>();
        weapon.muzzleFlash.enabled = false;
        weapon.weapon = model.transform;
        // With attachments mounted the aim point sits 4 cm lower than without, at 0.08 instead of
        // 0.12.
        weapon.aimPosition = new Vector3(-0.15f, 0.12f, 0f);
        weapon.attachmentsAimPosition = new Vector3(-0.15f, 0.08f, 0f);
        weapon.aimFovFactor = gun.aimFovFactor;
        weapon.aimDamping = 10f;
        weapon.sensitivityFactor = gun.sensitivityFactor;
        weapon.attachments = gun.attachments;
        // The silencer sits 10 cm beyond the muzzle flash, on the same axis.
        weapon.silencer = Prop("Silencer", model.transform, new Vector3(0f, 0.05f, 0.9f), false);
        // All three sights are built for every gun, including the M1911, whose attachments flag is
        // false.
        weapon.acogSight = Sight("Acog", model.transform, reticles);
        weapon.scopeSight = Sight("Scope", model.transform, reticles);
        weapon.redDotSight = Sight("Red Dot", model.transform, reticles);
        return go;
    }

    private static GameObject Sight(string name, Transform model, List<Reticle> reticles)
    {
        // Each sight starts hidden at the same spot on the model. Its reticle offset is held
        // between −0.05 and 0.05.
        GameObject sight = Prop(name, model, new Vector3(0f, 0.12f, 0.1f), false);
        Reticle reticle = sight.AddComponent<Reticle>();
        reticle.reticleMaterial = new Material(name + " Reticle");
        reticle.defaultOffset = 0f;
        reticle.offsetLimit = new Vector2(-0.05f, 0.05f);
        reticle.factor = 0.001f;
        reticle.damping = 6f;
        reticles.Add(reticle);
        return sight;
    }

    // Bot ------------------------------------------------------------------------------------------

    private static GameObject BuildBot(Gun[] guns, Effects effects, Item[] items, Item[] weaponItems)
    {
        GameObject root = Host.Prefab(new GameObject("Bot"));
        // Bots share the player's tag but use layer 9, which none of the three masks contain, so
        // shots and pickups ignore their controllers.
        root.tag = "Player";
        root.layer = BotLayer;
        CharacterController controller = root.AddComponent<CharacterController>();
        controller.radius = 0.4f;
        controller.height = 2f;
        root.AddComponent<AudioSource>();
        Animator animator = root.AddComponent<Animator>();
        Parachute parachute = root.AddComponent<Parachute>();
        Bot bot = root.AddComponent<Bot>();
        BotController brain = root.AddComponent<BotController>();

        // The bone boxes: the spine holds the root's centre (so the bot's own sight rays start
        // inside it and pass), the head sits on top.
        GameObject spine = Bone("Spine", root.transform, new Vector3(0f, 0.1f, 0f), new Vector3(0.6f, 1.2f, 0.4f));
        // The head box spans 0.7 to 1.0, meeting the top of the spine box, which runs from −0.5 to
        // 0.7. The head's top matches the top of the 2 m controller.
        Bone("Head", root.transform, new Vector3(0f, 0.85f, 0f), new Vector3(0.3f, 0.3f, 0.3f));

        // The weapons hang from the spine, so they move with the spine transform the controller is
        // given.
        GameObject weapons = Make.Node("Bot Weapons", spine.transform, new Vector3(0.2f, 0.25f, 0.5f));
        BotWeaponManager weaponsManager = weapons.AddComponent<BotWeaponManager>();
        weaponsManager.weapons = new GameObject[guns.Length];
        for (int i = 0; i < guns.Length; i++)
        {
            weaponsManager.weapons[i] = BotGun(guns[i], weapons.transform, effects);
        }
        weaponsManager.weaponPickups = weaponItems;

        bot.chestPlate = Prop("Chestplate", spine.transform, Vector3.zero, false);
        bot.heavyChestPlate = Prop("Heavy Chestplate", spine.transform, Vector3.zero, false);
        // Helmets sit 0.95 up, inside the head box.
        bot.helmet = Prop("Helmet", root.transform, new Vector3(0f, 0.95f, 0f), false);
        bot.heavyHelmet = Prop("Heavy Helmet", root.transform, new Vector3(0f, 0.95f, 0f), false);
        bot.nameTag = new GameObject("Name Tag", typeof(RectTransform));
        bot.nameTag.transform.SetParent(root.transform, false);
        // The tag floats 1.4 m above the centre, 0.4 m over the controller's top, and starts
        // transparent.
        bot.nameTag.transform.localPosition = new Vector3(0f, 1.4f, 0f);
        bot.nameTag.AddComponent<CanvasGroup>().alpha = 0f;
        Make.Text("Username", bot.nameTag.transform, "");
        bot.health = 100;
        bot.playerWeapons = weapons;
        bot.items = items;
        bot.deadReplacement = Prefab("Dead Body");

        parachute.parachute = Prop("Parachute", root.transform, new Vector3(0f, 4f, 0f), false);
        parachute.parachuteSound = new AudioClip("Parachute Wind");

        brain.weaponsManager = weaponsManager;
        brain.lookingSpeed = 3f;
        brain.walkSpeed = 3f;
        brain.crouchSpeed = 1.5f;
        brain.runSpeed = 5.5f;
        brain.jumpSpeed = 5f;
        brain.gravity = 20f;
        brain.parachuteSpeed = 10f;
        brain.parachuteGravity = 1.5f;
        // Bots get the same ±480 m limit as the player.
        brain.limit = new Vector2(MapLimit, MapLimit);
        brain.spine = spine.transform;
        brain.animator = animator;
        brain.layerMask = StuckMask;
        return root;
    }

    private static GameObject Bone(string name, Transform parent, Vector3 localPosition, Vector3 size)
    {
        GameObject bone = Make.Node(name, parent, localPosition);
        bone.layer = BoneLayer;
        // Because of the layer, both weapon masks hit these boxes.
        bone.AddComponent<BoxCollider>().size = size;
        return bone;
    }

    private static GameObject BotGun(Gun gun, Transform parent, Effects effects)
    {
        // A bot gun is itself a visible prop, built inactive. Its child muzzle is the bullet spawn
        // point.
        GameObject go = Prop(gun.name, parent, Vector3.zero, false);
        go.AddComponent<AudioSource>();
        go.AddComponent<AudioLowPassFilter>();
        BotWeapon weapon = go.AddComponent<BotWeapon>();
        weapon.weaponAnimator = go.AddComponent<Animator>();
        GameObject muzzle = Prop("Muzzle", go.transform, new Vector3(0f, 0f, 0.6f));
        weapon.muzzleFlash = muzzle.GetComponent<MeshRenderer>();
        weapon.muzzleFlash.enabled = false;
        weapon.bulletSpawn = muzzle.transform;
        // Casts through int, which requires BotWeapon.weaponType to list its members in the same
        // order as Weapon.weaponType.
        weapon.type = (BotWeapon.weaponType)(int)gun.type;
        // Bots engage at a third of the range: 100 m for the Ak-47, 200 m for the sniper rifle,
        // about 33 m for the M1911.
        weapon.range = gun.range / 3f;
        weapon.rateOfFire = gun.rateOfFire;
        // The fire timer starts at the full interval.
        weapon.currentRate = gun.rateOfFire;
        weapon.damage = gun.damage;
        weapon.force = 30;
        weapon.shotSound = gun.shot;
        weapon.reloadSound = gun.reload;
        weapon.layer = BotWeaponMask;
        // Every surface gets the impact prefab, which plays its snap or thud near the player.
        weapon.bulletHole = effects.impact;
        weapon.dirtBulletHole = effects.impact;
        weapon.concreteBulletHole = effects.impact;
        weapon.metalBulletHole = effects.impact;
        weapon.blood = effects.blood;
        weapon.bulletTracer = effects.tracer;
        // A wider spread than the player's, for example 0.1 against 0.02 for the Ak-47.
        weapon.spread = gun.botSpread;
        weapon.magazineSize = gun.magazine;
        weapon.currentMagazine = gun.magazine;
        weapon.totalBullets = gun.totalBullets;
        weapon.reloadTime = gun.reloadTime;
        return go;
    }
}
