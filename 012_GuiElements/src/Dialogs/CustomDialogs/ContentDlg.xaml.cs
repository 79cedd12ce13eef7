/*
 * Hosts a native child control inside a dialog body. The create, destroy and accelerator callbacks
 * are stored by the setters and handed to a new DialogControlHost when the template is applied, so
 * the setters must run before OnApplyTemplate to reach the host. The host is placed in the
 * "TableHost" template part and disposed when the owning window closes; Loaded and Unloaded attach
 * and detach that Closed handler. OnParentNotify resizes the host from a RECT passed by pointer,
 * and the button and data hooks are overridable defaults.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ControlHost;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for ContentDlg.xaml
    /// </summary>
    public partial class ContentDlg : IBaseDialogControl
    {
        #region Private fields

        /// <summary>
        /// Null until OnApplyTemplate creates it, and null again after the owning window closes and
        /// the host has been disposed.
        /// </summary>
        private DialogControlHost _hwndHost;
        /// <summary>
        /// Kept only until OnApplyTemplate copies them into the host; replacing them later does not
        /// reach a host that already exists.
        /// </summary>
        private CreateControlDelegate ccFunc_;
        private DestroyControlDelegate<IntPtr> dcFunc_;
        private TranslateAcceleratorDelegate taFunc_;

        #endregion
        
        #region Public methods

        public void OnParentNotify(IntPtr wParam, IntPtr lParam) 
		{			
			// Reacts only when wParam is 5 and a non-null pointer is supplied; the pointer is then
			// read as a WinAPI.RECT.
			if (((int)wParam == 5) && (lParam != IntPtr.Zero)) 
			{														
				var r = (WinAPI.RECT)Marshal.PtrToStructure(lParam, typeof(WinAPI.RECT));					
				// Requires the host created by OnApplyTemplate. The pixel height is converted to
				// logical units, e.g. top 10 and bottom 310 give 300 pixels before
				// ScaleToLogicalY.
				_hwndHost.Height = DPIAwareness.ScaleToLogicalY(r.bottom - r.top);
			}			
		}

        #endregion

        #region Constructor and init

        static ContentDlg()
        {
            // Makes WPF look up the default style keyed to this type rather than to a base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (ContentDlg), 
                new FrameworkPropertyMetadata(typeof(ContentDlg)));
        }

        public ContentDlg()
        {
            InitializeComponent();
            Loaded += ContentDlg_Loaded;
            Unloaded += ContentDlg_Unloaded;
        }

        private void ContentDlg_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null) 
            {
                 // Removing before adding keeps a single subscription when Loaded fires more than
                 // once for the same window.
                 window.Closed -= Window_Closed;
                 window.Closed += Window_Closed;
            }
        }     

        private void ContentDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null) 
            {
                // Detached so that a window closing after this control was unloaded does not
                // dispose the host.
                window.Closed -= Window_Closed;
            }
        }
        
        private void Window_Closed(object sender, EventArgs e)
        {
            // Guards against a close arriving before the template was applied or after the host
            // was already disposed.
            if (_hwndHost != null) 
            {
                _hwndHost.Dispose();
                _hwndHost = null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A fresh host is built on each template application and receives whatever callbacks
            // are stored at that moment.
            _hwndHost = new DialogControlHost();

            _hwndHost.SetCreateChildCallback(ccFunc_);
            _hwndHost.SetDestroyChildCallback(dcFunc_);
            _hwndHost.SetTranslateAcceleratorCallback(taFunc_);
            // The template must contain a ContentControl named "TableHost".
            var contentControl = GetTemplateChild("TableHost") as ContentControl;
            contentControl.Content = _hwndHost;
        }

        public void SetCreateChildCallback(CreateControlDelegate funcPtr)
        {
            ccFunc_ = funcPtr;
        }

        public void SetDestroyChildCallback(DestroyControlDelegate<IntPtr> funcPtr)
        {
            dcFunc_ = funcPtr;
        }

        public void SetTranslateAcceleratorCallback(TranslateAcceleratorDelegate funcPtr)
        {
            taFunc_ = funcPtr;
        }
        
        /// <summary>
        /// Default dialog hooks: each button method returns true without doing anything, and
        /// subclasses override them.
        /// </summary>
        public virtual bool PositiveButtonClick()
		{
            return true;
		}

		public virtual bool NegativeButtonClick()
		{
            return true;
		}

		public virtual bool CancelButtonClick()
		{
            return true;
		}

		public virtual bool AdditionalButtonClick()
		{
            return true;
		}
		
	    public virtual void HelpButtonClick()
		{
		}

		public virtual object GetData()
		{
			return null;
		}

		public virtual UIElement GetElementToFocus()
		{
			return null;
		}

		#endregion
        
        #region Public properties

        /// <summary>
        /// Returns the current host, which is null before the template is applied and after the
        /// window closes.
        /// </summary>
        public DialogControlHost TableHost => _hwndHost;

        #endregion		
    }   
}
