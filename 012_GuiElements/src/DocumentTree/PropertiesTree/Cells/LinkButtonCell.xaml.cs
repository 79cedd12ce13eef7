/*
 * A WPF cell for a properties tree that shows a link-style label and, when its template supplies
 * one, an extra tool button. The cell keeps its DataContext as a link-button model. A click on the
 * label or on the extra button raises a routed event from the cell that carries the node data and
 * the cell id. The extra button is looked up when the template is applied, subscribed on Loaded
 * and unsubscribed on Unloaded. The editing members do nothing, because the cell never enters edit
 * mode.
 */
namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Windows.Media.Animation;
  using UIControls;
  using GuiElements.DocumentTree.PropertiesTree.Models;

  /// <summary>
  /// Interaction logic for LinkButtonCell.xaml
  /// </summary>
  internal partial class LinkButtonCell : LinkLabelControl, IPropertyCell
  {
    private PropertyCellLinkButtonModel _model = null;
    private ToolButton _additionalButton = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="LinkButtonCell"/> class.
    /// </summary>
    public LinkButtonCell()
    {
      this.InitializeComponent();
    }

    /// <inheritdoc/>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      if (e.Property == FrameworkElement.DataContextProperty)
      {
        // Re-read on every DataContext change; a context of any other type leaves _model null.
        _model = this.DataContext as PropertyCellLinkButtonModel;
      }
    }

    /// <inheritdoc/>
    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
      base.OnPreviewMouseRightButtonDown(e);

      // A right-button press also moves keyboard focus onto the cell.
      Keyboard.Focus(this);
    }

    /// <inheritdoc/>
    protected override void OnClick()
    {
      base.OnClick();

      // The event is raised only when the model is enabled, the node is not read-only and no
      // keyboard modifier is held.
      if (_model.IsEnabled &&
          !_model.IsReadOnlyTreeNode &&
          PropertyCell.HasKeyboardModifiers() == false)
      {
        this.RaiseEvent(
          new PropertyNodeEventArgs(
            PropertiesTree.CellButtonClickEvent,
            _model.NodeModel.NodeData,
            _model.CellId));
      }
    }

    /// <inheritdoc/>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Null when the template has no part of that name or the part is not a ToolButton, and the
      // Loaded and Unloaded handlers then do nothing.
      _additionalButton = this.GetTemplateChild("PART_AdditionalButton") as ToolButton;
    }

    /// <inheritdoc/>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      this.Loaded += new RoutedEventHandler(LinkButtonCell_Loaded);
      this.Unloaded += new RoutedEventHandler(LinkButtonCell_Unloaded);
    }

    #region Private Event Methods

    /// <summary>
    /// Pairs with LinkButtonCell_Unloaded, which removes the Click handler added here.
    /// </summary>
    private void LinkButtonCell_Loaded(object sender, RoutedEventArgs e)
    {
      // Wiring is skipped for BindingOperations.DisconnectedSource, the WPF marker for a container
      // detached from its data item. The button's Uid is derived from the cell's, so "Cell1" gives
      // "Cell1_AdditionalButton".
      if (_additionalButton != null &&
          this.DataContext != BindingOperations.DisconnectedSource)
      {
        _additionalButton.Click += new RoutedEventHandler(AdditionalButton_Click);
        _additionalButton.Uid = this.Uid + "_AdditionalButton";
      }
    }

    private void LinkButtonCell_Unloaded(object sender, RoutedEventArgs e)
    {
      if (_additionalButton != null)
      {
        _additionalButton.Click -= new RoutedEventHandler(AdditionalButton_Click);
      }
    }

    private void AdditionalButton_Click(object sender, RoutedEventArgs e)
    {
      // At this point additional button has to have keyboard focus
      // otherwise it won't be handled by Trigger where IsFocused True
      // is the condition to show additional button
      Keyboard.Focus(this);

      // Unlike OnClick, this path checks only for a model and for modifier keys, not IsEnabled or
      // read-only state.
      if (_model != null &&
          PropertyCell.HasKeyboardModifiers() == false)
      {
        this.RaiseEvent(
          new PropertyNodeEventArgs(
            PropertiesTree.CellAdditionalButtonClickEvent,
            _model.NodeModel.NodeData,
            _model.CellId));
      }
    }

    #endregion Private Event Methods

    #region IPropertyCell Members

    // ReadOnly cell
    public bool IsEditMode
    {
      // Always false and the setter ignores its value, so this cell never switches into editing.
      get { return false; }
      set { /* Do nothing */ }
    }

    public void FocusCell()
    {
      Keyboard.Focus(this);
    }

    /// <summary>
    /// There is nothing to commit, since editing never starts.
    /// </summary>
    public void CommitEdit()
    {
      // Do nothing
    }

    #endregion IPropertyCell Members
  }
}
