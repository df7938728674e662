/*
 * Carries one message's text, sender fields, an image string and its font settings as plain
 * values. Font and colour are kept as a name, a size, four flags and an ARGB integer. The Color
 * and Font properties convert between these and System.Drawing objects the same way ChatConfigInfo
 * does.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace GroupChat2013.Entity
{
    public class MessageContent
    {
        public MessageContent()
        {
            this.CreateTime = DateTime.Now;
        }
        /// <summary>
        /// The constructor sets this to the local DateTime.Now and JsonIgnore keeps it out of JSON.
        /// An instance produced by Newtonsoft deserialization therefore holds the time it was
        /// built.
        /// </summary>
        [JsonIgnore]
        public DateTime CreateTime { get; set; }
        public string FromId { get; set; }
        public string FromName { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public bool FontBold { get; set; }
        public bool FontItalic { get; set; }
        public bool FontStrikeout { get; set; }
        public bool FontUnderline { get; set; }
        public int FontColor { get; set; }

        public string Content { get; set; }

        public string ImageInfo { get; set; }

        /// <summary>
        /// Reading this overwrites a FontColor of 0 with 0x01000000, so even a getter call changes
        /// state.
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
        /// A FontSize of 0 or less is saved back as 9. Each read returns a new Font for the caller
        /// to dispose.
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
