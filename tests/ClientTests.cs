/*
 * Tests the client library. ImageEntity is checked on a real PNG written to a temp folder and on a
 * file that is not an image, which must be deleted. Every Bitmap or Icon property of the client's
 * resources class is also read.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using Xunit;
using ZChatClient;

namespace ZChat.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ImageEntityLoadsAnImageFileWithItsNameAndMD5()
        {
            var file = Path.Combine(Repo.TempFolder(), "smile.png");
            using (var bitmap = new Bitmap(8, 6))
            {
                bitmap.Save(file, ImageFormat.Png);
            }

            var emoticon = new ImageEntity(file);

            Assert.Equal("smile", emoticon.Name);
            Assert.Equal("smile.png", emoticon.FileName);
            Assert.Equal(new Size(8, 6), emoticon.Image.Size);
            using (var md5 = MD5.Create())
            {
                // The expected value is each hash byte as two lowercase hex digits, the same form
                // Tools.GetMD5 gives.
                Assert.Equal(string.Concat(md5.ComputeHash(File.ReadAllBytes(file)).Select(b => b.ToString("x2"))), emoticon.MD5);
            }
            Assert.True(File.Exists(file));
        }

        [Fact]
        public void ImageEntityDeletesAFileThatIsNoImage()
        {
            var file = Path.Combine(Repo.TempFolder(), "broken.gif");
            File.WriteAllText(file, "not an image");

            var emoticon = new ImageEntity(file);

            Assert.Null(emoticon.Image);
            Assert.Null(emoticon.MD5);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void EveryResourceGivesItsImageOrIcon()
        {
            var resources = typeof(ImageEntity).Assembly.GetType("ZChatClient.Properties.Resources");
            // The generated resources class keeps its properties internal and static, so NonPublic
            // is needed to find them.
            var properties = resources.GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(Bitmap) || p.PropertyType == typeof(Icon)).ToList();

            Assert.Equal(158, properties.Count);
            // Calling each getter loads its resource; a null or a value of another type fails the
            // test for that property.
            Assert.All(properties, p => Assert.IsType(p.PropertyType, p.GetValue(null)));
        }
    }
}
