/*
 * One laid-out character whose on-screen text object is held for a delay and then shown or kept
 * hidden. SetTime starts the hold, Update counts it down with frame time, and Flush ends it at
 * once; after release, IsAnimate stays false. A private alpha fade driven by elapsed time is also
 * kept.
 */
using UnityEngine;
using DalraDor.Text;

namespace DalraDor
{
    public class NovelLayoutChar : LayoutTextChar
    {

        private FontText FontText;
        private bool isFade;
        private float fadeStartLevel;
        private float fadeEndLevel;
        private float fadeTime;
        private float fadeCount;
        private float holdTime;

        public bool Hidden;

        public bool IsHold => holdTime > 0;
        public bool IsAnimate { get; protected set; } = true;

        public NovelLayoutChar(string text) : base(text) { }
        public NovelLayoutChar(string text, float size) : base(text, size) { }

        public override void Dispose()
        {
            FontText = null;
        }

        public void SetFontText(FontText fontText)
        {
            FontText = fontText;
        }

        /// <summary>
        /// The delay is the base time plus the character's OffsetTime scaled by the ratio; the text
        /// object is tinted and held until the delay runs out.
        /// </summary>
        public void SetTime(float baseTime, float offsetRatio)
        {
            holdTime = baseTime + OffsetTime * offsetRatio;

            FontText.Color = new Color32(0, 255, 255, 0);
            FontText.IsHold = true;
        }

        /// <summary>
        /// Only a character that is still held is released, by forcing the delay negative and
        /// updating with no elapsed time.
        /// </summary>
        public void Flush()
        {
            if (FontText.IsHold)
            {
                holdTime = -1;
                Update(0);
            }
        }

        /// <summary>
        /// Release happens on the first update after the delay drops to zero or below. With 0.05
        /// left and 0.033 per frame, the first update leaves 0.017, the second leaves -0.016, and
        /// the third shows the text. A delay of exactly 0 releases on the first update.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (0 < holdTime)
            {
                holdTime = holdTime - deltaTime;
                return;
            }

            if (FontText.IsHold)
            {
                FontText.IsHold = false;

                // Hidden characters, which are placed past the text area, are released but not
                // displayed.
                if (Hidden)
                {
                    FontText.SetStatusDisplay(false);
                }
                else
                {
                    FontText.SetStatusDisplay(true);
                }

                EndAnimate();
            }
        }
        
        private void EndAnimate()
        {
            FontText.Color = new Color32(255, 255, 255, 0);
            IsAnimate = false;
        }

        private void SetFade(float time, float start, float end)
        {
            fadeCount = 0;
            fadeTime = time;
            fadeStartLevel = start;
            fadeEndLevel = end;
            isFade = true;

            SetFadeLevel(fadeCount);
        }

        private bool FadeUpdate(float deltaTime)
        {
            if (!isFade)
            {
                return false;
            }

            fadeCount += deltaTime;

            if (fadeCount >= fadeTime)
            {
                SetFadeLevel(fadeTime);
                isFade = false;
                return false;
            }

            SetFadeLevel(fadeCount);
            return true;
        }

        private void SetFadeLevel(float level)
        {
            // Alpha is elapsed time over fadeTime, scaled to 0..255 and truncated, so 0.25 of 0.5
            // gives 127. The final step passes fadeTime itself, which gives 255.
            level = level / fadeTime;
            byte alpha = (byte)(level * 255.5f);
            var color = FontText.Color;
            color.a = alpha;
            FontText.Color = color;
        }
    }
}
