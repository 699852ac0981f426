/*
 * Extension that reads an attribute's value and returns an empty string when the attribute is
 * absent, so a missing attribute and an empty one look the same.
 */
using System.Xml.Linq;

namespace DRANEZA.Common.Helpers
{
    public static class XmlHelper
    {
        public static string GetAttributeValue(this XElement element, XName name)
        {
            XAttribute attribute = element.Attribute(name);

            if (attribute == null)
                return string.Empty;

            return attribute.Value;
        }
    }
}
