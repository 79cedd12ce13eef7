/*
 * Runs a selector control that shows a style picked by numeric id and lets the user drag that
 * style out of a context panel. OnInitialized attaches the Loaded handler, so loading applies the
 * current selection and highlight. Later changes to Value or IsDragDropHighlight apply them again.
 * The selection is looked up in ItemsSource first, and the CreateStyleItemProvider delegate is the
 * fallback. A left-button drag confirmed by FeedbackDrag pairs the dragged element's model with
 * the parent context panel's model as drag data, and releasing the button resets FeedbackDrag.
 */
using System.Windows;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Panels.Model;
using GuiUtils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GuiElements.UIControls;

namespace GuiElements.ContextPanel
{
    /// <summary>
    /// Interaction logic for CustomizingComboBoxStyle.xaml
    /// </summary>
    public partial class CustomizingComboBoxStyle
    {
        public static readonly DependencyProperty IsDragDropHighlightProperty = DependencyProperty.Register("IsDragDropHighlight", typeof(bool), typeof(CustomizingComboBoxStyle), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// The default of -1 means no style: DrawCurrentValue ignores any negative value and leaves
        /// the current selection as it is.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(CustomizingComboBoxStyle), new FrameworkPropertyMetadata(-1));
        public static readonly DependencyProperty CreateStyleItemProviderProperty = DependencyProperty.Register("CreateStyleItemProvider", typeof(CreateStyleItemDelegate), typeof(CustomizingComboBoxStyle));
        public int Value
        {
            get
            {
                return (int)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get
            {
                return (CreateStyleItemDelegate)GetValue(CreateStyleItemProviderProperty);
            }
            set
            {
                SetValue(CreateStyleItemProviderProperty, value);
            }
        }

        public bool IsDragDropHighlight
        {
            get
            {
                return (bool)GetValue(IsDragDropHighlightProperty);
            }
            set
            {
                SetValue(IsDragDropHighlightProperty, value);
            }
        }

        public CustomizingComboBoxStyle()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += OnLoaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Highlight changes made before loading have no effect, because DragDropHighlight
            // waits for IsLoaded. OnLoaded applies them once the control is in the tree.
            if (e.Property == IsDragDropHighlightProperty)
            {
                DragDropHighlight();
            }
            else if (e.Property == ValueProperty)
            {
                DrawCurrentValue();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The dragged item is read back from FeedbackDrag.DragElement rather than from this
            // control, so the drag must first be confirmed by DetermineStartDrag.
            if (e.LeftButton == MouseButtonState.Pressed && FeedbackDrag.DetermineStartDrag(e, this))
            {
                // Without an enclosing ContextPanel there is no source panel model, so no drag
                // data is set.
                var parentCtrl = GuiUtils.VisualTreeHelper.GetParent<ContextPanel>(this) as ContextPanel;
                if (parentCtrl != null)
                {
                    var dragElement = FeedbackDrag.DragElement as FrameworkElement;
                    var itemModel = dragElement?.DataContext as ContextPanelStyleComboModel;
                    if (itemModel != null)
                    {
                        FeedbackDrag.DragDropData = new ContextPanelItemDragData(parentCtrl.DataContext as ApplicationModels.ContextPanelModel, itemModel);
                        // Decouple gets null as the layout manager when the drag element's window
                        // is not an IWindow.
                        DragDropDecoupler.Decouple((Window.GetWindow(FeedbackDrag.DragElement) as IWindow)?.WindowLayoutManager, itemModel);
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Runs on every left-button release, whether or not a drag was started in OnMouseMove.
            FeedbackDrag.Reset();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DrawCurrentValue();
            DragDropHighlight();
        }

        /// <summary>
        /// Example: with items of StyleId 1 and 3, Value 3 selects the second item. Value 7 asks
        /// CreateStyleItemProvider for an item and selects it if it is non-null, without adding it
        /// to ItemsSource. A negative Value or a null provider result leaves SelectedItem
        /// unchanged.
        /// </summary>
        private void DrawCurrentValue()
        {
            if (Value >= 0)
            {
                // ItemsSource must be an ObservableCollection of ParameterStyleComboItemModel for
                // this cast to succeed.
                var styleComboItem = ((ObservableCollection<ParameterStyleComboItemModel>)ItemsSource).FirstOrDefault(n => n.StyleId == Value);
                if (styleComboItem != null)
                {
                    SelectedItem = styleComboItem;
                    return;
                }

                ParameterStyleComboItemModel styleItem = CreateStyleItemProvider?.Invoke(Value);
                if (styleItem != null)
                {
                    SelectedItem = styleItem;
                }
            }
        }
        /// <summary>
        /// The adorner is added when the highlight is on and removed by its ColoredBorder kind when
        /// it is off. Nothing happens until the control has loaded.
        /// </summary>
        private void DragDropHighlight()
        {
            if (IsLoaded)
            {
                if (IsDragDropHighlight)
                {
                    var cbHighlight = new AdornerColoredBorder(this);
                    // Each brush comes from application resources, and a resource that is not a
                    // SolidColorBrush is passed as null.
                    cbHighlight.SubstrateBrush = (Application.Current.Resources["AnyPanelBckgndBrush"] as System.Windows.Media.SolidColorBrush);
                    cbHighlight.BackgroundBrush = (Application.Current.Resources["TreeFocusedBkgndHvrBrush"] as System.Windows.Media.SolidColorBrush);
                    cbHighlight.BorderBrush = (Application.Current.Resources["InputBorderFocusedBrush"] as System.Windows.Media.SolidColorBrush);
                    cbHighlight.BorderThickness = 1.0f;
                    Property.AddAdorner(this, cbHighlight);
                }
                else
                {
                    Property.RemoveAdorner(this, AdornerKind.ColoredBorder);
                }
            }
        }
    }
}
