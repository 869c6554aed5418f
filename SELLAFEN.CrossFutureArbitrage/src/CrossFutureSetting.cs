/*
 * Holds the cross-futures arbitrage settings edited in a dialog: a strategy setting and a
 * portfolio setting, each with this object as its container, plus a contract list loaded in the
 * background. The OK command validates every portfolio contract against that list, checks each
 * strategy and relinks it to its portfolio objects, persists the settings under the futures
 * account and then sets the dialog result to true. SetContainer relinks strategies by their stored
 * portfolio IDs and drops any strategy whose portfolios are missing or empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Linq;
using System.Windows;
using SELLAFEN;
using TORREBEX.WPF.Core;
using System.Windows.Input;
using Newtonsoft.Json;
using System.Threading.Tasks;
using SELLAFEN.DataCenter;

namespace SELLAFEN.CrossFutureArbitrage
{
    /// <summary>项目设置</summary>
    public class CrossFutureSetting : Setting, IDialogResult, IContainer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CrossFutureSetting()
        {
            // The child settings are created here and given this object, not the module, as their
            // container; SetContainer later repeats that binding.
            StrategySetting = new CF_StrategySetting();
            PortfolioSetting = new CF_PortfolioSetting();
            StrategySetting.SetContainer(this);
            PortfolioSetting.SetContainer(this);
        }
         /// <summary>对话框返回</summary>
        [JsonIgnore]
        public bool? DialogResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Not persisted; only the OK command sets it, to true, after validation and save.
                return GetValue<bool?>(() => DialogResult);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => DialogResult, value);
            }
        }
        /// <summary>期货套利策略项设置</summary>
        public CF_StrategySetting StrategySetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<CF_StrategySetting>(() => StrategySetting);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => StrategySetting, value);
            }
        }
        /// <summary>期货投资组合项设置</summary>
        public CF_PortfolioSetting PortfolioSetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<CF_PortfolioSetting>(() => PortfolioSetting);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => PortfolioSetting, value);
            }
        }
        /// <summary>
        /// Stays null until the background query started by LoadedCommand finishes, and Validate
        /// refuses to continue while it is null.
        /// </summary>
        [JsonIgnore]
        public List<ContractCodeQueryResponse> ContractDetail
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetValue<List<ContractCodeQueryResponse>>(() => ContractDetail);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetValue(() => ContractDetail, value);
            }
        }
        [JsonIgnore]
        public ICommand LoadedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each read of this property builds a new command. The contract query runs on a
                // thread-pool task so the dialog is not blocked, and ContractDetail is assigned
                // from that background thread.
                return new RelayCommand(() =>
                {
                    Task.Factory.StartNew(() =>
                    {
                        //加载品种信息
                        List<ContractCodeQueryResponse> list = SELLAFENContext.EntrustData.QueryAllContractCode();
                        ContractDetail = list;
                    });
                });
            }
        }
        [JsonIgnore]
        public ICommand OKCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new RelayCommand(() =>
                {
                    //保存或验证参数
                    if (!Validate()) return;
                    // Save calls Validate again before it persists anything.
                    Save();
                    DialogResult = true;
                });
            }
        }
        /// <summary>验证</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate()
        {
            // Covers pressing OK before the background contract query has returned.
            if (ContractDetail == null)
            {
                ((QCControl)(object)Container).MessageBox.Show("当前账户没有期货品种信息，请联系管理员确认", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Codes are matched exactly against ContractCode. A portfolio is flagged IsOk only
            // after all its elements are found, and the first unknown code returns at once, so
            // later portfolios keep their old flag.
            foreach (var item in PortfolioSetting.Portfolios)
            {
                foreach (var temp in item.PortfolioElementCollection)
                {
                    var s = ContractDetail.FirstOrDefault(e=>e.ContractCode==temp.OrderCode);
                    if(s==null)
                    {
                        ((QCControl)(object)Container).MessageBox.Show("合约 " + item.Name + " 中证券代码 " + temp.OrderCode + " ，当前账号不存在该期货品种", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                item.IsOk = true;
            }
            if (!StrategySetting.Validate()) return false;

            foreach (var item in StrategySetting.Strategies)
            {
                item.SetContainer((CrossFutureArbitrage)Container);
                // Swaps each strategy's portfolio references for the instances held by
                // PortfolioSetting, matched on the ID of the portfolio it currently holds. This
                // way the strategy uses the same objects as the edited portfolio list.
                item.PortA = PortfolioSetting.Portfolios.FirstOrDefault(e => e.PortfolioID == item.PortA.PortfolioID);
                item.PortB = PortfolioSetting.Portfolios.FirstOrDefault(e => e.PortfolioID == item.PortB.PortfolioID);

                if (item.PortA == null || item.PortB == null)
                {
                    (Container as CrossFutureArbitrage).MessageBox.Show("策略中有投资组合为空，请检查或重新添加策略");
                    return false;
                }

                // A strategy needs contracts on both sides, so an empty portfolio on either side
                // fails validation.
                if(item.PortA.PortfolioElementCollection.Count==0)
                {
                    (Container as CrossFutureArbitrage).MessageBox.Show("投资组合 " + item.PortA.Name + " 中的合约列表为空，请检查或重新添加");
                    return false;
                }

                if (item.PortB.PortfolioElementCollection.Count == 0)
                {
                    (Container as CrossFutureArbitrage).MessageBox.Show("投资组合 " + item.PortB.Name + " 中的合约列表为空，请检查或重新添加");
                    return false;
                }
            }
            return true;
        }
        /// <summary>保存</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Save()
        {
            //保存或验证参数
            if (!Validate()) return;
            // Stored where the module loads it (CrossFutureArbitrage.Load); properties marked
            // JsonIgnore are not persisted.
            Action save = () => SELLAFENContext.EntrustData.Save(((QCControl)(object)Container).GetAccount(OptionGroupAccountType.Futures).AccountID, CrossFutureArbitrage.MODULE_MARK, CrossFutureArbitrage.FILE_NAME_SETTING, this);
            save();
        }

        /// <summary>设置载体</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetContainer(IContainer container)
        {
            //设置
            base.SetContainer(container);
            // The children are bound to this settings object again, while each strategy below is
            // bound to the module itself.
            StrategySetting.SetContainer(this);
            PortfolioSetting.SetContainer(this);

            //将策略 Portfolio 替换成伙伴资产的对象
            int i = 0;
            // k indexes the list and only moves forward when a strategy is kept. After a removal,
            // the next strategy slides into the same index. With strategies S0, S1 and S2, where
            // S1 is invalid: S0 is kept and k becomes 1; S1 is removed, the count drops to 2 and
            // S2 moves to index 1; S2 is kept and the loop ends with i equal to 2.
            int k = 0;
            while (i < StrategySetting.Strategies.Count)
            {
                var item = StrategySetting.Strategies[k];
                item.SetContainer((CrossFutureArbitrage)Container);
                // Matches on the stored IDs PortAID and PortBiD rather than on existing portfolio
                // objects, so strategies are linked to the portfolio instances held by
                // PortfolioSetting.
                item.PortA = PortfolioSetting.Portfolios.FirstOrDefault(e => e.PortfolioID == item.PortAID);
                item.PortB = PortfolioSetting.Portfolios.FirstOrDefault(e => e.PortfolioID == item.PortBiD);

                if (item.PortA == null || item.PortB == null)
                {
                    // Strategies whose portfolios can no longer be found are dropped without any
                    // message, unlike in Validate.
                    StrategySetting.Strategies.Remove(item);
                    continue;
                }
                else if (item.PortA.PortfolioElementCollection.Count == 0)
                {
                    StrategySetting.Strategies.Remove(item);
                    continue;
                }
                else if (item.PortB.PortfolioElementCollection.Count == 0)
                {
                    StrategySetting.Strategies.Remove(item);
                    continue;
                }

                k++;
                i++;
            }
        }
    }
}
