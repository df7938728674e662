/*
 * Gives the MD5 of a file's contents as lowercase hex, hashing the file as a stream.
 */
using System;
using System.IO;

namespace ZChatClient
{
    public static class Tools
    {
        /// <summary>
        /// 文件的MD5（十六进制）
        /// </summary>
        public static string GetMD5(string fileName)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            using (var stream = File.OpenRead(fileName))
            {
                // BitConverter gives uppercase pairs joined by dashes, such as "0A-FF", which
                // becomes "0aff".
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
            }
        }
    }
}
