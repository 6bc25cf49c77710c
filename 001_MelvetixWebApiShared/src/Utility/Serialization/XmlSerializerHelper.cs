/*
 * Converts objects to and from XmlSerializer XML, with Base64-over-UTF-8 wrappers for both
 * directions. Serialization writes into an XDocument and renders it unindented by default.
 * Deserialization loads the text into an XmlDocument with no resolver and reads from its root
 * element.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System;

namespace Melvetix.WebApi.Shared.Utility.Serialization
{
    public static class XmlSerializerHelper
    {
        public static string SerializeXml(object obj, Dictionary<string, string> ns = null) // pass "" for urn
        {
            return XmlSerializerHelper.SerializeXml(obj, SaveOptions.DisableFormatting, ns);
        }

        public static string SerializeXml(object obj, SaveOptions options, Dictionary<string, string> ns = null) // pass "" for urn
        {
            var doc = new XDocument();
            var xmlNamespaces = new XmlSerializerNamespaces();

            // With no map, binding an empty prefix to the empty namespace stops XmlSerializer from
            // adding its default xsi and xsd declarations.
            if (ns == null)
            {
                xmlNamespaces.Add("", "");
            }
            else
            {
                foreach (KeyValuePair<string, string> kvp in ns)
                {
                    xmlNamespaces.Add(kvp.Key, kvp.Value);
                }
            }

            using (XmlWriter writer = doc.CreateWriter())
            {
                // The serializer uses the runtime type, so a derived object serializes with its
                // own members; a null obj throws NullReferenceException here.
                var serializer = new XmlSerializer(obj.GetType(), "");
                serializer.Serialize(writer, obj, xmlNamespaces);
                writer.Close();
            }

            // XDocument.ToString omits the XML declaration.
            return (doc.ToString(options));
        }

        public static T DeserializeXml<T>(string xml)
        {
            var xmlDoc = new XmlDocument { XmlResolver = null };
            // LoadXml throws XmlException for empty or malformed text.
            xmlDoc.LoadXml(xml);

            if (xmlDoc.DocumentElement == null)
                return default(T);

            // Reading from the root element skips any declaration or leading comments.
            var reader = new XmlNodeReader(xmlDoc.DocumentElement);
            var serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(reader);
        }

        public static string SerializeXmlBase64(object obj, Dictionary<string, string> namespaces = null)
        {
            var xmlString = XmlSerializerHelper.SerializeXml(obj, namespaces);
            // Encoding.UTF8.GetBytes writes no byte-order mark, and DeserializeXmlBase64 decodes
            // with the same encoding, so the two round-trip.
            var buffer = Encoding.UTF8.GetBytes(xmlString);
            var returnValue = Convert.ToBase64String(buffer);

            return returnValue;
        }

        public static T DeserializeXmlBase64<T>(string base64Data)
        {
            byte[] buffer = Convert.FromBase64String(base64Data);
            string s = Encoding.UTF8.GetString(buffer);
            return XmlSerializerHelper.DeserializeXml<T>(s);
        }
    }
}
