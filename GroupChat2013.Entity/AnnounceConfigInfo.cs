/*
 * Holds one string, showAnnounce, which the constructor sets to empty rather than null.
 */
namespace GroupChat2013.Entity
{
  public  class AnnounceConfigInfo
    {
      public AnnounceConfigInfo()
      {
          showAnnounce = string.Empty;
      }
      public string showAnnounce { get; set; }

    }
}
