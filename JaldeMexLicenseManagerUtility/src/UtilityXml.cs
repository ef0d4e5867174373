using System.Xml;

namespace JaldeMex.LicenseManager.Utility
{
    public static class UtilityXml
    {
        /// <summary>
        /// Gets the first child element of the given name, else null.
        /// </summary>
        public static XmlNode GetChild(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Element && child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }
    }
}
