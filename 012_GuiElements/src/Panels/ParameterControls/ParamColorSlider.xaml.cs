using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of a gradient slider (ParamColorSliderModel): the gradient of the colour stops, a
    /// slider for the value and one colour box per stop. A moved slider sends NEW_VALUE with the
    /// parameter's Id; a stop's new colour selects that stop and sends NEW_VALUE with the stop's
    /// Id in lParam.
    /// </summary>
    internal partial class ParamColorSlider : UserControl
    {
        private ParamColorSliderModel _model;

        public ParamColorSlider()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParamColorSliderModel;
            if (_model == null)
                return;
            _model.Items.CollectionChanged += Items_CollectionChanged;
            foreach (var item in _model.Items)
                item.PropertyChanged += Item_PropertyChanged;
            UpdateGradient();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_model == null)
                return;
            _model.Items.CollectionChanged -= Items_CollectionChanged;
            foreach (var item in _model.Items)
                item.PropertyChanged -= Item_PropertyChanged;
            _model = null;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ColorSliderItemModel item in e.OldItems)
                    item.PropertyChanged -= Item_PropertyChanged;
            if (e.NewItems != null)
                foreach (ColorSliderItemModel item in e.NewItems)
                    item.PropertyChanged += Item_PropertyChanged;
            UpdateGradient();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateGradient();
        }

        private void UpdateGradient()
        {
            var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(1, 0) };
            double range = _model.Max - _model.Min;
            foreach (var item in _model.Items.OrderBy(i => i.Value))
            {
                Color color = item.IsDocBackgroundColor ? _model.DefaultColor : item.Color;
                brush.GradientStops.Add(new GradientStop(color, range > 0 ? (item.Value - _model.Min) / range : 0));
            }
            PART_Gradient.Fill = brush;
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SendValue();
        }

        private void Slider_KeyUp(object sender, KeyEventArgs e)
        {
            SendValue();
        }

        private void SendValue()
        {
            if (_model == null || !_model.IsEnableEvent() || PART_Slider.Value == _model.Value)
                return;
            _model.Value = PART_Slider.Value;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, 0)));
        }

        private void Stop_ColorChanged(object sender, DataTransferEventArgs e)
        {
            var item = (sender as FrameworkElement)?.DataContext as ColorSliderItemModel;
            if (_model == null || item == null || !_model.IsEnableEvent())
                return;
            _model.SelectItem((uint)item.Id);
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, _model.Id, item.Id)));
        }
    }
}
