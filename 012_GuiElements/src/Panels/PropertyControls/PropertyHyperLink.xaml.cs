/*
 * Code-behind for a hyperlink-style property entry: any left-button press inside the control
 * raises the property command event carrying the model's Id. The handler is attached on Loaded and
 * removed on Unloaded.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.PropertyControls
{
	internal partial class PropertyHyperLink
	{
		private PropertyHyperLinkModel _model;
		private MouseButtonEventHandler _previewMouseLeftButtonDownHandler;

		public PropertyHyperLink()
		{
			InitializeComponent();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_model = (PropertyHyperLinkModel)DataContext;
			_previewMouseLeftButtonDownHandler = OnPreviewMouseLeftButtonDown;
			AddHandler(PreviewMouseLeftButtonDownEvent, _previewMouseLeftButtonDownHandler);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			if (_previewMouseLeftButtonDownHandler != null)
			{
				RemoveHandler(PreviewMouseLeftButtonDownEvent, _previewMouseLeftButtonDownHandler);
			}
		}

		private void OnPreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
		{
			// Reads DataContext at the time of the press instead of the field cached on Loaded.
			PropertyHyperLinkModel model = (PropertyHyperLinkModel)DataContext;
			// Raised from the tunnelling preview, so it fires before inner elements see the press,
			// and the press is not marked handled.
			RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(model.Id)));
		}
	}
}
