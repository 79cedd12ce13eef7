/*
 * Holds the image, description and details text for a library basement view, and raises a
 * property-change notification when a value is set. SetImageSource turns a native bitmap handle
 * into a WPF BitmapSource, or clears the image when the handle is zero.
 */
namespace GuiElements.ApplicationModels
{
    using System.Windows.Interop;
    using System.Windows.Media.Imaging;
    using GuiElements.Common.Models;
	using GuiUtils;

	public sealed class LibraryBasementModel : BaseModel
    {
		private string _description;
		private string	_details;
		private BitmapSource _bitmapSource;

        public LibraryBasementModel()
        {
		}

		public void SetImageSource(System.IntPtr hbmp)
		{
			// A zero handle clears the image and also raises "NoImage" so bindings can switch to
			// an empty state.
			if (hbmp != System.IntPtr.Zero)
			{
				using (System.Drawing.Bitmap bmp = System.Drawing.Image.FromHbitmap(hbmp))
				{
					// Only the handle created here is deleted below, after the conversion; the
					// caller's hbmp is not released by this method.
					var handle = bmp.GetHbitmap();

					this.Bitmap = Imaging.CreateBitmapSourceFromHBitmap(handle, System.IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
					GuiUtils.WinAPI.DeleteObject(handle);
				}
			}
			else
			{
				this.Bitmap = null;
				this.NotifyPropertyChanged("NoImage");
			}
		}

		public BitmapSource Bitmap
		{
			get
			{
				return (this._bitmapSource);
			}
			set
			{
				// Unlike Description and Details, this notifies on every set, even when the value
				// is unchanged.
				this._bitmapSource = value;
				NotifyPropertyChanged("Bitmap");
			}
		}

		public string Description
		{
			get
			{
				return (this._description);
			}
			set
			{
				if (this._description != value)
				{
					this._description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		public string Details
		{
			get
			{
				return (this._details);
			}
			set
			{
				if (this._details != value)
				{
					this._details = value;
					NotifyPropertyChanged("Details");
				}
			}
		}
	}
}
