/*
 * Provides a list box whose template contains a text box named PART_Filter. Typing in that box
 * keeps only the items whose Header contains the text, ignoring case. OnApplyTemplate captures the
 * template part, Loaded attaches its TextChanged handler and Unloaded removes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public class SearchListBox : ListBox
    {
        #region Constructor

        static SearchListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchListBox), new FrameworkPropertyMetadata(typeof(SearchListBox)));
        }

        public SearchListBox()
        {
            Loaded += SearchListBox_Loaded;
            Unloaded += SearchListBox_Unloaded;
        }

        #endregion

        #region Private Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // This is null if the template lacks the part or the part is not a TextBox, and then
            // filtering is never hooked up.
            _filterTextBox = this.GetTemplateChild("PART_Filter") as TextBox;
        }

        private void SearchListBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_filterTextBox != null)
                _filterTextBox.TextChanged -= FilterTextBox_TextChanged;
        }

        private void SearchListBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (_filterTextBox != null)
                _filterTextBox.TextChanged += FilterTextBox_TextChanged;
        }

        #endregion

        #region Controls

        TextBox _filterTextBox;

        #endregion

        #region Event Handlers

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each item is cast to SearchListBoxItemModel. An empty filter matches every item,
            // because IndexOf with an empty string returns 0.
            Items.Filter = item => ((item as SearchListBoxItemModel).Header.IndexOf((sender as TextBox).Text, StringComparison.InvariantCultureIgnoreCase) >= 0);
        }

        #endregion
    }
}
