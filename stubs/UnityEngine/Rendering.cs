// Stand-in for Unity's rendering types: renderers, materials, textures, sprites, meshes and text
// meshes as plain state holders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] materialList = new Material[0];

        // A renderer without a material gets a blank one when first asked, shared by its copies.
        public Material sharedMaterial
        {
            get
            {
                if (materialList.Length == 0) materialList = new Material[] { new Material() };
                return materialList[0];
            }
            set
            {
                if (materialList.Length == 0) materialList = new Material[1];
                materialList[0] = value;
            }
        }

        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        public Material[] materials
        {
            get
            {
                if (materialList.Length == 0) materialList = new Material[] { new Material() };
                return (Material[])materialList.Clone();
            }
            set { materialList = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality;
    }

    public enum SkinQuality
    {
        Auto = 0,
        Bone4 = 4
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Texture mainTexture
        {
            get { object t; return properties.TryGetValue("_MainTex", out t) ? (Texture)t : null; }
            set { SetTexture("_MainTex", value); }
        }

        public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }

        public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }

        public Color color
        {
            get { object c; return properties.TryGetValue("_Color", out c) ? (Color)c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_Offset"] = offset; }
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    // Holds the bytes it was loaded from; encoding gives them back.
    public class Texture2D : Texture
    {
        byte[] data = new byte[0];

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
        }

        public bool LoadImage(byte[] data)
        {
            this.data = (byte[])data.Clone();
            return data.Length > 0;
        }

        public byte[] EncodeToPNG()
        {
            return (byte[])data.Clone();
        }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        public void RecalculateNormals()
        {
        }
    }
}
