/*
 * Manages a bot's primary and secondary slots over a fixed pool of weapon objects in `weapons`,
 * matched by GameObject name. The public AddWeapon picks one of four outcomes. It fills an empty
 * primary slot, or an empty secondary slot while the current gun is idle. It adds reserve ammo to
 * a weapon already held. If both slots are full, it drops the current gun as a pickup and puts the
 * new one in that slot. The private AddWeapon and EquipWeapon activate the matching weapon,
 * deactivate every other one, and copy the ammo counts in. SwitchWeapons swaps between the two
 * slots when the current gun is idle.
 */
using UnityEngine;

public class BotWeaponManager : MonoBehaviour {

    public GameObject currentWeapon;
    public GameObject primaryWeapon;
    public GameObject secondaryWeapon;

    public GameObject[] weapons;
    public Item[] weaponPickups;

    void Start() {}

    void Update() {}

    public void AddWeapon(string weaponName, int currentMagazine, int totalBullets) {
        if (primaryWeapon == null) {
            AddWeapon(weaponName, currentMagazine, totalBullets, 0);
        } else {
            // A new weapon goes into the secondary slot only when the current gun is neither
            // shooting nor reloading. Otherwise, or when currentWeapon is null, the offer is
            // silently ignored.
            if (secondaryWeapon == null && weaponName != primaryWeapon.name) {
                if (currentWeapon != null) {
                    if (!currentWeapon.GetComponent<BotWeapon>().shooting && !currentWeapon.GetComponent<BotWeapon>().reloading) {
                        AddWeapon(weaponName, currentMagazine, totalBullets, 1);
                    }
                }
            } else {
                // Reached when the secondary slot is full, or when the offered weapon matches the
                // primary by name. A duplicate only adds its reserve ammo.
                if (primaryWeapon != null && weaponName == primaryWeapon.name) {
                    primaryWeapon.GetComponent<BotWeapon>().totalBullets += totalBullets;
                } else if (secondaryWeapon != null && weaponName == secondaryWeapon.name) {
                    secondaryWeapon.GetComponent<BotWeapon>().totalBullets += totalBullets;
                } else if (currentWeapon != null && primaryWeapon != null && secondaryWeapon != null && weaponName != primaryWeapon.name && weaponName != secondaryWeapon.name) {
                    // The outgoing gun is dropped with its own magazine and reserve counts before
                    // its slot is reused.
                    DropWeapon(currentWeapon.name, currentWeapon.GetComponent<BotWeapon>().currentMagazine, currentWeapon.GetComponent<BotWeapon>().totalBullets);
                    // The new weapon replaces whichever slot is current, so picking up a third gun
                    // never changes the other slot.
                    if (currentWeapon == primaryWeapon) {
                        AddWeapon(weaponName, currentMagazine, totalBullets, 0);
                    } else if (currentWeapon == secondaryWeapon) {
                        AddWeapon(weaponName, currentMagazine, totalBullets, 1);
                    }
                }
            }
        }
    }

    public void SwitchWeapons() {
        // Expects currentWeapon to be set and the other slot to be filled. Component.name is the
        // GameObject's name, which EquipWeapon then matches against `weapons`.
        if (!currentWeapon.GetComponent<BotWeapon>().shooting && !currentWeapon.GetComponent<BotWeapon>().reloading) {
            if (currentWeapon == primaryWeapon) {
                BotWeapon secondaryWeaponScript = secondaryWeapon.GetComponent<BotWeapon>();
                EquipWeapon(secondaryWeaponScript.name, secondaryWeaponScript.currentMagazine, secondaryWeaponScript.totalBullets);
            } else if (currentWeapon == secondaryWeapon) {
                BotWeapon primaryWeaponScript = primaryWeapon.GetComponent<BotWeapon>();
                EquipWeapon(primaryWeaponScript.name, primaryWeaponScript.currentMagazine, primaryWeaponScript.totalBullets);
            }
        }
    }

    /// <summary>
    /// A type of 0 fills the primary slot, and any other value fills the secondary. If no weapon
    /// has the given name, every weapon is deactivated and no slot changes.
    /// </summary>
    private void AddWeapon(string weaponName, int currentMagazine, int totalBullets, int type) {
        foreach (GameObject weapon in weapons) {
            if (weapon.name == weaponName) {
                weapon.SetActive(true);
                weapon.GetComponent<BotWeapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<BotWeapon>().totalBullets = totalBullets;
                if (type == 0) {
                    primaryWeapon = weapon;
                    currentWeapon = primaryWeapon;
                } else {
                    secondaryWeapon = weapon;
                    currentWeapon = secondaryWeapon;
                }
            } else {
                weapon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Like AddWeapon, but only changes currentWeapon and leaves both slot references as they are.
    /// </summary>
    private void EquipWeapon(string weaponName, int currentMagazine, int totalBullets) {
        foreach (GameObject weapon in weapons) {
            if (weapon.name == weaponName) {
                weapon.SetActive(true);
                weapon.GetComponent<BotWeapon>().currentMagazine = currentMagazine;
                weapon.GetComponent<BotWeapon>().totalBullets = totalBullets;
                currentWeapon = weapon;
            } else {
                weapon.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Spawns a pickup for every entry whose itemName matches. It is placed at this object's x and
    /// z, with y set 0.9 below the root, and the spawned object must carry a WeaponItem to receive
    /// the ammo counts.
    /// </summary>
    private void DropWeapon(string weaponName, int currentMagazine, int totalBullets) {
        foreach (Item item in weaponPickups) {
            if (item.itemName == weaponName) {
                GameObject pickup = Instantiate(item.gameObject, transform.position, Quaternion.identity);
                Vector3 desiredPosition = new Vector3(transform.position.x, transform.root.position.y - 0.9f, transform.position.z);

                pickup.transform.position = desiredPosition;
                pickup.GetComponent<WeaponItem>().currentMagazine = currentMagazine;
                pickup.GetComponent<WeaponItem>().totalBullets = totalBullets;
            }
        }
    }
}
