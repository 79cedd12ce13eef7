using GuiElements.ApplicationModels;
using GuiElements.Common.Models;

namespace GuiElements.DocumentTabControl
{
	/// <summary>
	/// One open document as its tab shows it: name, path, preview image and whether it is the
	/// active document. ContextId is the id of the document's data context.
	/// </summary>
	public class Document : BaseModel
	{
		private bool _active;
		private string _displayName;
		private string _pathName;
		private object _image;

		public bool Active
		{
			get { return _active; }
			set
			{
				if (_active != value)
				{
					_active = value;
					NotifyPropertyChanged();
				}
			}
		}

		public string DisplayName
		{
			get { return _displayName; }
			set
			{
				if (_displayName != value)
				{
					_displayName = value;
					NotifyPropertyChanged();
				}
			}
		}

		public string PathName
		{
			get { return _pathName; }
			set
			{
				if (_pathName != value)
				{
					_pathName = value;
					NotifyPropertyChanged();
				}
			}
		}

		/// <summary>
		/// The preview bitmap (System.Drawing.Bitmap) the host delivers on DocumentPreviewRequest.
		/// </summary>
		public object Image
		{
			get { return _image; }
			set
			{
				_image = value;
				NotifyPropertyChanged();
			}
		}

		public DataContext Context
		{
			get { return DataContext.FindContext(ContextId); }
		}
	}
}
