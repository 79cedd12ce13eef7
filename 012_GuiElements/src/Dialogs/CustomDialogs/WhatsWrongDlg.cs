/*
 * A user control that shows a tree model and, for the selected node, builds a list of explanation
 * entries read from a language-specific database file. TreeModel and DataBaseFolderPath must be
 * set before Loaded fires, because Loaded binds the tree and opens the reader. Selection events
 * from tree items inside the control refresh ExplanationsCollection and move the accent to the
 * selected item. The event is then raised again through TreeNodeSelected for outside listeners.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Controls;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.DocumentTree;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.UIControls;
using GuiUtils.WhatsWrongDataBaseReader;
using System.IO;

namespace GuiElements.Dialogs.CustomDialogs
{
  /// <summary>
  /// Interaction logic for WhatsWrongDlg.xaml
  /// </summary>
  public partial class WhatsWrongDlg : UserControl, IBaseDialogControl
  {
    /// <summary>
    /// Created in Loaded; FillExplanationDataFromTreeItem depends on it, so explanations can only
    /// be filled after Loaded.
    /// </summary>
    private WhatsWrongDBReader _dbReader;

    private BaseTreeModel _treeModel;

    /// <summary>
    /// SetAccentToItem turns this item's accent off before accenting the next one, so at most one
    /// item accented here stays accented.
    /// </summary>
    TreeItem _lastAccentedItem;

    /// <summary>
    /// Raised after the explanations are refreshed; the argument is null when the routed event was
    /// not a TreeSelectionEventArgs.
    /// </summary>
    public event Action<TreeSelectionEventArgs> TreeNodeSelected;

    public WhatsWrongDlg()
    {
      InitializeComponent();

      ExplanationsCollection = new ObservableCollection<IExplanationItem>();

      _treeModel = null;

      _treeNodeSelected = new RoutedEventHandler(Tree_NodeSelected);
      // Registers with AddHandler so the routed NodeSelectedEvent from any RegularTreeItem inside
      // this control reaches Tree_NodeSelected.
      AddHandler(RegularTreeItem.NodeSelectedEvent, _treeNodeSelected);

      Loaded += new RoutedEventHandler(WhatsWrongDlg_Loaded);
    }

    protected void WhatsWrongDlg_Loaded(object sender, RoutedEventArgs e)
    {
      // For example, a Language value of en gives whatswrong_en.db.
      string dbName = string.Format("whatswrong_{0}.db", GuiSettings.Settings.Language);
      string sPath = Path.Combine(DataBaseFolderPath, dbName);

      _dbReader = new WhatsWrongDBReader(sPath);

      // The tree is bound only when TreeModel was assigned before load; its separator and toolbar
      // commands are hidden first.
      if (_treeModel != null)
      {
        _treeModel.IsTreeSeparatorVisible = false;
        _treeModel.RemoveToolBarCommands();

        _regularTree.DataContext = _treeModel;
      }

      // Shows explanations for a preselected node only if it is a WhatsWrongTreeItem with a
      // nonzero database id.
      if (_treeModel != null && _treeModel.CurrentlySelectedNode != null)
      {
        WhatsWrongTreeItem currItem = _treeModel.CurrentlySelectedNode as WhatsWrongTreeItem;

        if (currItem != null)
        {
          if (currItem.DataBaseId != 0)
          {
            FillExplanationDataFromTreeItem(currItem);
          }
        }
      }

      _regularTree.SetKeyboardFocusOnSelectedItem();
    }

    private void Tree_NodeSelected(object sender, RoutedEventArgs e)
    {
      // Marks the routed event handled so ancestor elements do not process it again.
      e.Handled = true;

      // Cleared first so the list shows only the new node's entries. A node that is not a
      // WhatsWrongTreeItem leaves the list empty.
      ExplanationsCollection.Clear();

      TreeSelectionEventArgs args = e as TreeSelectionEventArgs;
      if (args != null)
      {
        FillExplanationDataFromTreeItem(args.NodeModelItem as WhatsWrongTreeItem);
        SetAccentToItem(args.NodeModelItem);

      }

      // Reads the delegate once, so an unsubscribe between the null check and the call cannot make
      // it null.
      Action<TreeSelectionEventArgs> handler = Volatile.Read(ref TreeNodeSelected);
      if (handler != null)
      {
        handler(args);
      }
    }

    public void SelectTreeItem(BaseTreeItem item)
    {
      if (item != null)
      {
        item.SetIsSelected(true, false);
        SetAccentToItem(item);
      }
    }

    private void SetAccentToItem(BaseTreeItem item)
    {
      if (_lastAccentedItem != null)
        _lastAccentedItem.IsAccented = false;

      _lastAccentedItem = item as TreeItem;
      _lastAccentedItem.IsAccented = true;
    }

    private void HelpLinkButton_Click(object sender, RoutedEventArgs e)
    {
      ExplanationLinkItem curr = (sender as LinkLabelControl).DataContext as ExplanationLinkItem;
      if (curr != null)
      {
        // The link's HelpId is added to a fixed base before the cast to HelpCommandOffset.
        GuiCommands.DialogHelp.Execute((HelpCommandOffset)(196608 + curr.HelpId));
      }
    }

    /// <summary>
    /// Appends up to four entries in a fixed order: description, image preview, fix text, link.
    /// Each is added only if its string is non-empty, and none are added when the returned id is
    /// not positive.
    /// </summary>
    private void FillExplanationDataFromTreeItem(WhatsWrongTreeItem item)
    {
      if (item != null)
      {
        var dbItem = _dbReader.GetDataById(item.DataBaseId);

        if (dbItem.id > 0)
        {
          if (!string.IsNullOrEmpty(dbItem.description))
          {
            ExplanationsCollection.Add(new ExplanationTextItem(dbItem.description, char.ConvertFromUtf32(0xF6C3)));
          }

          if (!string.IsNullOrEmpty(dbItem.image))
          {
            // Image names are resolved relative to the database folder.
            ExplanationsCollection.Add(new ExplanationPreviewItem(Path.Combine(DataBaseFolderPath, dbItem.image)));
          }

          if (!string.IsNullOrEmpty(dbItem.fix))
          {
            ExplanationTextItem explanationTextItem = new ExplanationTextItem(dbItem.fix, char.ConvertFromUtf32(0xE93B));
            // Gives the fix entry its own background; the as-cast yields null if the resource is
            // not a Brush.
            explanationTextItem.ItemBackground = FindResource("WhatsWrongFixItemBackgroundBrush") as System.Windows.Media.Brush;

            ExplanationsCollection.Add(explanationTextItem);
          }

          if (!string.IsNullOrEmpty(dbItem.link))
          {
            ExplanationsCollection.Add(new ExplanationLinkItem(dbItem.link, dbItem.linkId));
          }
        }
      }
    }

    public BaseTreeModel TreeModel
    {
      get
      {
        return _treeModel;
      }
      set
      {
        _treeModel = value;
      }
    }

    #region IBaseDialogControl realization

    /// <summary>
    /// Each button handler returns true unconditionally.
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

    }

    public virtual object GetData()
    {
      // Returns the bound tree model, or null if TreeModel was not set before Loaded.
      return _regularTree.DataContext as object;
    }

    public virtual UIElement GetElementToFocus()
    {
      return null;
    }

    public void OnParentNotify(IntPtr wParam, IntPtr lParam)
    {

    }
    #endregion

    public ObservableCollection<IExplanationItem> ExplanationsCollection { get; private set; }

    /// <summary>
    /// Folder for both the database file and the preview images.
    /// </summary>
    public String DataBaseFolderPath
    {
      get;
      set;
    }

    public RoutedEventHandler _treeNodeSelected
    {
      get;
      set;
    }
  }
}
