/*
 * Holds the button models of a constraints panel: static commands, current constraints and
 * available constraints. Current and available constraints are each split into a capped first list
 * and an overflow list. The add methods fill the first list up to its cap and put the rest in the
 * overflow list. The index-based setters and removal reach current constraints through one
 * combined row-then-menu list, which is rebuilt on every access. The class also acts as a roaming
 * layout object that supplies a context panel control.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.ContextPanel;
using GuiResources;

namespace GuiElements.Panels.Constraints
{
	public class ConstraintsPanelModel : BaseModel, ILayoutObject
	{
		private ObservableCollection<ConstraintsPanelButtonModel> _staticCommands =
			new ObservableCollection<ConstraintsPanelButtonModel>();

		private ObservableCollection<CurrentConstraintsButtonModel> _currentConstraintsRow =
			new ObservableCollection<CurrentConstraintsButtonModel>();

		private ObservableCollection<CurrentConstraintsButtonModel> _currentConstraintsMenu =
			new ObservableCollection<CurrentConstraintsButtonModel>();

		private ObservableCollection<ConstraintsPanelButtonModel> _availableConstraints1 =
			new ObservableCollection<ConstraintsPanelButtonModel>();

		private ObservableCollection<ConstraintsPanelButtonModel> _availableConstraints2 =
			new ObservableCollection<ConstraintsPanelButtonModel>();

		/// <summary>
		/// At most 8 current constraints go in the row; the ninth and later ones go to the menu.
		/// </summary>
		private readonly uint _maxRowCurrentConstraints = 8;
		/// <summary>
		/// At most 10 available constraints go in the first list; the eleventh and later ones go in
		/// the second.
		/// </summary>
		private readonly uint _maxRowAvailableConstraints = 10;

		public ConstraintsPanelModel()
		{
			LayoutObjectID = "LOBJ_ConstraintsPanel";
			DefaultLayoutParameters = new LayoutParameters
			{
				LayoutDockModern = LayoutDockEnum.Roaming,
				HubIndexModern = 0,
				StrandIndexModern = 0,
				TabIndexModern = LayoutParameters.UndefinedTabIndex,
			};
			CustomLayoutParameters = new LayoutParameters();
			// After this line both properties refer to the same LayoutParameters instance, so an
			// edit made through one is seen through the other.
			CustomLayoutParameters = DefaultLayoutParameters;
			IsAvailable = true;
		}

		public uint ProcessId { get; set; }

		public ObservableCollection<ConstraintsPanelButtonModel> StaticCommands => _staticCommands;

		public ObservableCollection<CurrentConstraintsButtonModel> CurrentConstraintsRow => _currentConstraintsRow;

		public ObservableCollection<CurrentConstraintsButtonModel> CurrentConstraintsMenu => _currentConstraintsMenu;

		/// <summary>
		/// Indexes used by the Set, Remove and Uid methods count every item, enabled or not, row
		/// first then menu.
		/// </summary>
		public List<CurrentConstraintsButtonModel> CurrentConstraints
		{
			get
			{
				// The list is built anew on every get, so adding to or removing from it leaves the
				// panel unchanged; only the items themselves are shared.
				var result = new List<CurrentConstraintsButtonModel>();
				result.AddRange(_currentConstraintsRow);
				result.AddRange(_currentConstraintsMenu);
				return result;
			}
		}

		public ObservableCollection<ConstraintsPanelButtonModel> AvailableConstraints1 => _availableConstraints1;
		public ObservableCollection<ConstraintsPanelButtonModel> AvailableConstraints2 => _availableConstraints2;

		private List<ConstraintsPanelButtonModel> AvailableConstraints
		{
			get
			{
				// The list is rebuilt on every get in the same way, first list before second, so a
				// search over it checks the first list first.
				var result = new List<ConstraintsPanelButtonModel>();
				result.AddRange(_availableConstraints1);
				result.AddRange(_availableConstraints2);
				return result;
			}
		}

		public void AddStaticCommand(string resId)
		{
			_staticCommands.Add(new ConstraintsPanelButtonModel(resId));
		}

		public void ClearStaticCommands()
		{
			_staticCommands.Clear();
		}

		public void AddCurrentConstraint(string resId)
		{
			var model = new CurrentConstraintsButtonModel(resId);
			model.IsChecked = true;

			// With 8 items already in the row and an empty menu, the new model lands in the menu
			// and the Uid step below gives "|CurrentConstraint_8".
			if (_currentConstraintsRow.Count < _maxRowCurrentConstraints)
			{
				_currentConstraintsRow.Add(model);
			}
			else
			{
				_currentConstraintsMenu.Add(model);
			}

			// The index is taken after insertion from the combined row and menu list.
			model.Uid = $"|CurrentConstraint_{CurrentConstraints.IndexOf(model)}";
		}

		public void AddAvailableConstraint(string resId)
		{
			var model = new ConstraintsPanelButtonModel(resId);
			if (_availableConstraints1.Count < _maxRowAvailableConstraints)
			{
				_availableConstraints1.Add(model);
			}
			else
			{
				_availableConstraints2.Add(model);
			}
		}

		public void AddAvailableConstraints(string resId)
		{
			// A null group adds nothing. Otherwise each item is passed in order to
			// AddAvailableConstraint, so the 10-item cap of the first list still applies.
			var group = ResourcesManager.ResourcesData.GetCommandsGroup(resId);
			if (group != null)
			{
				foreach (var item in group.Items)
				{
					AddAvailableConstraint(item);
				}
			}
		}

		public void ClearCurrentConstraints()
		{
			// With both lists empty, the next added constraint gets index 0 in its Uid again.
			_currentConstraintsRow.Clear();
			_currentConstraintsMenu.Clear();
		}

		public void ClearAvailableConstraints()
		{
			_availableConstraints1.Clear();
			_availableConstraints2.Clear();
		}

		public void SetAccentedCurrentConstraint(int index, bool isAccented)
		{
			// An index outside 0 to count minus 1 gives null and the call does nothing; the other
			// index-based setters behave the same way.
			var model = GetCurrentByIndex(index);
			if (model != null)
			{
				model.IsAccented = isAccented;
			}
		}

		public void SetCheckedCurrentConstraint(int index, bool isChecked)
		{
			var model = GetCurrentByIndex(index);
			if (model != null)
			{
				model.IsChecked = isChecked;
			}
		}

		public void SetEnabledCurrentConstraint(int index, bool isEnabled)
		{
			var model = GetCurrentByIndex(index);
			if (model != null)
			{
				model.IsEnabled = isEnabled;
			}
		}

		public void RemoveCurrentConstraint(int index)
		{
			// An out-of-range index gives a null model, so the row check fails and removing null
			// from the menu finds nothing; no list changes.
			var model = GetCurrentByIndex(index);
			if (_currentConstraintsRow.Contains(model))
			{
				_currentConstraintsRow.Remove(model);
			}
			else
			{
				_currentConstraintsMenu.Remove(model);
			}
		}

		public void SetEnabledAvailableConstraint(uint cmd, bool isEnabled)
		{
			// Searches the first list and then the second, and changes only the first button whose
			// command WParam equals cmd; if nothing matches, nothing changes.
			var model = AvailableConstraints.FirstOrDefault(n => n.Command.WParam == cmd);
			if (model != null)
			{
				model.IsEnabled = isEnabled;
			}
		}

		public event EventHandler AvailableChanged;

		private CurrentConstraintsButtonModel GetCurrentByIndex(int index)
		{
			var current = CurrentConstraints;
			if (index >= 0 && index < current.Count)
			{
				return current[index];
			}
			return null;
		}

		#region ILayoutObject implementation

		public string LayoutObjectID { get; set; }
		public LayoutParameters CustomLayoutParameters { get; set; }
		public LayoutParameters DefaultLayoutParameters { get; set; }
		/// <summary>
		/// Each call creates a new ContextPanel control rather than returning a stored one.
		/// </summary>
		public FrameworkElement ProvideRoamingControl() => new ContextPanel.ContextPanel();
		public virtual void SerializeVisibility(string docType) { }
		public virtual void DeserializeVisibility(string docType) { }
		/// <summary>
		/// The setter here and those of IsCustomAvailability and ExtendedData discard the value, so
		/// these members report only false or a new empty array.
		/// </summary>
		public bool IsBackgroundTab { get => false; set { } }
		public bool IsAvailable { get; set; }
		public bool IsCustomAvailability { get => false; set { } }
		public bool IsSynchronous => false;
		public object[] ExtendedData { get => new object[] { }; set { } }
		#endregion
	}
}
