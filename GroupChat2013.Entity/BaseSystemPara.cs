/*
 * Holds client settings: server address and port, message font appearance, and a send mode. Each
 * is a property over its own private field with no checks, so any value, including null strings,
 * is stored and returned unchanged.
 */
using Newtonsoft.Json;

namespace GroupChat2013.Entity
{
    /// <summary>
    /// 客户端参数
    /// </summary>
    public class BaseSystemPara
    {
        private string l_Server;

        public string Server
        {
            get { return l_Server; }
            set { l_Server = value; }
        }

        /// <summary>
        /// Port is kept as text, so nothing here checks that it holds a number.
        /// </summary>
        private string l_Port;

        public string Port
        {
            get { return l_Port; }
            set { l_Port = value; }
        }

        private string l_FontColor;

        public string FontColor
        {
            get { return l_FontColor; }
            set { l_FontColor = value; }
        }

        private string l_FontName;

        public string FontName
        {
            get { return l_FontName; }
            set { l_FontName = value; }
        }

        /// <summary>
        /// FontSize accepts any int, including zero or negatives, and defaults to 0.
        /// </summary>
        private int l_FontSize;

        public int FontSize
        {
            get { return l_FontSize; }
            set { l_FontSize = value; }
        }

        private bool l_IsBold;

        public bool IsBold
        {
            get { return l_IsBold; }
            set { l_IsBold = value; }
        }

        private bool l_IsItalic;

        public bool IsItalic
        {
            get { return l_IsItalic; }
            set { l_IsItalic = value; }
        }

        private bool l_IsUnderline;

        public bool IsUnderline
        {
            get { return l_IsUnderline; }
            set { l_IsUnderline = value; }
        }

        /// <summary>
        /// SendMode is a bare int whose values get no meaning in this class. It defaults to 0.
        /// </summary>
        private int l_SendMode;

        public int SendMode
        {
            get { return l_SendMode; }
            set { l_SendMode = value; }
        }
    }
}
