/*
 * Keeps a string-keyed dictionary of BuySellSuspensionSingle entries, each holding a trigger date
 * and a collection of SuspensionStock items, and saves the whole object as JSON under the root
 * path of its QCControl container.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class BuySellSuspension : Setting, IContainer
    {
        public Dictionary<string, BuySellSuspensionSingle> BuySellSuspensions
        {
            get { return GetValue<Dictionary<string, BuySellSuspensionSingle>>(() => BuySellSuspensions); }
            set { SetValue(() => BuySellSuspensions, value); }
        }
        public BuySellSuspension()
        {
            // Starts with an empty dictionary rather than null.
            BuySellSuspensions = new Dictionary<string, BuySellSuspensionSingle>();
        }
        /// <summary>
        /// Does nothing when Validate fails. Otherwise it writes to "FutureSpot_BuySell" under the
        /// root path, which requires Container to be a QCControl.
        /// </summary>
        public override void Save()
        {
            if (!Validate())
            {
                return;
            }
            var path = Path.Combine(((QCControl)Container).GetRootPath(), "FutureSpot_BuySell");

            JsonHelper.Save<BuySellSuspension>(this, path);
        }
    }

    public class BuySellSuspensionSingle : Setting
    {
        public DateTime TriggerDate
        {
            get { return GetValue<DateTime>(() => TriggerDate); }
            set { SetValue(() => TriggerDate, value); }
        }

        public ObservableCollection<SuspensionStock> SuspensionStocks
        {
            get { return GetValue<ObservableCollection<SuspensionStock>>(() => SuspensionStocks); }
            set { SetValue(() => SuspensionStocks, value); }
        }
    }
}
