/*
 * Connects the window's command routing and its child event sources to the code above it. The Wnd_
 * handlers pass child events on unchanged. СanExecute and СommandExecuted receive routed commands
 * whose parameter is IStateAware and hand their CommandParams to the window's command handlers,
 * logging any exception. WalkToToolButton finds the ribbon button bound to a given command and
 * highlights it, or posts a not-found message to the feed.
 */
using System;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.TestModels;
using GuiUtils.Test;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.ToolBarTray;
using GuiElements.LayoutManager;
using GuiElements.Panels;
using GuiElements.TreeBasements;
using GuiElements.Utils;
using GuiElements.ApplicationModels;
using GuiElements.ContextPanel;
using GuiElements.DocumentTree;
using GuiMainWindow;
using GuiElements.UIControls;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.ToolBarTray.Model;

namespace GuiMainWindow
{
    public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay
    {
        /// <summary>
        /// Each Wnd_ handler passes its arguments unchanged to the event of the same name without
        /// the prefix. The null-conditional Invoke means nothing happens when no one has
        /// subscribed.
        /// </summary>
        private void Wnd_PropTreePropertiesManagementButtonClick(PropertiesTreeMainEventArgs e) => PropTreePropertiesManagementButtonClick?.Invoke(e);

        private void Wnd_PropTreeEmbodymentsModeChanged(PropertiesTreeMainEventArgs e) => PropTreeEmbodymentsModeChanged?.Invoke(e);

        private void Wnd_PropTreeEmbodymentsTextChanged(PropertiesTreeMainEventArgs e) => PropTreeEmbodymentsTextChanged?.Invoke(e);

        private void Wnd_PropTreeEmbodymentsItemStateChanged(PropertiesTreeEmbodymentsStateEventArgs e) => PropTreeEmbodymentsItemStateChanged?.Invoke(e);

        private void Wnd_PropTreeNodeCommand(PropertyNodeCommandEventArgs e) => PropTreeNodeCommand?.Invoke(e);

        private void Wnd_PropTreeHeaderCommand(PropertiesTreeHeaderCommandEventArgs e) => PropTreeHeaderCommand?.Invoke(e);

        private void Wnd_PropTreeHeaderContextMenuRequest(PropertiesHeaderEventArgs e) => PropTreeHeaderContextMenuRequest?.Invoke(e);

        private void Wnd_PropTreeBasementVisibilityChanged(PropertiesTreeModeChangedEventArgs e) => PropTreeBasementVisibilityChanged?.Invoke(e);

        private void Wnd_PropTreeBasementCommandExecuted(PropertiesTreeBasementEventArgs e) => PropTreeBasementCommandExecuted?.Invoke(e);

        private void Wnd_PropTreeBasementNewValue(PropertiesTreeEventArgs e) => PropTreeBasementNewValue?.Invoke(e);

        private void Wnd_PropTreeBasementSelectedIndexChanged(PropertiesTreeEventArgs e) => PropTreeBasementSelectedIndexChanged?.Invoke(e);

        private void Wnd_PropTreeBasementCommand(PropertiesTreeCommandEventArgs e) => PropTreeBasementCommand?.Invoke(e);

        private void Wnd_PropTreeBasementContextMenuRequest(PropertiesTreeBasementEventArgs e) => PropTreeBasementContextMenuRequest?.Invoke(e);

        private void Wnd_ComplexBasementTabChanged(ComplexBasementTabChangedEventArgs e) => ComplexBasementTabChanged?.Invoke(e);

        private void Wnd_ActiveSetChanged(string oldSet, string newSet) => ActiveSetChanged?.Invoke(oldSet, newSet);

        private void Wnd_ContextPanelButtonListSelectionChanged(ContextPanelButtonListEventArgs e) => ContextPanelButtonListSelectionChanged?.Invoke(e);

        private void Wnd_ContextPanelButtonListHighlightChanged(ContextPanelButtonListEventArgs e) => ContextPanelButtonListHighlightChanged?.Invoke(e);

        /// <summary>
        /// Enables every routed command routed through here: e.CanExecute is set to true whatever
        /// the parameter is. It stays at its default only if an exception is thrown, and that
        /// exception is logged rather than rethrown.
        /// </summary>
        private void СanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {

                // A parameter that is not IStateAware, or has a null Command, skips the state
                // query and is still reported as executable.
                if (e.Parameter is IStateAware parameterObjectAsStateAware)
                {
                    var commandParameters = parameterObjectAsStateAware.Command;

                    // Only commands addressed to a target other than Unk or Doc are passed to
                    // ChromeWindow_CommandCanExecute. Its outcome is not read here and has no
                    // effect on e.CanExecute.
                    if (commandParameters != null && commandParameters.MessageTargetType != MessageTargetEnum.Unk &&
                    commandParameters.MessageTargetType != MessageTargetEnum.Doc)
                    {
                        ChromeWindow_CommandCanExecute(parameterObjectAsStateAware, null);
                    }
                }
                e.CanExecute = true;
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(TraceEventType.Error, string.Format("Привязка команд: ошибка запроса состояния команды." +
                    "Исключение: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Forwards only IStateAware parameters, passing their CommandParams. Handled is set only
        /// after the forward returns normally. Other parameters, and forwards that throw, leave the
        /// routed command unhandled so it can go on routing.
        /// </summary>
        private void СommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                if (e.Parameter is IStateAware parameterObjectAsStateAware)
                {
                    ChromeWindow_CommandExecuted(parameterObjectAsStateAware.Command, null);
                    e.Handled = true;
                }
            }
            catch (Exception exception)
            {
                Logger.Instance.Log(TraceEventType.Error, string.Format("Привязка команд: ошибка исполнения команды." +
                    "Исключение: {0}", exception.Message));
            }
        }

        /// <summary>
        /// Answers the host's request (window message 0x0052) to show where a command sits: the
        /// first button of the visible ribbon bound to the command (application id and command
        /// number) is brought into view and marked with the Abc adorner. A command with no button
        /// there is reported in the message feed.
        /// </summary>
        private void WalkToToolButton(string command, uint id)
        {
            var ribbon = _contextPresenter.LayoutPresenter.Ribbon;
            if (ribbon.IsVisible)
            {
                foreach (var button in ribbon.GetChildren<ToolButton>())
                {
                    // A CommandParams set directly on the button through CommandProperty takes
                    // precedence. The Command of an IStateAware DataContext is used only when the
                    // property is null.
                    var cp = (CommandParams)button.GetValue(GuiElements.Property.CommandProperty) ?? (button.DataContext as IStateAware)?.Command;
                    // Matches require both an equal WParam and an exact, case-sensitive ordinal
                    // match of SParam. The loop stops at the first such button in the order
                    // GetChildren yields them.
                    if (cp != null && cp.WParam == id && string.CompareOrdinal(cp.SParam, command) == 0)
                    {
                        button.BringIntoView();
                        AdornerAbc.ChooseAbcAdorner(button);
                        return;
                    }
                }
            }

            ShowCommandNotFoundMessage();
        }

        private void ShowCommandNotFoundMessage()
        {
            // The text comes from the Abc_CommandNotFound resource and is posted to the feed model
            // keyed by the current layout manager's Id.
            var message = GuiElements.Localization.Provider.Utils.LocText(Properties.Resources.Abc_CommandNotFound, "Braverio");
            MessageFeedModel.Model(WindowLayoutManager.Id).Push(message);
        }
    }
}
