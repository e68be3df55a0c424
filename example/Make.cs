/*
 * Creates the building blocks the scene builders assemble: bare GameObjects under an optional
 * parent, and UI objects with a RectTransform placed by anchored position and sized 100 by 100.
 * Text, Button and Slider elements are built on top of those. All three go through Ui, so they
 * share its parenting and sizing, and Button adds a Text child of its own. Materials and the fixed
 * weapon and skin names supply the loadout's art.
 */
using UnityEngine;
using UnityEngine.UI;

// What the scene builders share: plain objects, UI elements and blank art.
public static class Make
{
    public static GameObject Node(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // SetParent with false keeps the local values, so the position set next is relative to
            // the parent; with no parent the object stays at the root.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = localPosition;
        return go;
    }

    public static GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        ((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100f, 100f);
        go.SetActive(active);
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "", bool active = true)
    {
        Text t = Ui(name, parent, 0f, 0f, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static GameObject Button(string name, Transform parent, string label = null, bool active = true)
    {
        GameObject go = Ui(name, parent, 0f, 0f, active);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        // The label child is the button's name plus " Text" and shows the name when no label is
        // given, e.g. Button("Shop", p) gives "Shop Text" reading "Shop".
        Text(name + " Text", go.transform, label ?? name);
        return go;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, bool wholeNumbers)
    {
        Slider s = Ui(name, parent).AddComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        s.wholeNumbers = wholeNumbers;
        return s;
    }

    public static Material[] Materials(params string[] names)
    {
        Material[] materials = new Material[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            materials[i] = new Material(names[i]);
        }
        return materials;
    }

    // The skins of each weapon, in the order LoadoutManager and WeaponSkinManager index them.
    public static readonly string[] Weapons = { "Ak-47", "M-16", "Ump-45", "Sniper Rifle", "M1911" };

    public static string[] Skins(string weapon)
    {
        switch (weapon)
        {
            case "Ak-47": return new[] { "Default", "Forest", "Urban", "Golden", "Veteran" };
            case "M-16": return new[] { "Default", "Forest", "Vulcan", "Water", "Sporting" };
            case "Ump-45": return new[] { "Default", "Rust", "Wild", "Vector", "Ghost" };
            case "Sniper Rifle": return new[] { "Default", "Polymer", "Carbon", "Snake", "Hex" };
            // Any other name, M1911 or one not listed above alike, gets this four-skin list; every
            // list here starts with Default.
            default: return new[] { "Default", "Elite", "Ghost", "Golden" };
        }
    }
}
