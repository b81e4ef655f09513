/*
 * Lets a long second count call ConvertHelper.GetRunTimSecond as an extension method, passing the
 * value straight through.
 */
using jalnoRo.Common;

namespace zalbeNia.Common
{
    public static class RunTimeExtension
    {
        /// <summary>
        /// 秒数转运行时长文字（ConvertHelper.GetRunTimSecond）
        /// </summary>
        public static string GetRunTimSecond(this long seconds)
        {
            return ConvertHelper.GetRunTimSecond(seconds);
        }
    }
}
