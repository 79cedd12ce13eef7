using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Common;
using GuiUtils;

namespace GuiElements.UIControls.ComboBoxSearch
{
    /// <summary>
    /// Popup of the search results of a ComboBoxSearch. With a CloseHandler set, the owner decides
    /// when the popup closes instead of the search box.
    /// </summary>
    public class SearchPopup : PopupEmbedded
    {
        public Action CloseHandler { get; set; }
    }

    /// <summary>
    /// Editable search box: typing filters the search tokens of its DataContext (an ISearchEngine or
    /// an ISearchable) by their SearchString and lists the matches in SearchPopup; choosing a match
    /// performs its action. SearchTextChanged reports every change of the typed text, EscapePressed
    /// the Escape key.
    /// </summary>
    public class ComboBoxSearch : ComboBox
    {
        private readonly ListBox _resultsList;
        private TextBox _textBox;
        private bool _lockTextChanged;

        protected List<SearchToken> _filteredTokens;

        public event Action<string> SearchTextChanged;

        public event Action EscapePressed;

        static ComboBoxSearch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxSearch), new FrameworkPropertyMetadata(typeof(ComboBoxSearch)));
        }

        public ComboBoxSearch()
        {
            IsEditable = true;
            IsTextSearchEnabled = false;
            AutoClear = true;
            PopupMaxWidth = 400;
            _resultsList = new ListBox { DisplayMemberPath = "SearchString" };
            _resultsList.PreviewMouseLeftButtonUp += ResultsList_PreviewMouseLeftButtonUp;
            SearchPopup = new SearchPopup
            {
                PlacementTarget = this,
                Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom,
                StaysOpen = false,
                Child = _resultsList
            };
        }

        /// <summary>
        /// Clears the text after a result has been chosen.
        /// </summary>
        public bool AutoClear { get; set; }

        /// <summary>
        /// Keeps the results popup closed while set.
        /// </summary>
        public bool PopupForbidden { get; set; }

        public double PopupMaxWidth { get; set; }

        public double PopupWidth
        {
            get { return SearchPopup.Width; }
            set { SearchPopup.Width = value; }
        }

        public SearchPopup SearchPopup { get; }

        public string SearchText
        {
            get { return Text; }
            set { Text = value; }
        }

        public bool IsPopupOpen()
        {
            return SearchPopup.IsOpen;
        }

        public override void OnApplyTemplate()
        {
            if (_textBox != null)
            {
                _textBox.TextChanged -= TextBox_TextChanged;
            }
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.TextChanged += TextBox_TextChanged;
            }
        }

        /// <summary>
        /// Lists the tokens whose SearchString contains the text (case-insensitive); null or empty
        /// text closes the results.
        /// </summary>
        public void Search(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                _filteredTokens = null;
                _resultsList.ItemsSource = null;
                SearchPopup.IsOpen = false;
                if (text == null && !string.IsNullOrEmpty(Text))
                {
                    _lockTextChanged = true;
                    Text = string.Empty;
                    _lockTextChanged = false;
                }
                return;
            }
            _filteredTokens = AcquireTokens()
                .Where(token => token.SearchString != null && token.SearchString.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)
                .ToList();
            _resultsList.ItemsSource = _filteredTokens;
            CalculatePopupMaxWidth();
            SearchPopup.IsOpen = !PopupForbidden && _filteredTokens.Count > 0 && IsKeyboardFocusWithin;
        }

        private IEnumerable<SearchToken> AcquireTokens()
        {
            if (DataContext is ISearchEngine engine)
            {
                return engine.Items ?? Enumerable.Empty<SearchToken>();
            }
            if (DataContext is ISearchable searchable)
            {
                return searchable.AcquireSearchTokens() ?? Enumerable.Empty<SearchToken>();
            }
            return Items.OfType<SearchToken>();
        }

        /// <summary>
        /// Sets PopupWidth for the listed results; by default the width of the box.
        /// </summary>
        protected virtual void CalculatePopupMaxWidth()
        {
            PopupWidth = Math.Min(Math.Max(ActualWidth, 0), GuiThemes.ScaleHelper.ScaleValue(PopupMaxWidth));
        }

        /// <summary>
        /// Performs the chosen token's action and closes the results.
        /// </summary>
        protected virtual void PopupListBoxItemSelected(GuiElements.Common.Models.MenuItem item)
        {
            SearchPopup.IsOpen = false;
            (item as SearchToken)?.PerformAction();
            if (AutoClear)
            {
                Search(null);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            switch (e.Key)
            {
                case Key.Escape:
                    EscapePressed?.Invoke();
                    if (SearchPopup.IsOpen)
                    {
                        SearchPopup.IsOpen = false;
                        e.Handled = true;
                    }
                    break;
                case Key.Down:
                    if (SearchPopup.IsOpen && _resultsList.Items.Count > 0)
                    {
                        _resultsList.SelectedIndex = Math.Min(_resultsList.SelectedIndex + 1, _resultsList.Items.Count - 1);
                        e.Handled = true;
                    }
                    break;
                case Key.Up:
                    if (SearchPopup.IsOpen && _resultsList.SelectedIndex > 0)
                    {
                        _resultsList.SelectedIndex--;
                        e.Handled = true;
                    }
                    break;
                case Key.Return:
                    if (SearchPopup.IsOpen && _resultsList.SelectedItem is GuiElements.Common.Models.MenuItem selected)
                    {
                        PopupListBoxItemSelected(selected);
                        e.Handled = true;
                    }
                    break;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!(bool)e.NewValue && SearchPopup.IsOpen && !SearchPopup.IsKeyboardFocusWithin)
            {
                if (SearchPopup.CloseHandler != null)
                {
                    SearchPopup.CloseHandler();
                }
                else
                {
                    SearchPopup.IsOpen = false;
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_lockTextChanged)
            {
                return;
            }
            SearchTextChanged?.Invoke(Text);
            Search(Text);
        }

        private void ResultsList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var container = GuiUtils.VisualTreeHelper.GetParent<ListBoxItem>(e.OriginalSource as DependencyObject);
            if (container?.DataContext is GuiElements.Common.Models.MenuItem item)
            {
                PopupListBoxItemSelected(item);
            }
        }
    }
}
