/*
 * Extension methods that pass their work to SerializerHelper, so callers can write
 * json.DeserializeToObject<T>() or obj.Clone(). The results and error handling are those of
 * SerializerHelper.
 */
namespace jalnoRo.Common
{
    public static class StringExtension
    {
        /// <summary>
        /// JSON反序列化为对象（空或无效时返回默认值）
        /// </summary>
        public static T DeserializeToObject<T>(this string str)
        {
            return SerializerHelper.DeserializeToObject<T>(str);
        }
    
        /// <summary>
        /// 深度拷贝（同 SerializerHelper.Clone）
        /// </summary>
        public static T Clone<T>(this T realObject) where T : class
        {
            // The class constraint limits Clone to reference types.
            return SerializerHelper.Clone<T>(realObject);
        }
    }
}
