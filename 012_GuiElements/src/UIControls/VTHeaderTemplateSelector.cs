/* VTHeaderTemplateSelector.cs */
namespace GuiElements.UIControls {
	using System;
	using System.Data;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using GuiUtils;

	/// <summary>
	/// The Template Selector for DataGridColumnHeader
	///     using Variables Table Model.
	/// </summary>
	public class VTHeaderTemplateSelector : DataTemplateSelector {
		/// <summary>
		/// The Variables Table Data Column
		/// </summary>
		private readonly DataColumn _dataColumn;
		/// <summary>
		/// The Resource Dictionary
		/// </summary>
		private readonly ResourceDictionary _resources;

		/// <summary>
		/// Sets the Data Column for determining
		///     how the heading should be rendered.
		/// </summary>
		/// <param name="dataColumn">The Data Column</param>
		public VTHeaderTemplateSelector(DataColumn dataColumn) {
			// --- set reference for Data Column
			this._dataColumn = dataColumn;
			// --- assign the Resource Dictionary
			this._resources = new ResourceDictionary();
			// The dictionary is loaded once per selector instance, i.e. once per column.
			this._resources.Source = new Uri("/GuiElements;component/UIControls/VariablesTable/ResourceDictionary.xaml", UriKind.RelativeOrAbsolute);
		}
        #region Methods

        /// <summary>
        /// Also sets the column header's DataContext to the DataColumn so the chosen template binds
        /// to the column.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			if (this._dataColumn != null) {
				((DataGridColumnHeader)VisualTreeHelper.GetParent<DataGridColumnHeader>(container)).DataContext = this._dataColumn;
				// The column must carry the can-rename extended property as a bool; a missing
				// entry makes this cast throw.
				return (((bool)this._dataColumn.ExtendedProperties[VariablesTableModel.EXT_PROPS_CAN_RENAME])
					? this._resources["RenameColumnHeader"] as DataTemplate
					: this._resources["ReadOnlyColumnHeader"] as DataTemplate);
			}
			// Without a DataColumn, null makes WPF fall back to its default header template.
			return null;
		}
		#endregion
	}
}
