/*
 * Plain holder of four string fields for a shared file entry.
 */
namespace GroupChat2013.Entity
{
   public class PersonShareInfo
    {
        public string personSharefileListUri { get; set; }
        public string sharefileUserName { get; set; }
        public string shareFilename { get; set; }
        public string fileShareTime { get; set; }
    }
}
