// Stand-in for the Unity engine's rendering and asset types: renderers, materials, particle systems, animators,
// textures, sprites and text assets. Nothing is drawn: each keeps the values it is given so they can be read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        internal byte[] data;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color color) ? color : default;
        public void SetFloat(string property, float value) => floats[property] = value;
        public float GetFloat(string property) => floats.TryGetValue(property, out float value) ? value : 0f;

        public override string ToString()
        {
            string text = name;
            foreach (var pair in colors) text += " " + pair.Key + "=" + pair.Value;
            foreach (var pair in floats) text += " " + pair.Key + "=" + pair.Value;
            return text;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color color) ? color : default;
    }

    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        private bool ownMaterials;
        private MaterialPropertyBlock block = new MaterialPropertyBlock();

        /// <summary>The first read gives this renderer its own copies; every read returns a new array.</summary>
        public Material[] materials
        {
            get
            {
                if (!ownMaterials)
                {
                    m_Materials = Array.ConvertAll(m_Materials, material => material == null ? null : new Material(material));
                    ownMaterials = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set => m_Materials = (Material[])value.Clone();
        }

        public Material[] sharedMaterials => (Material[])m_Materials.Clone();

        public Material material
        {
            get => materials[0];
            set => m_Materials = new[] { value };
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.colors = new Dictionary<string, Color>(block.colors);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block.colors = new Dictionary<string, Color>(properties.colors);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = new Color(1, 1, 1);

        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] private Color m_StartColor = new Color(1, 1, 1);

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>A view onto its system: setting a value through a copy changes the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get => system.m_StartColor;
                set => system.m_StartColor = value.color;
            }
        }

        /// <summary>
        /// Only one colour is kept. Unity's MinMaxGradient also holds a mode, gradients and a pair
        /// of min and max colours, which this stub drops, so startColor always reads back as a
        /// plain colour.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public string currentState { get; private set; }
        public string lastTrigger { get; private set; }

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name) hash = hash * 31 + c;
            return hash;
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        /// <summary>
        /// This stub only remembers the name. Unity's SetTrigger sets a trigger parameter that the
        /// controller can consume to change state, and none of that happens here.
        /// </summary>
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out float value) ? value : 0f;
        /// <summary>
        /// layer and normalizedTime are ignored here. Unity starts the state on that layer, at that
        /// point of its length.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => currentState = stateName;

        public override string ToString()
        {
            string text = (currentState ?? "") + (lastTrigger != null ? " trigger=" + lastTrigger : "");
            foreach (var pair in bools) text += " " + pair.Key + "=" + pair.Value;
            return text.Trim();
        }
    }
}
