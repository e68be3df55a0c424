using UnityEngine;

/// <summary>
/// Ammo counts carried by a dropped weapon pickup; WeaponsManager.DropWeapon fills them in.
/// </summary>
public class WeaponItem : MonoBehaviour {

	public int currentMagazine;
	public int totalBullets;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
	
	}
}
