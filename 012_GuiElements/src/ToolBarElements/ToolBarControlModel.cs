/*
 * Toolbar item with a header and a read-only flag, each raising PropertyChanged only on a real
 * change; it contributes no search entries.
 */
using GuiElements.Common;
using GuiElements.ToolBarTray.Model;
using System.Collections.Generic;

namespace GuiElements.ToolBarElements
{
	public class ToolBarControlModel : ToolBarItemModel
	{
		private string _header;
		private bool _isReadOnly;

		public ToolBarControlModel() : base()
		{
			_isReadOnly = false;
		}

		public override string Header
		{
			get
			{
				return _header;
			}

			set
			{
				// Ordinal comparison treats null as equal only to null, so switching between null
				// and empty still notifies.
				if (string.CompareOrdinal(value, _header) != 0)
				{
					_header = value;
					NotifyPropertyChanged(nameof(Header));
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return _isReadOnly;
			}
			set
			{
				if (value != _isReadOnly)
				{
					_isReadOnly = value;
					NotifyPropertyChanged("IsReadOnly");
				}
			}
		}
		/// <summary>
		/// Возвращает перечень маркёров элемента ToolBarTray для поиска команд
		/// </summary>
		/// <returns> Перечень маркёров элемента ToolBarTray для поиска команд</returns>
		public override IEnumerable<SearchCommandToken> SearchTokens()
		{
			// Returns an empty list rather than null, so callers can enumerate it directly.
			return new List<SearchCommandToken>();
		}
	}
}
