/*
 * Lets the user view and edit the list of quote stations, choose the default one and test whether
 * each station can be reached. Stations are read from the system config group and then from the
 * user config group, and the current default is read from a separate user setting. On save, only
 * the user's own stations are written back to the user group, and the auto-switch flag is stored
 * apart from them. Connection tests go through the shared quote adapter, which the constructor
 * sets up from Quote.xml if it is disconnected.
 */
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.PTrade.Core;
using Bribebex.Core;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class QuoteStationConfigViewModel : StationConfigPlugin
    {
        #region UI Bindings

        /// <summary>
        /// 是否自动切换行情站点
        /// </summary>
        public bool IsAutoSwitchQuoteStation
        {
            get { return GetValue(() => IsAutoSwitchQuoteStation); }
            set { SetValue(() => IsAutoSwitchQuoteStation, value); }
        }

        #endregion

        #region Construction

        public QuoteStationConfigViewModel()
        {
            Title = "行情站点配置";
            // Defaults to true when no auto-switch value has been saved yet.
            IsAutoSwitchQuoteStation = ConfigHelper.Read<bool>("QuoteStation", "AutoSwitch", true, false);

            // ConnectTest uses this same adapter, so it is set up here only when it is
            // disconnected, to avoid setting it up again once it is connected.
            if (QuaberixContext.QuoteAdapter.Status == QUABERIX.Common.Models.ServerStatus.Disconnected)
            {
                var acfg = AdapterConfig.Load("Quote.xml");
                QuaberixContext.QuoteAdapter.Init(acfg);
            }
        }

        #endregion

        #region Implements

        protected override void LoadStations()
        {
            var group = Global.SystemConfig.GetItem("150.行情分站配置");
            // System stations are added before user ones, so Stations[0] is the first system entry
            // if that group has any entries. The second argument tells the two sources apart.
            AddStations(group, true);

            group = Global.UserConfig.GetItem("150.行情分站配置");
            AddStations(group, false);
        }

        protected override Station LoadDefaultStation()
        {
            // Expects Stations to be non-empty, because every fallback path indexes Stations[0].
            var item = Global.UserConfig.GetItem("交易分站配置.当前行情分站");
            if (item == null)
            {
                Global.UserConfig.SetItem("交易分站配置.当前行情分站", Stations[0].Name);
                return Stations[0];
            }

            // If the saved name no longer matches any station, the code falls through and resets
            // the setting to the first station.
            if (Stations.Any(s => s.Name == item.Value))
                return Stations.First(s => s.Name == item.Value);

            Global.UserConfig.SetItem("交易分站配置.当前行情分站", Stations[0].Name);
            return Stations[0];
        }

        protected override void SaveStations()
        {
            ConfigHelper.Save("QuoteStation", "AutoSwitch", value: IsAutoSwitchQuoteStation);

            // The user group is cleared before anything is filtered, so when no user stations are
            // left the group stays empty and the old entries are gone.
            if (Global.UserConfig.HasItem("150.行情分站配置"))
                Global.UserConfig["150.行情分站配置"].Items.Clear();

            // System stations are left out because they are reloaded from the system config.
            var items = Stations.Where(s => s.IsSystem == false);
            if (items.Count() <= 0) return;

            foreach (var item in items)
            {
                var cfg = new ConfigItem();
                cfg.Key = item.Name;
                cfg.Name = item.Name;
                cfg.SetAttribute("address", item.Address);
                cfg.SetAttribute("port", item.Port.ToString());

                Global.UserConfig["150.行情分站配置"].Items.Add(cfg);
            }
        }

        protected override void SaveDefaultStation()
        {
            var station = Stations.FirstOrDefault(s => s.IsDefault);
            if (station != null)
                Global.UserConfig.SetItem("交易分站配置.当前行情分站", station.Name);
        }

        /// <summary>
        /// The status becomes Testing at once, and the background task changes it later to Success
        /// or Failed. Any exception counts as Failed.
        /// </summary>
        protected override void ConnectTest(Station station)
        {
            station.Status = StationStatus.Testing;
            Task.Run(() =>
            {
                try
                {
                    var info = new ServerInfo
                    {
                        Name = station.Name,
                        IP = station.Address,
                        Port = station.Port
                    };

                    QuaberixContext.QuoteAdapter.ServerTest(ref info);
                    if (info.IsConnected)
                    {
                        station.Status = StationStatus.Success;
                        // The integer cast applies to Delay before the division, so the result is
                        // truncated. For example, 2500 becomes 2500/1000 = 2, giving "2ms", and
                        // anything under 1000 shows as "<1ms".
                        if (info.Delay < 1000)
                            station.Delay = "<1ms";
                        else
                            station.Delay = string.Format("{0}ms", (int)info.Delay / 1000);
                    }
                    else
                    {
                        station.Status = StationStatus.Failed;
                    }
                }
                catch
                {
                    station.Status = StationStatus.Failed;
                }
            });
        }

        #endregion
    }
}
