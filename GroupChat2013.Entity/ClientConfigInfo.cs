/*
 * The constructor creates NoticeFormConfig, so it is non-null until replaced.
 */
namespace GroupChat2013.Entity
{
    public class ClientConfigInfo
    {
        public ClientConfigInfo()
        {
            this.NoticeFormConfig = new NoticeFormConfig();
        }
        public NoticeFormConfig NoticeFormConfig { get; set; }
    }
}
