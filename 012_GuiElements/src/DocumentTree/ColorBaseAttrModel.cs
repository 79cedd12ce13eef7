using System.Windows.Media;

using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Base of the colour cells of the draft and layers trees: the colour number, the default colour
	/// and an optional explicit view colour, shown through Brush. The owning item model calls
	/// IsCurrentChanged and NumberChanged when its own flags change.
	/// </summary>
	public class ColorBaseAttrModel : BaseModel, IDraftAttribute
	{
		private int _number;
		private Color _defaultColor;
		private Color? _viewColor;
		private bool _isCurrent;
		private SolidColorBrush _brush;

		public ColorBaseAttrModel()
		{
			_defaultColor = Colors.Black;
			UpdateColor();
		}

		public virtual DraftAttributesEnum Attribute { get { return DraftAttributesEnum.Color; } }

		public object Value { get { return _number; } }

		/// <summary>
		/// Colour number of the object; a negative number means "no colour" and shows no tooltip.
		/// </summary>
		public int Number
		{
			get { return _number; }
			set
			{
				if (_number != value)
				{
					_number = value;
					NotifyPropertyChanged(nameof(Number));
				}
			}
		}

		public Color DefaultColor
		{
			get { return _defaultColor; }
			set
			{
				if (_defaultColor != value)
				{
					_defaultColor = value;
					NotifyPropertyChanged(nameof(DefaultColor));
					UpdateColor();
				}
			}
		}

		/// <summary>
		/// Explicit colour; null shows DefaultColor.
		/// </summary>
		public Color? ViewColor
		{
			get { return _viewColor; }
			set
			{
				if (_viewColor != value)
				{
					_viewColor = value;
					NotifyPropertyChanged(nameof(ViewColor));
					UpdateColor();
				}
			}
		}

		public bool IsCurrent
		{
			get { return _isCurrent; }
			set { IsCurrentChanged(value); }
		}

		public SolidColorBrush Brush
		{
			get { return _brush; }
		}

		/// <summary>
		/// Rebuilds the shown brush (also on theme changes).
		/// </summary>
		public void UpdateColor()
		{
			_brush = new SolidColorBrush(_viewColor ?? _defaultColor);
			_brush.Freeze();
			NotifyPropertyChanged(nameof(Brush));
		}

		public void IsCurrentChanged(bool isCurrent)
		{
			if (_isCurrent != isCurrent)
			{
				_isCurrent = isCurrent;
				NotifyPropertyChanged(nameof(IsCurrent));
			}
		}

		public void NumberChanged(int number)
		{
			Number = number;
		}
	}

	/// <summary>
	/// Colour cell of a layer (draft layer and layers tree item).
	/// </summary>
	public class ColorLayerAttrModel : ColorBaseAttrModel
	{
	}
}
