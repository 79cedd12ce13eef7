// ----------------------------------------------------------------------------
//	Определение основного окна системы
// ----------------------------------------------------------------------------

using System;
using System.Runtime;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using GuiElements;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using GuiElements.Localization.Provider;
using GuiElements.LayoutManager;
using GuiElements.UICustomization;
using GuiElements.UIControls;
using GuiElements.VarTree;

using GuiThemes;
using GuiUtils.Test;

using GuiSettings = GuiElements.GuiSettings;
using Property = GuiElements.Property;
using ToolBarTray = GuiElements.ToolBarTray;

namespace GuiMainWindow
{
	// Композиция - Класс, определяющий основное окно системы
	// -------------------------------------------------------------------------
	public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay
	{
		// Обработка обратных вызовов визуальных элементов интерфейса
		// ---------------------------------------------------------------------

		// Обработка события CommandCanExecute элементов ui
		internal void ChromeWindow_CommandCanExecute(object sender, System.Windows.RoutedEventArgs e)
		{
			// Refreshes the state of a UI element before it is shown or re-queried. Commands of
			// type ControlChange get their checked or enabled state from the current GuiSettings
			// and window state. All other commands are stamped with this window's layout manager
			// id and passed to CommandCanExecute subscribers. Marking the event handled stops it
			// from bubbling to outer elements.
			if (e != null)
			{
				e.Handled = true;
			}

			// The delegate is copied to a local so it cannot change between the null check and the
			// calls below. With no subscriber nothing is refreshed at all, not even the
			// ControlChange items.
			Action<IStateAware> commandCanExecute = CommandCanExecute;
			if (commandCanExecute != null)
			{
				// With routed args, the model is the DataContext of the element that raised the
				// event. With no args, the caller passes the model itself as sender, so sender
				// must implement IStateAware for anything to happen.
				IStateAware stateAwareObject = e != null ? (e.OriginalSource as FrameworkElement).DataContext as IStateAware : sender as IStateAware;
				if (stateAwareObject != null)
					{
						CommandParams cp = stateAwareObject.Command;

						// ControlChange items are resolved here and never reach subscribers.
						// SParam is matched by ordinal comparison against each known UI command
						// name. OParam holds the value the item stands for, and the item is
						// checked when that value equals the current setting.
						if (cp.MessageTargetType == MessageTargetEnum.ControlChange)
						{
							// For example, a highlight item whose OParam is one HighlightColorEnum
							// value is checked only while GuiSettings.Settings.Highlight holds
							// that same value. Sibling items with other values stay unchecked, so
							// the group behaves like radio buttons.
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_HIGHLIGHT) == 0)
								stateAwareObject.IsChecked = (GuiSettings.Settings.Highlight == (HighlightColorEnum)cp.OParam);
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_THEME) == 0)
								stateAwareObject.IsChecked = (GuiSettings.Settings.Theme == (ThemeEnum)cp.OParam);
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_ICON) == 0)
								stateAwareObject.IsChecked = (GuiSettings.Settings.IconType == (ToolBarTray.IconTypeEnum)cp.OParam);
							// The new-tabs item is a plain toggle: it is checked exactly when tabs
							// open at the bottom, and OParam is not read.
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_NEW_TABS) == 0)
								stateAwareObject.IsChecked = (GuiSettings.Settings.NewTabsDirection == NewTabsDirectionEnum.OnBottom);
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_SAVE_LATEST_COMMAND) == 0)
								stateAwareObject.IsChecked = GuiSettings.Settings.SaveLatestCommand;
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_LANGUAGE) == 0)
								stateAwareObject.IsChecked = GuiSettings.Settings.Language.Equals( (string) cp.OParam );
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_FONT_SIZE) == 0)
							{
								// For font size, OParam is a ScaleMode object rather than an enum,
								// and its EnumRepresentation is what gets compared with the stored
								// scale.
								ScaleMode s = cp.OParam as ScaleMode;
								stateAwareObject.IsChecked = (GuiSettings.Settings.Scale == s.EnumRepresentation);
							}
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_UI_CUSTOMIZATION) == 0)
							{
								// WParam picks which customization item this is. Undo and redo are
								// enabled from the undo stack, and ribbon fill is checked from the
								// ribbon state. Any other value leaves the item unchanged.
								switch ((UICustomizeEnum)(uint)cp.WParam)
								{
									case UICustomizeEnum.UNDO_STACK: stateAwareObject.IsEnabled = UndoStack.IsUndoEnabled; break;
									case UICustomizeEnum.REDO_STACK: stateAwareObject.IsEnabled = UndoStack.IsRedoEnabled; break;
									case UICustomizeEnum.RIBBON_FILL: stateAwareObject.IsChecked = UICustomization.IsRibbonBasementExpanded; break;
								}
							}
							if (string.CompareOrdinal(cp.SParam, UILayerCommands.CMUN_UI_CUSTOMIZE) == 0)
							{
								// The customize item is enabled only while the current data
								// context is in Normal mode.
								stateAwareObject.IsEnabled = WindowLayoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Normal;
							}
						}
						else
						{
							// Игнорировать команды, если окно недоступно
							if (!IsEnabled)
								return;
							// Команда или пустышка
							if (stateAwareObject.Command.WParam == 0)
								return;

							// The id stamped here is the one CommandHandler later compares, so a
							// command executed from this element runs only in this window.
							if (stateAwareObject.Command != null)
							{
							stateAwareObject.Command.WindowLayoutManagerId = WindowLayoutManager.Id;

                            }

							// Subscribers decide whether the non-ControlChange command is
							// available.
							commandCanExecute(stateAwareObject);

							// Child models get the same stamping and evaluation, so nested items
							// are refreshed together with their parent.
							foreach(IStateAware readOnlyTbCommandViewModel in stateAwareObject.GetChildStateAwareModels())
							{
								readOnlyTbCommandViewModel.Command.WindowLayoutManagerId = WindowLayoutManager.Id;
								commandCanExecute(readOnlyTbCommandViewModel);
							}
						}
					}
			}
		}

		// Обработка события CommandExecuted элементов ui
		public void ChromeWindow_CommandExecuted(object sender, System.Windows.RoutedEventArgs e)
		{
			// Finds the CommandParams for the element that fired and runs them. First it reads the
			// attached Property.CommandProperty of a DependencyObject source. If the source is not
			// a DependencyObject, the source itself may be the CommandParams. With no args, sender
			// is used. If nothing resolves, no command runs.
			CommandParams commandParams = null;

			// Определяем параметры команды по сформировавшему ее элементу интерфейса
			if (e != null)
			{
				e.Handled = true;

				DependencyObject originalSource = e.OriginalSource as DependencyObject;
				if (originalSource != null)
					commandParams = (CommandParams)originalSource.GetValue(Property.CommandProperty);
				else
					commandParams = e.OriginalSource as CommandParams;
			}
			else
			{
				commandParams = sender as CommandParams;
			}

			// Выполнение команды
			if (commandParams != null)
			{
				// All execution goes through ExecuteCommand, which dispatches on
				// MessageTargetType.
				ExecuteCommand(commandParams);
			}
		}

		// Выполнение команды, адресованной менеджеру окон этого окна
		private void CommandHandler(CommandParams commandParams)
		{
			// Runs only commands that carry this window's layout manager id. That id is stamped
			// when the command is evaluated or executed in this window. Commands stamped for
			// another window, or never stamped, are ignored here.
			if (commandParams == null)
				return;

			if (commandParams.WindowLayoutManagerId != _layoutManager.Id)
				return;

			ExecuteCommand(commandParams);
		}

		// Выполнение команды
		private void ExecuteCommand(CommandParams commandParams)
		{
			if (commandParams == null)
				return;

			// ControlChange commands change settings inside this window. Message and VarInput go
			// to CommandExecuted, Parameter goes to ParameterControlEvent, and PropertiesShow goes
			// to PropertyControlEvent. Any other target type is ignored.
			switch ((MessageTargetEnum)commandParams.MessageTargetType)
			{
				case MessageTargetEnum.ControlChange:
				{
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_MAXIMIZE_WORKAREA) == 0)
					{
						// OParam holds the Visibility value that is passed straight to the layout
						// manager.
						_layoutManager.ToggleWorkAreaMaximization((Visibility)commandParams.OParam);
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_HIGHLIGHT) == 0)
					{
						HighlightColorEnum newHighlight = (HighlightColorEnum)commandParams.OParam;
						// The setting and theme helper are touched only when the value actually
						// changes. _uiModeButton is unchecked in every case, even when the same
						// value is picked again.
						if (GuiSettings.Settings.Highlight != newHighlight)
						{
								GuiSettings.Settings.Highlight = newHighlight;
								ThemesHelper.SetHighlight(newHighlight);
						}

						_uiModeButton.IsChecked = false;
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_THEME) == 0)
					{
						ThemeEnum newTheme = (ThemeEnum)commandParams.OParam;
						// The theme change is handed to App.SetTheme; this method does not write
						// GuiSettings.Settings.Theme itself.
						if (GuiSettings.Settings.Theme != newTheme)
						{
							((App)System.Windows.Application.Current).SetTheme(newTheme, true);
						}

						_uiModeButton.IsChecked = false;
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_ICON) == 0)
					{
						ToolBarTray.IconTypeEnum iconType = (ToolBarTray.IconTypeEnum)commandParams.OParam;
						if (GuiSettings.Settings.IconType != iconType)
						{
							GuiSettings.Settings.IconType = iconType;
							// The layout manager is told the new icon type after the setting is
							// stored.
							LayoutManager.SetIconType(iconType, true);
						}

						_uiModeButton.IsChecked = false;
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_NEW_TABS) == 0)
					{
						// This is a two-way toggle that ignores OParam: OnTop becomes OnBottom,
						// and any other value becomes OnTop.
						if (GuiSettings.Settings.NewTabsDirection == NewTabsDirectionEnum.OnTop)
						{
							GuiSettings.Settings.NewTabsDirection = NewTabsDirectionEnum.OnBottom;
						}
						else
						{
							GuiSettings.Settings.NewTabsDirection = NewTabsDirectionEnum.OnTop;
						}

						// Here the uncheck is queued on the dispatcher at Input priority. It
						// therefore runs after this handler returns, not synchronously as in the
						// highlight, theme and icon branches.
						Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(
						delegate ()
						{
							_uiModeButton.IsChecked = false;
						}));

					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_SAVE_LATEST_COMMAND) == 0)
					{
						// Flips the flag. When it is switched off, the latest commands remembered
						// so far are cleared, so stale entries do not remain.
						GuiSettings.Settings.SaveLatestCommand = !GuiSettings.Settings.SaveLatestCommand;

						if (!GuiSettings.Settings.SaveLatestCommand)
						{
							GuiElements.ToolBarTray.Model.ToolBarSplitCommandModel.ResetLatestCommands();
						}

						Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(
						delegate ()
						{
							_uiModeButton.IsChecked = false;
						}));
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_SETTINGS) == 0)
					{
						// Opens the keyboard settings through its own command object.
						// _uiModeButton is left as it is in this branch.
						KeyboardSettingsCommand goSettings = new KeyboardSettingsCommand();
						goSettings.Execute();
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_LANGUAGE) == 0)
					{
						string newLanguage = (string) commandParams.OParam;
						// On a real change, the new language is stored and a localized notice is
						// pushed to the message feed of this window's layout manager. Picking the
						// current language again only unchecks the button.
						if ( ! GuiSettings.Settings.Language.Equals(newLanguage) )
						{
							GuiSettings.Settings.Language = newLanguage;
							MessageFeedModel.Model( _layoutManager.Id ).Push( Utils.LocText( Properties.Resources.Msg_LanguageChanged, "Braverio" ) );
						}

						_uiModeButton.IsChecked = false;
					}
					else
					if (string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_FONT_SIZE) == 0)
					{
						ScaleMode newScaleMode = commandParams.OParam as ScaleMode;
						// The scale transform is applied at once and then stored. A notice appears
						// only when the new scale differs from the scale recorded at startup. For
						// example, starting at A, switching to B posts a notice, while switching
						// back to A posts none.
						if (GuiSettings.Settings.Scale != newScaleMode.EnumRepresentation)
						{
							ScaleHelper.ScaleTransform(commandParams.OParam as ScaleMode);
							GuiSettings.Settings.Scale = newScaleMode.EnumRepresentation;
							if (GuiSettings.Settings.StartScale != newScaleMode.EnumRepresentation)
								MessageFeedModel.Model(_layoutManager.Id).Push(Utils.LocText(Properties.Resources.Msg_ScaleChanged, "Braverio"));
						}

						_uiModeButton.IsChecked = false;
					}
					else
					if (   string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_UI_CUSTOMIZATION) == 0
						|| string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_UI_CUSTOMIZE      ) == 0
						|| string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_SAVE_UI_CONFIGURATION) == 0
						|| string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_LOAD_UI_CONFIGURATION) == 0
						|| string.CompareOrdinal(commandParams.SParam, UILayerCommands.CMUN_RESET_UI_CONFIGURATION) == 0)
					{
						// The whole customization group is handed to UICustomization, together
						// with this window's layout manager.
						_uiModeButton.IsChecked = false;
						UICustomization.CommandExecuted(commandParams, WindowLayoutManager);
					}

					// ControlChange ends here; an SParam that matches no branch does nothing.
					return;
				}
				case MessageTargetEnum.Message:
				{
					// The command is remembered per data context, before it is passed on. This is
					// the store that ResetLatestCommands clears when saving latest commands is
					// turned off.
					GuiElements.ToolBarTray.Model.ToolBarSplitCommandModel.RememberLatestCommand(commandParams, WindowLayoutManager.CurrentDataContext);

					// Stamps the id, then, for shortcut calls other than APP_COMMAND, sets bit 16
					// of WParam. For example, WParam 5 becomes 65541, and a value that already has
					// the bit stays the same. The change is made on the passed object itself.
					commandParams.WindowLayoutManagerId = WindowLayoutManager.Id;

					// Добавляем в команду информацию если вызов по хоткею
					if ( commandParams.IsShortcut  &&  commandParams.Message != BraverioMessages.APP_COMMAND)
					    commandParams.WParam = 65536u | commandParams.WParam;

					CommandExecuted?.Invoke(commandParams);

					break;
				}
				case MessageTargetEnum.VarInput:
				{
					// Variable input goes to the same subscribers as Message but is neither
					// remembered nor stamped.
					CommandExecuted?.Invoke(commandParams);

					break;
				}
				case MessageTargetEnum.Parameter:
				{
					// Parameter commands go to ParameterControlEvent and are not stamped or
					// remembered.
					Action<CommandParams> paramControlEvent = ParameterControlEvent;
					paramControlEvent?.Invoke(commandParams);

					break;
				}
				case MessageTargetEnum.PropertiesShow:
				{
					// PropertiesShow commands go to PropertyControlEvent in the same way.
					Action<CommandParams> propControlEvent = PropertyControlEvent;
					propControlEvent?.Invoke(commandParams);

					break;
				}
			}
		}

		// Обработка события CommandCanExecute дерева моделей
		private void Tree_CommandCanExecute(object sender, System.Windows.RoutedEventArgs e)
		{
			// Refreshes the state of a model tree toolbar item. Unlike
			// ChromeWindow_CommandCanExecute, it checks IsEnabled before anything else. It takes
			// the model from TranspTreeToolBarCanExecEventArgs and stamps the id of the layout
			// manager of the window that hosts this control, not WindowLayoutManager directly.
			if (e != null)
			{
				e.Handled = true;
			}

			// Игнорировать команды, если окно недоступно
			if (!IsEnabled)
				return;

			Action<IStateAware> commandCanExecute = TreeCommandCanExecute;
			if (commandCanExecute != null)
			{
				IStateAware stateAwareObject = (e as TranspTreeToolBarCanExecEventArgs).Model;
				if (stateAwareObject != null)
				{
					// The hosting window is looked up and must implement IWindow for the stamping
					// to happen.
					IWindow w = Window.GetWindow(this) as IWindow;
					if (w != null)
					{
						// Команда нужна, но, может, ее и нет
						if (stateAwareObject.Command != null)
						stateAwareObject.Command.WindowLayoutManagerId = w.WindowLayoutManager.Id;

                    }

                    // Subscribers are called even when the window lookup or Command is null; in
                    // that case the id is simply left as it was.
                    commandCanExecute(stateAwareObject);
				}
			}
		}

		// Обработка события TreeNodePreSelected дерева моделей
		private void Tree_NodePreSelected(object sender, System.Windows.RoutedEventArgs e)
		{
			// Each tree handler follows the same relay pattern. It marks the routed event handled,
			// copies its event delegate to a local, and passes on either the typed args or a field
			// taken from them. With no subscriber the event is consumed and dropped.
			e.Handled = true;

		    // Pre-selection and selection feed two separate events with the same
		    // TreeSelectionEventArgs.
		    Action<TreeSelectionEventArgs> nodePSelectionChanged = TreeNodePreSelectionChanged;
		    nodePSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
		}
		
		// Обработка события TreeNodeSelected дерева моделей
		private void Tree_NodeSelected(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeSelectionEventArgs> nodeSelectionChanged = TreeNodeSelectionChanged;
		    nodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
		}
		
		// Обработка события TreeNodeDoubleClick дерева моделей
		private void Tree_NodeDoubleClick(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> nodeDoubleClick = TreeNodeDoubleClick;
		    // Only the node model is passed on, not the args; e must be a TreeEventArgs for the
		    // cast to succeed.
		    nodeDoubleClick?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeContextMenuInvoked дерева моделей
		private void Tree_NodeContextMenuInvoked(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> nodeContextMenuInvoked = TreeNodeContextMenuInvoked;
		    nodeContextMenuInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события NodeErrorDescrInvoked дерева моделей
		private void Tree_NodeErrorDescInvoked(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> errorDescriptionInvoked = TreeNodeErrorDescriptionInvoked;
		    errorDescriptionInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}

		// Обработка события Tree_NodeFinStep дерева моделей
		private void Tree_NodeFinStep(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> rollbackStep = TreeNodeRollbackStep;
		    // The FinStep, FinSet and FinGhost tree events feed the TreeNodeRollbackStep,
		    // TreeNodeRollbackSet and TreeNodeRollbackGhost actions respectively.
		    rollbackStep?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события Tree_NodeFinSet дерева моделей
		private void Tree_NodeFinSet(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> rollbackSet = TreeNodeRollbackSet;
		    rollbackSet?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события Tree_NodeFinGhost дерева моделей
		private void Tree_NodeFinGhost(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> rollbackGhost = TreeNodeRollbackGhost;
		    rollbackGhost?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}

		// Обработка события TreeNodeLoadTypeChanged дерева моделей
		private void Tree_NodeLoadTypeChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> loadTypeChanged = TreeNodeLoadTypeChanged;
		    // Load type, visibility, edit mode, embodiment and projection changes all pass just
		    // the node model to their own events.
		    loadTypeChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeVisibilityChanged дерева моделей
		private void Tree_NodeVisibilityChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> visibilityChanged = TreeNodeVisibilityChanged;
		    visibilityChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeEditModeChanged дерева моделей
		private void Tree_NodeEditModeChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> editModeChanged = TreeNodeEditModeChanged;
		    editModeChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeEmbodimentChanged дерева моделей
		private void Tree_NodeEmbodimentChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> embodiementChanged = TreeNodeEmbodimentChanged;
		    embodiementChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeProjectionChanged дерева моделей
		private void Tree_NodeProjectionChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> projectionChanged = TreeNodeProjectionChanged;
		    projectionChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события TreeNodeCalcChanged дерева моделей
		private void Tree_NodeCalcChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

			// Calc changes pass the node together with the uint State carried by
			// TreeStateEventArgs.
			Action<BaseTreeItem, uint> calcChanged = TreeNodeCalcChanged;
			if (calcChanged != null)
			{
				TreeStateEventArgs stateEventArgs = e as TreeStateEventArgs;
				calcChanged(stateEventArgs.NodeModelItem, stateEventArgs.State);
			}
		}

		// Обработка события TreeNodeActivityChanged дерева моделей
		private void Tree_NodeActivityChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<BaseTreeItem> activityChanged = TreeNodeActivityChanged;
		    // Activity changes follow the same node-only pattern.
		    activityChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
		}
		
		// Обработка события Tree_NodeDragStarted дерева моделей
		private void Tree_NodeDragStarted(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeDragEventArgs> nodeDragStarted = TreeNodeDragStarted;
		    // Drag start, drag over and drop pass the whole TreeDragEventArgs, so subscribers can
		    // see the full drag data.
		    nodeDragStarted?.Invoke(e as TreeDragEventArgs);
		}
		
		// Обработка события Tree_NodeDragOver дерева моделей
		private void Tree_NodeDragOver(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeDragEventArgs> nodeDragOver = TreeNodeDragOver;
		    nodeDragOver?.Invoke(e as TreeDragEventArgs);
		}
		
		// Обработка события Tree_NodeDropped дерева моделей
		private void Tree_NodeDropped(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeDragEventArgs> nodeDropped = TreeNodeDropped;
		    nodeDropped?.Invoke(e as TreeDragEventArgs);
		}

		// Обработка события NodeHeaderEditRequest дерева моделей
		private void Tree_NodeHeaderEditRequest(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeEventArgs> nodeHeaderEditRequest = TreeNodeHeaderEditRequest;
		    // Header edit request and header edited pass the whole TreeEventArgs rather than only
		    // the node.
		    nodeHeaderEditRequest?.Invoke(e as TreeEventArgs);
		}
		
		// Обработка события NodeHeaderEdited дерева моделей
		private void Tree_NodeHeaderEdited(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeEventArgs> nodeHeaderEdited = TreeNodeHeaderEdited;
		    nodeHeaderEdited?.Invoke(e as TreeEventArgs);
		}

		// Обработка события DeleteNode дерева моделей
		private void Tree_DeleteNode(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeEventArgs> deleteNode = TreeDeleteNode;
		    // Node deletion, expansion and collapse also pass the whole TreeEventArgs.
		    deleteNode?.Invoke(e as TreeEventArgs);
		}

		// Обработка события TreeNodeExpanded дерева моделей
		private void Tree_NodeExpanded(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeEventArgs> nodeExpanded = TreeNodeExpanded;
		    nodeExpanded?.Invoke(e as TreeEventArgs);
		}
		
		// Обработка события TreeNodeCollapsed дерева моделей
		private void Tree_NodeCollapsed(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeEventArgs> nodeCollapsed = TreeNodeCollapsed;
		    nodeCollapsed?.Invoke(e as TreeEventArgs);
		}

		// Обработка события StateCommand дерева моделей
		private void Tree_NodeStateCommand(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeStateEventArgs> nodeStateCommand = TreeNodeStateCommand;
		    // The state command passes the whole TreeStateEventArgs, whereas calc change unpacks
		    // it into two values.
		    nodeStateCommand?.Invoke(e as TreeStateEventArgs);
		}
		
		// Обработка события CompositionChanged дерева моделей
		private void Tree_CompositionChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<FeatureTreeModel> compositionChanged = TreeCompositionChanged;
		    // Only the FeatureTreeModel taken from the composition args is passed on.
		    compositionChanged?.Invoke((e as TreeCompositionArgs).TreeModel);
		}

		// Обработка события ToolBarCommand дерева моделей
		private void Tree_ToolBarCommand(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<TreeToolBarEventArgs> treeToolBarCommand = TreeToolBarCommand;
		    // Tree toolbar commands go to their own event; they do not go through ExecuteCommand.
		    treeToolBarCommand?.Invoke(e as TreeToolBarEventArgs);
		}

		// Обработка события ContextMenuInvoked дерева переменных
		private void VarTree_ContextMenuInvoked(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    // The variable tree handlers use the same relay pattern as the model tree handlers.
		    // Context menu calls pass only the item model.
		    Action<VarTreeItemModel> contextMenuInvoked = VarTreeContextMenuInvoked;
		    contextMenuInvoked?.Invoke((e as VarTreeEventArgs).NodeModelItem);
		}

		// Обработка события SelectionChanged дерева переменных
		private void VarTree_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<VarTreeItemModel, VarHeaderEnum> selectionChanged = VarTreeSelectionChanged;
		    if (selectionChanged != null)
		    {
			    // Selection passes the item and the column, both taken from
			    // VarTreeColumnEventArgs.
			    VarTreeColumnEventArgs vtEventArgs = e as VarTreeColumnEventArgs;
			    selectionChanged(vtEventArgs.NodeModelItem, vtEventArgs.Column);
		    }
		}
		
		// Обработка события EditCommitted дерева переменных
		private void VarTree_EditCommitted(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<VarTreeItemModel, VarHeaderEnum, bool, VarTreeItemModel, VarHeaderEnum> editCommitted = VarTreeEditCommitted;
		    if (editCommitted != null)
		    {
			    VarTreeCommitEventArgs commitArgs = e as VarTreeCommitEventArgs;
			    // A commit passes five values: the edited item and column, whether the variable
			    // tree was closed, and the target item and column.
			    editCommitted(commitArgs.NodeModelItem, commitArgs.Column, commitArgs.IsVarTreeClosed, commitArgs.TargetNode, commitArgs.TargetColumn);
		    }
		}
		
		// Обработка события EditRejected дерева переменных
		private void VarTree_EditRejected(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<VarTreeItemModel, VarHeaderEnum> editRejected = VarTreeEditRejected;
		    if (editRejected != null)
		    {
			    VarTreeColumnEventArgs rejectArgs = e as VarTreeColumnEventArgs;
			    // A rejected edit passes the item and column, just like selection does.
			    editRejected(rejectArgs.NodeModelItem, rejectArgs.Column);
		    }
		}
		
		// Обработка события ItemDeleted дерева переменных
		private void VarTree_ItemDeleted(object sender, System.Windows.RoutedEventArgs e)
		{
			e.Handled = true;

		    Action<VarTreeItemModel> itemDeleted = VarTreeItemDeleted;
		    // Deletion passes only the deleted item model.
		    itemDeleted?.Invoke((e as VarTreeEventArgs).NodeModelItem);
		}
	}
}
