// Stand-in for Unity's TextMeshPro package (TMPro): text components holding their text, font,
// material, size and alignment, and the font asset type. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only two alignment values exist in this stub; TextMeshPro's TextAlignmentOptions defines
    /// many more.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Center = 514
    }

    public abstract class TMP_Asset : ScriptableObject
    {
    }

    /// <summary>
    /// Holds no glyph or face data in this stub, unlike TextMeshPro's font asset.
    /// </summary>
    public class TMP_FontAsset : TMP_Asset
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private TMP_FontAsset m_fontAsset;
        [SerializeField] private Material m_fontMaterial;
        [SerializeField] private float m_fontSize = 36f;
        [SerializeField] private TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set { m_fontAsset = value; }
        }

        public virtual Material fontMaterial
        {
            get { return m_fontMaterial; }
            set { m_fontMaterial = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }

        /// <summary>
        /// The alpha of the text's colour.
        /// </summary>
        public float alpha
        {
            get { return color.a; }
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
