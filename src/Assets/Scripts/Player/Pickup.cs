/*
 * Casts a ray forward from this transform each frame and shows the pickup button with the item
 * name when it hits an Item-tagged object within range on the chosen layers. PickupItem acts on
 * the last hit and applies the item by its type: weapons go to the child WeaponsManager, gear sets
 * armor levels on the player, heals add a medkit, and attachments go to the GameManager.
 */
using UnityEngine;

public class Pickup : MonoBehaviour
{
	public float range;
	public LayerMask layer;
	private RaycastHit hit;
	private GameManager manager;
	private Player player;
	
	void Start ()
	{
		manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
		player = manager.localPlayer.GetComponent<Player>();
	}
	
	void Update ()
	{
		if (Physics.Raycast(transform.position, transform.forward, out hit, range, layer))
		{
			if (hit.transform.tag == "Item")
			{
				manager.ShowPickupButton(hit.transform.GetComponent<Item>().itemName);
			}
			else
			{
				manager.HidePickupButton();
			}
		}
		else
		{
			manager.HidePickupButton();
		}
	}
	
	public void PickupItem ()
	{
		// Uses the hit stored by the latest Update, so it expects an item to still be targeted
		// when called.
		Item item = hit.transform.GetComponent<Item>();
		item.PickupInteract();
		player.PickupSound();
		if (item.itemType == Item.ItemType.Weapon)
		{
			WeaponItem weapon = item.GetComponent<WeaponItem>();
			transform.GetChild(0).GetComponent<WeaponsManager>().AddWeapon(item.itemName, weapon.currentMagazine, weapon.totalBullets);
		}
		else if (item.itemType == Item.ItemType.Gear)
		{
			// gear.x holds the chest level and gear.y the helmet level, 1 for normal and 2 for
			// heavy; Player.Damage reads both.
			if (item.itemName == "Chestplate")
			{
				player.gear.x = 1;
			}
			else if (item.itemName == "Heavy Chestplate")
			{
				player.gear.x = 2;
			}
			if (item.itemName == "Helmet")
			{
				player.gear.y = 1;
			}
			else if (item.itemName == "Heavy Helmet")
			{
				player.gear.y = 2;
			}
		}
		else if (item.itemType == Item.ItemType.Heal)
		{
			player.AddMedkit();
		}
		else if (item.itemType == Item.ItemType.Attachment)
		{
			manager.AddAttachment(item.itemName);
		}
	}
}
