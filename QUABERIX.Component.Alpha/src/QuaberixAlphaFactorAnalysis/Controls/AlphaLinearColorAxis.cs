using OxyPlot;
using System.Windows;
using static QUABERIX.Component.Alpha.Common.Helper.OxyPlotHelper;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Controls
{
    /// <summary>
    /// A colour axis drawn on its own, outside any plot: the legend beside a heat map.
    /// </summary>
    public class AlphaLinearColorAxis : MyLinearColorAxis
    {
        public double axisLeft;
        public double axisTop;
        public double axisRight;
        public double axisBottom;

        private PlotModel _model;

        public AlphaLinearColorAxis(Thickness margin)
        {
            axisLeft = margin.Left;
            axisTop = margin.Top;
            axisRight = margin.Right;
            axisBottom = margin.Bottom;
        }

        /// <summary>Draws the axis alone into rect: a model holding only this axis is laid out there (its padding places it at rect's corner).</summary>
        public void RenderAxis(OxyRect rect, IRenderContext rc)
        {
            if (_model == null)
            {
                _model = new PlotModel { PlotAreaBorderThickness = new OxyThickness(0) };
                _model.Axes.Add(this);
            }
            _model.Padding = new OxyThickness(rect.Left, rect.Top, 0, 0);
            IPlotModel model = _model;
            model.Update(true);
            model.Render(rc, rect.Right, rect.Bottom);
        }
    }
}
