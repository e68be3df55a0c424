/*
 * Drives seeded matches through the host's shell and checks bot behaviour by what the scene holds
 * afterwards: landing, looting and fighting, fire rate and stance against distance, gliding to a
 * town, getting unstuck, what a death leaves behind, damage by bone and armour, and weapon slot
 * bookkeeping. Each test builds its match with Game.World, then most call Game.Ground, Game.Duel
 * or Game.Calm to settle the bots before stepping time with `wait` and `frames` commands. Game.Run
 * returns what those commands printed, which some tests search. The assembly turns off test
 * parallelization, since Input and GUI keep their feeds in static lists.
 */
using UnityEngine;
using Xunit;

public class BotTests
{
    [Fact]
    public void BotsLandLootArmFightAndHeadForTheSafeZone()
    {
        // The item count is taken before any time passes, so the later lower count shows that
        // items were picked up.
        Shell shell = Game.World(3);
        int items = GameObject.FindGameObjectsWithTag("Item").Length;
        Game.Run(shell, "wait 40");
        // Only bots still active are checked, so a bot destroyed in the meantime cannot fail this.
        Assert.All(Host.Active<Bot>(), bot => Assert.True(bot.GetComponent<Parachute>().landed));
        Assert.True(GameObject.FindGameObjectsWithTag("Item").Length < items);
        Assert.Contains(Host.Active<BotWeaponManager>(), w => w.currentWeapon != null);
        // At least one bot must be wearing one of the four armour pieces, proving gear was looted
        // and put on.
        Assert.Contains(Host.Active<Bot>(), b => b.helmet.activeSelf || b.heavyHelmet.activeSelf || b.chestPlate.activeSelf || b.heavyChestPlate.activeSelf);
        // The match starts with 20 objects tagged Player, as the death test's "19" shows, so fewer
        // than 20 means someone died in these 25 seconds.
        string fight = Game.Run(shell, "wait 25");
        Assert.True(GameObject.FindGameObjectsWithTag("Player").Length < 20);
        Assert.Contains("Going to safety!", fight);
    }

    [Fact]
    public void BotsFireFasterTheCloserTheyAre()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Bot bot = Game.Duel();
        BotWeaponManager weapons = bot.GetComponent<BotController>().weaponsManager;
        weapons.AddWeapon("Ak-47", 30, 60);
        // Each case puts the bot at a fraction of its weapon's range and bounds currentRate by
        // multiples of rateOfFire: at 0.7 of range it must lie between 2 and 4 times rateOfFire
        // with the bot crouching, at 0.4 between 1 and 2 times while walking, and at 0.15 exactly
        // rateOfFire.
        Vector3 p = Game.Player.transform.position;
        (float distance, float slowest, float fastest, BotController.State state)[] cases =
        {
            (0.7f, 2f, 4f, BotController.State.Crouching), (0.4f, 1f, 2f, BotController.State.Walking), (0.15f, 1f, 1f, BotController.State.Idle)
        };
        foreach ((float distance, float slowest, float fastest, BotController.State state) in cases)
        {
            // Both are set at height 90 with the same x, so the gap between them lies purely along
            // z.
            Game.Player.transform.position = new Vector3(p.x, 90f, p.z);
            bot.transform.position = new Vector3(p.x, 90f, p.z + distance * weapons.currentWeapon.GetComponent<BotWeapon>().range);
            Game.Run(shell, "frames 3");
            BotWeapon weapon = bot.currentWeapon;
            Assert.True(weapon.shooting);
            Assert.InRange(weapon.currentRate, weapon.rateOfFire * slowest, weapon.rateOfFire * fastest);
            // The Idle entry stands for any stance but crouching, so for the closest case only
            // crouching is ruled out.
            Assert.True(state == BotController.State.Idle ? bot.GetComponent<BotController>().state != BotController.State.Crouching : bot.GetComponent<BotController>().state == state);
        }

        // Shooting on the ground, the bot strafes in random directions, to every side.
        Vector3 near = p + new Vector3(0f, 0f, 0.15f * weapons.currentWeapon.GetComponent<BotWeapon>().range);
        // Now both stand 1 unit above the sampled terrain, so the bot shoots from the ground at
        // 0.15 of its range.
        Game.Player.transform.position = new Vector3(p.x, Terrain.activeTerrain.SampleHeight(p) + 1f, p.z);
        bot.transform.position = new Vector3(near.x, Terrain.activeTerrain.SampleHeight(near) + 1f, near.z);
        Game.Run(shell, "frames 5");
        bool east = false, north = false;
        // In 240 single frames the bot must step at least once each in +x and in +z; the 0.001
        // margin keeps float noise from counting as a move.
        for (int i = 0; i < 240; i++)
        {
            Vector3 from = bot.transform.position;
            Game.Run(shell, "frames 1");
            east |= bot.transform.position.x > from.x + 0.001f;
            north |= bot.transform.position.z > from.z + 0.001f;
        }
        Assert.True(bot.currentWeapon.shooting);
        Assert.True(east && north);
    }

    [Fact]
    public void ADescendingBotGlidesToItsTownAndWearsANameTagFacingThePlayer()
    {
        Shell shell = Game.World();
        // Calm disables only the bots that already exist, so the bot spawned next keeps its
        // controller running.
        Game.Calm();
        Vector3 town = Game.Object("South-West Town").transform.position;
        // The bot starts 60 units east of the town and 200 up, so still descending.
        Bot bot = Object.Instantiate(Game.Manager.bot, town + new Vector3(60f, 200f, 0f), Quaternion.identity).GetComponent<Bot>();
        Game.Run(shell, "wait 3");
        // Ending under town.x + 50 means it drifted at least 10 units back toward the town in 3
        // seconds.
        Assert.True(bot.transform.position.x < town.x + 50f);
        // The controller is switched off so the bot holds still while the name tag is checked.
        bot.GetComponent<BotController>().enabled = false;

        CanvasGroup tag = bot.nameTag.GetComponent<CanvasGroup>();
        Assert.True(tag.alpha < 0.1f);
        Transform player = Game.Player.transform;
        player.position = bot.transform.position + new Vector3(5f, 0f, 0f);
        Game.Run(shell, "wait 1");
        Assert.True(tag.alpha > 0.9f);
        // A dot product above 0.99 keeps the tag's forward within about 8 degrees of the direction
        // to the player.
        Assert.True(Vector3.Dot(bot.nameTag.transform.forward, (player.position - bot.nameTag.transform.position).normalized) > 0.99f);
    }

    [Fact]
    public void ABotThatCantReachAnItemTakesItOnceAfterSixSeconds()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Bot bot = Host.Find<Bot>();
        // A spot 20 units ahead of the player on the terrain; the bot stands 1 unit above it and
        // is marked landed by hand.
        Vector3 at = Game.Player.transform.position + new Vector3(0f, 0f, 20f);
        at.y = Terrain.activeTerrain.SampleHeight(at);
        bot.transform.position = at + Vector3.up;
        bot.GetComponent<Parachute>().landed = true;
        // The medkit copy is placed 5 units above the ground and 1 unit to the side of the bot's
        // spot.
        GameObject medkit = Object.Instantiate(System.Array.Find(bot.items, i => i.itemName == "Medkit").gameObject, at + new Vector3(1f, 5f, 0f), Quaternion.identity);
        int items = GameObject.FindGameObjectsWithTag("Item").Length;
        bot.GetComponent<BotController>().enabled = true;
        Game.Run(shell, "wait 6.5");
        Assert.True(medkit == null);
        // The item count must drop by exactly one, so the medkit was taken once and nothing else
        // was picked up with it.
        Assert.Equal(items - 1, GameObject.FindGameObjectsWithTag("Item").Length);
    }

    [Fact]
    public void AStuckBotTurnsAway()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Bot bot = Game.Duel();
        BotController brain = bot.GetComponent<BotController>();
        Transform wall = Game.Object("Wall").transform;
        // The bot stands 0.8 units on the wall's -z side facing +z, straight into it.
        bot.transform.position = wall.position + new Vector3(0f, 1f, -0.8f);
        bot.transform.rotation = Quaternion.identity;
        Game.Run(shell, "frames 3");
        Assert.True(brain.IsStuck());
        Game.Run(shell, "wait 1");
        // After a second the bot must have turned more than 5 degrees from its starting facing and
        // no longer count as stuck.
        Assert.True(Quaternion.Angle(bot.transform.rotation, Quaternion.identity) > 5f);
        Assert.False(brain.IsStuck());
    }

    [Fact]
    public void ADeadBotLeavesABodyAndDropsItsWeaponAndGear()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Bot bot = Host.Find<Bot>();
        bot.GetComponent<BotController>().weaponsManager.AddWeapon("Ump-45", 25, 50);
        // Gear 2 is the piece that drops as Helmet(Clone), checked below.
        bot.EquipGear(2);
        bot.GetComponent<BotController>().enabled = true;
        Game.Run(shell, "frames 2");
        Vector3 at = bot.transform.position;
        bot.Damage(100, "Spine", Vector3.forward, 10);
        bot.Damage(2, "Gas", Vector3.zero, 0);
        Game.Run(shell, "frames 2");
        Assert.True(bot == null);
        // The alive count falls from 20 to 19 with this one death.
        Assert.Contains("Players Alive: \"19\"", Game.Run(shell, "show"));
        // The weapon and the helmet must each drop exactly once within 1.5 units of where the bot
        // died.
        Assert.Single(GameObject.FindGameObjectsWithTag("Item"), i => i.name == "Ump-45(Clone)" && Vector3.Distance(i.transform.position, at) < 1.5f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Item"), i => i.name == "Helmet(Clone)" && Vector3.Distance(i.transform.position, at) < 1.5f);
        Assert.Single(Host.Objects(), o => o.name == "Dead Body(Clone)");
        Game.Run(shell, "wait 10");
        Assert.Null(Game.Object("Dead Body(Clone)"));
    }

    [Fact]
    public void BotsHitBotsByBodyPartAndArmour()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Bot[] bots = new System.Collections.Generic.List<Bot>(Host.Active<Bot>()).ToArray();
        Bot shooter = bots[0], target = bots[1];
        shooter.GetComponent<BotController>().weaponsManager.AddWeapon("Ak-47", 30, 60);
        Game.Run(shell, "frames 2");
        BotWeapon weapon = shooter.GetComponent<BotController>().weaponsManager.currentWeapon.GetComponent<BotWeapon>();
        // Semi-automatic, so the single frame with shooting on counts as one shot and each case
        // checks one exact hit.
        weapon.type = BotWeapon.weaponType.semiAutomatic;
        (string bone, int gear, int damage)[] cases =
        {
            ("Head", -1, 50), ("Head", 2, 30), ("Head", 3, 25), ("Spine", -1, 25), ("Spine", 0, 20), ("Spine", 1, 12)
        };
        foreach ((string bone, int gear, int damage) in cases)
        {
            // Shooter, target health and gear are reset in every case so each case sees one hit on
            // a fresh target.
            shooter.transform.position = new Vector3(0f, 80f, 0f);
            shooter.transform.rotation = Quaternion.identity;
            // The target is set 1.5 units ahead of the weapon, lowered 0.85 for head cases and 0.1
            // for spine cases, and the bullet spawn is then aimed straight at the named bone.
            target.transform.position = weapon.transform.position + new Vector3(0f, bone == "Head" ? -0.85f : -0.1f, 1.5f);
            target.health = 100;
            Game.Dress(target, gear);
            weapon.bulletSpawn.rotation = Quaternion.LookRotation(target.SearchHierarchyForBone(target.transform, bone).position - weapon.transform.position);
            weapon.shooting = true;
            Game.Run(shell, "frames 1");
            weapon.shooting = false;
            Game.Run(shell, "wait 0.5");
            Assert.Equal(100 - damage, target.health);
        }
    }

    [Fact]
    public void BotWeaponSlotsFillSwapAndDrop()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        BotWeaponManager weapons = Host.Find<BotWeaponManager>();
        weapons.AddWeapon("Ak-47", 30, 60);
        weapons.AddWeapon("Ak-47", 30, 60);
        Assert.Null(weapons.secondaryWeapon);
        // The reserve argument adds up: 60 from the first Ak-47 and 60 from the second give 120,
        // and the same weapon never takes the second slot.
        Assert.Equal(120, weapons.primaryWeapon.GetComponent<BotWeapon>().totalBullets);
        weapons.AddWeapon("M-16", 30, 60);
        Assert.Equal("Ak-47", weapons.primaryWeapon.name);
        Assert.Equal("M-16", weapons.currentWeapon.name);
        weapons.AddWeapon("M-16", 0, 40);
        // 60 from the first M-16 plus 40 from the second give 100; the magazine argument does not
        // count toward totalBullets.
        Assert.Equal(100, weapons.secondaryWeapon.GetComponent<BotWeapon>().totalBullets);
        weapons.AddWeapon("Ump-45", 25, 50);
        Assert.Equal("Ump-45", weapons.secondaryWeapon.name);
        // The Ump-45 replaces the M-16 in the secondary slot, and the M-16 is dropped as an item
        // still carrying its 100 bullets.
        Assert.Contains(GameObject.FindGameObjectsWithTag("Item"), i => i.name == "M-16(Clone)" && i.GetComponent<WeaponItem>().totalBullets == 100);
        weapons.SwitchWeapons();
        Assert.Equal(weapons.primaryWeapon, weapons.currentWeapon);
        Assert.False(weapons.secondaryWeapon.activeSelf);

        // Switched away between shots, a weapon fires again when it comes back.
        BotWeapon ak = weapons.currentWeapon.GetComponent<BotWeapon>(), ump = weapons.secondaryWeapon.GetComponent<BotWeapon>();
        Game.Run(shell, "frames 1");
        ak.currentRate = 1f;
        ak.shooting = true;
        Game.Run(shell, "frames 1");
        ak.shooting = false;
        weapons.SwitchWeapons();
        weapons.SwitchWeapons();
        ak.shooting = true;
        Game.Run(shell, "frames 1");
        // Two shots, one before and one after the double switch, leave 28 of the 30 rounds.
        Assert.Equal(28, ak.currentMagazine);

        // Dropped in the middle of a reload and picked up again, a weapon reloads.
        ak.shooting = false;
        weapons.SwitchWeapons();
        Game.Run(shell, "frames 1");
        ump.currentMagazine = 0;
        Game.Run(shell, "frames 1");
        Assert.True(ump.reloading);
        // The M-16 is added and the Ump-45 added back with 0 rounds, so the Ump-45 leaves and
        // returns in the middle of its reload.
        weapons.AddWeapon("M-16", 30, 60);
        weapons.AddWeapon("Ump-45", 0, 50);
        // The 0.2 seconds over reloadTime give time for the last frame step before the full
        // magazine is checked.
        Game.Run(shell, "wait " + (ump.reloadTime + 0.2f));
        Assert.Equal(ump.magazineSize, ump.currentMagazine);
    }

    [Fact]
    public void SearchHierarchyForBoneFindsABoneByName()
    {
        Game.World();
        Bot bot = Host.Find<Bot>();
        Assert.Equal("Head", bot.SearchHierarchyForBone(bot.transform, "Head").name);
        // Searching for the bot's own name returns the root, so the search checks the starting
        // transform itself, not just its children.
        Assert.Equal(bot.transform, bot.SearchHierarchyForBone(bot.transform, bot.name));
        Assert.Null(bot.SearchHierarchyForBone(bot.transform, "Tail"));
    }

    [Fact]
    public void ClampAngleClampsAroundZero()
    {
        // 350 is read as -10, inside -30..30; 100 is clamped to 30; 330 as a minimum acts as -30,
        // so -400, read as -40, clamps to -30; 740 wraps twice to 20.
        Assert.Equal(-10f, ClampAngle.Clamp(350f, -30f, 30f));
        Assert.Equal(30f, ClampAngle.Clamp(100f, -30f, 30f));
        Assert.Equal(-30f, ClampAngle.Clamp(-400f, 330f, 30f));
        Assert.Equal(20f, ClampAngle.Clamp(740f, -30f, 30f));
    }
}
