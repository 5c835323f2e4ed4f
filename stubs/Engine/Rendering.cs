// Plain stand-in for the Unity engine, not the engine: textures, sprites, renderers, canvas, audio and
// curves only hold their values; nothing is drawn or played.
using System;
using UnityEngine.Experimental.Rendering;

namespace UnityEngine.Experimental.Rendering
{
    public enum DefaultFormat { LDR, HDR }
    [Flags] public enum TextureCreationFlags { None = 0, MipChain = 1 }
}

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    // Pixels row by row from the bottom-left corner, as in the engine.
    public class Texture2D : Texture
    {
        readonly int w, h;
        readonly Color32[] pixels;

        public Texture2D(int width, int height, DefaultFormat format, TextureCreationFlags flags)
        {
            w = width;
            h = height;
            pixels = new Color32[width * height];
        }

        public override int width => w;
        public override int height => h;
        /// <summary>
        /// Coordinates outside the texture are always clamped to the edge pixel, while Unity clamps
        /// or repeats them according to the texture's wrapMode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)];
        public void SetPixels32(Color32[] colors) => colors.CopyTo(pixels, 0);
        public void Apply() { }
    }

    // A blank placeholder picture.
    public class Sprite : Object { }

    public class Material : Object
    {
        Material() { }
        public Material(Material source) { mainTextureScale = source.mainTextureScale; mainTextureOffset = source.mainTextureOffset; }
        internal static Material CreateDefault() => new Material();
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material material { get => m_Material ??= Material.CreateDefault(); set => m_Material = value; }
        /// <summary>
        /// This returns the same instance as material, so writes through either are shared, while
        /// in Unity material gives a per-renderer copy and sharedMaterial the asset itself.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The point is returned unchanged, with none of the camera projection that Unity applies.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public class ParticleSystem : Component
    {
        bool playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
        public void Stop() { }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }
        public Keyframe[] keys => (Keyframe[])(m_Keys ?? new Keyframe[0]).Clone();
    }
}
