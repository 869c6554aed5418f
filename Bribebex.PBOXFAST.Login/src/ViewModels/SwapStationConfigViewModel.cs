/*
 * Builds the list of exchange stations for a login settings screen, grouped by label, and saves
 * user edits back to config. LoadStations fills the shared StationGroups collection from the
 * system config and then the user config, merging stations into groups by label.
 * LoadDefaultStation sets Stations to one group's list and picks the stored default station from
 * it. SaveStations writes back only user-added stations, and SaveDefaultStation records the chosen
 * station and the CurrGroup name. OnTest and ConnectTest probe each station's latency on
 * background tasks, updating Status and Delay as results arrive.
 */
using TORREBEX.Communication;
using System;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.PBOXFAST.Login.Views;
using Bribebex.PTrade.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class SwapStationConfigViewModel : StationConfigPlugin
    {
        public SwapStationConfigViewModel()
            : base()
        {
            this.Title = "上交所席位";
            this.CanSpeedTest = true;
            // Read from the "Default" section with a default of true, and written back under the
            // same key by SaveStations.
            this.IsMulSwapStation = ConfigHelper.Read<bool>("Default", "IsMulSwapStation", true, false);
        }


        /// <summary>
        /// Set by AddStations, so it is true only when more than one group has been loaded.
        /// </summary>
        public bool IsShowGroup
        {
            get { return this.GetValue(() => this.IsShowGroup); }
            set { this.SetValue(() => this.IsShowGroup, value); }
        }
        /// <summary>
        /// Its GroupName is stored as the current group by SaveDefaultStation.
        /// </summary>
        public StationGroup CurrGroup
        {
            get { return this.GetValue(() => this.CurrGroup); }
            set { this.SetValue(() => this.CurrGroup, value); }
        }

        public bool IsMulSwapStation
        {
            get { return GetValue<bool>(() => this.IsMulSwapStation); }
            set { SetValue(() => this.IsMulSwapStation, value); }
        }

        /// <summary>
        /// 加载工作站.
        /// </summary>
        protected override void LoadStations()
        {
            // The system config is read first, so system groups come first in StationGroups and
            // become the fallback in LoadDefaultStation; user stations with the same label join
            // those groups.
            this.AddStations(Config.Open("系统.主界面及交易设置").GetItem("现货交易分组设置"), true);
            this.AddStations(this.Global.UserConfig.GetItem("现货交易分组设置"), false);
        }

        /// <summary>
        /// 添加工作位置
        /// </summary>
        /// <param name="module"></param>
        protected override void AddStations(ConfigItem module, bool isSystem)
        {
            if (module == null) return;
            foreach (var item in module.Items)
            {
                var name = item.GetAttribute("标签");
                StationGroup group = null;
                ///查找分组
                group = StationGroups.ToList().Find(e => e.GroupName == name);
                if (group == null)
                {
                    group = new StationGroup() { GroupName = item.GetAttribute("标签") };
                    StationGroups.Add(group);
                }
                foreach (var st in item.Items)
                {
                    // Port is parsed with ushort.Parse, so a missing, non-numeric or above-65535
                    // port attribute throws out of AddStations.
                    group.Stations.Add(new Station()
                    {
                        Name = st.Name,
                        Address = st.GetAttribute("address"),
                        Port = ushort.Parse(st.GetAttribute("port")),
                        IsSystem = isSystem
                    });
                }
            }

            // Recomputed after each call, so after the second load it reflects the system and user
            // groups together.
            this.IsShowGroup = StationGroups.Count > 1;
        }

        /// <summary>
        /// 加载默认工作位置.
        /// </summary>
        protected override Station LoadDefaultStation()
        {
            ///组
            var group = this.Global.UserConfig.GetItem("交易分站配置.当前现货交易组");
            ///默认项
            var item = this.Global.UserConfig.GetItem("Default/SwapStation");
            if (group == null)
            {
                // With no stored current group, the first group's stations are used.
                Stations = StationGroups.FirstOrDefault()?.Stations;
            }
            else
            {
                // If the stored group name matches no loaded group, Stations becomes null and the
                // fallback below runs.
                Stations = StationGroups.ToList().Find(e => e.GroupName == group.Value)?.Stations;
            }
            if (Stations != null)
            {
                if (item == null)
                {
                    // With no stored default name, the first station of the group is chosen.
                    return Stations[0];
                }
                // Returns null when the stored name is not in this group; there is no fallback to
                // the first station here.
                return Stations.FirstOrDefault(s => s.Name == item.Value);
            }

            // Reached only when no group was found for the stored name.
            Stations = StationGroups.FirstOrDefault()?.Stations;
            return Stations?.FirstOrDefault();
        }

        /// <summary>
        /// 保存工作位置.
        /// </summary>
        protected override void SaveStations()
        {
            ConfigHelper.Save("Default", "IsMulSwapStation", this.IsMulSwapStation, false);
            if (this.Global.UserConfig.HasItem("现货交易分组设置"))
            {
                // The user section is emptied and rebuilt, so stations the user removed are not
                // kept.
                this.Global.UserConfig["现货交易分组设置"].Items.Clear();
            }

            foreach (var group in StationGroups)
            {
                // System stations are left out because they are read again from the system config
                // on every load.
                var sts = group.Stations.Where(s => !s.IsSystem);

                // A group holding only system stations writes no entry.
                if (sts.Count() > 0)
                {
                    var name = new ConfigItem();
                    name.SetAttribute("标签", group.GroupName);
                    foreach (var st in sts)
                    {
                        var item = new ConfigItem();
                        item.Key = st.Name;
                        item.Name = st.Name;
                        item.SetAttribute("address", st.Address);
                        item.SetAttribute("port", st.Port.ToString());
                        name.Items.Add(item);
                    }
                    // Assumes the user config has a "现货交易分组设置" item by this point.
                    this.Global.UserConfig["现货交易分组设置"].Items.Add(name);
                }
            }
        }

        /// <summary>
        /// 保存默认的工作位置.
        /// </summary>
        protected override void SaveDefaultStation()
        {
            // A station flagged IsDefault wins; otherwise the first station of the current list is
            // saved.
            var station = Stations?.FirstOrDefault(s => s.IsDefault);
            if (station != null)
            {
                this.Global.UserConfig.SetItem("Default/SwapStation", station.Name);
                this.Global.UserConfig.SetItem("交易分站配置.当前现货交易组", CurrGroup.GroupName);
            }
            else
            {
                station = Stations?.FirstOrDefault();
                if (station != null)
                {
                    this.Global.UserConfig.SetItem("Default/SwapStation", station.Name);
                    this.Global.UserConfig.SetItem("交易分站配置.当前现货交易组", CurrGroup.GroupName);
                }
            }
        }

        /// <summary>
        /// 测试所有工作位置
        /// </summary>
        protected override void OnTest()
        {
            if (!CanSpeedTest) return;
            foreach (var st in StationGroups)
            {
                foreach (var item in st.Stations)
                {
                    // Skips stations whose probe is still running, so repeated tests do not start
                    // duplicate probes.
                    if (item.Status == StationStatus.Testing)
                    {
                        continue;
                    }
                    this.ConnectTest(item);
                }
            }
        }

        /// <summary>
        /// 测试工作位置
        /// </summary>
        /// <param name="station"></param>
        protected override void ConnectTest(Station station)
        {
            // Status is set before the task starts, so an OnTest call made meanwhile skips this
            // station.
            station.Status = StationStatus.Testing;
            // Status and Delay are assigned from a thread-pool thread, not the calling thread.
            Task.Run(() =>
            {
                try
                {
                    var info = T2DataHandler.GetNetWorkSpeed(station.Address, station.Port, null);
                    if (info != null)
                    {
                        station.Status = StationStatus.Success;
                        // For example a NetDelay of 0.4 shows "<1", and 37.8 shows "37" because
                        // the int cast truncates.
                        if (info.NetDelay < 1)
                        {
                            station.Delay = "<1";
                        }
                        else
                        {
                            station.Delay = string.Format("{0}", (int)info.NetDelay);
                        }
                    }
                    else
                    {
                        station.Status = StationStatus.Failed;
                    }
                }
                catch (Exception ex)
                {
                    // Error number -14 is counted as a successful connection with a fixed delay of
                    // "4"; any other exception marks the station failed.
                    if (ex is T2CommunicationException && (ex as T2CommunicationException).ErrorNo == -14)
                    {
                        station.Status = StationStatus.Success;
                        station.Delay = "4";
                    }
                    else
                        station.Status = StationStatus.Failed;
                }
            });
        }
    }
}
