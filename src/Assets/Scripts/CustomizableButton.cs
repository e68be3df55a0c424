/*
 * Lets a HUD button follow the first touch while GameManager.hudCustomization is on. Its
 * localPosition is saved to PlayerPrefs under "<object name> Position" as an "x,y" string and
 * restored in Start. Buttons need distinct names, or they overwrite each other's saved position.
 */
using System.Globalization;
using UnityEngine;

public class CustomizableButton : MonoBehaviour {

    public GameManager manager;
    public Vector2 defaultPosition;

    void Start() {
        if (PlayerPrefs.HasKey(transform.name + " Position")) {
            LoadPosition();
        }
    }

    void Update() {}

    public void Drag() {
        if (manager.hudCustomization) {
            // Throws if there is no touch, since Input.GetTouch(0) needs at least one. It sets the
            // world position but saves localPosition.
            transform.position = Input.GetTouch(0).position;
            SavePosition();
        }
    }

    public void ResetPosition() {
        // Restores the anchored position from defaultPosition, then saves the resulting
        // localPosition.
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector3(defaultPosition.x, defaultPosition.y, 0);
        SavePosition();
    }

    private void SavePosition() {
        // Invariant culture keeps '.' as the decimal mark, so the ',' separator never clashes with
        // locale formatting.
        string savedPosition = transform.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + transform.localPosition.y.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString(transform.name + " Position", savedPosition);
    }

    private void LoadPosition() {
        string[] savedPosition = PlayerPrefs.GetString(transform.name + " Position").Split(',');
        // Only x and y are stored, so z is reset to 0 on load.
        Vector3 desiredPosition = new Vector3(float.Parse(savedPosition[0], CultureInfo.InvariantCulture), float.Parse(savedPosition[1], CultureInfo.InvariantCulture));
        transform.localPosition = desiredPosition;
    }
}
