/*
 * Holds the player's health, medkits, armor levels and droppable items. It reduces incoming damage
 * by armor and reports deaths to the GameManager. Gas damage comes from trigger events: leaving a
 * Gas-tagged trigger sets gas, and while gas stays set and the GameManager has a localGas, a
 * coroutine deals 2 damage every half second.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour
{
	public string username;
	public int health;
	public Weapon currentWeapon;
	public GameObject playerCamera;
	public Camera weaponCamera;
	public GameObject playerWeapons;
	public int medkitCount;
	public Item[] items;
	public AudioClip pickupSound;
	/// <summary>
	/// x is the chest armor level and y the helmet level; any value other than 1 or 2 gives no
	/// reduction.
	/// </summary>
	public Vector2 gear;
	private string lastDamageUsername;
	private string lastDamageBone;
	private int lastDamageForce;
	private Vector3 lastDamageDirection;
	private GameManager manager;
	private ControlManager control;
	private WeaponsManager weaponsManager;
	private bool gas;
	private bool canGasDamage;
	private GameObject localPlayer;
	
	void Start ()
	{
		manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
		control = GameObject.FindGameObjectWithTag("Manager").GetComponent<ControlManager>();
		canGasDamage = true;
	}
	
	public void Damage (int damage, string username)
	{
		// Each armor piece multiplies the damage, by 0.8 for level 1 and 0.6 for level 2, and the
		// result is truncated: 50 damage against both heavy pieces becomes 50 * 0.6 * 0.6 = 18.
		float calculatedDamage = damage;
		if (gear.x == 1)
		{
			calculatedDamage *= 0.8f;
		}
		else if (gear.x == 2)
		{
			calculatedDamage *= 0.6f;
		}
		if (gear.y == 1)
		{
			calculatedDamage *= 0.8f;
		}
		else if (gear.y == 2)
		{
			calculatedDamage *= 0.6f;
		}
		health -= (int)calculatedDamage;
		lastDamageUsername = username;
		manager.DamagePain();
		if (health <= 0)
		{
			Death();
		}
	}
	
	public void Medkit (int amount)
	{
		// The medkit count goes down even when health is already full; healing is capped at 100.
		medkitCount--;
		if (health < 100)
		{
			health += amount;
		}
		if (health > 100)
		{
			health = 100;
		}
	}
	
	public void AddMedkit ()
	{
		medkitCount++;
	}
	
	public void DropItem (string itemName)
	{
		// Spawns a copy of every item whose name matches, near the player's feet, with a small
		// random horizontal spread.
		foreach (var item in items)
		{
			if (item.itemName == itemName)
			{
				GameObject drop = Instantiate(item.gameObject, transform.position, Quaternion.identity);
				Vector3 dropPos = new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.root.position.y - 0.9f, transform.position.z + Random.Range(-0.2f, 0.2f));
				drop.transform.position = dropPos;
			}
		}
	}
	
	public void PickupSound ()
	{
		AudioSource audioSource = GetComponent<AudioSource>();
		audioSource.clip = pickupSound;
		audioSource.pitch = Random.Range(0.8f, 1.0f);
		audioSource.volume = 0.8f;
		audioSource.minDistance = 1.0f;
		audioSource.maxDistance = 10.0f;
		audioSource.Play();
	}
	
	public void Death ()
	{
		playerWeapons.active = false;
		// Passes the number of Player-tagged objects currently in the scene.
		manager.Death(lastDamageUsername, GameObject.FindGameObjectsWithTag("Player").Length);
	}
	
	public void Unable ()
	{
		control.Reset();
		transform.root.GetComponent<Look>().enabled = false;
		transform.root.GetComponent<Movement>().enabled = false;
		transform.root.GetComponent<Player>().enabled = false;
	}
	
	void Update ()
	{
		if (localPlayer == null)
		{
			if (manager != null)
			{
				localPlayer = manager.localPlayer;
			}
		}
		// canGasDamage lets only one GasDamage run at a time, giving 2 damage per half second
		// before armor.
		if (manager != null && manager.localGas != null)
		{
			if (gas && canGasDamage)
			{
				StartCoroutine(GasDamage());
			}
		}
	}
	
	public void OnTriggerEnter (Collider collider)
	{
		if (collider.transform.tag == "Gas")
		{
			// Being inside a Gas-tagged trigger stops gas damage; OnTriggerExit starts it again.
			gas = false;
		}
	}
	
	public void OnTriggerStay (Collider collider)
	{
		if (collider.transform.tag == "Gas")
		{
			gas = false;
		}
	}
	
	public void OnTriggerExit (Collider collider)
	{
		if (collider.transform.tag == "Gas")
		{
			gas = true;
			canGasDamage = true;
		}
	}
	
	private IEnumerator GasDamage ()
	{
		canGasDamage = false;
		yield return new WaitForSeconds(0.5f);
		Damage(2, "Gas");
		canGasDamage = true;
	}
}
