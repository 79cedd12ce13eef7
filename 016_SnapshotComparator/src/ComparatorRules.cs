using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

namespace SnapshotComparator
{
    public class ComparatorRules
    {
        public List<AttributeDiffRule> AttributeDiffRules { get; private set; } = new List<AttributeDiffRule>();
        public List<ReferenceRule> ReferenceRules { get; private set; } = new List<ReferenceRule>();
        public List<AttributeDiffRule> SnapshotAttributeRules { get; private set; } = new List<AttributeDiffRule>();
        public List<ReferenceRule> SnapshotReferenceRules { get; private set; } = new List<ReferenceRule>();

        internal bool IgnoreProcessBarButtonGlyph { get; set; }
        internal bool IgnoreGroupHostButtonGlyph { get; set; }
        internal bool IgnoreQuickPanelButtonGlyph { get; set; }
        internal bool IgnoreTrayButtonGlyph { get; set; }
        internal bool IgnoreSelectorButtonGlyph { get; set; }

        internal bool IgnoreTrayButtonText { get; set; }
        internal bool IgnoreSelectorButtonText { get; set; }
        internal bool IgnoreGroupHostLabel { get; set; }

        private bool[] _defaultSwitches;
        /// <summary>
        /// Files are loaded in list order into the default lists; missing files are skipped without
        /// error.
        /// </summary>
        public ComparatorRules(List<string> filesList)
        {
            // Read default rules
            foreach (var defaultFile in filesList)
            {
                if (File.Exists(defaultFile))
                {
                    Load(AttributeDiffRules, ReferenceRules, defaultFile);
                }
            }
            _defaultSwitches = GetSwitches();
        }

        private bool[] GetSwitches()
        {
            return new[] { IgnoreProcessBarButtonGlyph, IgnoreGroupHostButtonGlyph, IgnoreQuickPanelButtonGlyph,
                IgnoreTrayButtonGlyph, IgnoreSelectorButtonGlyph, IgnoreTrayButtonText, IgnoreSelectorButtonText, IgnoreGroupHostLabel };
        }

        private void SetSwitches(bool[] s)
        {
            IgnoreProcessBarButtonGlyph = s[0];
            IgnoreGroupHostButtonGlyph = s[1];
            IgnoreQuickPanelButtonGlyph = s[2];
            IgnoreTrayButtonGlyph = s[3];
            IgnoreSelectorButtonGlyph = s[4];
            IgnoreTrayButtonText = s[5];
            IgnoreSelectorButtonText = s[6];
            IgnoreGroupHostLabel = s[7];
        }

        public void ReadSnapshotRules(string snapshotPath)
        {
            // Read snapshot specific rules
            string fileName = Path.GetFileNameWithoutExtension(snapshotPath) + "Rules.xml";
            string snapshotDir = Path.GetDirectoryName(snapshotPath);
            string filePath = Path.Combine(snapshotDir, fileName);
            if (File.Exists(filePath))
            {
                Load(SnapshotAttributeRules, SnapshotReferenceRules, filePath);
            }
        }

        public void ClearSnapshotRules()
        {
            SnapshotAttributeRules.Clear();
            SnapshotReferenceRules.Clear();
            SetSwitches(_defaultSwitches);
        }

        private void Load(List<AttributeDiffRule> attrRules, List<ReferenceRule> refRules, string fileName)
        {
            int attrCount = attrRules.Count, refCount = refRules.Count;
            try
            {
                // Read rules from xml file.
                XmlDocument rulesDocument = new XmlDocument();
                rulesDocument.Load(fileName);
                XmlElement root = rulesDocument.DocumentElement;
                // Each switch is set only when its attribute is present, so a later file overrides
                // an earlier one and an absent attribute keeps the previous value. Snapshot rule
                // files set these same switches, and ClearSnapshotRules restores the default values.
                if (root.Attributes["IgnoreTrayButtonGlyph"] != null)
                {
                    IgnoreTrayButtonGlyph = bool.Parse(root.Attributes["IgnoreTrayButtonGlyph"].Value);
                }
                if (root.Attributes["IgnoreSelectorButtonGlyph"] != null)
                {
                    IgnoreSelectorButtonGlyph = bool.Parse(root.Attributes["IgnoreSelectorButtonGlyph"].Value);
                }
                if (root.Attributes["IgnoreQuickPanelButtonGlyph"] != null)
                {
                    IgnoreQuickPanelButtonGlyph = bool.Parse(root.Attributes["IgnoreQuickPanelButtonGlyph"].Value);
                }
                if (root.Attributes["IgnoreGroupHostButtonGlyph"] != null)
                {
                    IgnoreGroupHostButtonGlyph = bool.Parse(root.Attributes["IgnoreGroupHostButtonGlyph"].Value);
                }
                if (root.Attributes["IgnoreProcessBarButtonGlyph"] != null)
                {
                    IgnoreProcessBarButtonGlyph = bool.Parse(root.Attributes["IgnoreProcessBarButtonGlyph"].Value);
                }
                if (root.Attributes["IgnoreTrayButtonText"] != null)
                {
                    IgnoreTrayButtonText = bool.Parse(root.Attributes["IgnoreTrayButtonText"].Value);
                }
                if (root.Attributes["IgnoreSelectorButtonText"] != null)
                {
                    IgnoreSelectorButtonText = bool.Parse(root.Attributes["IgnoreSelectorButtonText"].Value);
                }
                if (root.Attributes["IgnoreGroupHostLabel"] != null)
                {
                    IgnoreGroupHostLabel = bool.Parse(root.Attributes["IgnoreGroupHostLabel"].Value);
                }

                // Read attribute rules/ reference rules.
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "AttributeName")
                    {
                        AttributeDiffRule rule = new AttributeDiffRule(node.Attributes["Value"]?.Value, node.Attributes["Control"]?.Value);
                        // A rule with neither name nor control would match every attribute in
                        // CheckAttribute, so such rules are dropped.
                        if (rule.AttributeName != string.Empty || rule.ControlName != string.Empty)
                        {
                            attrRules.Add(rule);
                        }
                    }
                    else if (node.Name == "ReferenceRule")
                    {
                        // File, Uid and IgnoreButtonCheck are all required here; a missing one
                        // throws, and the catch then discards every rule read so far from this
                        // file.
                        ReferenceRule rule = new ReferenceRule(node.Attributes["File"].Value, node.Attributes["Uid"].Value, Boolean.Parse(node.Attributes["IgnoreButtonCheck"].Value));
                        refRules.Add(rule);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, including a bad bool on the root, drops only the rules this file
                // added; earlier files' rules stay. Glyph and text switches set before the failure
                // stay set.
                attrRules.RemoveRange(attrCount, attrRules.Count - attrCount);
                refRules.RemoveRange(refCount, refRules.Count - refCount);
            }
        }

        internal bool ContainsAttribute(KeyValuePair<string, string> attributeInfo)
        {
            return AttributeDiffRules.Find(rule => CheckAttribute(rule, attributeInfo)) != null ||
                SnapshotAttributeRules.Find(rule => CheckAttribute(rule, attributeInfo)) != null;
        }

        private bool CheckAttribute(AttributeDiffRule rule, KeyValuePair<string, string> attributeInfo)
        {
            // An empty ControlName applies the rule to any control; otherwise the attribute's
            // control (the pair's Value) must match exactly.
            if (rule.ControlName != string.Empty && rule.ControlName != attributeInfo.Value)
            {
                return false;
            }
            // An empty AttributeName matches every attribute on the named control. The prefix test
            // uses the current culture, so "Foo" also matches "FooBar".
            if (rule.AttributeName == string.Empty || attributeInfo.Key.StartsWith(rule.AttributeName))
            {
                return true;
            }
            return false;
        }

        internal IEnumerable<ReferenceRule> GetReferenceRule(string uid)
        {
            // Union drops duplicates by reference only, so two rules with identical content loaded
            // from different files are both returned.
            List<ReferenceRule> rulesToCheck = ReferenceRules.Union(SnapshotReferenceRules).ToList<ReferenceRule>();
            foreach (var rule in rulesToCheck)
            {
                if (String.CompareOrdinal(rule.Uid, uid) == 0)
                {
                    yield return rule;
                }
            }
        }
    }

    /// <summary>
    /// Defines an attribute to verify on the snapshots for a common diff. 
    /// GUIElements that have an attribute whose name starts with AttributeName will be ignored in the comparison.
    /// If controlName is not empty, the ignore rule will only be applied if the element is on that specific control.
    /// </summary>
    public class AttributeDiffRule
    {
        public AttributeDiffRule(string name, string controlName)
        {
            AttributeName = name == null ? String.Empty : name;
            ControlName = controlName == null ? String.Empty : controlName;
        }

        public string AttributeName { get; internal set; }

        public string ControlName { get; internal set; }
    }

    /// <summary>
    /// Defines a reference in an snapshot to check for a diff. 
    /// The Reference file should be the path to the zipped layout package.
    /// The GUIElement with Uid will be verified for a difference between the reference and the new snapshot. 
    /// </summary>
    public class ReferenceRule
    {
        public string ReferenceFile { get; internal set; }

        public string Uid { get; internal set; }
        public bool IgnoreButtonCheck { get; private set; }

        private XmlNode _referenceNode;

        public ReferenceRule(string file, string uid, bool ignoreButtonCheck)
        {
            ReferenceFile = file;
            Uid = uid;
            IgnoreButtonCheck = ignoreButtonCheck;
        }

        internal bool ShouldIgnore(XmlNode node)
        {
            // An unreadable archive or a Uid not found in it never causes an ignore.
            XmlNode referenceNode = ReferenceNode();
            if (referenceNode == null)
            {
                return false;
            }
            return CompareNodes(referenceNode, node);
        }

        private XmlNode ReferenceNode()
        {
            // The node is cached only once found; a null result, from a failed read or no match,
            // is retried by reopening the archive on every call.
            if (_referenceNode != null)
            {
                return _referenceNode;
            }
            try
            {
                XmlDocument referenceDocument = new XmlDocument();
                using (ZipArchive archive = ZipFile.OpenRead(ReferenceFile))
                {
                    // Every entry is loaded into the same document, and each Load replaces the
                    // previous content, so only the last entry in the archive is searched.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        using (StreamReader reader = new StreamReader(entry.Open()))
                        {
                            referenceDocument.Load(reader);
                        }
                    }
                }
                // The Uid is spliced into the XPath literal unescaped, so a Uid containing a
                // single quote makes SelectNodes throw; the catch below then yields null and the
                // rule never ignores anything. Only the first match is used.
                XmlNodeList nodeList = referenceDocument.SelectNodes(String.Format("//node()[@UIElement_Uid='{0}']", Uid));
                _referenceNode = nodeList.Item(0);
                return _referenceNode;
            }
            catch (Exception)
            {
            }
            return null;
        }

        private bool CompareNodes(XmlNode referenceNode, XmlNode node)
        {
            //  If a rule has attributes, compare that the node has every attribute defined with the same value. 
            if (referenceNode.Attributes.Count > 0)
            {
                // Equal counts together with every reference attribute being present means both
                // nodes carry the same attribute names.
                if (referenceNode.Attributes.Count != node.Attributes.Count)
                {
                    return false; // If attribute count isn't the same, there must be a difference.
                }
                // Ignoring the checked state needs both the rule flag and a reference element
                // whose Property_IgnorableKind is exactly Tray_Button (ordinal match); a missing
                // attribute gives null and compares unequal.
                bool ignoreIsChecked = (String.CompareOrdinal(referenceNode.Attributes["Property_IgnorableKind"]?.Value, "Tray_Button") == 0) 
                    && IgnoreButtonCheck;
                foreach (XmlAttribute attribute in referenceNode.Attributes)
                {
                    // Ignore UIElement_Uid when comparing the nodes. Since it is what we use to match them, it is not used for a diff.
                    if (attribute.Name != "UIElement_Uid")
                    {
                        // Only attribute presence and ToggleButton_IsChecked are compared; any
                        // other attribute may differ in value and the nodes still count as equal.
                        // A differing checked state is allowed only when ignoreIsChecked holds.
                        if (node.Attributes[attribute.Name] == null || // If the attribute is not present or a checked state that is not ignored differs, there must be a difference.
                            (attribute.Value != node.Attributes[attribute.Name].Value && !ignoreIsChecked && attribute.Name == "ToggleButton_IsChecked"))
                        {
                            return false;
                        }
                    }
                }
            }

            // If the rule has child nodes, compare if the node has every child node defined with the same values. 
            if (referenceNode.ChildNodes.Count > 0)
            {
                // Children are matched by position, so reordered children count as a difference.
                if (referenceNode.ChildNodes.Count != node.ChildNodes.Count)
                {
                    // The reference has child nodes but the node being checked doesn't. Return different
                    return false;
                }

                // Recursively iterate and compare child nodes
                for (int i = 0; i <= referenceNode.ChildNodes.Count - 1; i++)
                {
                    if (!CompareNodes(referenceNode.ChildNodes[i], node.ChildNodes[i]))
                    {
                        return false; // If nodes are not the same return false.
                    }
                }
            }
            return true; // If we reached this point nodes are the same.
        }
    }
}
