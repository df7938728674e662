/*
 * Plain holder of five string fields for one shared file entry, with nothing initialised.
 */
namespace GroupChat2013.Entity
{
   public class GroupShareInfo
    {
       public string sharefileGroupName { get; set; }
        public string groupSharefileListUri { get; set; }
        public string sharefileUserName { get; set; }
        public string shareFilename { get; set; }
        public string fileShareTime { get; set; }
    }
}
