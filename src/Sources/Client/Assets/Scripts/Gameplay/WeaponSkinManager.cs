using UnityEngine;

public class WeaponSkinManager : MonoBehaviour {

	public Material[] skins;

	public MeshRenderer weaponMesh;

	public string weaponName;

	// Use this for initialization
	void Start () {
	
		// Saved skin index per weapon, keyed by weaponName plus "Skin". A missing key gives 0.
		int skinNumber = PlayerPrefs.GetInt (weaponName + "Skin");

		weaponMesh.material = skins [skinNumber];

	}

	// Update is called once per frame
	void Update () {
	
	}
}
