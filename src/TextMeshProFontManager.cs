/*
 * Registers TextMeshPro fonts and keeps the one with the lowest Priority as the default; lookups
 * by font name or object name return the first match or null.
 */
using DalraDor.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// TextMeshProFont管理
    /// </summary>
    public class TextMeshProFontManager : SingletonClass<TextMeshProFontManager>
    {
        private List<TextMeshProFont> fonts;
        private TextMeshProFont defaultFont;

        /// <summary>
        /// Exposes the internal list itself, so fonts added through it skip the default-font check
        /// in Add.
        /// </summary>
        public ICollection<TextMeshProFont> Fonts { get { return this.fonts; } }
        public TextMeshProFont DefaultFont { get { return this.defaultFont; } }
        /// <summary>
        /// Lazily projected from the list, so it reflects fonts added later.
        /// </summary>
        public IEnumerable<string> FontNames { get { return this.fonts.Select(font => font.FontName); } }
        public IEnumerable<string> ObjectNames { get { return this.fonts.Select(font => font.Name); } }

        /// <summary>
        /// フォント名がnameのものを取得
        /// </summary>
        public TextMeshProFont GetFontByFontName(string name)
        {
            return this.fonts.Where(font => font.FontName == name).FirstOrDefault();
        }

        /// <summary>
        /// フォントアセット名がnameのものを取得
        /// </summary>
        public TextMeshProFont GetFontByObjectName(string name)
        {
            return this.fonts.Where(font => font.Name == name).FirstOrDefault();
        }

        protected override void _Initialize()
        {
            // Fonts can only be added after this has created the list.
            this.fonts = new List<TextMeshProFont>();
        }

        public void Add(TextMeshProFont font)
        {
            this.fonts.Add(font);

            // A tie keeps the earlier font: priorities 5, 3, 3 make the second font the default.
            if(this.defaultFont != null && this.defaultFont.Priority <= font.Priority)
            {
                return;
            }

            this.defaultFont = font;
        }
    }
}
