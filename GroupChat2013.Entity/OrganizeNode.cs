/*
 * OrganizeNode wraps an OrganizeDept with its own level, a name string and a URL string.
 * OrganizeDept holds a level, an editable flag, an integer sortId and several string ids. Nothing
 * here links nodes or departments to each other.
 */
namespace GroupChat2013.Entity
{
    public class OrganizeNode
    {
        public int level { get; set; }

        public OrganizeDept dept { get; set; }

        public string cname { get; set; }

        public string subDeptNodeUrl { get; set; }
    }



    public class OrganizeDept
    {
        public int level { get; set; }

        public bool editable { get; set; }

        public string deptId { get; set; }

        public string rootDeptId { get; set; }

        public string pDeptId { get; set; }

        public int sortId { get; set; }

        public string deptName { get; set; }

        public string updateTime { get; set; }

        public string key { get; set; }
    }
}
