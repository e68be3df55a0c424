/*
 * Exercises weapons end to end in the World scene: pickups into the two slots, firing and hits on
 * bots, bullet holes, shotgun pellets, damage by body part and armour, reloads, aiming,
 * attachments and medkits. Weapons reaches the WeaponsManager under the player camera. Arm adds a
 * weapon and, once it is current, gives it 60 spare bullets, and Target places a bot in front of
 * the player at full health. Count tallies scene objects by exact name, so spawned effects are
 * counted by their "(Clone)" names. The tests act through ControlManager and GameManager calls and
 * check objects and the screen dump.
 */
using UnityEngine;
using Xunit;

public class WeaponTests
{
    /// <summary>
    /// The manager is looked up on every use rather than cached, so it always follows the camera's
    /// current first child.
    /// </summary>
    private static WeaponsManager Weapons
    {
        get { return Game.Player.playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>(); }
    }

    [Fact]
    public void PickingUpFillsTheSlotsGearMedkitsAndAttachments()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        GameManager manager = Game.Manager;
        // Drop places an item within reach, and the pickup prompt shows its label before Pickup is
        // called.
        Game.Drop(shell, "Ak-47");
        Assert.True(manager.pickUp.activeSelf);
        Assert.Equal("Ak-47", manager.pickUpText.text);
        Game.Run(shell, "call ControlManager.Pickup", "frames 2");
        Assert.Equal("Ak-47", Weapons.primaryWeapon.name);
        Assert.Contains("Weapon Ammo: \"30/60\"", Game.Run(shell, "show"));
        // A second Ak-47 does not go to the secondary slot. Its bullets are added to the primary's
        // spare count, which reaches 120.
        Game.Drop(shell, "Ak-47");
        Game.Run(shell, "call ControlManager.Pickup", "frames 1");
        Assert.Null(Weapons.secondaryWeapon);
        Assert.Equal(120, Weapons.primaryWeapon.GetComponent<Weapon>().totalBullets);

        // The M-16 fills the empty secondary slot and becomes the current weapon.
        Game.Drop(shell, "M-16");
        Assert.Equal("Mr-16", manager.pickUpText.text);
        Game.Run(shell, "call ControlManager.Pickup", "frames 2");
        Assert.Equal("M-16", Weapons.secondaryWeapon.name);
        Assert.Equal(Weapons.secondaryWeapon, Weapons.currentWeapon);
        Assert.Contains("Weapon Name: \"Mr-16\"", Game.Run(shell, "show"));
        Game.Drop(shell, "M-16");
        Game.Run(shell, "call ControlManager.Pickup", "frames 1");
        Assert.Equal(120, Weapons.secondaryWeapon.GetComponent<Weapon>().totalBullets);

        // With both slots full, the Ump-45 replaces the secondary. The M-16 stays in the scene as
        // an Item that keeps its 120 bullets.
        Game.Drop(shell, "Ump-45");
        Assert.Equal("Pmu-45", manager.pickUpText.text);
        Game.Run(shell, "call ControlManager.Pickup", "frames 1");
        Assert.Equal("Ump-45", Weapons.secondaryWeapon.name);
        Assert.Equal("Ak-47", Weapons.primaryWeapon.name);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Item"), i => i.name == "M-16(Clone)" && i.GetComponent<WeaponItem>().totalBullets == 120);

        // The Chestplate sets vest level 1 and the Heavy Helmet sets helmet level 2, the two
        // medkits stack, and the Acog makes only that sight available in the attachments menu.
        foreach (string gear in new[] { "Chestplate", "Heavy Helmet", "Medkit", "Medkit", "Acog" })
        {
            Game.Drop(shell, gear);
            Game.Run(shell, "call ControlManager.Pickup", "frames 1");
        }
        Assert.Equal(new Vector2(1f, 2f), Game.Player.gear);
        Assert.Equal(2, Game.Player.medkitCount);
        string screen = Game.Run(shell, "call GameManager.ShowEquipment", "frames 1", "show");
        Assert.Contains("Chestplate Icon", screen);
        Assert.Contains("Heavy Helmet Icon", screen);
        // The two leading spaces require a dump line whose name starts with "Helmet", so the
        // "Heavy Helmet Icon" line cannot satisfy this check.
        Assert.DoesNotContain("  Helmet Icon", screen);
        Game.Run(shell, "call GameManager.HideEquipment", "call GameManager.ShowAttachmentsMenu");
        Assert.True(Game.Object("Acog").activeSelf);
        Assert.False(Game.Object("Scope").activeSelf);
    }

    /// <summary>
    /// The spare count is set to 60 only after two frames, once the weapon is current, whatever
    /// counts AddWeapon was given.
    /// </summary>
    private static Weapon Arm(Shell shell, string name)
    {
        Weapons.AddWeapon(name, 0, 0);
        Game.Run(shell, "frames 2");
        Weapon weapon = Game.Player.currentWeapon;
        weapon.totalBullets = 60;
        return weapon;
    }

    // A calm bot standing ahead of the player, the player's shots level with its head or spine.
    private static Bot Target(string bone, float distance)
    {
        Bot bot = Host.Find<Bot>();
        Vector3 p = Game.Player.transform.position;
        // The bot sits 0.15 to the side, 0.3 below the player's position for a head target and
        // 0.45 above it otherwise, so a level shot meets that bone at the given distance.
        bot.transform.position = new Vector3(p.x + 0.15f, p.y + (bone == "Head" ? -0.3f : 0.45f), p.z + distance);
        bot.health = 100;
        return bot;
    }

    /// <summary>
    /// Counts objects whose name matches exactly. For example, three "Blood(Clone)" objects give 3.
    /// </summary>
    private static int Count(string name)
    {
        int count = 0;
        foreach (GameObject go in Host.Objects())
        {
            count += go.name == name ? 1 : 0;
        }
        return count;
    }

    [Fact]
    public void FiringHitsABotUntilItIsKilled()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Weapon weapon = Arm(shell, "Ak-47");
        Bot bot = Target("Spine", 5f);
        // One frame of fire uses one round, a spine hit takes 25 health, and one tracer and one
        // blood effect spawn.
        Game.Run(shell, "call ControlManager.ActionPress", "frames 1");
        Assert.Equal(29, weapon.currentMagazine);
        Assert.Equal(75, bot.health);
        Assert.Equal(1, Count("Bullet Tracer(Clone)"));
        Assert.Equal(1, Count("Blood(Clone)"));
        Game.Run(shell, "wait 0.3");
        Assert.True(Game.Manager.hitMarker.activeSelf);
        // Another 0.3 seconds of fire kills the bot. Unity's == then reports the destroyed object
        // as null, while its managed fields, such as username, can still be read below.
        Game.Run(shell, "wait 0.3", "call ControlManager.ActionRelease");

        Assert.True(bot == null);
        Assert.Equal(1, Game.Manager.playersKilled);
        Assert.Equal(1, ZPlayerPrefs.GetInt("Players Killed"));
        Assert.Contains("Kill Feed: \"KILLED " + bot.username + "\"", Game.Run(shell, "show"));
        Assert.Contains("Weapon Ammo: \"" + weapon.currentMagazine + "/60\"", Game.Run(shell, "show"));

        // A second kill keeps its feed up its own five seconds.
        Game.Run(shell, "wait 3");
        Bot second = Target("Spine", 5f);
        // The second kill's feed is checked three seconds after it, when the first kill's feed
        // would already have timed out.
        Game.Run(shell, "call ControlManager.ActionPress", "wait 0.6", "call ControlManager.ActionRelease", "wait 3");
        Assert.Contains("Kill Feed: \"KILLED " + second.username + "\"", Game.Run(shell, "show"));
    }

    [Fact]
    public void MissesLeaveHolesByTheSurface()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Arm(shell, "Ak-47");
        Look look = Game.Player.GetComponent<Look>();
        Transform wall = Game.Object("Wall").transform, container = Game.Object("Container").transform;
        (Vector3 at, float turn, float pitch, string hole)[] cases =
        {
            (wall.position + new Vector3(0f, 1f, -3f), 0f, 0f, "Concrete Bullet Hole(Clone)"),
            (container.position + new Vector3(0f, 1f, 4f), 180f, 0f, "Metal Bullet Hole(Clone)"),
            (wall.position + new Vector3(0f, 1f, -3f), 0f, 60f, "Dirt Bullet Hole(Clone)")
        };
        foreach ((Vector3 at, float turn, float pitch, string hole) in cases)
        {
            Game.Player.transform.position = at;
            look.currentRotation = new Vector2(pitch, turn);
            // One second passes before each single-frame shot so every case fires on its own and
            // leaves exactly one hole.
            Game.Run(shell, "wait 1", "call ControlManager.ActionPress", "frames 1", "call ControlManager.ActionRelease");
            Assert.Equal(1, Count(hole));
        }
        // The dirt hole, the last one made, is gone after 5.1 seconds.
        Game.Run(shell, "wait 5.1");
        Assert.Equal(0, Count("Dirt Bullet Hole(Clone)"));
    }

    [Fact]
    public void AShotgunShotIsEightPelletsForOneBullet()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        // This weapon is typed as a shotgun. One trigger pull uses one round but spawns eight
        // tracers.
        Weapon weapon = Arm(shell, "Sniper Rifle");
        Assert.Equal(Weapon.weaponType.shotgun, weapon.type);
        Game.Run(shell, "call ControlManager.ActionPress", "frames 1");
        Vector2 kick = Game.Player.GetComponent<Look>().recoilRotation;
        // The upward kick, shown as negative x, is between 80 and 100 percent of recoil.y, and the
        // sideways kick lies within plus or minus recoil.x.
        Assert.InRange(-kick.x, weapon.recoil.y * 0.8f, weapon.recoil.y);
        Assert.InRange(kick.y, -weapon.recoil.x, weapon.recoil.x);
        Game.Run(shell, "call ControlManager.ActionRelease", "frames 1");
        Assert.Equal(weapon.magazineSize - 1, weapon.currentMagazine);
        Assert.Equal(8, Count("Bullet Tracer(Clone)"));

        // The M1911 fires once per press however long it is held. A one-second hold, then a tap,
        // then a half-second hold leave 4 of its 7 rounds.
        Weapon pistol = Arm(shell, "M1911");
        pistol.currentMagazine = 7;
        Game.Run(shell, "call ControlManager.ActionPress", "wait 1", "call ControlManager.ActionRelease", "frames 1");
        Assert.Equal(6, pistol.currentMagazine);
        Game.Run(shell, "call ControlManager.ActionPress", "frames 1", "call ControlManager.ActionRelease", "frames 1");
        Game.Run(shell, "call ControlManager.ActionPress", "wait 0.5", "call ControlManager.ActionRelease");
        Assert.Equal(4, pistol.currentMagazine);

        // Switched away before its next shot was ready, the rifle fires again when it comes back.
        Game.Run(shell, "frames 1", "call ControlManager.SwitchWeapons", "frames 2", "call ControlManager.ActionPress", "frames 1", "call ControlManager.ActionRelease");
        Assert.Equal(weapon.magazineSize - 2, weapon.currentMagazine);
    }

    [Fact]
    public void DamageFollowsTheBodyPartAndTheArmour()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Weapon weapon = Arm(shell, "Ak-47");
        (string bone, int gear, int damage)[] cases =
        {
            ("Head", -1, 50), ("Head", 2, 30), ("Head", 3, 25), ("Spine", -1, 25), ("Spine", 0, 20), ("Spine", 1, 12)
        };
        foreach ((string bone, int gear, int damage) in cases)
        {
            Bot bot = Target(bone, 3f);
            Game.Dress(bot, gear);
            int headshots = ZPlayerPrefs.GetInt("Headshots");
            // Each shot is followed by a one-second wait. A headshot raises the stored Headshots
            // count by one and plays its own hit sound.
            Game.Run(shell, "call ControlManager.ActionPress", "frames 1", "call ControlManager.ActionRelease", "wait 1");
            Assert.Equal(100 - damage, bot.health);
            Assert.Equal(headshots + (bone == "Head" ? 1 : 0), ZPlayerPrefs.GetInt("Headshots"));
            Assert.Equal(bone == "Head" ? "Hit Player Headshot" : "Hit Player", Game.Manager.GetComponent<AudioSource>().clip.name);
        }
    }

    [Fact]
    public void ReloadAimSwitchAndAttachments()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        // Calling Reload and SwitchWeapons with no weapon held must not log an exception.
        Assert.DoesNotContain("Exception", Game.Run(shell, "call ControlManager.Reload", "call ControlManager.SwitchWeapons"));
        Weapon ak = Arm(shell, "Ak-47");
        Assert.DoesNotContain("Exception", Game.Run(shell, "call ControlManager.SwitchWeapons"));
        // Holding fire for 0.4 seconds fires 3 to 6 rounds. The reload then refills the magazine
        // to 30 from the spare bullets, so the spare count falls by the rounds fired.
        Game.Run(shell, "call ControlManager.ActionPress", "wait 0.4", "call ControlManager.ActionRelease", "frames 1");
        int fired = 30 - ak.currentMagazine;
        Assert.InRange(fired, 3, 6);
        Game.Run(shell, "call ControlManager.Reload", "frames 1");
        Assert.True(ak.reloading);
        Game.Run(shell, "wait " + (ak.reloadTime + 0.1f));
        Assert.Equal(30, ak.currentMagazine);
        Assert.Equal(60 - fired, ak.totalBullets);

        // An empty magazine starts a reload within one frame without any call.
        ak.currentMagazine = 0;
        Game.Run(shell, "frames 1");
        Assert.True(ak.reloading);
        Game.Run(shell, "wait " + (ak.reloadTime + 0.1f));
        Assert.Equal(30, ak.currentMagazine);

        Look look = Game.Player.GetComponent<Look>();
        Camera view = Game.Player.weaponCamera;
        float fov = view.fieldOfView, sensitivity = look.sensitivity;
        // Aiming narrows the weapon camera's view by aimFovFactor, divides look sensitivity by
        // sensitivityFactor and hides the crosshair. Reloading cancels aiming, and the crosshair
        // returns once the reload finishes.
        Game.Run(shell, "call ControlManager.Aim", "wait 1");
        Assert.Equal(fov - ak.aimFovFactor, view.fieldOfView, 1);
        Assert.Equal(sensitivity / ak.sensitivityFactor, look.sensitivity, 3);
        Assert.False(Game.Manager.crosshair.activeSelf);
        ak.currentMagazine = 10;
        Game.Run(shell, "call ControlManager.Reload", "frames 2");
        Assert.False(Game.Manager.GetComponent<ControlManager>().aiming);
        Game.Run(shell, "wait " + (ak.reloadTime + 0.1f));
        Assert.True(Game.Manager.crosshair.activeSelf);

        Weapons.AddWeapon("M1911", 7, 21);
        // The added M1911 fills the secondary slot. SwitchWeapons then returns to the Ak-47 and
        // hides the pistol.
        Game.Run(shell, "frames 2", "call ControlManager.SwitchWeapons", "frames 1");
        Assert.Equal(ak, Game.Player.currentWeapon);
        Assert.False(Weapons.secondaryWeapon.activeSelf);
        // The sights replace each other: the red dot replaces the Acog, and the scope then
        // replaces the red dot. The silencer is separate; it swaps in the silenced shot sound with
        // a range of 50.
        Game.Run(shell, "call GameManager.ShowAttachmentsMenu", "call GameManager.EquipAcogSight", "call GameManager.EquipRedDot");
        Assert.True(Game.Manager.attachmentsMenu.activeSelf);
        Assert.True(ak.redDotSight.activeSelf && !ak.acogSight.activeSelf);
        Game.Run(shell, "call GameManager.EquipScope", "call GameManager.EquipSilencer", "call GameManager.HideAttachmentsMenu");
        Assert.True(ak.scopeSight.activeSelf && !ak.redDotSight.activeSelf && ak.silencer.activeSelf);
        Game.Run(shell, "call ControlManager.ActionPress", "frames 1", "call ControlManager.ActionRelease");
        Assert.Equal(ak.silencedShotSound, ak.GetComponent<AudioSource>().clip);
        Assert.Equal(50f, ak.GetComponent<AudioSource>().maxDistance);

        // Dropped in the middle of a reload and picked up again, a weapon reloads.
        Game.Run(shell, "frames 1", "call ControlManager.Reload", "frames 1");
        Assert.True(ak.reloading);
        Weapons.AddWeapon("Ump-45", 25, 50);
        Weapons.AddWeapon("Ak-47", 0, 60);
        // The same ak object must still reach a full magazine within 0.2 seconds past its reload
        // time.
        Game.Run(shell, "wait " + (ak.reloadTime + 0.2f));
        Assert.Equal(30, ak.currentMagazine);
    }

    [Fact]
    public void ReloadTakesWhatIsLeftWhenTheSpareBulletsRunShort()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Weapon ak = Arm(shell, "Ak-47");
        // With 20 in the magazine and only 5 spare, the reload takes just those 5, giving 25 and
        // 0. After that, an empty magazine with no spare bullets never starts a reload.
        ak.currentMagazine = 20;
        ak.totalBullets = 5;
        Game.Run(shell, "call ControlManager.Reload", "wait " + (ak.reloadTime + 0.1f));
        Assert.Equal(25, ak.currentMagazine);
        Assert.Equal(0, ak.totalBullets);
        ak.currentMagazine = 0;
        Game.Run(shell, "wait 4");
        Assert.False(ak.reloading);
        Assert.Equal(0, ak.currentMagazine);
    }

    [Fact]
    public void AMedkitHealsTwentyUpToAHundred()
    {
        Shell shell = Game.World();
        Game.Ground(shell);
        Player player = Game.Player;
        // Each Medkit call adds 20 health, capped at 100, and uses one kit: 50 becomes 70 and 95
        // becomes 100. With no kits left, the call changes nothing.
        player.health = 50;
        player.medkitCount = 2;
        Game.Run(shell, "call ControlManager.Medkit");
        Assert.Equal(70, player.health);
        Assert.Equal(1, player.medkitCount);
        player.health = 95;
        Game.Run(shell, "call ControlManager.Medkit", "frames 1");
        Assert.Equal(100, player.health);
        Assert.Contains("Medkit Count: \"0\"", Game.Run(shell, "show"));
        player.health = 40;
        Game.Run(shell, "call ControlManager.Medkit");
        Assert.Equal(40, player.health);
        Assert.Equal(0, player.medkitCount);
    }
}
