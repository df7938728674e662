/*
 * Holds one integer, ShowTime, which the constructor sets to 0.
 */
namespace GroupChat2013.Entity
{
  public  class NoticeFormConfig
    {
      public int ShowTime { get; set; }
      public NoticeFormConfig()
      {
          ShowTime = 0;
      }
    }
}
