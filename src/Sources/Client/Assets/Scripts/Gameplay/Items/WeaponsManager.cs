/*
 * Keeps the player's two weapon slots and the held weapon, picking among the child objects in
 * weapons by GameObject name. The public AddWeapon uses the slot state to decide whether a
 * picked-up weapon fills a slot, tops up reserve ammo or replaces the held weapon, and
 * SwitchWeapons toggles between the slots. Both end in the private AddWeapon or EquipWeapon, which
 * activate one matching weapon, deactivate the rest and point Player.currentWeapon at it. Filling
 * the second slot, replacing the held weapon's slot when both are full, and switching are refused
 * while the held Weapon reports shooting or reloading.
 */
using UnityEngine;

public class WeaponsManager : MonoBehaviour {

	public GameObject currentWeapon;

	public GameObject primaryWeapon;
	public GameObject secondaryWeapon;

	public GameObject[] weapons;

	public Item[] weaponPickups;

	private ControlManager control;

	// Use this for initialization
	void Start () {

		control = GameObject.FindGameObjectWithTag ("Manager").GetComponent<ControlManager> ();

	}

	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Branches are checked in order; a duplicate of a held weapon only adds its totalBullets to
	/// that weapon's reserve, and its currentMagazine is discarded.
	/// </summary>
	public void AddWeapon(string weaponName, int currentMagazine, int totalBullets) {

		if (primaryWeapon == null) {

			AddWeapon (weaponName, currentMagazine, totalBullets, 0);

		} else if (secondaryWeapon == null && weaponName != primaryWeapon.name) {

			// Filling the second slot requires a held weapon that is neither shooting nor
			// reloading; otherwise the pickup is ignored.
			if (currentWeapon != null) {

				if (currentWeapon.GetComponent<Weapon> ().shooting == false && currentWeapon.GetComponent<Weapon> ().reloading == false) {

					AddWeapon (weaponName, currentMagazine, totalBullets, 1);

				}

			}


		} else if (primaryWeapon != null && weaponName == primaryWeapon.name) {

			primaryWeapon.GetComponent<Weapon>().totalBullets += totalBullets;

		} else if (secondaryWeapon != null && weaponName == secondaryWeapon.name) {

			secondaryWeapon.GetComponent<Weapon>().totalBullets += totalBullets;

		} else if (currentWeapon != null && primaryWeapon != null && secondaryWeapon != null && weaponName != primaryWeapon.name && weaponName != secondaryWeapon.name) {
			
			// With both slots full and a new name, the held weapon is first spawned as a pickup
			// carrying its ammo, then the new weapon takes over whichever slot the held one
			// occupied.
			DropWeapon (currentWeapon.name, currentWeapon.GetComponent<Weapon> ().currentMagazine, currentWeapon.GetComponent<Weapon> ().totalBullets);

			if (currentWeapon == primaryWeapon) {

				AddWeapon (weaponName, currentMagazine, totalBullets, 0);

			} else if (currentWeapon == secondaryWeapon) {

				AddWeapon (weaponName, currentMagazine, totalBullets, 1);

			}

		}

	}

	public void SwitchWeapons() {

		if (currentWeapon != null && currentWeapon.GetComponent<Weapon> ().shooting == false && currentWeapon.GetComponent<Weapon> ().reloading == false) {

			// Going to the secondary requires one to exist; the target's own ammo counts are
			// passed, so they carry over unchanged.
			if (currentWeapon == primaryWeapon && secondaryWeapon != null) {

				Weapon secondaryWeaponScript = secondaryWeapon.GetComponent<Weapon> ();

				EquipWeapon (secondaryWeaponScript.name, secondaryWeaponScript.currentMagazine, secondaryWeaponScript.totalBullets);

			} else if (currentWeapon == secondaryWeapon) {

				Weapon primaryWeaponScript = primaryWeapon.GetComponent<Weapon> ();

				EquipWeapon (primaryWeaponScript.name, primaryWeaponScript.currentMagazine, primaryWeaponScript.totalBullets);

			}

		}

	}

	/// <summary>
	/// type 0 fills the primary slot and any other value the secondary; the new weapon also becomes
	/// the held one.
	/// </summary>
	void AddWeapon(string weaponName, int currentMagazine, int totalBullets, int type) {

		foreach (GameObject weapon in weapons) {

			if (weapon.name == weaponName) {

				// Activating the weapon runs its OnEnable before the ammo values below are
				// written.
				weapon.SetActive (true);

				weapon.GetComponent<Weapon> ().currentMagazine = currentMagazine;
				weapon.GetComponent<Weapon> ().totalBullets = totalBullets;

				if (type == 0) {

					primaryWeapon = weapon;

					currentWeapon = primaryWeapon;

				} else {

					secondaryWeapon = weapon;

					currentWeapon = secondaryWeapon;

				}

				transform.root.GetComponent<Player> ().currentWeapon = currentWeapon.GetComponent<Weapon> ();

			} else {

				// Every non-matching weapon is deactivated, so at most one stays active.
				weapon.SetActive (false);

			}

		}

	}

	void EquipWeapon(string weaponName, int currentMagazine, int totalBullets) {

		foreach (GameObject weapon in weapons) {

			if (weapon.name == weaponName) {

				weapon.SetActive (true);

				weapon.GetComponent<Weapon> ().currentMagazine = currentMagazine;
				weapon.GetComponent<Weapon> ().totalBullets = totalBullets;

				currentWeapon = weapon;

				transform.root.GetComponent<Player> ().currentWeapon = currentWeapon.GetComponent<Weapon> ();

			} else {

				weapon.SetActive (false);

			}

		}

	}

	/// <summary>
	/// Spawns a copy of each pickup whose itemName equals the weapon name, at this object's x and z
	/// and 0.9 below the root, and stores the ammo on its WeaponItem; with no match nothing is
	/// spawned.
	/// </summary>
	void DropWeapon(string weaponName, int currentMagazine, int totalBullets) {

		foreach (Item weaponPickup in weaponPickups) {

			if (weaponPickup.itemName == weaponName) {

				GameObject weapon = Instantiate (weaponPickup.gameObject, transform.position, Quaternion.identity);

				Vector3 weaponPos = new Vector3 (transform.position.x, transform.root.position.y - 0.9f, transform.position.z);

				weapon.transform.position = weaponPos;

				weapon.GetComponent<WeaponItem> ().currentMagazine = currentMagazine;
				weapon.GetComponent<WeaponItem> ().totalBullets = totalBullets;

			}

		}

	}

}
