/*
 * Turns navigation requests into event-aggregator messages: it first requests a user login when
 * one is needed, then publishes a menu route and a plugin route.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class RouteHelper
    {
        public static void Route(string menu, string path, object param = null, UserType userType = UserType.None)
        {
            var eventAggregator = IoC.Get<IEventAggregator>();
            // Only a result other than None from CheckUser triggers the login request below.
            userType = LoginHelper.CheckUser(userType);
            if (userType != UserType.None)
            {
                var message = new NeedUserMessage { UserType = userType };
                eventAggregator.GetEvent<PubSubEvent<NeedUserMessage>>().Publish(message);
                // IsSuccess is read right after Publish returns; if it is false, no route message
                // is sent.
                if (!message.IsSuccess)
                {
                    return;
                }
            }
            // Menu and plugin routes are independent: either, both or neither may be published,
            // menu first, and only the plugin route carries param.
            if (!string.IsNullOrEmpty(menu))
            {
                var message = new RouteMessage { Type = RouteType.Menu, Path = menu };
                eventAggregator.GetEvent<PubSubEvent<RouteMessage>>().Publish(message);
            }
            if (!string.IsNullOrEmpty(path))
            {
                var message = new RouteMessage { Type = RouteType.Plugin, Path = path, Param = param };
                eventAggregator.GetEvent<PubSubEvent<RouteMessage>>().Publish(message);
            }
        }

    }
}
