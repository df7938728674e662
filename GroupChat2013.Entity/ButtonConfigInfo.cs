/*
 * Plain holder of six string settings for a button; nothing sets or checks them.
 */
namespace GroupChat2013.Entity
{
    public class ButtonConfigInfo
    {
        public string pos { get; set; }
        public string tip { get; set; }
        public string link { get; set; }
        public string imgNormal { get; set; }
        public string desc { get; set; }
        public string addr { get; set; }
    }
}
