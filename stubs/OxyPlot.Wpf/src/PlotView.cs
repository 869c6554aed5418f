// Stand-in for OxyPlot.Wpf's PlotView: draws its PlotModel (OxyPlot.Core) with WPF and hands mouse input to its controller.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView),
            new FrameworkPropertyMetadata((d, e) => ((PlotView)d).OnModelChanged()));

        public static readonly DependencyProperty ControllerProperty = DependencyProperty.Register("Controller", typeof(IPlotController), typeof(PlotView));

        public static readonly DependencyProperty DefaultTrackerTemplateProperty = DependencyProperty.Register("DefaultTrackerTemplate", typeof(ControlTemplate), typeof(PlotView));

        private PlotModel currentModel;
        private IPlotController defaultController;
        private TrackerHitResult tracker;
        private OxyRect? zoomRectangle;

        public PlotView()
        {
            Focusable = true;
            ClipToBounds = true;
        }

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public IPlotController Controller
        {
            get { return (IPlotController)GetValue(ControllerProperty); }
            set { SetValue(ControllerProperty, value); }
        }

        /// <summary>Kept for callers; the stand-in draws the tracker as a text box.</summary>
        public ControlTemplate DefaultTrackerTemplate
        {
            get { return (ControlTemplate)GetValue(DefaultTrackerTemplateProperty); }
            set { SetValue(DefaultTrackerTemplateProperty, value); }
        }

        public PlotModel ActualModel => currentModel;

        Model IView.ActualModel => currentModel;

        public IController ActualController => Controller ?? (defaultController ?? (defaultController = new PlotController()));

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        private void OnModelChanged()
        {
            if (currentModel != null)
                ((IPlotModel)currentModel).AttachPlotView(null);
            currentModel = Model;
            if (currentModel != null)
                ((IPlotModel)currentModel).AttachPlotView(this);
            InvalidatePlot(true);
        }

        /// <summary>Updates the model (its data too when updateData) and redraws; callable from any thread.</summary>
        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel model = currentModel;
            if (model != null)
            {
                lock (model.SyncRoot)
                    ((IPlotModel)model).Update(updateData);
            }
            if (Dispatcher.CheckAccess())
                InvalidateVisual();
            else
                Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            PlotModel model = currentModel;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            var rc = new DrawingRenderContext(drawingContext);
            OxyRect area = ClientArea;
            lock (model.SyncRoot)
            {
                rc.DrawRectangle(area, ((IPlotModel)model).Background, OxyColors.Undefined, 0);
                ((IPlotModel)model).Render(rc, area.Width, area.Height);
            }
            if (zoomRectangle.HasValue)
                rc.DrawRectangle(zoomRectangle.Value, OxyColor.FromAColor(40, OxyColors.Gray), OxyColors.Gray, 1);
            if (tracker != null && !string.IsNullOrEmpty(tracker.Text))
            {
                OxySize size = rc.MeasureText(tracker.Text, null, 12, 400);
                var box = new OxyRect(tracker.Position.X + 8, tracker.Position.Y + 8, size.Width + 8, size.Height + 6);
                rc.DrawRectangle(box, OxyColor.FromAColor(230, OxyColors.White), OxyColors.Black, 1);
                rc.DrawText(new ScreenPoint(box.Left + 4, box.Top + 3), tracker.Text, OxyColors.Black, null, 12, 400, 0,
                    OxyPlot.HorizontalAlignment.Left, OxyPlot.VerticalAlignment.Top, null);
            }
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
            tracker = trackerHitResult;
            InvalidateVisual();
        }

        public void HideTracker()
        {
            tracker = null;
            InvalidateVisual();
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
            zoomRectangle = rectangle;
            InvalidateVisual();
        }

        public void HideZoomRectangle()
        {
            zoomRectangle = null;
            InvalidateVisual();
        }

        public void SetCursorType(CursorType cursorType)
        {
            switch (cursorType)
            {
                case CursorType.Pan:
                    Cursor = Cursors.Hand;
                    break;
                case CursorType.ZoomRectangle:
                    Cursor = Cursors.SizeNWSE;
                    break;
                case CursorType.ZoomHorizontal:
                    Cursor = Cursors.SizeWE;
                    break;
                case CursorType.ZoomVertical:
                    Cursor = Cursors.SizeNS;
                    break;
                default:
                    Cursor = Cursors.Arrow;
                    break;
            }
        }

        public void SetClipboardText(string text) => Clipboard.SetText(text);

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Handled)
                return;
            Focus();
            CaptureMouse();
            var args = new OxyMouseDownEventArgs
            {
                ChangedButton = ToOxy(e.ChangedButton),
                ClickCount = e.ClickCount,
                Position = Position(e),
                ModifierKeys = Modifiers(),
            };
            e.Handled = ActualController.HandleMouseDown(this, args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!e.Handled)
                e.Handled = ActualController.HandleMouseMove(this, MouseArgs(e));
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Handled)
                return;
            ReleaseMouseCapture();
            e.Handled = ActualController.HandleMouseUp(this, MouseArgs(e));
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!e.Handled)
                e.Handled = ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs { Delta = e.Delta, Position = Position(e), ModifierKeys = Modifiers() });
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!e.Handled)
                e.Handled = ActualController.HandleMouseEnter(this, MouseArgs(e));
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (!e.Handled)
                e.Handled = ActualController.HandleMouseLeave(this, MouseArgs(e));
        }

        private OxyMouseEventArgs MouseArgs(MouseEventArgs e) => new OxyMouseEventArgs { Position = Position(e), ModifierKeys = Modifiers() };

        private ScreenPoint Position(MouseEventArgs e)
        {
            Point p = e.GetPosition(this);
            return new ScreenPoint(p.X, p.Y);
        }

        private static OxyModifierKeys Modifiers()
        {
            ModifierKeys keys = Keyboard.Modifiers;
            var result = OxyModifierKeys.None;
            if ((keys & ModifierKeys.Shift) != 0)
                result |= OxyModifierKeys.Shift;
            if ((keys & ModifierKeys.Control) != 0)
                result |= OxyModifierKeys.Control;
            if ((keys & ModifierKeys.Alt) != 0)
                result |= OxyModifierKeys.Alt;
            if ((keys & ModifierKeys.Windows) != 0)
                result |= OxyModifierKeys.Windows;
            return result;
        }

        private static OxyMouseButton ToOxy(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return OxyMouseButton.Left;
                case MouseButton.Middle:
                    return OxyMouseButton.Middle;
                case MouseButton.Right:
                    return OxyMouseButton.Right;
                case MouseButton.XButton1:
                    return OxyMouseButton.XButton1;
                default:
                    return OxyMouseButton.XButton2;
            }
        }
    }
}
