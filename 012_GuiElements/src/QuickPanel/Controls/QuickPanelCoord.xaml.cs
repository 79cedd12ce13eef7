/*
 * Keeps two text boxes in sync with the X and Y coordinate of the model in the DataContext, while
 * letting the user type freely without pushing partial input into the model. CoordGotFocus drops
 * both bindings and keeps the shown text, so typing changes only the box. Return, Escape or losing
 * keyboard focus rebinds the box two-way and puts the typed text back. On a key, UpdateCoordValue
 * then writes the value to the model and raises the command event when it differs.
 */
using GuiElements.QuickPanel.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.QuickPanel.Controls
{
  internal partial class QuickPanelCoord : UserControl
  {
    public QuickPanelCoord()
    {
      InitializeComponent();
      // Unloaded clears both Text bindings so the boxes stop holding the DataContext as their
      // binding source.
      Unloaded += QuickPanelCoord_Unloaded;
    }

    private void QuickPanelCoord_Unloaded(object sender, RoutedEventArgs e)
    {
      BindingOperations.ClearBinding(_XCoord, TextBox.TextProperty);
      BindingOperations.ClearBinding(_YCoord, TextBox.TextProperty);
    }

    private void CoordX_TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if(e.Key == Key.Return || e.Key == Key.Escape)
      {
        TextBox textbox = sender as TextBox;
        string sourceText = textbox.Text;

        // Rebinding makes the binding write the model value into Text, which is why the typed text
        // is saved first and set again afterwards. TextBox.Text updates its source on LostFocus by
        // default, so setting Text here does not yet change the model.
        Binding b = new Binding("CoordX")
        {
          Source = this.DataContext,
          Mode = BindingMode.TwoWay,
        };
        _XCoord.SetBinding(TextBox.TextProperty, b);
        _XCoord.Text = sourceText;

        // Both Return and Escape commit. For example, with CoordX 10 and "12.5" typed, if that
        // converts to 12.5, the values differ and the model is updated. Typing "10" leaves the
        // model alone and raises no event.
        UpdateCoordValue(textbox, GuiUtils.FormatValue.ConvertToDouble(textbox.Text), ((QuickPanelCoordModel)this.DataContext).CoordX);

        e.Handled = true;
      }
    }

    private void CoordY_TextBox_KeyDown(object sender, KeyEventArgs e)
    {
      if(e.Key == Key.Return || e.Key == Key.Escape)
      {
        TextBox textbox = sender as TextBox;
        string sourceText = textbox.Text;

        Binding b = new Binding("CoordY")
        {
          Source = this.DataContext,
          Mode = BindingMode.TwoWay,
        };
        _YCoord.SetBinding(TextBox.TextProperty, b);
        _YCoord.Text = sourceText;

        UpdateCoordValue(textbox, GuiUtils.FormatValue.ConvertToDouble(sourceText), ((QuickPanelCoordModel)DataContext).CoordY);

        e.Handled = true;
      }
    }

    /// <summary>
    /// The new value is compared with the model's current value before anything is written, so an
    /// unchanged entry neither updates the source nor fires the command.
    /// </summary>
    private void UpdateCoordValue(TextBox textbox, double newValue, double oldValue)
    {
      if(newValue != oldValue)
      {
        BindingExpression b = BindingOperations.GetBindingExpression(textbox, TextBox.TextProperty);
        if(b != null)
        {
          // Pushes the restored text through the new two-way binding into the model right away,
          // instead of waiting for focus to leave the box.
          b.UpdateSource();
        }

        QuickPanelCoordModel quickPanelProp = DataContext as QuickPanelCoordModel;

        // Raises the model's Command as a routed CommandExecutedEvent from this control so
        // ancestors can act on the changed coordinate.
        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, quickPanelProp.Command));
      }
    }

    private void CoordGotFocus()
    {
      string xCoord = _XCoord.Text;
      BindingOperations.ClearBinding(_XCoord, TextBox.TextProperty);
      _XCoord.Text = xCoord;

      string yCoord = _YCoord.Text;
      BindingOperations.ClearBinding(_YCoord, TextBox.TextProperty);
      _YCoord.Text = yCoord;
    }

    /// <summary>
    /// Rebinds both boxes in the same save, bind and restore order as the key handlers, so text
    /// typed but not confirmed is still shown after focus leaves. ScrollToHome shows the start of
    /// long values.
    /// </summary>
    private void QuickPanelCoord_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      string xCoord = _XCoord.Text;
      Binding b = new Binding("CoordX")
      {
        Source = this.DataContext,
        Mode = BindingMode.TwoWay,
      };
      _XCoord.SetBinding(TextBox.TextProperty, b);
      _XCoord.Text = xCoord;

      string yCoord = _YCoord.Text;
      Binding b2 = new Binding("CoordY")
      {
        Source = this.DataContext,
        Mode = BindingMode.TwoWay,
      };
      _YCoord.SetBinding(TextBox.TextProperty, b2);
      _YCoord.Text = yCoord;

      _XCoord.ScrollToHome();
      _YCoord.ScrollToHome();
    }
  }
}
