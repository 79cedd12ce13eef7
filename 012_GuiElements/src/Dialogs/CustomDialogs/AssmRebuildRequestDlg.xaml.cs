/*
 * Supplies the content of a dialog that shows an assembly name and a list of changed component
 * names, which callers fill through SetAssemblyName, ClearChangedNames and AddChangedName. On load
 * it tints the hosting window with the info accent brush and, in test mode, tags each list row
 * with a Uid. Every button handler accepts and no data is returned.
 */
using GuiElements.Dialogs.BaseDialogControls;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.GuiSettings;
using Property = GuiElements.Property;


namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class AssmRebuildRequestDlg : UserControl, IBaseDialogControl
    {
        public AssmRebuildRequestDlg()
        {
            InitializeComponent();
            // Created once and never replaced, so anything bound to ComponentCollection keeps
            // seeing later additions and clears.
            _componentCollection = new ObservableCollection<string>();

            Loaded += AssmRebuildRequestDlg_Loaded;
        }

        public void SetAssemblyName(string assemblyName)
        {
            _assemblyName.Text = assemblyName;
        }

        public void ClearChangedNames()
        {
            _componentCollection.Clear();
        }

        public void AddChangedName(string changedName)
        {
            _componentCollection.Add(changedName);
        }

        void AssmRebuildRequestDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, after the control has joined the visual tree, so the parent Window
            // lookup can succeed.
            Property.SetAccentBrush(GuiUtils.VisualTreeHelper.GetParent<Window>(this),
                    Application.Current.Resources["MessageCentreInfoIconBrush"] as Brush);

            // Row Uids are set only in test mode. Rows whose container has not been generated yet
            // are skipped, since ContainerFromIndex yields null for them.
            if (ProductInfo.IsTestMode)
            {
                NameListViewItems();
            }
        }

        private void NameListViewItems()
        {
            for (int index = 0; index < ComponentsList.Items.Count; index++)
            {
                var item = ComponentsList.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                if (item != null)
                {
                    // For index 2 this gives "|ComponentsListItem_2".
                    item.Uid = string.Format("|{0}_{1}", "ComponentsListItem", index);
                }
            }
        }

        public bool PositiveButtonClick()
        {
            return true;
        }

        public bool NegativeButtonClick()
        {
            return true;
        }

        public bool CancelButtonClick()
        {
            return true;
        }


        public bool AdditionalButtonClick()
        {
            return true;
        }

        public void HelpButtonClick()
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

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        public ObservableCollection<string> ComponentCollection
        {
            get { return _componentCollection; }
        }

        private ObservableCollection<string> _componentCollection;
    }
}
