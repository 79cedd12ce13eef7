/*
 * WPF dialog body for a save confirmation, run by a dialog host through the IBaseDialogControl
 * callbacks. It exposes a bindable message (ErrorText), a document name (DocName) and a string
 * list (ReferenceCollection) for the view to display. Once loaded, it sets the hosting window's
 * accent brush and, in test mode, tags the list rows with index-based Uids. Every button callback
 * accepts, and GetData hands back DocName.
 */
using System.Windows.Media;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Localization.Provider;

using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    /// <summary>
    ///特殊对话框。用来诉访问参考文档时，不保存模型的确认保存界面。
    /// </summary>
    public partial class SaveRefDocDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// The default message is built once, when the type is first used, so a later change of
        /// language does not alter it.
        /// </summary>
        public static readonly DependencyProperty ErrorTextProperty = DependencyProperty.Register("ErrorText", typeof(string), typeof(SaveRefDocDlg), new PropertyMetadata(Utils.LocText(Properties.Resources.Dialog_SaveDocAndChangedModels, "Braverio")));
        public static readonly DependencyProperty DocNameProperty = DependencyProperty.Register("DocName", typeof(string), typeof(SaveRefDocDlg), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Created in the constructor and exposed without a setter, so bindings always see this one
        /// instance and callers fill it in place.
        /// </summary>
        private ObservableCollection<string> _referenceCollection = null;
        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }
        public string DocName
        {
            get { return (string)GetValue(DocNameProperty); }
            set { SetValue(DocNameProperty, value); }
        }

        public SaveRefDocDlg()
        {
            InitializeComponent();
            _referenceCollection = new ObservableCollection<string>();
            Loaded += SaveRefDocDlg_Loaded;
        }

        protected void SaveRefDocDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // The `as Brush` cast yields null if the resource under that key is not a Brush.
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this), Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);

            // 增加预设的ListViewItem的UID
            if (GuiSettings.ProductInfo.IsTestMode) NameListViewItems();
        }

        /// <summary>
        /// 给ListViewItems按照列表索引起名
        /// </summary>
        private void NameListViewItems()
        {
            // Each row gets a Uid such as "|ListViewItem_0" or "|ListViewItem_1" matching its list
            // index, giving tests a stable way to find rows.
            for (int i = 0; i < PART_FileListView.Items.Count; i++)
            {
                (PART_FileListView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem).Uid = $"|{nameof(ListViewItem)}_{i}";
            }
        }

        #region IBaseDialogControl
        /// <summary>
        /// Unconditional true from this and the other button handlers; they are virtual so a
        /// derived dialog can return a different result.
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

        /// <summary>
        /// DocName is the only value this dialog returns to its host.
        /// </summary>
        public virtual object GetData()
        {
            return DocName;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(nint wParam, nint lParam)
        {
        }
        #endregion

        public ObservableCollection<string> ReferenceCollection
        {
            get { return _referenceCollection; }
        }
    }
}
