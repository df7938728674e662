/*
 * Pairs a MessageContent with a list of path strings; neither is created.
 */
using System.Collections.Generic;

namespace GroupChat2013.Entity
{
   public class SendMessage
    {
       public MessageContent MessageContent { get; set; }
       public List<string> ImagePathList { get; set; }
    }
}
