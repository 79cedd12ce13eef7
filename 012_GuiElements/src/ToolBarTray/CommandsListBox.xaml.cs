/*
 * Extends a ListBox with its own End-key handling on top of the base keyboard behaviour. End
 * selects the last item, or adds it to the selection when Shift is held, and then moves keyboard
 * focus to that item's container. Whenever the template is applied, the template part named
 * "_PART_Scroll" is looked up.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GuiElements.ToolBarTray
{
   /// <summary>
   /// Interaction logic for CommandsListBox.xaml
   /// </summary>
   internal partial class CommandsListBox : ListBox
   {
      #region Fields

      /// <summary>
      /// Holds the "_PART_Scroll" template part, or null when the template has no such part or it
      /// is not a ScrollViewer.
      /// </summary>
      private ScrollViewer _scroll;

      #endregion Fields

      #region ~Ctor

      public CommandsListBox()
         : base()
      {
         InitializeComponent();
      }

      #endregion ~Ctor

      #region Methods

      public override void OnApplyTemplate()
      {
         base.OnApplyTemplate();

         _scroll = GetTemplateChild("_PART_Scroll") as ScrollViewer;
      }

      protected override void OnKeyDown(KeyEventArgs e)
      {
         // Base handling runs first, so the End logic below acts on whatever selection and focus
         // state the ListBox left behind.
         base.OnKeyDown(e);

         // Implement our own "End" behaviour:
         if (e.Key == Key.End && this.Items.Count > 0)
         {
            // Are we extending selection?
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
               // The last item is added only if it is not already selected, so the existing
               // selection is kept; with items 0 and 1 selected in a five-item list, the result is
               // 0, 1 and 4.
               if (this.SelectedItems.Contains(this.Items[this.Items.Count - 1]) == false)
               {
                  this.SelectedItems.Add(this.Items[this.Items.Count - 1]);
                  (this.ItemContainerGenerator.ContainerFromIndex(this.Items.Count - 1) as ListBoxItem).Focus();

                  return;
               }
            }
            else if (this.SelectedIndex != (this.Items.Count - 1))
            { 
               // Setting SelectedIndex replaces the whole selection with the last item; when that
               // item is already at SelectedIndex, nothing changes.
               this.SelectedIndex = this.Items.Count - 1;
               (this.ItemContainerGenerator.ContainerFromIndex(this.Items.Count - 1) as ListBoxItem).Focus();
            }
         }
      }

      #endregion Methods
   }
}
