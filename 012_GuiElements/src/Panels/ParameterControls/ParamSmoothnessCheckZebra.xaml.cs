/*
 * Code-behind for a parameter panel with five numeric settings (transparency, black rate, blur
 * rate, frequency, turn rate) plus a color box, all reporting edits through one routed NEW_VALUE
 * command. Validators are set in the constructor, and Enter handling is wired on Loaded, where the
 * model is also read from DataContext. Dependency property changes and color changes both go
 * through SendNewValue. It raises the command only once the control is loaded, every editor is
 * valid and the model allows events.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Panels.ParameterControls
{
   internal partial class ParamSmoothnessCheckZebra : GroupsPanelControlGrid
   {
      #region Dependency properties
      public static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register(nameof( Transparency ), typeof( double ), typeof( ParamSmoothnessCheckZebra ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty BlackRateProperty = DependencyProperty.Register(nameof( BlackRate ), typeof( double ), typeof( ParamSmoothnessCheckZebra ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty BlurRateProperty = DependencyProperty.Register(nameof( BlurRate ), typeof( double ), typeof( ParamSmoothnessCheckZebra ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty FrequencyProperty = DependencyProperty.Register(nameof( Frequency ), typeof( double ), typeof( ParamSmoothnessCheckZebra ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty TurnRateProperty = DependencyProperty.Register(nameof( TurnRate ), typeof( double ), typeof( ParamSmoothnessCheckZebra ), new UIPropertyMetadata( 0.0 ) );
      #endregion

      #region Internal fields
      /// <summary>
      /// Null until Loaded, or when DataContext is not a ParamSmoothnessCheckZebraModel;
      /// SendNewValue then sends nothing.
      /// </summary>
      private ParamSmoothnessCheckZebraModel _model;
      #endregion

      public ParamSmoothnessCheckZebra()
      {
         // Registered before InitializeComponent so the markup can resolve this key as it loads.
         Resources.Add( "sphereMesh", Tesselate.Create( 100, 100, 300 ) );
         InitializeComponent();

         Transparency_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );
         BlackRate_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );
         BlurRate_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );
         // Frequency is the only editor whose lower bound is 1 instead of 0.
         Frequency_Edit.Validator = new NumericRangeValidator( 1, 100, "[0-9]{1,3}", ".*" );
         TurnRate_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );

         Loaded += Control_Loaded;
         Unloaded += Control_Unloaded;
      }

      #region Properties
      public double Transparency
      {
         get => (double) GetValue( TransparencyProperty );
         set => SetValue( TransparencyProperty, value );
      }
      public double BlackRate
      {
         get => (double) GetValue( BlackRateProperty );
         set => SetValue( BlackRateProperty, value );
      }
      public double BlurRate
      {
         get => (double) GetValue( BlurRateProperty );
         set => SetValue( BlurRateProperty, value );
      }
      public double Frequency
      {
         get => (double) GetValue( FrequencyProperty );
         set => SetValue( FrequencyProperty, value );
      }
      public double TurnRate
      {
         get => (double) GetValue( TurnRateProperty );
         set => SetValue( TurnRateProperty, value );
      }
      #endregion

      /// <summary>
      /// Only the five value properties trigger a send; other property changes just go to the base
      /// handler.
      /// </summary>
      protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
      {
         base.OnPropertyChanged( e );

         if ( e.Property == TransparencyProperty
            || e.Property == BlackRateProperty
            || e.Property == BlurRateProperty
            || e.Property == FrequencyProperty
            || e.Property == TurnRateProperty )
            SendNewValue();
      }

      #region Event handlers
      private void Control_Loaded( object sender, RoutedEventArgs e )
      {
         Transparency_Edit.KeyDown += OnKeyDown;
         BlackRate_Edit.KeyDown += OnKeyDown;
         BlurRate_Edit.KeyDown += OnKeyDown;
         Frequency_Edit.KeyDown += OnKeyDown;
         TurnRate_Edit.KeyDown += OnKeyDown;
         _model = DataContext as ParamSmoothnessCheckZebraModel;
      }

      /// <summary>
      /// Undoes exactly the subscriptions made in Control_Loaded, so repeated load cycles do not
      /// stack handlers.
      /// </summary>
      private void Control_Unloaded( object sender, RoutedEventArgs e )
      {
         Transparency_Edit.KeyDown -= OnKeyDown;
         BlackRate_Edit.KeyDown -= OnKeyDown;
         BlurRate_Edit.KeyDown -= OnKeyDown;
         Frequency_Edit.KeyDown -= OnKeyDown;
         TurnRate_Edit.KeyDown -= OnKeyDown;
      }

      /// <summary>
      /// Color changes arrive as an event rather than through OnPropertyChanged, so this calls
      /// SendNewValue directly under the same gates.
      /// </summary>
      private void ColorBox_ColorChanged( object sender, RoutedEventArgs e )
      {
         SendNewValue();
      }

      /// <summary>
      /// Raises CommandExecutedEvent with NEW_VALUE, the model Id and 0 only when the control is
      /// loaded, all editors are valid, a model is present and IsEnableEvent is true. Otherwise the
      /// change is dropped.
      /// </summary>
      private void SendNewValue()
      {
         if ( IsLoaded && IsValid() )
            if ( _model != null && _model.IsEnableEvent() )
               RaiseEvent( new RoutedEventArgs( Property.CommandExecutedEvent, new ProcessCommandParams( ProcessMessages.NEW_VALUE, _model.Id, 0 ) ) );
      }
      /// <summary>
      /// Enter moves focus to the host only when the text is valid, and Enter is swallowed either
      /// way.
      /// </summary>
      private void OnKeyDown( object sender, KeyEventArgs e )
      {
         if ( e.Key == Key.Return )
         {
            var editSender = sender as SpinControl;
            if ( editSender != null && editSender.Validator.IsValid )
               RaiseEvent( new RoutedEventArgs( Utils.Events.RoutedEvents.FocusMDIHostEvent ) );
            e.Handled = true;
         }
      }
      /// <summary>
      /// An empty or invalid editor that loses focus is reset to TextBeforeEdit. The cast expects
      /// the NumericRangeValidator the constructor assigned.
      /// </summary>
      private void Edit_LostKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
      {
         if ( sender is SpinControl editSender )
         {
            var spinControlValidator = (NumericRangeValidator) editSender.Validator;
            if ( string.IsNullOrEmpty( editSender.Text ) || ( !spinControlValidator.IsValid ) )
               editSender.Text = editSender.TextBeforeEdit;
         }
      }
      /// <summary>
      /// Swallows wheel events so they go no further along their route.
      /// </summary>
      private void OnMouseWheel( object sender, MouseWheelEventArgs e )
      {
         e.Handled = true;
      }
      #endregion

      #region Private members
      /// <summary>
      /// True before load. After load, true only if all five validators pass.
      /// </summary>
      private bool IsValid()
      {
         var res = true;
         if ( IsLoaded )
            res = Transparency_Edit.Validator.IsValid
               && BlackRate_Edit.Validator.IsValid
               && BlurRate_Edit.Validator.IsValid
               && Frequency_Edit.Validator.IsValid
               && TurnRate_Edit.Validator.IsValid;
         return res;
      }
      #endregion
   }
}
