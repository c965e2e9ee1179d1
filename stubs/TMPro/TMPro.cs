// Stand-in for TextMeshPro: TMP_Text and TextMeshProUGUI keep their text, and ForceMeshUpdate
// fills textInfo from its rich text. A <sprite> tag is one character, text inside <noparse> is
// literal, other tags are none, and each character gets a place from the font size or <mspace>.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextWrappingModes
    {
        NoWrap,
        Normal,
    }

    public enum TextOverflowModes
    {
        Overflow,
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public float xAdvance;
        public float ascender;
        public float descender;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
    }

    public class TMP_Text : Graphic
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private float _fontSize = 36f;
        [SerializeField] private bool _richText = true;
        [SerializeField] private bool _enableVertexGradient;
        [SerializeField] private int _maxVisibleCharacters = 99999;
        [SerializeField] private TextWrappingModes _textWrappingMode = TextWrappingModes.Normal;
        [SerializeField] private TextOverflowModes _overflowMode;
        [SerializeField] private TMP_SpriteAsset _spriteAsset;
        private readonly TMP_TextInfo _textInfo = new TMP_TextInfo();

        public string text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                havePropertiesChanged = true;
            }
        }

        public float fontSize { get => _fontSize; set => _fontSize = value; }
        public bool richText { get => _richText; set => _richText = value; }
        public bool enableVertexGradient { get => _enableVertexGradient; set => _enableVertexGradient = value; }
        public int maxVisibleCharacters { get => _maxVisibleCharacters; set => _maxVisibleCharacters = value; }
        public TextWrappingModes textWrappingMode { get => _textWrappingMode; set => _textWrappingMode = value; }
        public TextOverflowModes overflowMode { get => _overflowMode; set => _overflowMode = value; }
        public TMP_SpriteAsset spriteAsset { get => _spriteAsset; set => _spriteAsset = value; }
        public bool havePropertiesChanged { get; set; }
        public TMP_TextInfo textInfo => _textInfo;

        /// <summary>
        /// Fills {0} with the number.
        /// </summary>
        public void SetText(string sourceText, float arg0) =>
            text = sourceText.Replace("{0}", arg0.ToString(CultureInfo.InvariantCulture));

        public void ForceMeshUpdate()
        {
            var characters = new List<TMP_CharacterInfo>();
            float x = -rectTransform.rect.width * rectTransform.pivot.x;
            float monospace = 0f;
            bool literal = false;
            for (int index = 0; index < _text.Length; index++)
            {
                char character = _text[index];
                if (_richText && character == '<')
                {
                    int end = _text.IndexOf('>', index);
                    string tag = end < 0 ? null : _text.Substring(index + 1, end - index - 1);
                    if (literal && tag == "/noparse")
                    {
                        literal = false;
                        index = end;
                        continue;
                    }
                    if (!literal && tag != null)
                    {
                        index = end;
                        if (tag == "noparse") literal = true;
                        else if (tag.StartsWith("mspace=", StringComparison.Ordinal)) monospace = ReadSize(tag.Substring(7));
                        else if (tag == "/mspace") monospace = 0f;
                        // Any tag is dropped, even one TextMeshPro does not know, which
                        // TextMeshPro would show as plain text.
                        if (!tag.StartsWith("sprite", StringComparison.Ordinal)) continue;
                        character = '#';
                    }
                }
                // Every character advances by half the font size, or by the mspace width, instead
                // of its glyph's advance from the font. The ascender and descender are fixed
                // fractions of the font size, and nothing wraps, whatever textWrappingMode says.
                x += monospace > 0f ? monospace : _fontSize * 0.5f;
                characters.Add(new TMP_CharacterInfo
                {
                    character = character,
                    xAdvance = x,
                    ascender = _fontSize * 0.8f,
                    descender = -_fontSize * 0.2f,
                });
            }
            _textInfo.characterCount = characters.Count;
            if (_textInfo.characterInfo.Length < characters.Count) _textInfo.characterInfo = new TMP_CharacterInfo[characters.Count];
            characters.CopyTo(_textInfo.characterInfo);
            havePropertiesChanged = false;
        }

        private float ReadSize(string value)
        {
            bool em = value.EndsWith("em", StringComparison.Ordinal);
            float size = float.Parse(em ? value.Substring(0, value.Length - 2) : value, CultureInfo.InvariantCulture);
            return em ? size * _fontSize : size;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_SpriteCharacter
    {
        public string name;
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public List<TMP_SpriteCharacter> spriteCharacterTable = new List<TMP_SpriteCharacter>();
    }

    /// <summary>
    /// Nothing is drawn, so there are no sprite animations to stop.
    /// </summary>
    public class TMP_SpriteAnimator : MonoBehaviour
    {
        public void StopAllAnimations()
        {
        }
    }
}
