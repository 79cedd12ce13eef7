/*
 * A WPF toolbar that does two jobs for its items. It tracks every ToolBarSelectorModel among its
 * Items and sets ModeBrush to the brush of the first checked one, or back to the default when none
 * is checked. While loaded, it also catches radio-button check events from its toggle buttons and
 * unchecks every other StateAwareModel item, so those items behave as one radio group.
 */
using GuiElements.Common.Models;
using GuiElements.UIControls;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GuiElements.ToolBarElements
{
    internal class ToolBarControl : ToolBar
    {
        public static readonly DependencyProperty ModeBrushProperty;

        private readonly List<ToolBarSelectorModel> _modeButtons;
        private RoutedEventHandler _commandExecutedHandler;

        static ToolBarControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBarControl), new FrameworkPropertyMetadata(typeof(ToolBarControl)));

            // The default brush is read from the application resources once, when the type is
            // first used, so Application.Current must exist by then.
            ModeBrushProperty = DependencyProperty.Register(
                "ModeBrush", typeof(Brush), typeof(ToolBarControl),
                new PropertyMetadata(Application.Current.Resources["TabBorderBrush"]));
        }

        public ToolBarControl()
            : base()
        {
            _modeButtons = new List<ToolBarSelectorModel>();

            Loaded += ToolBarControl_Loaded;
            Unloaded += ToolBarControl_Unloaded;
        }

        private void ToolBarControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Each load creates a new handler and this removes the latest one, so a control that
            // is loaded again does not get the event twice.
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(ToggleButtonBase.RadioButtonCheckEvent, _commandExecutedHandler);
            }
        }

        private void ToolBarControl_Loaded(object sender, RoutedEventArgs e)
        {
            _commandExecutedHandler = new RoutedEventHandler(OnRadioButtonCheck);
            AddHandler(ToggleButtonBase.RadioButtonCheckEvent, _commandExecutedHandler);
        }

        public Brush ModeBrush
        {
            get { return GetValue(ModeBrushProperty) as Brush; }
            set { SetValue(ModeBrushProperty, value); }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Удаление старого списка.
            for (int i = _modeButtons.Count - 1; i >= 0; i--)
            {
                // Every old subscription is dropped before rebuilding, so a selector that stays in
                // Items is never subscribed twice.
                _modeButtons[i].PropertyChanged -= ModeItem_PropertyChanged;
                _modeButtons.RemoveAt(i);
            }

            // Подписка на новые.
            foreach (ToolBarSelectorModel viewModel in Items.OfType<ToolBarSelectorModel>())
            {
                _modeButtons.Add(viewModel);
                viewModel.PropertyChanged += ModeItem_PropertyChanged;
            }
        }

        private void ModeItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsChecked") == 0)
            {
                // The first checked selector in Items order wins. If none is checked, ClearValue
                // returns ModeBrush to the resource default.
                ToolBarSelectorModel modeButton = _modeButtons.FirstOrDefault(n => n.IsChecked);
                if (modeButton == null)
                {
                    ClearValue(ModeBrushProperty);
                }
                else
                {
                    SetValue(ModeBrushProperty, modeButton.ModeBrush);
                }
            }
        }

        /// <summary>
        /// Реализует группу радиокнопок.
        /// </summary>
        private void OnRadioButtonCheck(object sender, RoutedEventArgs e)
        {
            // The event is marked handled for every source, so it does not bubble past this
            // toolbar even when the button is not a radio.
            e.Handled = true;

            ToggleButtonBase button = e.OriginalSource as ToggleButtonBase;
            if (button != null && button.ButtonType == ButtonTypeEnum.Radio)
            {
                StateAwareModel buttonContext = button.DataContext as StateAwareModel;
                if (buttonContext != null)
                {
                    foreach (object item in Items)
                    {
                        StateAwareModel itemContext = item as StateAwareModel;
                        // Items are compared by reference, so only the item behind the clicked
                        // button keeps its check, and other StateAwareModel items are unchecked
                        // whatever their button type.
                        if (itemContext != null && (object)itemContext != (object)buttonContext)
                        {
                            itemContext.IsChecked = false;
                        }
                    }
                }
            }
        }
    }
}
