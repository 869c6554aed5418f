/*
 * Exposes the size of a product-code query result as a bindable property and passes each non-null
 * result list to the callback given at construction.
 */
using System;
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class OTCProdCodeQueryParam : Bribebex.WPF.Core.BindableBase
    {
        private Action<List<SecumProCodeQryResponse>> m_ProCodeInfosUpdateAction;
        public OTCProdCodeQueryParam(Action<List<SecumProCodeQryResponse>> proCodeInfosUpdateAction)
        {
            this.m_ProCodeInfosUpdateAction = proCodeInfosUpdateAction;
        }

        public int CurrAmount
        {
            get { return GetValue(() => CurrAmount); }
            set { SetValue(() => CurrAmount, value); }
        }

        public void UpdateProCodeInfos(List<SecumProCodeQryResponse> list)
        {
            // A null list leaves both the count and the callback untouched.
            if (list != null)
            {
                CurrAmount = list.Count;
                if (m_ProCodeInfosUpdateAction != null)
                {
                    m_ProCodeInfosUpdateAction(list);
                }
            }
        }
    }
}
