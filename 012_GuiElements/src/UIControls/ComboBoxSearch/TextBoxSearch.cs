using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls.ComboBoxSearch
{
    /// <summary>
    /// Search text box: SearchQueryChanged reports the trimmed query whenever the text changes.
    /// </summary>
    public class TextBoxSearch : TextBoxControl
    {
        public event EventHandler<string> SearchQueryChanged;

        static TextBoxSearch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxSearch), new FrameworkPropertyMetadata(typeof(TextBoxSearch)));
        }

        public TextBoxSearch()
        {
        }

        /// <summary>
        /// The typed text without surrounding blanks.
        /// </summary>
        public string SearchQuery => (Text ?? string.Empty).Trim();

        /// <summary>
        /// The text box itself, for code that edits the query.
        /// </summary>
        public TextBox TextEdit => this;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            SearchQueryChanged?.Invoke(this, SearchQuery);
        }
    }
}
