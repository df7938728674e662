/*
 * Pairs four string fields with a MessageContent that JsonIgnore keeps out of JSON.
 */
using Newtonsoft.Json;

namespace GroupChat2013.Entity
{
    public class MessageInfo
    {
        public string cid { get; set; }
        public string senderName { get; set; }
        public string createTime { get; set; }
        public string content { get; set; }
        [JsonIgnore]
        public MessageContent MessageContent { get; set; }
    }
}
