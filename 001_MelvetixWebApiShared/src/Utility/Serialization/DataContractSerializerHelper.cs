/*
 * Round-trips objects through DataContractSerializer by way of XDocument. Serialization writes
 * into a new XDocument. Deserialization renders the document to text and reads it back with
 * external resolution disabled. The Base64 overload decodes UTF-8 text, loads it through
 * XmlDocument, and then takes the same XDocument path.
 */
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.Serialization;

namespace Melvetix.WebApi.Shared.Utility.Serialization
{
    public class DataContractSerializerHelper
    {
        public static XDocument SerializeXml<TInputType>(TInputType obj)
        {
            var doc = new XDocument();

            var xmlSerializer = new DataContractSerializer(typeof(TInputType));
            using (var writer = doc.CreateWriter())
            {
                xmlSerializer.WriteObject(writer, obj);
            }

            return doc;
        }

        public static TResultType DeserializeXml<TResultType>(XDocument doc)
        {
            TResultType obj;
            string docStr = doc.ToString();
            var ser = new DataContractSerializer(typeof(TResultType));

            // Setting XmlResolver to null stops the reader from resolving external entities or
            // DTDs.
            using (var reader = new XmlTextReader(new StringReader(docStr)) { XmlResolver = null })
            {
                obj = (TResultType)ser.ReadObject(reader);
            }

            return obj;
        }

        public static TResultType DeserializeXml<TResultType>(string base64String)
        {
            var docBytes = System.Convert.FromBase64String(base64String);
            var docString = System.Text.Encoding.UTF8.GetString(docBytes);

            var xmlDoc = new XmlDocument { XmlResolver = null };
            // LoadXml throws XmlException on malformed text before the serializer runs.
            xmlDoc.LoadXml(docString);

            var doc = XDocument.Parse(xmlDoc.OuterXml);
            return DeserializeXml<TResultType>(doc);
        }
    }
}
