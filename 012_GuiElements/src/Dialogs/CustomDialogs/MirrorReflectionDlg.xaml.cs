/*
 * A WPF user control that builds its toolbars and its tree's context menu in code, and turns every
 * user action into a call on a delegate the host supplies through a dependency property. Toolbar
 * buttons and menu items each carry a number from the nested command enum. The routed command
 * events bring that number back, cast it to the enum and hand it to the host's executed or
 * can-execute callback. Tree items raise routed events that bubble up to this control, which
 * forwards them with the item's model, while the filter, insert-way and result properties push
 * their state back onto the radio buttons. Controls are built and handlers attached in Loaded and
 * detached in Unloaded, so values set before loading are read from the current properties when
 * Loaded runs.
 */
using GuiElements.ApplicationCommands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarElements;
using GuiElements.UIControls;
using GuiElements.Trees;
using GuiElements.Dialogs.BaseDialogControls;
using GuiUtils;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GuiElements.ApplicationModels;
using MenuItem = GuiElements.Common.Models.MenuItem;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    public partial class MirrorReflectionDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Each member's numeric value travels as the WParam of a WmCommandParams and is cast back
        /// on the way in, so values run from 0 (FilterAll) to 14 (HidePhantom) in declaration
        /// order. Inserting or reordering members changes the numbers the host receives; for
        /// example, Settings is 12 only because twelve members come before it.
        /// </summary>
        public enum MirrorReflectionDlgCommand : uint
        {
            /// <summary>
            /// The first three members back the three filter radio buttons, which OnPropertyChanged
            /// keeps in step with ComponentFilter once the control is loaded.
            /// </summary>
            FilterAll = 0,
            FilterAllExceptLib,
            FilterLib,

            /// <summary>
            /// Both the insert-way toolbar radio buttons and the first two context-menu items send
            /// these, so either route reaches the host with the same value.
            /// </summary>
            InsertWayMirror,
            InsertWaySymmetric,

            /// <summary>
            /// The result toolbar buttons and the result submenu of the tree context menu share
            /// these three commands.
            /// </summary>
            ResultMirrorExecution,
            ResultMirrorComponentInFile,
            ResultReflectComponentInMirrorView,

            /// <summary>
            /// Position commands are push buttons rather than radio buttons; Previous sits alone on
            /// the first position toolbar and the other three go on the second.
            /// </summary>
            PositionPrevious,
            PositionNext,
            PositionSetPlaneOrPoint,
            PositionSetBaseComponent,

            /// <summary>
            /// Only the settings toolbar button sends this; the context menu has no item for it.
            /// </summary>
            Settings,

            /// <summary>
            /// Only the context menu sends these two, through radio items that both start
            /// unchecked.
            /// </summary>
            ShowPhantom,
            HidePhantom
        }

        /// <summary>
        /// Called with the decoded command whenever a toolbar button or context-menu item fires;
        /// while it is null, commands from the UI are received but dropped.
        /// </summary>
        public MirrorReflectionWindowModel.CommandExecutedDelegate CommandExecutedProvider
        {
            get { return (MirrorReflectionWindowModel.CommandExecutedDelegate)GetValue(CommandExecutedProviderProperty); }
            set { SetValue(CommandExecutedProviderProperty, value); }
        }
        /// <summary>
        /// Storing the callbacks as dependency properties lets the host assign them like any other
        /// property, including by binding. None has a default, so each stays null until assigned,
        /// and every call site checks for null first.
        /// </summary>
        public static readonly DependencyProperty CommandExecutedProviderProperty =
            DependencyProperty.Register("CommandExecutedProvider", typeof(MirrorReflectionWindowModel.CommandExecutedDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// Receives each command together with the IStateAware object that carries it, so the host
        /// gets the object itself and not just the command number.
        /// </summary>
        public MirrorReflectionWindowModel.CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get { return (MirrorReflectionWindowModel.CommandCanExecuteDelegate)GetValue(CommandCanExecuteProviderProperty); }
            set { SetValue(CommandCanExecuteProviderProperty, value); }
        }
        public static readonly DependencyProperty CommandCanExecuteProviderProperty =
            DependencyProperty.Register("CommandCanExecuteProvider", typeof(MirrorReflectionWindowModel.CommandCanExecuteDelegate), typeof(MirrorReflectionDlg));


        /// <summary>
        /// Invoked from OnPropertyChanged whenever Position changes, whether through this setter or
        /// any other way the value is set, and even before the control is loaded.
        /// </summary>
        public MirrorReflectionWindowModel.PositionChangedDelegate PositionChangedProvider
        {
            get { return (MirrorReflectionWindowModel.PositionChangedDelegate)GetValue(PositionChangedProviderProperty); }
            set { SetValue(PositionChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty PositionChangedProviderProperty =
            DependencyProperty.Register("PositionChangedProvider", typeof(MirrorReflectionWindowModel.PositionChangedDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// Receives the tree's new selection after SelectedTreeItem has already been updated to it.
        /// </summary>
        public MirrorReflectionWindowModel.TreeSelectionChangedDelegate TreeSelectionChangedProvider
        {
            get { return (MirrorReflectionWindowModel.TreeSelectionChangedDelegate)GetValue(TreeSelectionChangedProviderProperty); }
            set { SetValue(TreeSelectionChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeSelectionChangedProviderProperty =
            DependencyProperty.Register("TreeSelectionChangedProvider", typeof(MirrorReflectionWindowModel.TreeSelectionChangedDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// Receives the model of the tree item whose insert way changed; the next three tree-item
        /// callbacks follow the same pattern for their own events.
        /// </summary>
        public MirrorReflectionWindowModel.TreeItemInsertWayChangedDelegate TreeItemInsertWayChangedProvider
        {
            get { return (MirrorReflectionWindowModel.TreeItemInsertWayChangedDelegate)GetValue(TreeItemInsertWayChangedProviderProperty); }
            set { SetValue(TreeItemInsertWayChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeItemInsertWayChangedProviderProperty =
            DependencyProperty.Register("TreeItemInsertWayChangedProvider", typeof(MirrorReflectionWindowModel.TreeItemInsertWayChangedDelegate), typeof(MirrorReflectionDlg));

        public MirrorReflectionWindowModel.TreeItemOperationResultChangedDelegate TreeItemOperationResultChangedProvider
        {
            get { return (MirrorReflectionWindowModel.TreeItemOperationResultChangedDelegate)GetValue(TreeItemOperationResultChangedProviderProperty); }
            set { SetValue(TreeItemOperationResultChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeItemOperationResultChangedProviderProperty =
            DependencyProperty.Register("TreeItemOperationResultChangedProvider", typeof(MirrorReflectionWindowModel.TreeItemOperationResultChangedDelegate), typeof(MirrorReflectionDlg));

        public MirrorReflectionWindowModel.TreeItemPositionChangedDelegate TreeItemPositionChangedProvider
        {
            get { return (MirrorReflectionWindowModel.TreeItemPositionChangedDelegate)GetValue(TreeItemPositionChangedProviderProperty); }
            set { SetValue(TreeItemPositionChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeItemPositionChangedProviderProperty =
            DependencyProperty.Register("TreeItemPositionChangedProvider", typeof(MirrorReflectionWindowModel.TreeItemPositionChangedDelegate), typeof(MirrorReflectionDlg));

        public MirrorReflectionWindowModel.TreeItemPhantomVisibilityChangedDelegate TreeItemPhantomVisibilityChangedProvider
        {
            get { return (MirrorReflectionWindowModel.TreeItemPhantomVisibilityChangedDelegate)GetValue(TreeItemPhantomVisibilityChangedProviderProperty); }
            set { SetValue(TreeItemPhantomVisibilityChangedProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeItemPhantomVisibilityChangedProviderProperty =
            DependencyProperty.Register("TreeItemPhantomVisibilityChangedProvider", typeof(MirrorReflectionWindowModel.TreeItemPhantomVisibilityChangedDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// Receives the model of the tree item whose file button was clicked.
        /// </summary>
        public MirrorReflectionWindowModel.TreeItemFileButtonClickDelegate TreeItemFileButtonClickProvider
        {
            get { return (MirrorReflectionWindowModel.TreeItemFileButtonClickDelegate)GetValue(TreeItemFileButtonClickProviderProperty); }
            set { SetValue(TreeItemFileButtonClickProviderProperty, value); }
        }
        public static readonly DependencyProperty TreeItemFileButtonClickProviderProperty =
            DependencyProperty.Register("TreeItemFileButtonClickProvider", typeof(MirrorReflectionWindowModel.TreeItemFileButtonClickDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// Takes no arguments; the choose-objects button only signals that it was clicked.
        /// </summary>
        public MirrorReflectionWindowModel.ChooseObjectsButtonClickDelegate ChooseObjectsButtonClickProvider
        {
            get { return (MirrorReflectionWindowModel.ChooseObjectsButtonClickDelegate)GetValue(ChooseObjectsButtonClickProviderProperty); }
            set { SetValue(ChooseObjectsButtonClickProviderProperty, value); }
        }
        public static readonly DependencyProperty ChooseObjectsButtonClickProviderProperty =
            DependencyProperty.Register("ChooseObjectsButtonClickProvider", typeof(MirrorReflectionWindowModel.ChooseObjectsButtonClickDelegate), typeof(MirrorReflectionDlg));

        /// <summary>
        /// This control's own OK and Cancel buttons call these two providers, not the
        /// PositiveButtonClick or CancelButtonClick members further down.
        /// </summary>
        public MirrorReflectionWindowModel.OkButtonClickDelegate OkButtonClickProvider
        {
            get { return (MirrorReflectionWindowModel.OkButtonClickDelegate)GetValue(OkButtonClickProviderProperty); }
            set { SetValue(OkButtonClickProviderProperty, value); }
        }
        public static readonly DependencyProperty OkButtonClickProviderProperty =
            DependencyProperty.Register("OkButtonClickProvider", typeof(MirrorReflectionWindowModel.OkButtonClickDelegate), typeof(MirrorReflectionDlg));

        public MirrorReflectionWindowModel.CancelButtonClickDelegate CancelButtonClickProvider
        {
            get { return (MirrorReflectionWindowModel.CancelButtonClickDelegate)GetValue(CancelButtonClickProviderProperty); }
            set { SetValue(CancelButtonClickProviderProperty, value); }
        }
        public static readonly DependencyProperty CancelButtonClickProviderProperty =
            DependencyProperty.Register("CancelButtonClickProvider", typeof(MirrorReflectionWindowModel.CancelButtonClickDelegate), typeof(MirrorReflectionDlg));


        /// <summary>
        /// Set from the tree's SelectionChanged to the selected item cast as
        /// MirrorReflectionTreeItemModel, so it becomes null when nothing is selected or the
        /// selection has some other type.
        /// </summary>
        public MirrorReflectionTreeItemModel SelectedTreeItem
        {
            get { return (MirrorReflectionTreeItemModel)GetValue(SelectedTreeItemProperty); }
            set { SetValue(SelectedTreeItemProperty, value); }
        }
        public static readonly DependencyProperty SelectedTreeItemProperty =
            DependencyProperty.Register("SelectedTreeItem", typeof(MirrorReflectionTreeItemModel), typeof(MirrorReflectionDlg), new FrameworkPropertyMetadata(null));


        /// <summary>
        /// Defaults to All. After loading, each change checks the matching filter radio button;
        /// before loading, the value is read when the buttons are created.
        /// </summary>
        public MirrorReflectionComponent ComponentFilter
        {
            get { return (MirrorReflectionComponent)GetValue(ComponentFilterProperty); }
            set { SetValue(ComponentFilterProperty, value); }
        }
        public static readonly DependencyProperty ComponentFilterProperty =
            DependencyProperty.Register("ComponentFilter", typeof(MirrorReflectionComponent), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(MirrorReflectionComponent.All));

        /// <summary>
        /// Defaults to Mirror and drives the two insert-way radio buttons the same way; the two
        /// matching context-menu items copy its value when Loaded creates them.
        /// </summary>
        public MirrorReflectionInsertWay InsertWay
        {
            get { return (MirrorReflectionInsertWay)GetValue(InsertWayProperty); }
            set { SetValue(InsertWayProperty, value); }
        }
        public static readonly DependencyProperty InsertWayProperty =
            DependencyProperty.Register("InsertWay", typeof(MirrorReflectionInsertWay), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(MirrorReflectionInsertWay.Mirror));

        /// <summary>
        /// Defaults to MirrorExecution; SaveToFile and MirrorView map to the other two result
        /// buttons.
        /// </summary>
        public MirrorReflectionResult OperationResult
        {
            get { return (MirrorReflectionResult)GetValue(OperationResultProperty); }
            set { SetValue(OperationResultProperty, value); }
        }
        public static readonly DependencyProperty OperationResultProperty =
            DependencyProperty.Register("OperationResult", typeof(MirrorReflectionResult), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(MirrorReflectionResult.MirrorExecution));

        /// <summary>
        /// The host is notified through PositionChangedProvider from OnPropertyChanged, not from
        /// this setter, so value changes that bypass the setter notify the host as well.
        /// </summary>
        public string Position
        {
            get { return (string)GetValue(PositionProperty); }
            set 
            {
                SetValue(PositionProperty, value);
            }
        }
        /// <summary>
        /// Defaults to an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(string), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// No default collection is created, so this stays null until the host supplies one.
        /// </summary>
        public ObservableCollection<string> PositionCollection
        {
            get { return (ObservableCollection<string>)GetValue(PositionCollectionProperty); }
            set { SetValue(PositionCollectionProperty, value); }
        }
        public static readonly DependencyProperty PositionCollectionProperty =
            DependencyProperty.Register("PositionCollection", typeof(ObservableCollection<string>), typeof(MirrorReflectionDlg),
            new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Starts true; the code here never changes it.
        /// </summary>
        public bool PositionIsEnabled
        {
            get { return (bool)GetValue(PositionIsEnabledProperty); }
            set { SetValue(PositionIsEnabledProperty, value); }
        }
        public static readonly DependencyProperty PositionIsEnabledProperty =
            DependencyProperty.Register("PositionIsEnabled", typeof(bool), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Starts true; the code here never changes it.
        /// </summary>
        public bool ChooseObjectsButtonIsVisible
        {
            get { return (bool)GetValue(ChooseObjectsButtonIsVisibleProperty); }
            set { SetValue(ChooseObjectsButtonIsVisibleProperty, value); }
        }
        public static readonly DependencyProperty ChooseObjectsButtonIsVisibleProperty =
            DependencyProperty.Register("ChooseObjectsButtonIsVisible", typeof(bool), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// After loading, each new model is assigned directly to the tree's DataContext; before
        /// loading, Loaded assigns whatever value is current at that moment.
        /// </summary>
        public MirrorReflectionTreeModel TreeModel
        {
            get { return (MirrorReflectionTreeModel)GetValue(TreeModelProperty); }
            set { SetValue(TreeModelProperty, value); }
        }
        public static readonly DependencyProperty TreeModelProperty =
            DependencyProperty.Register("TreeModel", typeof(MirrorReflectionTreeModel), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// A value above zero shows the help button and enables the help lookup; zero (the default)
        /// or any negative value hides the button and makes a help click do nothing.
        /// </summary>
        public int HelpId
        {
            get { return (int)GetValue(HelpIdProperty); }
            set { SetValue(HelpIdProperty, value); }
        }
        public static readonly DependencyProperty HelpIdProperty =
            DependencyProperty.Register("HelpId", typeof(int), typeof(MirrorReflectionDlg),
                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// These toolbar button models are recreated on every Loaded and stay null until then,
        /// which is why OnPropertyChanged touches them only when IsLoaded is true.
        /// </summary>
        ToolBarButtonModel _filterAllToolButton;
        ToolBarButtonModel _filterAllExceptLibToolButton;
        ToolBarButtonModel _filterLibToolButton;

        ToolBarButtonModel _insertWayMirrorToolButton;
        ToolBarButtonModel _insertWaySymmetricToolButton;

        ToolBarButtonModel _resultMirrorExecutionToolButton;
        ToolBarButtonModel _resultMirrorComponentInFileToolButton;
        ToolBarButtonModel _resultReflectComponentInMirrorViewToolButton;

        /// <summary>
        /// These four are push buttons and carry no checked state.
        /// </summary>
        ToolBarButtonModel _positionPreviousToolButton;
        ToolBarButtonModel _positionNextToolButton;
        ToolBarButtonModel _positionSetPlaneOrPointToolButton;
        ToolBarButtonModel _positionSetBaseComponentToolButton;

        ToolBarButtonModel _settingsToolButton;

        /// <summary>
        /// The handlers are kept in fields so Unloaded can remove exactly the delegates Loaded
        /// added; a null field means Loaded has not attached that handler.
        /// </summary>
        RoutedEventHandler _commandExecuted;
        RoutedEventHandler _commandCanExecute;
        RoutedEventHandler _insertWayChangedHandler;
        RoutedEventHandler _operationResultChangedHandler;
        RoutedEventHandler _positionChangedHandler;
        RoutedEventHandler _phantomVisibilityChangedHandler;
        RoutedEventHandler _filePathButtonClickHandler;

        /// <summary>
        /// All building is deferred to Loaded, and Unloaded undoes the subscriptions. A control
        /// that WPF loads again, for example after it is moved to a new parent, therefore does not
        /// pile up duplicate handlers.
        /// </summary>
        public MirrorReflectionDlg()
        {
            InitializeComponent();

            Loaded += MirrorReflectionDlg_Loaded;
            Unloaded += MirrorReflectionDlg_Unloaded;
        }

        /// <summary>
        /// Keeps the UI in step with the dependency properties. Most branches act only when
        /// IsLoaded is true, because the toolbar models and subscriptions do not exist before
        /// Loaded, and Loaded reads the current values anyway. The Position branch runs at any time
        /// and just forwards the new value.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == HelpIdProperty)
            {
                if (this.IsLoaded)
                {
                    // Hidden, unlike Collapsed, keeps the button's layout slot, so the surrounding
                    // layout does not shift when HelpId moves between zero and a positive value.
                    _helpButton.Visibility = (int)e.NewValue > 0 ? Visibility.Visible : Visibility.Hidden;
                }
            }
            else if (e.Property == TreeModelProperty)
            {
                if (this.IsLoaded)
                {
                    // Loaded makes the same assignment, so this branch matters only for a model
                    // replaced while the control is shown.
                    _mirrorReflectionTree.DataContext = TreeModel;
                }
            }
            else if (e.Property == ComponentFilterProperty && this.IsLoaded)
            {
                // Only the button that matches the new value is set checked; a value outside the
                // three listed members leaves every filter button as it was.
                switch ((MirrorReflectionComponent)e.NewValue)
                {
                    case MirrorReflectionComponent.All:
                        _filterAllToolButton.IsChecked = true;
                        break;

                    case MirrorReflectionComponent.AllExceptLibrary:
                        _filterAllExceptLibToolButton.IsChecked = true;
                        break;

                    case MirrorReflectionComponent.Library:
                        _filterLibToolButton.IsChecked = true;
                        break;
                }
            }
            else if (e.Property == InsertWayProperty && this.IsLoaded)
            {
                // For example, setting InsertWay to Symmetric after loading sets
                // _insertWaySymmetricToolButton.IsChecked to true.
                switch ((MirrorReflectionInsertWay)e.NewValue)
                {
                    case MirrorReflectionInsertWay.Mirror:
                        _insertWayMirrorToolButton.IsChecked = true;
                        break;

                    case MirrorReflectionInsertWay.Symmetric:
                        _insertWaySymmetricToolButton.IsChecked = true;
                        break;
                }
            }
            else if (e.Property == OperationResultProperty && this.IsLoaded)
            {
                // The result values and their command names differ (SaveToFile uses
                // ResultMirrorComponentInFile, MirrorView uses
                // ResultReflectComponentInMirrorView), and this switch is where they are mapped.
                switch ((MirrorReflectionResult)e.NewValue)
                {
                    case MirrorReflectionResult.MirrorExecution:
                        _resultMirrorExecutionToolButton.IsChecked = true;
                        break;

                    case MirrorReflectionResult.SaveToFile:
                        _resultMirrorComponentInFileToolButton.IsChecked = true;
                        break;

                    case MirrorReflectionResult.MirrorView:
                        _resultReflectComponentInMirrorViewToolButton.IsChecked = true;
                        break;
                }
            }
            else if (e.Property == PositionProperty)
            {
                // Passes the property's current value, which at this point already equals
                // e.NewValue.
                if (PositionChangedProvider != null)
                    PositionChangedProvider(Position);
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in Loaded. Every removal is guarded, so nothing breaks
        /// when a handler field or named element is still null. The context menu's own event
        /// subscriptions are not removed here; instead, Loaded replaces the whole
        /// ContextMenuControl each time.
        /// </summary>
        void MirrorReflectionDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_mirrorReflectionTree != null)
            {
                _mirrorReflectionTree.SelectionChanged -= MirrorReflectionTree_SelectionChanged;
            }

            // RemoveHandler is given the delegate that Loaded stored, matching the one passed to
            // AddHandler.
            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            }

            if (_commandCanExecute != null)
            {
                RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            }

            if (_insertWayChangedHandler != null)
            {
                RemoveHandler(MirrorReflectionTreeItem.InsertWayChangedEvent, _insertWayChangedHandler);
            }

            if (_operationResultChangedHandler != null)
            {
                RemoveHandler(MirrorReflectionTreeItem.OperationResultChangedEvent, _operationResultChangedHandler);
            }

            if (_positionChangedHandler != null)
            {
                RemoveHandler(MirrorReflectionTreeItem.ComponentPositionChangedEvent, _positionChangedHandler);
            }

            if (_phantomVisibilityChangedHandler != null)
            {
                RemoveHandler(MirrorReflectionTreeItem.PhantomVisibilityChangedEvent, _phantomVisibilityChangedHandler);
            }

            if (_filePathButtonClickHandler != null)
            {
                RemoveHandler(MirrorReflectionTreeItem.FileButtonClickEvent, _filePathButtonClickHandler);
            }

            if (_helpButton != null)
            {
                _helpButton.Click -= HelpButton_Click;
            }

            if (_chooseObjectsButton != null)
            {
                _chooseObjectsButton.Click -= ChooseObjectsButton_Click;
            }

            if (_okButton != null)
            {
                _okButton.Click -= OkButton_Click;
            }

            if (_cancelButton != null)
            {
                _cancelButton.Click -= CancelButton_Click;
            }
        }

        /// <summary>
        /// Builds the whole interactive surface on each load: thirteen toolbar button models, the
        /// tree's context menu, the routed-event and click subscriptions, and finally the tree's
        /// DataContext and the help button's visibility from the current TreeModel and HelpId.
        /// Radio buttons and radio menu items take their initial checked state from
        /// ComponentFilter, InsertWay and OperationResult as they are now, which is how values set
        /// before loading reach the UI. Each command holds the enum value as a number; for example,
        /// FilterAllExceptLib is sent as 1.
        /// </summary>
        void MirrorReflectionDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // Создание кнопок панелей
            _filterAllToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_AllComponents, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE6E2),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_AllComponents, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.FilterAll),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (ComponentFilter == MirrorReflectionComponent.All)
            };

            // As with every button here, the same localized text serves as both the header and the
            // tooltip, while IsHeaderVisible is false.
            _filterAllExceptLibToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_AllComponentsExceptLib, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE6E1),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_AllComponentsExceptLib, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.FilterAllExceptLib),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (ComponentFilter == MirrorReflectionComponent.AllExceptLibrary)
            };

            _filterLibToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_AllLibComponents, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE58F),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_AllLibComponents, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.FilterLib),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (ComponentFilter == MirrorReflectionComponent.Library)
            };

            _insertWayMirrorToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_MirrorReflectionComponent, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9BE),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_MirrorReflectionComponent, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.InsertWayMirror),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (InsertWay == MirrorReflectionInsertWay.Mirror)
            };

            _insertWaySymmetricToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SymmetricPositionComponent, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9BF),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_SymmetricPositionComponent, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.InsertWaySymmetric),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (InsertWay == MirrorReflectionInsertWay.Symmetric)
            };

            _resultMirrorExecutionToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_CreateMirrorExecution, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9C0),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_CreateMirrorExecution, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultMirrorExecution),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (OperationResult == MirrorReflectionResult.MirrorExecution)
            };

            _resultMirrorComponentInFileToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SaveMirrorComponentInFile, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9C1),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_SaveMirrorComponentInFile, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultMirrorComponentInFile),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (OperationResult == MirrorReflectionResult.SaveToFile)
            };

            _resultReflectComponentInMirrorViewToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_ShowComponentInMirrorView, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9C2),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_ShowComponentInMirrorView, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultReflectComponentInMirrorView),
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = (OperationResult == MirrorReflectionResult.MirrorView)
            };

            // Position and settings buttons are push type and get no initial checked state.
            _positionPreviousToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_PreviousPosition, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xF71C),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_PreviousPosition, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionPrevious),
                ButtonType = ButtonTypeEnum.Push,
            };

            _positionNextToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_NextPosition, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xF71B),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_NextPosition, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionNext),
                ButtonType = ButtonTypeEnum.Push,
            };

            _positionSetPlaneOrPointToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SetPlaneOrPointInComponent, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9C3),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_SetPlaneOrPointInComponent, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionSetPlaneOrPoint),
                ButtonType = ButtonTypeEnum.Push,
            };

            _positionSetBaseComponentToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SetBaseComponent, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xE9C4),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_SetBaseComponent, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionSetBaseComponent),
                ButtonType = ButtonTypeEnum.Push,
            };

            _settingsToolButton = new ToolBarButtonModel
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_MirrorSettings, "Braverio"),
                IsHeaderVisible = false,
                IconSymbol = char.ConvertFromUtf32(0xF6C9),
                ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_ToolBar_MirrorSettings, "Braverio"), null, null),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.Settings),
                ButtonType = ButtonTypeEnum.Push,
            };

            // Добавление кнопок на панели и разделителей панелей
            _filterToolBar.Items.Clear();
            // Each toolbar is cleared before it is filled, so a repeated Loaded does not append a
            // second copy of its buttons.
            _filterToolBar.Items.Add(_filterAllToolButton);
            _filterToolBar.Items.Add(_filterAllExceptLibToolButton);
            _filterToolBar.Items.Add(_filterLibToolButton);
            // The filter, insert-way, result and second position toolbars each end with a
            // separator; the first position toolbar and the settings toolbar do not.
            _filterToolBar.Items.Add(new System.Windows.Controls.Separator());

            _insertWayToolBar.Items.Clear();
            _insertWayToolBar.Items.Add(_insertWayMirrorToolButton);
            _insertWayToolBar.Items.Add(_insertWaySymmetricToolButton);
            _insertWayToolBar.Items.Add(new System.Windows.Controls.Separator());

            _resultToolBar.Items.Clear();
            _resultToolBar.Items.Add(_resultMirrorExecutionToolButton);
            _resultToolBar.Items.Add(_resultMirrorComponentInFileToolButton);
            _resultToolBar.Items.Add(_resultReflectComponentInMirrorViewToolButton);
            _resultToolBar.Items.Add(new System.Windows.Controls.Separator());

            _positionToolBar.Items.Clear();
            // Previous stands alone on _positionToolBar, while Next and the two setting commands
            // go on _positionToolBar2.
            _positionToolBar.Items.Add(_positionPreviousToolButton);

            _positionToolBar2.Items.Clear();
            _positionToolBar2.Items.Add(_positionNextToolButton);
            _positionToolBar2.Items.Add(_positionSetPlaneOrPointToolButton);
            _positionToolBar2.Items.Add(_positionSetBaseComponentToolButton);
            _positionToolBar2.Items.Add(new System.Windows.Controls.Separator());

            _settingsToolBar.Items.Clear();
            _settingsToolBar.Items.Add(_settingsToolButton);

            // Контекстное меню дерева
            _mirrorReflectionTree.ContextMenu = new ContextMenuControl();

            // The context menu is a new ContextMenuControl on every load, so its items start
            // fresh. Its first two entries are radio items seeded from InsertWay, and they send
            // the same commands as the insert-way toolbar buttons.
            _mirrorReflectionTree.ContextMenu.Items.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_MirrorReflection, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.InsertWayMirror),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = (InsertWay == MirrorReflectionInsertWay.Mirror)
            });

            _mirrorReflectionTree.ContextMenu.Items.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_SymmetricPosition, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.InsertWaySymmetric),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = (InsertWay == MirrorReflectionInsertWay.Symmetric)
            });

            _mirrorReflectionTree.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            // Подменю результата отражения
            MenuItem mirrorReflectionResultMenuItem = new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_MirrorReflectionResult, "Braverio"),
            };
            // The result submenu mirrors the result toolbar: the same three commands, in radio
            // style, with the checked state copied from OperationResult at load time.
            mirrorReflectionResultMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_CreateMirrorExecution, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultMirrorExecution),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = (OperationResult == MirrorReflectionResult.MirrorExecution)
            });

            mirrorReflectionResultMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SaveMirrorComponentInFile, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultMirrorComponentInFile),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = (OperationResult == MirrorReflectionResult.SaveToFile)
            });

            mirrorReflectionResultMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_ShowComponentInMirrorView, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ResultReflectComponentInMirrorView),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = (OperationResult == MirrorReflectionResult.MirrorView)
            });

            _mirrorReflectionTree.ContextMenu.Items.Add(mirrorReflectionResultMenuItem);

            // Подменю положения
            MenuItem positionMenuItem = new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ComponentLocationWhileSymmetry, "Braverio"),
            };

            // The position submenu holds plain items for the four position commands, matching the
            // push buttons on the position toolbars.
            positionMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_PreviousPosition, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionPrevious),
            });

            positionMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_NextPosition, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionNext),
            });

            positionMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SetPlaneOrPointInComponent, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionSetPlaneOrPoint),
            });

            positionMenuItem.MenuItems.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ToolBar_SetBaseComponent, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.PositionSetBaseComponent),
            });

            _mirrorReflectionTree.ContextMenu.Items.Add(positionMenuItem);

            _mirrorReflectionTree.ContextMenu.Items.Add(new System.Windows.Controls.Separator());

            // Show and hide phantom are both radio items, and both start unchecked regardless of
            // any property of this control.
            _mirrorReflectionTree.ContextMenu.Items.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_ShowPhantom, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.ShowPhantom),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = false,
            });

            _mirrorReflectionTree.ContextMenu.Items.Add(new MenuItem
            {
                Header = Utils.LocText(Properties.Resources.Dialog_HidePhantom, "Braverio"),
                Command = new WmCommandParams((uint)MirrorReflectionDlgCommand.HidePhantom),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = false,
            });

            // Подписка на событие команд по контекстному меню
            (_mirrorReflectionTree.ContextMenu as ContextMenuControl).CommandExecuted += MirrorReflectionDlg_CommandExecuted;
            (_mirrorReflectionTree.ContextMenu as ContextMenuControl).CommandCanExecute += MirrorReflectionDlg_CommandCanExecute;

            // Подписка на события в дереве
            _commandExecuted = new RoutedEventHandler(Property_CommandExecuted);
            // Property.CommandExecutedEvent bubbles up from the toolbar buttons, so one handler on
            // this control serves all six toolbars; the context menu reports through its own
            // events, subscribed just above.
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);

            _commandCanExecute = new RoutedEventHandler(Property_CommandCanExecute);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

            // Unlike the routed events, the tree selection is handled through a direct event
            // subscription.
            _mirrorReflectionTree.SelectionChanged += MirrorReflectionTree_SelectionChanged;

            _insertWayChangedHandler = new RoutedEventHandler(TreeItemInsertWay_Changed);
            // The five tree-item routed events bubble up from MirrorReflectionTreeItem elements,
            // and each gets one handler added on this control.
            AddHandler(MirrorReflectionTreeItem.InsertWayChangedEvent, _insertWayChangedHandler);

            _operationResultChangedHandler = new RoutedEventHandler(TreeItemOperationResult_Changed);
            AddHandler(MirrorReflectionTreeItem.OperationResultChangedEvent, _operationResultChangedHandler);

            _positionChangedHandler = new RoutedEventHandler(TreeItemPosition_Changed);
            AddHandler(MirrorReflectionTreeItem.ComponentPositionChangedEvent, _positionChangedHandler);

            _phantomVisibilityChangedHandler = new RoutedEventHandler(TreeItemPhantomVisibility_Changed);
            AddHandler(MirrorReflectionTreeItem.PhantomVisibilityChangedEvent, _phantomVisibilityChangedHandler);

            _filePathButtonClickHandler = new RoutedEventHandler(TreeItemFileButton_Clicked);
            AddHandler(MirrorReflectionTreeItem.FileButtonClickEvent, _filePathButtonClickHandler);

            // Подписка на нажатие кнопок
            _helpButton.Click += HelpButton_Click;
            // The four dialog buttons are wired last; after them, the tree's DataContext and the
            // help button's visibility are set from the current TreeModel and HelpId.
            _chooseObjectsButton.Click += ChooseObjectsButton_Click;
            _okButton.Click += OkButton_Click;
            _cancelButton.Click += CancelButton_Click;

            // Назначение источника данных для дерева
            _mirrorReflectionTree.DataContext = TreeModel;

            // Видимость кнопки помощи
            _helpButton.Visibility = HelpId > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Resolves the command behind a toolbar button and forwards it.
        /// </summary>
        internal void Property_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Marking the event handled stops it from bubbling on to containers outside this
            // control.
            e.Handled = true;

            ToolButton item = e.OriginalSource as ToolButton;
            // A ToolButton whose IsAccessible is false is ignored before any command lookup.
            if (item != null && item.IsAccessible == false)
            {
                return;
            }

            // A ToolButton supplies its command through the attached Property.CommandProperty; any
            // other source is tried as a CommandParams itself, and a null result is dropped in
            // MirrorReflectionDlg_CommandExecuted.
            CommandParams ptr = item == null ? e.OriginalSource as CommandParams : (CommandParams)item.GetValue(Property.CommandProperty);

            MirrorReflectionDlg_CommandExecuted(ptr);
        }

        /// <summary>
        /// Marks the query handled and passes on the source element's DataContext as IStateAware; a
        /// DataContext of another type becomes null and is then ignored.
        /// </summary>
        internal void Property_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            FrameworkElement element = e.OriginalSource as FrameworkElement;

            MirrorReflectionDlg_CommandCanExecute(element.DataContext as IStateAware);
        }

        /// <summary>
        /// Toolbar buttons and context-menu items both end here. The WParam is cast back to the
        /// enum; for example, the PositionNext button is built with WParam 9 and arrives as
        /// PositionNext. Nothing happens when commandParams or the provider is null.
        /// </summary>
        void MirrorReflectionDlg_CommandExecuted(CommandParams commandParams)
        {
            if (commandParams != null)
            {
                if (CommandExecutedProvider != null)
                {
                    MirrorReflectionDlgCommand commandType = (MirrorReflectionDlgCommand)commandParams.WParam;
                    CommandExecutedProvider(commandType);
                }
            }
        }

        /// <summary>
        /// The query reaches the host only when there is an object, a command on it and a provider;
        /// if any of these is missing, it is skipped. The object is passed along with its decoded
        /// command; for example, an object whose command carries WParam 14 arrives as HidePhantom.
        /// </summary>
        void MirrorReflectionDlg_CommandCanExecute(IStateAware obj)
        {
            if (obj != null)
            {
                if (obj.Command != null)
                {
                    if (CommandCanExecuteProvider != null)
                    {
                        MirrorReflectionDlgCommand commandType = (MirrorReflectionDlgCommand)obj.Command.WParam;
                        CommandCanExecuteProvider(commandType, obj);
                    }
                }
            }
        }

        /// <summary>
        /// SelectedTreeItem is updated before the provider is called, so a host that reads the
        /// property inside the callback already sees the new selection.
        /// </summary>
        void MirrorReflectionTree_SelectionChanged(object sender, RoutedEventArgs e)
        {
            SelectedTreeItem = _mirrorReflectionTree.SelectedItem as MirrorReflectionTreeItemModel;

            if (TreeSelectionChangedProvider != null)
                TreeSelectionChangedProvider(SelectedTreeItem);
        }
        /// <summary>
        /// The event is marked handled even when no provider is set, so it never bubbles past this
        /// control. The model comes from the DataContext of the MirrorReflectionTreeItem that
        /// raised the event, and is null when that DataContext is not a
        /// MirrorReflectionTreeItemModel.
        /// </summary>
        void TreeItemInsertWay_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (TreeItemInsertWayChangedProvider != null)
            {
                MirrorReflectionTreeItemModel treeItemModel = (e.OriginalSource as MirrorReflectionTreeItem).DataContext as MirrorReflectionTreeItemModel;
                TreeItemInsertWayChangedProvider(treeItemModel);
            }
        }

        /// <summary>
        /// Follows the same pattern as TreeItemInsertWay_Changed, for the operation-result event.
        /// </summary>
        void TreeItemOperationResult_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (TreeItemOperationResultChangedProvider != null)
            {
                MirrorReflectionTreeItemModel treeItemModel = (e.OriginalSource as MirrorReflectionTreeItem).DataContext as MirrorReflectionTreeItemModel;
                TreeItemOperationResultChangedProvider(treeItemModel);
            }
        }

        /// <summary>
        /// Follows the same pattern, for a change of a component's position in a tree item.
        /// </summary>
        void TreeItemPosition_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (TreeItemPositionChangedProvider != null)
            {
                MirrorReflectionTreeItemModel treeItemModel = (e.OriginalSource as MirrorReflectionTreeItem).DataContext as MirrorReflectionTreeItemModel;
                TreeItemPositionChangedProvider(treeItemModel);
            }
        }

        /// <summary>
        /// Follows the same pattern, for a change of a tree item's phantom visibility.
        /// </summary>
        void TreeItemPhantomVisibility_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (TreeItemPhantomVisibilityChangedProvider != null)
            {
                MirrorReflectionTreeItemModel treeItemModel = (e.OriginalSource as MirrorReflectionTreeItem).DataContext as MirrorReflectionTreeItemModel;
                TreeItemPhantomVisibilityChangedProvider(treeItemModel);
            }
        }

        /// <summary>
        /// Follows the same pattern, for a click on a tree item's file button.
        /// </summary>
        void TreeItemFileButton_Clicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (TreeItemFileButtonClickProvider != null)
            {
                MirrorReflectionTreeItemModel treeItemModel = (e.OriginalSource as MirrorReflectionTreeItem).DataContext as MirrorReflectionTreeItemModel;
                TreeItemFileButtonClickProvider(treeItemModel);
            }
        }

        /// <summary>
        /// Does nothing when HelpId is zero or negative, matching the hidden button. The owner
        /// window's handle is used only if that window is a RoamingWindow; otherwise IntPtr.Zero is
        /// passed. HelpId is offset by 0x20000 before the cast; for example, HelpId 12 becomes
        /// 0x2000C (131084).
        /// </summary>
        void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            if (HelpId > 0)
            {
                IntPtr handle = IntPtr.Zero;
                RoamingWindow window = Window.GetWindow(this) as RoamingWindow;
                if (window != null)
                    handle = new WindowInteropHelper(window).Handle;

                GuiCommands.DialogHelp.Execute(handle, (HelpCommandOffset)(HelpId + 0x20000));
            }
        }

        /// <summary>
        /// Forwards the click to the host with no arguments and does nothing else here.
        /// </summary>
        void ChooseObjectsButton_Click(object sender, RoutedEventArgs e)
        {
            if (ChooseObjectsButtonClickProvider != null)
                ChooseObjectsButtonClickProvider();
        }

        /// <summary>
        /// Forwards to the host only; nothing in this handler closes or validates the dialog.
        /// </summary>
        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (OkButtonClickProvider != null)
                OkButtonClickProvider();
        }

        /// <summary>
        /// Forwards to the host only, in the same way as the OK button.
        /// </summary>
        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (CancelButtonClickProvider != null)
                CancelButtonClickProvider();
        }

        /// <summary>
        /// The IBaseDialogControl members below return fixed defaults and are virtual, so a derived
        /// control can replace them; this one always allows the positive action.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Always allows the negative action.
        /// </summary>
        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Always allows cancelling through the dialog interface.
        /// </summary>
        public virtual bool CancelButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Always allows the additional action.
        /// </summary>
        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        /// <summary>
        /// Help for this control is handled by HelpButton_Click, not by this method.
        /// </summary>
        public virtual void HelpButtonClick()
        {
        }

        /// <summary>
        /// Returns no result data; the host receives results through the provider callbacks
        /// instead.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Returns null, so no particular element is named for focus.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        /// <summary>
        /// Parent notifications are accepted and ignored.
        /// </summary>
        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
    }
}
