/*
 * Checks and decodes Base64 text, stripping a leading data-URI header, and returns false instead
 * of throwing on bad input.
 */
using System;

namespace zalbeNia.Common
{
    /// <summary>
    /// Base64 工具
    /// </summary>
    public static class Base64Utility
    {
        /// <summary>
        /// 判断是否为Base64字符串，是则输出解码后的数据
        /// </summary>
        public static bool IsBase64(string base64, out byte[] data)
        {
            data = null;
            if (string.IsNullOrWhiteSpace(base64))
            {
                return false;
            }
            // 去掉 data:image/png;base64, 前缀
            int comma = base64.IndexOf(',');
            if (base64.StartsWith("data:") && comma > 0)
            {
                // Only the text after the first comma is kept, and only when the string starts
                // with "data:". A string without a comma is decoded whole.
                base64 = base64.Substring(comma + 1);
            }
            // Base64 decodes to at most three bytes per four characters, so a buffer as long as
            // the text is always big enough. Trim only shortens the text. A 4-character input
            // writes 3 bytes, and the copy below trims the array to those 3.
            var buffer = new byte[base64.Length];
            if (Convert.TryFromBase64String(base64.Trim(), buffer, out int written))
            {
                data = new byte[written];
                Array.Copy(buffer, data, written);
                return true;
            }
            return false;
        }
    }
}
