/*
 * Turns a recent-list item into its display text by passing it, with the shared recent list, to
 * DisplayNameHelper. The list is null if SourceList is not a List<RecentListItemModel>.
 * ConvertBack returns its input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using GuiElements.ApplicationModels;
using GuiElements.Utils;

namespace GuiElements.RecentList
{
    [ValueConversion(typeof(RecentListItemModel), typeof(string))]
    class DisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<RecentListItemModel> rList = RecentListModel.Model.SourceList as List<RecentListItemModel>;
            return DisplayNameHelper<RecentListItemModel>.GetDisplayName(value, rList);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
