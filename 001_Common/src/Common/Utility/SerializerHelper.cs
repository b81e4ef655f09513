/*
 * Wraps Json.NET so that failures are passed to LogHelper.Error and come back as an empty string,
 * default(T) or null instead of exceptions. SerializeToStringWithoutNull runs objects through
 * NullToEmptyStringResolver. Its value provider swaps most null properties for "", [] or {} as
 * they are written. Clone deep-copies by a serialize-then-deserialize round trip.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace jalnoRo.Common
{
    public class SerializerHelper
    {
        /// <summary>
        /// Built once and shared by every SerializeToStringWithoutNull call; no other member here
        /// uses it.
        /// </summary>
        private static JsonSerializerSettings nullValueSettings = new JsonSerializerSettings
        {
            ContractResolver = new NullToEmptyStringResolver()
        };
        
        /// <summary>
        /// JSON序列化
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeToString(object obj, bool setIndented = false)
        {
            var SetBuff = string.Empty;

            try
            {
                // Without setIndented the output is a single line. On any exception the error is
                // logged and string.Empty is returned, so callers test for empty text.
                SetBuff = JsonConvert.SerializeObject(obj, setIndented ? Formatting.Indented : Formatting.None);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                SetBuff = string.Empty;
            }

            return SetBuff;

        }
        public static string SerializeToStringWithoutNull(object obj)
        {
            var SetBuff = string.Empty;

            try
            {
                // No Formatting is passed, so the output is unindented.
                SetBuff = JsonConvert.SerializeObject(obj, nullValueSettings);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                SetBuff = string.Empty;
            }

            return SetBuff;

        }

        /// <summary>
        /// JSON反序列化为对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="str"></param>
        /// <returns></returns>
        public static T DeserializeToObject<T>(string str)
        {
            try
            {
                // Null or empty input returns default(T) without parsing, e.g. null for a class or
                // 0 for int. A parse error logs the input text and gives the same default.
                return string.IsNullOrEmpty(str) ? default(T) : JsonConvert.DeserializeObject<T>(str);
            }
            catch (Exception ex)
            {
                LogHelper.Error(str ?? "", ex);
                return default(T);
            }
        }
        public static object DeserializeToObject(string str, Type type)
        {
            try
            {
                // There is no empty check here; any parser exception is logged and null is
                // returned.
                return JsonConvert.DeserializeObject(str, type);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                return null;
            }
        }

        public static string ReferenceLoopSerializeToString(object obj)
        {
            var SetBuff = string.Empty;

            try
            {
                // PreserveReferencesHandling.Objects writes $id on each object and $ref where it
                // appears again, so shared or cyclic references are written once.
                SetBuff = JsonConvert.SerializeObject(obj, Formatting.Indented, new JsonSerializerSettings() { PreserveReferencesHandling = PreserveReferencesHandling.Objects });
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                SetBuff = string.Empty;
            }

            return SetBuff;
        }

        /// <summary>
        /// 深度拷贝
        /// </summary>
        /// <param name="realObject"></param>
        /// <returns></returns>
        public static T Clone<T>(T realObject) where T : class
        {
            // Only what Json.NET writes by default, such as public properties, survives the copy.
            // Failures return null without logging.
            try
            {
                //將物件序列化
                var json = JsonConvert.SerializeObject(realObject);
                //再將序列化後的物件反序列化回來
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default;
            }
        }
    }

    /// <summary>
    /// 介面為永遠為 null的物件加入預設值
    /// </summary>
    public class NullToEmptyStringResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
    {
        protected override IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // Uses type.GetProperties(), so only public properties are listed and fields are not
            // written. Each property keeps its base metadata but gets the null-replacing provider.
            return type.GetProperties().Select(p =>
            {
                var jp = base.CreateProperty(p, memberSerialization);
                jp.ValueProvider = new NullToEmptyStringValueProvider(p);
                return jp;
            }).ToList();
        }
    }

    public class NullToEmptyStringValueProvider : Newtonsoft.Json.Serialization.IValueProvider
    {
        PropertyInfo memberInfo;

        public NullToEmptyStringValueProvider(PropertyInfo memberInfo) => this.memberInfo = memberInfo;

        /// <summary>
        /// Non-null values pass through unchanged. A null string becomes "", and a null
        /// List&lt;&gt; or array becomes []. Any other null class that is non-generic, other than
        /// DateTime, becomes {}. A null Dictionary&lt;,&gt; or int? stays null because both types
        /// are generic.
        /// </summary>
        public object GetValue(object target)
        {
            // 確認屬性值，是原本為 NULL 轉成相對應型別的實體
            var o = memberInfo.GetValue(target);
            if (o == null)
            {
                // String
                if (memberInfo.PropertyType == typeof(string))
                    o = string.Empty;

                // Array、List<>
                else if ((memberInfo.PropertyType.IsGenericType && memberInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>))
                    || memberInfo.PropertyType.IsArray == true)
                    o = new Newtonsoft.Json.Linq.JArray();

                // DateTime 混入
                // enum 混入
                // null object 會被 new 成空物件
                else if (!(memberInfo.PropertyType.IsGenericType == true
                    || memberInfo.PropertyType.IsPrimitive == true
                    || memberInfo.PropertyType.IsClass == false
                    || memberInfo.PropertyType == typeof(DateTime)
                    || memberInfo.PropertyType.IsEnum == true))
                    o = new Newtonsoft.Json.Linq.JObject();
            }

            return o;
        }

        /// <summary>
        /// Writes straight through, so reading JSON with this resolver stores values unchanged.
        /// </summary>
        public void SetValue(object target, object value) => memberInfo.SetValue(target, value);
    }
}
