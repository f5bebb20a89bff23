// Stand-in for the Unity engine: renderers, materials, audio, animation, particles, lights,
// cameras and terrain. Written from what the game's scripts call; not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; }
        /// <summary>
        /// Only "_Color" is reported as present, whatever the material; in Unity the answer depends
        /// on the material's shader.
        /// </summary>
        public bool HasProperty(string propertyName) => propertyName == "_Color";
    }

    /// <summary>
    /// The first read of material or materials gives the renderer its own copies, named
    /// "&lt;name&gt; (Instance)".
    /// </summary>
    public class Renderer : Component
    {
        Material[] slots = new Material[0];
        [NonSerialized] bool ownsMaterials;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set { if (slots.Length == 0) slots = new Material[1]; slots[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])slots.Clone(); set => slots = (Material[])value.Clone(); }

        public Material material
        {
            get { OwnMaterials(); return sharedMaterial; }
            set { sharedMaterial = value; ownsMaterials = true; }
        }
        public Material[] materials
        {
            get { OwnMaterials(); return sharedMaterials; }
            set { sharedMaterials = value; ownsMaterials = true; }
        }

        void OwnMaterials()
        {
            if (ownsMaterials) return;
            ownsMaterials = true;
            for (int i = 0; i < slots.Length; i++)
                if (slots[i] != null) slots[i] = new Material(slots[i]) { name = slots[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are dropped and no pixels are kept, unlike Unity's Texture2D, which
        /// allocates a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays its clip for the clip's length in game time.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] float playStart;
        [NonSerialized] bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>
        /// Playback here ends after clip.length seconds of game time, whatever the pitch; in Unity,
        /// a pitch other than 1 changes how long the clip lasts.
        /// </summary>
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy && (loop || Time.time - playStart < clip.length);

        public void Play()
        {
            playing = clip != null;
            playStart = Time.time;
        }

        public void Stop() => playing = false;
    }

    public class AnimationClip : Object { }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    /// <summary>Play records the state; bools and floats are kept for the host to read.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] string state = "";
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0f;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        float startLifetime = 5f;
        bool emissionEnabled = true;

        public bool isPlaying => playing;
        public void Play() => playing = true;
        /// <summary>
        /// Both arguments are ignored and the system only stops counting as playing, whereas Unity
        /// also stops its children and, by default, clears live particles.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmittingAndClear) => playing = false;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value.constant; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    [Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        /// <summary>
        /// UsePlayerSettings always resolves to Forward here; Unity resolves it from the player
        /// settings and from what the hardware supports.
        /// </summary>
        public RenderingPath actualRenderingPath => renderingPath == RenderingPath.UsePlayerSettings ? RenderingPath.Forward : renderingPath;
    }

    public class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
    }

    /// <summary>Flat terrain: a size, texture layers and their alphamap weights.</summary>
    public class TerrainData : Object
    {
        float[,,] alphamaps = new float[1, 1, 0];
        TerrainLayer[] layers = new TerrainLayer[0];

        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);
        public int alphamapWidth => alphamaps.GetLength(1);
        public int alphamapHeight => alphamaps.GetLength(0);
        public int alphamapResolution
        {
            get => alphamapWidth;
            set => alphamaps = new float[value, value, layers.Length];
        }

        public TerrainLayer[] terrainLayers
        {
            get => layers;
            set { layers = value; alphamaps = new float[alphamapHeight, alphamapWidth, value.Length]; }
        }

        /// <summary>Indexed [y, x, layer], as Unity lays them out.</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            float[,,] result = new float[height, width, layers.Length];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < layers.Length; l++)
                        result[j, i, l] = alphamaps[y + j, x + i, l];
            return result;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++)
                        alphamaps[y + j, x + i, l] = map[j, i, l];
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        public static Terrain activeTerrain => Object.FindObjectOfType<Terrain>();
    }
}
