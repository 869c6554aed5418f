/*
 * Describes one trading account in a multi-account list: its credentials, type, status, remark and
 * name. A static constructor reads the TradeAccountUnitMapping items from the system config once
 * for the whole type and fills a shared dictionary. Each time NodeType is set, the enum name is
 * looked up in that dictionary and NationalDebtUnit is updated when a match exists.
 * NationalDebtUnit is skipped by Newtonsoft JSON, so after deserialization it holds a value only
 * if the NodeType setter finds a mapping.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.Models
{
    public class MultiAccountInfo : BindableBase
    {
        /// <summary>
        /// Shared by all instances and keyed by NodeType member names. It is filled only by the
        /// static constructor and only read after that.
        /// </summary>
        private static Dictionary<string, string> _nationalDebtUnit = new Dictionary<string, string>();

        private string _futn;

        /// <summary>
        /// Runs before the type is first used. If the IoC lookup, the cast to Global or the config
        /// lookup throws, the type stays unusable for the rest of the process and every use fails
        /// with TypeInitializationException.
        /// </summary>
        static MultiAccountInfo()
        {
            InitNationalDebtUnitInfo();
        }

        /// <summary>
        /// 资金账号
        /// </summary>
        public string FundAccount
        {
            get { return GetValue(() => FundAccount); }
            // Trimmed on write, so " 12345 " is stored as "12345". A null value throws here
            // because Trim is called on it.
            set { SetValue(() => FundAccount, value.Trim()); }
        }

        /// <summary>
        /// 交易密码
        /// </summary>
        public string Password
        {
            get { return GetValue(() => Password); }
            set { SetValue(() => Password, value); }
        }

        /// <summary>
        /// 账户类型
        /// </summary>
        public UserType UserType
        {
            get { return GetValue(() => UserType); }
            set { SetValue(() => UserType, value); }
        }

        /// <summary>
        /// 节点类型
        /// </summary>
        public NodeType NodeType
        {
            get { return GetValue(() => NodeType); }
            // Hands SetValue a callback that refreshes NationalDebtUnit from the new node type.
            set { SetValue(() => NodeType, value, () => NodeTypeOnChane(value)); }
        }

        /// <summary>
        /// 账户状态
        /// </summary>
        public AccountStatus AccountStatus
        {
            get { return GetValue(() => this.AccountStatus); }
            set { SetValue(() => AccountStatus, value); }
        }

        /// <summary>
        /// 账号是否为主账号
        /// </summary>
        public bool IsMainAccount
        {
            get { return GetValue(() => IsMainAccount); }
            set { SetValue(() => IsMainAccount, value); }
        }

        public string HasEClentRight
        {
            get { return GetValue(() => HasEClentRight); }
            set { SetValue(() => HasEClentRight, value); }
    }

        /// <summary>
        /// 账户备注
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 账户名称
        /// </summary>
        public string AccountName
        {
            get { return GetValue(() => AccountName); }
            set { SetValue(() => AccountName, value); }
        }

        public string Futn
        {
            // Uses a plain backing field instead of GetValue/SetValue, so writes to Futn bypass
            // BindableBase entirely.
            get { return _futn; }
            set { _futn = value; }
        }

        /// <summary>
        /// 国债计量方式
        /// </summary>
        [JsonIgnore]
        public string NationalDebtUnit
        {
            // Left out of JSON by the attribute. Its only writers are callers and the NodeType
            // lookup.
            get { return GetValue(() => NationalDebtUnit); }
            set { SetValue(() => NationalDebtUnit, value); }
        }

        /// <summary>
        /// 账户类型对应账户状态
        /// </summary>
        /// <param name="type"></param>
        private void NodeTypeOnChane(NodeType type)
        {
            // The key is the enum member's name, so a config key only matches if it spells that
            // name exactly.
            var typestr = type.ToString();
            string identification;
            // On a miss NationalDebtUnit keeps its previous value rather than being cleared.
            if (_nationalDebtUnit.TryGetValue(typestr, out identification))
            {
                NationalDebtUnit = identification;
            }
        }

        /// <summary>
        /// 初始化国债计量方式
        /// </summary>
        private static void InitNationalDebtUnitInfo()
        {
            // Dictionary.Add throws ArgumentException if the items repeat a key, and this fails
            // type initialization.
            var items = ((Global)IoC.Get<IGlobal>()).SystemConfig["TradeAccountUnitMapping"].Items;
            foreach (var item in items)
            {
                var key = item.Key;
                var value = item.Value;
                _nationalDebtUnit.Add(key, value);
            }
        }
    }
}
