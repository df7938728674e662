/*
 * Stores font and colour choices as plain values: a name, a size, four style flags, an ARGB
 * integer and an integer SendMode. The Color and Font properties build System.Drawing objects from
 * those values on each read. Their setters split such objects back into the same values.
 */
using System.Drawing;
namespace GroupChat2013.Entity
{
    public class ChatConfigInfo
    {
        public int FontColor { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public bool FontStrikeout { get; set; }
        public bool FontUnderline { get; set; }

        private int _SendMode = 0;
        public int SendMode {
            get { return _SendMode; }
            set
            {
                _SendMode = value;
            }
        }
        /// <summary>
        /// A stored 0 is overwritten with 0x01000000 before conversion, so reading Color changes
        /// FontColor and never yields Color.FromArgb(0). The setter keeps the full ToArgb value,
        /// including alpha.
        /// </summary>
        public Color Color
        {
            get
            {
                if (FontColor == 0)
                {
                    FontColor = 0x01000000;
                }
                return Color.FromArgb(FontColor);
            }
            set
            {
                FontColor = value.ToArgb();
            }
        }

        /// <summary>
        /// Each read builds a new Font, which the caller must dispose, and first saves a size of 0
        /// or below back as 9. Bold starts the style and the other flags are ORed in, so Bold plus
        /// Underline gives Bold|Underline. The setter keeps only the name, the size and these four
        /// flags.
        /// </summary>
        public Font Font
        {
            get
            {
                if (FontSize <= 0)
                {
                    FontSize = 9;
                }
                FontStyle fontStyle = FontStyle.Regular;
                if (FontBold)
                {
                    fontStyle = FontStyle.Bold;
                }
                if (FontItalic)
                {
                    fontStyle |= FontStyle.Italic;
                }
                if (FontStrikeout)
                {
                    fontStyle |= FontStyle.Strikeout;
                }
                if (FontUnderline)
                {
                    fontStyle |= FontStyle.Underline;
                }
                return new Font(FontName, FontSize, fontStyle);
            }
            set
            {
                FontName = value.Name;
                FontSize = value.Size;
                FontBold = value.Bold;
                FontItalic = value.Italic;
                FontStrikeout = value.Strikeout;
                FontUnderline = value.Underline;
            }
        }
    }
}
