/*
 * A semi-transparent popup that shows a bitmap snapshot of a dragged element and follows the
 * mouse. Assigning Element takes the snapshot and records where inside the element the mouse
 * grabbed it. Show positions and opens the popup and captures the mouse to PlacementTarget.
 * UpdatePosition moves the popup by the current cursor position minus that grab point, and Close
 * hides the popup and releases capture. Element has to be set before Show so the grab offset is
 * known. Data holds the dragged item for subclasses to use.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bribebex.WPF.Controls.Properties;

namespace DragPreview;

internal class DragPreviewPopup : Popup
{
	internal static readonly DependencyProperty ElementProperty = DependencyProperty.Register(nameof(Element), typeof(FrameworkElement), typeof(DragPreviewPopup), new FrameworkPropertyMetadata(OnElementChanged));

	/// <summary>
	/// Mouse position relative to Element at the moment Element was assigned. UpdatePosition
	/// subtracts it so the snapshot keeps its grab offset from the cursor.
	/// </summary>
	private Point dragStartPoint;

	private object data;

	internal object Data
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return data;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			data = value;
		}
	}

	internal FrameworkElement Element
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return (FrameworkElement)GetValue(ElementProperty);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			SetValue(ElementProperty, value);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static DragPreviewPopup()
	{
		Popup.AllowsTransparencyProperty.OverrideMetadata(typeof(DragPreviewPopup), new FrameworkPropertyMetadata(true));
		UIElement.OpacityProperty.OverrideMetadata(typeof(DragPreviewPopup), new FrameworkPropertyMetadata(0.8));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected Point GetDragStartPoint()
	{
		return dragStartPoint;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected void SetDragStartPoint(Point point)
	{
		dragStartPoint = point;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void OnElementChanged(DependencyObject e, DependencyPropertyChangedEventArgs i)
	{
		DragPreviewPopup obj = e as DragPreviewPopup;
		FrameworkElement frameworkElement = i.NewValue as FrameworkElement;
		if (frameworkElement != null)
		{
			obj.CreateSnapshot(frameworkElement);
			obj.SetDragStartPoint(Mouse.GetPosition(frameworkElement));
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void CreateSnapshot(FrameworkElement element)
	{
		DrawingVisual drawingVisual = new DrawingVisual();
		using (DrawingContext drawingContext = drawingVisual.RenderOpen())
		{
			// Uses the element's laid-out ActualWidth and ActualHeight, so the element must
			// already have been measured and arranged.
			Rect rect = new Rect(new Size(element.ActualWidth, element.ActualHeight));
			VisualBrush brush = new VisualBrush(element)
			{
				Stretch = Stretch.None
			};
			drawingContext.PushOpacity(0.8);
			drawingContext.DrawRectangle(brush, null, rect);
			drawingContext.Pop();
			drawingContext.Close();
		}
		// Renders at 96 DPI, one pixel per device-independent unit, with the size cut down to
		// whole pixels.
		RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96.0, 96.0, PixelFormats.Pbgra32);
		renderTargetBitmap.Render(drawingVisual);
		base.Child = new Image
		{
			Source = renderTargetBitmap
		};
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal virtual void Show()
	{
		UpdatePosition();
		IsOpen = true;
		// Capture sends all mouse input to PlacementTarget, wherever the pointer is, until Close
		// releases it.
		Mouse.Capture(base.PlacementTarget);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal virtual void Close()
	{
		IsOpen = false;
		Mouse.Capture(null);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal virtual void UpdatePosition()
	{
		Point position = Mouse.GetPosition(base.PlacementTarget);
		// Example: grabbed at (10,5) inside the element with the cursor at (200,40) relative to
		// PlacementTarget, the offsets become (190,35).
		HorizontalOffset = position.X - GetDragStartPoint().X;
		VerticalOffset = position.Y - GetDragStartPoint().Y;
	}
}
