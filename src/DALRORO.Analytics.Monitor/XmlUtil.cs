using System.IO;
using System.Text;
using System.Xml;

namespace DALRORO.Analytics.Monitor
{
    /// <summary>
    /// Small helpers over XmlWriter and XmlReader for the library's UTF-8 XML documents.
    /// </summary>
    internal static class XmlUtil
    {
        internal static XmlWriter CreateXmlWriter(Stream stream)
        {
            return XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) });
        }

        internal static void WriteStartElement(XmlWriter writer, string name, string ns)
        {
            writer.WriteStartElement(name, ns);
        }

        internal static void WriteFullElement(XmlWriter writer, string name, string text)
        {
            writer.WriteStartElement(name);
            writer.WriteString(text);
            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Reads the text of the element the reader is on and leaves the reader on its end element
        /// (or on the element itself when it is empty).
        /// </summary>
        internal static string GetInnerText(XmlReader reader)
        {
            StringBuilder text = new StringBuilder();
            if (reader.IsEmptyElement)
            {
                return "";
            }
            while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
            {
                if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.SignificantWhitespace || reader.NodeType == XmlNodeType.Whitespace)
                {
                    text.Append(reader.Value);
                }
            }
            return text.ToString();
        }
    }
}
