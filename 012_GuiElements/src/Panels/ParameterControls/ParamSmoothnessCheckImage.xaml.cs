/*
 * Code-behind for a parameter panel that edits six numeric values (transparency, turn rate,
 * horizontal and vertical shift and scale) through editor controls and reports changes upward as a
 * routed command. The constructor builds a mesh resource and attaches range validators. On Loaded
 * it subscribes Enter handling and reads the model from DataContext. A change to any of the six
 * dependency properties goes through SendNewValue, which raises a NEW_VALUE command only once the
 * control is loaded, every editor is valid and the model allows events.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Panels.ParameterControls
{
   internal partial class ParamSmoothnessCheckImage : GroupsPanelControlGrid
   {
      #region Dependency properties
      /// <summary>
      /// Six double dependency properties, each defaulting to 0.0. OnPropertyChanged turns a change
      /// of any of them into a NEW_VALUE notification.
      /// </summary>
      public static readonly DependencyProperty TransparencyProperty = DependencyProperty.Register(nameof( Transparency ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty TurnRateProperty = DependencyProperty.Register(nameof( TurnRate ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty HorizontalShiftProperty = DependencyProperty.Register(nameof( HorizontalShift ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty HorizontalScaleProperty = DependencyProperty.Register(nameof( HorizontalScale ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty VerticalShiftProperty = DependencyProperty.Register(nameof( VerticalShift ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      public static readonly DependencyProperty VerticalScaleProperty = DependencyProperty.Register(nameof( VerticalScale ), typeof( double ), typeof( ParamSmoothnessCheckImage ), new UIPropertyMetadata( 0.0 ) );
      #endregion

      #region Internal fields
      /// <summary>
      /// Read from DataContext in Control_Loaded. It stays null if the context is not a
      /// ParamSmoothnessCheckImageModel, and then SendNewValue sends nothing. It is not refreshed
      /// if DataContext changes while the control is loaded.
      /// </summary>
      private ParamSmoothnessCheckImageModel _model;
      #endregion

      public ParamSmoothnessCheckImage()
      {
         // Added before InitializeComponent so the markup loaded there can resolve the
         // "sphereMesh" key.
         Resources.Add( "sphereMesh", Tesselate.Create( 100, 100, 300 ) );
         InitializeComponent();

         // The shift editors get bounds of -100 and +100 with a pattern that allows a leading
         // minus. The scale editors get 0 and 200, and turn rate and transparency get 0 and 100.
         // IsValid and the key and focus handlers all read these validators.
         HorizontalShift_Edit.Validator = new NumericRangeValidator( -100, +100, "^-?[\\d]{0,3}", ".*" );
         HorizontalScale_Edit.Validator = new NumericRangeValidator( 0, 200, "[0-9]{1,3}", ".*" );
         VerticalShift_Edit.Validator = new NumericRangeValidator( -100, +100, "^-?[\\d]{0,3}", ".*" );
         VerticalScale_Edit.Validator = new NumericRangeValidator( 0, 200, "[0-9]{1,3}", ".*" );
         TurnRate_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );
         Transparency_Edit.Validator = new NumericRangeValidator( 0, 100, "[0-9]{1,3}", ".*" );

         // Key handlers are attached in Loaded and detached in Unloaded, so a control that is
         // unloaded and loaded again holds one subscription per editor.
         Loaded += Control_Loaded;
         Unloaded += Control_Unloaded;
      }

      #region Properties
      public double Transparency
      {
         get => (double) GetValue( TransparencyProperty );
         set => SetValue( TransparencyProperty, value );
      }
      public double HorizontalShift
      {
         get => (double) GetValue( HorizontalShiftProperty );
         set => SetValue( HorizontalShiftProperty, value );
      }
      public double HorizontalScale
      {
         get => (double) GetValue( HorizontalScaleProperty );
         set => SetValue( HorizontalScaleProperty, value );
      }
      public double VerticalShift
      {
         get => (double) GetValue( VerticalShiftProperty );
         set => SetValue( VerticalShiftProperty, value );
      }
      public double VerticalScale
      {
         get => (double) GetValue( VerticalScaleProperty );
         set => SetValue( VerticalScaleProperty, value );
      }
      public double TurnRate
      {
         get => (double) GetValue( TurnRateProperty );
         set => SetValue( TurnRateProperty, value );
      }
      #endregion

      /// <summary>
      /// Calls the base first so normal dependency property handling runs, then forwards only the
      /// six value properties. Changes that arrive before Loaded are dropped by the IsLoaded check
      /// in SendNewValue.
      /// </summary>
      protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
      {
         base.OnPropertyChanged( e );

         if ( e.Property == TransparencyProperty
            || e.Property == TurnRateProperty
            || e.Property == HorizontalShiftProperty
            || e.Property == HorizontalScaleProperty
            || e.Property == VerticalShiftProperty
            || e.Property == VerticalScaleProperty )
            SendNewValue();
      }

      #region Event handlers
      private void Control_Loaded( object sender, RoutedEventArgs e )
      {
         HorizontalShift_Edit.KeyDown += OnKeyDown;
         HorizontalScale_Edit.KeyDown += OnKeyDown;
         VerticalShift_Edit.KeyDown += OnKeyDown;
         VerticalScale_Edit.KeyDown += OnKeyDown;
         TurnRate_Edit.KeyDown += OnKeyDown;
         Transparency_Edit.KeyDown += OnKeyDown;
         _model = DataContext as ParamSmoothnessCheckImageModel;
      }
      private void Control_Unloaded( object sender, RoutedEventArgs e )
      {
         HorizontalShift_Edit.KeyDown -= OnKeyDown;
         HorizontalScale_Edit.KeyDown -= OnKeyDown;
         VerticalShift_Edit.KeyDown -= OnKeyDown;
         VerticalScale_Edit.KeyDown -= OnKeyDown;
         TurnRate_Edit.KeyDown -= OnKeyDown;
         Transparency_Edit.KeyDown -= OnKeyDown;
      }

      /// <summary>
      /// Four gates in order: the control is loaded, every validator is valid, a model is present,
      /// and the model's IsEnableEvent returns true. Only then is CommandExecutedEvent raised with
      /// NEW_VALUE, the model's Id and 0. A change that fails any gate is dropped, not queued.
      /// </summary>
      private void SendNewValue()
      {
         if ( IsLoaded && IsValid() )
            if ( _model != null && _model.IsEnableEvent() )
               RaiseEvent( new RoutedEventArgs( Property.CommandExecutedEvent, new ProcessCommandParams( ProcessMessages.NEW_VALUE, _model.Id, 0 ) ) );
      }
      /// <summary>
      /// On Enter, focus is handed to the host only if the editor's text is valid, but the key is
      /// marked handled either way so Enter goes no further. Other keys pass through untouched.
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
      /// Reverts the editor to TextBeforeEdit when it loses focus while empty or invalid. The cast
      /// needs a NumericRangeValidator, which is what the constructor assigns to every editor.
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
      /// Marks every wheel event handled so it stops travelling along its route here.
      /// </summary>
      private void OnMouseWheel( object sender, MouseWheelEventArgs e )
      {
         e.Handled = true;
      }
      #endregion

      #region Private members
      /// <summary>
      /// Returns true while the control is not loaded. Once loaded, the result is the AND of all
      /// six validators, stopping at the first invalid one.
      /// </summary>
      private bool IsValid()
      {
         var res = true;
         if ( IsLoaded )
            res = HorizontalShift_Edit.Validator.IsValid
               && HorizontalScale_Edit.Validator.IsValid
               && VerticalShift_Edit.Validator.IsValid
               && VerticalScale_Edit.Validator.IsValid
               && TurnRate_Edit.Validator.IsValid
               && Transparency_Edit.Validator.IsValid;
         return res;
      }
      #endregion
   }
}
