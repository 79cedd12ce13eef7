/*
 * Turns a logical element uid into a readable label for error logs. Uids containing TreeItem are
 * described by the text of the element's DataContext, other elements by their hint. An empty
 * string is returned when there is no hint or when the lookup throws ArgumentException.
 */
using System;
using System.Windows;
using SnapshotComparator;

namespace GuiUtils.Test.LogErrorFormatters
{
    class ElementInfoProvider : IElementInfoProvider
    {
        public string ProvideHumanString(string logicalElementUid)
        {
            try
            {
                var el = TestUtil.FindElementEverywhere(logicalElementUid);
                if (logicalElementUid.Contains("TreeItem"))
                {
                    // Returns null instead of an empty string when the element or its DataContext
                    // is missing.
                    return (el as FrameworkElement)?.DataContext?.ToString();
                }
                var hint = el?.GetHint();
                if (!string.IsNullOrEmpty(hint))
                {
                    return hint;
                }
                return string.Empty;
            }
            catch (ArgumentException)
            {
                return string.Empty;
            }
        }
    }
}
