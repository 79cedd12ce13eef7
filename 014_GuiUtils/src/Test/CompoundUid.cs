using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GuiUtils.Test
{
    /// <summary>
    /// Uid split into a chain of parts, each searched for inside the element found by the previous
    /// one.
    /// </summary>
    internal class CompoundUid
    {
        public static CompoundUid GetCompositiveUid(string uid)
        {
            CompoundUid compoundUid = new CompoundUid();
            // The outer part keeps its trailing separator; with no separator the whole Uid is the
            // outer part.
            int separatorIndex = uid.IndexOf(Separator);
            string outerUid = separatorIndex < 0 ? uid : uid.Substring(0, separatorIndex + 1);
            compoundUid.Add(outerUid);
            if (outerUid == uid)
            {
                return compoundUid;
            }
            // Inner parts are separated by a doubled separator: "A|B||C||D" gives "A|", then
            // "|B|", "|C|", "|D".
            string[] innerUids = uid.Substring(outerUid.Length + 1, (uid.Length - outerUid.Length - 1)).Split(new string[] { Separator.ToString() + Separator }, StringSplitOptions.None);
            for (int i = 0; i < innerUids.Length; i++)
            {
                // Under "DetailTree|" the first inner part has no leading separator.
                if (i == 0 && outerUid == "DetailTree|")
                {
                    compoundUid.Add(innerUids[0] + Separator);
                }
                else if (i != innerUids.Length - 1)
                {
                    compoundUid.Add(Separator + innerUids[i] + Separator);
                }
                else
                {
                    compoundUid.Add(Separator + innerUids[i]);
                }
            }
            return compoundUid;            
        }

        /// <summary>
        /// Builds the full Uid by prefixing Uids of ancestors while the current Uid starts with the
        /// separator, stopping at the root.
        /// </summary>
        public static string ConstructFullUid(UIElement element)
        {
            string fullUid = string.Empty;
            if (element != null)            
            {
                bool isTreeView = false;
                if (element as TreeViewItem != null)
                {
                    fullUid = TestUtil.GetTreeItemVirtualUid(element as TreeViewItem);
                    isTreeView = true;
                }
                else
                {
                    fullUid = element.Uid;
                }
                var currEl = element;
                var par = element;
                // Throws for an empty Uid, since the first character is read.
                while (currEl.Uid[0] == Separator)
                {
                    par = VisualTreeHelper.FindParentWithUid(par);
                    // Inside a tree, intermediate TreeViewItem ancestors are skipped so only the
                    // outermost item prefix is added.
                    if (isTreeView && par is TreeViewItem)
                    {
                        continue;
                    }
                    if (par == null)
                    {
                        break;
                    }                    
                    if (par.Uid.EndsWith(Separator.ToString()))
                    {                        
                        currEl = par;
                        var loopItem = currEl as TreeViewItem;
                        if (loopItem != null)
                        {
                            fullUid = TestUtil.GetTreeItemVirtualUid(loopItem) + fullUid;
                            isTreeView = true;
                        }
                        else
                        {
                            fullUid = (TestUtil.GetVirtualUid(currEl) ?? currEl.Uid) + fullUid;
                        }
                    }
                }                                    
            }
            return fullUid;
        }

        /// <summary>
        /// The active dialog is searched first, then every window in enumeration order; the first
        /// match wins.
        /// </summary>
        public static UIElement FindElementByCompoundUid(CompoundUid comUid)
        {
            UIElement element = null;
            var dlg = TestUtil.FindActiveDialog();
            if (dlg != null)
            {
                element = FindElementByCompoundUid(dlg, comUid);
            }
            if (element != null)
            {
                return element;
            }
            return TestUtil.EnumerateWindows(true)
                 .Select(wnd =>
                 {
                     return FindElementByCompoundUid(wnd, comUid);
                 })
                 .Where(el =>
                 {
                     return el != null;
                 })
                 .FirstOrDefault();
        }

        public static char Separator
        {
            get { return '|'; }
        }

        public List<string> ComUid { get { return _comUid; } }

        private CompoundUid()
        {
            _comUid = new List<string>();
        }

        /// <summary>
        /// Each step searches inside the previous result; a missing step returns null.
        /// </summary>
        private static UIElement FindElementByCompoundUid(UIElement control, CompoundUid comUid)
        {
            int startIndex = 0;
            UIElement foundElement = VisualTreeHelper.FindUIElementByUid(control, comUid.ComUid[startIndex], false, false);
            for (int i = startIndex + 1; i < comUid.ComUid.Count; i++)
            {                
                foundElement = VisualTreeHelper.FindUIElementByUid(foundElement, comUid.ComUid[i], false, false);
                if (foundElement == null)
                {
                    return null;
                }
            }            
            return foundElement;
        }

        private void Add(string uid)
        {
            _comUid.Add(uid);
        }

        private List<string> _comUid;                
    }    
}
