/*
 * Exception type that only forwards a message to Exception.
 */
using System;

namespace jalnoRo.ScreenModel
{
    /// <summary>
    /// 无法取得令牌(登录失败)时抛出的异常
    /// </summary>
    public class JalnoRoAuthException : Exception
    {
        public JalnoRoAuthException(string message) : base(message)
        {
        }
    }
}
