// Stand-in for Unity's rendering types (textures, sprites, materials, shaders, meshes, renderers, lights,
// RenderSettings, Gizmos, Gradient, TextMesh, Font): plain state that nothing draws; data files set their fields.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
    }

    public class RenderTexture : Texture
    {
        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>Frees the texture's GPU memory; the stand-in holds none.</summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Rect rect;
        public Texture2D texture;
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name (one object per name).</summary>
        public static Shader Find(string name)
        {
            // Any name yields a shader here, created on its first request; Unity's Shader.Find
            // returns null for a shader it cannot find.
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        /// <summary>A material always has a shader: "Standard" unless its data or constructor names another.</summary>
        public Shader shader = Shader.Find("Standard");
        public Color color = Color.white;
        public Vector2 mainTextureScale = new Vector2(1f, 1f);
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Unity's Material has no public parameterless constructor; this one keeps the field
        /// defaults, including the "Standard" shader.
        /// </summary>
        public Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTextureScale = source.mainTextureScale;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }

        internal void CopyFrom(MaterialPropertyBlock other)
        {
            colors.Clear();
            floats.Clear();
            foreach (KeyValuePair<string, Color> kv in other.colors) colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, float> kv in other.floats) floats[kv.Key] = kv.Value;
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// These are plain fields, so a caller gets the mesh's own array; Unity's mesh properties
        /// return copies that take effect only when assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Color[] colors = new Color[0];

        /// <summary>Face normals averaged at each vertex.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        /// <summary>
        /// A plain field: reading it makes no copy, unlike Unity's MeshFilter.mesh, which
        /// duplicates the shared mesh on first access.
        /// </summary>
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>
        /// A plain field, so writes into this array reach the renderer directly, whereas Unity's
        /// sharedMaterials getter returns a fresh copy of the array.
        /// </summary>
        public Material[] sharedMaterials = new Material[0];
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        public bool receiveShadows = true;
        [NonSerialized] private Material[] instanceMaterials;
        [NonSerialized] private readonly MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
                instanceMaterials = null;
            }
        }

        /// <summary>This renderer's own copies of its shared materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (instanceMaterials == null)
                {
                    instanceMaterials = new Material[sharedMaterials.Length];
                    for (int i = 0; i < sharedMaterials.Length; i++)
                        instanceMaterials[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
                }
                return instanceMaterials;
            }
            set
            {
                sharedMaterials = value;
                instanceMaterials = value;
            }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set
            {
                if (sharedMaterials.Length == 0) sharedMaterials = new Material[1];
                sharedMaterials[0] = value;
                Material[] m = materials;
                m[0] = value;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) { properties.CopyFrom(propertyBlock); }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { propertyBlock.CopyFrom(properties); }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1f;
        public Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = Color.gray;
        public static Color fogColor = Color.gray;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }

    /// <summary>Colour keys and alpha keys along 0..1, blended linearly.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];

        private static float Fraction(float from, float to, float time)
        {
            return from != to ? Mathf.Clamp01((time - from) / (to - from)) : 0f;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
            {
                c = colorKeys[0].color;
                for (int i = 0; i < colorKeys.Length; i++)
                {
                    if (time <= colorKeys[i].time)
                    {
                        c = i == 0 ? colorKeys[0].color : Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color,
                            Fraction(colorKeys[i - 1].time, colorKeys[i].time, time));
                        break;
                    }
                    c = colorKeys[i].color;
                }
            }
            float a = 1f;
            if (alphaKeys != null && alphaKeys.Length > 0)
            {
                a = alphaKeys[0].alpha;
                for (int i = 0; i < alphaKeys.Length; i++)
                {
                    if (time <= alphaKeys[i].time)
                    {
                        a = i == 0 ? alphaKeys[0].alpha : Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha,
                            Fraction(alphaKeys[i - 1].time, alphaKeys[i].time, time));
                        break;
                    }
                    a = alphaKeys[i].alpha;
                }
            }
            return new Color(c.r, c.g, c.b, a);
        }
    }

    public class Font : Object
    {
        public Material material;
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public TextAnchor anchor;
        public Color color = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
