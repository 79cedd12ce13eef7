using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace GuiUtils.Test
{
    /// <summary>
    /// Black list of control properties excluded from snapshot comparison, keyed by property name
    /// with the controls it applies to.
    /// </summary>
    public class PropertyFilter
    {        
        public void LoadBlackFilter(string path)
        {
            LoadFilter(path, _blackFilter);            
        }

        public bool IsValidProperty(string propName, string controlName, string ownerName)
        {
            bool isValid = true;
            // With an empty filter every property is valid.
            if (_blackFilter.Count > 0)
            {
                // A property is excluded when listed for either the control or its owner, or for
                // "All".
                isValid = !ContainsPair(_blackFilter, propName, controlName) && !ContainsPair(_blackFilter, propName, ownerName);
            }
            return isValid;
        }

        /// <summary>
        /// Replaces the filter contents; a missing file leaves it empty and returns false.
        /// </summary>
        private bool LoadFilter(string path, Dictionary<string, List<string>> filter)
        {
            bool success = false; 
            if (File.Exists(path))
            {
                filter.Clear();
                XmlDocument xmlFilterDoc = new XmlDocument();
                xmlFilterDoc.Load(path);
                XmlNode filterNode = xmlFilterDoc.DocumentElement;
                // Property and Control elements are found at any depth of the document.
                XmlNodeList propertyList = xmlFilterDoc.GetElementsByTagName("Property");
                XmlNodeList controlPropertyList = xmlFilterDoc.GetElementsByTagName("Control");                
                foreach (XmlNode node in propertyList)
                {
                    AddPropertyNode(node, filter);
                }
                foreach (XmlNode node in controlPropertyList)
                {
                    AddControlNode(node, filter);
                }                
                success = true;
            }
            else
            {                
                filter.Clear();
            }
            return success;
        }

        /// <summary>
        /// Each child element name of a Property element is a control name; repeated property
        /// entries append to the same list.
        /// </summary>
        private void AddPropertyNode(XmlNode node, Dictionary<string, List<string>> filter)
        {
            string propName = node.Attributes["Name"].Value;
            List<string> propControls = new List<string>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                propControls.Add(childNode.Name);
            }
            if (!filter.ContainsKey(propName))
            {
                filter.Add(propName, propControls);                
            }
            else
            {
                foreach (string ctrl in propControls)
                {
                    filter[propName].Add(ctrl);
                }
            }
        }

        /// <summary>
        /// Inverse layout: a Control element's children are property names, and the control name is
        /// added under each.
        /// </summary>
        private void AddControlNode(XmlNode node, Dictionary<string, List<string>> filter)
        {
            List<string> properties = new List<string>();
            properties.Add(node.Attributes["Name"].Value);
            foreach(XmlNode childNode in node.ChildNodes)
            {
                if (!filter.ContainsKey(childNode.Name))
                {
                    filter.Add(childNode.Name, new List<string>(properties));
                }
                else
                {
                    filter[childNode.Name].Add(properties[0]);
                }   
            }
        }

        private bool ContainsPair(Dictionary<string, List<string>> filter, string propName, string control)
        {
            if (filter.ContainsKey(propName))
            {
                if (filter[propName].Contains(control) || filter[propName].Contains("All"))
                {
                    return true;
                }
            }
            return false;
        }

        private Dictionary<string, List<string>> _blackFilter = new Dictionary<string, List<string>>();
    }    
}
