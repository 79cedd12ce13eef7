/*
 * Forwards each text edit in a templated filter box to the owning filtered data grid, tagged with
 * one column's index. The static constructor registers the two dependency properties and the
 * default style key. OnApplyTemplate finds the box, Loaded attaches the text-changed handler and
 * Unloaded detaches it.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public class DataGridColumnFilter: Control
    {
        public static readonly DependencyProperty DataGridProperty;
        public static readonly DependencyProperty ColumnOwnerProperty;

        
        /// <summary>
        /// Stays null if the template has no TextBox named PART_FilterTextBox; each handler checks
        /// for null before using it.
        /// </summary>
        private TextBox _filterTextBox;


        public DataGridWithFilter DataGrid
        {
            get { return (DataGridWithFilter)GetValue(DataGridProperty); }
            set { SetValue(DataGridProperty, value); }
        }

        public DataGridColumn ColumnOwner
        {
            get { return (DataGridColumn)GetValue(ColumnOwnerProperty); }
            set { SetValue(ColumnOwnerProperty, value); }
        }

        static DataGridColumnFilter()
        {
           // The control's look comes from the style keyed by this type, which must supply the
           // PART_FilterTextBox part.
           DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridColumnFilter), new FrameworkPropertyMetadata(typeof(DataGridColumnFilter)));
            DataGridProperty = DependencyProperty.Register("DataGrid", typeof(DataGridWithFilter), typeof(DataGridColumnFilter));
            ColumnOwnerProperty = DependencyProperty.Register("ColumnOwner", typeof(DataGridColumn), typeof(DataGridColumnFilter));
           

        }

        public DataGridColumnFilter()
        {
           this.Loaded += new RoutedEventHandler(DataGridColumnFilter_Loaded);
           this.Unloaded += new RoutedEventHandler(DataGridColumnFilter_Unloaded);
            
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _filterTextBox = GetTemplateChild("PART_FilterTextBox") as TextBox;
           
        }


        /// <summary>
        /// Adding the handler here pairs with its removal on Unloaded, so a control taken out of
        /// the tree stops sending filter text.
        /// </summary>
        void DataGridColumnFilter_Loaded(object sender, RoutedEventArgs e)
        {
            if (_filterTextBox != null)
            {
                _filterTextBox.TextChanged +=FilterTextBox_TextChanged;
            }
        }

        void DataGridColumnFilter_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_filterTextBox != null)
            {
                _filterTextBox.TextChanged -= FilterTextBox_TextChanged;
            }
        }


        void FilterTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
         {
             // Edits made before both properties are set are dropped, not queued.
             if (DataGrid != null && ColumnOwner != null)
             {
                 TextBox filterTextBox = sender as TextBox;
                 // Sends the column's own index, which stays with its table column when columns
                 // are reordered on screen.
                 DataGrid.OnFilterChanged(DataGrid.Columns.IndexOf(ColumnOwner), filterTextBox.Text);
             }
         }
     }
}
