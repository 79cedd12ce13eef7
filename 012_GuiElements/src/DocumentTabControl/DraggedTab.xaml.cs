/*
 * Shows a tab header while it is being dragged, with a scaled preview of its document. On load it
 * subscribes to the drag-interrupted notification, requests a fresh preview, and converts the
 * document's GDI bitmap into a WPF image of a resource-defined height. If the drag is interrupted,
 * the document goes back into the tab panel's model at its original index and the panel scrolls
 * back to the offset captured at construction. AfterDropped copies the roaming window's placement,
 * closes that window, and opens an external window for the document at the same placement.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.DocumentTabControl
{
    /// <summary>
    /// Visualization for TabItem control header when it is being dragged interactively
    /// </summary>
    public partial class DraggedTab: IDockable
    {
        /// <summary>
        /// Horizontal scroll offset of the tab panel when the drag began, restored when the drag is
        /// interrupted.
        /// </summary>
        double _offset;

        /// <summary>
        /// Position the tab had in the panel before dragging; it stays -1 only until the
        /// constructor assigns it.
        /// </summary>
        int _tabIndex = -1;

        internal System.Windows.Window ChromeWindow { get; set; }
        DocTabPanel TabPanel { get; set; }
        internal int TabIndex
        {
            get { return _tabIndex; }
        }

        internal DraggedTab(Window chromeWindow, DocTabPanel docTabPanel, int tabIndex)
        {
            InitializeComponent();
            ChromeWindow = chromeWindow;
            TabPanel = docTabPanel;
            _tabIndex = tabIndex;
            // Captured now because an interrupted drag scrolls the panel back to this exact
            // offset.
            _offset = docTabPanel.Scroll.HorizontalOffset;

            Loaded += DraggedTab_Loaded;
            Unloaded += DraggedTab_Unloaded;
        }

        void DraggedTab_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here and unsubscribing on Unloaded ties the handler to the time this
            // visual is on screen.
            FeedbackDrag.DragInterrupted += FeedbackDrag_DragInterrupted;

            var document = (Document)DataContext;
            if (document != null)
            {
                // The preview is requested first because document.Image is read right after this
                // call.
                GuiCommands.DocumentPreviewRequest.Execute(document.ContextId);

                var preview = document.Image as System.Drawing.Bitmap;
                if (preview != null)
                {
                    var height = (int)Application.Current.Resources["DocTabItemPreviewHeight"];
                    // Example: a 400x300 preview with a resource height of 150 gives scale 2.0 and
                    // width 200.
                    var scale = preview.Height / (double)height;
                    var width = (int) (preview.Width/scale);

                    // GetHbitmap allocates a GDI handle; the WPF source is built from it, and the
                    // handle is then released with DeleteObject.
                    var hImage = preview.GetHbitmap();
                    var imageSource =
                        Imaging.CreateBitmapSourceFromHBitmap(hImage, IntPtr.Zero, Int32Rect.Empty,
                                                              BitmapSizeOptions.FromWidthAndHeight(width, height));
                    var image = new Image {Source = imageSource};
                    WinAPI.DeleteObject(hImage);
                    _previewContent.Content = image;

                    _headerBorder.Background = (Brush)DocumentModeToBrushConverter.Convert(document.Context.ModesPanelModel.DisplaysDocumentMode, 1d);
                    // Keeps the file path text no wider than the preview image.
                    _filePath.MaxWidth = image.Source.Width;
                }
            }
        }

        void DraggedTab_Unloaded(object sender, RoutedEventArgs e)
        {
            FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;
        }

        /// <summary>
        /// Puts the dragged document back into the panel's model at its old index, then restores
        /// the old scroll position.
        /// </summary>
        void FeedbackDrag_DragInterrupted()
        {
            ((DocumentsModel) TabPanel.DataContext).Insert(_tabIndex, DataContext);
            TabPanel.Scroll.ScrollToHorizontalOffset(_offset);
        }

        public void AfterDropped()
        {
            if (FeedbackDrag.RoamingWindow != null)
            {
                // Placement is read before the roaming window is closed, so the new external
                // window opens with the same maximized state, position and size.
                var isMaximized = FeedbackDrag.RoamingWindow.WindowState == WindowState.Maximized;
                var left = FeedbackDrag.RoamingWindow.Left;
                var top = FeedbackDrag.RoamingWindow.Top;
                var width = FeedbackDrag.RoamingWindow.ActualWidth;
                var height = FeedbackDrag.RoamingWindow.ActualHeight;
                FeedbackDrag.CloseRoamingWindow(null);

                var document = DataContext as Document;

                var command = new OpenExternalWindowCommand();
                command.Execute(ChromeWindow, document.ContextId, isMaximized, left, top, width, height);
            }
        }
    }
}
