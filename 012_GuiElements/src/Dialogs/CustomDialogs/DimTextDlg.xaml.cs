/*
 * Hosts a native text-editing control inside a dialog, wrapping a DimTextControlHost in the
 * "PART_TextHost" template part. Create and destroy callbacks are stored by the setters and passed
 * to a new host in OnApplyTemplate, so they must be set first. OnParentNotify sets the host height
 * from a RECT given by pointer, and the button and data hooks are overridable defaults. The
 * DimTextDlgCommands enum lists numbered text commands.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using GuiElements.ControlHost;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Interaction logic for DimTextDlg.xaml
    /// </summary>
    public partial class DimTextDlg : IBaseDialogControl
    {
        #region Dependency properties

        #endregion

        /// <summary>
        /// Each member has an explicit value from 1 to 18, so reordering the members does not
        /// change the numbers.
        /// </summary>
        public enum DimTextDlgCommands
        {
            Bold = 1,
            Italic = 2,
            Underline = 3,
            TypeText = 4,
            SpecSign = 5,
            Symbol = 6,
            SmallHeightFraction = 7,
            MidHeightFraction = 8,
            NormalHeightFraction = 9,
            SmallHeightIndex = 10,
            MidHeightIndex = 11,
            NormalHeightIndex = 12,
            NormalHeightOverUnderString = 13,
            EnlargedHeightOverUnderString = 14,
            Reference = 15,
            Font = 16,
            Paragraph = 17,
            TextStyle = 18
        }
        
        #region Private fields

        /// <summary>
        /// Null until OnApplyTemplate creates it.
        /// </summary>
        private DimTextControlHost _hwndHost;
        /// <summary>
        /// Both callbacks are held only until OnApplyTemplate copies them into the host; later
        /// changes do not reach an existing host.
        /// </summary>
        private CreateControlDelegate _ccFunc;
        private CreateControlDelegate _dcFunc;

        #endregion

        #region Public methods

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {			
			// Reacts only when wParam is 5 and a pointer is given, and it needs the host from
			// OnApplyTemplate to exist.
			if (((int)wParam == 5) && (lParam != IntPtr.Zero))
			{
				var r = (WinAPI.RECT)Marshal.PtrToStructure(lParam, typeof(WinAPI.RECT));					
				// The pixel difference bottom minus top, e.g. 420 − 20 = 400, is converted to
				// logical units before it becomes the host height.
				_hwndHost.Height = DPIAwareness.ScaleToLogicalY(r.bottom - r.top);
			}
		}

		#endregion
        
        #region Constructor and Init

        static DimTextDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DimTextDlg),
                new FrameworkPropertyMetadata(typeof(DimTextDlg)));
        }

        public DimTextDlg()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // A new host is built on each template application with the callbacks stored at that
            // time.
            _hwndHost = new DimTextControlHost();
            _hwndHost.SetCreateChildCallback(_ccFunc);
            _hwndHost.SetDestroyChildCallback(_dcFunc);
            // The template must contain a ContentControl named "PART_TextHost".
            var contentControl = GetTemplateChild("PART_TextHost") as System.Windows.Controls.ContentControl;
            contentControl.Content = _hwndHost;
        }

        public void SetCreateChildCallback(CreateControlDelegate funcPtr)
        {
            _ccFunc = funcPtr;
        }

        public void SetDestroyChildCallback(CreateControlDelegate funcPtr)
        {
            _dcFunc = funcPtr;
        }

        /// <summary>
        /// Default hooks return true and do nothing, and subclasses may override them.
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
        /// Null before the template has been applied.
        /// </summary>
        public DimTextControlHost TextHost => _hwndHost;
        
        #endregion
    }
}
