/*
 * A ScrollViewer that hosts a strip of document tabs and watches the selected tab as the strip
 * scrolls. When that tab is cut off at either edge, it shows a left or right substitute tab item
 * in its place. OnApplyTemplate collects the named template parts and finds the enclosing
 * DocTabPanel, and Loaded and Unloaded attach and detach the scroll, size and substitute
 * mouse-move handlers. Every scroll or resize reruns ManageSubstitutes. Pressing the mouse over a
 * substitute moves the selected document model into the visible range through DocumentsModel.Move.
 * Picking an entry in the overflow list raises the bubbling SelTabChanged event with that
 * document's context id.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.UIControls;
using GuiUtils.Test;


namespace GuiElements.DocumentTabControl
{
	public class DocTabPanelScroll : ScrollViewer
	{
		/// <summary>
		/// Bubbling routed event that the overflow list raises with a DocumentRoutedEventArgs
		/// holding the chosen document's context id.
		/// </summary>
		public static RoutedEvent SelTabChangedEvent;

		static DocTabPanelScroll()
		{
			// Makes default style lookup use this type, so the themed template that supplies the
			// PART_ elements is applied instead of the plain ScrollViewer template.
			DefaultStyleKeyProperty.OverrideMetadata( typeof( DocTabPanelScroll), new FrameworkPropertyMetadata( typeof( DocTabPanelScroll)));

			SelTabChangedEvent = EventManager.RegisterRoutedEvent( "SelTabChanged", RoutingStrategy.Bubble, typeof( RoutedEventHandler), typeof( DocTabPanelScroll));
		}

		public DocTabPanelScroll()
		{
			// Scroll, size and substitute handlers are attached in Loaded and detached in
			// Unloaded, so they only run while the control is in the tree.
			this.Loaded += DocTabPanelScroll_Loaded;
			this.Unloaded += DocTabPanelScroll_Unloaded;
		}

		/// <summary>
		/// CLR wrapper so handlers can subscribe with += while storage stays in the routed event
		/// system.
		/// </summary>
		public event RoutedEventHandler SelTabChanged
		{
			add { AddHandler( SelTabChangedEvent, value); }
			remove { RemoveHandler( SelTabChangedEvent, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Parts are fetched with "as", so a missing or differently typed part leaves its field
			// null.
			_scrollContentPresenter = GetTemplateChild( "PART_ScrollContent") as ScrollContentPresenter;
			_overflowButton = GetTemplateChild( "PART_OverflowButton") as ToolButton;
			_leftSubstitute = GetTemplateChild("PART_LeftSubstitute") as DocTabItem;
			_rightSubstitute = GetTemplateChild("PART_RightSubstitute") as DocTabItem;
			_lineRight = GetTemplateChild( "PART_Right") as RepeatButtonControl;
			_lineLeft = GetTemplateChild( "PART_Left") as RepeatButtonControl;

			_overflowItems = GetTemplateChild( "PART_OverflowItems") as ItemsControl;
			if( _overflowItems != null)
			{
				_overflowItems.MouseLeftButtonUp += OverflowItems_MouseLeftButtonUp;
			}

			_popup = GetTemplateChild( "PART_Popup") as PopupEmbedded;
			_popup.Opened += Popup_Opened;

			_tabsArea = GetTemplateChild( "PART_TabsArea") as Rectangle;

			if( _tabsArea != null)
			{
				_tabsArea.MouseLeftButtonDown += _tabsArea_MouseLeftButtonDown;
			}

			// The panel holding the real tab items is found by walking up the visual tree from
			// this control; ManageSubstitutes and the mouse-move handlers read its
			// SelectedDocument, Items and ItemContainerGenerator.
			_documentsPanel = GuiUtils.VisualTreeHelper.GetParent<DocTabPanel>( this, null);

			_rightSubstitute.Loaded += RightSubstitute_Loaded;
			_leftSubstitute.Loaded += LeftSubstitute_Loaded;
		}

		private void LeftSubstitute_Loaded(object sender, RoutedEventArgs e)
		{
			if( GuiElements.GuiSettings.ProductInfo.IsTestMode)
			{
				_leftSubstitute.Uid = "|LeftSubstitute|";
			}
		}

		private void RightSubstitute_Loaded(object sender, RoutedEventArgs e)
		{
			if( GuiElements.GuiSettings.ProductInfo.IsTestMode)
			{
				_rightSubstitute.Uid = "|RightSubstitute|";
			}
		}

		private void Popup_Opened(object sender, EventArgs e)
		{
			if( GuiElements.GuiSettings.ProductInfo.IsTestMode)
			{
				Border contentBorder = _popup.Content as Border;
				if( contentBorder != null)
				{
					contentBorder.Uid = "OverflowPopupBorder|";
				}
				// Each border named PART_OverflowItemBorder gets a Uid numbered in the order
				// GetChildren returns it, so the third one found becomes "|OverflowDocTab2".
				var buttons = GuiUtils.VisualTreeHelper.GetChildren<Border>( contentBorder).FindAll( b => b.Name == "PART_OverflowItemBorder");
				for( int i = 0; i < buttons.Count; ++i)
				{
					buttons[ i].Uid = $"|OverflowDocTab{i}";
				}
			}
		}

		/// <summary>
		/// Lets callers tell whether the pointer is over a substitute item rather than a real tab.
		/// </summary>
		internal bool IsMouseOverSubstitute()
		{
			return _leftSubstitute.IsMouseOver || _rightSubstitute.IsMouseOver;
		}
		
		/// <summary>
		/// В зависимости ситуации убирает\показывает кнопки подстановки
		/// </summary>
		internal void ManageSubstitutes( bool hideSubstitutes = false)
		{
			// Callers pass false to get the position-based decision; true always hides both
			// substitutes, as does having no selection or no items.
			if( hideSubstitutes || _documentsPanel.SelectedDocument == null || ( _documentsPanel.Items.Count <= 0))
			{
				_leftSubstitute.Visibility = Visibility.Hidden;
				_rightSubstitute.Visibility = Visibility.Hidden;
				return;
			}

			// Selected tab's origin, shifted left by twice its left margin and mapped into
			// presenter coordinates; with margin 3 and the tab starting at presenter x=4 this
			// gives -6+4 = -2, which shows the left substitute.
			Point selectedDocPoint = _documentsPanel.SelectedDocument.TransformToAncestor( _scrollContentPresenter)
					.Transform( new Point( -2 * _documentsPanel.SelectedDocument.Margin.Left, 0));
			// Right edge of the selected tab in presenter coordinates.
			Point r = _documentsPanel.SelectedDocument.TransformToAncestor( _scrollContentPresenter)
					.Transform( new Point( _documentsPanel.SelectedDocument.ActualWidth, 0));

			// Values between -0.9 and 0 do not count as cut off on the left.
			if( selectedDocPoint.X < -0.9)
			{
				// Cached for the substitute MouseMove handlers, which pass its index to
				// DocumentsModel.Move; the substitute shows the same document through its
				// DataContext.
				_selectedDocModel = _documentsPanel.SelectedDocument.DataContext as Document;
				_leftSubstitute.DataContext = _selectedDocModel;
				// Если часть активной вкладки выступает за левый край окна
				_leftSubstitute.Visibility = Visibility.Visible;
			}
			else
			{
				// в ином случае убираем вьюбокс подстановки
				_leftSubstitute.Visibility = Visibility.Hidden;
			}
			// The tab's InitialOffset is added to its right edge; with edge 480, InitialOffset 30
			// and presenter width 500, 510 > 500 shows the right substitute.
			if( r.X + _documentsPanel.SelectedDocument.InitialOffset > _scrollContentPresenter.ActualWidth)
			{
				_selectedDocModel = _documentsPanel.SelectedDocument.DataContext as Document;
				_rightSubstitute.DataContext = _selectedDocModel;
				// если правый край активной вкладки заходит За правый край скроллера
				_rightSubstitute.Visibility = Visibility.Visible;
			}
			else
			{
				// в ином случае убираем вьюбокс подстановки
				_rightSubstitute.Visibility = Visibility.Hidden;
			}
		}

		protected override void OnMouseWheel( MouseWheelEventArgs e)
		{
			base.OnMouseWheel( e);
			// Positive delta scrolls one line right and negative delta one line left; a zero delta
			// does nothing.
			if( e.Delta > 0)
			{
				ScrollBar.LineRightCommand.Execute( null, this);
				return;
			}

			if( e.Delta < 0)
			{
				ScrollBar.LineLeftCommand.Execute( null, this);
				return;
			}
		}

		private void DocTabPanelScroll_Unloaded( object sender, RoutedEventArgs e)
		{
			// Mirrors the Loaded subscriptions, so a control that is loaded again does not get its
			// handlers added twice.
			ScrollChanged -= DocTabPanelScroll_ScrollChanged;
			this.SizeChanged -= DocTabPanelScroll_SizeChanged;
			if( _leftSubstitute != null) _leftSubstitute.MouseMove -= LeftSubstitute_MouseMove;
			if( _rightSubstitute != null) _rightSubstitute.MouseMove -= RightSubstitute_MouseMove;
		}

		private void DocTabPanelScroll_Loaded( object sender, RoutedEventArgs e)
		{
			ScrollChanged += DocTabPanelScroll_ScrollChanged;
			this.SizeChanged += DocTabPanelScroll_SizeChanged;
			if( _leftSubstitute != null) _leftSubstitute.MouseMove += LeftSubstitute_MouseMove;
			if( _rightSubstitute != null) _rightSubstitute.MouseMove += RightSubstitute_MouseMove;
		}

		/// <summary>
		/// MouseMove для элемента на подстановке в случае, если оригинал находится справа от области видимости
		/// </summary>
		private void RightSubstitute_MouseMove( object sender, MouseEventArgs e)
		{
			// Acts only while the left button is held and Player.Instance is not playing.
			if( e.LeftButton == MouseButtonState.Pressed && !Player.Instance.Playing)
			{
				// HorizontalOffset and ViewportWidth are used as item counts here, so offset 3 and
				// viewport 5 give the last visible index 7.
				ContentPresenter container = _documentsPanel.ItemContainerGenerator.ContainerFromIndex( ( int)HorizontalOffset + ( int)ViewportWidth - 1) as ContentPresenter;
				// Right edge of the last visible container in this control's coordinates, taken
				// before the move changes the layout.
				Point containerPoint = container.TransformToAncestor( this).Transform( new Point( container.ActualWidth, 0));

				// перемещаем документ
				DocumentsModel docModel = this.DataContext as DocumentsModel;
				docModel.Move( docModel.Items.IndexOf( _selectedDocModel), (int)HorizontalOffset + ( int)ViewportWidth - 1);

				_rightSubstitute.Visibility = Visibility.Hidden;
				// Fetched again at the same index, which now holds the moved document.
				container = _documentsPanel.ItemContainerGenerator.ContainerFromIndex( ( int)HorizontalOffset + ( int)ViewportWidth - 1) as ContentPresenter;

				// Берем закрутку за скроллером справа
				SlidingElement contSlidingElement = GuiUtils.VisualTreeHelper.GetChild<SlidingElement>( container);
				// Делаем её видимой над скроллером
				contSlidingElement.InitialOffset = _scrollContentPresenter.ActualWidth - containerPoint.X;
				// Смещаем закрутку за левую сторону Выделенного документа
				TranslateTransform tr = new TranslateTransform( contSlidingElement.InitialOffset, 0);
				contSlidingElement.RenderTransform = tr;
				// Starts the slide from the old right edge minus the element's width, after the
				// render transform has already shifted it by InitialOffset.
				_documentsPanel.ForceSliding( contSlidingElement, new Point( containerPoint.X - contSlidingElement.ActualWidth, containerPoint.Y));
				// Removing before adding keeps one subscription even if MouseMove fires many times
				// while the button is held.
				contSlidingElement.AnimationCompleted -= SelectedItem_AnimationCompleted;
				contSlidingElement.AnimationCompleted += SelectedItem_AnimationCompleted;
			}
		}

		private void SelectedItem_AnimationCompleted( SlidingElement obj)
		{
			// The refresh is posted at Render priority, and the handler unsubscribes itself, so
			// each completed animation leads to one ManageSubstitutes pass.
			this.Dispatcher.BeginInvoke( DispatcherPriority.Render, new Action( () =>
			{
				obj.AnimationCompleted -= SelectedItem_AnimationCompleted;
				
				// Визуальная коррекция, после сдвига на показ
				ManageSubstitutes( false);
			}));
		}

		private void LeftSubstitute_MouseMove( object sender, MouseEventArgs e)
		{
			if( e.LeftButton == MouseButtonState.Pressed)
			{
				// Перемещаем модель документа
				DocumentsModel docModel = this.DataContext as DocumentsModel;
				// Moves the selected document to the first visible index, which is
				// HorizontalOffset truncated to an int.
				docModel.Move( docModel.Items.IndexOf( _selectedDocModel), ( int)HorizontalOffset);
				// и убираем показ кнопки левой подстановки
				_leftSubstitute.Visibility = Visibility.Hidden;
			}
		}

		private void DocTabPanelScroll_SizeChanged( object sender, SizeChangedEventArgs e)
		{
			ManageSubstitutes( false);
		}

		private void DocTabPanelScroll_ScrollChanged( object sender, ScrollChangedEventArgs e)
		{
			// Left arrow is enabled once scrolled away from the start; right arrow is enabled
			// while the extent passes the viewport end, e.g. extent 10, offset 3, viewport 5 gives
			// 10 > 8.
			_lineLeft.IsEnabled = HorizontalOffset > 0;
			_lineRight.IsEnabled = ExtentWidth > ( HorizontalOffset + ViewportWidth);
			ManageSubstitutes( false);
		}

		
		private void _tabsArea_MouseLeftButtonDown( object sender, MouseButtonEventArgs e)
		{
			// Only a double click on the empty tab area raises CommandExecutedEvent, and marking
			// it handled stops further routing of that click.
			if( e.ClickCount == 2)
			{
				RaiseEvent( new RoutedEventArgs( Property.CommandExecutedEvent, new WmCommandParams( 57600u)));
				e.Handled = true;
			}
		}

		private void OverflowItems_MouseLeftButtonUp( object sender, MouseButtonEventArgs e)
		{
			FrameworkElement docItem = e.OriginalSource as FrameworkElement;

			if( docItem != null)
			{
				// Clears the overflow button's checked state before the selection event is raised.
				_overflowButton.IsChecked = false;
				e.Handled = true;

				// The clicked element's DataContext is read as a Document, and its ContextId
				// passes through WmCommandParams and comes back out as WParam for the event
				// arguments.
				WmCommandParams param = new WmCommandParams( ( uint)( docItem.DataContext as Document).ContextId);

				RaiseEvent( new DocumentRoutedEventArgs( SelTabChangedEvent, ( int)param.WParam));
			}
		}


		/// <summary>
		/// Substitute tab items shown at either edge in place of a cut-off selected tab.
		/// </summary>
		DocTabItem _leftSubstitute;
		DocTabItem _rightSubstitute;

		ScrollContentPresenter _scrollContentPresenter;

		/// <summary>
		/// Set by ManageSubstitutes when a substitute is shown, and read by both substitute
		/// MouseMove handlers.
		/// </summary>
		Document _selectedDocModel;

		RepeatButtonControl _lineRight;
		RepeatButtonControl _lineLeft;

		Rectangle _tabsArea;

		ToolButton _overflowButton;

		ItemsControl _overflowItems;

		PopupEmbedded _popup;

		DocTabPanel _documentsPanel;

	}
}
