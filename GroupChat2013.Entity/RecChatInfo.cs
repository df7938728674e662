/*
 * Holds one record: an integer Id, string id, name and URL fields, a ChatType value and a
 * DateTime.
 */
using System;

namespace GroupChat2013.Entity
{
    public class RecChatInfo
    {
        public int Id { get; set; }

        public string ChatId { get; set; }

        public ChatType ChatType { get; set; }

        public string ChatName { get; set; }

        public string HeadUrl { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
