/*
 * Plain holder of user fields: five strings and an integer Age, none initialised.
 */
namespace GroupChat2013.Entity
{
    public class UserInfo
    {

        public string UserId { get; set; }
        
        public string UserName { get; set; }
        
        public string Name { get; set; }
        
        public string Tel { get; set; }
        
        public int Age { get; set; }

        public string CID { get; set; }
    }
}
