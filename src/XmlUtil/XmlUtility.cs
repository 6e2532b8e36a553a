using System.IO;

namespace XmlUtil
{
    /// <summary>
    /// Turns an object into an XML string and back with the cached serializers. An empty or
    /// missing string gives a new T.
    /// </summary>
    public class XmlUtility
    {
        public static string Obj2XmlStr(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                SerializerCache.GetSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T XmlStr2Obj<T>(string xml) where T : new()
        {
            if (string.IsNullOrEmpty(xml))
            {
                return new T();
            }
            using (StringReader reader = new StringReader(xml))
            {
                return (T)SerializerCache.GetSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
