/*
 * Holds input state set by on-screen button callbacks, which other scripts read; for example,
 * Footsteps reads runPressed and crouching. Update copies the pause flag from GameManager, finds
 * the local Player once it exists, shows the crosshair only when not aiming, and cancels aiming
 * during a weapon reload. Some press handlers refuse depending on other flags, so the order of
 * presses matters. Methods that use `manager` require a GameManager on this same object.
 */
using UnityEngine;

public class ControlManager : MonoBehaviour {

    public bool actionPressed;
    public bool runPressed;
    public bool jumpPressed;
    public bool crouching;
    public bool aiming;
    public bool paused;

    public RectTransform joystick;
    public Vector2 input;

    private GameManager manager;
    private Player player;

    void Start() {
        if (GetComponent<GameManager>() != null) {
            manager = GetComponent<GameManager>();
        }
    }

    void Update() {
        // The local player may spawn after this script starts, so the lookup repeats every frame
        // until it succeeds.
        if (manager != null && player == null && manager.localPlayer != null) {
            player = manager.localPlayer.GetComponent<Player>();
        }

        if (manager != null) {
            paused = manager.paused;
        }

        if (GetComponent<GameManager>() != null) {
            if (aiming) {
                manager.HideCrosshair();
            } else {
                manager.ShowCrosshair();
            }
        }
        // Reloading forces aiming off every frame for as long as it lasts.
        if (player != null && player.currentWeapon != null && player.currentWeapon.GetComponent<Weapon>().reloading) {
            aiming = false;
        }
    }

    /// <summary>
    /// Clears the press flags and aiming; crouching and paused are kept.
    /// </summary>
    public void Reset() {
        actionPressed = false;
        runPressed = false;
        jumpPressed = false;
        aiming = false;
    }

    public void ActionPress() {
        // A press is refused while running or while the HUD is being customized.
        if (!runPressed && !manager.hudCustomization) {
            actionPressed = true;
        }
    }

    public void ActionRelease() {
        actionPressed = false;
    }

    public void RunPress() {
        // Running cannot start while aiming, firing or crouching, and starting to aim clears
        // running.
        if (!aiming && !actionPressed && !crouching) {
            runPressed = true;
        }
    }

    public void RunRelease() {
        runPressed = false;
    }

    public void JumpPress() {
        if (!manager.hudCustomization) {
            jumpPressed = true;
        }
    }

    public void JumpRelease() {
        jumpPressed = false;
    }

    public void Aim() {
        if (manager.localPlayer.GetComponent<Player>().currentWeapon != null) {
            if (aiming) {
                aiming = false;
            } else {
                aiming = true;
                if (runPressed) {
                    runPressed = false;
                }
            }
        }
    }

    public void Crouch() {
        if (crouching) {
            crouching = false;
        } else {
            crouching = true;
        }
    }

    public void Reload() {
        // Reloads only when the magazine is below capacity, reserve ammo is above zero, and the
        // weapon is neither reloading nor shooting. The coroutine runs on the Weapon component, so
        // it belongs to that weapon's object.
        if (player.currentWeapon != null && player.currentWeapon.GetComponent<Weapon>().currentMagazine < player.currentWeapon.GetComponent<Weapon>().magazineSize && player.currentWeapon.GetComponent<Weapon>().totalBullets > 0 && !player.currentWeapon.GetComponent<Weapon>().reloading && !player.currentWeapon.GetComponent<Weapon>().shooting) {
            player.currentWeapon.GetComponent<Weapon>().StartCoroutine("Reload");
        }
    }

    public void Pickup() {
        player.playerCamera.GetComponent<Pickup>().PickupItem();
    }

    public void SwitchWeapons() {
        // The camera's first child must hold the WeaponsManager.
        player.playerCamera.transform.GetChild(0).GetComponent<WeaponsManager>().SwitchWeapons();
    }

    public void Medkit() {
        if (player.medkitCount > 0) {
            // Uses a medkit worth 20 only while the player has at least one.
            player.Medkit(20);
        }
    }
}
