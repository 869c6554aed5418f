/*
 * Collects a trading server's name, address and port, either to add a new entry or to edit an
 * existing one. A caller that wants edit mode calls SetStation before the dialog opens, and
 * OnOpened then either fills the fields from that station or sets up add mode. OKCommand runs
 * Validate and closes the dialog with true only when every check passes, while CancelCommand
 * closes it with false. Validate checks that the name is present and unique among Stations, that
 * the address is an IP or domain, and that the port is present and valid.
 */
using System.Windows.Input;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Login.Models;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Login.ViewModels
{
    public class AddOrModifyStationViewModel : Plugin
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public AddOrModifyStationViewModel()
        {
            // Groups starts as an empty list so that OnOpened can read Groups.Count without a null
            // check. With no groups supplied, IsShowGroup stays false.
            Groups = new List<string>();
        }

        /// <summary>
        /// 已经存在的站点
        /// </summary>
        protected Station StationForModify { get; private set; }

        /// <summary>
        /// 站点列表
        /// </summary>
        public IEnumerable<Station> Stations { get; set; }

        /// <summary>
        /// 是否为修改
        /// </summary>
        public bool IsModify
        {
            get { return GetValue(() => IsModify); }
            set { SetValue(() => IsModify, value); }
        }

        /// <summary>
        /// 是否显示分组
        /// </summary>
        public bool IsShowGroup
        {
            get { return GetValue(() => IsShowGroup); }
            set { SetValue(() => IsShowGroup, value); }
        }

        /// <summary>
        /// 站点名称
        /// </summary>
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }

        /// <summary>
        /// 地址
        /// </summary>
        public string Address
        {
            get { return GetValue(() => Address); }
            set { SetValue(() => Address, value); }
        }

        /// <summary>
        /// 端口
        /// </summary>
        public string Port
        {
            get { return GetValue(() => Port); }
            set { SetValue(() => Port, value); }
        }

        /// <summary>
        /// 分组绑定
        /// </summary>
        public List<string> Groups
        {
            get { return GetValue(() => Groups); }
            set { SetValue(() => Groups, value); }
        }

        /// <summary>
        /// 选择的分组
        /// </summary>
        public string CurrGroup
        {
            get { return GetValue(() => CurrGroup); }
            set { SetValue(() => CurrGroup, value); }
        }

        public ICommand OKCommand
        {
            get
            {
                // A new DelegateCommand is built each time the property is read. If Validate
                // fails, the dialog stays open with focus on the field that failed.
                return new DelegateCommand(() =>
                {
                    if (Validate())
                    {
                        TryClose(true);
                    }
                });
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                // Cancelling closes the dialog with false and runs no validation.
                return new DelegateCommand(() =>
                {
                    TryClose(false);
                });
            }
        }

        /// <summary>
        /// 打开时
        /// </summary>
        public override void OnOpened()
        {
            // The edit branch reads StationForModify, so edit mode depends on SetStation having
            // stored a station before OnOpened runs.
            if (!IsModify)
            {
                // The group choice is shown only when there is more than one group to pick from.
                // For example, one group hides it and three groups show it.
                if (Groups.Count > 1)
                {
                    IsShowGroup = true;
                }
                else
                {
                    IsShowGroup = false;
                }
                Title = "新增交易服务器地址";
                Focus(() => Name);
            }
            else
            {
                Name = StationForModify.Name;
                Address = StationForModify.Address;
                // Port is converted to text for the editable field, and Validate checks that text
                // again with IsPort.
                Port = StationForModify.Port.ToString();
                Title = "修改交易服务器地址";
            }
        }

        /// <summary>
        /// Puts the dialog into edit mode. The station is kept for prefilling the fields in
        /// OnOpened and for the duplicate-name check in Validate.
        /// </summary>
        public void SetStation(Station station)
        {
            StationForModify = station;
            IsModify = true;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, which shows a message, focuses
        /// the field and returns false. Later checks do not run after a failure.
        /// </summary>
        protected virtual bool Validate()
        {
            if (string.IsNullOrEmpty(Name))
            {
                MessageBox.Error("名称不能为空, 请重新输入", "信息提示");
                Focus(() => Name);
                return false;
            }

            // Editing without renaming skips the duplicate check, so a station does not clash with
            // itself. Renaming "A" to "B" checks every station for "B". The comparison is exact
            // and case-sensitive, and Stations must be set, because foreach over null throws.
            if (!IsModify || (IsModify && Name != StationForModify.Name))
            {
                // 站点重名检测
                foreach (var item in Stations)
                {
                    if (item.Name == Name)
                    {
                        MessageBox.Error("新增的站点名称与列表中的站点重复, 请重新输入", "信息提示");
                        Focus(() => Name);
                        return false;
                    }
                }
            }

            if (string.IsNullOrEmpty(Address))
            {
                MessageBox.Error("地址不能为空, 请重新输入", "信息提示");
                Focus(() => Address);
                return false;
            }
            // An address is accepted when it passes any one of the IPv4, IPv6 or domain checks.
            if (!Core.StringHelper.IsIP(Address) && !Core.StringHelper.IsIPv6(Address) && !Core.StringHelper.IsDomain(Address))
            {
                MessageBox.Error("非法的地址, 请重新输入", "信息提示");
                Focus(() => Address);
                return false;
            }

            if (string.IsNullOrEmpty(Port))
            {
                MessageBox.Error("端口不能为空, 请重新输入", "信息提示");
                Focus(() => Port);
                return false;
            }
            // IsPort runs only after the emptiness check, so it is never given an empty string.
            if (!Core.StringHelper.IsPort(Port))
            {
                MessageBox.Error("非法的端口, 请重新输入", "信息提示");
                Focus(() => Port);
                return false;
            }
            return true;
        }
    }
}
