/*
 * Serializes any object to JSON text, or to an XmlDocument built from that JSON, with a root
 * element named after the object's full type name.
 */
using Newtonsoft.Json;
using System.Xml;

namespace PribeTia
{
    public static class ObjectExtensions
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }


        public static XmlDocument ToXml(this object obj)
        {
            string node = obj.GetType().ToString();
            string json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeXmlNode(json, node);
        }
    }
}
