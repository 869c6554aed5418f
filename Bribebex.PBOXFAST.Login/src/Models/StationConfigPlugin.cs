/*
 * Holds the editable list of trading stations for a configuration page and turns user commands
 * into changes on that list. The constructor creates empty collections and then calls the
 * LoadStations and LoadDefaultStation hooks, while SaveConfig calls SaveStations and then
 * SaveDefaultStation. The add, modify, delete and set-default commands edit Stations in place.
 * Added or changed stations go to the ConnectTest hook, as does every station not already Testing
 * when the window opens. The load, save and test hooks are empty here, so a subclass must supply
 * them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Login.ViewModels;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PBOXFAST.Login.Models
{
    /// <summary>
    /// 交易站点配置
    /// </summary>
    public class StationConfigPlugin : ConfigPlugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StationConfigPlugin()
        {
            this.StationGroups = new ObservableCollection<StationGroup>();
            this.Stations = new ObservableCollection<Station>();
            // CanSpeedTest starts true, and a subclass can set it false to turn off both the Test
            // command and the test that runs when the window opens.
            this.CanSpeedTest = true;

            // These calls run after the collections exist because the hooks fill Stations. As
            // virtual calls made from a constructor, they reach a subclass override before that
            // subclass's own constructor body has run.
            this.LoadStations();
            this.LoadDefault();
        }

        /// <summary>
        /// 站点分组
        /// </summary>
        public ObservableCollection<StationGroup> StationGroups
        {
            get { return this.GetValue(() => this.StationGroups); }
            set { this.SetValue(() => this.StationGroups, value); }
        }

        /// <summary>
        /// 站点
        /// </summary>
        public ObservableCollection<Station> Stations
        {
            get { return this.GetValue(() => this.Stations); }
            set { this.SetValue(() => this.Stations, value); }
        }

        /// <summary>
        /// 是否可以测试速度
        /// </summary>
        public bool CanSpeedTest { get; protected set; }

        /// <summary>
        /// 增加命令
        /// </summary>
        public ICommand AddCommand
        {
            // Each read builds a new command object. The modify and delete commands below also
            // disable themselves for null or system stations through CanStationChanged.
            get { return new DelegateCommand(this.OnAdd); }
        }

        /// <summary>
        /// 修改命令
        /// </summary>
        public ICommand ModifyCommand
        {
            get { return new DelegateCommand<Station>(this.OnModify, c => this.CanStationChanged(c)); }
        }

        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return new DelegateCommand<Station>(this.OnDelete, c => this.CanStationChanged(c)); }
        }

        /// <summary>
        /// 测试所有站点命令
        /// </summary>
        public ICommand TestCommand
        {
            get { return new DelegateCommand(this.OnTest); }
        }

        /// <summary>
        /// 设为默认命令
        /// </summary>
        public ICommand SetDefaultCommand
        {
            get { return new DelegateCommand<Station>(this.OnSetDefault); }
        }

        /// <summary>
        /// 增加站点触发
        /// </summary>
        protected virtual void OnAdd()
        {
            var vm = new AddOrModifyStationViewModel();
            // The dialog is given the live Stations collection, not a copy of it.
            vm.Stations = this.Stations; 

            var resule = this.WindowManager.ShowDialog(vm);
            if (resule == true)
            {
                // A station is added only when the dialog returns true; a false or null result
                // leaves Stations unchanged. ushort.Parse throws if vm.Port is not a number from 0
                // to 65535, so "70000" raises OverflowException.
                var handle = new Station
                {
                    Name = vm.Name,
                    Address = vm.Address,
                    Port = ushort.Parse(vm.Port),
                    IsDefault = false,
                    IsSystem = false
                };
                this.Stations.Add(handle);
                this.ConnectTest(handle);
            }
        }

        /// <summary>
        /// 修改站点触发
        /// </summary>
        protected virtual void OnModify(Station station)
        {
            var vm = new AddOrModifyStationViewModel();
            vm.Stations = this.Stations;
            vm.SetStation(station);
            var resule = this.WindowManager.ShowDialog(vm);
            if (resule == true)
            {
                // The station is edited in place, so the same object in Stations shows the new
                // values. If the Port parse fails, Name and Address have already been changed.
                station.Name = vm.Name;
                station.Address = vm.Address;
                station.Port = ushort.Parse(vm.Port);
                this.ConnectTest(station);
            }
        }

        /// <summary>
        /// 删除站点触发
        /// </summary>
        protected virtual void OnDelete(Station station)
        {
            // Removal happens only on an explicit Yes. IsSystem stations never reach this method
            // through DeleteCommand, because its predicate rejects them.
            var result = MessageBox.Confirm("确定要删除该交易站点?", "删除交易站点");
            if (result == MessageBoxResult.Yes)
            {
                this.Stations.Remove(station);
            }
        }

        /// <summary>
        /// 测试触发
        /// </summary>
        protected virtual void OnTest()
        {
            // Does nothing at all when CanSpeedTest is false.
            if (!this.CanSpeedTest)
                return;
            foreach (var station in this.Stations)
            {
                // Stations whose Status is Testing are skipped, so a test that is already running
                // is not started again.
                if (station.Status != StationStatus.Testing)
                    this.ConnectTest(station);
            }
        }

        /// <summary>
        /// 设为默认
        /// </summary>
        private void OnSetDefault(Station c)
        {
            if (c != null)
            {
                // Every station is cleared first, so at most one station in Stations stays
                // default; with A as default, choosing B leaves only B set. A station that is not
                // in Stations is still marked, and null does nothing.
                foreach (var item in Stations)
                {
                    item.IsDefault = false;
                }
                c.IsDefault = true;
            }
        }

        /// <summary>
        /// 窗口打开回调方法
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            // Opening the window starts a connection test of the list after the base handling has
            // run.
            this.OnTest();
        }

        /// <summary>
        /// 保存方法
        /// </summary>
        public override void SaveConfig()
        {
            this.SaveStations();
            this.SaveDefaultStation();
        }

        /// <summary>
        /// 获取站点配置
        /// </summary>
        protected virtual void LoadStations()
        {
        }

        /// <summary>
        /// 保存站点配置
        /// </summary>
        protected virtual void SaveStations()
        {
        }

        /// <summary>
        /// 获取默认连接配置
        /// </summary>
        protected virtual Station LoadDefaultStation()
        {
            // Null means there is no default, and LoadDefault then changes nothing.
            return null;
        }

        /// <summary>
        /// 保存默认连接配置
        /// </summary>
        protected virtual void SaveDefaultStation()
        {
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        protected virtual void ConnectTest(Station station)
        {
        }

        /// <summary>
        /// 增加站点
        /// </summary>
        protected virtual void AddStations(ConfigItem module, bool isSystem)
        {
            if (module != null)
            {
                // A null module adds nothing. Each item becomes a station built from its name and
                // its "address" and "port" attributes. A port that ushort.Parse rejects throws and
                // stops the loop, and any earlier items have already been passed to
                // Execute.OnUIThread.
                foreach (var item in module.Items)
                {
                    var station = new Station
                                    {
                                        Name = item.Name,
                                        Address = item.GetAttribute("address"),
                                        Port = ushort.Parse(item.GetAttribute("port")),
                                        IsSystem = isSystem
                                    };
                    Execute.OnUIThread(() => this.Stations.Add(station));
                }
            }
        }

        private bool CanStationChanged(Station c)
        {
            // System stations cannot be modified or deleted, and a null station also disables both
            // commands.
            return c != null && !c.IsSystem;
        }

        private void LoadDefault()
        {
            Station station = this.LoadDefaultStation();
            if (station != null)
            { 
                // Only the returned station is flagged; the IsDefault values of other stations are
                // not cleared here.
                station.IsDefault = true;
            }
        }
    }
}
