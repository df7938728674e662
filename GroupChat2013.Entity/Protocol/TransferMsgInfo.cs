/*
 * Pairs an action string with a string-to-string dictionary left null until assigned.
 */
using System.Collections.Generic;

namespace GroupChat2013.Entity.Protocol
{
  public  class TransferMsgInfo
    {
        public string action { get; set; }
        public Dictionary<string, string> data { get; set; }
    }
}
