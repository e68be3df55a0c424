/*
 * Drives the player's movement and view with simulated touches: the left touch acts as a movement
 * stick, and a touch on the right turns the view. Speed measures only horizontal distance over a
 * wait, so jumping or falling does not count. Game.Land settles the player before the touches
 * begin, and each test then reads positions, rotations and ControlManager flags.
 */
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// The speed is the horizontal distance divided by the time. For example, 4 units in x and 3 in
    /// z over 1 second give a speed of 5.
    /// </summary>
    private static float Speed(Shell shell, float seconds)
    {
        Vector3 start = Game.Player.transform.position;
        Game.Run(shell, "wait " + seconds);
        Vector3 moved = Game.Player.transform.position - start;
        return new Vector2(moved.x, moved.z).magnitude / seconds;
    }

    [Fact]
    public void TheLeftStickWalksRunsCrouchesAndJumps()
    {
        Shell shell = Game.World();
        Game.Land(shell);
        ControlManager control = Game.Manager.GetComponent<ControlManager>();
        Movement movement = Game.Player.GetComponent<Movement>();

        // A small, mostly sideways drag gives walking speed within 10 percent, and the stick stays
        // fully visible while it is held.
        Game.Run(shell, "touch 0 began 300 300", "touch 0 moved 4 1", "frames 2");
        Assert.InRange(Speed(shell, 1f), movement.walkSpeed * 0.9f, movement.walkSpeed * 1.1f);
        Assert.False(control.runPressed);
        Assert.Equal(1f, Game.Manager.GetComponent<ControlManager>().joystick.GetComponent<CanvasGroup>().alpha, 1);

        // A new touch recentres the stick's knob. Dragging 4 straight up then sets runPressed and
        // produces running speed.
        Game.Run(shell, "touch 0 ended", "frames 1", "touch 0 began 300 300", "frames 2");
        Assert.Equal(Vector3.zero, control.joystick.GetChild(0).localPosition);
        Game.Run(shell, "touch 0 moved 0 4", "frames 3");
        Assert.True(control.runPressed);
        Assert.InRange(Speed(shell, 1f), movement.runSpeed * 0.9f, movement.runSpeed * 1.1f);

        // Crouch toggles. The first call lowers the controller below 1.1 in height and slows the
        // player to crouch speed; the second call stands the player back up.
        Game.Run(shell, "touch 0 ended", "frames 1", "touch 0 began 300 300", "touch 0 moved 4 1", "call ControlManager.Crouch", "frames 30");
        Assert.InRange(Speed(shell, 1f), movement.crouchSpeed * 0.9f, movement.crouchSpeed * 1.1f);
        Assert.True(Game.Player.GetComponent<CharacterController>().height < 1.1f);
        Game.Run(shell, "call ControlManager.Crouch", "touch 0 ended", "frames 30");

        float ground = Game.Player.transform.position.y;
        // The jump is held for two frames. Ten frames later the player is over half a unit higher,
        // and within a second is grounded again.
        Game.Run(shell, "call ControlManager.JumpPress", "frames 2", "call ControlManager.JumpRelease", "frames 10");
        Assert.True(Game.Player.transform.position.y > ground + 0.5f);
        Game.Run(shell, "wait 1");
        Assert.True(Game.Player.GetComponent<CharacterController>().isGrounded);
    }

    [Fact]
    public void ThePlayerStaysInsideTheMap()
    {
        Shell shell = Game.World();
        Game.Land(shell);
        Transform player = Game.Player.transform;
        // The player starts at x 470 on the terrain surface and pushes toward +x for four seconds.
        // The player must reach at least 479 and stop within 0.2 of the movement limit.
        player.position = new Vector3(470f, Terrain.activeTerrain.SampleHeight(new Vector3(470f, 0f, 0f)) + 1f, 0f);
        Game.Run(shell, "touch 0 began 300 300", "touch 0 moved 4 0", "wait 4");
        Assert.InRange(player.position.x, 479f, Game.Player.GetComponent<Movement>().limit.x + 0.2f);
    }

    [Fact]
    public void TheRightSideTurnsTheViewAndSwaysTheWeapons()
    {
        Shell shell = Game.World();
        Game.Land(shell);
        Look look = Game.Player.GetComponent<Look>();
        // A drag of 10 right and 4 down over 30 frames turns the body 20 to 35 degrees and pitches
        // the camera. The weapons sway off their rest rotation and return to it within two seconds
        // of release.
        Game.Run(shell, "touch 1 began 1400 500", "touch 1 moved 10 -4", "frames 30");
        Assert.InRange(Game.Player.transform.rotation.eulerAngles.y, 20f, 35f);
        Assert.True(look.playerCamera.localRotation.eulerAngles.x > 5f);
        Assert.True(Quaternion.Angle(look.playerWeapons.localRotation, Quaternion.identity) > 0.1f);
        Game.Run(shell, "touch 1 ended", "wait 2");
        Assert.True(Quaternion.Angle(look.playerWeapons.localRotation, Quaternion.identity) < 0.1f);
    }

    [Fact]
    public void AimingMovesTheReticlesAndRecoilSettles()
    {
        Shell shell = Game.World();
        Game.Land(shell);
        Look look = Game.Player.GetComponent<Look>();
        WeaponsManager weapons = Game.Player.playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>();
        weapons.AddWeapon("Ak-47", 30, 60);
        // With the Acog on and aiming, a 20-pixel drag becomes the reticle's input and moves its
        // decal texture offset negative.
        Game.Run(shell, "frames 1", "call GameManager.EquipAcogSight", "call ControlManager.Aim", "frames 1");
        Reticle reticle = Game.Player.currentWeapon.acogSight.GetComponent<Reticle>();
        Game.Run(shell, "touch 1 began 1400 500", "touch 1 moved 20 0", "frames 20");
        Assert.Equal(20f, reticle.input.x);
        Assert.True(reticle.reticleMaterial.GetTextureOffset("_DecalTex").x < -0.001f);

        Game.Run(shell, "touch 1 ended", "frames 1");
        float pitch = look.finalRotation.x;
        // A 5-unit kick lowers finalRotation.x by more than 2 within two frames. It then settles
        // back to currentRotation within three seconds.
        look.Recoil(5f, 0);
        Game.Run(shell, "frames 2");
        Assert.True(look.finalRotation.x < pitch - 2f);
        Game.Run(shell, "wait 3");
        Assert.Equal(look.currentRotation.x, look.finalRotation.x, 2);
    }
}
