/*
 * Toolbar button model that keeps no state of its own: every property reads and writes a
 * FontButtonModel created in the constructor and raises PropertyChanged on this model under the
 * property's own name. Setters other than IconSymbol and ToolTipDefinition notify only when the
 * value actually changes, and SearchTokens exposes the button as one search entry.
 */
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.UIControls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.ToolBarElements
{
	public class ToolBarButtonModel : ToolBarElementModel
	{
		private readonly FontButtonModel _fontButton;

		public ToolBarButtonModel() :
			base()
		{
			// The header starts visible; callers turn it off through IsHeaderVisible.
			_fontButton = new FontButtonModel() { IsHeaderVisible = true };
		}

		public ButtonTypeEnum ButtonType
		{
			get { return _fontButton.ButtonType; }
			set
			{
				if (_fontButton.ButtonType != value)
				{
					_fontButton.ButtonType = value;
					NotifyPropertyChanged("ButtonType");
				}
			}
		}

		public bool ManualToggle
		{
			get { return _fontButton.ManualToggle; }
			set
			{
				if (_fontButton.ManualToggle != value)
				{
					_fontButton.ManualToggle = value;
					NotifyPropertyChanged("ManualToggle");
				}
			}
		}

		public string Header
		{
			get { return _fontButton.Header; }
			set
			{
				if (_fontButton.Header != value)
				{
					_fontButton.Header = value;
					NotifyPropertyChanged("Header");
				}
			}
		}

		public bool IsHeaderVisible
		{
			get { return _fontButton.IsHeaderVisible; }
			set
			{
				if (_fontButton.IsHeaderVisible != value)
				{
					_fontButton.IsHeaderVisible = value;
					NotifyPropertyChanged("IsHeaderVisible");
				}
			}
		}

		public string IconSymbol
		{
			get { return _fontButton.IconSymbol; }
			set
			{
				// Null or empty symbols are ignored, so the previous icon stays. There is no
				// equality check here, so assigning the same symbol again still raises IconSymbol.
				if (string.IsNullOrEmpty(value))
					return;

				_fontButton.IconSymbol = value;
				// CheckIcon and UncheckIcon receive the same symbol as IconSymbol, so both checked
				// states use one glyph.
				_fontButton.CheckIcon = value;
				_fontButton.UncheckIcon = value;
				NotifyPropertyChanged("IconSymbol");
			}
		}

		public FontFamily IconFont
		{
			get
			{
				return _fontButton.IconFont;
			}
			set
			{
				// Null, an equal font, or a font with an empty Source is ignored, keeping the
				// current font and raising nothing.
				if (value == null)
					return;

				if (_fontButton.IconFont.Equals(value))
					return;

				if (string.IsNullOrEmpty(value.Source))
					return;

				_fontButton.IconFont = value;
				NotifyPropertyChanged("IconFont");
			}
		}

		public override bool IsEnabled
		{
			get { return _fontButton.IsEnabled; }
			set
			{
				if (_fontButton.IsEnabled != value)
				{
					_fontButton.IsEnabled = value;
					NotifyPropertyChanged("IsEnabled");
				}
			}
		}

		public override bool IsChecked
		{
			get { return _fontButton.IsChecked; }
			set
			{
				if (_fontButton.IsChecked != value)
				{
					_fontButton.IsChecked = value;
					NotifyPropertyChanged("IsChecked");
				}
			}
		}

		public override Visibility Visibility
		{
			get { return _fontButton.Visibility; }
			set
			{
				if (_fontButton.Visibility != value)
				{
					_fontButton.Visibility = value;
					NotifyPropertyChanged("Visibility");
				}
			}
		}

		public override CommandParams Command
		{
			get { return _fontButton.Command; }
			set
			{
				if (_fontButton.Command != value)
				{
					_fontButton.Command = value;
					NotifyPropertyChanged("Command");
				}
			}
		}
		public override ToolTipDefinition ToolTipDefinition
		{
			get { return _fontButton.ToolTipDefinition; }
			// There is no equality check, so every assignment, even of the same definition, raises
			// ToolTipDefinition.
			set { _fontButton.ToolTipDefinition = value; NotifyPropertyChanged("ToolTipDefinition"); }
		}

		/// <summary>
		/// Возвращает перечень маркёров элемента ToolBarTray для поиска команд
		/// </summary>
		/// <returns> Перечень маркёров элемента ToolBarTray для поиска команд</returns>
		public override IEnumerable<SearchToken> SearchTokens()
		{
			// As an iterator, this body runs only when the result is enumerated, so the token
			// captures the Command, Header and icon values current at that moment, not at the
			// call.
			var searchToken = new SearchCommandToken()
			{
				Command = Command,
				Text = Header,
				IconFont = IconFont,
				IconSymbol = IconSymbol,
				IntrinsicModel = this
			};
			yield return searchToken;
		}
	}
}
