/*
 * Drag-feedback control shown while tree items are dragged, with a popup for the dragged-item
 * count and a background that turns to an error brush when a drop is forbidden. On load it takes
 * its ExplorerTreeItemModel from DataContext, listens to the model's property changes, follows
 * mouse moves of a hosting RoamingWindow and installs the popup's custom placement callback.
 * Unload undoes the same subscriptions. Mouse moves pin the popup's placement rectangle to the
 * cursor, and the callback then offsets the popup from that point. AfterDropped closes the roaming
 * window through FeedbackDrag once the drop is over.
 */
using GuiElements.Common;
using GuiElements.Properties;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.DocumentTree
{
    public partial class DraggedNode : IDockable
    {
        /// <summary>
        /// Stored as a string although the getter treats it as a number; no default metadata is
        /// given, so an unset value is null, which the getter turns into an empty string.
        /// </summary>
        public static readonly DependencyProperty DraggedItemsCountProperty =
            DependencyProperty.Register("DraggedItemsCount", typeof(string), typeof(DraggedNode));

        /// <summary>
        /// Set in Loaded and used by the Unloaded and property-change handlers, so DataContext must
        /// already be an ExplorerTreeItemModel when the control loads.
        /// </summary>
        private ExplorerTreeItemModel _model;

        public DraggedNode()
        {
            InitializeComponent();
            Loaded += DraggedNode_Loaded;
            Unloaded += DraggedNode_Unloaded;
        }

        public string DraggedItemsCount
        {
            get
            {
                // Reading through this wrapper formats the count. With a CounterOverflowValue
                // resource of 99, a count of 150 gives String_CounterOverflow filled with 99, a
                // count of 7 gives "7", and 0 or null gives an empty string; reading the
                // dependency property directly returns the raw stored string.
                uint counterOverflowValue = Convert.ToUInt32(Application.Current.Resources["CounterOverflowValue"]);
                uint counterValue = Convert.ToUInt32(GetValue(DraggedItemsCountProperty));
                if (counterValue > counterOverflowValue)
                    return string.Format(Internal.String_CounterOverflow, counterOverflowValue);
                else if (counterValue != 0)
                    return counterValue.ToString();
                return string.Empty;
            }
            set
            {
                SetValue(DraggedItemsCountProperty, value);
            }
        }

        public void AfterDropped()
        {
            // Guarded so a call when no roaming window is open does nothing.
            if (FeedbackDrag.RoamingWindow != null)
                FeedbackDrag.CloseRoamingWindow(null);
        }

        private void DraggedNode_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes exactly the handlers Loaded added, so the model's event and the window's
            // MouseMove no longer hold references to this control after it leaves the tree.
            _model.PropertyChanged -= Model_PropertyChanged;
            if (Parent is RoamingWindow parentWindow)
            {
                parentWindow.MouseMove -= ParentWindow_MouseMove;
            }
            _popupItemsCount.CustomPopupPlacementCallback -= DeterminePopupLocation;
        }

        private void DraggedNode_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ExplorerTreeItemModel;
            _model.PropertyChanged += Model_PropertyChanged;
            if (Parent is RoamingWindow parentWindow)
            {
                parentWindow.MouseMove += ParentWindow_MouseMove;
            }
            _popupItemsCount.CustomPopupPlacementCallback += DeterminePopupLocation;
        }

        CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // Centres the popup on the top-right corner of _mainBorder, relative to the placement
            // area: a border 200 wide and a 40×20 popup give the point (180, -10).
            // PopupPrimaryAxis.None sets no preferred axis for shifting the popup when it does not
            // fit on screen.
            var foo = new CustomPopupPlacement(new Point(_mainBorder.ActualWidth - popupSize.Width / 2, -popupSize.Height / 2), PopupPrimaryAxis.None);
            return new CustomPopupPlacement[] { foo };
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to DropPermission. Forbidden inside the work area paints the error
            // brush; any other permission outside the work area clears the local Background so the
            // styled value applies again; the other two combinations leave Background as it is.
            if (string.CompareOrdinal(e.PropertyName, "DropPermission") == 0)
            {
                if (_model.DropPermission == DropPermissionEnum.Forbidden)
                {
                    if (_model.IsDragInsideWorkArea)
                        Background = FindResource("PopupErrorBckgndBrush") as Brush;
                }
                else if (!_model.IsDragInsideWorkArea)
                    ClearValue(BackgroundProperty);
            }
        }

        private void ParentWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Only while the left button is down, the placement rectangle becomes a zero-size
            // rectangle at the cursor in this control's coordinates, so the popup moves with the
            // mouse.
            if (e.LeftButton == MouseButtonState.Pressed)
                _popupItemsCount.PlacementRectangle = new Rect(new Point(e.GetPosition(this).X, e.GetPosition(this).Y),
                                                              new Point(e.GetPosition(this).X, e.GetPosition(this).Y)); ;
        }
    }
}
