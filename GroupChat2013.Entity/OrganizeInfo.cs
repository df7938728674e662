/*
 * Holds a user record of string fields plus an online flag, and a container pairing lists of such
 * users with OrganizeNode entries. Neither list is created by the class, so both stay null until
 * assigned.
 */
using System.Collections.Generic;

namespace GroupChat2013.Entity
{
    public class OrganizeUser
    {
        public string rootDeptId { get; set; }

        public string userInfoStatus { get; set; }

        public string userType { get; set; }

        public string loginName { get; set; }

        public string userInfoId { get; set; }

        public string updateTime { get; set; }

        public string gender { get; set; }

        public string name { get; set; }

        public string key { get; set; }

        public bool online { get; set; }
    }

    public class OrganizeInfo
    {
        public List<OrganizeUser> users { get; set; }

        public List<OrganizeNode> deptNodes { get; set; }
    }
}
