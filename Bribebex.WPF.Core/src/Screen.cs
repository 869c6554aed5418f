/*
 * A ViewAware base that resolves the event aggregator and window manager from IoC on every
 * property read, without caching them.
 */
using System.Windows.Controls;
using System.Windows;

namespace Bribebex.WPF.Core
{
    public class Screen : ViewAware, IScreen
    {
        public Screen()
        {
        }

        public IEventAggregator EventAggregator
        {
            get
            {
                return IoC.Get<IEventAggregator>();
            }
        }

        public WindowManager WindowManager
        {
            get
            {
                return IoC.Get<WindowManager>();
            }
        }
    }
}
