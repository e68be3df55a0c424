// Stand-in for Unity's rendering, audio and animation components: plain holders of their values
// (nothing is drawn, heard or animated).

namespace UnityEngine
{
    [System.Flags]
    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1,
        DepthNormals = 2,
        MotionVectors = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float farClipPlane { get; set; } = 1000f;
        public DepthTextureMode depthTextureMode { get; set; } = DepthTextureMode.None;
    }

    public class AudioClip : Object
    {
        public AudioClip()
        {
        }

        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool loop { get; set; }

        // Set by Play, cleared by Stop.
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying, and it stays true until Stop even for a clip that is not
        /// looping, whereas Unity clears it once the clip ends; nothing is played.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }

    public class Animator : Behaviour
    {
        private readonly System.Collections.Generic.Dictionary<string, bool> bools = new System.Collections.Generic.Dictionary<string, bool>();
        private readonly System.Collections.Generic.Dictionary<int, float> layerWeights = new System.Collections.Generic.Dictionary<int, float>();

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            layerWeights[layerIndex] = weight;
        }
    }

    public class Material : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Color> colors = new System.Collections.Generic.Dictionary<string, Color>();
        private readonly System.Collections.Generic.Dictionary<string, Vector2> textureOffsets = new System.Collections.Generic.Dictionary<string, Vector2>();

        public Material(string name)
        {
            this.name = name;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        // White for a property never set.
        public Color GetColor(string name)
        {
            return colors.TryGetValue(name, out Color value) ? value : Color.white;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            textureOffsets[name] = value;
        }

        // Zero for a property never set.
        public Vector2 GetTextureOffset(string name)
        {
            return textureOffsets.TryGetValue(name, out Vector2 value) ? value : Vector2.zero;
        }
    }

    public class MeshRenderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// This property just returns the Material last assigned, whereas Unity's Renderer.material
        /// gives a per-renderer copy named with " (Instance)" on first access.
        /// </summary>
        public Material material { get; set; }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }
}
