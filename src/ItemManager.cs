/*
 * Places loot when the scene starts. Generate finds every object tagged Item Spawn Point and drops
 * items around each one. A random roll decides whether the items come from the rare pool or the
 * regular pool. Each item is nudged off the point and turned to a random heading.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    public Item[] items;
    public Item[] rareItems;

    // Start is called before the first frame update
    void Start()
    {
        Generate();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Generate()
    {
        GameObject[] itemSpawnPoints = GameObject.FindGameObjectsWithTag("Item Spawn Point");

        foreach (GameObject itemSpawnPoint in itemSpawnPoints)
        {
            // Random.value falls in 0..1, so values above 0.6 pick the rare pool about 40% of the
            // time.
            if (Random.value > 0.6f) // 40%
            {
                for (int i = 0; i < Random.Range(1, 3); i++)
                {
                    // The integer Random.Range excludes its maximum, so any index of the array can
                    // be chosen. An empty array would throw here.
                    GameObject selectedItem = rareItems[Random.Range(0, rareItems.Length)].gameObject;
                    // x and z are offset by up to 0.5 each way, so items at one point don't stack
                    // exactly. Height stays at the spawn point.
                    Vector3 instantiatePosition = new Vector3(itemSpawnPoint.transform.position.x + Random.Range(-0.5f, 0.5f), itemSpawnPoint.transform.position.y, itemSpawnPoint.transform.position.z + Random.Range(-0.5f, 0.5f));
                    GameObject selectedItemClone = Instantiate(selectedItem, instantiatePosition, itemSpawnPoint.transform.rotation);
                    // The spin is added on top of the spawn point's own rotation.
                    selectedItemClone.transform.Rotate(0f, Random.Range(-180, 180), 0f);
                }
            }
            else
            {
                for (int i = 0; i < Random.Range(1, 3); i++) // REGULAR
                {
                    // Regular picks use the same placement as rare ones, drawn from the items
                    // array instead.
                    GameObject selectedItem = items[Random.Range(0, items.Length)].gameObject;
                    Vector3 instantiatePosition = new Vector3(itemSpawnPoint.transform.position.x + Random.Range(-0.5f, 0.5f), itemSpawnPoint.transform.position.y, itemSpawnPoint.transform.position.z + Random.Range(-0.5f, 0.5f));
                    GameObject selectedItemClone = Instantiate(selectedItem, instantiatePosition, itemSpawnPoint.transform.rotation);
                    selectedItemClone.transform.Rotate(0f, Random.Range(-180, 180), 0f);
                }
            }
        }
    }
}
