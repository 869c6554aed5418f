/*
 * Base user control for chart and grid panels. It holds a chart type, an optional action and a
 * source object, and assigning a different ChartSource starts the action asynchronously.
 */
using QUABERIX.Component.Alpha.Common.Enums;
using System;
using System.Windows;
using System.Windows.Controls;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    public class SimplePlugin : System.Windows.Controls.UserControl
    {
        public Action action;
        public Common.Enums.ChartPluginType ChartPluginType { get; set; }
        object _ChartSource = null;
        public object ChartSource
        {
            get { return _ChartSource; }
            set
            {
                // Compares references on object, so assigning the same instance again does not
                // rerun the action.
                if (_ChartSource != value)
                {
                    _ChartSource = value;
                    if (action != null)
                    {
                        // The action runs off the calling thread, and no callback or EndInvoke
                        // observes its result or exceptions.
                        action.BeginInvoke(null, null);
                    }
                }
            }
        }
    }
}
