/*
 * Displays one sort-level model and turns changes to its Value into a bubbling ValueChanged routed
 * event that ancestor elements can handle. The control listens to the SortDataModel in its
 * DataContext only while it is loaded. Loaded attaches the handler and Unloaded detaches it.
 * DataContextChanged moves the handler from the old model to the new one, but attaches only if the
 * control is already loaded, so Loaded does not add a second subscription. Changes to Level or
 * Sort raise no routed event.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    public partial class ReportDataSortControl : UserControl
    {
        #region Dependency Properties

        // Using a routed event because the listeners for the event are outside the scope of the control
        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ReportDataSortControl));

        // Provide CLR accessors for the event
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        #endregion

        public ReportDataSortControl()
        {
            InitializeComponent();
            Loaded += ReportDataSortControl_Loaded;
            Unloaded += ReportDataSortControl_Unloaded;
            DataContextChanged += ReportDataSortControl_DataContextChanged;
        }

        private void ReportDataSortControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A DataContext that is null or not a SortDataModel is ignored, here and in the other
            // subscription handlers.
            SortDataModel dataModel = DataContext as SortDataModel;
            if (dataModel != null)
                dataModel.PropertyChanged -= ReportDataSortControl_PropertyChanged;
        }

        private void ReportDataSortControl_Loaded(object sender, RoutedEventArgs e)
        {
            SortDataModel dataModel = DataContext as SortDataModel;
            if (dataModel != null)
                dataModel.PropertyChanged += ReportDataSortControl_PropertyChanged;
        }

        private void ReportDataSortControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SortDataModel oldModel = e.OldValue as SortDataModel;
            if (oldModel != null)
                oldModel.PropertyChanged -= ReportDataSortControl_PropertyChanged;
            SortDataModel newModel = e.NewValue as SortDataModel;
            // While the control is unloaded, the new model is left alone because Loaded will
            // subscribe to it later. Subscribing here as well would raise the event twice for each
            // change.
            if (newModel != null && IsLoaded)
                newModel.PropertyChanged += ReportDataSortControl_PropertyChanged;
        }

        private void ReportDataSortControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the Value property is forwarded, and the event's source is this control rather
            // than the model.
            if (e.PropertyName == "Value")
                RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
        }

        #region Classes

        /// <summary>
        /// Holds one sort level: a numeric Level, the chosen Value and Sort strings, and a
        /// collection of choices for each string. Each setter raises PropertyChanged only when the
        /// new value differs, so assigning the same string twice notifies once.
        /// </summary>
        public class SortDataModel : GuiElements.Common.Models.BaseModel
        {
            public SortDataModel()
            {
                _level = 0;
                _value = string.Empty;
                // The collections are created once and exposed without setters, so callers change
                // their contents rather than replace them.
                _valuesCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
                _sort = string.Empty;
                _sortsCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
            }

            #region Properties

            private int _level;
            public int Level
            {
                get { return _level; }
                set
                {
                    if (_level != value)
                    {
                        _level = value;
                        NotifyPropertyChanged("Level");
                    }
                }
            }

            private string _value;
            public string Value
            {
                get { return _value; }
                set
                {
                    // Strings are compared by value, so only different text raises Value and,
                    // through the control, ValueChanged.
                    if (_value != value)
                    {
                        _value = value;
                        NotifyPropertyChanged("Value");
                    }
                }
            }

            private System.Collections.ObjectModel.ObservableCollection<string> _valuesCollection;
            public System.Collections.ObjectModel.ObservableCollection<string> ValuesCollection
            {
                get { return _valuesCollection; }
            }


            private string _sort;
            public string Sort
            {
                get { return _sort; }
                set
                {
                    if (_sort != value)
                    {
                        _sort = value;
                        NotifyPropertyChanged("Sort");
                    }
                }
            }

            private System.Collections.ObjectModel.ObservableCollection<string> _sortsCollection;
            public System.Collections.ObjectModel.ObservableCollection<string> SortsCollection
            {
                get { return _sortsCollection; }
            }

            #endregion
        }

        #endregion
    }
}
