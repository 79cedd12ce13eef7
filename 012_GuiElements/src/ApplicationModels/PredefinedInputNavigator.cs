using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GuiElements.Panels.Model;

namespace GuiElements.ApplicationModels
{
    /// <summary>
    /// Predefined input of a parameter panel: the controls that have an input order form a sequence,
    /// one of them is the current item (selected) and Return moves on to the next one.
    /// </summary>
    public class PredefinedInputNavigator
    {
        public delegate void AddToSequenceDelegate(ParameterControlModel item);

        public delegate void DetermineCurrentItemDelegate(ParameterControlModel item);

        private readonly List<ParameterControlModel> _sequence = new List<ParameterControlModel>();
        private ParameterControlModel _current;
        private bool _isSelected = true;

        /// <summary>
        /// The navigator of the panel whose model is the data context of the element or of one of
        /// its ancestors; null outside a parameter panel.
        /// </summary>
        public static PredefinedInputNavigator GetPredefinedInputNavigator(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                if (current is FrameworkElement fe && fe.DataContext is GroupsPanelModel panel)
                    return panel.PredefinedInputNavigator;
            }
            return null;
        }

        public static void SelectCurrentItem(DependencyObject element)
        {
            GetPredefinedInputNavigator(element)?.SelectCurrentItem();
        }

        public static void DeselectCurrentItem(DependencyObject element)
        {
            GetPredefinedInputNavigator(element)?.DeselectCurrentItem();
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is System.Windows.Media.Visual || element is System.Windows.Media.Media3D.Visual3D)
                parent = System.Windows.Media.VisualTreeHelper.GetParent(element);
            return parent ?? LogicalTreeHelper.GetParent(element);
        }

        /// <summary>
        /// Adds a control to the sequence, kept ordered by PredefinedInputOrder.
        /// </summary>
        public void AddToSequence(ParameterControlModel item)
        {
            if (item == null || _sequence.Contains(item)) return;
            int index = _sequence.FindIndex(n => n.PredefinedInputOrder > item.PredefinedInputOrder);
            if (index < 0) _sequence.Add(item);
            else _sequence.Insert(index, item);
            DetermineCurrentItem(item);
        }

        /// <summary>
        /// Brings the current item in line after a control's state changed: the first control of the
        /// sequence that takes part in predefined input is current.
        /// </summary>
        public void DetermineCurrentItem(ParameterControlModel item)
        {
            if (_current != null && _current.IsParticipatesPredefinedInput && _sequence.Contains(_current))
            {
                // A control ahead of the current one that became available again takes over.
                if (item == null || item == _current || !item.IsParticipatesPredefinedInput ||
                    _sequence.IndexOf(item) > _sequence.IndexOf(_current))
                    return;
            }
            SetCurrent(_sequence.FirstOrDefault(n => n.IsParticipatesPredefinedInput));
        }

        public bool IsThereCurrent() => _current != null;

        public bool IsCurrentPredefinedInputItem(ParameterControlModel item) => item != null && item == _current;

        /// <summary>
        /// Whether the current item is an edit field, which takes the keys typed over the work area
        /// (the main window forwards them only then).
        /// </summary>
        public bool CurrentAcceptsKeyboard() => _current is ParamEditFieldModel;

        /// <summary>
        /// Moves to the next control of the sequence that takes part in predefined input; after the
        /// last one there is no current item.
        /// </summary>
        public void GoToNextItem()
        {
            if (_current == null) return;
            int index = _sequence.IndexOf(_current);
            SetCurrent(_sequence.Skip(index + 1).FirstOrDefault(n => n.IsParticipatesPredefinedInput));
        }

        public void SelectCurrentItem()
        {
            _isSelected = true;
            if (_current != null) _current.IsSelectedPredefinedInputItem = true;
        }

        public void DeselectCurrentItem()
        {
            _isSelected = false;
            if (_current != null) _current.IsSelectedPredefinedInputItem = false;
        }

        public void Clear()
        {
            SetCurrent(null);
            _sequence.Clear();
            _isSelected = true;
        }

        private void SetCurrent(ParameterControlModel item)
        {
            if (_current == item) return;
            if (_current != null) _current.IsSelectedPredefinedInputItem = false;
            _current = item;
            if (_current != null) _current.IsSelectedPredefinedInputItem = _isSelected;
        }
    }
}
