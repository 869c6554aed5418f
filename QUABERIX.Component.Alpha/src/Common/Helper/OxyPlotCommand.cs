/*
 * Adds two hover commands for OxyPlot WPF views, plus a bar series with its own legend drawing.
 * One command uses the stock tracker. The other installs AlphaTrackerManipulator, which shows the
 * tracker at the first data point at or to the right of the cursor and lets the Left and Right
 * arrow keys step it along a line series. Each hover builds a new manipulator and stores it in a
 * shared static field, which the next constructor reads to detach the old key handlers. Keyboard
 * stepping starts from the hit result that mouse tracking last saved, and two reset events keep
 * the mouse and keyboard paths from overriding each other.
 */
using QUABERIX.Common.Controls;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Wpf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Axis = OxyPlot.Axes.Axis;
using Series = OxyPlot.Series.Series;
using LineSeries = OxyPlot.Series.LineSeries;
using DataPointSeries = OxyPlot.Series.DataPointSeries;
using XYAxisSeries = OxyPlot.Series.XYAxisSeries;
using LinearBarSeries = OxyPlot.Series.LinearBarSeries;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Commands that extend OxyPlot functionality.
    /// </summary>
    public static class OxyPlotCommand
    {
        /// <summary>
        /// Track Manipulator
        /// </summary>
        public static AlphaTrackerManipulator alphaTrackerManipulator;

        /// <summary>
        /// Initializes static members of the <see cref="OxyPlotCommand" /> class.
        /// </summary>
        static OxyPlotCommand()
        {
            // HitScan command
            HoverTrack = new DelegatePlotCommand<OxyMouseEventArgs>(
                (view, controller, args) =>
                {
                    // The stock tracker is set so it does not snap, reports only actual data
                    // points and may jump between series while hovering.
                    OnHoverTrack(view, controller, args);
                });

            AlphaHoverTrack = new DelegatePlotCommand<OxyMouseEventArgs>(
               (view, controller, args) =>
               {
                   // A new manipulator is built on every hover start, not reused.
                   OnAlphaHoverTrack(view, controller, args);
               });

        }

        private static void OnHoverTrack(IPlotView view, IController controller, OxyMouseEventArgs args)
        {
            controller.AddHoverManipulator(view, new TrackerManipulator(view) { Snap = false, PointsOnly = true, LockToInitialSeries = false }, args);
        }

        /// <summary>
        /// Any exception from building or registering the manipulator is caught here and the hover
        /// simply gets no tracker.
        /// </summary>
        private static void OnAlphaHoverTrack(IPlotView view, IController controller, OxyMouseEventArgs args)
        {
            try
            {
                // The object initializer runs after the constructor, so these values replace the
                // PointsOnly = false and LockToInitialSeries = true set there. Mouse tracking
                // therefore picks the series again on each move.
                alphaTrackerManipulator = new AlphaTrackerManipulator(view) { Snap = false, PointsOnly = true, LockToInitialSeries = false };

                // The static field is only assigned after construction returns, so inside the
                // constructor it still holds the previous instance.
                controller.AddHoverManipulator(view, alphaTrackerManipulator, args);


                // The constructor captured the mouse to take focus; releasing it here lets normal
                // mouse routing continue while the view keeps keyboard focus.
                var cursor = view as PlotView;
                cursor.ReleaseMouseCapture();

            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Gets the HitScan command.
        /// </summary>
        /// <value>The track command.</value>
        public static IViewCommand<OxyMouseEventArgs> HoverTrack { get; private set; }

        /// <summary>
        /// Gets the HitScan command.
        /// </summary>
        /// <value>The track command.</value>
        public static IViewCommand<OxyMouseEventArgs> AlphaHoverTrack { get; private set; }



    }


    /// <summary>
    /// Alpha Track Manipulator
    /// </summary>
    public class AlphaTrackerManipulator : TrackerManipulator
    {
        /// <summary>
        /// The view must be a WPF PlotView with a model, because the constructor reads its
        /// DefaultXAxis and DefaultYAxis straight away.
        /// </summary>
        private PlotView _plotView;
        /// <summary>
        /// Current X
        /// </summary>
        Axis XAxis;

        /// <summary>
        /// Current Y
        /// </summary>
        Axis YAxis;

        /// <summary>
        /// 创建一个就绪状态的<see cref="ManualResetEventSlim" />实例
        /// </summary>
        ManualResetEventSlim ret = new ManualResetEventSlim(false);

        /// <summary>
        /// 创建一个就绪状态的<see cref="ManualResetEventSlim" />实例
        /// </summary>
        ManualResetEventSlim retMouse = new ManualResetEventSlim(false);

        /// <summary>
        /// Track Hit Result
        /// </summary>
        public TrackerHitResult trackerHitResult;

        /// <summary>
        /// Current Series
        /// </summary>
        private Series currentSeries;

        /// <summary>
        /// Index
        /// </summary>
        private int _index = -1;

        /// <summary>
        /// 初始化 AlphaTrackerManipulator 类的新实例。
        /// </summary>
        public AlphaTrackerManipulator(IPlotView plotView)
            : base(plotView)
        {
            _plotView = plotView as PlotView;

            PointsOnly = false;

            LockToInitialSeries = true;

            XAxis = _plotView.Model.DefaultXAxis;

            YAxis = _plotView.Model.DefaultYAxis;

            //焦点
            _plotView.CaptureMouse();
            // Focus is needed for PreviewKeyDown and PreviewKeyUp to reach this view, so arrow-key
            // stepping depends on it.
            _plotView.Focus();
            // The previous manipulator's key handlers are removed so that only the newest instance
            // stays subscribed.
            var previous = OxyPlotCommand.alphaTrackerManipulator;
            // This reads the instance stored by the previous hover. Removing its handlers stops a
            // single key press from being handled by several manipulators.
            if (previous != null && previous != this && previous._plotView != null)
            {
                previous._plotView.PreviewKeyDown -= new KeyEventHandler(previous._plotView_PreviewKeyDown);
                previous._plotView.PreviewKeyUp -= new KeyEventHandler(previous._plotView_PreviewKeyUp);
            }
            // Removing before adding keeps at most one subscription per instance, because
            // delegates built from the same target and method compare equal.
            _plotView.PreviewKeyDown -= new KeyEventHandler(_plotView_PreviewKeyDown);
            _plotView.PreviewKeyDown += new KeyEventHandler(_plotView_PreviewKeyDown);
            _plotView.PreviewKeyUp -= new KeyEventHandler(_plotView_PreviewKeyUp);
            _plotView.PreviewKeyUp += new KeyEventHandler(_plotView_PreviewKeyUp);
        }

        /// <summary>
        /// Plot View PreviewKeyUp
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> containing the event data.</param>
        private void _plotView_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Releasing a key clears the gate that keeps Delta suspended, so mouse movement can
            // move the tracker again.
            retMouse.Reset();
        }

        /// <summary>
        /// Plot View PreviewKeyDown
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs" /> containing the event data.</param>
        private void _plotView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This acts as a throttle. Once a key press is handled, further presses, including
            // auto-repeat, are ignored until the background reset about 100 ms later.
            if (ret.IsSet) { return; }
            ret.Set();

            // Setting this makes Delta return at once, so a small mouse move cannot overwrite the
            // tracker while the key is held.
            retMouse.Set();
            try
            {
                // Keyboard stepping can only continue from a hit that Delta already stored, so
                // nothing moves before the mouse has tracked a point.
                if (trackerHitResult == null || trackerHitResult.Series == null)
                    return;

                LineSeries lineSeries = trackerHitResult.Series as LineSeries;

                // Only line series with at least two points can be stepped.
                if (lineSeries == null || lineSeries.Points.Count <= 1)
                    return;

                double width = PlotView.ActualModel.PlotArea.Width / lineSeries.Points.Count;

                trackerHitResult.PlotModel = PlotView.ActualModel;

                Axis XAxis = PlotView.ActualModel.DefaultXAxis;

                if (e.Key == Key.Left)
                {
                    int index = (int)trackerHitResult.Index;
                    // Stepping left stops at index 0. For example, index 3 moves to Points[2], and
                    // index 0 stays put.
                    if (index < 1)
                        return;

                    // Unlike Delta, which uses the mouse Y, this places the tracker at the point's
                    // full transformed screen position.
                    var ss = lineSeries.Transform(lineSeries.Points[index - 1]);

                    trackerHitResult.DataPoint = lineSeries.Points[index - 1];

                    trackerHitResult.Position = ss;

                    trackerHitResult.Index = index - 1;

                    PlotView.ShowTracker(trackerHitResult);

                    PlotView.ActualModel.RaiseTrackerChanged(trackerHitResult);
                }

                if (e.Key == Key.Right)
                {
                    int index = (int)trackerHitResult.Index;

                    // Stepping right stops at the last index, Count - 1.
                    if (index >= lineSeries.Points.Count - 1)
                        return;

                    var ss = lineSeries.Transform(lineSeries.Points[index + 1]);

                    trackerHitResult.DataPoint = lineSeries.Points[index + 1];

                    trackerHitResult.Position = ss;

                    trackerHitResult.Index = index + 1;

                    PlotView.ShowTracker(trackerHitResult);

                    PlotView.ActualModel.RaiseTrackerChanged(trackerHitResult);

                }

            }
            catch (Exception ex)
            {

            }
            finally
            {
                // The gate is reset on a background task after a short sleep, which is what spaces
                // out handled key presses.
                Task.Run(() =>
                {
                    Thread.Sleep(100);
                    ret.Reset();
                });
            }

        }

        /// <summary>
        /// 是否点位是有效
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        bool IsValidPoint(DataPoint pt)
        {
            // A point counts only if both default axes exist and accept its X and Y values, so
            // points these axes reject are skipped.
            return XAxis != null && XAxis.IsValidValue(pt.X)
                && YAxis != null && YAxis.IsValidValue(pt.Y);
        }

        /// <summary>
        /// Gets the i'th item in the given item source.
        /// </summary>
        /// <param name="itemsSource">The items source.</param>
        /// <param name="index">The index.</param>
        /// <returns>The item.</returns>
        protected static object GetItem(IEnumerable itemsSource, int index)
        {
            // A null source or a negative index gives null instead of an exception.
            if (itemsSource == null || index < 0)
            {
                return null;
            }

            // Use IList if possible to avoid throwing exceptions from Enumerable.ElementAt()
            var list = itemsSource as IList;
            // Lists are read by position, and an index at or past Count returns null.
            if (list != null)
            {
                // Extra bounds check to avoid exception trace in VS debugger
                if (index >= list.Count || index < 0)
                {
                    return null;
                }

                return list[index];
            }

            // For other sequences the counter moves forward on each item, so index 2 returns the
            // third item, and an index past the end gives null.
            var i = 0;
            return itemsSource.Cast<object>().FirstOrDefault(item => i++ == index);
        }



        public override void Delta(OxyMouseEventArgs e)
        {
            // While an arrow key is held, mouse movement is ignored.
            if (retMouse.IsSet) { return; }

            base.Delta(e);
            try
            {
                e.Handled = true;

                // Find the nearest series to the mouse click
                if (currentSeries == null || !LockToInitialSeries)
                {
                    // The series is chosen again on each move when the lock is off, using a 200
                    // pixel search radius around the cursor.
                    currentSeries = PlotView.ActualModel != null ? PlotView.ActualModel.GetSeriesFromPoint(e.Position, 200) : null;

                    // When no series is near the cursor, the first series in the model is used.
                    if (currentSeries == null)
                        currentSeries = PlotView.ActualModel.Series.FirstOrDefault();
                }

                // No current series, no tracker to show
                if (currentSeries == null)
                {
                    // With LockToInitialSeries on, an existing tracker stays visible when no
                    // series is found.
                    if (!LockToInitialSeries)
                    {
                        PlotView.HideTracker();
                    }
                    return;
                }

                var model = PlotView.ActualModel;
                if (model == null)
                {
                    return;
                }

                var plotArea = model.PlotArea;
                // Moves outside the plot area leave the tracker where it was.
                if (!plotArea.Contains(e.Position.X, e.Position.Y))
                {
                    return;
                }

                ScreenPoint sp = new ScreenPoint();
                DataPoint bp = new DataPoint();
                double index = -1;

                // Only series that expose a Points list can be tracked.
                var pointSeries = currentSeries as DataPointSeries;
                if (pointSeries == null)
                {
                    return;
                }

                // mindist stays at MaxValue unless a point matches, so it tells the code below
                // whether a hit was found.
                Double mindist = double.MaxValue;
                int xIndex = 0;
                // Find the nearest point
                foreach (var point in pointSeries.Points.Skip(0))
                {
                    // The first match ends the loop, so the chosen point is the first one that
                    // qualifies. For example, with screen X values of 100, 150 and 200 and the
                    // cursor at 160, the point at 200 is chosen with index 2.
                    if (index != -1)
                    {
                        break;
                    }
                    // xIndex still advances for skipped points, so index keeps matching the
                    // point's position in Points.
                    if (!IsValidPoint(point))
                    {
                        xIndex++;
                        continue;
                    }
                    // The series' own X axis is preferred, and the default X axis is used
                    // otherwise.
                    var xyAxisSeries = currentSeries as XYAxisSeries;
                    ScreenPoint spp;
                    if (xyAxisSeries != null && xyAxisSeries.XAxis != null)
                    {
                        spp = xyAxisSeries.XAxis.Transform(point.X, point.Y, xyAxisSeries.XAxis);
                    }
                    else
                    {
                        spp = XAxis.Transform(point.X, point.Y, XAxis);
                    }

                    // For bar series, a point matches when it lies within 10 pixels of the cursor
                    // on either side.
                    if (currentSeries.GetType() == typeof(AlphaLinearBarSeries))
                    {
                        var tempdist = spp.X - e.Position.X;

                        if (Math.Abs(tempdist) <= 10)
                        {
                            bp = point;
                            sp = spp;
                            mindist = tempdist;
                            index = xIndex;
                        }

                    }
                    else
                    {
                        var tempdist = spp.X - e.Position.X;
                        // For other series, a point matches when it lies at or to the right of the
                        // cursor.
                        if (tempdist >= 0)
                        {
                            bp = point;
                            sp = spp;
                            mindist = tempdist;

                            index = xIndex;
                        }
                    }


                    xIndex++;
                }

                if (mindist < double.MaxValue)
                {
                    // Item is looked up from Points by position, so it is the DataPoint itself and
                    // not an element of any ItemsSource.
                    var item = GetItem(pointSeries.Points, (int)Math.Round(index));
                    var result = new TrackerHitResult()
                    {
                        Series = currentSeries,
                        DataPoint = bp,
                        Position = sp,
                        Item = item,
                        Index = index
                    };

                    if (result != null && index >= 0)
                    {
                        result.PlotModel = PlotView.ActualModel;

                        // Bars show the tracker at the cursor. Other series use the point's X with
                        // the cursor's Y, so the tracker follows vertically.
                        if (currentSeries.GetType() == typeof(AlphaLinearBarSeries))
                            result.Position = new ScreenPoint(e.Position.X, e.Position.Y);
                        else
                            result.Position = new ScreenPoint(sp.X, e.Position.Y);


                        PlotView.ShowTracker(result);
                        PlotView.ActualModel.RaiseTrackerChanged(result);

                        trackerHitResult = result;

                        // The hit is stored on the default X axis Tag and in trackerHitResult, so
                        // the key handler and any code reading Tag can use the last tracked point.
                        PlotView.ActualModel.DefaultXAxis.Tag = trackerHitResult;
                        _index = (int)trackerHitResult.Index;
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Mouse tracking starts here: a series within 100 pixels is chosen first, then Delta
        /// places the tracker immediately.
        /// </summary>
        public override void Started(OxyMouseEventArgs e)
        {
            base.Started(e);
            currentSeries = PlotView.ActualModel != null ? PlotView.ActualModel.GetSeriesFromPoint(e.Position, 100) : null;

            Delta(e);
        }

        /// <summary>
        /// When tracking ends, the series is cleared so the next Started picks a new one.
        /// </summary>
        public override void Completed(OxyMouseEventArgs e)
        {
            base.Completed(e);
            e.Handled = true;
            currentSeries = null;
            PlotView.HideTracker();
            if (PlotView != null && PlotView.ActualModel != null)
            {
                // Raising the event with null tells listeners that no point is being tracked any
                // more.
                PlotView.ActualModel.RaiseTrackerChanged(null);
            }
        }
    }

    /// <summary>
    /// Alpha Line Bar Series
    /// </summary>
    public class AlphaLinearBarSeries : LinearBarSeries
    {

        /// <summary>
        /// The legend is two thin bars, 15 by 1 pixels, both starting at the vertical middle of the
        /// box.
        /// </summary>
        public override void RenderLegend(IRenderContext rc, OxyRect legendBox)
        {
            var xmiddle = (legendBox.Left + legendBox.Right) / 2;
            var ymiddle = (legendBox.Top + legendBox.Bottom) / 2;
            // dh is 80 percent of the box height and only sets the horizontal offsets. For
            // example, with a height of 10 and a middle X of 50, dh is 8, so the positive bar
            // starts at X 46.
            var dh = (legendBox.Bottom - legendBox.Top) * 0.8;
            var dw = dh;
            rc.DrawRectangleAsPolygon(new OxyRect(xmiddle - 0.5 * dw, ymiddle, 15, 1), FillColor, StrokeColor, StrokeThickness);
            // The negative-colour bar starts one more dh to the left, at X 38 in the same example,
            // so with the fixed width of 15 the two bars overlap.
            rc.DrawRectangleAsPolygon(new OxyRect(xmiddle - 0.5 * dw - dw, ymiddle, 15, 1), NegativeFillColor, NegativeStrokeColor, StrokeThickness);
        }
    }

}
