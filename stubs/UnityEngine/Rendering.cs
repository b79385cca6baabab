// Stand-in for Unity's drawing and sound (UnityEngine): nothing is drawn or heard. Cameras convert
// coordinates, materials and renderers keep what is set on them, sounds and effects are "playing"
// for their length.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic camera looking along +z over a 1280 x 800 screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public Color backgroundColor;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture;
        public float aspect => (float)Screen.width / Screen.height;
        public static Camera main => Engine.LiveComponents().OfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (w.y - c.y) / (2 * orthographicSize) + 0.5f, w.z - c.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader s) { shader = s; }
        public Material(Material m) { shader = m.shader; color = m.color; mainTexture = m.mainTexture; values = new Dictionary<string, object>(m.values); }
        public void SetVector(string n, Vector4 v) => values[n] = v;
        public void SetFloat(string n, float v) => values[n] = v;
        public void SetColor(string n, Color v) => values[n] = v;
        public void SetInt(string n, int v) => values[n] = v;
        public Vector4 GetVector(string n) => values.TryGetValue(n, out object v) ? (Vector4)v : default;
        public float GetFloat(string n) => values.TryGetValue(n, out object v) ? (float)v : 0;
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }
    public class Texture2D : Texture { public Texture2D(int w, int h) { width = w; height = h; } }
    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public void DiscardContents() { }
        public void Release() { }
    }
    public class WebCamTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
    public class Sprite : Object { }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        /// <summary>The renderer's own copy of its material, made on first use, as in Unity.</summary>
        public Material material
        {
            get { if (!ownMaterial) { sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material((Shader)null); ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; ownMaterial = true; }
        }
        [NonSerialized] bool ownMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1, endWidth = 1;
        public bool useWorldSpace = true;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int i, Vector3 p) => positions[i] = p;
        public Vector3 GetPosition(int i) => positions[i];
        public void SetPositions(Vector3[] p) => positions = (Vector3[])p.Clone();
    }

    /// <summary>An effect that is playing for its duration once played.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1;
        [NonSerialized] float endTime = float.NegativeInfinity;
        public bool isPlaying => Time.time < endTime;
        public void Play() => endTime = Time.time + duration;
        public void Stop() => endTime = float.NegativeInfinity;
        public void Clear() { }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency, length = (float)lengthSamples / frequency };
    }

    /// <summary>A channel that is playing for the clip's length over its pitch; nothing is heard.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1, panStereo;
        public bool loop, playOnAwake;
        [NonSerialized] float endTime = float.NegativeInfinity;
        [NonSerialized] float startTime;
        public bool isPlaying => clip != null && (Time.unscaledTime < endTime);
        public float time => isPlaying ? (Time.unscaledTime - startTime) * Mathf.Abs(pitch) : 0;
        public void Play()
        {
            if (clip == null) return;
            startTime = Time.unscaledTime;
            endTime = loop ? float.PositiveInfinity : startTime + clip.length / Mathf.Max(0.01f, Mathf.Abs(pitch));
        }
        public void Stop() => endTime = float.NegativeInfinity;
        public void PlayOneShot(AudioClip c) { }
    }
}
