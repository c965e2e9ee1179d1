/*
 * Draws the typing text across a fixed set of TMP_Text rows, masks part of each untyped row with
 * animated sprites, and places a blinking cursor and a timed error highlight over the current
 * character. TextForPlayer drives it through Render when the row window changes and through
 * SetTypedCharacterCount after each correct key, and TextComparer calls ShowInputError on a wrong
 * key. Row markup comes from TypingTextMask, while the cursor and error markers are positioned
 * from the laid-out character info of the current row. Cursor placement is deferred to LateUpdate
 * through a dirty flag. ValidateRows must pass before rendering starts.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Code.TypingLogic
{
    public class DisplayText : MonoBehaviour
    {
        [Header("Text visibility")]

        [SerializeField, Range(0f, 100f)]
        private float _visiblePercent = 100f;

        [Header("Text colors")]
        [SerializeField] private Color _typedColor = Color.black;
        [SerializeField] private Color _untypedColor = new Color32(57, 110, 172, 255);
        [SerializeField] private Color _cursorColor = Color.black;
        /// <summary>
        /// Length of one fade of the cursor between full alpha and 0.1; the yoyo loop repeats it
        /// forever.
        /// </summary>
        [SerializeField, Min(0.05f)] private float _cursorBlinkDuration = 0.45f;
        [SerializeField] private Color _errorColor = new Color32(204, 16, 43, 255);
        /// <summary>
        /// Seconds the error pulse stays before ClearInputError removes it.
        /// </summary>
        [SerializeField, Min(0.05f)] private float _errorDuration = 0.37333333f;
        /// <summary>
        /// Together with _firstFrame and _framesPerSecond, forms the anim attribute of every
        /// placeholder sprite tag; ValidateRows checks it against the sprite asset.
        /// </summary>
        [SerializeField, Min(0)] private int _lastFrame = 5;
        [SerializeField, Min(1)] private int _framesPerSecond = 12;

        [Header("Character layout")]
        [SerializeField, Min(0.1f)] private float _characterWidth = 0.65f;

        [Header("Typing cursor")]
        [SerializeField] private Image _cursor;

        [Header("Input error")]
        [SerializeField] private Image _errorHighlight;
        [SerializeField] private Image _errorUnderline;
        [SerializeField] private CanvasGroup _errorOpacity;

        [Header("Animated placeholder")]
        [SerializeField] private TMP_SpriteAsset _maskSpriteAsset;
        [SerializeField, Min(0)] private int _firstFrame;

        /// <summary>
        /// Text slots from top to bottom; slot i shows reader row _firstVisibleRow + i.
        /// </summary>
        public TMP_Text[] Rows;
        public int RowCapacity => Rows.Length;

        private TextReader _reader;
        private int _firstVisibleRow;
        private int _currentRow;
        private int _typedCharacterCount;
        /// <summary>
        /// Slots at or beyond this count are cleared.
        /// </summary>
        private int _visibleRowCount;
        private bool _completed;
        private readonly TypingTextMask _mask = new TypingTextMask();
        /// <summary>
        /// Holds -1 while no error pulse is shown; otherwise it is the character index drawn in the
        /// error color.
        /// </summary>
        private int _errorSymbolIndex = -1;
        /// <summary>
        /// These hold the values last applied by RefreshRows, and LateUpdate compares them to
        /// detect Inspector edits.
        /// </summary>
        private float _lastVisiblePercent;
        private Color _lastTypedColor;
        private Color _lastUntypedColor;
        private Sequence _errorTween;
        private Tween _cursorTween;
        /// <summary>
        /// Set whenever rows or error state change, so LateUpdate repositions the cursor at most
        /// once per frame.
        /// </summary>
        private bool _cursorDirty;
        /// <summary>
        /// True during the short gap between hiding an old error pulse and showing a new one. It
        /// blocks the cursor and absorbs further error calls.
        /// </summary>
        private bool _errorRestartPending;

        /// <summary>
        /// Throws instead of rendering with a bad setup. It needs at least two distinct, non-null
        /// rows and a frame range inside the sprite table; for example, with 6 sprites, _lastFrame
        /// may be 5 at most.
        /// </summary>
        public void ValidateRows()
        {
            if (Rows == null || Rows.Length < 2)
                throw new InvalidOperationException("DisplayText requires at least two Rows.");

            var rows = new HashSet<TMP_Text>();
            foreach (var row in Rows)
                if (row == null || !rows.Add(row))
                    throw new InvalidOperationException("Assign a separate text component to every row.");
            if (_maskSpriteAsset == null)
                throw new InvalidOperationException("Assign a Mask Sprite Asset to DisplayText.");
            int frameCount = _maskSpriteAsset.spriteCharacterTable.Count;
            if (_firstFrame < 0 || _lastFrame < _firstFrame || _lastFrame >= frameCount)
                throw new InvalidOperationException("The placeholder frame range is invalid.");
        }

        public void Render(TextReader reader, int firstRow, int currentRow, bool completed)
        {
            ClearInputError();
            _reader = reader;
            _firstVisibleRow = firstRow;
            _currentRow = currentRow;
            _completed = completed;
            // A new window or row starts with nothing typed on the current row.
            _typedCharacterCount = 0;
            // Shows rows up to one past the current row, capped by the slot count and by the rows
            // left. Example: 3 slots, 10 rows, first 4 and current 5 gives min(3, min(6, 3)) = 3.
            // First 8 and current 9 gives min(3, min(2, 3)) = 2, so the last slot is blank.
            _visibleRowCount = Math.Min(Rows.Length, Math.Min(reader.RowCount - firstRow, currentRow - firstRow + 2));
            RefreshRows();
        }

        public void SetTypedCharacterCount(int count)
        {
            ClearInputError();
            _typedCharacterCount = count;
            // Accepting a key changes only the current row, so only its slot is redrawn; the
            // cursor follows in LateUpdate.
            if (_reader == null || _completed) return;
            RenderRow(_currentRow - _firstVisibleRow);
            _cursorDirty = true;
        }

        public void SetVisibility(float percent)
        {
            _visiblePercent = Mathf.Clamp(percent, 0f, 100f);
            RefreshRows();
        }

        public void ShowInputError()
        {
            // Does nothing when a marker component is missing or there is no current character.
            if (!isActiveAndEnabled || _reader == null || _completed || _errorHighlight == null || _errorUnderline == null || _errorOpacity == null) return;
            // While a restart is waiting for its delay, further wrong keys are ignored.
            if (_errorRestartPending) return;
            // Puts the highlight box over the current character; if that character is not laid
            // out, no error is shown.
            if (!PositionCurrentCell(_errorHighlight.rectTransform, false)) return;
            HideCursor();
            // A pulse that is still running means this is a repeat error, which is shown by
            // briefly removing the old pulse.
            bool restarting = _errorTween != null && _errorTween.IsActive();
            _errorTween?.Kill();
            // Letters are shown in the error color in the text itself, so the box is used only for
            // non-letters such as spaces or punctuation.
            bool letter = char.IsLetter(_reader.GetRow(_currentRow), _typedCharacterCount);
            _errorHighlight.enabled = !letter;
            _errorHighlight.color = new Color(_errorColor.r, _errorColor.g, _errorColor.b, 0.4f);
            _errorUnderline.color = _errorColor;
            _errorTween = DOTween.Sequence();
            // On a repeat, the old pulse is removed and the row is redrawn without it, then the
            // pulse comes back 0.04 s later, so consecutive errors visibly flash.
            if (restarting)
            {
                _errorRestartPending = true;
                _errorSymbolIndex = -1;
                _errorHighlight.gameObject.SetActive(false);
                RenderRow(_currentRow - _firstVisibleRow);
                _errorTween.AppendInterval(0.04f).AppendCallback(ShowErrorPulse);
            }
            else ShowErrorPulse();
            // Both paths end with ClearInputError after _errorDuration, which also marks the
            // cursor for redisplay.
            _errorTween.AppendInterval(_errorDuration).OnComplete(ClearInputError);
        }

        /// <summary>
        /// Marks the current character as the error index and redraws the row so TypingTextMask
        /// colors it, then shows the box at full opacity.
        /// </summary>
        private void ShowErrorPulse()
        {
            _errorRestartPending = false;
            _errorSymbolIndex = _typedCharacterCount;
            RenderRow(_currentRow - _firstVisibleRow);
            _errorHighlight.gameObject.SetActive(true);
            _errorOpacity.alpha = 1f;
        }

        /// <summary>
        /// Places a marker over the current character and returns false if the row is off screen,
        /// the text is complete or the character has no laid-out glyph. ForceMeshUpdate makes
        /// textInfo reflect the latest text. The mask emits one element per surrogate pair, so
        /// typed UTF-16 units are converted to a display index. For 'a', an emoji pair and 'b' with
        /// 3 units typed, the index becomes 2. If only the high half of a pair counts as typed, the
        /// loop stops on that pair.
        /// </summary>
        private bool PositionCurrentCell(RectTransform marker, bool underline)
        {
            if (_reader == null || _completed || _currentRow < _firstVisibleRow || _currentRow - _firstVisibleRow >= Rows.Length) return false;
            TMP_Text label = Rows[_currentRow - _firstVisibleRow];
            label.ForceMeshUpdate();
            string original = _reader.GetRow(_currentRow);
            int displayIndex = 0, index = 0;
            while (index < _typedCharacterCount)
            {
                if (char.IsHighSurrogate(original[index]) && index + 1 < original.Length && char.IsLowSurrogate(original[index + 1]))
                {
                    if (index + 1 >= _typedCharacterCount) break;
                    index++;
                }
                index++;
                displayIndex++;
            }
            if (displayIndex >= label.textInfo.characterCount) return false;
            var info = label.textInfo.characterInfo[displayIndex];
            // Width is one monospace cell; height is at least 1.3 times the font size, or the
            // glyph's line height if that is taller.
            float width = label.fontSize * _characterWidth;
            float height = Mathf.Max(label.fontSize * 1.3f, info.ascender - info.descender);
            marker.SetParent(label.rectTransform, false);
            marker.anchorMin = marker.anchorMax = label.rectTransform.pivot;
            marker.pivot = new Vector2(0.5f, 0.5f);
            // Centers the marker half a cell left of the glyph's xAdvance. In underline mode it is
            // a 5-unit bar moved down near the bottom of the cell.
            marker.anchoredPosition = new Vector2(
                info.xAdvance - width * 0.5f,
                (info.ascender + info.descender) * 0.5f - (underline ? height * 0.5f - 2.5f : 0f));
            marker.sizeDelta = new Vector2(width + 4f, underline ? 5f : height);
            return true;
        }

        private void RefreshCursor()
        {
            _cursorDirty = false;
            HideCursor();
            // The cursor is always hidden first. It is shown again only when no error pulse or
            // pending restart exists and it can be placed under the current character, and the
            // blink tween restarts each time.
            if (_cursor == null || !isActiveAndEnabled || _errorSymbolIndex >= 0 || _errorRestartPending || !PositionCurrentCell(_cursor.rectTransform, true)) return;
            _cursor.color = _cursorColor;
            _cursor.gameObject.SetActive(true);
            _cursorTween = _cursor.DOFade(0.1f, _cursorBlinkDuration).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
        }

        private void HideCursor()
        {
            _cursorTween?.Kill();
            _cursorTween = null;
            if (_cursor != null) _cursor.gameObject.SetActive(false);
        }

        private void ClearInputError()
        {
            bool pulseWasActive = _errorSymbolIndex >= 0;
            _errorSymbolIndex = -1;
            _errorRestartPending = false;
            _errorTween?.Kill();
            _errorTween = null;
            if (_errorHighlight != null) _errorHighlight.gameObject.SetActive(false);
            // Redraws the row only if a pulse was drawn into it, which removes the error color.
            if (pulseWasActive && _reader != null && !_completed && isActiveAndEnabled)
                RenderRow(_currentRow - _firstVisibleRow);
            _cursorDirty = true;
        }

        private void OnEnable() => RefreshRows();

        private void LateUpdate()
        {
            // Picks up Inspector changes to visibility or colors without any outside call.
            if (_reader != null && (_lastVisiblePercent != _visiblePercent || _lastTypedColor != _typedColor || _lastUntypedColor != _untypedColor)) RefreshRows();
            if (_cursorDirty) RefreshCursor();
        }

        private void OnDisable()
        {
            // Kills tweens and stops sprite animations so nothing keeps running while the object
            // is disabled.
            ClearInputError();
            HideCursor();
            if (Rows == null) return;
            foreach (var row in Rows) if (row != null) StopSpriteAnimations(row);
        }

        private void RefreshRows()
        {
            if (_reader == null) return;
            _lastVisiblePercent = _visiblePercent;
            _lastTypedColor = _typedColor;
            _lastUntypedColor = _untypedColor;
            for (int slot = 0; slot < Rows.Length; slot++)
                RenderRow(slot);
            _cursorDirty = true;
        }

        private void RenderRow(int slot)
        {
            // Resets each label to the settings the mask markup relies on: a white base color so
            // the color tags decide the color, rich text, no wrapping, and the mask sprite asset.
            // Running sprite animations are stopped before the text is replaced.
            TMP_Text label = Rows[slot];
            StopSpriteAnimations(label);
            label.color = Color.white;
            label.enableVertexGradient = false;
            label.richText = true;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.overflowMode = TextOverflowModes.Overflow;
            label.spriteAsset = _maskSpriteAsset;
            label.maxVisibleCharacters = int.MaxValue;
            if (slot >= _visibleRowCount)
            {
                label.text = string.Empty;
            }
            else
            {
                int rowIndex = _firstVisibleRow + slot;
                string original = _reader.GetRow(rowIndex);
                // Rows above the current one, and every row after completion, count as fully
                // typed; rows below count as untyped.
                int typedCount = _completed || rowIndex < _currentRow ? original.Length : rowIndex == _currentRow ? _typedCharacterCount : 0;
                // The anim attribute holds the first frame, the last frame and the frame rate.
                string spriteTag = $"<sprite anim=\"{_firstFrame},{_lastFrame},{_framesPerSecond}\">";
                // The error index applies only to the current row.
                label.text = _mask.Build(original, rowIndex, typedCount, _visiblePercent, spriteTag, _characterWidth, _typedColor, _untypedColor, rowIndex == _currentRow ? _errorSymbolIndex : -1, _errorColor);
            }
            // Forces TMP to rebuild the mesh with the new text.
            label.havePropertiesChanged = true;
            label.SetAllDirty();
        }

        private void StopSpriteAnimations(TMP_Text label)
        {
            var animator = label.GetComponent<TMP_SpriteAnimator>();
            if (animator != null) animator.StopAllAnimations();
        }
    }
}
