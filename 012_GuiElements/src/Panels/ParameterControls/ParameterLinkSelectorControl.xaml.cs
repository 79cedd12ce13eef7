/*
 * Code-behind for a selector control that shows one value from a model-held list and reports user
 * actions upward by raising CommandExecutedEvent with a ProcessCommandParams carrying a message
 * and the model Id. On Loaded it takes the model from DataContext, follows its State changes to
 * toggle an adorner, hooks the truncation tooltip and bring-into-view suppression, adds a Copy
 * menu item once, and registers a key handler. Unloaded detaches these again, so the control can
 * be loaded repeatedly without stacking handlers. Mouse wheel and Up/Down keys step the selected
 * index while the control has keyboard focus.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.UIControls;
using GuiUtils;
using GuiUtils.Test;
using Property = GuiElements.Property;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;
using Recorder = GuiUtils.Test.Recorder;
using Resources = GuiElements.Properties.Resources;
using GuiElements.Panels.Model;
using GuiElements.Utils.Events;
using GuiElements.ApplicationModels;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParameterLinkSelectorControl.xaml
    /// </summary>
    partial class ParameterLinkSelectorControl
    {
        /// <summary>
        /// Taken from DataContext in Loaded and null if DataContext is not a
        /// ParameterLinkSelectorModel; the input handlers read it without a null check.
        /// </summary>
        private ParameterLinkSelectorModel _model;
        private MeasurableTextBlock _measurableText;
        private MenuItem _copyItem;
        /// <summary>
        /// Kept so the same delegate passed to AddHandler can be removed in Unloaded.
        /// </summary>
        private KeyEventHandler _keyDownHandler;

        public ParameterLinkSelectorControl()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += ParameterLinkSelectorControl_Loaded;
            Unloaded += ParameterLinkSelectorControl_Unloaded;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                // A positive delta (wheel rolled up) steps to the previous index: Delta 120 gives
                // -1, Delta -120 gives +1.
                StepValue(e.Delta > 0 ? -1 : 1);
                e.Handled = true;
            }
        }
 
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (IsKeyboardFocusWithin)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    // Up moves to the previous index and Down to the next, the same direction as
                    // the wheel.
                    StepValue(e.Key == Key.Up ? -1 : 1);
                    e.Handled = true;
                }
            }
        }

        private void SetCurrentStateAdorner()
        {
            // The flag goes on the nearest GroupsPanelControlGrid ancestor and is true only in
            // state ps_cur when IgnoreCurrentState is false.
            Property.SetAdornCurState(VisualTreeHelper.GetParent<GroupsPanelControlGrid>(this), _model.State == ProcessControlState.ps_cur && !_model.IgnoreCurrentState);
        }

       private void ParameterLinkSelectorControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_measurableText != null)
            {
                _measurableText.MouseEnter -= MeasurableText_MouseEnter;
            }
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            RequestBringIntoView -= ParameterLinkSelectorControl_RequestBringIntoView;

            if (_keyDownHandler != null)
            {
                RemoveHandler(KeyDownEvent, _keyDownHandler);
            }
        }

        private void ParameterLinkSelectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParameterLinkSelectorModel;
            if (_model != null)
            {
                SetCurrentStateAdorner();
                _model.PropertyChanged += Model_PropertyChanged;
            }

            _measurableText = VisualTreeHelper.GetChild<MeasurableTextBlock>(_inputFieldWrapper);
            if (_measurableText != null)
            {
                _measurableText.MouseEnter += MeasurableText_MouseEnter;
            }

            RequestBringIntoView += ParameterLinkSelectorControl_RequestBringIntoView;
            
            // The Copy item is never removed in Unloaded, so this guard keeps later loads from
            // adding a second one.
            if (_copyItem == null)
            {
                _copyItem = new MenuItem { Header = GuiElements.Properties.Resources.String_Copy.LocText("Braverio"), Style = FindResource("DefaultMenuItem") as Style };
                _copyItem.PreviewMouseLeftButtonDown += Copy;
                if (GuiSettings.ProductInfo.IsTestMode)
                {
                    Recorder.Instance.MouseListen(ContextMenu);
                    // In test mode the item gets a Uid built from the model Id, e.g. Id 7 gives
                    // "7_MenuItem_Copy".
                    _copyItem.Uid = string.Format("{0}_MenuItem_Copy", (DataContext as ParameterLinkSelectorModel).Id);
                }
                ContextMenu.Items.Add(_copyItem);
            }

            _keyDownHandler = OnKeyDown;
            // handledEventsToo is true so Up/Down still arrive after a child such as the input
            // field has marked the key handled.
            AddHandler(KeyDownEvent, _keyDownHandler, true);
        }

        private void ParameterLinkSelectorControl_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Marking the request handled stops it bubbling, so enclosing scroll viewers do not
            // scroll to this control when it or a child takes focus.
            e.Handled = true;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (String.CompareOrdinal(e.PropertyName, "State") == 0)
            {
                SetCurrentStateAdorner();
            }
        }

        private void MeasurableText_MouseEnter(object sender, MouseEventArgs e)
        {
            // The tooltip is shown only when the full text is wider than the visible width, i.e.
            // when it is cut off.
            if (_measurableText.ActualWidth < _measurableText.MeasureTextWidth())
            {
                _measurableText.ToolTip = _measurableText.Text;
            }
            else
            {
                _measurableText.ToolTip = null;
            }
        }

        private void Activate()
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REG_ACTIVATE, _model.Id, 0)));
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Activate();
        }

        private void LinkedSign_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REG_LINK_CONTENT_CLICKED, _model.Id, 0)));
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            // Activation is raised first, then the text is cleared locally before REMOVE_VALUE is
            // sent.
            Activate();
            _model.ValueText = null;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, _model.Id, 0)));
        }

        private void Copy(object sender, RoutedEventArgs e)
        {
            // An empty value falls back to the placeholder text.
            ClipboardUtils.SetDataObject(string.IsNullOrEmpty(_model.ValueText)
                ? _model.PlaceholderText
                : _model.ValueText, true);
            e.Handled = true;
        }

        private void ValuesListSelectionChanged(int selectedIndex)
        {
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, selectedIndex)));
        }

        private void StepValue(int step)
        {
            // Stepping needs at least two values and is skipped while the input field's popup is
            // open.
            if (_model.ValuesListSize > 1 && !_inputFieldWrapper.IsPopupOpened())
            {
                var newIndex = _model.ValuesListSelectedIndex + step;
                // No wrap-around: at index 0 a step of -1 gives -1 and is ignored, as is stepping
                // past the last index.
                if (newIndex >= 0 && newIndex < _model.ValuesListSize)
                {
                    _model.ValuesListSelectedIndex = newIndex;
                    ValuesListSelectionChanged(newIndex);
                }
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Copy is enabled only when ValueText is non-empty.
            _copyItem.IsEnabled = !String.IsNullOrEmpty(_model.ValueText);                
        }
        
    }
}
