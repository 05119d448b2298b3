// Stand-in for TextMeshPro (namespace TMPro): the text components and the alignment/font types the
// LorviZa.View3D scripts set. Text is held as plain state; nothing is laid out or drawn. The 3D text brings the
// mesh filter and renderer (with the text's material) it is drawn with, as the engine's component does.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft = 257, Center = 514 }
    public enum HorizontalAlignmentOptions { Center = 2 }
    public enum VerticalAlignmentOptions { Middle = 512 }

    public class TMP_FontAsset : ScriptableObject { }

    public static class TMP_Settings
    {
        public static TMP_FontAsset defaultFontAsset { get; set; } = new TMP_FontAsset();
    }

    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        private TextAlignmentOptions m_Alignment = TextAlignmentOptions.TopLeft;
        public string text { get; set; } = "";
        public float fontSize { get; set; } = 36f;
        public TMP_FontAsset font { get; set; }
        public TextAlignmentOptions alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }
        public HorizontalAlignmentOptions horizontalAlignment
        {
            get => (HorizontalAlignmentOptions)((int)m_Alignment & 0xFF);
            set => m_Alignment = (TextAlignmentOptions)(((int)m_Alignment & ~0xFF) | (int)value);
        }
        public VerticalAlignmentOptions verticalAlignment
        {
            get => (VerticalAlignmentOptions)((int)m_Alignment & ~0xFF);
            set => m_Alignment = (TextAlignmentOptions)(((int)m_Alignment & 0xFF) | (int)value);
        }
        /// <summary>Estimated size of the text: half an em per character, one em per line.</summary>
        public Vector2 GetPreferredValues() => GetPreferredValues(text);
        public Vector2 GetPreferredValues(float width, float height) => GetPreferredValues(text);
        public Vector2 GetPreferredValues(string text)
        {
            string[] lines = (text ?? "").Split('\n');
            int longest = 0;
            foreach (string l in lines) if (l.Length > longest) longest = l.Length;
            return new Vector2(longest * fontSize * 0.5f, lines.Length * fontSize);
        }
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }

        private void Awake()
        {
            if (GetComponent<MeshFilter>() == null) gameObject.AddComponent<MeshFilter>();
            if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"));
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
