// Stand-in for TMPro.TMP_Text, the base of the TextMesh Pro text components (TextMesh Pro, com.unity.textmeshpro).
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected float m_characterSpacing;
        [SerializeField] protected float m_wordSpacing;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        private TMP_TextInfo m_textInfo;

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public void SetText(string sourceText) => text = sourceText;

        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public virtual Material fontSharedMaterial { get => m_sharedMaterial; set => m_sharedMaterial = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMin { get => m_fontSizeMin; set => m_fontSizeMin = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public float characterSpacing { get => m_characterSpacing; set => m_characterSpacing = value; }
        public float wordSpacing { get => m_wordSpacing; set => m_wordSpacing = value; }
        public float lineSpacing { get => m_lineSpacing; set => m_lineSpacing = value; }
        public int maxVisibleCharacters { get => m_maxVisibleCharacters; set => m_maxVisibleCharacters = value; }

        /// <summary>
        /// Only characterCount is filled, unlike TextMesh Pro's full character, word and line data.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                m_textInfo ??= new TMP_TextInfo();
                m_textInfo.characterCount = GetParsedText().Length;
                return m_textInfo;
            }
        }

        /// <summary>
        /// Strips any '&lt;...&gt;' span with text inside, known tag or not, while TextMesh Pro
        /// strips only the rich text tags it recognizes.
        /// </summary>
        public string GetParsedText()
        {
            if (m_text.IndexOf('<') < 0)
            {
                return m_text;
            }
            var result = new StringBuilder(m_text.Length);
            int i = 0;
            while (i < m_text.Length)
            {
                int close = m_text[i] == '<' ? m_text.IndexOf('>', i + 1) : -1;
                if (close > i + 1)
                {
                    i = close + 1;
                    continue;
                }
                result.Append(m_text[i]);
                i++;
            }
            return result.ToString();
        }

        /// <summary>
        /// Does nothing here, whereas TextMesh Pro rebuilds the mesh and text info.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }

        public virtual void UpdateMeshPadding()
        {
        }

        /// <summary>
        /// Estimated from character counts, not glyph metrics: a longest line of 10 characters at
        /// size 36 with no spacing gives 10 × 18 = 180.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in GetParsedText().Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * (m_fontSize * 0.5f + m_characterSpacing * m_fontSize * 0.01f);
            }
        }

        public float preferredHeight
        {
            get
            {
                string parsed = GetParsedText();
                int lines = parsed.Length == 0 ? 0 : parsed.Split('\n').Length;
                return lines * m_fontSize * (1.2f + m_lineSpacing * 0.01f);
            }
        }

        float ILayoutElement.minWidth => 0f;
        float ILayoutElement.flexibleWidth => -1f;
        float ILayoutElement.minHeight => 0f;
        float ILayoutElement.flexibleHeight => -1f;
        int ILayoutElement.layoutPriority => 0;
    }
}
