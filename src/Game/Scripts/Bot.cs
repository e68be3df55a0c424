/*
 * Holds a bot's health, medkits and worn gear, and turns fatal damage into a timed corpse plus
 * loot drops. Start finds the GameManager, rolls a username and writes it onto the name tag.
 * Update then keeps that tag facing the local player, fades it by distance, and starts GasDamage
 * while the gas flag is set. Trigger callbacks on Gas-tagged colliders set that flag. GasDamage
 * feeds Damage through the same path as any other hit. On Death the bot spawns copies of matching
 * Item prefabs for the held weapon and each active gear piece, and the object itself is removed at
 * frame end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Bot : MonoBehaviour
{
    /*================ VARIABLES ==========================*/
    public string username;
    
    /// <summary>
    /// Lowered by Damage and raised by Medkit, which caps it at 100; death fires only on the hit
    /// that takes it from above zero to zero or below.
    /// </summary>
    public int health; 
    public BotWeapon currentWeapon;
    public GameObject playerWeapons;
    public int medkitCount;
    /// <summary>
    /// Prefabs searched by itemName in DropItem; each entry whose name matches the requested string
    /// is spawned as loot.
    /// </summary>
    public Item[] items;
    public GameObject deadReplacement;
    /// <summary>
    /// The active state of the four armour objects is the bot's equipment: EquipGear toggles them,
    /// and Death and BotController read activeInHierarchy.
    /// </summary>
    public GameObject chestPlate, heavyChestPlate, helmet, heavyHelmet, nameTag;
    
    private GameManager manager;
    /// <summary>
    /// gas is true while the bot is outside any Gas-tagged trigger; canGasDamage is cleared during
    /// a pending GasDamage tick so Update starts only one at a time.
    /// </summary>
    private bool gas, canGasDamage;
    /*================ VARIABLES ==========================*/

    /*================ START ==========================*/
    private void Start()
    {
        // Requires a scene object tagged Manager with a GameManager, whose localPlayer Update
        // reads every frame.
        manager = GameObject.FindGameObjectWithTag("Manager").GetComponent<GameManager>();
        canGasDamage = true;
        GenerateUsername();

        // The name tag's first child must carry a UI Text component.
        nameTag.transform.GetChild(0).GetComponent<Text>().text = username;
    } //START
    /*================ START ==========================*/

    /*================ DAMAGE ==========================*/
    public void Damage(int damage, string bone, Vector3 direction, int force)
    {
        health -= damage;

        // Adding damage back recovers the pre-hit health, so death runs once. For example, 5 minus
        // 10 gives -5, and -5 + 10 = 5 > 0, so it fires. A later hit on -5 gives -5 + 10 = 5
        // before the subtraction leaves -15, and it does not fire again.
        if(health <= 0 && health + damage > 0)
        {
            DeadReplacement();
            Death();
        }
    } //DAMAGE 
    /*================ DAMAGE ==========================*/

    /*================ DEAD REPLACEMENT ==========================*/
    private void DeadReplacement()
    {
        GameObject dead = Instantiate(deadReplacement, transform.position, transform.rotation);
        // The corpse copy removes itself after 10 seconds.
        Destroy(dead, 10.0f);
    } //DEAD REPLACEMENT 
    /*================ DEAD REPLACEMENT ==========================*/

    /*================ MEDKIT ==========================*/
    public void Medkit(int amount)
    {
        // The count drops on every call, including when health is already 100 and nothing is
        // healed.
        medkitCount--;

        if(health < 100)
        {
            health += amount;
        }

        // Clamp after healing: health 90 with amount 25 becomes 115, then 100.
        if (health > 100)
        {
            health = 100;
        }

    } //MEDKIT  
    /*================ MEDKIT ==========================*/

    /*================ ADD MEDKIT ==========================*/
    public void AddMedkit()
    {
        medkitCount++;
    } //ADD MEDKIT 
    /*================ ADD MEDKIT ==========================*/

    /*================ DROP ITEM  ==========================*/
    public void DropItem(string itemName)
    {
        // Every matching entry spawns, so duplicate names in items drop more than one object.
        foreach(Item item in items)
        {
            if(item.itemName == itemName)
            {
                GameObject drop = Instantiate(item.gameObject, transform.position, Quaternion.identity);
                // Scatters the drop by up to 0.2 units on x and z and places it 0.9 units below
                // the root's y.
                Vector3 dropPos = new Vector3(transform.position.x + Random.Range(-0.2f, 0.2f), transform.root.position.y - 0.9f, transform.position.z + Random.Range(-0.2f, 0.2f));
                drop.transform.position = dropPos;
            }
        }
    } //DROP ITEM 
    /*================ DROP ITEM  ==========================*/

    /*================ DEATH ==========================*/
    public void Death()
    {
        // Unity defers Destroy until the end of the frame, so the drops below still read this
        // bot's transform and gear state.
        Destroy(gameObject);

        if(currentWeapon != null)
        {
            DropItem(currentWeapon.name);
        }

        if(helmet.gameObject.activeInHierarchy)
        {
            DropItem(helmet.name);
        }
        if (heavyHelmet.gameObject.activeInHierarchy)
        {
            DropItem(heavyHelmet.name);
        }

        if(chestPlate.gameObject.activeInHierarchy)
        {
            DropItem(chestPlate.name);
        }
        if(heavyChestPlate.gameObject.activeInHierarchy)
        {
            DropItem(heavyChestPlate.name);
        }
    } //DEATH  
    /*================ DEATH ==========================*/

    /*================ UPDATE ==========================*/
    private void Update()
    {
        // Turns the name tag toward the local player each frame.
        nameTag.transform.LookAt(manager.localPlayer.transform);


        CanvasGroup nametagCanvas = nameTag.GetComponent<CanvasGroup>();

        // Beyond 10 units the tag fades toward invisible, and within 10 units it fades in, easing
        // at a rate of 6 per second.
        if(Vector3.Distance(manager.localPlayer.transform.position, transform.position) > 10.0f)
        {
            nametagCanvas.alpha = Mathf.Lerp(nametagCanvas.alpha, 0, 6 * Time.deltaTime);
        }
        else
        {
            nametagCanvas.alpha = Mathf.Lerp(nametagCanvas.alpha, 1, 6 * Time.deltaTime);
        }

        // With GasDamage waiting 0.5 s and dealing 2, a bot outside the gas loses about 4 health
        // per second.
        if(manager.localGas != null && gas && canGasDamage)
        {
            StartCoroutine(GasDamage());
        }
    } //UPDATE  
    /*================ UPDATE ==========================*/

    /*================ EQUIP GEAR ==========================*/
    public void EquipGear(int index)
    {
        // Indices 0/1 choose light or heavy chest armour and 2/3 light or heavy helmet; each
        // deactivates its counterpart, and any other value changes nothing.
        if(index == 0)
        {
            chestPlate.SetActive(true);
            heavyChestPlate.SetActive(false);
        }
        if (index == 1)
        {
            chestPlate.SetActive(false);
            heavyChestPlate.SetActive(true);
        }

        if (index == 2)
        {
            helmet.SetActive(true);
            heavyHelmet.SetActive(false);
        }
        if (index == 3)
        {
            helmet.SetActive(false);
            heavyHelmet.SetActive(true);
        }
    } //EQUIP GEAR  
    /*================ EQUIP GEAR ==========================*/

    /*================ ON TRIGGER ENTER ==========================*/
    public void OnTriggerEnter(Collider collider)
    {
        // Inside a Gas-tagged trigger, gas damage stops.
        if(collider.transform.tag == "Gas")
        {
            gas = false;
        }
    } //ON TRIGGER ENTER  
    /*================ ON TRIGGER ENTER ==========================*/

    /*================ ON TRIGGER STAY  ==========================*/
    public void OnTriggerStay(Collider collider)
    {
        if (collider.transform.tag == "Gas")
        {
            gas = false;
        }
    } //ON TRIGGER STAY  
    /*================ ON TRIGGER STAY  ==========================*/

    /*================ ON TRIGGER EXIT  ==========================*/
    public void OnTriggerExit(Collider collider)
    {
        if(collider.transform.tag == "Gas")
        {
            gas = true;
            // Leaving the trigger also re-arms the damage tick so Update can start it on the next
            // frame.
            canGasDamage = true;
        }
    } //ON TRIGGER EXIT  
    /*================ ON TRIGGER EXIT  ==========================*/

    /*================ GAS DAMAGE  ==========================*/
    private IEnumerator GasDamage()
    {
        // Cleared before the wait so Update, which checks this flag, does not stack coroutines
        // during the 0.5 s delay.
        canGasDamage = false;
        yield return new WaitForSeconds(0.5f);
        Damage(2, "Gas", Vector3.zero, 0);
        canGasDamage = true;
    } //GAS DAMAGE  
    /*================ GAS DAMAGE  ==========================*/

    /*================ SEARCH BONE HIERARCHY ==========================*/
    public Transform SearchHierarchyForBone(Transform current, string name)
    {
        // Depth-first search returning the first transform with the given name, checking the node
        // before its children in order; null if none matches.
        if (current.name == name)
            return current;

        for (int i = 0; i < current.childCount; ++i)
        {
            Transform found = SearchHierarchyForBone(current.GetChild(i), name);
            if (found != null)
                return found;
        }

        return null;
    } //SEARCH BONE HIERARCHY 
    /*================ SEARCH BONE HIERARCHY ==========================*/

    /*================ GENERATE USERNAME ==========================*/
    public void GenerateUsername()
    {
        // Integer Random.Range excludes the maximum, giving suffixes 0 to 998.
        username = "Player" + Random.Range(0, 999).ToString();
    } //GENERATE USERNAME  
    /*================ GENERATE USERNAME ==========================*/

}
