/*
 * Lets the user manage trade stations grouped under named tags. System stations and user-defined
 * ones are loaded from two configuration sources and merged into StationGroups by tag, then the
 * active group and default station are picked from saved user settings. Add, modify and delete go
 * through a modal dialog or a confirmation box, and each added or changed station gets a
 * connection speed test on a background task that writes Status and Delay back onto the station.
 * Saving writes only the non-system stations, grouped by tag, plus the default station's name, its
 * group name and the multi-station flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using System.Threading.Tasks;
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.Tools;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// MEF exports this under the contract name as an IPlugin, and NonShared gives every import its
    /// own instance.
    /// </summary>
    [Export("TradeStationConfigViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TradeStationConfigViewModel : StationConfigPlugin
    {
        public bool IsShowGroup { get => GetValue<bool>(() => IsShowGroup); set => SetValue(() => IsShowGroup, value); }

        public StationGroup CurrGroup { get => GetValue<StationGroup>(() => CurrGroup); set => SetValue(() => CurrGroup, value); }

        public bool IsMulStation { get => GetValue(() => IsMulStation); set => SetValue(() => IsMulStation, value); }

        public TradeStationConfigViewModel()
        {
            this.Title = "交易通道";
            IsMulStation = ConfigHelper.Read<bool>("Default", "IsMulStation", value: true);
        }

        protected override void OnAdd()
        {
            AddOrModifyStationViewModel viewModel = new AddOrModifyStationViewModel();
            viewModel.Stations = Stations;
            this.StationGroups.ToList().ForEach(e => { viewModel.Groups.Add(e.GroupName); });
            viewModel.CurrGroup = this.CurrGroup.GroupName;
            if (this.WindowManager.ShowDialog(viewModel, null, true) == true)
            {
                // ushort.Parse throws FormatException or OverflowException if the dialog's port
                // text is not a number in 0–65535.
                Station newStation = new Station()
                {
                    Name = viewModel.Name,
                    Address = viewModel.Address,
                    Port = ushort.Parse(viewModel.Port),
                    IsDefault = false,
                    IsSystem = false
                };
                // With no group chosen the station goes into the first group; if there are no
                // groups at all it is stored nowhere but is still tested below.
                if (String.IsNullOrEmpty(viewModel.CurrGroup))
                {
                    var firstGroup = this.StationGroups.FirstOrDefault();
                    firstGroup?.Stations.Add(newStation);
                }
                else
                {
                    // An unknown group name creates a new group at the end of StationGroups
                    // holding just this station.
                    var group = this.StationGroups.ToList().Find(e => { return e.GroupName == viewModel.CurrGroup; });
                    if (group == null)
                    {
                        var appendGroup = new StationGroup();
                        appendGroup.GroupName = viewModel.CurrGroup;
                        appendGroup.Stations.Add(newStation);
                        StationGroups.Add(appendGroup);
                    }
                    else
                    {
                        group.Stations.Add(newStation);
                    }
                }
                this.ConnectTest(newStation);
            }
        }


        /// <summary>
        /// Each child of module is a group whose "标签" attribute is its tag; its own children are
        /// stations read from "address" and "port". Groups are matched by tag, so system and user
        /// entries with the same tag end up in one StationGroup. New groups keep the order in which
        /// their tags first appear.
        /// </summary>
        protected override void AddStations(ConfigItem module, bool isSystem)
        {
            if (module != null)
            {
                foreach (ConfigItem item in module.Items)
                {
                    var name = item.GetAttribute("标签");
                    StationGroup group = this.StationGroups.ToList().Find(e => { return e.GroupName == name; });
                    if (group == null)
                    {
                        group = new StationGroup() { GroupName = item.GetAttribute("标签") };
                        this.StationGroups.Add(group);
                    }
                    foreach (ConfigItem station in item.Items)
                    {
                        Station model = new Station()
                        {
                            Name = station.Name,
                            Address = station.GetAttribute("address"),
                            Port = ushort.Parse(station.GetAttribute("port")),
                            IsSystem = isSystem
                        };
                        group.Stations.Add(model);
                    }
                }
                // The group selector is shown only when there are at least two groups, e.g. one
                // system tag plus one user-only tag.
                this.IsShowGroup = this.StationGroups.Count > 1;
            }
        }

        protected override void OnModify(Station station)
        {
            AddOrModifyStationViewModel viewModel = new AddOrModifyStationViewModel();
            viewModel.Stations = Stations;
            this.StationGroups.ToList().ForEach(e => { viewModel.Groups.Add(e.GroupName); });
            viewModel.CurrGroup = this.CurrGroup.GroupName;
            // The edited Station object is changed in place, so it keeps its position in its
            // group.
            viewModel.SetStation(station);
            if (this.WindowManager.ShowDialog(viewModel, null, true) == true)
            {
                station.Name = viewModel.Name;
                station.Address = viewModel.Address;
                station.Port = ushort.Parse(viewModel.Port);
                this.ConnectTest(station);
            }
        }

        protected override void OnDelete(Station station)
        {
            if (MessageBox.Confirm("确认要删除当前交易通道吗?", "系统提示") == MessageBoxResult.Yes)
            {
                this.Stations.Remove(station);
            }
        }

        /// <summary>
        /// System stations load first, so within a shared tag they come before the user's own
        /// stations.
        /// </summary>
        protected override void LoadStations()
        {
            //加载系统通道
            AddStations(Config.Open("系统.主界面及交易设置").GetItem("普通交易分组配置"), true);
            //加载自定义通道
            AddStations(this.Global.UserConfig.GetItem("普通交易分组配置"), false);
        }

        /// <summary>
        /// Sets Stations to the saved current group, or to the first group when none is saved or no
        /// group has the saved name. Within that list it returns the station whose name matches the
        /// saved default, or null if no name matches, and the first station when no default is
        /// saved.
        /// </summary>
        protected override Station LoadDefaultStation()
        {
            var group = this.Global.UserConfig.GetItem("交易分站配置.当前交易组");
            var item = this.Global.UserConfig.GetItem("Default/TradeStation");
            if (group == null)
            {
                this.Stations = this.StationGroups.FirstOrDefault()?.Stations;
            }
            else
            {
                this.Stations = this.StationGroups.ToList().Find(e => { return e.GroupName == group.Value; })?.Stations;
            }
            if (this.Stations != null)
            {
                if (item == null)
                {
                    return this.Stations[0];
                }
                else
                {
                    return this.Stations.FirstOrDefault(s => s.Name == item.Value);
                }
            }
            else
            {
                this.Stations = this.StationGroups.FirstOrDefault()?.Stations;
                return this.Stations.FirstOrDefault();
            }
        }

        /// <summary>
        /// System stations are skipped because they are reloaded from the system configuration each
        /// time. A group holding only system stations therefore writes nothing.
        /// </summary>
        protected override void SaveStations()
        {
            //保存是否多通道标识
            ConfigHelper.Save("Default", "IsMulStation", value: this.IsMulStation);

            //清空上次保存的交易通道
            if (this.Global.UserConfig.HasItem("普通交易分组配置"))
            {
                this.Global.UserConfig["普通交易分组配置"].Items.Clear();
            }

            foreach (var g in StationGroups)
            {
                var bands = g.Stations.Where(s => !s.IsSystem);
                if (bands.Count() > 0)
                {
                    ConfigItem groupItem = new ConfigItem();
                    groupItem.SetAttribute("标签", g.GroupName);
                    foreach (Station s in bands)
                    {
                        ConfigItem item = new ConfigItem();
                        item.Key = s.Name;
                        item.Name = s.Name;
                        item.SetAttribute("address", s.Address);
                        // The address is written under both "address" and "ip"; AddStations reads
                        // back only "address".
                        item.SetAttribute("ip", s.Address);
                        item.SetAttribute("port", s.Port.ToString());
                        groupItem.Items.Add(item);
                    }
                    // Indexing the groups assumes the item exists; the clear above only runs when it
                    // does.
                    this.Global.UserConfig["普通交易分组配置"].Items.Add(groupItem);
                }
            }
        }

        /// <summary>
        /// The station flagged IsDefault wins, falling back to the first station in the list. Its
        /// name and the current group's name are saved together, and nothing is written when the
        /// list is empty.
        /// </summary>
        protected override void SaveDefaultStation()
        {
            var station = this.Stations.FirstOrDefault(s => s.IsDefault);
            if (station != null)
            {
                this.Global.UserConfig.SetItem("Default/TradeStation", station.Name);
                this.Global.UserConfig.SetItem("交易分站配置.当前交易组", this.CurrGroup.GroupName);
            }
            else
            {
                station = this.Stations.FirstOrDefault();
                if (station != null)
                {
                    this.Global.UserConfig.SetItem("Default/TradeStation", station.Name);
                    this.Global.UserConfig.SetItem("交易分站配置.当前交易组", this.CurrGroup.GroupName);
                }
            }
        }


        /// <summary>
        /// Stations already in the Testing state are skipped, so repeated clicks do not start a
        /// second test on the same station.
        /// </summary>
        protected override void OnTest()
        {
            if (!this.CanSpeedTest)
                return;
            foreach (var g in this.StationGroups)
            {
                foreach (var station in g.Stations)
                {
                    if (station.Status != StationStatus.Testing)
                        ConnectTest(station);
                }
            }
        }

        /// <summary>
        /// 连接测试
        /// </summary>
        /// <param name="station"></param>
        protected override void ConnectTest(Station station)
        {
            // Status and Delay are set from a worker thread, so bindings must tolerate
            // off-UI-thread change notifications.
            // 开始测试
            station.Status = StationStatus.Testing;
            // The test runs in the background and ConnectTest returns at once; the result shows up
            // later through Status and Delay.
            Task.Run(() =>
            {
                try
                {
                    // 测速
                    var speedresult = T2DataHandler.GetNetWorkSpeed(station.Address, station.Port, null);
                    if (speedresult != null)
                    {
                        // 测试成功
                        station.Status = StationStatus.Success;
                        // NetDelay is truncated to whole milliseconds: 0.4 shows as "<1ms" and
                        // 23.7 as "23ms".
                        station.Delay = speedresult.NetDelay < 1 ? "<1ms" : $"{(int)speedresult.NetDelay}ms";
                    }
                    else
                    {
                        // 测试无响应
                        station.Status = StationStatus.Failed;
                    }
                }
                catch (Exception ex)
                {
                    // This one communication error number is treated as a successful connection,
                    // with a text label shown instead of a delay.
                    if (ex is TORREBEX.Communication.T2CommunicationException && ((T2CommunicationException)ex).ErrorNo == -14)
                    {
                        station.Status = StationStatus.Success;
                        station.Delay = "特殊网络";
                    }
                    else
                    {
                        // 测试无响应
                        station.Status = StationStatus.Failed;
                    }
                }
            });
        }
    }
}
