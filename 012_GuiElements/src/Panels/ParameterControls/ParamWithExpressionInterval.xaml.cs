/*
 * Code-behind for an expression-interval parameter control that commits its value when Enter is
 * pressed or keyboard focus leaves, asking the model whether a send is allowed. The model is read
 * from DataContext on Loaded, and the key and focus overrides rely on that having run.
 */
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.Utils.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.Panels.ParameterControls
{
   /// <summary>
   /// Interaction logic for ParamWithExpressionInterval.xaml
   /// </summary>
   internal partial class ParamWithExpressionInterval : UserControl
   {
      private ParamWithExpressionIntervalModel _model;

      public ParamWithExpressionInterval()
      {
         InitializeComponent();
         Loaded += OnLoaded;
         Unloaded += OnUnloaded;
      }

      /// <summary>
      /// KeyDown bubbles, so Enter in any child editor reaches here. Enter is marked handled even
      /// when the model blocks sending.
      /// </summary>
      protected override void OnKeyDown( KeyEventArgs e )
      {
         base.OnKeyDown( e );
         if ( e.Key == Key.Return )
         {
            if ( _model.IsAllowedSendNewValue )
            {
               RaiseEvent( new RoutedEventArgs( Property.CommandExecutedEvent,
                  new ProcessCommandParams( ProcessMessages.NEW_VALUE, _model.Id, 0 ) ) );
               RaiseEvent( new RoutedEventArgs( RoutedEvents.FocusMDIHostEvent ) );
            }

            e.Handled = true;
         }
      }

      /// <summary>
      /// LostKeyboardFocus also bubbles up from children. When sending is not allowed, the model
      /// may restore its earlier value instead.
      /// </summary>
      protected override void OnLostKeyboardFocus( KeyboardFocusChangedEventArgs e )
      {
         base.OnLostKeyboardFocus( e );
         if ( _model.IsAllowedSendNewValue )
         {
            RaiseEvent( new RoutedEventArgs( Property.CommandExecutedEvent,
               new ProcessCommandParams( ProcessMessages.NEW_VALUE, _model.Id, 0 ) ) );
         }
         else if ( _model.IsNeedReestablishParamValue )
            _model.ReestablishParamValue();
      }

      private void OnUnloaded( object sender, RoutedEventArgs e )
      {
         RequestBringIntoView -= ParamWithExpressionInterval_RequestBringIntoView;
      }

      private void OnLoaded( object sender, RoutedEventArgs e )
      {
         // A hard cast, so a DataContext of another type throws here.
         _model = (ParamWithExpressionIntervalModel) DataContext;
         RequestBringIntoView += ParamWithExpressionInterval_RequestBringIntoView;
      }

      /// <summary>
      /// Handling the request keeps ancestors such as a ScrollViewer from scrolling to bring this
      /// control into view.
      /// </summary>
      private void ParamWithExpressionInterval_RequestBringIntoView( object sender, RequestBringIntoViewEventArgs e )
      {
         e.Handled = true;
      }
   }
}
