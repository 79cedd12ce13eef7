using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Commands;
using GuiElements.ControlHost;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// View of the parameters drawn by a native window (ParamTextViewModel, ParamSlideBoxModel):
    /// the window is created through the model's callbacks in a ParControlHost kept by the model,
    /// as the user-window parameter does, and disposed when the model reports Destroyed. The slide
    /// box adds its visibility check, bound to Hide; a click sends NEW_VALUE with the Id.
    /// </summary>
    internal class ParamWndHostControl : DockPanel
    {
        private readonly ContentControl _host = new ContentControl { Focusable = false };
        private readonly CheckBox _hideCheck = new CheckBox { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 4, 0) };
        private ParamWndHostModel _model;

        public ParamWndHostControl()
        {
            SetDock(_hideCheck, Dock.Left);
            Children.Add(_hideCheck);
            Children.Add(_host);
            _hideCheck.Click += HideCheck_Click;
            Loaded += (s, e) => Attach();
            Unloaded += (s, e) => Detach();
            DataContextChanged += (s, e) => { if (IsLoaded) { Detach(); Attach(); } };
        }

        private void Attach()
        {
            _model = DataContext as ParamWndHostModel;
            if (_model == null)
                return;
            _model.PropertyChanged += Model_PropertyChanged;
            var slideBox = _model as ParamSlideBoxModel;
            _hideCheck.Visibility = slideBox != null && slideBox.ShowVisibilityCheck ? Visibility.Visible : Visibility.Collapsed;
            if (slideBox != null)
                _hideCheck.SetBinding(CheckBox.IsCheckedProperty, new Binding("Hide") { Mode = BindingMode.OneWay });
            UpdateHeight();

            ParControlHost host = GetWndHost();
            if (host == null)
            {
                CreateControlDelegate create = (_model as ParamTextViewModel)?.CreateCallBack ?? slideBox?.CreateCallBack;
                DestroyControlDelegate<uint> destroy = (_model as ParamTextViewModel)?.DestroyCallBack ?? slideBox?.DestroyCallBack;
                if (create == null)
                    return;
                host = new ParControlHost();
                host.SetCreateChildCallback(create);
                if (destroy != null)
                {
                    host.SetDestroyChildCallback(destroy);
                    host.SetParameterId(_model.Id);
                }
                SetWndHost(host);
            }
            _host.Content = host;
        }

        private void Detach()
        {
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
            // The host stays with the model, so it is only taken out of this view.
            _host.Content = null;
            _model = null;
        }

        private ParControlHost GetWndHost()
        {
            if (_model is ParamTextViewModel textView)
                return textView.WndHost;
            return (_model as ParamSlideBoxModel)?.WndHost;
        }

        private void SetWndHost(ParControlHost host)
        {
            if (_model is ParamTextViewModel textView)
                textView.WndHost = host;
            else if (_model is ParamSlideBoxModel slideBox)
                slideBox.WndHost = host;
        }

        private void UpdateHeight()
        {
            double height = _model.Height > 0 ? _model.Height : 20;
            if (_model is ParamTextViewModel textView && textView.DoubleSize)
                height *= 2;
            _host.Height = height;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Height" || e.PropertyName == "DoubleSize")
            {
                UpdateHeight();
            }
            else if (e.PropertyName == "ShowVisibilityCheck")
            {
                _hideCheck.Visibility = ((ParamSlideBoxModel)_model).ShowVisibilityCheck ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (e.PropertyName == "Destroyed" && _model.Destroyed)
            {
                GetWndHost()?.Dispose();
                _host.Content = null;
                SetWndHost(null);
                _model.Destroyed = false;
            }
        }

        private void HideCheck_Click(object sender, RoutedEventArgs e)
        {
            var slideBox = _model as ParamSlideBoxModel;
            if (slideBox == null || !slideBox.IsEnableEvent())
                return;
            slideBox.Hide = _hideCheck.IsChecked == true;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.NEW_VALUE, slideBox.Id, 0)));
        }
    }
}
