/*
 * Builds the content of a dialog where the user picks toolbar commands to add to a segment, and
 * returns the chosen commands through GetData. When the control loads, it builds a tray model from
 * the stored ID and keeps the split commands that pass a filter and are not already active in the
 * segment. These fill the source list, and the command and each of its distinct submenu items get
 * a search token. Selecting in one list clears the other. The swap button or a double-click moves
 * the selected items between the two collections and carries their search tokens along, so each
 * search box only finds commands in its own list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Dialogs;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.ToolBarTray.Model;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.ToolBarTray
{
	internal partial class AddCommandsDlgContent : UserControl, IBaseDialogControl
	{
		/// <summary>
		/// Only stores the inputs and creates both search sources; the two command collections are
		/// built later, in the Loaded handler.
		/// </summary>
		public AddCommandsDlgContent(string toolBarTrayModelID, ToolBarSegmentModel segmentModel)
		{
			InitializeComponent();

			_toolBarTrayModelID = toolBarTrayModelID;
			_segmentModel = segmentModel;
            _targetSearchSource = new CommandSearchSource();
            _sourceSearchSource = new CommandSearchSource();
        }

		protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            this.Loaded += AddCommandsDlgContent_Loaded;
        }

		private void AddCommandsDlgContent_Loaded(object sender, RoutedEventArgs e)
		{
			// A fresh tray model is built from the ID; the supplied segment is used only to
			// exclude commands it already shows as active.
			ToolBarTrayModel model = GuiResources.ResourcesManager.CreateToolBarTrayModel(_toolBarTrayModelID, null);

			List<ToolBarSplitCommandModel> selectedCommands = new List<ToolBarSplitCommandModel>();

			foreach (ToolBarSetModel set in model.Items)
			{
				foreach (ToolBarSegmentModel segment in set.Items)
				{
					foreach (ToolBarSplitCommandModel toolBarSplitModel in segment.Items.OfType<ToolBarSplitCommandModel>())
					{
						// Each split command is kept only if no earlier kept command contains it,
						// its SParam is non-empty and matches one fixed value ignoring case, and
						// the segment's active split commands do not contain it. So a command
						// found in two segments of the tray is listed once, from the first segment
						// visited.
						if (!selectedCommands.Any(n => n.ContainsCommand(toolBarSplitModel.Command)) &&
							!String.IsNullOrEmpty(toolBarSplitModel.Command.SParam) &&
							toolBarSplitModel.Command.SParam.Equals("Braverio", StringComparison.OrdinalIgnoreCase) &&
							!_segmentModel.ActiveItems.OfType<ToolBarSplitCommandModel>().Any(n => n.ContainsCommand(toolBarSplitModel.Command)))
						{
							selectedCommands.Add(toolBarSplitModel);
							_sourceSearchSource.Add(new CommandSearchToken
							{
								Header = toolBarSplitModel.Header,
								IconSymbol = toolBarSplitModel.IconSymbol,
								Command = toolBarSplitModel.Command,
								IntrinsicModel = _sourceList
							});

							// Submenu items get their own tokens so search can find them, but the
							// item sharing the split command's WParam is skipped because the token
							// added above already covers it.
							foreach (MenuItem item in toolBarSplitModel.Items)
							{
								if (item.Command.WParam != toolBarSplitModel.Command.WParam)
								{
									_sourceSearchSource.Add(new CommandSearchToken
									{
										Header = item.Header,
										IconSymbol = item.IconSymbol,
										Command = item.Command,
										IntrinsicModel = _sourceList
									});
								}
							}
						}
					}
				}
			}

			// Tokens are ordered by Header through CommandSearchToken.CompareTo.
			_sourceSearchSource.Sort();

			_targetCommands = new ObservableCollection<ToolBarItemModel>();
			// The source list starts sorted by Header and the target list starts empty.
			_sourceCommands = new ObservableCollection<ToolBarItemModel>(selectedCommands.OrderBy(n => n.Header).ToArray());

			// The bindings are one-way to the collection instances, so replacing a collection
			// later needs a new binding, as SwapButton_Click does.
			System.Windows.Data.Binding binding = new System.Windows.Data.Binding()
			{
				Source = _sourceCommands,
				Mode = System.Windows.Data.BindingMode.OneWay
			};
			_sourceList.SetBinding(ListBox.ItemsSourceProperty, binding);

			binding = new System.Windows.Data.Binding()
			{
    			Source = _targetCommands,
    			Mode = System.Windows.Data.BindingMode.OneWay
			};
			_targetList.SetBinding(ListBox.ItemsSourceProperty, binding);

			binding = new System.Windows.Data.Binding()
			{
				Source = _sourceSearchSource,
				Mode = System.Windows.Data.BindingMode.OneWay
			};
			// Each search box takes its search source through its DataContext.
			_sourceSearch.SetBinding(DataContextProperty, binding);

			binding = new System.Windows.Data.Binding()
			{
				Source = _targetSearchSource,
				Mode = System.Windows.Data.BindingMode.OneWay
			};
			_targetSearch.SetBinding(DataContextProperty, binding);
		}

		/// <summary>
		/// Escape cancels the whole dialog only when the search popup is closed.
		/// </summary>
		private void SourceSearch_EscapePressed()
		{
			if (!_sourceSearch.IsPopupOpen())
			{
				this.RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent,
																 DialogCommandEnum.Cancel));
			}
		}

		/// <summary>
		/// Down arrow in the search box moves keyboard focus into the list, selecting the first
		/// item if nothing is selected. UpdateLayout after ScrollIntoView makes the list generate
		/// the item's container, so ContainerFromItem can return a ListBoxItem to focus; if it
		/// still returns null, focus stays put.
		/// </summary>
		private void SourceSearch_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down && !_sourceSearch.IsPopupOpen() && _sourceList.Items.Count > 0)
			{
				e.Handled = true;
				if (_sourceList.SelectedItem == null)
				{
					_sourceList.SelectedIndex = 0;
				}
				_sourceList.ScrollIntoView(_sourceList.SelectedItem);
				_sourceList.UpdateLayout();
				ListBoxItem item = _sourceList.ItemContainerGenerator.ContainerFromItem(_sourceList.SelectedItem) as ListBoxItem;
				if (item != null)
				{
					item.Focus();
				}
			}
		}

		private void TargetSearch_EscapePressed()
		{
			if (!_targetSearch.IsPopupOpen())
			{
				this.RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent,
																 DialogCommandEnum.Cancel));
			}
		}

		/// <summary>
		/// Same as SourceSearch_PreviewKeyDown, for the target list.
		/// </summary>
		private void TargetSearch_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Down && !_targetSearch.IsPopupOpen() && _targetList.Items.Count > 0)
			{
				e.Handled = true;
				if (_targetList.SelectedItem == null)
				{
					_targetList.SelectedIndex = 0;
				}
				_targetList.ScrollIntoView(_targetList.SelectedItem);
				_targetList.UpdateLayout();
				ListBoxItem item = _targetList.ItemContainerGenerator.ContainerFromItem(_targetList.SelectedItem) as ListBoxItem;
				if (item != null)
				{
					item.Focus();
				}
			}
		}

		/// <summary>
		/// Selection is kept to one list at a time. Clearing the other list's selection raises its
		/// SelectionChanged, and the flag stops that handler from clearing this list in turn.
		/// </summary>
		private void SourceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_ignoreSelectionChanged)
			{
				_ignoreSelectionChanged = true;

				if (_targetList.SelectedItems.Count > 0)
				{
					_targetList.SelectedItem = null;
				}
				UpdateSwapButton();

				_ignoreSelectionChanged = false;
			}
		}

		private void TargetList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_ignoreSelectionChanged)
			{
				_ignoreSelectionChanged = true;

				if (_sourceList.SelectedItems.Count > 0)
				{
					_sourceList.SelectedItem = null;
				}
				UpdateSwapButton();

				_ignoreSelectionChanged = false;
			}
		}

		/// <summary>
		/// The swap button shows a different glyph depending on whether the selection is in the
		/// source or the target list, and it is hidden when neither list has a selection.
		/// </summary>
		private void UpdateSwapButton()
		{
			if (_sourceList.SelectedItems.Count > 0)
			{
				_swapButton.Content = Char.ConvertFromUtf32(0xf80b);
				_swapButton.Visibility = Visibility.Visible;
			}
			else if (_targetList.SelectedItems.Count > 0)
			{
				_swapButton.Content = Char.ConvertFromUtf32(0xf80c);
				_swapButton.Visibility = Visibility.Visible;
			}
			else
			{
				_swapButton.Visibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// A double-click moves the selection through the same path as the swap button; the null
		/// arguments are never read there.
		/// </summary>
		private void TargetList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (_targetList.SelectedIndex >= 0)
			{
				SwapButton_Click(null, null);
			}
		}

		private void SourceList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (_sourceList.SelectedIndex >= 0)
			{
				SwapButton_Click(null, null);
			}
		}

		/// <summary>
		/// Moves the search tokens for an item from one search source to another. The first token
		/// whose WParam matches is removed and re-added, and IntrinsicModel is pointed at the
		/// destination list so PerformAction searches there; if no token matches, a new one is
		/// created. Split commands repeat this for each submenu item whose WParam differs from the
		/// command's own.
		/// </summary>
		private void MoveSearchToken(ToolBarItemModel item, 
		                             CommandSearchSource from,
		                             CommandSearchSource to,
		                             CommandsListBox listBox)
		{
			CommandSearchToken token = from.Items.Where(n => ((CommandSearchToken)n).Command.WParam == item.Command.WParam).FirstOrDefault() as CommandSearchToken;
			if (token != null)
			{
				token.IntrinsicModel = listBox;
				to.Add(token);
				from.Remove(token);
			}
			else
			{
				to.Add(new CommandSearchToken{
								Header = item.Header,
								IconSymbol = item.IconSymbol,
								Command = item.Command,
								IntrinsicModel = listBox
				});
			}

			ToolBarSplitCommandModel splitCommand = item as ToolBarSplitCommandModel;
			if (splitCommand != null)
			{
				foreach (MenuItem subItem in splitCommand.Items)
				{
					if (subItem.Command.WParam != splitCommand.Command.WParam)
					{
						token = from.Items.Where(n => ((CommandSearchToken)n).Command.WParam == subItem.Command.WParam).FirstOrDefault() as CommandSearchToken;
						if (token != null)
						{
							token.IntrinsicModel = listBox;
							to.Add(token);
							from.Remove(token);
						}
						else
						{
							to.Add(new CommandSearchToken
							{
								Header = subItem.Header,
								IconSymbol = subItem.IconSymbol,
								Command = subItem.Command,
								IntrinsicModel = _targetList
							});
						}
					}
				}
			}
		}

		/// <summary>
		/// Moving to the target walks the source list from last to first, so RemoveAt(i) never
		/// shifts an index still to be visited. Every item is inserted at the target's original
		/// count, so the original order is kept. Example: if the target holds 2 items and A (index
		/// 1) and C (index 3) are selected, C goes to index 2 and A is then inserted at 2, giving
		/// A, C.
		/// </summary>
		private void SwapButton_Click(object sender, RoutedEventArgs e)
		{
			if (_sourceList.SelectedIndex >= 0)
			{
				int index = _targetCommands.Count;
				ToolBarItemModel item = null;
				for (int i = _sourceList.Items.Count - 1; i >= 0; --i)
				{
					if (_sourceList.SelectedItems.Contains(_sourceList.Items[i]))
					{
						item = _sourceList.Items[i] as ToolBarItemModel;
						if (_targetCommands.Count == index)
						{
							_targetCommands.Add(item);
						}
						else
						{
							_targetCommands.Insert(index, item);
						}
						_sourceCommands.RemoveAt(i);
						MoveSearchToken(item, _sourceSearchSource, _targetSearchSource, _targetList);
					}
				}

				_swapButton.Visibility = Visibility.Collapsed;
			}
			else if (_targetList.SelectedIndex >= 0)
			{
				// Moving back collects the items into a copy of the source, re-sorts it by Header
				// and binds a new collection, because the list's one-way binding still points at
				// the old instance.
				List<ToolBarItemModel> collection = new List<ToolBarItemModel>(_sourceCommands);
				ToolBarItemModel item = null;
				for (int i = _targetList.Items.Count - 1; i >= 0; --i)
				{
					if (_targetList.SelectedItems.Contains(_targetList.Items[i]))
					{
						item = _targetList.Items[i] as ToolBarItemModel;
						collection.Add(item);
						_targetCommands.RemoveAt(i);
						MoveSearchToken(item, _targetSearchSource, _sourceSearchSource, _sourceList);
					}
				}

				_sourceCommands = new ObservableCollection<ToolBarItemModel>(collection.OrderBy(n => n.Header).ToArray());

				System.Windows.Data.Binding binding = new System.Windows.Data.Binding()
				{
					Source = _sourceCommands,
					Mode = System.Windows.Data.BindingMode.OneWay
				};
				_sourceList.SetBinding(ListBox.ItemsSourceProperty, binding);

				_swapButton.Visibility = Visibility.Collapsed;
			}

			// Moved tokens were appended at the end, so both search sources are re-sorted to keep
			// them in Header order.
			_sourceSearchSource.Sort();
			_targetSearchSource.Sort();
		}

		#region IBaseDialogControl

		public bool PositiveButtonClick()
		{
			return true;
		}

		public bool NegativeButtonClick()
		{
			return false;
		}

		public bool CancelButtonClick()
		{
			return true;
		}

		public bool AdditionalButtonClick()
		{
			return false;
		}

		public void HelpButtonClick()
		{

		}

		public object GetData()
		{
			// Returns a new list of the target commands in their displayed order.
			return _targetCommands.ToList();
		}

		public UIElement GetElementToFocus()
		{
			// The source search box gets the initial focus.
			return _sourceSearch;
		}

		#endregion IBaseDialogControl

		#region IWndProcProcessor

		public void OnParentNotify(IntPtr wParam, IntPtr lParam)
		{

		}

		#endregion IWndProcProcessor

		/// <summary>
		/// Search token for one command. Tokens sort by Header using string.CompareTo, and a null
		/// token sorts before any other.
		/// </summary>
		public class CommandSearchToken : SearchToken, IComparable<CommandSearchToken>
		{
			#region SearchToken

			public override string Selection
			{
				get
				{
					return _selection;
				}
				set
				{
					_selection = value;
				}
			}

			#endregion SearchToken

			#region IComparator

			public int CompareTo(CommandSearchToken other)
			{
				if (other == null)
				{
					return 1;
				}

				return this.Header.CompareTo(other.Header);
			}

			#endregion IComparator

			#region Action

			/// <summary>
			/// Finds the first item in the owning list box's collection whose command WParam
			/// matches this token, or a split command with a submenu item that matches. That item
			/// is selected, scrolled into view and focused. Nothing happens if IntrinsicModel is
			/// not a CommandsListBox or its ItemsSource is not an ObservableCollection.
			/// </summary>
			public override void PerformAction()
			{
				CommandsListBox listBox = this.IntrinsicModel as CommandsListBox;
				if (listBox != null)
				{
					ObservableCollection<ToolBarItemModel> collection = listBox.ItemsSource as ObservableCollection<ToolBarItemModel>;
					if (collection != null)
					{
						ToolBarItemModel model = null;
						foreach (ToolBarItemModel item in collection)
						{
							if (((ToolBarItemModel)item).Command.WParam == this.Command.WParam)
							{
								model = item;
							}
							else
							{
								ToolBarSplitCommandModel splitModel = item as ToolBarSplitCommandModel;
								if (splitModel != null)
								{
									if (((ToolBarSplitCommandModel)splitModel).Items.Where(n => n.Command.WParam == this.Command.WParam).FirstOrDefault() != null)
									{
										model = item;
									}
								}
							}
							if (model != null)
							{
								break;
							}
						}
						if (model != null)
						{
							listBox.SelectedItem = model;
							listBox.ScrollIntoView(model);
							listBox.Focus();
						}
					}
				}
			}

			#endregion Action
		}

		/// <summary>
		/// Holds the tokens for one search box. The same list is exposed as the SearchToken
		/// sequence and as a typed list, Remove ignores tokens it does not hold, and Sort relies on
		/// CommandSearchToken's comparison.
		/// </summary>
		public class CommandSearchSource : ISearchEngine
		{
			#region Constructor

			public CommandSearchSource()
			{
				_searchTokens = new List<CommandSearchToken>();
			}

			#endregion Constructor

			#region ISearchEngine

			public IEnumerable<SearchToken> Items
			{
				get
				{
					return _searchTokens;
				}
			}

			public void Add(CommandSearchToken locatableNode)
			{
				_searchTokens.Add(locatableNode);
			}

			public void Remove(CommandSearchToken locatableNode)
			{
				if (_searchTokens.Contains(locatableNode))
				{
					_searchTokens.Remove(locatableNode);
				}
			}

			public void Clear()
			{
				_searchTokens.Clear();
			}

			public void Sort()
			{
				_searchTokens.Sort();
			}

			public List<CommandSearchToken> SearchTokens
			{
				get
				{
					return _searchTokens;
				}
			}

			#endregion ISearchEngine

			#region Variables

			private List<CommandSearchToken> _searchTokens;

			#endregion Variables
		}

		/// <summary>
		/// Guard against the two SelectionChanged handlers re-entering each other.
		/// </summary>
		private bool _ignoreSelectionChanged;
		private CommandSearchSource _sourceSearchSource;
		private CommandSearchSource _targetSearchSource;

		private readonly string _toolBarTrayModelID;
		private readonly ToolBarSegmentModel _segmentModel;

		/// <summary>
		/// _sourceCommands is replaced on every move back to the source, while _targetCommands is
		/// only changed in place.
		/// </summary>
		private ObservableCollection<ToolBarItemModel> _sourceCommands;
		private ObservableCollection<ToolBarItemModel> _targetCommands;
	}
}
