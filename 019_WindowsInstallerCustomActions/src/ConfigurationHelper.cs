/*
 * Extension methods for building XML configuration trees. AddPath walks a slash-separated path
 * down from an element, reusing the first child with each name and creating missing ones through
 * AddElement. AddAppSetting appends an add element that carries key and value attributes.
 */
using System;
using System.Xml;

namespace WindowsInstaller.CustomActions
{
    public static class ConfigurationHelper
    {
        public static bool AddAppSetting(this XmlNode node, string key, string value)
        {
            var element = node.OwnerDocument.CreateElement("add");
            element.SetAttribute("key", key);
            element.SetAttribute("value", value);
            return node.AppendChild(element) != null;
        }
        public static XmlNode AddPath(this XmlElement node, string path)
        {
            var tokens = path.Split('/');
            var curNode = (XmlNode)node;
            foreach (var elementName in tokens)
            {
                XmlNode element = null;

                // Only direct children are searched, by exact qualified name. For example, "a/b"
                // on a root with no a child appends a, then appends b under that new a.
                foreach (XmlNode childNode in curNode.ChildNodes)
                    if (childNode.Name.Equals(elementName))
                    {
                        element = childNode;
                        break;
                    }

                if (element != null)
                    curNode = element;
                else
                    curNode = AddElement(curNode, elementName);
            }
            return curNode;
        }

        public static XmlNode AddElement(this XmlNode node, string name)
        {
            var element = node.OwnerDocument.CreateElement(name);
            return node.AppendChild(element);
        }
    }
}
