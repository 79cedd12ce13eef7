/*
 * Builds the menu for an edit-mode selector. It holds five fixed items, each tied to an
 * EditModeEnum value through its command's WParam, plus an optional subset, StatesMenu, that
 * callers fill with MenuStateAdd and empty with MenuStateClear. PopupItems returns the subset when
 * it has entries and the full item list otherwise, and each subset change raises a PopupItems
 * notification. When the inherited EnumValue changes, the PropertyChanged handler recomputes
 * StateText through GetStateText.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.Localization.Provider;

using MenuItem = GuiElements.Common.Models.MenuItem;
using Properties_Resources = GuiElements.Properties.Resources;

namespace GuiElements.DocumentTree
{
	public class EditModeModel : ModeSelectorModel
	{
		#region EditModeModel fields.
		#region Underlaying data.
		private ObservableCollection<MenuItem> _statesMenu;

		private string _stateText;
		#endregion Underlaying data.
		#endregion EditModeModel fields.

		#region EditModeModel .ctors.
		/// <summary>
		/// .ctor
		/// </summary>
		public EditModeModel()
		{
			// This is set before the PropertyChanged handler is attached at the end of the
			// constructor, so it does not compute StateText. StateText stays null until EnumValue
			// changes again.
			EnumValue = (uint)EditModeEnum.Indeterminate;

			// The Indeterminate entry has no header or icon, and the Mixed entry below is
			// collapsed. Only the three lock entries carry a visible localized header.
			Add(new MenuItem()
			{
				Command = new WpfCommandParams((uint)EditModeEnum.Indeterminate),
			});

			Add(new MenuItem()
			{
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = ((char)0xF6CA).ToString(), // empty checkbox
				Command = new WpfCommandParams((uint)EditModeEnum.Mixed),
				Visibility = Visibility.Collapsed
			});

			Add(new MenuItem()
			{
				Header = Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditable, "Braverio"),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = ((char)0xE57D).ToString(), // double lock
				Command = new WpfCommandParams((uint)EditModeEnum.Editable)
			});

			Add(new MenuItem()
			{
				Header = Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditableNot, "Braverio"),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = ((char)0xE57C).ToString(), // single lock
				Command = new WpfCommandParams((uint)EditModeEnum.NonEditable)
			});

			Add(new MenuItem()
			{
				Header = Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditByLayer, "Braverio"),
				CheckStyle = MenuItemStyleEnum.IconDecorated,
				IconSymbol = ((char)0xE57B).ToString(), // open lock
				Command = new WpfCommandParams((uint)EditModeEnum.EditByLayer)
			});

			_statesMenu = new ObservableCollection<MenuItem>();

			IsPopupMenuEnabled = true;
			PropertyChanged += EditModeModel_PropertyChanged;
		}
		#endregion EditModeModel .ctors.

		#region Public interfaces.
		/// <summary>
		/// Helper collection. Filled from <see cref="Items"/> according to <see cref="EditModeEnum.Mixed"/> state.
		/// </summary>
		public ObservableCollection<MenuItem> StatesMenu
		{
			get { return _statesMenu; }
		}

		/// <summary>
		/// Popup items list
		/// </summary>
		public System.Collections.Generic.List<MenuItem> PopupItems
		{
			get
			{
				// A non-empty subset is returned as a new list, so edits to the result leave
				// StatesMenu unchanged. An empty subset returns the live Items list instead.
				if (StatesMenu?.Count > 0)
				{
					return new System.Collections.Generic.List<MenuItem>(StatesMenu);
				}
				else
				{
					return Items;
				}
			}
		}

		/// <summary>
		/// Is popup menu avaliable
		/// </summary>
		public bool IsPopupMenuEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// State text
		/// </summary>
		public string StateText
		{
			get { return _stateText; }
			private set
			{
				if (_stateText != value)
				{
					_stateText = value;
					NotifyPropertyChanged(nameof(StateText));
				}
			}
		}

		/// <summary>
		/// Handler change an enum
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EditModeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(EnumValue))
			{
				// Update state text
				StateText = GetStateText((EditModeEnum)EnumValue);
			}
		}

		/// <summary>
		/// Add item in state menu
		/// </summary>
		/// <param name="state"></param>
		public void MenuStateAdd(EditModeEnum state)
		{
			// Only the first item whose WParam equals the state is added. A state with no matching
			// item adds nothing and raises no notification. Calling it twice with the same state
			// adds the same item twice.
			foreach (var item in Items)
			{
				if (item.Command.WParam == (uint)state)
				{
					StatesMenu.Add(item);
					NotifyPropertyChanged(nameof(PopupItems));
					return;
				}
			}
		}

		/// <summary>
		/// Clear state menu
		/// </summary>
		public void MenuStateClear()
		{
			StatesMenu.Clear();
			NotifyPropertyChanged(nameof(PopupItems));
		}

		/// <summary>
		/// Returns the state text
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		internal string GetStateText(EditModeEnum state)
		{
			// A non-empty tooltip on the active item takes priority over the state argument. With
			// such a tooltip set, GetStateText(EditModeEnum.Editable) returns that tooltip instead
			// of the Editable text.
			if (!string.IsNullOrEmpty(ActiveItem?.ToolTipDefinition.ToolTip))
			{
				return ActiveItem.ToolTipDefinition.ToolTip;
			}

			// Mixed has no case here, so it falls through to the final null, the same result as
			// Undefined.
			switch (state)
			{
				case EditModeEnum.Undefined:
					return null;
				case EditModeEnum.Indeterminate:
					return Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrIndeterminate, "Braverio");
				case EditModeEnum.Editable:
					return Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditable, "Braverio");
				case EditModeEnum.NonEditable:
					return Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditableNot, "Braverio");
				case EditModeEnum.EditByLayer:
					return Localization.Provider.Utils.LocText(Properties_Resources.FeatureTree_AttrEditByLayer, "Braverio");
			}

			return null;
		}
		#endregion Public interfaces.
	}
}
