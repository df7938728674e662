/*
 * Plain holder of seven string fields for a group; even updateTime is kept as a string.
 */
namespace GroupChat2013.Entity
{
    public class GroupInfo
    {
        public string groupId { get; set; }

        public string groupName { get; set; }

        public string groupDesc { get; set; }

        public string asGroupManager { get; set; }

        public string updateTime { get; set; }

        public string createrId { get; set; }

        public string groupStatus { get; set; }
    }
}
