#region using
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
#endregion
namespace Core
{
    /// <summary>
    /// Turns the engine's messages into text. Every request and response class is a plain public
    /// class with get/set properties, so XmlSerializer writes and reads all of them.
    /// </summary>
    public static class Common
    {
        public static string Serialize(object value)
        {
            XmlSerializer serializer = new XmlSerializer(value.GetType());
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }
    }

    /// <summary>
    /// Reads the XmlSerializer text of T back into an object; the root element must be the one
    /// that T's XmlRoot, or else its class name, gives.
    /// </summary>
    public class SerializeDeserialize<T>
    {
        public T DeserializeData(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }

    /// <summary>
    /// Packs the info carried inside a RoomTypeCode. Base64 holds no "|" or "^", the separators
    /// that the code is split on.
    /// </summary>
    public static class EncryptDecryptData
    {
        public static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
