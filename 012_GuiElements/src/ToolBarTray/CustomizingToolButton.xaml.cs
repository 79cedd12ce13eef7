/*
 * Tool button used while customizing tool bars: it can be dragged out of its segment and can show
 * a colored-border highlight. A mouse move with the left button pressed and the mouse captured
 * builds ToolButtonDragData from the enclosing segment. Once FeedbackDrag says a drag has begun,
 * the data is stored in FeedbackDrag and the button model is decoupled from the window's layout
 * manager, and releasing the left button resets FeedbackDrag. The test hook builds the same data
 * plus a roaming window without mouse input.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.Common;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiUtils;
using GuiUtils.Test;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.ToolBarTray
{
	/// <summary>
	/// Логика взаимодействия для CustomizingToolButton.xaml
	/// </summary>
	[SuppressMessage("Stylecop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
	internal partial class CustomizingToolButton : ToolButton, ITestDragDropProvider
	{
		/// <summary>
		/// Declared with new, so it hides a same-named property of the base button; this class
		/// registers its own, defaulting to false.
		/// </summary>
		public new static readonly DependencyProperty IsDragDropHighlightProperty;

		static CustomizingToolButton()
		{
			IsDragDropHighlightProperty = DependencyProperty.Register(
				nameof(IsDragDropHighlight),
				typeof(bool),
				typeof(CustomizingToolButton),
				new FrameworkPropertyMetadata(false));
		}

		public bool IsDragDropHighlight
		{
			get => (bool)GetValue(IsDragDropHighlightProperty);
			set => SetValue(IsDragDropHighlightProperty, value);
		}

		public CustomizingToolButton()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

#region Methods protected

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == IsDragDropHighlightProperty)
			{
				// Each change adds or removes the adorner at once; before loading the call does
				// nothing and OnLoaded applies the current value.
				DragDropHighlight();
			}
		}
#endregion

#region Event handlers

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			// Перетаскивание возможно только при захвате кнопки.
			if (e.LeftButton != MouseButtonState.Pressed || Mouse.Captured != this)
			{
				return;
			}

			var data = GetDragDropData();

			// No drag starts when the button is in no recognized segment, because data is then
			// null.
			if (data != null && FeedbackDrag.DetermineStartDrag(e, this))
			{
				StartDragDrop(data);
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
			// Releasing the button clears FeedbackDrag whether or not a drag began.
			FeedbackDrag.Reset();
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			DragDropHighlight();
		}
#endregion

		#region Private methods

		/// <summary>
		/// Two placements give drag data: inside a ShrinkableSegment whose model does not contain a
		/// control, tied to the tool bar tray; or inside a LateralSegment within a DockingHub, tied
		/// to the hub's dock and the segment's column. A ShrinkableSegment whose model contains a
		/// control yields null without checking for a lateral segment.
		/// </summary>
		private ToolButtonDragData GetDragDropData()
		{
			const LayoutDockEnum toolBarTray = LayoutDockEnum.ToolBarTray;

			// Пробуем получить ID текущего сегмента

			var toolBarSegment = VisualTreeHelper.GetParent<ShrinkableSegment>(this);

			if (toolBarSegment != null)
			{
				var model = (ToolBarSegmentModel)toolBarSegment.DataContext;

				if (!model.IsContainsControl)
				{
					var data = new ToolButtonDragData();
					data.StartSegmentModel = model;
					data.SetLastSegment(toolBarSegment, toolBarTray);
					return data;
				}
			}
			else
			{
				var lateralSegment = VisualTreeHelper.GetParent<LateralSegment>(this);
				if (lateralSegment != null)
				{
					var hubElement = VisualTreeHelper.GetParent<DockingHub>(this);
					if (hubElement != null)
					{
						var hubModel = (HubModel)hubElement.DataContext;
						var model = (ToolBarSegmentModel)lateralSegment.DataContext;
						var data = new ToolButtonDragData();

						data.StartSegmentModel = model;
						data.SetLastSegment(model, hubModel.LayoutDock, lateralSegment.DockingHubColumn);
						return data;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Запустить операцию DragDrop - отсоединить кнопку от моделей и выполнить операцию.
		/// </summary>
		/// <param name="data">Данные операции DragDrop.</param>
		private void StartDragDrop(ToolButtonDragData data)
		{
			// The data is stored before decoupling; layoutManager is null when the window is not
			// an IWindow, and toolbuttonModel is null when DataContext is not a
			// ToolBarSplitCommandModel.
			FeedbackDrag.DragDropData = data;

			// Отсоединяем визуальный контрол от менеджера моделей.
			var iContextMenuHost = Window.GetWindow(this) as IWindow;
			var layoutManager = iContextMenuHost?.WindowLayoutManager;
			var toolbuttonModel = DataContext as ToolBarSplitCommandModel;
			DragDropDecoupler.Decouple(layoutManager, toolbuttonModel);
		}

		private void DragDropHighlight()
		{
			if (!IsLoaded)
			{
				return;
			}

			if (IsDragDropHighlight)
			{
				// The brushes come from application resources; a missing key, or a brush of
				// another type, leaves that brush null.
				var adorner = new AdornerColoredBorder(this);
				adorner.SubstrateBrush = Application.Current.Resources["AnyPanelBckgndBrush"] as SolidColorBrush;
				adorner.BackgroundBrush = Application.Current.Resources["TreeFocusedBkgndHvrBrush"] as SolidColorBrush;
				adorner.BorderBrush = Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush;
				adorner.BorderThickness = 1.0;
				Property.AddAdorner(this, adorner);
			}
			else
			{
				// Removal goes by adorner kind, so no reference to the adorner added earlier needs
				// to be kept.
				Property.RemoveAdorner(this, AdornerKind.ColoredBorder);
			}
		}
#endregion

		#region ITestDragDropProvider

		/// <summary>
		/// Unlike GetDragDropData, this always stores a ToolButtonDragData, left empty when no
		/// segment matches; it also sets the drag element and opens a roaming window at the cursor
		/// that shows the button model.
		/// </summary>
		public void PrepareTestDragDropData()
		{
			FeedbackDrag.DragElement = this;

			// Пробуем получить ID текущего сегмента
			const LayoutDockEnum toolBarTray = LayoutDockEnum.ToolBarTray;
			var toolBarSegment = VisualTreeHelper.GetParent<ShrinkableSegment>(this);

			var data = new ToolButtonDragData();

			if (toolBarSegment != null)
			{
				var model = (ToolBarSegmentModel)toolBarSegment.DataContext;

				if (!model.IsContainsControl)
				{
					data.StartSegmentModel = model;
					data.SetLastSegment(toolBarSegment, toolBarTray);
				}
			}
			else
			{
				var lateralSegment = VisualTreeHelper.GetParent<LateralSegment>(this);
				if (lateralSegment != null)
				{
					var hubElement = VisualTreeHelper.GetParent<DockingHub>(this);
					if (hubElement != null)
					{
						var hubModel = (HubModel)hubElement.DataContext;
						var model = (ToolBarSegmentModel)lateralSegment.DataContext;
						data = new ToolButtonDragData();

						data.StartSegmentModel = model;
						data.SetLastSegment(model, hubModel.LayoutDock, lateralSegment.DockingHubColumn);
					}
				}
			}

			FeedbackDrag.DragDropData = data;
			var contextMenuHost = Window.GetWindow(this) as IWindow;

			var content = new DragDropContent
			{
				DataContext = DataContext as ToolBarSplitCommandModel,
			};

			var lm = contextMenuHost?.WindowLayoutManager;
			FeedbackDrag.RoamingWindow = RoamingWindow.CreateExactlyAtCursor(lm, content);
		}

		/// <summary>
		/// Empty: moving and dropping do nothing extra for this button.
		/// </summary>
		public void DragMoving(Point movingPoint)
		{
		}

		public void PreDrop(Point dropPoint)
		{
		}
		#endregion
	}
}
