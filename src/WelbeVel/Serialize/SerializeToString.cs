using System;
using System.IO;
using System.Xml.Serialization;

namespace WelbeVel.Serialize
{
    /// <summary>
    /// XML text of saved data. Types need to be public with a parameterless constructor.
    /// </summary>
    public static class SerializeToString
    {
        public static string XmlSerializeToString<T>(T obj)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Empty or unreadable text gives the default (null), so callers can fall back with ??.
        /// </summary>
        public static T XmlDeserializeFromString<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }

            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var reader = new StringReader(text))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
