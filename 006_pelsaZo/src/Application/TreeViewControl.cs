/*
 * Turns a flat collection of PMHX records, linked by ParentId, into a hierarchy in one of two
 * forms: an indented XML file written by CreateICD9Xml, or an in-memory PmhxXmlNode tree built by
 * OnLoaded and stored on OptiMobileContext.Current. Both forms treat records with ParentId 0 as
 * roots. At each level the code finds children by scanning the whole collection for a matching
 * ParentId, and the recursive helpers descend until a record has no children. Records whose
 * ParentId chain never reaches 0 are left out of both forms. Both entry points set
 * IsICD9FileCreated to true.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using pelsaZo.Library;
using System.Xml;
using System.Windows.Controls;

namespace pelsaZo.Application
{
    public class TreeViewControl
    {
        /// <summary>
        /// Backing field for Source; nothing else in the class reads it, because the static methods
        /// take their collection as an argument.
        /// </summary>
        private ObservableCollection<object> source;
        public ObservableCollection<object> Source
        {
            get { return source; }
            set
            {
                source = value;
            }
        }
        /// <summary>
        /// The argument is kept twice: as the raw flat collection and as the converted tree. Every
        /// element must be a PMHX, because each filter casts with "as" and then reads ParentId.
        /// </summary>
        public static void OnLoaded(object icd9Collection)
        {
            OptiMobileContext.Current.PMHXSearchDetails = icd9Collection as ObservableCollection<object>;
            OptiMobileContext.Current.PmhxXmlNodeSearchDetails = ConvertXMLNodeInObject(icd9Collection);            
            OptiMobileContext.Current.IsICD9FileCreated = true;
        }
        public static void CreateICD9Xml(object icd9Collection)
        {
            // Overwrites ICD9.xml in the application base directory. With a null encoding,
            // XmlTextWriter writes UTF-8 and leaves the encoding attribute out of the declaration.
            XmlTextWriter newICD9Xml = new XmlTextWriter(AppDomain.CurrentDomain.BaseDirectory + "ICD9.xml", null);
            newICD9Xml.Formatting = Formatting.Indented;
            newICD9Xml.WriteStartDocument();            
            newICD9Xml.WriteStartElement("Nodes");            
            ObservableCollection<object> source = icd9Collection as ObservableCollection<object>;
            // Roots are records with ParentId 0. If the argument is not an
            // ObservableCollection<object>, source is null and this Where throws.
            List<PMHX> parentCollection = source.Where(l => (l as PMHX).ParentId == 0).Cast<PMHX>().ToList();
            if (parentCollection.Count > 0)
            {
                for (int i = 0; i <= parentCollection.Count - 1; i++)
                {                    
                    newICD9Xml.WriteStartElement("Node");
                    newICD9Xml.WriteAttributeString("Name", parentCollection[i].Name);
                    newICD9Xml.WriteAttributeString("Value", parentCollection[i].Id.ToString());
                    newICD9Xml.WriteAttributeString("ParentID", parentCollection[i].ParentId.ToString());
                    newICD9Xml.WriteAttributeString("Scode", parentCollection[i].Scode);
                    newICD9Xml.WriteAttributeString("Hidden", parentCollection[i].Hidden.ToString());
                    // This scan only decides IsLeaf for the root; LoadTree repeats the same scan
                    // to write the children.
                    List<PMHX> childCollection = source.Where(l => (l as PMHX).ParentId == parentCollection[i].Id).Cast<PMHX>().ToList();
                    if (childCollection.Count > 0)
                    {                        
                        newICD9Xml.WriteAttributeString("IsLeaf", "False");
                        newICD9Xml.WriteAttributeString("IsExpanded", "False");
                        // The child elements are written before WriteEndElement, so they nest
                        // inside this root's Node element. For example, root Id 5 with a single
                        // leaf child Id 9 gives <Node Value="5" ParentID="0" IsLeaf="False"><Node
                        // Value="9" ParentID="5" IsLeaf="True"/></Node>.
                        LoadTree(source, parentCollection[i], newICD9Xml);
                        newICD9Xml.WriteEndElement();
                    }
                    else
                    {                        
                        newICD9Xml.WriteAttributeString("IsLeaf", "True");
                        newICD9Xml.WriteAttributeString("IsExpanded", "False");
                        newICD9Xml.WriteEndElement();
                    }
                }

            }
            // The flag is set before the document is ended and the file is closed.
            OptiMobileContext.Current.IsICD9FileCreated = true;
            newICD9Xml.WriteEndDocument();
            newICD9Xml.Flush();
            newICD9Xml.Close();
        }
        /// <summary>
        /// Writes one Node element for each child of pmhx, recursing depth-first. A child element
        /// stays open while its own descendants are written.
        /// </summary>
        private static void LoadTree(ObservableCollection<object> source, Domain.PMHX pmhx, XmlTextWriter xmlTextWriter)
        {
            List<PMHX> childCollection = source.Where(l => (l as PMHX).ParentId == pmhx.Id).Cast<PMHX>().ToList();
            for (int i = 0; i < childCollection.Count; i++)
            {                
                // A record counts as a branch when at least one record names it as parent;
                // otherwise it is written as a leaf.
                if (source.Where(l => (l as PMHX).ParentId == childCollection[i].Id).Cast<PMHX>().ToList().Count > 0)
                {
                    xmlTextWriter.WriteStartElement("Node");
                    xmlTextWriter.WriteAttributeString("Name", childCollection[i].Name);
                    xmlTextWriter.WriteAttributeString("Value", childCollection[i].Id.ToString());
                    xmlTextWriter.WriteAttributeString("ParentID", childCollection[i].ParentId.ToString());
                    xmlTextWriter.WriteAttributeString("Scode", childCollection[i].Scode);
                    xmlTextWriter.WriteAttributeString("Hidden", childCollection[i].Hidden.ToString());
                    xmlTextWriter.WriteAttributeString("IsLeaf", "False");
                    xmlTextWriter.WriteAttributeString("IsExpanded", "False");
                    LoadTree(source, childCollection[i], xmlTextWriter);
                    xmlTextWriter.WriteEndElement();
                }
                else
                {
                    xmlTextWriter.WriteStartElement("Node");
                    xmlTextWriter.WriteAttributeString("Name", childCollection[i].Name);
                    xmlTextWriter.WriteAttributeString("Value", childCollection[i].Id.ToString());
                    xmlTextWriter.WriteAttributeString("ParentID", childCollection[i].ParentId.ToString());
                    // Only leaves below the root level get their Scode reformatted: a 4-character
                    // code gets a dot after the third character, so "1234" becomes "123.4". Codes
                    // of other lengths, and all root Scodes, are written as they are.
                    xmlTextWriter.WriteAttributeString("Scode", childCollection[i].Scode.Length ==4 ?childCollection[i].Scode.Insert(3,"."): childCollection[i].Scode);
                    xmlTextWriter.WriteAttributeString("Hidden", childCollection[i].Hidden.ToString());
                    xmlTextWriter.WriteAttributeString("IsLeaf", "True");
                    xmlTextWriter.WriteAttributeString("IsExpanded", "False");
                    xmlTextWriter.WriteEndElement();
                }


            }

        }
        /// <summary>
        /// Builds the in-memory equivalent of the XML tree. Root nodes have Parent set to null, and
        /// their children are attached through LoadChildInNode.
        /// </summary>
        private static ObservableCollection<PmhxXmlNode> ConvertXMLNodeInObject(object icd9Collection)
        {
            ObservableCollection<object> source = icd9Collection as ObservableCollection<object>;
            ObservableCollection<PmhxXmlNode> PMHXXMLNodeCollections = new ObservableCollection<PmhxXmlNode>();
            // The PMHX records are copied into a list before iteration, so the ForEach loop never
            // enumerates the observable collection itself.
            source.Where(l => (l as PMHX).ParentId == 0).Cast<PMHX>().ToList()
                                                        .AsParallel().ForEach(p =>
                                                        {
                                                            PmhxXmlNode pmhxXmlNode = new PmhxXmlNode { Name = p.Name, Value = p.Id, ParentId = p.ParentId, Scode = p.Scode, Hidden = p.Hidden, Parent = null };
                                                            if (source.Where(l => (l as PMHX).ParentId == p.Id).Cast<PMHX>().ToList().Count > 0)
                                                            {
                                                                pmhxXmlNode.IsLeaf = false;
                                                                // The whole collection is passed down as
                                                                // IEnumerable<PMHX>, so every level of recursion
                                                                // scans all records again.
                                                                LoadChildInNode(source.Cast<PMHX>(), pmhxXmlNode);
                                                            }
                                                            else
                                                            {
                                                                pmhxXmlNode.IsLeaf = true;
                                                            }
                                                            PMHXXMLNodeCollections.Add(pmhxXmlNode);
                                                        });
            return PMHXXMLNodeCollections;
        }
        /// <summary>
        /// Replaces pmhx.Childs with a new collection that holds one node for each record whose
        /// ParentId equals pmhx.Value.
        /// </summary>
        private static void LoadChildInNode(IEnumerable<PMHX> source, PmhxXmlNode pmhx)
        {
            List<PMHX> childCollection = source.Where(l => l.ParentId == pmhx.Value).ToList();
            pmhx.Childs = new ObservableCollection<PmhxXmlNode>();
            pmhx.Childs.AddRangeWithoutLock(childCollection.Select(c =>
            {
                PmhxXmlNode childPmhx = null;
                if (source.Where(l => l.ParentId == c.Id).ToList().Count > 0)
                {
                    // Each child keeps a back-reference to its parent node. The child is filled in
                    // recursively before it is returned to the Select, so descendants are complete
                    // by the time the child is added.
                    childPmhx = new PmhxXmlNode { Name = c.Name, Value = c.Id, ParentId = c.ParentId, Scode = c.Scode, Hidden = c.Hidden, IsLeaf = false, Parent = pmhx };
                    LoadChildInNode(source, childPmhx);
                }
                else
                {
                    // Leaf children get IsLeaf true and no Childs collection is assigned, so their
                    // Childs is never set to a collection here.
                    childPmhx = new PmhxXmlNode { Name = c.Name, Value = c.Id, ParentId = c.ParentId, Scode = c.Scode, Hidden = c.Hidden, IsLeaf = true, Parent = pmhx };
                }
                return childPmhx;
            }));
        }
    }
}
