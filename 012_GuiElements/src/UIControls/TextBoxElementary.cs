/*
 * A TextBox that keeps the user's selection and scroll position when a right click opens its
 * context menu. The right-button-up preview records the selection and offsets, and
 * OnContextMenuOpening restores them if the click changed them. Focus gain deselects the item of a
 * PredefinedInputNavigator found for this box, and focus loss scrolls back to the start and
 * selects that item again. In test mode it reports mouse positions over the context menu and
 * registers the menu with the recorder.
 */
using GuiElements.ApplicationModels;
using GuiElements.Dialogs;
using GuiElements.GuiSettings;
using GuiUtils.Test;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.UIControls
{
    public class TextBoxElementary : TextBox
    {
        /// <summary>
        /// The PART_ContentHost scroll viewer whose offsets are saved and restored; null when the
        /// template lacks it.
        /// </summary>
        private ScrollViewer _scroll;
        private PredefinedInputNavigator _predefinedInputNavigator;
        /// <summary>
        /// Snapshot taken on right-button-up and compared in OnContextMenuOpening.
        /// </summary>
        private int _beforeContextMenuSelectionStart;
        private int _beforeContextMenuSelectionLength;
        private double _offsetH;
        private double _offsetV;

        static TextBoxElementary()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxElementary), new FrameworkPropertyMetadata(typeof(TextBoxElementary)));
        }

        public TextBoxElementary() : base()
        {
            Loaded += TextBoxElementary_Loaded;
            Unloaded += TextBoxElementary_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _scroll = GetTemplateChild("PART_ContentHost") as ScrollViewer;
        }

        private void TextBoxElementary_Loaded(object sender, RoutedEventArgs e)
        {
            //исключение выпадения контекстного меню при правом клике на тексте/Exception of dropping out of the context menu when right-clicking on the text
            PreviewMouseRightButtonUp -= TextBoxControl_PreviewMouseRightButtonUp;
            // Removing before adding keeps one subscription when Loaded fires again.
            PreviewMouseRightButtonUp += TextBoxControl_PreviewMouseRightButtonUp;

            //для тестовых пакетов: перехват маршрута событий обработчиком события PreviewMouseMove/For test packages: event route interception 
            if (ContextMenu != null)
            {
                // Attached only if a ContextMenu exists at load; Unloaded detaches from whatever
                // ContextMenu is set then.
                ContextMenu.PreviewMouseMove += ContextMenu_PreviewMouseMove;
            }
        }
 
        private void TextBoxElementary_Unloaded(object sender, RoutedEventArgs e)
        {
            PreviewMouseRightButtonUp -= TextBoxControl_PreviewMouseRightButtonUp;

            if (ContextMenu != null)
            {
                ContextMenu.PreviewMouseMove -= ContextMenu_PreviewMouseMove;
            }
        }

        private void ContextMenu_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Sends the uid of the named element nearest the mouse (empty if none found) and the
            // position relative to the main window to the test callback.
            if (ProductInfo.IsTestMode)
            {
                var elem = TestUtil.FindNearNamedElementByMouse();
                string uid = string.Empty;
                if (elem != null)
                {
                    uid = elem.ConstructFullUid();
                }

                var p = e.GetPosition(Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback($"{uid} X:{p.X}  Y:{p.Y}");
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // A navigator is looked up only in editable boxes outside dialog windows. The field is
            // not cleared otherwise, so focus loss may act on a navigator found earlier.
            if (!(Window.GetWindow(this) is DialogWindow) && !IsReadOnly)
            {
                _predefinedInputNavigator = PredefinedInputNavigator.GetPredefinedInputNavigator(this);
                _predefinedInputNavigator?.DeselectCurrentItem();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Skipped while the context menu is open, so opening it keeps the view; any exception
            // from ScrollToHome is discarded.
            if ((ContextMenu == null) || (!ContextMenu.IsOpen))
            {
                if ((HorizontalOffset > 0) || (VerticalOffset > 0))
                {
                    try
                    {
                        ScrollToHome();
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            if (e.NewFocus == null)
            {
                // When focus goes to no element, the focus scope's focused element is cleared as
                // well.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), null);
            }

            if (!(Keyboard.FocusedElement is ContextMenu)) //Для выпадающего списка // For the drop-down list 
            {
                _predefinedInputNavigator?.SelectCurrentItem();
            }
        }

        private void TextBoxControl_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs in the preview phase of the click, before the context menu opens.
            _beforeContextMenuSelectionStart = SelectionStart;
            _beforeContextMenuSelectionLength = SelectionLength;

            //Выбор откатить/Roll back the selection 

            if (_scroll != null)
            {
                _offsetH = _scroll.HorizontalOffset;
                _offsetV = _scroll.VerticalOffset;
            }
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            base.OnContextMenuOpening(e);

            // Example: start 2 and length 3 recorded, and the click moved the caret to 8 with
            // length 0, so start 2, length 3 and the saved offsets are restored.
            if ((SelectionStart != _beforeContextMenuSelectionStart) ||
                (SelectionLength != _beforeContextMenuSelectionLength))
            {
                SelectionStart = _beforeContextMenuSelectionStart;
                SelectionLength = _beforeContextMenuSelectionLength;

                if (_scroll != null)
                {
                    _scroll.ScrollToHorizontalOffset(_offsetH);
                    _scroll.ScrollToVerticalOffset(_offsetV);
                }
            }

            if (ProductInfo.IsTestMode)
            {
                // In test mode the recorder listens to this box's context menu.
                Recorder.Instance.MouseListen(ContextMenu);
            }
        }
    }
}
