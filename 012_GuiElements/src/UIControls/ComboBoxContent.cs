/*
 * A ComboBox whose drop-down is opened and closed by hand: a left mouse press on its content area
 * or the Space key toggles IsDropDownOpen. The toggle is queued at ApplicationIdle priority, so it
 * runs after the base class has handled the same input. In test mode it also finds the popup it
 * opened and gives the popup's Border and items fixed Uid values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using GuiUtils.Test;
using GuiElements.GuiSettings;

namespace GuiElements.UIControls
{
    internal class ComboBoxContent : ComboBox
    {
        static ComboBoxContent()
        {
            // Points the default style at this type, so the theme must supply a template with
            // parts named PART_ContentSite, PART_PopupList and PART_Popup.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ComboBoxContent), new FrameworkPropertyMetadata(typeof(ComboBoxContent)));
        }

        private Popup _innerPopup;
        private ContentPresenter _content;
        private UIControls.ListBoxControl _popupList;

        public ComboBoxContent()
        {
            Loaded += ComboBoxContent_Loaded;
            Unloaded += ComboBoxContent_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _content = GetTemplateChild("PART_ContentSite") as ContentPresenter;
            _popupList = GetTemplateChild("PART_PopupList") as UIControls.ListBoxControl;
        }

        private Popup GetInnerPopup()
        {
            var embeddedPopup = Template.FindName("PART_Popup", this) as PopupEmbedded;
            if (embeddedPopup != null)
            {
                // The popup is two levels deep: a PopupEmbedded named PART_Popup in the template,
                // then a Popup with the same name inside that element's content.
                return (embeddedPopup.Content as FrameworkElement)?.FindName("PART_Popup") as Popup;     
            }

            return null;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key == Key.Space)
            {
                // Running at idle lets the base key handling finish before the drop-down state is
                // flipped.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    IsDropDownOpen = !IsDropDownOpen;
                }));
            }
        }

        private void ComboBoxContent_Loaded(object sender, RoutedEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                _innerPopup = GetInnerPopup();
                if (_innerPopup != null)
                {
                    _innerPopup.Opened += Popup_Opened;
                }
            }

            // OnApplyTemplate sets _content, so this forces the template to be applied when Loaded
            // arrives before it.
            if (_content == null)
            {
                ApplyTemplate();
            }
            _content.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Content_PreviewMouseLeftButtonDown);
        }

        private void ComboBoxContent_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_content != null)
            {
                // A new delegate for the same method on this instance is equal to the one added,
                // so this removes the earlier subscription.
                _content.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(Content_PreviewMouseLeftButtonDown);
            }
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                //check to see if the popup is being opened by this ComboBox
                UIElement popup = null;
                // If several popups have the inner popup as their Parent, the last one found is
                // used.
                foreach (var element in TestUtil.EnumeratePopups(true))
                {
                    if ((element as FrameworkElement).Parent == _innerPopup)
                    {
                        popup = element;
                    }
                }
                var listBox = GuiUtils.VisualTreeHelper.GetChild<Border>(popup, null);
                if (listBox != null)
                {
                    listBox.Uid = "Popup|";
                }
                int i = 0;
                // Items are numbered in the order GetChildren returns them: "|ComboBoxItem0",
                // "|ComboBoxItem1", and so on.
                foreach (var item in GuiUtils.VisualTreeHelper.GetChildren<ComboBoxItem>(popup, null))
                {
                    item.Uid = "|ComboBoxItem" + i++;
                }
            }
        }

        void Content_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no items there is nothing to show, so the press leaves the drop-down state
            // alone.
            if(Items.Count>0)
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                IsDropDownOpen = !IsDropDownOpen;
            }));
        }
     }
    }
