/*
 * Describes one traded instrument leg: its identity (Name, Code, Market), direction, status,
 * values, amount and price settings, all stored through Region's GetValue/SetValue. InitParams
 * copies the identity from LastQuote and resets State, so LastQuote should be set before calling
 * it. LastQuote is kept out of JSON, so a deserialized instance carries the identity fields but no
 * quote.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using SELLAFEN.Common;
using QUABERIX.Common.Models;
using Newtonsoft.Json;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class ObjectAttributes : Region
    {
        /// <summary>
        /// JsonIgnore stops Json.NET from writing or reading this snapshot. It is not restored on
        /// deserialization, so InitParams cannot refresh the identity until a new quote is
        /// assigned.
        /// </summary>
        [JsonIgnore]
        public QuoteSnapshot LastQuote
        {
            get { return GetValue(() => LastQuote); }
            set { SetValue(() => LastQuote, value); }
        }

        public String Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        public String Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }

        public String Market
        {
            get { return GetValue(() => Market); }
            set { SetValue(() => Market, value); }
        }

        public SecurityBsDirectionEnum BsDirection
        {
            get { return GetValue(() => BsDirection); }
            set { SetValue(() => BsDirection, value); }
        }

        public SecurityStatusEnum State
        {
            get { return GetValue(() => State); }
            set { SetValue(() => State, value); }
        }

        public double MarketValue
        {
            get { return GetValue(() => MarketValue); }
            set { SetValue(() => MarketValue, value); }
        }

        public double LastMarketValue
        {
            get { return GetValue(() => LastMarketValue); }
            set { SetValue(() => LastMarketValue, value); }
        }

        public int Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        public double ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }

        public double AutoHandicapPrice
        {
            get { return GetValue(() => AutoHandicapPrice); }
            set { SetValue(() => AutoHandicapPrice, value); }
        }

        public double ManualHandicapPrice
        {
            get { return GetValue(() => ManualHandicapPrice); }
            set { SetValue(() => ManualHandicapPrice, value); }
        }

        public int HandicapOffset
        {
            get { return GetValue(() => HandicapOffset); }
            set { SetValue(() => HandicapOffset, value); }
        }

        public double Hops
        {
            get { return GetValue(() => Hops); }
            set { SetValue(() => Hops, value); }
        }

        public void InitParams()
        {
            try
            {
                // If LastQuote is null, this first read throws and the empty catch swallows it, so
                // Name, Market and Code keep their old values. An exception thrown by a later
                // assignment would leave the earlier fields already changed.
                Name = LastQuote.Name;
                Market = LastQuote.MarketCode;
                Code = LastQuote.ProdCode;
            }
            catch
            {
            }
            // This sits outside the try, so State is reset to Empty even when copying from the
            // quote fails.
            State = SecurityStatusEnum.Empty;
        }

        public ObjectAttributes()
        {
            CalcOffset = new CalcCommonFunc();
            
        }

        /// <summary>
        /// This is a public field, not a GetValue/SetValue property, so changes to it do not go
        /// through SetValue. It has no JsonIgnore, so Json.NET still serializes it by default.
        /// </summary>
        public CalcCommonFunc CalcOffset;
    }
}
