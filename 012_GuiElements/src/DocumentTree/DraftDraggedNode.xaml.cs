/*
 * Drag feedback control shown in the roaming window while draft tree items are dragged. On Loaded
 * it takes its ExplorerTreeItemModel from the DataContext and subscribes to the model's property
 * changes, the parent roaming window's mouse moves and the count popup's placement callback.
 * Unloaded detaches the same handlers, so Loaded must have run first. DropPermission changes on
 * the model recolor the background, mouse moves keep the count popup at the cursor, and
 * AfterDropped closes any open roaming window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;

using GuiElements.Common;

namespace GuiElements.DocumentTree
{
    public partial class DraftDraggedNode : UserControl, IDockable
    {
        #region Fields (1) 

        /// <summary>
        /// Registered as a string, but the DraggedDraftItemsCount getter reads it back through
        /// Convert.ToUInt32, so any value set must parse as an unsigned number.
        /// </summary>
        public static readonly DependencyProperty DraggedDraftItemsCountProperty;
        private ExplorerTreeItemModel _model;

        #endregion Fields 

        #region Constructors (1) 
        static DraftDraggedNode()
        {
            DraggedDraftItemsCountProperty = DependencyProperty.Register("DraggedDraftItemsCount", typeof(string), typeof(DraggedNode));
        }
        public DraftDraggedNode()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(DraggedNode_Loaded);
            Unloaded += new RoutedEventHandler(DraggedNode_Unloaded);
        }
        #endregion Constructors 

        #region Properties (1) 

        public string DraggedDraftItemsCount 
        {
            get
            {
                // Example with a resource value of 99: a count of 150 gives the overflow text
                // formatted with 99, a count of 5 gives "5", and 0 or an unset value (null
                // converts to 0) gives an empty string, so no number is shown.
                uint overflowCounterRange = Convert.ToUInt32(Application.Current.Resources["CounterOverflowValue"]);
                uint draggedDraftItemsCount = Convert.ToUInt32(GetValue(DraggedDraftItemsCountProperty));

                    // the counter cannot exceed the defined max value
                    if (draggedDraftItemsCount > overflowCounterRange)
                    {
                        return String.Format(Properties.Internal.String_CounterOverflow, overflowCounterRange);
                    }
                    else if (draggedDraftItemsCount != 0)
                    {
                        return draggedDraftItemsCount.ToString();
                    }

                return String.Empty;
            }
            set
            {
                SetValue(DraggedDraftItemsCountProperty, value);
            }
        }

        #endregion Properties 

        #region Methods (10) 


        public void AfterDropped()
        {
            // force closing roaming windows
            if (Common.FeedbackDrag.RoamingWindow != null)
            {
                // Runs only when a roaming window is open; otherwise dropping does nothing here.
                Common.FeedbackDrag.CloseRoamingWindow(null);
            }
        }
        #region Event Handler (3) 

        private void DraggedNode_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method, so this detaches the handler that DraggedNode_Loaded added.
            _model.PropertyChanged -= new PropertyChangedEventHandler(model_PropertyChanged);
 
            RoamingWindow window = Parent as RoamingWindow;

            if(window != null)
            {
                window.MouseMove -= new MouseEventHandler(ParentWindow_MouseMove);
            }
            _popupItemsCount.CustomPopupPlacementCallback -= new CustomPopupPlacementCallback(DeterminePopupLocation);
        }


        private void DraggedNode_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext is expected to be the dragged item's ExplorerTreeItemModel. It is
            // kept in _model so that Unloaded can unsubscribe from the same instance.
            _model = this.DataContext as ExplorerTreeItemModel;

            _model.PropertyChanged += new PropertyChangedEventHandler(model_PropertyChanged);

            RoamingWindow window = Parent as RoamingWindow;

            if (window != null)
            {
                window.MouseMove += new MouseEventHandler(ParentWindow_MouseMove);
            }
            _popupItemsCount.CustomPopupPlacementCallback += new CustomPopupPlacementCallback(DeterminePopupLocation);
        }

        /// <summary>
        /// Position the popup above the associated text block
        /// </summary>
        private CustomPopupPlacement[] DeterminePopupLocation(Size popupSize, Size targetSize, Point offset)
        {
            // The point sets the popup's top-left relative to the placement origin so that the
            // popup's centre lies at (border width, 0). For example, a border 100 wide and a popup
            // of 20 by 10 give (90, -5).
            CustomPopupPlacement info1 = new CustomPopupPlacement(new Point(_mainBorder.ActualWidth - popupSize.Width / 2, -popupSize.Height / 2), PopupPrimaryAxis.None);

            CustomPopupPlacement[] ttplaces = new CustomPopupPlacement[] { info1 };
            return ttplaces;
        }

        private void model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DropPermission changes matter here. A forbidden drop inside the work area shows
            // the error brush, and a non-forbidden one outside clears the local Background so the
            // style value returns. The other two combinations leave the background as it is.
            if (String.CompareOrdinal(e.PropertyName,"DropPermission")==0)
            {
                if (_model.DropPermission == DropPermissionEnum.Forbidden)
                {
                    if (_model.IsDragInsideWorkArea)
                    {
                        this.Background = this.FindResource("PopupErrorBckgndBrush") as Brush;
                    }
                }
                else
                {
                    if (!_model.IsDragInsideWorkArea)
                    {
                        ClearValue(Control.BackgroundProperty);
                    }
                }
            }
        }

        private void ParentWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while the left button is held. The placement rectangle becomes a zero-size
            // rectangle at the cursor position relative to this control, so the popup follows the
            // pointer.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // reposition popup with item count because some cursor images may be considered taller than intended.
                _popupItemsCount.PlacementRectangle = new Rect(
                    new Point(e.GetPosition(this).X, e.GetPosition(this).Y),
                    new Point(e.GetPosition(this).X, e.GetPosition(this).Y));
            }
        }

        #endregion Event Handler 
        #endregion Methods 


    }
}
