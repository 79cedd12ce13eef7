/*
 * A WPF user control that shows or hides its image border, description text and details text
 * according to the LibraryBasementModel set as its DataContext. When the DataContext changes, it
 * moves its PropertyChanged handler from the old model to the new one and sets the initial
 * visibility. It removes the handler on Unload and adds it again on Load. After that, model
 * notifications named "NoImage", "Bitmap", "Description" and "Details" update visibility and the
 * image's column span.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GuiElements.ApplicationModels;


namespace GuiElements.TreeBasements.LibraryTreeBasement
{
	/// <summary>
	/// Interaction logic for libraryTreeBasement.xaml
	/// </summary>
	public partial class LibraryTreeBasement : UserControl
	{
		/// <summary>
		/// The model taken from DataContext, or null when DataContext is not a
		/// LibraryBasementModel.
		/// </summary>
		private LibraryBasementModel _model;


		public LibraryTreeBasement()
		{
			InitializeComponent();
		}


		#region Overridden ==> Initialized, DP changed

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			Loaded += LibraryTreeBasement_Loaded;
			Unloaded += LibraryTreeBasement_Unloaded;
		}


		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == DataContextProperty) {
				// Detaching from the previous model first stops a replaced model from still
				// driving this control.
				if (this._model != null) {
					this._model.PropertyChanged -= Model_PropertyChanged;
				}
				this._model = DataContext as LibraryBasementModel;
				if (this._model != null) {
					this._model.PropertyChanged += Model_PropertyChanged;
					if (_imageBorder != null) {
						if (this._model.Bitmap == null) {
							_imageBorder.Visibility = Visibility.Collapsed;
						}
						else {
							_imageBorder.Visibility = Visibility.Visible;
						}
					}
					ArrangeImage();
				}
			}
		}

		#endregion Overridden ==> Initialized, DP changed

		#region Loaded, Unloaded

		private void LibraryTreeBasement_Unloaded(object sender, RoutedEventArgs e)
		{
			if (this._model != null) {
				this._model.PropertyChanged -= Model_PropertyChanged;
			}
		}


		private void LibraryTreeBasement_Loaded(object sender, RoutedEventArgs e)
		{
			// This only collapses; the border is never made visible here.
			if(this._model == null || this._model.Bitmap == null) {
				_imageBorder.Visibility = Visibility.Collapsed;
			}
			if (this._model != null) {
				// Removing before adding leaves exactly one subscription, even when
				// OnPropertyChanged already attached it before Load.
				this._model.PropertyChanged -= Model_PropertyChanged;
				this._model.PropertyChanged += Model_PropertyChanged;
			}
		}

		#endregion Loaded, Unloaded


		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// These names set visibility directly, without reading the Bitmap value.
			if (string.CompareOrdinal(e.PropertyName, "NoImage") == 0) {
				this._imageBorder.Visibility = Visibility.Collapsed;
			}
			else if (string.CompareOrdinal(e.PropertyName, "Bitmap") == 0) {
				this._imageBorder.Visibility = Visibility.Visible;
			}
			else if(string.CompareOrdinal(e.PropertyName, "Description") == 0 || 
					string.CompareOrdinal(e.PropertyName, "Details") == 0) {
				ArrangeImage();
			}
		}


		/// <summary>
		/// This reads _model without a null check, so callers must have a model; both call paths
		/// guarantee that.
		/// </summary>
		private void ArrangeImage()
		{
			if(this._descrText != null) {
				// Only an exact empty string collapses the text; a null Description is not equal
				// to string.Empty, so the text stays visible.
				if(this._model.Description == string.Empty) {
					this._descrText.Visibility = Visibility.Collapsed;
				}
				else {
					this._descrText.Visibility = Visibility.Visible;
				}
			}
			if(this._detailsText != null) {
				if(this._model.Details == string.Empty) {
					this._detailsText.Visibility = Visibility.Collapsed;
					// With no details, the image border spans two grid columns instead of one.
					Grid.SetColumnSpan(this._imageBorder, 2);
				}
				else {
					Grid.SetColumnSpan(this._imageBorder, 1);
					this._detailsText.Visibility = Visibility.Visible;
				}
			}
		}
	}
}
