/*
 * Thin wrappers over XmlSerializer. Two Deserialize overloads read from a string or a stream,
 * Serializer writes to a memory stream and reads it back as text, and Clone copies an object by an
 * XML round trip. Only Clone catches exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace jalnoRo.Common
{
    public class XmlHelper
    {
        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static object Deserialize(Type type, string xml)
        {
            // Malformed XML propagates as an exception from XmlSerializer, usually
            // InvalidOperationException.
            using (StringReader sr = new StringReader(xml))
            {
                XmlSerializer xmldes = new XmlSerializer(type);
                return xmldes.Deserialize(sr);
            }
        }
        public static object Deserialize(Type type, Stream stream)
        {
            // The stream is read from its current position and left open, since the caller owns
            // it.
            XmlSerializer xmldes = new XmlSerializer(type);
            return xmldes.Deserialize(stream);
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string Serializer(Type type, object obj)
        {
            MemoryStream Stream = new MemoryStream();
            XmlSerializer xml = new XmlSerializer(type);
            //序列化对象
            xml.Serialize(Stream, obj);

            // Rewinding to 0 is needed because Serialize leaves the position at the end; without
            // it ReadToEnd would return an empty string.
            Stream.Position = 0;
            StreamReader sr = new StreamReader(Stream);
            string str = sr.ReadToEnd();

            sr.Dispose();
            Stream.Dispose();

            return str;
        }

        public static T Clone<T>(T realObject) where T : class
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                var xmlWriterSetting = new System.Xml.XmlWriterSettings();
                // Entitize keeps carriage returns in string values through the round trip; XML
                // readers otherwise normalize \r\n to \n.
                xmlWriterSetting.NewLineHandling = System.Xml.NewLineHandling.Entitize;  //序列化時若有換行符號就用&#xD;做編碼  
                var stuWriter = new System.IO.StringWriter();
                string objectString;
                using (var xmlWriter = System.Xml.XmlWriter.Create(stuWriter, xmlWriterSetting))
                {
                    serializer.Serialize(xmlWriter, realObject);
                }

                objectString = stuWriter.GetStringBuilder().ToString();
                return (T)serializer.Deserialize(new System.IO.StringReader(objectString));
            }
            catch (Exception)
            {
                // On failure it breaks into an attached debugger, then returns null.
                if (Debugger.IsAttached) Debugger.Break();
                return default;
            }
        }
    }
}
