/*
 * Hashes a file's contents with MD5 and returns the result as 32 lowercase hex characters. If
 * opening or reading the file fails, it logs the error with the path and returns an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace jalnoRo.Common
{
    public static class Md5Helper
    {
        /// <summary>
        /// 取得文件的MD5（小写十六进制）
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>失败时返回空字符串</returns>
        public static string GetMD5WithFilePath(string filePath)
        {
            try
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(filePath))
                {
                    // ComputeHash reads the stream in blocks, so the whole file is not loaded into
                    // memory.
                    byte[] hash = md5.ComputeHash(stream);
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in hash)
                    {
                        // "x2" writes each byte as two lowercase hex digits and keeps the leading
                        // zero, e.g. 10 becomes "0a".
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(filePath ?? "", ex);
                return string.Empty;
            }
        }
    }
}
