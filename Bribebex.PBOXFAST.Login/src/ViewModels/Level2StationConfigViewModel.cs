/*
 * Manages the quote-server stations shown in the login settings: built-in entries come from the
 * system config and user-added ones from the user config. The load and save methods are overrides
 * of StationConfigPlugin. Saving writes back only non-system stations and the name of the default
 * station. ConnectTest probes a station through the shared quote adapter on a background task,
 * which is why the constructor first makes sure that adapter is initialised.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using System.Windows.Input;
using QUABERIX.Core;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using AdapterStatus = QUABERIX.Common.Models.ServerStatus;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class Level2StationConfigViewModel : StationConfigPlugin
    {
        public Level2StationConfigViewModel() 
        {
            Title = StringResources.INFO_Station;
            //如果当前KernelAdapter未初始化,需要进行初始化操作。
            if (QuaberixContext.QuoteAdapter.Status==AdapterStatus.Unkown)
            {
                // This branch runs only while the status is still Unkown, so constructing the view
                // model again does not re-initialise an adapter that is already set up.
                AdapterConfig config = AdapterConfig.Load(Resource.AdapterPanelConfigName);
                QuaberixContext.QuoteAdapter.Init(config);
            }
        }

        protected override void LoadStations()
        {
            // The second argument marks entries as system (true) or user-added (false), and
            // SaveStations persists only the non-system ones.
            AddStations(Global.SystemConfig.GetItem(Resource.ItemStationName), true);
            AddStations(Global.UserConfig.GetItem(Resource.ItemStationName), false);
        }

        /// <summary>
        /// Looks up the stored default name. If there is no stored name, or it matches no station,
        /// it falls back to Stations[0] and writes that name back so the config stays consistent.
        /// Stations must hold at least one entry.
        /// </summary>
        protected override Station LoadDefaultStation()
        {
            ConfigItem item = Global.UserConfig.GetItem(Resource.ItemDefaultStationName);
            if (item == null)
            {
                Global.UserConfig.SetItem(Resource.ItemDefaultStationName, Stations[0].Name);
                return Stations[0];
            }

            // Names are compared exactly, and with duplicate names the first match wins.
            if (Stations.Any(s => s.Name == item.Value))
                return Stations.First(s => s.Name == item.Value);
            else
            {
                Global.UserConfig.SetItem(Resource.ItemDefaultStationName, Stations[0].Name);
                return Stations[0];
            }
        }

        /// <summary>
        /// Rebuilds the user list from scratch, so removed or renamed stations do not linger. Each
        /// non-system station is written with its name as both key and name, and its address and
        /// port as attributes.
        /// </summary>
        protected override void SaveStations()
        {
            if (Global.UserConfig.HasItem(Resource.ItemStationName))
                Global.UserConfig[Resource.ItemStationName].Items.Clear();
            var list = Stations.Where(s => !s.IsSystem);
            if (list.Count() > 0)
            {
                foreach (Station s in list)
                {
                    ConfigItem item = new ConfigItem();
                    item.Key = s.Name;
                    item.Name = s.Name;
                    item.SetAttribute(Resource.AttributeStationAddress, s.Address);
                    item.SetAttribute(Resource.AttributeStationPort, s.Port.ToString());
                    Global.UserConfig[Resource.ItemStationName].Items.Add(item);
                }
            }
        }

        /// <summary>
        /// If no station is flagged IsDefault, the stored default is left unchanged.
        /// </summary>
        protected override void SaveDefaultStation()
        {
            var item = Stations.FirstOrDefault(s => s.IsDefault);
            if (item != null)
                Global.UserConfig.SetItem(Resource.ItemDefaultStationName, item.Name);
        }

        /// <summary>
        /// Status becomes Testing at once and the caller returns immediately; Status and Delay are
        /// set later from the task.
        /// </summary>
        protected override void ConnectTest(Station station)
        {
            station.Status = StationStatus.Testing;
            Task.Run(() =>
            {
                try
                {
                    ServerInfo server = new ServerInfo() { Name = station.Name,IP = station.Address, Port = station.Port };
                    QuaberixContext.QuoteAdapter.ServerTest(ref server, null); //测试速度，内部处理服务器优先级
                    if (server.IsConnected)
                    {
                        station.Status = StationStatus.Success;
                        // Delay is divided into seconds: under 1000 shows a fixed good-connection
                        // message, otherwise whole seconds are shown truncated, so 2500 becomes 2.
                        if (server.Delay < 1000)
                            station.Delay = "连接时间好";
                        else
                            station.Delay = string.Format("连接时间：{0}秒", (int)server.Delay/1000);
                    }
                    else
                    {
                        station.Status = StationStatus.Failed;
                    }
                }
                catch 
                {
                    // Any exception from the test is shown as a failed connection instead of
                    // escaping the task.
                    station.Status = StationStatus.Failed;
                }
            });
        }
    }
}
