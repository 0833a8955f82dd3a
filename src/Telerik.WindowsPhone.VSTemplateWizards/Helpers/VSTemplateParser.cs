/*
 * Loads a .vstemplate XML file and maps a ProjectItem's inner text (its source file in the
 * template) to the path the item gets in the project. That path is built from the Name attributes
 * of the enclosing elements between the item and TemplateContent, followed by the item's
 * TargetFileName attribute. Setting XmlResolver to null stops Load from fetching external
 * resources that the XML refers to.
 */
using System.IO;
using System.Xml;

namespace Telerik.WindowsPhone.VSTemplateWizards.Helpers
{
    internal class VSTemplateParser
    {
        private const string VsTemplateNamespace = "http://schemas.microsoft.com/developer/vstemplate/2005";
        private readonly XmlDocument vsTemplateXmlDocument;

        public VSTemplateParser(string vsTemplatePath)
        {
            this.vsTemplateXmlDocument = new XmlDocument();
            this.vsTemplateXmlDocument.XmlResolver = null;
            this.vsTemplateXmlDocument.Load(vsTemplatePath);
        }

        /// <summary>
        /// Returns an empty string when no ProjectItem has this text. Example: text "a.xaml" with
        /// TargetFileName "Page.xaml" inside Name="Views" gives "\Views\Page.xaml", with a leading
        /// separator that the caller trims.
        /// </summary>
        public string GetTargetFileRelativePath(string projectItemXmlNodeInnerText)
        {
            var projectItemNode = this.GetFirstProjectItemXmlNodeByInnerText(projectItemXmlNodeInnerText, VSTemplateParser.VsTemplateNamespace);
            if (projectItemNode == null)
            {
                return string.Empty;
            }

            var projectItemRelativePath = this.GetRelativePathFromProjectItemXmlNode(projectItemNode, Path.DirectorySeparatorChar);
            // The matched item must carry a TargetFileName attribute, otherwise the indexer yields
            // null and .Value throws.
            var targetFileName = projectItemNode.Attributes["TargetFileName"].Value;
            return Path.Combine(projectItemRelativePath, targetFileName);
        }

        /// <summary>
        /// Builds an XPath 1.0 string literal, which has no escape syntax. Example: a'b"c contains
        /// both quote kinds, so it becomes concat('a', "'", 'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (value == null)
            {
                return "''";
            }

            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        private XmlNode GetFirstProjectItemXmlNodeByInnerText(string innerText, string namespaceUri)
        {
            var namespaceManager = new XmlNamespaceManager(this.vsTemplateXmlDocument.NameTable);
            var namespacePrefix = "vsTemplate";

            namespaceManager.AddNamespace(namespacePrefix, namespaceUri);

            // descendant:: finds a ProjectItem at any depth under TemplateContent, and text()=
            // compares the value against the element's text node.
            var xPathQuery =
                string.Format("./{0}:VSTemplate/{0}:TemplateContent/descendant::{0}:ProjectItem[text()={1}]",
                              namespacePrefix, ToXPathLiteral(innerText));

            return this.vsTemplateXmlDocument.SelectSingleNode(xPathQuery, namespaceManager);
        }

        private string GetRelativePathFromProjectItemXmlNode(XmlNode projectItemNode, char separatorChar)
        {
            // Recursion ends at TemplateContent, so every ancestor in between must have a Name
            // attribute. Each level adds a separator before its name, which is why the result
            // starts with one.
            if (projectItemNode.ParentNode.Name == "TemplateContent")
            {
                return string.Empty;
            }

            var parentNodeName = projectItemNode.ParentNode.Attributes["Name"].Value;

            return GetRelativePathFromProjectItemXmlNode(projectItemNode.ParentNode, separatorChar) + separatorChar + parentNodeName;
        }
    }
}
