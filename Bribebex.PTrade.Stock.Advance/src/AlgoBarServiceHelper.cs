using System;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// The algo T0 screens' shared service: one AlgoBarService of the T0 group (197, AlgoBarT0ViewModel's group) per
    /// account kind, the securities one (the group's own instance) first; choosing the other account switches every
    /// screen to its service.
    /// </summary>
    public static class AlgoBarServiceHelper
    {
        private const int T0GroupId = 197;

        private static readonly object SyncRoot = new object();

        private static readonly Dictionary<UserType, AlgoBarService> Services = new Dictionary<UserType, AlgoBarService>();

        private static AlgoBarService instance;

        public static event Action ServiceSwitch;

        public static AlgoBarService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = GetService(UserType.Secu);
                }
                return instance;
            }
        }

        public static void HandleAccountChanged(UserType userType)
        {
            var service = GetService(userType);
            if (service == instance)
            {
                return;
            }
            instance = service;
            ServiceSwitch?.Invoke();
        }

        private static AlgoBarService GetService(UserType userType)
        {
            lock (SyncRoot)
            {
                AlgoBarService service;
                if (!Services.TryGetValue(userType, out service))
                {
                    service = userType == UserType.Secu ? AlgoBarService.GetAlgoBarServiceInstance(T0GroupId) : new AlgoBarService(userType, T0GroupId);
                    Services.Add(userType, service);
                }
                return service;
            }
        }
    }
}
