using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.Panels;
using GuiElements.UIControls;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
  internal partial class DigitalCell: RegExTextBox, IPropertyCell
  {
    public static RoutedEvent SpinValueChangedEvent;

    #region  Свойства зависимостей
    public static readonly DependencyProperty ValueProperty;
    public static readonly DependencyProperty SpinProperty;
    #endregion

    #region  Параметры цифровой ячейки
    private TextBlock _text;
    private ScrollViewer _contentHost;
    private ToolButton _additionalButton;
    private bool _isEditMode;
    private double _undoValue;
    private PropertyCellDigitalModel _model;
    private readonly KeyEventHandler _keyDownHandler;
    private bool _lockUpdateText;
    private bool _lockUpdateValue;
    #endregion

    #region  События
    public event RoutedEventHandler SpinValueChanged
    {
      add
      {
        AddHandler(SpinValueChangedEvent, value);
      }
      remove
      {
        RemoveHandler(SpinValueChangedEvent, value);
      }
    }
    #endregion

    #region  Видимые свойства

    /// <summary>Значение ячейки</summary>
    public double Value
    {
      get => (double)GetValue(ValueProperty);

      set => SetValue(ValueProperty, value);
    }

    /// <summary>Шаг спина</summary>
    public double Spin
    {
      get => (double)GetValue(SpinProperty);

      set => SetValue(SpinProperty, value);
    }

    #endregion
    #region  Конструкторы
    static DigitalCell()
    {
      SpinValueChangedEvent = EventManager.RegisterRoutedEvent("BubblingValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DigitalCell));

      // NaN as the default means "no value" and is shown as empty text.
      ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(DigitalCell), new UIPropertyMetadata(double.NaN));
      SpinProperty = DependencyProperty.Register("Spin", typeof(double), typeof(DigitalCell), new UIPropertyMetadata(0.1));
    }

    public DigitalCell()
    {
      _isEditMode = false;
      _keyDownHandler = OnKeyDownEvent;

      InitializeComponent();
    }
    #endregion

    #region  Методы

    /// <summary>Вызывается по изменению значения свойства зависимостей в контроле или при изменении значения свойства
    /// DataContext. Переопределён так как необходимо реагировать на то, что реальный источник данных изменяет своё значение.</summary>
    /// <param name="e">Состояние объекта со свойствами</param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      if(e.Property == DataContextProperty)
      {
        _model = DataContext as PropertyCellDigitalModel;
      }
      else if(e.Property == ValueProperty)
      {
        UpdateTextByValue();
      }
    }

    /// <summary>Вызывается когда свойство текста ячейки получило новое значение. Переопределён так как необходимо
    /// синхронизировать свойства Text и Value контрола.</summary>
    /// <param name="e">Данные об изменении текста</param>
    protected override void OnTextChanged(TextChangedEventArgs e)
    {
      base.OnTextChanged(e);

      UpdateValueByText();
    }

    /// <summary>Вызывается при двойном нажатии кнопки мыши. Переопределён так как необходимо перевести элемент в
    /// состояние редактирования.</summary>
    /// <param name="e">Данные об нажатии</param>
    protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
    {
      base.OnMouseDoubleClick(e);

      if(!IsEditMode)
      {
        // The null-model case is let through here, but the IsEditMode setter still rejects it.
        if((_model?.IsEnabled ?? false ) && _model?.IsReadOnlyTreeNode == false || _model == null )
        {
          IsEditMode = true;
        }
      }
    }

    /// <summary>Вызывается когда данный элемент теряет клавиатурный фокус предварительно произошедший события lost
    /// focus на родительских элемнтах. Переопределён так как необходимо завершить редактирование элемента.</summary>
    /// <param name="e">Состояние объекта с переключением фокуса</param>
    protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
    {
      base.OnLostKeyboardFocus(e);

      if(IsEditMode)
      {
        // ((ContextMenu)e.NewFocus).PlacementTarget == this, контекстное меню на ячейке
        if((e.NewFocus as ContextMenu)?.PlacementTarget != this)
        {
          if(Validator.IsValid)
          {
            CommitEdit();
          }
          else
          {
            Value = _undoValue;
          }
          // The text is rewritten in canonical form, because committing an unchanged value leaves
          // the user's raw text in place.
          UpdateTextByValue();

          IsEditMode = false;
        }
      }
    }

    /// <summary>Вызывается когда клавиша нажата, в то время как контроль имеет фокус. Переопределён так как в
    /// некоторых случаях необходимо перехватывать событие и выполнять собственную обработку.</summary>
    /// <param name="e">Состояния клавиатуры и клавиши, с которой связанно событие</param>
    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      switch(e.Key)
      {
        case Key.Escape:
          // Выход из режима с отменой изменений.
          if(IsEditMode)
          {
            e.Handled = true;

            Value = _undoValue;

            IsEditMode = false;
          }
          else
          {
            base.OnPreviewKeyDown(e);
          }
          break;
        case Key.Tab:
        case Key.Return:
          // Выход из режима с сохранением изменений.
          if(IsEditMode)
          {
            if (Validator.IsValid)
            {
              e.Handled = true;

              // The text is normalised before the commit, which leaves edit mode. If the value is
              // invalid, the key passes on unhandled and editing stays open.
              UpdateTextByValue();

              CommitEdit();
            }
            else
            {
              base.OnPreviewKeyDown(e);
            }
          }
          break;
        case Key.F2:
          // Переход в режим редактирования. Сочетание клавиш используются в обычной таблице Excel.
          // При этом во(в) время редактирования текста событие необходимо передать родителю, чтобы тот мог
          // перехватить исключительные комбинации клавиш и мог выполнить свои действия.
          if(IsEditMode)
          {
            base.OnPreviewKeyDown(e);
          }
          else
          {
            e.Handled = true;
            IsEditMode = true;
          }
          break;
        case Key.Up:
          if(IsEditMode)
          {
            if(!IsReadOnly)
            {
              ApplySpinValue(Spin);
            }
            e.Handled = true;
          }
          else
          {
            base.OnPreviewKeyDown(e);
          }
          break;
        case Key.Down:
          if(IsEditMode)
          {
            if(!IsReadOnly)
            {
              ApplySpinValue(-Spin);
            }
            e.Handled = true;
          }
          else
          {
            base.OnPreviewKeyDown(e);
          }
          break;
        default:
          // При вводе числовых символов ещё не в режиме редактирования необходимо перейти в этот режим и обработать событие.
          // В противном случае отправляем @e, чтобы родительский контейнер мог обработать событие.
          // Такой случай воспроизводится в элементе TreeGrid.PropertiesTree
          if(!IsEditMode)
          {
            // D0-D9, NumPad0-NumPad9
            if((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
              // A digit typed outside edit mode opens editing and then falls through to the base
              // handler, so the digit itself reaches the text box.
              IsEditMode = true;
            }
          }
          if(IsEditMode)
          {
            base.OnPreviewKeyDown(e);
          }
          else
          {
            // Other keys outside edit mode are marked handled so the text box does not change text
            // that is not being edited.
            e.Handled = true;
          }
          break;
      }
    }

    /// <summary>Вызывается, когда повернулось колесико мыши. Переопределён так как в
    /// некоторых случаях необходимо перехватывать событие и выполнять собственную обработку.</summary>
    /// <param name="e">Данные возникшие во время события MouseWheel.</param>
    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
      // Outside edit mode the wheel is not handled at all, so it can scroll the surrounding tree.
      if(_isEditMode)
      {
        base.OnMouseWheel(e);
        if(IsKeyboardFocused && !IsReadOnly)
        {
          ApplySpinValue(e.Delta > 0 ? Spin : -Spin);
        }
        // In edit mode the wheel is always marked handled, so a read-only or unfocused cell still
        // does not scroll its container.
        e.Handled = true;
      }
    }

    /// <summary>Вызывается при каждом изменении имени внутри System.Windows.Controls.Control.Template.</summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _text = GetTemplateChild("PART_Text") as TextBlock;
      _contentHost = GetTemplateChild("PART_ContentHost") as ScrollViewer;
      _additionalButton = GetTemplateChild("PART_AdditionalButton") as ToolButton;
    }

    /// <summary>Вызывается после того как элемент инициирован. Переопределён для подписки на события загрузки и
    /// удаления ячейки.</summary>
    /// <param name="e">Данные события</param>
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);

      Loaded += DigitalCell_Loaded;
      Unloaded += DigitalCell_Unloaded;
    }

    #endregion

    #region  Обработчики событий
    private void DigitalCell_Loaded(object sender, RoutedEventArgs e)
    {
      // NaN resets Height to auto, so the parent's layout decides the row height.
      Height = double.NaN; // Высоту устанавливает родитель, в этом объекте будет виден только способ растянуть(двойной щелчок по границе)
      // handledEventsToo is true so PageUp and PageDown still arrive here after an inner element
      // has marked them handled.
      AddHandler(KeyDownEvent, _keyDownHandler, true);

      // The button is wired only for a live DataContext. A container being recycled gets
      // BindingOperations.DisconnectedSource.
      if(_additionalButton != null && DataContext != BindingOperations.DisconnectedSource)
      {
        _additionalButton.Click+= AdditionalButton_Click;
        // The Uid is derived from the cell's own Uid, so it is unique for each cell.
        _additionalButton.Uid = Uid + "_AdditionalButton";
      }
    }

    private void DigitalCell_Unloaded(object sender, RoutedEventArgs e)
    {
      RemoveHandler(KeyDownEvent, _keyDownHandler);

      if(_additionalButton != null)
      {
        _additionalButton.Click -= AdditionalButton_Click;
      }
    }

    private void OnKeyDownEvent(object sender, KeyEventArgs e)
    {
      if( e.Key == Key.PageUp || e.Key == Key.PageDown )
      {
        if(!IsEditMode)
        {
          // Outside edit mode the handled flag is cleared and OnKeyDown is run again, so the page
          // keys reach the base handling.
          e.Handled = false;
          OnKeyDown(e);
        }
      }
    }

    /// <summary>Вызывается при клике по кнопочке. Необходимо вызвать событие
    /// CellAdditionalButtonClickEvent.</summary>
    /// <param name="sender">Объект инициализирующий событие</param>
    /// <param name="e">Данные события</param>
    private void AdditionalButton_Click(object sender, RoutedEventArgs e)
    {
      Keyboard.Focus(this);

      // The tree is notified only when no keyboard modifier is held and a model exists. Keyboard
      // focus is taken first either way.
      if(_model != null && !PropertyCell.HasKeyboardModifiers())
      {
        RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.CellAdditionalButtonClickEvent, _model.NodeModel.NodeData, _model.CellId));
      }
    }
    #endregion

    #region  Приватные методы

    /// <summary>Вызывает генерацию события EditCommittedEvent, если изменилось значение</summary>
    private void TriggerEditCommittedEvent()
    {
      // The event is raised only when the value really changed, judged by FormatValue.IsDifferent
      // rather than exact equality, so a commit without a change reports nothing.
      if(_model != null && FormatValue.IsDifferent(Value, _undoValue))
      {
        RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.EditCommittedEvent, _model.NodeModel.NodeData, _model.CellId));
      }
    }

    /// <summary>Применение увеличения или уменьшения числового значения. При значение данных не равных, присваивает значение и вызывает генерацию события.</summary>
    /// <param name="spinValue">Число которое прибавится или отнимится.</param>
    private void ApplySpinValue(double spinValue)
    {
      // Modifiers are compared for equality, so Shift or Ctrl pressed together with another
      // modifier leaves the step unscaled.
      if(Keyboard.Modifiers == ModifierKeys.Shift)
      {
        spinValue *= Constants.MultiplierShiftSpin;
      }
      else if(Keyboard.Modifiers == ModifierKeys.Control)
      {
        spinValue *= Constants.MultiplierCtrlSpin;
      }

      // An empty cell (NaN) takes the step itself as its new value. For example, with a spin of
      // 0.1, Up on an empty cell gives 0.1 rather than NaN.
      double newValue = spinValue;
      if(!double.IsNaN(Value))
      {
        newValue += Value;
      }

      if(FormatValue.IsDifferent(Value, newValue))
      {
        Value = newValue;

        // The true flag marks a change made by spinning. UpdateValueByText raises the same event
        // with false for typed text.
        RaiseEvent(new SpinControlEventArgs(SpinValueChangedEvent, true));
      }
    }

    /// <summary>Обновить текст, на соответствующую ему значению.</summary>
    private void UpdateTextByValue()
    {
      if(!_lockUpdateText)
      {
        // Text is written under _lockUpdateValue so the resulting OnTextChanged does not parse the
        // formatted text back into Value and loop between the two properties.
        _lockUpdateValue = true;

        if(double.IsNaN(Value))
        {
          Text = string.Empty;
        }
        else
        {
          Text = FormatValue.FormatDouble(Value, AllowPositiveSignValue);
        }

        _lockUpdateValue = false;
      }
    }

    /// <summary>Обновить значение, на соответствующее ему тексту.</summary>
    private void UpdateValueByText()
    {
      if(!_lockUpdateValue)
      {
        double newValue = FormatValue.ConvertToDouble(Text);
        if(FormatValue.IsDifferent(newValue, Value))
        {
          // Value is set while _lockUpdateText is raised so OnPropertyChanged does not reformat
          // the text the user is typing; otherwise input like "1." would be rewritten on every
          // keystroke.
          _lockUpdateText = true;

          Value = newValue;

          _lockUpdateText = false;

          RaiseEvent(new SpinControlEventArgs(SpinValueChangedEvent, false));
        }
      }
    }
    #endregion

    #region IPropertyCell

    /// <summary>Есть ли режим редактирования</summary>
    public bool IsEditMode
    {
      get => _isEditMode;

      set
      {
        // The requested state is granted only when a model exists, is enabled and its tree node is
        // not read-only. With no DataContext model, edit mode is always refused, even though the
        // double-click check lets a null model through.
        _isEditMode = value && (_model?.IsEnabled ?? false) && _model?.IsReadOnlyTreeNode == false;

        if(_isEditMode)
        {
          // The value on entry is kept for Escape, for an invalid commit on focus loss, and for
          // the changed-value test in TriggerEditCommittedEvent.
          _undoValue = Value;
          // _text and _contentHost come from the template, so edit mode must not be switched on
          // before OnApplyTemplate has found both parts.
          _text.Visibility = System.Windows.Visibility.Collapsed;

          _contentHost.Visibility = System.Windows.Visibility.Visible;
          _contentHost.Focus();

          SelectAll();
        }
        else
        {
          SelectionLength = 0;
          _contentHost.Visibility = System.Windows.Visibility.Collapsed;
          _text.Visibility = System.Windows.Visibility.Visible;
        }
      }
    }

    /// <summary>Метод вызывается после создания ячейки и обновления всех параметров, иначе ячейка не получит фокус.</summary>
    public void FocusCell()
    {
      Keyboard.Focus(this);
    }

    /// <summary>Выход из режима редактирования и сохранение изменений. Вызывает генерацию события EditCommittedEvent.</summary>
    public void CommitEdit()
    {
      // Edit mode is left before the event is raised, so handlers see the cell already out of
      // editing. _undoValue still holds the value from entry, so the comparison is against the
      // pre-edit value.
      IsEditMode = false;
      // Генерация событий изменения текста уже есть, а когда значение поступает извне то событию быть как правило не нужно.
      // Кроме этого при переходе по элементам с нажатием клавиш перестают возникать не нужные события.
      TriggerEditCommittedEvent();
    }
    #endregion

    public bool AllowPositiveSignValue { get; set; }
  }
}
