/*
 * DataGrid template column whose Binding property sets each cell's DataContext before the template
 * content is built. A path-only Binding is resolved against the row's data item, so a template can
 * bind to a sub-object of the item instead of the item itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GuiElements.Common.Types
{
    internal class DataGridBoundTemplateColumn : DataGridTemplateColumn
    {
        #region Dependency properties
        public static readonly DependencyProperty BindingProperty;

        public Binding Binding
        {
            get => this.GetValue(BindingProperty) as Binding;
            set => this.SetValue(BindingProperty, value);
        }
        #endregion
        
        static DataGridBoundTemplateColumn()
        {            
            BindingProperty = DependencyProperty.Register("Binding", typeof (Binding), typeof (DataGridBoundTemplateColumn));
        }
        /// <summary>
        /// When Binding is null, the cell keeps its inherited DataContext, and the column works
        /// like a plain template column.
        /// </summary>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            if (Binding != null)
                cell.SetBinding(FrameworkElement.DataContextProperty, Binding);
            return base.GenerateElement(cell, dataItem);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            if (Binding != null)
                cell.SetBinding(FrameworkElement.DataContextProperty, Binding);
            return base.GenerateEditingElement(cell, dataItem);
        }
    }
}
