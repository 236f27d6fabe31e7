/*
 * Loads an XML configuration from a file or takes a supplied document, then edits it in memory. It
 * reads, adds, updates or removes settings under appSettings, removes elements by path, and
 * replaces or appends dependentAssembly bindings under runtime/assemblyBinding. Edit methods catch
 * every exception and report failure as false or an empty string. Changes reach disk only through
 * Save, and only when the instance was built from a file name whose file still exists.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace WindowsInstaller.CustomActions
{
    public class ModifyConfiguration
    {
        public readonly XmlDocument _appConfig;
        /// <summary>
        /// This stays empty when the instance is built from an XmlDocument, and Save then writes
        /// nothing.
        /// </summary>
        public string _fileName = string.Empty;

        public ModifyConfiguration(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("The parameter fileName is null or empty.", nameof(fileName));
            }

            _fileName = fileName;
            _appConfig = new XmlDocument();
            // Loading happens in the constructor, so a missing file throws here rather than at the
            // first edit.
            GetAppConfig();
        }

        public ModifyConfiguration(XmlDocument xmlDoc)
        {
            _appConfig = xmlDoc ?? throw new ArgumentNullException(nameof(xmlDoc), "xmlDoc cannot be null");
        }

        public void GetAppConfig()
        {
            if (File.Exists(_fileName))
                _appConfig.Load(_fileName);
            else
                throw new Exception("app config file " + _fileName + " not found.");
        }

        public string GetInstallEnvironment()
        {
            try
            {
                // AddPath creates an empty appSettings element if none exists, so even this read
                // can change the document. A matching entry without a value attribute throws, and
                // the catch turns that into an empty string.
                var node = _appConfig.DocumentElement.AddPath("appSettings").SelectSingleNode("./add[@key=\"InstallEnvironment\"]"); ;
                if (node == null)
                    return string.Empty;

                return node.Attributes["value"].Value;
            }
            catch
            {
                return string.Empty;
            }
        }

        public bool TryAddAppSetting(string key, string value)
        {
            var added = false;
            try
            {
                var node = _appConfig.DocumentElement.AddPath("appSettings");
                // The key is placed inside a double-quoted XPath literal, so a key containing a
                // double quote makes the query throw, and the method returns false.
                if (node.SelectNodes("./add[@key=\"" + key + "\"]").Count > 0)
                {
                    // Every child is checked, so duplicate entries with the key all get the new
                    // value; comments and children without a key attribute are passed over.
                    foreach (XmlNode child in node.ChildNodes)
                        if (child.Attributes?.GetNamedItem("key")?.Value == key)
                            child.Attributes.GetNamedItem("value").Value = value;
                    added = true;
                }
                else
                    added = node.AddAppSetting(key, value);
            }
            catch
            {
                added = false;
            }
            return added;
        }

        public bool TryRemoveAppSetting(string key)
        {
            var removed = false;
            try
            {
                var node = _appConfig.DocumentElement.AddPath("appSettings");
                // Every add element with the key is removed, so duplicates go together. When
                // nothing matches, the method returns false.
                var matches = node.SelectNodes("./add[@key=\"" + key + "\"]");
                if (matches.Count > 0)
                {
                    // Copying the matches into a list first keeps the loop independent of the
                    // selected node list while children are removed.
                    foreach (XmlNode match in matches.Cast<XmlNode>().ToList())
                    {
                        node.RemoveChild(match);
                        removed = true;
                    }
                }
            }
            catch
            {
                removed = false;
            }
            return removed;
        }

        public bool TryRemoveElement(string elementPath, string elementName)
        {
            try
            {
            
                var path = elementPath.Trim('/');
                XmlNode node = null;
                // The root-name comparison uses elementPath as given, untrimmed. For example,
                // "/runtime/" with elementName "x" trims to "runtime" and queries "runtime/x"
                // under the root.
                if (string.IsNullOrEmpty(path) || _appConfig.DocumentElement.Name.Equals(elementPath))
                    node = _appConfig.DocumentElement.SelectSingleNode(elementName);
                else
                    node = _appConfig.DocumentElement.SelectSingleNode(path + "/" + elementName);

                if (node == null)
                    return false;

                // Only the first matching node is removed. RemoveChild returns that node, which
                // yields true.
                return node.ParentNode.RemoveChild(node) != null;
            }
            catch
            {
                return false;
            }
        }

        public bool Save()
        {
            var saved = false;


            if (string.IsNullOrWhiteSpace(_fileName))
                return true; // we don't have access to even get the bootstrapper config; assume success

            try
            {
                // A file deleted after loading is not recreated, so Save returns false in that
                // case.
                if (File.Exists(_fileName))
                {
                    _appConfig.Save(_fileName);
                    saved = true;
                }
            }
            catch
            {
                saved = false;
            }
            return saved;
        }

        public bool TryAddBinding(string bindingName, string binding)
        {
            var added = false;
            try
            {
                var nsmgr = new XmlNamespaceManager(_appConfig.NameTable);
                nsmgr.AddNamespace("asm", "urn:schemas-microsoft-com:asm.v1");
                // The binding section must exist at this absolute path in the asm namespace.
                // Otherwise the null result throws below and false is returned.
                var assemblyBindingNode = _appConfig.DocumentElement.SelectSingleNode("/configuration/runtime/asm:assemblyBinding", nsmgr);
                // The leading // makes this query search the whole document rather than only below
                // assemblyBindingNode.
                var oldBindingNode = assemblyBindingNode.SelectSingleNode("//asm:assemblyBinding/asm:dependentAssembly[asm:assemblyIdentity [@name=\"" + bindingName + "\"]]", nsmgr);
                if (oldBindingNode != null)
                {
                    var bindingDoc = new XmlDocument();
                    bindingDoc.LoadXml(binding);

                    //Change binding element namespace
                    var resultDoc = new XmlDocument();
                    // Rebuilding the supplied binding with its elements in the asm namespace lets
                    // asm-prefixed queries like the one above find it later.
                    var resultElement = ChangeXmlNamespace(bindingDoc.DocumentElement, resultDoc, "urn:schemas-microsoft-com:asm.v1");

                    var newBindingNode = _appConfig.ImportNode(resultElement, true);
                    // Removing and then appending moves a replaced binding to the end of
                    // assemblyBinding.
                    assemblyBindingNode.RemoveChild(oldBindingNode);
                    assemblyBindingNode.AppendChild(newBindingNode);
                    added = true;
                }
                else
                {
                    var newBinding = new XmlDocument();
                    newBinding.LoadXml(binding);

                    //Change binding element namespace
                    var resultDoc = new XmlDocument();
                    var resultElement = ChangeXmlNamespace(newBinding.DocumentElement, resultDoc, "urn:schemas-microsoft-com:asm.v1");

                    var newBindingNode = _appConfig.ImportNode(resultElement, true);
                    assemblyBindingNode.AppendChild(newBindingNode);
                    added = true;
                }
            }
            catch
            {
                added = false;
            }
            return added;
        }

        /// <summary>
        /// Recursively copies an element tree into targetDoc. Each element gets newNs but keeps its
        /// prefix and local name, attributes keep their original namespaces, and non-element
        /// children such as text are imported unchanged.
        /// </summary>
        private XmlElement ChangeXmlNamespace(XmlElement sourceElement, XmlDocument targetDoc, string newNs)
        {
            var newEl = targetDoc.CreateElement(sourceElement.Prefix, sourceElement.LocalName, newNs);
            foreach (XmlAttribute attr in sourceElement.Attributes)
            {
                var newAttr = targetDoc.CreateAttribute(attr.Prefix, attr.LocalName, attr.NamespaceURI);
                newAttr.Value = attr.Value;
                newEl.Attributes.Append(newAttr);
            }
            foreach (XmlNode sourceChildNode in sourceElement.ChildNodes)
            {
                if (sourceChildNode is XmlElement sourceChildElement)
                {
                    newEl.AppendChild(ChangeXmlNamespace(sourceChildElement, targetDoc, newNs));
                }
                else
                {
                    newEl.AppendChild(targetDoc.ImportNode(sourceChildNode, true));
                }
            }
            return newEl;
        }
    }
}
