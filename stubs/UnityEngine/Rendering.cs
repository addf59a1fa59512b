// Stand-in for Unity's rendering types. Nothing is drawn: renderers, materials, textures and
// sprites only keep their state (Texture2D really stores its pixels).
using System;

namespace UnityEngine;

public class Renderer : Component
{
    [SerializeField] private bool m_enabled = true;
    [SerializeField] private Material m_material;
    [SerializeField] private string m_sortingLayerName = "Default";
    [SerializeField] private int m_sortingOrder;
    private bool m_materialIsInstance;

    public bool enabled { get => m_enabled; set => m_enabled = value; }

    public Material sharedMaterial
    {
        get { return m_material; }
        set
        {
            m_material = value;
            m_materialIsInstance = false;
        }
    }

    // First read makes a copy of the shared material for this renderer, as in Unity.
    public Material material
    {
        get
        {
            if (!m_materialIsInstance && m_material != null)
            {
                m_material = new Material(m_material) { name = m_material.name + " (Instance)" };
                m_materialIsInstance = true;
            }
            return m_material;
        }
        set
        {
            m_material = value;
            m_materialIsInstance = true;
        }
    }

    public string sortingLayerName { get => m_sortingLayerName; set => m_sortingLayerName = value; }
    public int sortingOrder { get => m_sortingOrder; set => m_sortingOrder = value; }

    // World AABB of a unit quad/cube scaled by lossyScale, turned by the rotation, at the position.
    public Bounds bounds
    {
        get
        {
            Transform t = transform;
            // Only the transform's scale, rotation and position are used; for a SpriteRenderer the
            // sprite's size and pivot are ignored, unlike Unity, where the bounds follow the
            // sprite.
            Vector3 s = t.lossyScale * 0.5f;
            Quaternion q = t.rotation;
            Vector3 ax = q * new Vector3(s.x, 0f, 0f);
            Vector3 ay = q * new Vector3(0f, s.y, 0f);
            Vector3 az = q * new Vector3(0f, 0f, s.z);
            Vector3 extents = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(t.position, extents * 2f);
        }
    }
}

public class MeshRenderer : Renderer
{
}

public sealed class SpriteRenderer : Renderer
{
    [SerializeField] private Sprite m_sprite;
    [SerializeField] private Color m_color = Color.white;

    public Sprite sprite { get => m_sprite; set => m_sprite = value; }
    public Color color { get => m_color; set => m_color = value; }
}

public sealed class ParticleSystemRenderer : Renderer
{
}

public class Material : Object
{
    private Color m_color = Color.white;
    private Texture m_mainTexture;

    // Host-facing: Unity's Material(string) takes shader source; here it is the material's name.
    public Material(string name)
    {
        this.name = name;
    }

    public Material(Material source)
    {
        name = source.name;
        m_color = source.m_color;
        m_mainTexture = source.m_mainTexture;
    }

    public Color color { get => m_color; set => m_color = value; }
    public Texture mainTexture { get => m_mainTexture; set => m_mainTexture = value; }
}

public class Texture : Object
{
    public virtual int width => 0;
    public virtual int height => 0;
}

public enum TextureFormat
{
    RGB24 = 3,
    RGBA32 = 4,
    ARGB32 = 5
}

// Pixels are stored as Color32, row by row from the bottom; out-of-range coordinates clamp.
public class Texture2D : Texture
{
    private readonly int m_width;
    private readonly int m_height;
    private readonly TextureFormat m_format;
    private Color32[] m_pixels;

    public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
    {
    }

    public Texture2D(int width, int height, TextureFormat format, bool mipmap)
    {
        m_width = Math.Max(width, 1);
        m_height = Math.Max(height, 1);
        // The format is only recorded and mipmap is ignored: pixels keep their alpha even for
        // RGB24, where Unity would read alpha back as 1.
        m_format = format;
        m_pixels = new Color32[m_width * m_height];
    }

    public override int width => m_width;
    public override int height => m_height;
    public TextureFormat format => m_format;

    private int Index(int x, int y)
    {
        return Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1);
    }

    /// <summary>
    /// Out-of-range coordinates always clamp here, whereas Unity clamps or repeats them according
    /// to the texture's wrapMode.
    /// </summary>
    public Color GetPixel(int x, int y) => m_pixels[Index(x, y)];
    public void SetPixel(int x, int y, Color color) { m_pixels[Index(x, y)] = color; }
    public Color32[] GetPixels32() => (Color32[])m_pixels.Clone();

    public Color[] GetPixels()
    {
        return Array.ConvertAll(m_pixels, c => (Color)c);
    }

    public void SetPixels32(Color32[] colors)
    {
        CheckLength(colors.Length);
        m_pixels = (Color32[])colors.Clone();
    }

    public void SetPixels(Color[] colors)
    {
        CheckLength(colors.Length);
        m_pixels = Array.ConvertAll(colors, c => (Color32)c);
    }

    private void CheckLength(int length)
    {
        if (length != m_pixels.Length)
        {
            throw new ArgumentException("Array size must be at least width*height");
        }
    }

    /// <summary>
    /// Does nothing, since reads come straight from the stored array; Unity needs Apply to upload
    /// changed pixels to the GPU.
    /// </summary>
    public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
    {
    }

    internal override Object CloneAsset()
    {
        Texture2D copy = (Texture2D)base.CloneAsset();
        copy.m_pixels = (Color32[])m_pixels.Clone();
        return copy;
    }
}

public sealed class Sprite : Object
{
    private Texture2D m_texture;
    private Rect m_rect;
    private Vector2 m_pivot;

    // Host-facing (Unity's constructor is not public).
    public Sprite()
    {
    }

    public Texture2D texture => m_texture;
    public Rect rect => m_rect;

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
    {
        // pixelsPerUnit is dropped and the pivot is only stored, so the sprite has no size in
        // world units; in Unity these set the sprite's bounds.
        return new Sprite { m_texture = texture, m_rect = rect, m_pivot = pivot };
    }
}

public class TextAsset : Object
{
    private readonly string m_text;

    // Host-facing.
    public TextAsset() : this("")
    {
    }

    public TextAsset(string text)
    {
        m_text = text ?? "";
    }

    public string text => m_text;

    public override string ToString()
    {
        return m_text;
    }
}
