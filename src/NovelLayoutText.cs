/*
 * Text layout for a NovelLayer that gives every laid-out character a pooled TextMeshPro text
 * object and a reveal delay. After the base class positions a line, AfterNormalizePosition
 * allocates objects, schedules each character and hides characters past the area edge. Update then
 * advances all characters, and IsAnimate reports whether any is still revealing. Clear returns
 * every object to the pool, and Flush reveals all visible characters at once.
 */
using System;
using System.Collections.Generic;

using DalraDor.Text;

namespace DalraDor
{
    public class NovelLayoutText : LayoutTextRect
    {
        /// <summary>
        /// Multiplier applied to each character's OffsetTime when its delay is set. It is read at
        /// layout time, so a change affects only text added later.
        /// </summary>
        public float OffsetTimeRatio { get; set; } = 0.001f;

        /// <summary>
        /// Every object allocated since the last Clear, kept so that Clear can return them to the
        /// manager.
        /// </summary>
        private List<FontText> TextObjects = new List<FontText>();

        private NovelLayer OwnerLayer;

        public bool IsAnimate { get; private set; }

        /// <summary>
        /// Added to every character's delay; this class leaves it at 0.
        /// </summary>
        private float BaseTime = 0;
        private float extraFontSize = 0;

        private TextMeshProTextManager TextManager;

        public NovelLayoutText()
        {
            Initialize();
        }

        public NovelLayoutText(NovelLayer owner)
        {
            OwnerLayer = owner;
            Initialize();
        }

        /// <summary>
        /// After an explicit Dispose the list is empty and the manager null, so the finalizer's run
        /// releases nothing a second time.
        /// </summary>
        ~NovelLayoutText()
        {
            Dispose();
        }

        public override void Dispose()
        {
            Clear();

            TextManager?.Dispose();
            TextManager = null;

            base.Dispose();
        }

        protected override TextSeparator GetDefaultTextSeparator()
        {
            return new TextSeparatorCS2();
        }

        protected override LayoutFontSize GetDefaultLayoutFontSize()
        {
            return new LayoutFontSizeDalraDor();
        }

        private void Initialize()
        {
            TextManager = new TextMeshProTextManager();
            textSeparator = new TextSeparatorCS2();
        }

        /// <summary>
        /// Each allocated object is parented to the owner layer and recorded, so that Clear can
        /// return it later.
        /// </summary>
        private FontText AllocText()
        {
            var text = TextManager.AllocText();
            text.SetParentLayer(OwnerLayer);
            TextObjects.Add(text);
            return text;
        }

        private void ReleaseText(FontText fontText)
        {
            TextManager.ReleaseText((TextMeshProText)fontText);
        }

        public void Update(float deltaTime)
        {
            bool isAnimate = false;

            // Each character is a NovelLayoutChar because CreateTextChar below builds them.
            // IsAnimate is true while any character has not yet been released.
            foreach (LayoutTextLine textLine in TextLines)
            {
                foreach (NovelLayoutChar text in textLine.LineText)
                {
                    text.Update(deltaTime);
                    isAnimate |= text.IsAnimate;
                }
            }

            IsAnimate = isAnimate;
        }

        public void SetTextSpeed(float waitTime = 0.001f)
        {
            OffsetTimeRatio = waitTime;
        }

        public override void Clear()
        {
            foreach (var t in TextObjects)
            {
                ReleaseText(t);
            }

            TextObjects.Clear();
            IsAnimate = false;

            base.Clear();
        }

        public override void Add(string text)
        {
            // Set before layout so that callers see the text as animating until the next Update
            // recomputes it.
            IsAnimate = true;
            base.Add(text);
        }

        public void Flush()
        {
            foreach (LayoutTextLine textLine in TextLines)
            {
                foreach (NovelLayoutChar text in textLine.LineText)
                {
                    // Hidden characters are left to their own delay, and a later Update releases
                    // them without showing them.
                    if (text.Hidden)
                    {
                        continue;
                    }

                    text.Flush();
                }
            }

            IsAnimate = false;
        }

        protected override LayoutTextChar CreateTextChar(String text, float fontSize)
        {
            return new NovelLayoutChar(text, fontSize);
        }

        protected override void ControlIndent(string text)
        {
            // Only text added while no character objects exist, that is the first text after a
            // Clear, is checked. A leading 「 indents by half the font size, so size 32 gives 16.
            if (TextObjects.Count == 0)
            {
                if (text.Length > 0)
                {
                    if (text[0] == '「')
                    {
                        IndentOffset = TextFontSize / 2;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the last separated piece is the "@" escape, so the line is not fed
        /// again; an empty list returns true.
        /// </summary>
        protected override bool IsTextEndFeed(
            LinkedList<SeparateBase> separatedTexts)
        {
            // ＠が改行開始文字なので、何もせずリターンする
            var n = separatedTexts.Last;
            if (!(n is null))
            {
                SeparateEscape escape = n.Value as SeparateEscape;

                if (!(escape is null) && escape.EscapeText == "@")
                {
                    return false;
                }
            }
            return true;
        }

        protected override void AfterNormalizePosition(LayoutTextLine textLine)
        {
            // A character is hidden when its coordinate on the line-stacking axis exceeds the
            // area: y against Height for horizontal text, or x against Width for vertical text.
            // With Height 720, a character at y 740 is hidden.
            float limit = IsVertical ? Width : Height;

            foreach (LayoutTextChar t in textLine.LineText)
            {
                float x = t.PositionX;
                float y = t.PositionY;
                // The size is the character width plus the extra size, truncated to int when
                // applied.
                float fontSize = t.FontWidth + extraFontSize;
                string text = t.Text;

                FontText textMeshText = AllocText();
                textMeshText.SetFontSize((int)fontSize);
                textMeshText.SetText(text);

                textMeshText.SetPosition(new UnityEngine.Vector3(x, y, 0.0f));

                NovelLayoutChar nt = (NovelLayoutChar)t;
                nt.SetFontText(textMeshText);
                nt.SetTime(BaseTime, OffsetTimeRatio);

                float position = IsVertical ? x : y;
                nt.Hidden = position > limit;
            }
        }
    }
}
