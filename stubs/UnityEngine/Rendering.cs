// Stand-in for the Unity engine's graphics assets and renderers: blank placeholders with a name (nothing is drawn).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        public Shader(string name) { this.name = name; }
        public static Shader Find(string name) { return new Shader(name); }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = new Color(1, 1, 1, 1);
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); }
        public void CopyPropertiesFromMaterial(Material mat) { shader = mat.shader; color = mat.color; }
    }

    /// <summary>Reading material or materials gives the renderer its own copies, as in Unity.</summary>
    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;
        public Material sharedMaterial { get { return m_Materials.FirstOrDefault(); } set { m_Materials = new[] { value }; instanced = false; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; instanced = false; } }
        public Material material { get { return materials.FirstOrDefault(); } set { m_Materials = new[] { value }; instanced = true; } }
        public Material[] materials
        {
            get
            {
                if (!instanced) { m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); instanced = true; }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value; instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Keeps the bytes it is given; LoadImage reads the size from a PNG header.</summary>
    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }
        public void LoadRawTextureData(byte[] data) { this.data = (byte[])data.Clone(); }

        public bool LoadImage(byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else return false;
            this.data = (byte[])data.Clone();
            return true;
        }
    }

    /// <summary>A placeholder named after its texture; where it was cut from is not kept.</summary>
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    /// <summary>Nothing is drawn: playing leaves no trace.</summary>
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Play(bool withChildren) { }
    }
}
