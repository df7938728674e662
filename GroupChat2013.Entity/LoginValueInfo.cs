/*
 * Plain holder of nine login-related string fields. Even expiredInSec and updateTime are strings,
 * so callers must parse them before using them as numbers or times.
 */
namespace GroupChat2013.Entity
{
    public class LoginValueInfo
    {
        public string loginName { get; set; }

        public string userInfoId { get; set; }

        public string authType { get; set; }

        public string rootDeptId { get; set; }

        public string regCode { get; set; }

        public string updateTime { get; set; }

        public string expiredInSec { get; set; }

        public string remoteIP { get; set; }

        public string key { get; set; }

    }
}
