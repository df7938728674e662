/*
 * Tests the shared entity classes. ChatConfigInfo and MessageContent are driven through dynamic,
 * so one theory covers both: the default colour and size, and Font and Color turning into plain
 * name, size, style flags and an ARGB int and back. Other tests check which members JSON leaves
 * out and that several records read nested JSON.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GroupChat2013.Entity;
using GroupChat2013.Entity.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZChat.Tests
{
    public class EntityTests
    {
        [Theory]
        [InlineData(typeof(ChatConfigInfo))]
        [InlineData(typeof(MessageContent))]
        public void UnsetColourAndSizeTakeTheirDefaultsAndKeepThem(Type type)
        {
            // dynamic binds the same member names on either type at run time, so the two classes
            // need no shared interface.
            dynamic format = Activator.CreateInstance(type);
            // Only the font name is set; colour, size and style are left to their defaults.
            format.FontName = FontFamily.GenericSansSerif.Name;

            // Color and the plain FontColor must report the same default ARGB value.
            Assert.Equal(0x01000000, ((Color)format.Color).ToArgb());
            Assert.Equal(0x01000000, (int)format.FontColor);
            using (Font font = format.Font)
            {
                Assert.Equal(9f, font.Size);
                Assert.Equal(FontStyle.Regular, font.Style);
            }
            // Reading Font must not change the stored size: FontSize is still 9 afterwards.
            Assert.Equal(9f, (float)format.FontSize);
        }

        [Theory]
        [InlineData(typeof(ChatConfigInfo))]
        [InlineData(typeof(MessageContent))]
        public void FontAndColourGoToPlainValuesAndBack(Type type)
        {
            dynamic format = Activator.CreateInstance(type);
            format.Color = Color.FromArgb(255, 10, 20, 30);
            format.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold | FontStyle.Underline);

            // FontColor holds the colour as its ARGB int.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), (int)format.FontColor);
            Assert.True(format.FontBold && format.FontUnderline && !format.FontItalic && !format.FontStrikeout);
            using (Font font = format.Font)
            {
                Assert.Equal(14f, font.Size);
                Assert.Equal(FontStyle.Bold | FontStyle.Underline, font.Style);
            }

            // Flags changed one by one after Font was set must show in the next Font read, and the
            // untouched Underline must stay.
            format.FontBold = false;
            format.FontItalic = true;
            format.FontStrikeout = true;
            using (Font font = format.Font)
            {
                Assert.Equal(FontStyle.Italic | FontStyle.Strikeout | FontStyle.Underline, font.Style);
            }
        }

        [Fact]
        public void JsonLeavesOutTheIgnoredFields()
        {
            var content = new MessageContent { FromName = "alice", Content = "hi", FontName = "Arial", FontSize = 11, FontItalic = true, FontColor = -65536 };
            var message = new MessageInfo { cid = "1", senderName = "alice", content = "hi", MessageContent = content };

            var contentJson = JObject.Parse(JsonConvert.SerializeObject(content));
            var messageJson = JObject.Parse(JsonConvert.SerializeObject(message));

            // CreateTime is left out of the content's JSON, and MessageContent out of the
            // message's.
            Assert.Null(contentJson.Property("CreateTime"));
            Assert.Null(messageJson.Property("MessageContent"));
            Assert.Equal("alice", (string)messageJson["senderName"]);
            // After the round trip the colour, italic flag and size equal those set, so the plain
            // fields carry font and colour through JSON.
            var back = JsonConvert.DeserializeObject<MessageContent>(contentJson.ToString());
            Assert.Equal(content.Color, back.Color);
            Assert.True(back.FontItalic);
            Assert.Equal(11f, back.FontSize);
        }

        [Fact]
        public void RecordsReadFromJson()
        {
            var transfer = JsonConvert.DeserializeObject<TransferMsgInfo>("{\"action\":\"login\",\"data\":{\"loginName\":\"alice\"}}");
            var organize = JsonConvert.DeserializeObject<OrganizeInfo>(
                "{\"users\":[{\"loginName\":\"alice\",\"online\":true}],\"deptNodes\":[{\"level\":1,\"cname\":\"R&D\",\"dept\":{\"deptId\":\"d1\",\"sortId\":2}}]}");
            var recent = JsonConvert.DeserializeObject<RecChatInfo>(JsonConvert.SerializeObject(new RecChatInfo { ChatId = "g1", ChatType = ChatType.Group }));
            // An empty object still gives a NoticeFormConfig, and PropelConfig is absent from the
            // service JSON yet not null, so these nested configs exist without any JSON for them.
            var client = JsonConvert.DeserializeObject<ClientConfigInfo>("{}");
            var service = JsonConvert.DeserializeObject<ServcieConfig>("{\"BusinessConfig\":{\"IP\":\"localhost\",\"Port\":\"8080\"}}");

            // The data object is read as a string-to-string dictionary.
            Assert.Equal(new Dictionary<string, string> { { "loginName", "alice" } }, transfer.data);
            Assert.True(organize.users[0].online);
            Assert.Equal(2, organize.deptNodes[0].dept.sortId);
            Assert.Equal(ChatType.Group, recent.ChatType);
            Assert.Equal(0, client.NoticeFormConfig.ShowTime);
            Assert.Equal("8080", service.BusinessConfig.Port);
            Assert.NotNull(service.PropelConfig);
        }
    }
}
