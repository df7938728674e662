/*
 * The constructor does nothing, so showTab starts null, not empty.
 */
namespace GroupChat2013.Entity
{
   public class TabConfigInfo
    {
        public TabConfigInfo() { }
        public string showTab { get; set; }
    }
}
