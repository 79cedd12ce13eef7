/*
 * A list item container whose double click raises two routed events from its
 * TextReplaceListItemModel: first SelTabChangedEvent with the item's FrameId, then
 * CommandExecutedEvent with PRM_WPAR_ITEM_DOUBLE_CLICK, ParamId and Index; GetHint returns the
 * content as a string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.DocumentTabControl;
using GuiElements.Panels.Model;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Логика взаимодействия для TextReplaceListItem.xaml
    /// </summary>
    internal partial class TextReplaceListItem : ListBoxItem, GuiUtils.Test.ITestHintable
    {
        public TextReplaceListItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// _model follows DataContext, and a DataContext of any other type sets it to null.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                _model = DataContext as TextReplaceListItemModel;
            }
        }

        /// <summary>
        /// Uses _model without a check, so the DataContext must be a TextReplaceListItemModel when
        /// the item is double-clicked.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            RaiseEvent(new DocumentRoutedEventArgs(DocTabItem.SelTabChangedEvent, _model.FrameId));
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                new Commands.ProcessCommandParams(ProcessMessages.PRM_WPAR_ITEM_DOUBLE_CLICK,
                    _model.ParamId, _model.Index)));
        }

        /// <summary>
        /// Returns null when Content is null.
        /// </summary>
        public string GetHint()
        {
            return Content?.ToString();
        }

        private TextReplaceListItemModel _model;
    }
}
