/*
 * Builds an indented, XML-like text tree. Each node holds a name, attributes and children, and
 * Save writes the node on a new line at its offset, with children four spaces deeper. Attribute
 * values arrive already escaped by SnapshotNodeAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GuiUtils.Test
{
    class SnapshotNode
    {
        private List<SnapshotNode> _subNodes;
        private List<SnapshotNodeAttribute> _attrs;
        public string Name { get; private set; }
        public SnapshotNode(string name)
        {
            Name = name;
            _subNodes = new List<SnapshotNode>();
            _attrs = new List<SnapshotNodeAttribute>();
        }

        public void AddAttribute(SnapshotNodeAttribute attr)
        {
            _attrs.Add(attr);
        }

        public void AddChild(SnapshotNode subNode)
        {
            _subNodes.Add(subNode);
        }

        /// <summary>
        /// For a root with one leaf child, Save(0) produces "\n&lt;root&gt;\n    &lt;child/&gt;\n
        /// \n&lt;/root&gt;". The leaf leaves a line holding only its indent, because the closing
        /// line is written even when FillTail adds nothing.
        /// </summary>
        public void Save(int offset, StringBuilder acc)
        {
            acc.Append(Environment.NewLine);
            acc.Append(new string(' ', offset));
            FillHead(acc);
            _subNodes.ForEach(child =>
            {
                child.Save(offset + 4, acc);
            });
            acc.Append(Environment.NewLine);
            acc.Append(new string(' ', offset));
            FillTail(acc);
        }

        private void FillHead(StringBuilder sb)
        {
            sb.Append("<" + Name);
            _attrs.ForEach(a =>
            {
                // Names are written as given; only values go through escaping, in the attribute's
                // setter.
                sb.Append(" " + a.Name + "=\"" + a.Value + "\"");
            });
            // A node without children closes itself, and FillTail then writes no closing tag.
            if (_subNodes.Count <= 0)
                sb.Append("/>");
            else
                sb.Append(">");
        }

        private void FillTail(StringBuilder sb)
        {
            if (_subNodes.Count > 0)
                sb.Append("</" + Name + ">");
        }
    }
}
