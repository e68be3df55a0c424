/*
 * Moves two minimap markers every frame: one to the local player's world X and Z position and one
 * to the gas object's, with the safe-area marker's image shown only while a gas object exists.
 * Both transforms are fetched lazily from the GameManager on this GameObject, because they may not
 * exist yet when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapManager : MonoBehaviour
{
    public RectTransform map;
    public RectTransform playerMarker;
    public RectTransform safeAreaMarker;

    private GameManager manager;
    private Transform localPlayer;
    private Transform localGas;

    void Start()
    {
        manager = GetComponent<GameManager>();
    }

    
    void Update()
    {
        if(localPlayer == null && manager.localPlayer != null)
        {
            localPlayer = manager.localPlayer.transform;
        }
        if (localGas == null && manager.localGas != null)
        {
            localGas = manager.localGas.transform;
        }

        if(localGas == null)
        {
            safeAreaMarker.GetComponent<Image>().enabled = false;
        }
        else
        {
            safeAreaMarker.GetComponent<Image>().enabled = true;
        }

        if (localPlayer != null)
        {
            Vector3 playerPosition = localPlayer.position;
            // World X and Z become the marker's anchored X and Y with no scaling, so a player at
            // (120, 5, -40) puts the marker at (120, -40).
            Vector2 playerMarkerPosition = new Vector2(playerPosition.x, playerPosition.z);
            playerMarker.anchoredPosition = playerMarkerPosition;
        }

        if (localGas != null)
        {
            Vector3 gasPosition = localGas.position;
            Vector2 safeAreaPosition = new Vector2(gasPosition.x, gasPosition.z);
            safeAreaMarker.anchoredPosition = safeAreaPosition;
        }
    }
}
