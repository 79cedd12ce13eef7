/*
 * Orders CollectionViewGroup objects whose Name is an UltraComboItemModel. Groups flagged
 * DoNotSort go first and the rest follow by Header. Any other pair of objects compares as equal.
 */
using System.Windows.Data;

namespace GuiElements.UIControls.UltraCombo
{
    public class UltraComboComparer : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            CollectionViewGroup xgroup = x as CollectionViewGroup;
            CollectionViewGroup ygroup = y as CollectionViewGroup;
            if (xgroup != null && ygroup != null)
            {
                UltraComboItemModel xtag = xgroup.Name as UltraComboItemModel;
                UltraComboItemModel ytag = ygroup.Name as UltraComboItemModel;
                if (xtag != null && ytag != null)
                {
                    // Groups flagged DoNotSort come before the others and compare as equal among themselves.
                    if (!xtag.DoNotSort && !ytag.DoNotSort)
                    {
                        // Uses string.CompareTo, which is a culture-sensitive comparison of the
                        // two headers.
                        return xtag.Header.CompareTo(ytag.Header);
                    }
                    else
                    {
                        if (xtag.DoNotSort == ytag.DoNotSort)
                        {
                            return 0;
                        }
                        // Example: if x is flagged and y is not, the result is -1, so x goes
                        // first; reversed, the result is 1.
                        return xtag.DoNotSort ? -1 : 1;
                    }
                    
                }
            }


            return 0;
        }
    }
}
