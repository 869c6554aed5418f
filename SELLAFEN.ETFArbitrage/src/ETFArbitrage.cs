/*
 * Hosts the ETF arbitrage screen as a styled control that exposes six sub-regions as dependency
 * properties. When opened, it creates each region and links it back to itself. It also keeps the
 * suspension-detail list in a JSON file under the root path between sessions. Every property
 * accessor goes through Dispatcher.Invoke, so any thread can read or replace a region while the
 * value store is only touched on the UI thread. On open the saved list is loaded and its region
 * subscribed, and on close the same file is overwritten with the current list.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace SELLAFEN.ETFArbitrage
{
    public class ETFArbitrage : QCControl
    {
        #region Region

        public static readonly DependencyProperty GeneralProperty =
           DependencyProperty.Register("General", typeof(ETFGeneral), typeof(ETFArbitrage));
        public static readonly DependencyProperty ETFMonitorMangerRegionProperty =
          DependencyProperty.Register("MonitorManagerRegion", typeof(ETFMonitorMangerRegion), typeof(ETFArbitrage));
        public static readonly DependencyProperty ComponentDetailsMonitorRegionProperty =
          DependencyProperty.Register("ComponentDetailsMonitorRegion", typeof(ETFComponentDetailsMonitorRegion), typeof(ETFArbitrage));
        public static readonly DependencyProperty ETFSuspensionInfoRegionProperty =
         DependencyProperty.Register("SuspensionInfoRegion", typeof(ETFSuspensionInfoRegion), typeof(ETFArbitrage));
        public static readonly DependencyProperty ETFArbitragePrepareSettingProperty =
         DependencyProperty.Register("ArbitragePrepareSetting", typeof(ETFArbitragerepareSetting), typeof(ETFArbitrage));
        /// <summary>
        /// Bindings and styles use the registered name in the string, here "HandicapMonitorRegion",
        /// which matches the CLR property below rather than this field or its type; several other
        /// fields differ from their registered names in the same way.
        /// </summary>
        public static readonly DependencyProperty ETFArbitrageInfoRegionProperty =
        DependencyProperty.Register("HandicapMonitorRegion", typeof(ETFArbitrageInfoRegion), typeof(ETFArbitrage));
        public ETFGeneral General
        {
            get
            {
                // Dispatcher.Invoke is synchronous, so the lambda has already stored the value in
                // this local when it is returned; every accessor below repeats this pattern.
                ETFGeneral general = null;
                Dispatcher.Invoke(() => { general = (ETFGeneral)GetValue(GeneralProperty); });
                return general;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(GeneralProperty, value); });
            }
        }

        public ETFMonitorMangerRegion MonitorManagerRegion
        {
            get
            {
                ETFMonitorMangerRegion monitor = null;
                Dispatcher.Invoke(() => { monitor = (ETFMonitorMangerRegion)GetValue(ETFMonitorMangerRegionProperty); });
                return monitor;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(ETFMonitorMangerRegionProperty, value); });
            }
        }
        public ETFArbitragerepareSetting ArbitragePrepareSetting
        {
            get
            {
                ETFArbitragerepareSetting monitor = null;
                Dispatcher.Invoke(() => { monitor = (ETFArbitragerepareSetting)GetValue(ETFArbitragePrepareSettingProperty); });
                return monitor;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(ETFArbitragePrepareSettingProperty, value); });
            }
        }

        public ETFComponentDetailsMonitorRegion ComponentDetailsMonitorRegion
        {
            get
            {
                ETFComponentDetailsMonitorRegion setting = null;
                Dispatcher.Invoke(() => { setting = (ETFComponentDetailsMonitorRegion)GetValue(ComponentDetailsMonitorRegionProperty); });
                return setting;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(ComponentDetailsMonitorRegionProperty, value); });
            }
        }

        public ETFSuspensionInfoRegion SuspensionInfoRegion
        {
            get
            {
                ETFSuspensionInfoRegion setting = null;
                Dispatcher.Invoke(() => { setting = (ETFSuspensionInfoRegion)GetValue(ETFSuspensionInfoRegionProperty); });
                return setting;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(ETFSuspensionInfoRegionProperty, value); });
            }
        }

        public ETFArbitrageInfoRegion HandicapMonitorRegion
        {
            get
            {
                ETFArbitrageInfoRegion monitor = null;
                Dispatcher.Invoke(() => { monitor = (ETFArbitrageInfoRegion)GetValue(ETFArbitrageInfoRegionProperty); });
                return monitor;
            }
            set
            {
                Dispatcher.Invoke(() => { SetValue(ETFArbitrageInfoRegionProperty, value); });
            }
        }

        #endregion
        static ETFArbitrage()
        {
            // Makes WPF look up the default template keyed by this exact type instead of using the
            // base control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ETFArbitrage), new FrameworkPropertyMetadata(typeof(ETFArbitrage)));
        }

        protected override void OnOpened()
        {
            // Each region is created and then handed this control through SetContainer.
            // SuspensionInfoRegion must exist before OpenETFSuspensionDetails runs, since that
            // method dereferences it.
            MonitorManagerRegion = new ETFMonitorMangerRegion();
            MonitorManagerRegion.SetContainer(this);
            General = new ETFGeneral();
            General.SetContainer(this);

            ComponentDetailsMonitorRegion = new ETFComponentDetailsMonitorRegion();
            HandicapMonitorRegion = new ETFArbitrageInfoRegion();
            ComponentDetailsMonitorRegion.SetContainer(this);
            HandicapMonitorRegion.SetContainer(this);
            SuspensionInfoRegion = new ETFSuspensionInfoRegion();
            SuspensionInfoRegion.SetContainer(this);

            OpenETFSuspensionDetails();
        }

        protected override void OnClosed()
        {
            // Writes back to the same file that OpenETFSuspensionDetails reads, so the list as it
            // stands at close is what the next open loads.
            SaveETFSuspensionDetails();
        }

        public void SaveETFSuspensionDetails()
        {
            string file = System.IO.Path.Combine(GetRootPath(), "suspensionDetails.json");
            // The full ETFSuspensionDetails collection is serialized, not the
            // ShowETFSuspensionDetails list.
            JsonHelper.Save(SuspensionInfoRegion.ETFSuspensionDetails, file);
        }

        private void OpenETFSuspensionDetails()
        {
            BusyText = "攣瞳록潼袒숭뗍혤...";
            try
            {
                string file = System.IO.Path.Combine(GetRootPath(), "suspensionDetails.json");
                var Risks = JsonHelper.Read<ObservableCollection<ETFSuspensionDetail>>(file);
                // When the read yields null, an empty collection is used instead, so the region
                // always gets a non-null list and a later save has something to write.
                if (Risks == null)
                {
                    Risks = new ObservableCollection<ETFSuspensionDetail>();
                }
                SuspensionInfoRegion.ETFSuspensionDetails = Risks;
                // The displayed list starts empty on every open rather than as a copy of the
                // loaded list.
                SuspensionInfoRegion.ShowETFSuspensionDetails = new ObservableCollection<ETFSuspensionDetail>();

                // Subscribe runs only after both collections are assigned, so anything it triggers
                // finds them in place.
                SuspensionInfoRegion.Subscribe();

            }
            catch
            {
                // Any exception while reading, assigning or subscribing is logged at Info level
                // and swallowed, so opening continues. The region then keeps whatever collections
                // were set before the failure.
                LogRegion.AddLog("셕炬콱潼袒숭呵겨잚謹", TORREBEX.Log.HSLogLevel.Info);
            }
        }
    }
}
