using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZChatClient
{
    /// <summary>
    /// 存储自定义表情
    /// </summary>
    [Serializable()]
    public class ImageEntity
    {
        private string _fullName;
        private string _filePath;

        public ImageEntity() { }

        public ImageEntity(String fullName)
            : this()
        {
            // Strips the startup folder prefix so the stored name is relative, and the FullName
            // getter adds it back. A path outside that folder is kept whole, and Path.Combine
            // returns it unchanged because a rooted second part wins.
            this.FullName = fullName.Replace(Application.StartupPath + "\\", "");
            this.FilePath = System.IO.Path.GetDirectoryName(fullName).Replace(Application.StartupPath + "\\", "");
            // This reads the FilePath getter, which has joined StartupPath back on, so the Replace
            // makes RelativePath relative again.
            this.RelativePath = this.FilePath.Replace(Application.StartupPath + "\\", "");
            this.FileName = System.IO.Path.GetFileName(fullName);
            // Name is the text before the first dot: a.b.png gives a.
            this.Name = FileName.Split('.')[0];
            try
            {
                // Image.FromFile keeps the file open for as long as the Image lives.
                this.Image = System.Drawing.Image.FromFile(fullName);
                this.MD5 = Tools.GetMD5(fullName);
            }
            catch (System.Exception e)
            {
                this.Image = null;
                // A file that fails to load or hash is deleted from disk. A failed delete is
                // ignored, and Image stays null.
                try
                {
                    System.IO.File.Delete(fullName);
                }
                catch { }
                System.Diagnostics.Debug.WriteLine(fullName);
                System.Diagnostics.Debug.WriteLine(e);
            }
        }

        public ImageEntity(string filePath, object tag)
            : this(filePath)
        {
            // Tag has a private setter, so this constructor is the only way to set it.
            Tag = tag;
        }

        public string FileName { get; set; }

        public string FullName
        {
            get
            {
                return System.IO.Path.Combine(Application.StartupPath, _fullName);
            }
            set { _fullName = value; }
        }

        public string RelativePath { get; set; }

        public string FilePath
        {
            get
            {
                return System.IO.Path.Combine(Application.StartupPath, _filePath);
            }
            set { _filePath = value; }
        }
        public bool IsCustom
        {
            get;
            set;
        }
        public Image Image
        {
            get;
            set;
        }
        public string MD5
        {
            get;
            set;
        }
        public object Tag
        {
            get;
            private set;
        }
        public bool IsDelete
        {
            get;
            set;
        }
        public string Name { get; set; }
    }
}
