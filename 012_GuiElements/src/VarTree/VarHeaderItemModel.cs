namespace GuiElements.VarTree
{
   using System;
   using System.ComponentModel;
   using System.Runtime.CompilerServices;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Controls.Primitives;

   /// <summary>Model class to handle the headers of the VarTree.</summary>
   public class VarHeaderItemModel : INotifyPropertyChanged
   {
      public event PropertyChangedEventHandler PropertyChanged;

      public event DragCompletedEventHandler SplitterDragCompleted;

      private readonly VarHeaderEnum _headerID;
      private Thickness _headerMargin = new Thickness(0);
      private int _index;
      private string _header;
      private double _width;
      private double _oldWidth;
      private double _minWidth;

      /// <summary>Standard constructor.</summary>
      /// <param name="headerID">Identification of the header.</param>
      public VarHeaderItemModel(VarHeaderEnum headerID)
      {
         _headerID = headerID;
         // Both widths start at 40, so a column restored through OldWidth before any resize still
         // gets a usable width.
         _width = _oldWidth = 40;
      }

      /// <summary>Gets a VarHeaderEnum identifying this header</summary>
      public VarHeaderEnum HeaderID
      {
         get { return _headerID; }
      }

      /// <summary>Gets or sets a code to index the same columns and headers under tree node's levels.</summary>
      public int Index
      {
         get { return _index; }

         // Index, OldWidth and MinWidth raise no change notification, so bindings to them are not
         // refreshed when they are set.
         set { _index = value; }
      }

      /// <summary>Gets or sets the header label.</summary>
      public string Header
      {
         get { return _header; }

         set
         {
            if (_header != value)
            {
               _header = value;
               NotifyPropertyChanged();
            }
         }
      }

      /// <summary>Gets or sets the header width.</summary>
      public double Width
      {
         get { return _width; }

         set
         {
            // The comparison is exact, so setting the same value raises no PropertyChanged.
            if (_width!= value)
            {
               // Only a positive width is kept, so hiding a column with width 0 keeps its last
               // visible width. For example, 120 then 0 then 80 leaves OldWidth at 120, because
               // the step from 0 to 80 does not store 0.
               if (_width > 0)
                  _oldWidth = _width; // only store if realistic width
               _width = value;
               NotifyPropertyChanged();
            }
         }
      }

      /// <summary>Gets or sets the width in pixels assigned to this header column when it was visible last.</summary>
      public double OldWidth
      {
         get { return _oldWidth; }

         set { _oldWidth = value; }
      }

      /// <summary>Gets or sets the minimum width in pixels assigned to this header column.</summary>
      public double MinWidth
      {
         get { return _minWidth; }

         set { _minWidth = value; }
      }

      /// <summary>Gets or sets the header margin.</summary>
      public Thickness HeaderMargin
      {
         get { return _headerMargin; }

         set
         {
            if (_headerMargin != value)
            {
               _headerMargin = value;
               NotifyPropertyChanged();
            }
         }
      }

      /// <summary>Raises the SplitterDragCompleted event.</summary>
      internal void NotifySplitterDragCompleted(object sender, DragCompletedEventArgs e)
      {
         // With no subscribers, nothing is raised.
         SplitterDragCompleted?.Invoke(sender, e);
      }

      /// <summary>
      /// CallerMemberName supplies the calling property's name, so setters pass no argument.
      /// </summary>
      private void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
