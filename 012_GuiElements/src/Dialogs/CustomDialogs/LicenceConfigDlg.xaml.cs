/*
 * A WPF control that shows a licence tree with a status filter box, a search locator and a list of
 * description items. The host assigns TreeModel and fills the list through the Add methods.
 * Template parts are fetched in OnApplyTemplate, and the Loaded handler wires the locator, the
 * status filter and the routed command handler, which Unloaded detaches again. Edits to text box,
 * link text box and check box items are relayed to the host as plain events. IsUserSelect is
 * cleared while the code itself sets the filter's selection, so StatusFilterSelectionChanged
 * reports only user choices.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.Trees;
using GuiUtils;
using GuiUtils.Test;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

#pragma warning disable CS1591

namespace GuiElements.Dialogs.CustomDialogs
{
   /// <summary>
   /// Interaction logic for LicenceConfigDlg.xaml
   /// </summary>
   public partial class LicenceConfigDlg : UserControl, IBaseDialogControl
   {
      #region Fields
      /// <summary>
      /// Template part PART_StatusFilter; it stays null if the template lacks it or it has another
      /// type, so the code checks it for null before using it.
      /// </summary>
      private UIControls.ComboBoxImage _statusFilter;

      /// <summary>
      /// Template part PART_Locator; its DataContext is set to the current model's SearchSource so
      /// the search list shows that model's tokens.
      /// </summary>
      private UIControls.ComboBoxSearch.ComboBoxSearch _locator;

      /// <summary>
      /// Template part PART_ObjectsTree, used only to scroll a node into view when it was chosen
      /// from the search list.
      /// </summary>
      private Trees.VerticalTree _objectsTree;

      private ApplicationModels.VerticalTreeModel _treeModel;
      #endregion Fields

      #region Properties
      public ApplicationModels.VerticalTreeModel TreeModel
      {
         get => _treeModel;
         // On change, the old model is unhooked first so it no longer calls back into this
         // control. Every model assigned here is forced to the Licence template type. If the
         // template is not applied yet, _locator is null and the Loaded handler sets its
         // DataContext later.
         set
         {
            if (_treeModel != value)
            {
               if (_treeModel != null)
               {
                  _treeModel.PropertyChanged -= TreeModel_PropertyChanged;
               }

               _treeModel = value;

               if (_treeModel != null)
               {
                  _treeModel.TemplateType = VerticalTreeModel.TemplateTypeEnum.Licence;
                  _treeModel.PropertyChanged += TreeModel_PropertyChanged;
               }

               if (_locator != null)
               {
                  _locator.DataContext = _treeModel?.SearchSource;
               }
            }
         }
      }

      /// <summary>
      /// Bindable title text, empty by default.
      /// </summary>
      public static readonly DependencyProperty LicenceTitleProperty = DependencyProperty.Register(
         "LicenceTitle",
         typeof(string),
         typeof(LicenceConfigDlg),
         new PropertyMetadata(string.Empty));

      public string LicenceTitle
      {
         get => (string)GetValue(LicenceTitleProperty);
         set => SetValue(LicenceTitleProperty, value);
      }

      /// <summary>
      /// Items appended by the Add methods; each gets TestIndex equal to the count before it is
      /// added, so indexes run 0, 1, 2 in order of addition.
      /// </summary>
      public ObservableCollection<ILCItem> LicenceDescriptionElements { get; private set; }

      /// <summary>
      /// Starts and is reset with a single NoStatus entry, so index 0 always exists after
      /// construction.
      /// </summary>
      public ObservableCollection<LicenceStatusButtonModel> StatusFilterList { get; private set; }

      /// <summary>
      /// False only around code-driven changes of the filter's SelectedIndex.
      /// </summary>
      private bool IsUserSelect { get; set; } = true;

      /// <summary>
      /// The delegate is stored so Unloaded removes exactly the instance that Loaded added.
      /// </summary>
      private RoutedEventHandler _commandExecuted { get; set; }

      private RoutedEventHandler _treeNodeSelected { get; set; }
      #endregion Properties

      #region Events
      public event Action<TreeSelectionEventArgs> TreeNodeSelected;

      public event Action<CommandParams> ElementCommandExecuted;

      public event Action<LicenceStatusEnum> StatusFilterSelectionChanged;

      #region Licence element events
      /// <summary>
      /// Arguments are the item's Header and its new Text.
      /// </summary>
      public event Action<string, string> TextBoxElementChanged;

      /// <summary>
      /// Arguments are the item's LinkText and its new Text.
      /// </summary>
      public event Action<string, string> LinkTextBoxElementChanged;

      /// <summary>
      /// Arguments are the item's CheckID and its new IsChecked value.
      /// </summary>
      public event Action<int, bool> CheckBoxElementChanged;
      #endregion Licence element events

      #region Tree event
      /// <summary>
      /// Bubbling event raised whenever the locator's search text changes; its args carry the text
      /// and the TreeModel ID.
      /// </summary>
      static readonly public RoutedEvent TreeFilterChangedEvent = EventManager.RegisterRoutedEvent(
         "TreeFilterChanged",
         RoutingStrategy.Bubble,
         typeof(RoutedEventHandler),
         typeof(LicenceConfigDlg));

      public event RoutedEventHandler TreeFilterChanged
      {
         add { AddHandler(TreeFilterChangedEvent, value); }
         remove { RemoveHandler(TreeFilterChangedEvent, value); }
      }
      #endregion Tree event
      #endregion Events

      static LicenceConfigDlg()
      {
         // Points the default style key at this type so a theme style that supplies the PART_
         // template parts is applied.
         DefaultStyleKeyProperty.OverrideMetadata(typeof(LicenceConfigDlg),
                                                  new FrameworkPropertyMetadata(typeof(LicenceConfigDlg)));
      }

      public LicenceConfigDlg()
      {
         InitializeComponent();

         Loaded += LicenceConfigDlg_Loaded;
         Unloaded += LicenceConfigDlg_Unloaded;

         _treeNodeSelected = TreeNode_Selected;
         // Registered once for the control's lifetime; it catches node selections that bubble up
         // from tree items.
         AddHandler(VerticalTreeItem.NodeSelectedEvent, _treeNodeSelected);

         // Make these here because at LicenceConfigTreeTemplateSelector.SelectTemplate is applied TreeModel == null
         LicenceDescriptionElements = new ObservableCollection<ILCItem>();
         StatusFilterList = new ObservableCollection<LicenceStatusButtonModel>();
         // The collections are created here because the template selector can run before TreeModel
         // is assigned.
         StatusFilterList.Add(new LicenceStatusButtonModel(LicenceStatusEnum.NoStatus));
      }

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         // The "as" casts yield null for a missing or mismatched part; every later use of these
         // fields has to allow for that.
         _statusFilter = GetTemplateChild("PART_StatusFilter") as UIControls.ComboBoxImage;
         _locator = GetTemplateChild("PART_Locator") as UIControls.ComboBoxSearch.ComboBoxSearch;
         _objectsTree = GetTemplateChild("PART_ObjectsTree") as Trees.VerticalTree;
      }


      protected void LicenceConfigDlg_Unloaded(object sender, RoutedEventArgs e)
      {
         // Undoes the subscriptions made in Loaded and in the TreeModel setter, since Loaded can
         // run again when the control is shown again.
         if (TreeModel != null)
         {
            TreeModel.PropertyChanged -= TreeModel_PropertyChanged;
         }

         if (_statusFilter != null)
         {
            _statusFilter.SelectionChanged -= StatusFilter_SelectionChanged;
         }

         if (_locator != null)
         {
            _locator.SearchTextChanged -= SearchTextInput;
            _locator.EscapePressed -= Locator_EscapePressed;
         }

         if (_commandExecuted != null)
         {
            RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
         }
      }

      protected void LicenceConfigDlg_Loaded(object sender, RoutedEventArgs e)
      {
         if (_locator != null)
         {
            _locator.SearchTextChanged += SearchTextInput;
            _locator.EscapePressed += Locator_EscapePressed;

            if (TreeModel != null)
            {
               _locator.DataContext = TreeModel.SearchSource;

               // In test mode every tree item gets a numbered Uid, and the numbering is redone on
               // each change to the root collection.
               if (GuiSettings.ProductInfo.IsTestMode)
               {
                  TreeModel.Items.CollectionChanged += Items_CollectionChanged;
                  NameTreeItems(TreeModel.Items.ToList());
               }
            }
         }

         // A fresh delegate is made on each load; the stored one is what Unloaded removes.
         _commandExecuted = Command_Executed;
         AddHandler(Property.CommandExecutedEvent, _commandExecuted);

         if (_statusFilter != null)
         {
            _statusFilter.SelectionChanged += StatusFilter_SelectionChanged;

            // Selecting index 0 with IsUserSelect false shows the first status without reporting
            // it as a user choice.
            if (_statusFilter.HasItems)
            {
               IsUserSelect = false;
               _statusFilter.SelectedIndex = 0;
               IsUserSelect = true;
            }
         }
      }


      private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // The counter restarts at 0 so a full renaming produces the same sequence each time.
         TreeModel.NextItemUid = 0;

         NameTreeItems(TreeModel.Items.ToList());
      }

      /// <summary>
      /// Numbers items depth first in pre-order. Example: root A with child A1, then root B with
      /// child B1, gives A=|LicenceTreeItem0|, A1=1, B=2, B1=3. Each item is cast to
      /// LicenceTreeItemModel, so the tree is expected to hold only that type.
      /// </summary>
      private void NameTreeItems(List<BaseTreeItem> items)
      {
         for (int i = 0; i < items.Count; i++)
         {
            // '|': SearchSource.FindLocatableNode discerns selected and not selected item by symbol '|'
            var item = items[i] as LicenceTreeItemModel;
            item.Uid = string.Format("|LicenceTreeItem{0}|", TreeModel.NextItemUid++);

            if (item.Items.Count > 0)
            {
               NameTreeItems(item.Items.ToList());
            }
         }
      }

      private void TreeNode_Selected(object sender, RoutedEventArgs e)
      {
         // Marked handled so the selection does not bubble past this control; it is passed on
         // through TreeNodeSelected instead.
         e.Handled = true;

         // Keyboard focus on a ListBoxItem holding a SelectableSearchTreeToken means the node was
         // picked in the locator's result list, so the tree scrolls it into view.
         if (Keyboard.FocusedElement is ListBoxItem elem &&
             elem.DataContext is SelectableSearchTreeToken)  // Select this item by searching
         {
            _objectsTree.BringIntoView((e.OriginalSource as LicenceTreeItem).DataContext as VerticalTreeItemModel);
         }

         // If e is not a TreeSelectionEventArgs, subscribers receive null.
         TreeNodeSelected?.Invoke(e as TreeSelectionEventArgs);
      }

      private void TreeModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Set new text filter to ''
         if (string.CompareOrdinal(e.PropertyName, "FilterExecuted") == 0 && TreeModel.FilterExecuted)
         {
            _locator.Search(null);
            TreeModel.FilterExecuted = false;
         }
      }

      private void StatusFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         if (IsUserSelect)
         {
            // Passes on the Status of the newly selected entry, only for user-made selections.
            StatusFilterSelectionChanged?.Invoke(((sender as UIControls.ComboBoxImage).SelectedItem as LicenceStatusButtonModel).Status);
         }
      }

      private void SearchTextInput(string text)
      {
         // Listeners get the routed event with the new text before the model reruns its filter.
         this.RaiseEvent(new TreeFilterChangedEventArgs(TreeFilterChangedEvent, text, TreeModel.ID));

         TreeModel.RunFilter();
      }

      private void Locator_EscapePressed()
      {
         // While the locator's popup is open, Escape is left to the locator. Otherwise it raises a
         // Cancel dialog command that bubbles up to the dialog window.
         if (!_locator.IsPopupOpen())
         {
            this.RaiseEvent(new DialogCommandRoutedEventArgs(DialogWindow.DialogCommandTriggeredEvent,
                                                             DialogCommandEnum.Cancel));
         }
      }

      protected virtual void Command_Executed(object sender, RoutedEventArgs e)
      {
         // In testing the body also runs with no subscribers. The command comes from the attached
         // CommandProperty on the element that started the event, and is null if that source is
         // not a DependencyObject.
         if(ElementCommandExecuted != null || App.IsTesting)
         {
            CommandParams cmd = null;

            if (e.OriginalSource is DependencyObject src)
            {
               cmd = (CommandParams)src.GetValue(Property.CommandProperty);
            }

            ElementCommandExecuted?.Invoke(cmd);
         }
      }
      
      private void ContextMenu_Opened(object sender, RoutedEventArgs e)
      {
         // In test mode the recorder listens to mouse input on the opened menu.
         if(GuiSettings.ProductInfo.IsTestMode)
            Recorder.Instance.MouseListen(sender as UIElement);
      }

      private void MenuItem_CopyClick(object sender, RoutedEventArgs e)
      {
         // The clicked menu item's ContextMenu ancestor tells which element was right-clicked;
         // only TextBlock targets are copied.
         var contextMenu = VisualTreeHelper.GetParent<ContextMenu>(e.OriginalSource as DependencyObject, null);

         if (contextMenu == null || !(contextMenu.PlacementTarget is TextBlock textBlock))
            return;

         // When the TextBlock holds inlines, the text from the first to the last inline is copied;
         // otherwise its Text property is used.
         if (textBlock.Inlines.Count > 0) // Copy original text from element
         {
            var textRange = new TextRange(textBlock.Inlines.FirstInline.ContentStart,
                                          textBlock.Inlines.LastInline.ContentEnd);
            ClipboardUtils.SetDataObject(textRange.Text, true);
         }
         else // Copy modified text from element
         {
            ClipboardUtils.SetDataObject(textBlock.Text, true);
         }
      }


      public void AddAppConnectedStateElement(AppConnectState state, CommandParams cmd)
      {
         // Connection state items for an app and for a component share one item model type.
         LicenceDescriptionElements.Add(new OnOffButtonLCItemModel(state, cmd) { TestIndex = LicenceDescriptionElements.Count });
      }

      public void AddComponentConnectedStateElement(ComponentConnectState state, CommandParams cmd)
      {
         LicenceDescriptionElements.Add(new OnOffButtonLCItemModel(state, cmd) { TestIndex = LicenceDescriptionElements.Count });
      }

      public void AddLinkButtonElement(string header, CommandParams cmd, string iconSymbol)
      {
         LicenceDescriptionElements.Add(new LinkButtonLCItemModel()
         {
            Header = header,
            Command = cmd,
            IconSymbol = iconSymbol,
            TestIndex = LicenceDescriptionElements.Count
         });
      }

      public void AddLicenceElement(string licence, string version, string author, string filePath)
      {
         LicenceDescriptionElements.Add(new LicenceItemModel
         {
            Licence = licence,
            Version = version,
            Author = author,
            FilePath = filePath,
            TestIndex = LicenceDescriptionElements.Count
         });
      }

      public void AddTextElement(string text)
      {
         LicenceDescriptionElements.Add(new TextLCItemModel
         {
            Text = text,
            TestIndex = LicenceDescriptionElements.Count
         });
      }

      public void AddErrorElement(string text)
      {
         LicenceDescriptionElements.Add(new ErrorLCItemModel
         {
            Text = text,
            TestIndex = LicenceDescriptionElements.Count
         });
      }

      public void AddTextBoxElement(string header, string text)
      {
         var textBox = new TextBoxLCItemModel
         {
            Header = header,
            Text = text,
            TestIndex = LicenceDescriptionElements.Count
         };

         // Hooked so that edits to Text raise TextBoxElementChanged; text box button items added
         // below get no such hook.
         textBox.PropertyChanged += TextBoxElement_PropertyChanged;

         LicenceDescriptionElements.Add(textBox);
      }

      public void AddTextBoxButtonElement(string header, string text, CommandParams cmd = null)
      {
         LicenceDescriptionElements.Add(new TextBoxButtonLCItemModel
         {
            Header = header,
            Text = text,
            Command = cmd,
            TestIndex = LicenceDescriptionElements.Count
         });
      }

      public void AddLinkTextBoxElement(string linkText, string text, CommandParams cmd)
      {
         var linkText2 = new LinkTextBoxLCItemModel()
         {
            LinkText = linkText,
            Text = text,
            Command = cmd,
            TestIndex = LicenceDescriptionElements.Count
         };

         // Hooked so that edits to Text raise LinkTextBoxElementChanged.
         linkText2.PropertyChanged += LinkTextBoxElement_PropertyChanged;

         LicenceDescriptionElements.Add(linkText2);
      }

      public void AddCheckBoxElement(int checkID, string header, bool isChecked)
      {
         var checkBox = new CheckBoxLCItemModel
         {
            CheckID = checkID,
            Header = header,
            IsChecked = isChecked,
            TestIndex = LicenceDescriptionElements.Count
         };

         // Hooked so that IsChecked changes raise CheckBoxElementChanged.
         checkBox.PropertyChanged += CheckBoxElement_PropertyChanged;

         LicenceDescriptionElements.Add(checkBox);
      }

      public void UpdateCheckBoxElement(int checkID, bool isChecked)
      {
         // Every check box item with the given CheckID is updated, so duplicate IDs all change,
         // and no match leaves the list unchanged. If the model reports the change, the hook added
         // in AddCheckBoxElement raises CheckBoxElementChanged.
         foreach (var element in LicenceDescriptionElements.Where(n => n.GetItemType() == LCItemType.CheckBox && (n as CheckBoxLCItemModel).CheckID == checkID))
         {
            (element as CheckBoxLCItemModel).IsChecked = isChecked;
         }
      }

      public void DeleteAllElements()
      {
         // Only the handlers of text box and link text box items are removed before the list is
         // cleared.
         foreach (var elem in LicenceDescriptionElements)
         {
            // Disconnect from TextBox and LinkTextBox
            switch (elem.GetItemType())
            {
            case LCItemType.TextBox:
               (elem as TextBoxLCItemModel).PropertyChanged -= TextBoxElement_PropertyChanged;
               break;

            case LCItemType.LinkTextBox:
               (elem as LinkTextBoxLCItemModel).PropertyChanged -= LinkTextBoxElement_PropertyChanged;
               break;
            }
         }

         LicenceDescriptionElements.Clear();
      }

      public void AddSearchToken(BaseTreeItem locatableNode)
      {
         // Without a model the token is dropped.
         if (TreeModel != null)
         {
            TreeModel.AddSearchToken(locatableNode);
         }
      }

      public void AddStatusToFilter(LicenceStatusEnum status)
      {
         // The search runs on a copy of the list; each status is added once, and repeats are
         // ignored.
         var statusFilter = new List<LicenceStatusButtonModel>(StatusFilterList);

         if(statusFilter.Find((n) => n.Status == status) == null)
         {
            StatusFilterList.Add(new LicenceStatusButtonModel(status));
         }
      }

      public void ClearStatusFilter()
      {
         // Back to the single NoStatus entry, selected without raising
         // StatusFilterSelectionChanged.
         StatusFilterList.Clear();
         StatusFilterList.Add(new LicenceStatusButtonModel(LicenceStatusEnum.NoStatus));

         if (_statusFilter != null)
         {
            IsUserSelect = false;
            _statusFilter.SelectedIndex = 0;
            IsUserSelect = true;
         }
      }


      private void TextBoxElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         var elem = sender as TextBoxLCItemModel;

         // Only changes to Text are relayed; other property changes and events with no subscriber
         // are ignored.
         if (e.PropertyName == "Text" &&
             elem != null &&
             TextBoxElementChanged != null)
         {
            TextBoxElementChanged(elem.Header, elem.Text);
         }
      }

      private void LinkTextBoxElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         var elem = sender as LinkTextBoxLCItemModel;

         if (e.PropertyName == "Text" &&
             elem != null &&
             LinkTextBoxElementChanged != null)
         {
            LinkTextBoxElementChanged(elem.LinkText, elem.Text);
         }
      }

      private void CheckBoxElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         var elem = sender as CheckBoxLCItemModel;

         if (e.PropertyName == "IsChecked" &&
             elem != null &&
             CheckBoxElementChanged != null)
         {
            CheckBoxElementChanged(elem.CheckID, elem.IsChecked);
         }
      }



      /// <summary>
      /// The dialog button hooks all return true; derived controls can override them.
      /// </summary>
      public virtual bool PositiveButtonClick()
      {
         return true;
      }

      public virtual bool NegativeButtonClick()
      {
         return true;
      }

      public virtual bool CancelButtonClick()
      {
         return true;
      }

      public virtual bool AdditionalButtonClick()
      {
         return true;
      }

      public virtual void HelpButtonClick()
      {
         // Do not call method because no implementation.
      }

      /// <summary>
      /// The dialog returns no result data.
      /// </summary>
      public virtual object GetData()
      {
         return null;
      }

      public virtual UIElement GetElementToFocus()
      {
         return null;
      }

      /// <summary>
      /// Parent notifications are ignored.
      /// </summary>
      public void OnParentNotify(IntPtr wParam, IntPtr lParam)
      {
         // No parent notification message handler
      }
   }
}
