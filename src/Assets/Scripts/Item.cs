using UnityEngine;

public class Item : MonoBehaviour
{
    public enum ItemType { Weapon, Ammo, Attachment, Gear, Heal };
    public ItemType itemType;
    public string itemName;
    /// <summary>
    /// The meaning of index depends on itemType.
    /// </summary>
    public int index; // WEAPONS: 1 M16A4, 2 UMP-45, 3 M1911; AMMO: 1 5.56mm, 2 .45acp; ATTACHMENTS: 1 Acog Sight, 2 Red Dot, 3 Scope, 4 Silencer; GEAR: 1 Tactical Vest, 2 White Helmet, 3 Grey Helmet, 4 Tactical Plate; HEAL: 1 Medkit

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PickupInteract()
    {
        // The item is deactivated, not destroyed.
        this.gameObject.SetActive(false);
    }
}
