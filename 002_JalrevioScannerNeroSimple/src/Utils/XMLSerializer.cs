/*
 * Converts objects to and from XML strings with XmlSerializer.
 */
using System.IO;
using System.Xml.Serialization;

namespace Jalrevio.Scanner.NeroSimple.Utils
{
    internal class XMLSerializer
    {
        public static string Serialize(object obj)
        {
            var returnString = string.Empty;
            // The serializer is built from obj's runtime type, so obj must not be null, and the
            // XML reflects the derived type rather than a declared base.
            var xmlSerializer = new XmlSerializer(obj.GetType());
            using (var sw = new StringWriter())
            {
                xmlSerializer.Serialize(sw, obj);
                returnString = sw.ToString();
            }

            return returnString;
        }

        /// <summary>
        /// Returns object, so the caller casts the result to tp.
        /// </summary>
        public static object Deserialize(string str, System.Type tp)
        {
            var xmlserializer = new XmlSerializer(tp);

            using (var sr = new StringReader(str))
            {
                return xmlserializer.Deserialize(sr);
            }
        }
    }
}
