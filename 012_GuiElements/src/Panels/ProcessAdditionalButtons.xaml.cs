/*
 * A user control showing two buttons, CreateButton and StopButton, whose visibility is driven by
 * two bool dependency properties. On load it can rewrite each button's Uid through UidFormat and
 * then applies both visibilities. After that, OnPropertyChanged keeps each button in step with its
 * property. A false value hides a button either as Collapsed or as Hidden, chosen by
 * ButtonsHiddenType.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels
{

   public partial class ProcessAdditionalButtons : UserControl {
      /// <summary>
      /// Read only when a button is being hidden. Changing it later does not reapply existing
      /// visibilities, because OnPropertyChanged reacts only to the two visibility properties.
      /// </summary>
      public static readonly DependencyProperty ButtonsHiddenTypeProperty =
          DependencyProperty.Register("ButtonsHiddenType", typeof(HiddenTypeEnum), typeof(ProcessAdditionalButtons), new UIPropertyMetadata(HiddenTypeEnum.Collapsed));
      public HiddenTypeEnum ButtonsHiddenType {
         get { return (HiddenTypeEnum)GetValue(ButtonsHiddenTypeProperty); }
         set { SetValue(ButtonsHiddenTypeProperty, value); }
      }

      public static readonly DependencyProperty CreateButtonVisibilityProperty =
          DependencyProperty.Register("CreateButtonVisibility", typeof(bool), typeof(ProcessAdditionalButtons), new UIPropertyMetadata(false));
      public bool CreateButtonVisibility {
         get { return (bool)GetValue(CreateButtonVisibilityProperty); }
         set { SetValue(CreateButtonVisibilityProperty, value); }
      }

      public static readonly DependencyProperty StopButtonVisibilityProperty =
          DependencyProperty.Register("StopButtonVisibility", typeof(bool), typeof(ProcessAdditionalButtons), new UIPropertyMetadata(false));
      public bool StopButtonVisibility {
         get { return (bool)GetValue(StopButtonVisibilityProperty); }
         set { SetValue(StopButtonVisibilityProperty, value); }
      }

      /// <summary>
      /// A plain CLR property, so it cannot be bound and must be set before Loaded. It is a
      /// composite format whose {0} receives the button's current Uid: "Panel1.{0}" turns a Uid "X"
      /// into "Panel1.X".
      /// </summary>
      public string UidFormat {
         get; set;
      }

      public ProcessAdditionalButtons() {
         InitializeComponent();

         Loaded += OnLoaded;
      }

      private void OnLoaded(object sender, RoutedEventArgs e) {
         if (!string.IsNullOrEmpty(UidFormat)) {
            CreateButton.Uid = String.Format(UidFormat, CreateButton.Uid);
            StopButton.Uid = String.Format(UidFormat, StopButton.Uid);
         }

         // Applies values set before loading. With the false defaults, both buttons start hidden.
         CreateButton.Visibility = BoolToVisibility(CreateButtonVisibility);
         StopButton.Visibility = BoolToVisibility(StopButtonVisibility);
      }

      protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
         base.OnPropertyChanged(e);

         // The buttons already exist here because InitializeComponent ran in the constructor.
         if(e.Property == CreateButtonVisibilityProperty) {
            CreateButton.Visibility = BoolToVisibility(CreateButtonVisibility);
         } else if(e.Property == StopButtonVisibilityProperty) {
            StopButton.Visibility = BoolToVisibility(StopButtonVisibility);
         }
      }

      /// <summary>
      /// true gives Visible. false gives Collapsed, which frees the layout space, or Hidden, which
      /// keeps it.
      /// </summary>
      private Visibility BoolToVisibility(bool visibility) {
         if (visibility)
            return Visibility.Visible;
         else
            return ButtonsHiddenType == HiddenTypeEnum.Collapsed ? Visibility.Collapsed : Visibility.Hidden;
      }
   }
}
