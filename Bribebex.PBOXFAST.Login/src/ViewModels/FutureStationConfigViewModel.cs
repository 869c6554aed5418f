/*
 * Keeps the list of trading stations behind the station settings page. It loads stations from
 * system config and then from user config, and lets the user add or edit stations through a
 * dialog. It writes only the user-owned stations back to user config, and stores the default
 * station's name under a separate user config key. HTAPI stations get a background speed test that
 * sets Status and Delay directly on the station object.
 */
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using System;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;
using System.Net.Sockets;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.License;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    /// <summary>
    /// 富途站点配置的ViewModel
    /// </summary>
    public class FutureStationConfigViewModel : StationConfigPlugin
    {
        public FutureStationConfigViewModel()
        {
            Title = "证券账号";

            // Turns on speed testing in the base plugin, but ConnectTest only acts on HTAPI
            // stations.
            CanSpeedTest = true;
        }

        /// <summary>
        /// 添加站点
        /// </summary>
        protected override void OnAdd()
        {
            AddOrModifyFutuStationViewModel viewModel = new AddOrModifyFutuStationViewModel();
            // Gives the dialog the live station list that this page edits.
            viewModel.Stations = Stations;

            // A station is created only when the dialog returns true; false or null leaves the
            // list unchanged.
            if (WindowManager.ShowDialog(viewModel, null, true) == true)
            {
                // Port uses ushort.Parse, so port text that is not a number or is above 65535
                // throws here. A new station is neither default nor system.
                var futuStaion = new FutuStation
                {
                    ApiType = viewModel.ApiType,
                    Name = viewModel.Name,
                    Address = viewModel.Address,
                    Port = ushort.Parse(viewModel.Port),
                    BrokerId = viewModel.BrokerId,
                    LicenseFile = viewModel.LicenseFile,
                    LicensePassword = viewModel.LicensePassword,
                    SafeLevel = viewModel.SafeLevel,
                    CertFile = viewModel.CertFile,
                    CertPassword = viewModel.CertPassword,
                    IsDefault = false,
                    IsSystem = false
                };
                Stations.Add(futuStaion);

                // The test runs straight after adding. For a non-HTAPI station it does nothing.
                ConnectTest(futuStaion);
            }
        }
        /// <summary>
        /// 修改站点
        /// </summary>
        protected override void OnModify(Station station)
        {
            AddOrModifyFutuStationViewModel viewModel = new AddOrModifyFutuStationViewModel();
            viewModel.Stations = Stations;
            viewModel.SetStation(station);
            if (WindowManager.ShowDialog(viewModel, null, true) == true)
            {
                // The cast assumes every station in this list is a FutuStation. ApiType is not
                // copied back, so an edit keeps the station's original API type.
                var futuStaion = (FutuStation)station;
                futuStaion.Name = viewModel.Name;
                futuStaion.Address = viewModel.Address;
                futuStaion.Port = ushort.Parse(viewModel.Port);
                futuStaion.BrokerId = viewModel.BrokerId;
                futuStaion.LicenseFile = viewModel.LicenseFile;
                futuStaion.LicensePassword = viewModel.LicensePassword;
                futuStaion.SafeLevel = viewModel.SafeLevel;
                futuStaion.CertFile = viewModel.CertFile;
                futuStaion.CertPassword = viewModel.CertPassword;

                // Re-tests the edited station so its Status and Delay match the new address and
                // port.
                ConnectTest(station);
            }
        }
        /// <summary>
        /// 加载站点列表
        /// </summary>
        protected override void LoadStations()
        {
            // System entries are added before user entries and are flagged IsSystem, which keeps
            // them out of SaveStations.
            AddStations(Global.SystemConfig.GetItem(Constant.MODULE_FUTURE_STATION), true);
            AddStations(Global.UserConfig.GetItem(Constant.MODULE_FUTURE_STATION), false);
        }
        /// <summary>
        /// 读取站点设置
        /// </summary>
        protected override void AddStations(Core.ConfigItem module, bool isSystem)
        {
            // A missing module adds nothing.
            if (module != null)
            {
                foreach (Core.ConfigItem item in module.Items)
                {
                    // Enum.Parse and ushort.Parse throw on a missing or invalid api_type or port,
                    // which stops the loading of the remaining items.
                    var station = new FutuStation
                    {
                        ApiType = (ApiType)Enum.Parse(typeof(ApiType), item.GetAttribute("api_type")),
                        Name = item.Name,
                        Address = item.GetAttribute("address"),
                        Port = ushort.Parse(item.GetAttribute("port")),
                        IsSystem = isSystem
                    };
                    // QSAPI reads only BrokerId, and HTAPI reads only the license, safe level and
                    // cert fields. Other API types keep just name, address and port.
                    if(station.ApiType == ApiType.QSAPI)
                    {
                        station.BrokerId = item.GetAttribute("BrokerId");
                    }else if(station.ApiType == ApiType.HTAPI)
                    {
                        station.LicenseFile = item.GetAttribute("LicenseFile");
                        var licPass = item.GetAttribute("LicensePassword");
                        // The password is stored encrypted and is decrypted only when it is
                        // non-empty.
                        if (!string.IsNullOrEmpty(licPass))
                        {
                            station.LicensePassword = LicenseHelper.Decrypt(licPass);
                        }
                        var level = item.GetAttribute("SafeLevel");
                        // A missing SafeLevel defaults to QUERY, which matches SaveStations
                        // omitting SafeLevel for QUERY stations.
                        if (string.IsNullOrEmpty(level))
                        {
                            station.SafeLevel = "QUERY";
                        }
                        else
                        {
                            station.SafeLevel = level;
                        }
                        // The cert fields are read only when the stored level is exactly TRADING.
                        if( level == "TRADING")
                        {
                            station.CertFile = item.GetAttribute("CertFile");
                            station.CertPassword = LicenseHelper.Decrypt(item.GetAttribute("CertPassword"));
                        }
                    }
                    // Each add is marshalled to the UI thread through Execute.OnUIThread.
                    Execute.OnUIThread(() => Stations.Add(station));
                }
            }
        }
        /// <summary>
        /// 读取缺省站点信息
        /// </summary>
        protected override Station LoadDefaultStation()
        {
            // With no stations there is no default.
            if (Stations.Count == 0)
                return null;

            // The user config holds the name of the current station. If that item is absent, the
            // first station is recorded as current and returned.
            var item = Global.UserConfig.GetItem("交易分站配置.当前期货分站");
            if (item == null)
            {
                Global.UserConfig.SetItem("交易分站配置.当前期货分站", Stations[0].Name);
                return Stations[0];
            }

            // The match is by name. Example: saved name "A" with stations [B, C] finds no match,
            // so the code falls through, stores "B" and returns B.
            if (Stations.Any(s => s.Name == item.Value))
            {
                return Stations.First(s => s.Name == item.Value);
            }
            Global.UserConfig.SetItem("交易分站配置.当前期货分站", Stations[0].Name);
            return Stations[0];
        }
        /// <summary>
        /// 保存站点列表
        /// </summary>
        protected override void SaveStations()
        {
            // Clears the old user entries so the save replaces the list instead of appending to
            // it. Removed stations therefore disappear from config.
            if (Global.UserConfig.HasItem(Constant.MODULE_FUTURE_STATION))
            {
                Global.UserConfig[Constant.MODULE_FUTURE_STATION].Items.Clear();
            }

            // System stations are never written back, because they are reloaded from system
            // config.
            var userStations = (from s in Stations where !s.IsSystem select s).Cast<FutuStation>();
            if (userStations.Count() > 0)
            {
                foreach (var station in userStations)
                {
                    ConfigItem item = new ConfigItem();
                    // Key and Name both take the station name.
                    item.Key = station.Name;
                    item.Name = station.Name;
                    item.SetAttribute("address", station.Address);
                    item.SetAttribute("port", station.Port.ToString());
                    item.SetAttribute("api_type", station.ApiType.ToString());
                    if (station.ApiType == ApiType.QSAPI)
                    {
                        item.SetAttribute("BrokerId", station.BrokerId);
                    } else if (station.ApiType == ApiType.HTAPI)
                    {
                        item.SetAttribute("LicenseFile", station.LicenseFile);
                        if (!string.IsNullOrEmpty(station.LicensePassword))
                        {
                            // An empty LicensePassword is left out rather than encrypted.
                            item.SetAttribute("LicensePassword", LicenseHelper.Encrypt(station.LicensePassword));
                        }
                        // SafeLevel and the cert fields are written only for non-QUERY levels. On
                        // reload a missing SafeLevel reads back as QUERY.
                        if(station.SafeLevel != "QUERY")
                        {
                            item.SetAttribute("SafeLevel", station.SafeLevel);
                            item.SetAttribute("CertFile", station.CertFile);
                            item.SetAttribute("CertPassword", LicenseHelper.Encrypt(station.CertPassword));
                        }
                    }
                    Global.UserConfig[Constant.MODULE_FUTURE_STATION].Items.Add(item);
                }
            }
        }
        /// <summary>
        /// 保存缺省站点信息
        /// </summary>
        protected override void SaveDefaultStation()
        {
            // Only the first station with IsDefault set is saved. If none has it set, the stored
            // name stays as it was.
            var station = Stations.FirstOrDefault(s => s.IsDefault);
            if (station != null)
            {
                Global.UserConfig.SetItem("交易分站配置.当前期货分站", station.Name);
            }
        }
        /// <summary>
        /// 连通性测试
        /// </summary>
        protected override void ConnectTest(Station station)
        {
            // Only HTAPI stations are tested; any other station keeps its current status.
            if(station is FutuStation futu && futu.ApiType == ApiType.HTAPI)
            {
                // Status is set to Testing on the calling thread before the background work
                // starts.
                station.Status = StationStatus.Testing;
                // The measurement runs on the thread pool, and Status and Delay are assigned from
                // that thread.
                Task.Run(() =>
                {
                    try
                    {
                        T2SpeedInfo speed = T2DataHandler.GetNetWorkSpeed(station.Address, station.Port, null);
                        // A null speed result counts as a failure.
                        if (speed != null)
                        {
                            station.Status = StationStatus.Success;
                            // Example: NetDelay 0.4 gives "<1ms", and NetDelay 12.7 gives "12ms"
                            // because the int cast truncates.
                            if (speed.NetDelay < 1.0)
                            {
                                station.Delay = "<1ms";
                            }
                            else
                            {
                                station.Delay = string.Format("{0}ms", (int)speed.NetDelay);
                            }
                        }
                        else
                        {
                            station.Status = StationStatus.Failed;
                        }
                    }
                    catch (Exception err)
                    {
                        // A T2CommunicationException with ErrorNo -14 still counts as Success,
                        // with the delay shown as "--". Any other exception marks the station
                        // Failed.
                        if (err is T2CommunicationException && ((T2CommunicationException)err).ErrorNo == (-14))
                        {
                            station.Status = StationStatus.Success;
                            station.Delay = "--";
                        }
                        else
                        {
                            station.Status = StationStatus.Failed;
                        }
                    }
                });
            }
        }
    }
}
