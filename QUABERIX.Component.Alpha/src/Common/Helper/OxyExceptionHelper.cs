using OxyPlot;
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.Common.Helper
{
    /// <summary>
    /// Keeps the plot models built while the settings ask for it, each under a descriptive name.
    /// </summary>
    public class OxyExceptionHelper
    {
        public static OxyExceptionHelper Instance { get; } = new OxyExceptionHelper();

        private readonly Dictionary<PlotModel, string> _models = new Dictionary<PlotModel, string>();

        public void AddPlotModel(string name, PlotModel model)
        {
            if (model == null)
                return;
            lock (_models)
            {
                _models[model] = name;
            }
        }
    }
}
