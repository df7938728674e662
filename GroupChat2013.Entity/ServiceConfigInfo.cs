/*
 * ServiceConfigInfo holds an IP and a port, both as strings. ServcieConfig creates two of these in
 * its constructor, so PropelConfig and BusinessConfig are non-null until replaced.
 */
namespace GroupChat2013.Entity
{
    public class ServiceConfigInfo
    {
        public string IP { get; set; }
        public string Port { get; set; }
    }

    public class ServcieConfig
    {
        public ServcieConfig()
        {
            PropelConfig = new ServiceConfigInfo();
            BusinessConfig = new ServiceConfigInfo();
        }
        public ServiceConfigInfo PropelConfig { get; set; }
        public ServiceConfigInfo BusinessConfig { get; set; }
        

    }
}
