/*
 * Abstract base for objects that hold trade data. The constructor reads settings, gets the global
 * object and event aggregator from IoC, works out the fund-hold flag and subscribes to
 * config-change messages. Subclasses supply InitData and may override Update and RobinCheck. Once
 * StartRefreshTimer is called, a one-second timer runs Update whenever NeedUpdate has been set,
 * and then RobinCheck on every tick.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DevExpress.Xpf.Grid;
using TORREBEX.Tools;
using TORREBEX.WPF.Core;
using QUABERIX.Adapter.Quote;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public abstract class TradeData : BindableBase
    {
        /// <summary>
        /// Each locker is created once in the constructor and never replaced, so code that locks on
        /// it always uses the same monitor.
        /// </summary>
        public readonly object DealLocker;
        public readonly object EntrustLocker;
        public readonly object PositionLocker;
        /// <summary>
        /// Read once in the constructor; later config messages do not refresh it.
        /// </summary>
        public bool UpdateFundHoldSysConfig;
        public bool IsUpdateFundHold;
        protected int StockAccountCheckInterval;
        protected Global global;
        private bool _needUpdate;
        private bool _tradeDataInitialized;
        private IEventAggregator _eventAggregator;

        protected virtual string EntrustPushSoundFile
        {
            get
            {
                return SettingService.Read<string>(ClientContext.sl_wt_path1);
            }
        }

        protected virtual string DealPushSoundFile
        {
            get
            {
                return SettingService.Read<string>(ClientContext.sl_cj_path1);
            }
        }

        public TradeData()
        {
            DealLocker = new object();
            EntrustLocker = new object();
            PositionLocker = new object();
            UpdateFundHoldSysConfig = SettingService.Read<bool>(ClientContext.SysConfigHoldFundCalculateEnabled);
            global = (Global)IoC.Get<IGlobal>();
            EventAggregator = IoC.Get<IEventAggregator>();
            // Must follow the read of UpdateFundHoldSysConfig above, because the flag depends on
            // it.
            UpdateFundHoldFlagIfNeed();
            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Subscribe(OnConfigChanged);
        }

        /// <summary>
        /// IsUpdateFundHold is true only when both the system and the user setting are true. For
        /// example, system true and user false gives false; if the system setting is false, the
        /// user setting is not read at all.
        /// </summary>
        private void UpdateFundHoldFlagIfNeed()
        {
            if (UpdateFundHoldSysConfig)
            {
                var curEnabled = SettingService.Read<bool>(ClientContext.UserConfigHoldFundCalculateEnabled);
                IsUpdateFundHold = curEnabled;
            }
            else
            {
                IsUpdateFundHold = false;
            }
        }

        protected bool NeedUpdate
        {
            get
            {
                return _needUpdate;
            }

            set
            {
                _needUpdate = value;
            }
        }

        public bool TradeDataInitialized
        {
            get
            {
                return _tradeDataInitialized;
            }

            set
            {
                _tradeDataInitialized = value;
            }
        }

        public abstract void InitData();

        protected IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }

            private set
            {
                _eventAggregator = value;
            }
        }

        protected void StartRefreshTimer()
        {
            // Each call creates and starts a new timer, and nothing here keeps a reference to it
            // or stops it.
            var refreshTimer = new System.Timers.Timer(1000);
            refreshTimer.AutoReset = true;
            // Elapsed is raised on a thread-pool thread. The flag is cleared before Update is
            // awaited, so a request made while Update runs is handled on a later tick rather than
            // lost.
            refreshTimer.Elapsed += new ElapsedEventHandler(async (s, e) =>
            {
                if (NeedUpdate)
                {
                    NeedUpdate = false;
                    await Update();
                }

                // Runs on every tick, whether or not Update ran.
                RobinCheck();
            });
            refreshTimer.Start();
        }

        protected virtual void RobinCheck()
        {
        }

        /// <summary>
        /// The default does nothing except yield for one millisecond.
        /// </summary>
        protected virtual async System.Threading.Tasks.Task Update()
        {
            await System.Threading.Tasks.Task.Delay(1);
        }

        protected virtual void InitTradeData()
        {
            this.TradeDataInitialized = true;
        }

        protected void PlaySound(string path)
        {
            try
            {
                // Null, empty or missing paths are skipped silently. SoundPlayer.Play returns
                // without waiting for the sound to finish.
                if ((!string.IsNullOrEmpty(path)) && System.IO.File.Exists(path))
                {
                    var sp = new System.Media.SoundPlayer(path);
                    sp.Play();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so a bad sound file never stops the
                // caller.
                UcfContext.LogException(ex);
            }
        }

        private void OnConfigChanged(ConfigChangedMessage msg)
        {
            // Only the user setting triggers a recompute, and it is combined with the system flag
            // stored at construction.
            if (msg.ConfigName == ClientContext.UserConfigHoldFundCalculateEnabled)
            {
                UpdateFundHoldFlagIfNeed();
            }
        }
    }
}
