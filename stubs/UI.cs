// Stand-in for Unity's UI widgets (UnityEngine.UI) as plain holders of their values, the standard
// assets' camera image effects (UnityStandardAssets.ImageEffects) as empty behaviours, and the
// UnityEngine.AI namespace, which the scripts only import.

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Slider : Behaviour
    {
        private float minimum = 0f;
        private float maximum = 1f;
        private bool whole;
        private float current;

        public float minValue
        {
            get { return minimum; }
            set { minimum = value; current = Fit(current); }
        }

        public float maxValue
        {
            get { return maximum; }
            set { maximum = value; current = Fit(current); }
        }

        public bool wholeNumbers
        {
            get { return whole; }
            set { whole = value; current = Fit(current); }
        }

        // Kept within minValue..maxValue, and rounded when wholeNumbers is set.
        public float value
        {
            get { return current; }
            set { current = Fit(value); }
        }

        private float Fit(float v)
        {
            if (v < minimum)
            {
                v = minimum;
            }
            else if (v > maximum)
            {
                v = maximum;
            }
            if (whole)
            {
                v = System.MathF.Round(v);
            }
            return v;
        }
    }

    public class InputField : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : UnityEngine.MonoBehaviour
    {
    }

    public class VignetteAndChromaticAberration : UnityEngine.MonoBehaviour
    {
    }
}

namespace UnityEngine.AI
{
    // Only so that `using UnityEngine.AI;` compiles in the scripts: a namespace with no type does
    // not exist outside its assembly.
    internal static class NamespaceMarker
    {
    }
}
