/*
 * A WPF tab control that builds its own tab containers, exposes layout and appearance properties
 * for its template, and lets a dragged tab be pulled out into a separate floating tab control.
 * ShowDragPreview stores a preview popup in dragPreview, and that field is the state the mouse
 * handlers share. While the left button is held and CanReorderItem is true, OnMouseMove moves the
 * preview. Once IsOutsideTabBounds reports the pointer has left the strip, OnMouseMove removes the
 * item through RemoveAt and rehosts its container in a new CTab shown in a Popup. Mouse moves do
 * nothing until ShowDragPreview has been called, and OnMouseUp ends the drag.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;
using DragPreview;
using TabDragging;

namespace Bribebex.WPF.Controls
{
	public class CTab : TabControl
	{
		#region Fields

		/// <summary>
		/// Preview for the drag in progress, or null when there is none. ShowDragPreview sets it,
		/// and both OnMouseUp and a tear-out clear it.
		/// </summary>
		private DragPreviewPopup dragPreview;

		public static readonly RoutedEvent DragOutEvent;

		public static readonly DependencyProperty HostHorizontalAlignmentProperty;

		public static readonly DependencyProperty HostVerticalAlignmentProperty;

		public static readonly DependencyProperty HostMarginProperty;

		public static readonly DependencyProperty ToolbarProperty;

		public static readonly DependencyProperty RightToolbarProperty;

		public static readonly DependencyProperty ContentMarginProperty;

		public static readonly DependencyProperty ContentBackgroundProperty;

		public static readonly DependencyProperty ContentBorderBrushProperty;

		public static readonly DependencyProperty ContentBorderThicknessProperty;

		public static readonly DependencyProperty CanReorderItemProperty;

		public static readonly DependencyProperty CanRemoveItemProperty;

		#endregion

		#region Constructors

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CTab()
		{
			// Bubble routing means handlers attached on ancestor elements receive the event as
			// well as this control.
			DragOutEvent = EventManager.RegisterRoutedEvent("DragOut", RoutingStrategy.Bubble, typeof(DragOutEventHandler), typeof(CTab));
			HostHorizontalAlignmentProperty = DependencyProperty.Register("HostHorizontalAlignment", typeof(HorizontalAlignment), typeof(CTab));
			HostVerticalAlignmentProperty = DependencyProperty.Register("HostVerticalAlignment", typeof(VerticalAlignment), typeof(CTab));
			// Only HostMargin and ContentMargin get an explicit zero default. The other alignment,
			// brush and thickness properties start at their type's default value.
			HostMarginProperty = DependencyProperty.Register("HostMargin", typeof(Thickness), typeof(CTab), new FrameworkPropertyMetadata(new Thickness(0.0)));
			ToolbarProperty = DependencyProperty.Register("Toolbar", typeof(object), typeof(CTab));
			RightToolbarProperty = DependencyProperty.Register("RightToolbar", typeof(object), typeof(CTab));
			ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(Thickness), typeof(CTab), new FrameworkPropertyMetadata(new Thickness(0.0)));
			ContentBackgroundProperty = DependencyProperty.Register("ContentBackground", typeof(Brush), typeof(CTab));
			ContentBorderBrushProperty = DependencyProperty.Register("ContentBorderBrush", typeof(Brush), typeof(CTab));
			ContentBorderThicknessProperty = DependencyProperty.Register("ContentBorderThickness", typeof(Thickness), typeof(CTab));
			// Both flags default to false, so tabs can be neither dragged out nor closed until a
			// caller turns them on.
			CanReorderItemProperty = DependencyProperty.Register("CanReorderItem", typeof(bool), typeof(CTab), new FrameworkPropertyMetadata(false));
			CanRemoveItemProperty = DependencyProperty.Register("CanRemoveItem", typeof(bool), typeof(CTab), new FrameworkPropertyMetadata(false));
			// The control itself takes no keyboard focus. The default style key makes the theme
			// style keyed to CTab supply the template, and IsOutsideTabBounds looks up its
			// PART_Toolbar.
			UIElement.FocusableProperty.OverrideMetadata(typeof(CTab), new FrameworkPropertyMetadata(false));
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CTab), new FrameworkPropertyMetadata(typeof(CTab)));
		}

		#endregion

		#region Events

		public event DragOutEventHandler DragOut
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Handlers are stored by the routed event system through AddHandler, so no
				// delegate field backs this event.
				AddHandler(DragOutEvent, value);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				RemoveHandler(DragOutEvent, value);
			}
		}

		#endregion

		#region Properties

		internal bool IsDragging
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public HorizontalAlignment HostHorizontalAlignment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (HorizontalAlignment)GetValue(HostHorizontalAlignmentProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(HostHorizontalAlignmentProperty, value);
			}
		}

		public VerticalAlignment HostVerticalAlignment
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (VerticalAlignment)GetValue(HostVerticalAlignmentProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(HostVerticalAlignmentProperty, value);
			}
		}

		public Thickness HostMargin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Thickness)GetValue(HostMarginProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(HostMarginProperty, value);
			}
		}

		public object Toolbar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(ToolbarProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ToolbarProperty, value);
			}
		}

		public object RightToolbar
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetValue(RightToolbarProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(RightToolbarProperty, value);
			}
		}

		public Thickness ContentMargin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Thickness)GetValue(ContentMarginProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ContentMarginProperty, value);
			}
		}

		public Brush ContentBackground
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Brush)GetValue(ContentBackgroundProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ContentBackgroundProperty, value);
			}
		}

		public Brush ContentBorderBrush
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Brush)GetValue(ContentBorderBrushProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ContentBorderBrushProperty, value);
			}
		}

		public Thickness ContentBorderThickness
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Thickness)GetValue(ContentBorderThicknessProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(ContentBorderThicknessProperty, value);
			}
		}

		public bool CanReorderItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (bool)GetValue(CanReorderItemProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(CanReorderItemProperty, value);
			}
		}

		public bool CanRemoveItem
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (bool)GetValue(CanRemoveItemProperty);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetValue(CanRemoveItemProperty, value);
			}
		}

		#endregion

		#region Overrided Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override DependencyObject GetContainerForItemOverride()
		{
			// The binding's source is this control itself, not the DataContext. Toggling
			// CanRemoveItem therefore updates CanClose on every generated tab at once.
			CTabItem tabItem = new CTabItem();
			Binding binding = new Binding();
			binding.Source = this;
			binding.Path = new PropertyPath("CanRemoveItem", new object[0]);
			tabItem.SetBinding(CTabItem.CanCloseProperty, binding);
			return tabItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			// Items that are already CTabItem are used as their own containers, so they never get
			// the CanClose binding from GetContainerForItemOverride.
			return item is CTabItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// With reordering off, an open preview is neither moved nor torn out. Only a mouse up
			// closes it.
			if (!CanReorderItem)
			{
				return;
			}
			if (dragPreview != null && e.LeftButton == MouseButtonState.Pressed)
			{
				if (IsOutsideTabBounds(e))
				{
					// The item is read before the preview is closed and cleared. Its container is
					// then looked up while the item is still in this control, because the
					// generator stops mapping an item once it is removed.
					object data = dragPreview.Data;
					dragPreview.Close();
					dragPreview = null;
					CTabItem cTabItem = ItemContainerGenerator.ContainerFromItem(data) as CTabItem;
					// The item leaves this control before its container is added to the new CTab.
					// That way the container is not held by two controls at once.
					RemoveAt(Items.IndexOf(data));
					CTab cTab = new CTab();
					cTab.AddChild(cTabItem);
					// Relative placement with no offsets puts the new tab control at this
					// control's top-left corner. The popup is not kept in any field.
					Popup popup = new Popup();
					popup.PlacementTarget = this;
					popup.Placement = PlacementMode.Relative;
					popup.Child = cTab;
					popup.IsOpen = true;
					return;
				}
				// While the pointer is still inside the bounds, the preview only follows it.
				dragPreview.UpdatePosition();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			base.OnMouseUp(e);
			// Mouse up with any button ends the drag.
			if (dragPreview != null)
			{
				dragPreview.Close();
				dragPreview = null;
			}
		}

		#endregion

		#region Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShowDragPreview(FrameworkElement element, object item)
		{
			// A new preview replaces any earlier one, which is closed first.
			if (dragPreview != null)
			{
				// A second call closes the earlier preview first, so only one stays open.
				dragPreview.Close();
			}
			dragPreview = new TabDragPopup
			{
				PlacementTarget = this,
				Placement = PlacementMode.Relative,
				Data = item,
				Element = element
			};
			dragPreview.Show();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual bool IsOutsideTabBounds(MouseEventArgs e)
		{
			// Horizontal test against the control's own width. With ActualWidth 400, X = -5 or X =
			// 401 counts as outside.
			Point position = e.GetPosition(this);
			if (position.X < 0.0 || position.X > ActualWidth)
			{
				return true;
			}
			// Vertical test uses the template's PART_Toolbar with 30 units of slack above and
			// below. For a toolbar 28 high, Y from -30 to 58 stays inside. A template without that
			// part never tears a tab out by vertical movement.
			FrameworkElement frameworkElement = Template.FindName("PART_Toolbar", this) as FrameworkElement;
			if (frameworkElement != null)
			{
				Point position2 = e.GetPosition(frameworkElement);
				if (position2.Y < -30.0 || position2.Y > frameworkElement.ActualHeight + 30.0)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void RemoveAt(int index)
		{
			// Without ItemsSource, the item is removed from Items directly. With a source, it is
			// removed from that collection cast to IList, so the bound data itself changes. A
			// source that is not an IList leaves the item in place.
			if (ItemsSource == null)
			{
				Items.RemoveAt(index);
				return;
			}
			IList list = ItemsSource as IList;
			if (list != null)
			{
				list.RemoveAt(index);
			}
		}
		#endregion
	}
}
