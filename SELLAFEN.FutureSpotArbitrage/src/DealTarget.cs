/*
 * Holds deal targets as observable settings. DealTarget tracks stock orders with pending and
 * target amounts. DealTargetFutu tracks a futures contract with target and dealt amounts. Each
 * keeps entrust query responses in a string-keyed dictionary. Values are stored through Setting's
 * GetValue and SetValue, which take the property as an expression.
 */
using System.Collections.Generic;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class DealTarget:Setting
    {
        public int PendingAmount
        {
            get { return GetValue(() => PendingAmount); }
            set { SetValue(() => PendingAmount, value); }
        }

        public int TargetDealAmount
        {
            get { return GetValue(() => TargetDealAmount); }
            set { SetValue(() => TargetDealAmount, value); }
        }
        public Dictionary<string, StockEntrustQueryResponse> Responses
        {
            get { return GetValue(() => Responses); }
            set { SetValue(() => Responses, value); }
        }

        public DealTarget()
        {
            // Starts with an empty dictionary so a new instance can take responses without a null
            // check.
            Responses = new Dictionary<string, StockEntrustQueryResponse>();
        }
    }
    public class DealTargetFutu : Setting
    {
        public string FutuContract
        {
            get { return GetValue(() => FutuContract); }
            set { SetValue(() => FutuContract, value); }
        }

        public int TargetDealAmount
        {
            get { return GetValue(() => TargetDealAmount); }
            set { SetValue(() => TargetDealAmount, value); }
        }
        public int DealAmount
        {
            get { return GetValue(() => DealAmount); }
            set { SetValue(() => DealAmount, value); }
        }
        public Dictionary<string, FutureEntrustQueryResponse> Responses
        {
            get { return GetValue(() => Responses); }
            set { SetValue(() => Responses, value); }
        }

        public DealTargetFutu()
        {
            // Starts with an empty dictionary of futures responses so a new instance can add to it
            // right away.
            Responses = new Dictionary<string, FutureEntrustQueryResponse>();
        }
    }
}
