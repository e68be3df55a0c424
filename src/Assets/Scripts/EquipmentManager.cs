/*
 * Mirrors the local player's armour into four HUD icons every frame. gear.x sets the chest icons
 * and gear.y the helmet icons: 0 hides both, 1 shows the regular icon, and 2 shows the heavy one.
 * Any other value leaves the icons as they were.
 */
using UnityEngine;

public class EquipmentManager : MonoBehaviour {

    public GameObject chestplateIcon;
    public GameObject heavyChestplateIcon;
    public GameObject helmetIcon;
    public GameObject heavyHelmetIcon;

    private GameManager manager;
    private Player player;

    void Start() {
        manager = GetComponent<GameManager>();
    }

    void Update() {
        // The player is fetched again each frame so the icons follow a new local player. If
        // localPlayer turns null, the last player is still shown.
        if (manager.localPlayer != null) {
            player = manager.localPlayer.GetComponent<Player>();
        }

        if (player != null) {
            // Chestplate
            if (player.gear.x == 0) {
                chestplateIcon.SetActive(false);
                heavyChestplateIcon.SetActive(false);
            } else if (player.gear.x == 1) {
                chestplateIcon.SetActive(true);
                heavyChestplateIcon.SetActive(false);
            } else if (player.gear.x == 2) {
                chestplateIcon.SetActive(false);
                heavyChestplateIcon.SetActive(true);
            }
            // Helmet
            if (player.gear.y == 0) {
                helmetIcon.SetActive(false);
                heavyHelmetIcon.SetActive(false);
            } else if (player.gear.y == 1) {
                helmetIcon.SetActive(true);
                heavyHelmetIcon.SetActive(false);
            } else if (player.gear.y == 2) {
                helmetIcon.SetActive(false);
                heavyHelmetIcon.SetActive(true);
            }
        }
    }
}
