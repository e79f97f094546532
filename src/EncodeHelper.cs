/*
 * Converts objects to and from XML text with XmlSerializer, passing the data through UTF-8 bytes
 * in memory. Serialization drops namespace declarations and the XML declaration and turns any
 * failure into an empty string. Deserialization lets exceptions reach the caller.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;


namespace DrateRia
{
    public static class EncodeHelper
    {
        #region Private Members
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            var encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            var encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }
        #endregion

        #region  Serialize / Deserialize

        /// <summary>
        /// Serialize an object into an XML string
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string SerializeObject<T>(T obj)
        {
            try
            {
                var memoryStream = new MemoryStream();
                var xs = new XmlSerializer(typeof(T));
                var xmlTextWriter = new XmlTextWriter(memoryStream, new UTF8Encoding(false));
                var namespaces = new XmlSerializerNamespaces();
                // Mapping an empty prefix to an empty namespace stops the serializer from adding
                // the default xsi and xsd namespace attributes to the root.
                namespaces.Add("", "");

                xs.Serialize(xmlTextWriter, obj, namespaces);
                var xml = UTF8ByteArrayToString(memoryStream.ToArray());
                // Removes the declaration the writer emits, matching only this exact text.
                return xml.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
            }
            catch (Exception)
            {
                // Any serialization error yields an empty string, so callers cannot tell a failure
                // from empty output.
                return string.Empty;
            }

        }

        /// <summary>
        /// Reconstruct an object from an XML string
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T DeserializeObject<T>(string xml)
        {
            var xs = new XmlSerializer(typeof(T));
            // The string is encoded back to UTF-8 bytes for the serializer to read as a stream,
            // and malformed XML throws to the caller.
            var memoryStream = new MemoryStream(StringToUTF8ByteArray(xml));
            return (T)xs.Deserialize(memoryStream);
        } 
        #endregion
    }
}
