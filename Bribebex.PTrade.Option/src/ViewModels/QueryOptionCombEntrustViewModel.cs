/*
 * Finds the pairs of option holdings that could form a combination with a selected holding, lists
 * them in OptionCombInfos, and publishes an OptionCombMessage when a pair or a single position is
 * double-clicked. Opening the view subscribes to the init and timer messages and then queries
 * positions. Setting PositionInfo rebuilds the list from OptionUser.TradeData.Positions and
 * AllOptionCodeDic. Each timer tick then copies fresh hold and enable amounts into the entries
 * already listed. Everything here reads the shared trade data of OptionUser, and the only private
 * copies are the deep copies taken on each tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core.Models;
using Bribebex.PBOXFAST.Infrastructure;
using System.Windows.Threading;
using System.ComponentModel.Composition;
using System.Reflection;
using DevExpress.Xpf.Grid;
using System.Windows.Controls.Primitives;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under this contract name, and NonShared gives every import its
    /// own instance, so each instance also registers its own event subscriptions.
    /// </summary>
    [Export("QueryOptionCombEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUser(UserType = UserType.Option)]
    public class QueryOptionCombEntrustViewModel : QueryPlugin
    {
        #region 字段


        /// <summary>
        /// 持仓合约
        /// </summary>
        public OptionQryPositionResponse PositionInfo
        {
            get
            {
                return GetValue(() => PositionInfo);
            }
            set
            {
                // PositionInfoChanged is passed to SetValue as the callback, so choosing a
                // position rebuilds the combination list.
                SetValue(() => PositionInfo, value, () =>
                {
                    PositionInfoChanged();
                });
            }
        }

        /// <summary>
        /// 老选中的持仓合约
        /// </summary>
        public OptionQryPositionResponse OldSelectPositionInfo
        {
            get
            {
                return GetValue(() => OldSelectPositionInfo);
            }
            set
            {
                SetValue(() => OldSelectPositionInfo, value);
            }
        }

        /// <summary>
        /// 期权组合
        /// </summary>
        public ObservableCollection<OptionCombInfo> OptionCombInfos
        {
            get
            {
                return GetValue(() => OptionCombInfos);
            }
            set
            {
                SetValue(() => OptionCombInfos, value);
            }
        }

        /// <summary>
        /// 期权组合
        /// </summary>
        public OptionCombInfo OptionCombInfo
        {
            get
            {
                return GetValue(() => OptionCombInfo);
            }
            set
            {
                SetValue(() => OptionCombInfo, value);
            }
        }


        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryOptionCombEntrustViewModel()
        {
            // Starting with an empty collection lets the timer-driven amount update read Count
            // before any position has been selected.
            OptionCombInfos = new ObservableCollection<OptionCombInfo>();
        }
        #endregion

        #region 重写函数
        /// <summary>
        /// 重写开启
        /// </summary>
        public async override void OnOpened()
        {
            // Subscriptions are registered before the first refresh. Because the method is async
            // void, whoever opens the view cannot await that refresh.
            SubscribeEvent();
            await OnRefresh();
        }

        #endregion



        /// <summary>
        /// 刷新
        /// </summary>
        protected async override Task Refresh()
        {
            //查展合约
            Reply reply = await OptionUser.TradeData.QueryPositions();
            // On failure the error text is shown under the OptionEntrust screen name and nothing
            // is retried. A successful reply is not read here, since the positions are read later
            // from OptionUser.TradeData.
            if (reply.HasError)
            {
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, ScreenNames.OptionEntrust);
            }
        }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand around the same handler.
        /// </summary>
        public DelegateCommand<OptionQryPositionResponse> PositionDoubleClickCommand { get { return new DelegateCommand<OptionQryPositionResponse>(PositionDoubleClickExcute); } }

        public DelegateCommand<OptionCombInfo> CombDoubleClickCommand { get { return new DelegateCommand<OptionCombInfo>(CombDoubleClickExcute); } }


        private void CombDoubleClickExcute(OptionCombInfo tag)
        {
            if (tag == null)
            {
                return;
            }
            // CombBS '1' and the entry's combination type go out with the whole entry, tagged with
            // this view's GroupId.
            OptionCombMessage msg = new OptionCombMessage()
            {
                CombBS = '1',
                OptionCombCode = tag.OptionCombType,
                OptionCombInfo = tag,
                GroupId = GroupId
            };
            EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Publish(msg);
        }
        private void PositionDoubleClickExcute(OptionQryPositionResponse tag)
        {
            if (tag == null)
            {
                return;
            }
            // Only call positions with HoldType '1' publish a message, always with the fixed code
            // "BC". A double-click on any other position does nothing.
            if (tag.OptionType == 'C' && tag.HoldType == '1')
            {
                OptionCombMessage msg = new OptionCombMessage()
                {
                    CombBS = '1',
                    OptionCombCode = "BC",
                    OptionPositionInfo = tag,
                    GroupId = GroupId
                };
                EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Publish(msg);
            }

        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        private void SubscribeEvent()
        {
            // An init message runs a full refresh. Both handlers are marshalled to the UI thread,
            // where the bound collections live.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async (InitDataMessage msg) =>
            {
                await OnRefresh();
            }, null, ThreadOption.UIThread);
            // A timer tick only refreshes amounts in the existing entries. It does not add or
            // remove pairs, so new or closed positions show up only after the selection changes.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe((TimingUpdateMessage msg) =>
            {
                GetPositionCombInfos();
            }, null, ThreadOption.UIThread);
        }

        private void PositionInfoChanged()
        {
            // Clearing the selection leaves the previous list of combinations on screen.
            if (PositionInfo == null)
            {
                return;
            }
            //获取组合合约
            GetPositionCombInfos(PositionInfo);
            // Stores the live position with the same code and hold type, or null if no such
            // position is held now.
            OldSelectPositionInfo = OptionUser.TradeData.Positions.FirstOrDefault(tag => tag.OptionCode == PositionInfo.OptionCode && tag.HoldType == PositionInfo.HoldType);
        }



        /// <summary>
        /// 获取组合合约
        /// </summary>
        private void GetPositionCombInfos(OptionQryPositionResponse pos)
        {
            // Results are collected in a plain list, and the bound collection is swapped only
            // once, at the end.
            List<OptionCombInfo> optionCombInfos = new List<OptionCombInfo>();
            foreach (var tag in OptionUser.TradeData.Positions)
            {
                // Skips the selected position itself so that it is never paired with itself.
                if (tag.OptionCode == pos.OptionCode && tag.HoldType == pos.HoldType)
                {
                    continue;
                }
                // Both contracts must have contract data, because the branches below use the
                // dictionary indexer, which throws KeyNotFoundException for a missing code.
                if (!OptionUser.TradeData.AllOptionCodeDic.ContainsKey(tag.OptionCode) || !OptionUser.TradeData.AllOptionCodeDic.ContainsKey(pos.OptionCode))
                {
                    continue;
                }
                //看涨第一个
                if (pos.OptionType == 'C' && pos.HoldType == '0' && tag.OptionType == 'C' && tag.HoldType == '1')
                {
                    // Every branch requires the same StockCode, EndDate and AmountPerHand for both
                    // legs. The option-type and hold-type tests of the six branches exclude one
                    // another, so each pair adds at most one entry.
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
                    // Example: selected call held '0' with strike 2.5 and another call held '1'
                    // with strike 2.6 gives 2.5 < 2.6, so a BullSpread is added with the selected
                    // call as its first leg.
                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice < secondOptionCode.ExercisePrice)
                    {
                        var optionCombInfo = GetOptionCombInfo(pos, tag, Constants.BullSpread);
                        optionCombInfos.Add(optionCombInfo);
                    }

                }
                //看跌第一个
                if (pos.OptionType == 'P' && pos.HoldType == '0' && tag.OptionType == 'P' && tag.HoldType == '1')
                {
                    // Puts, selected held '0' and other held '1'. The selected strike must be the
                    // higher one for a BearSpread.
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice > secondOptionCode.ExercisePrice)
                    {
                        var optionCombInfo = GetOptionCombInfo(pos, tag, Constants.BearSpread);

                        optionCombInfos.Add(optionCombInfo);
                    }

                }
                //看跌第二个
                if (pos.OptionType == 'P' && pos.HoldType == '1' && tag.OptionType == 'P' && tag.HoldType == '0')
                {
                    // Mirror of the bear case for a selected put held '1'. The arguments are
                    // swapped so the put held '0' with the higher strike is always the first leg.
                    // Example: selected 2.4 and other 2.6 gives BearSpread with the 2.6 put first.
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice < secondOptionCode.ExercisePrice)
                    {

                        var optionCombInfo = GetOptionCombInfo(tag, pos, Constants.BearSpread);

                        optionCombInfos.Add(optionCombInfo);
                    }

                }
                //看涨第二个
                if (pos.OptionType == 'C' && pos.HoldType == '1' && tag.OptionType == 'C' && tag.HoldType == '0')
                {
                    // Mirror of the bull case for a selected call held '1'. The call held '0' with
                    // the lower strike is passed as the first leg, as in the first branch.
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice > secondOptionCode.ExercisePrice)
                    {

                        var optionCombInfo = GetOptionCombInfo(tag, pos, Constants.BullSpread);

                        optionCombInfos.Add(optionCombInfo);
                    }

                }
                //保护性
                if (pos.OptionType == 'C' && pos.HoldType == '1' && tag.OptionType == 'P' && tag.HoldType == '1')
                {
                    // A call held '1' and a put held '1' at equal strikes give ProtectiveClause
                    // with the call first. There is no branch with a selected put held '1' and
                    // another call held '1', so selecting the put side lists no such pair.
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice == secondOptionCode.ExercisePrice)
                    {
                        var optionCombInfo = GetOptionCombInfo(pos, tag, Constants.ProtectiveClause);

                        optionCombInfos.Add(optionCombInfo);
                    }

                }
                // Same legs as the previous branch, but the call strike must be above the put
                // strike, which excludes the equal-strike case. Example: call 2.6 and put 2.5 give
                // HiddenClature.
                if (pos.OptionType == 'C' && pos.HoldType == '1' && tag.OptionType == 'P' && tag.HoldType == '1')
                {
                    OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
                    OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];

                    if (firstOptionCode.StockCode == secondOptionCode.StockCode && firstOptionCode.EndDate == secondOptionCode.EndDate && firstOptionCode.AmountPerHand == secondOptionCode.AmountPerHand && firstOptionCode.ExercisePrice > secondOptionCode.ExercisePrice)
                    {
                        var optionCombInfo = GetOptionCombInfo(pos, tag, Constants.HiddenClature);

                        optionCombInfos.Add(optionCombInfo);
                    }

                }
            }
            // A new collection instance is assigned instead of clearing and refilling the existing
            // one.
            OptionCombInfos = new ObservableCollection<OptionCombInfo>(optionCombInfos);
        }




        /// <summary>
        /// 获取期权组合信息
        /// </summary>
        private OptionCombInfo GetOptionCombInfo(OptionQryPositionResponse pos, OptionQryPositionResponse tag, string optionCombType)
        {
            // The indexer throws for a missing code. Callers check both codes with ContainsKey
            // before calling.
            OptionQryOptionCodeResponse firstOptionCode = OptionUser.TradeData.AllOptionCodeDic[pos.OptionCode];
            OptionQryOptionCodeResponse secondOptionCode = OptionUser.TradeData.AllOptionCodeDic[tag.OptionCode];
            // The first leg comes from pos and the second from tag, so callers pick the order
            // through the arguments. The amounts are a snapshot taken now, and the parameterless
            // overload refreshes them on each timer tick.
            return new OptionCombInfo()
            {
                ExchangeType = pos.ExchangeType,
                FirstOptionCode = pos.OptionCode,
                FirstOptionName = pos.OptionName,
                FirstHoldType = pos.HoldType,
                FirstOptionType = pos.OptionType,
                FirstExercisePrice = firstOptionCode.ExercisePrice,
                FirstAmountPerHand = firstOptionCode.AmountPerHand,
                FirstEndDate = firstOptionCode.EndDate,
                FirstHoldAmount = pos.HoldAmount,
                FirstEnableAmount = pos.EnableAmount,


                OptionCombCode = string.Format(Constants.OptionCombCode, pos.OptionCode, tag.OptionCode),
                OptionCombType = optionCombType,
                SecondOptionCode = tag.OptionCode,
                SecondOptionName = tag.OptionName,
                SecondHoldType = tag.HoldType,
                SecondOptionType = tag.OptionType,
                SecondExercisePrice = secondOptionCode.ExercisePrice,
                SecondAmountPerHand = secondOptionCode.AmountPerHand,
                SecondEndDate = secondOptionCode.EndDate,
                SecondHoldAmount = tag.HoldAmount,
                SecondEnableAmount = tag.EnableAmount,
            };
        }

        /// <summary>
        /// 更新组合合约持仓数量
        /// </summary>
        private void GetPositionCombInfos()
        {
            // With no entries there is nothing to refresh. The constructor guarantees the
            // collection is not null.
            if (OptionCombInfos.Count <= 0)
            {
                return;
            }
            // Keys pair option code with hold type, the same pair each leg is identified by.
            // Dictionary.Add throws ArgumentException if two positions produce equal keys.
            Dictionary<OptionComKey, OptionQryPositionResponse> keyValuePairs = new Dictionary<OptionComKey, OptionQryPositionResponse>();
            for (int i = 0; i < OptionUser.TradeData.Positions.Count; i++)
            {
                // Amounts are read from a deep copy of each position, not from the live object.
                OptionQryPositionResponse optionQryPositionResponse = DataHelper.DeepCopy(OptionUser.TradeData.Positions[i]);
                OptionComKey optionComKey = new OptionComKey(optionQryPositionResponse.OptionCode, optionQryPositionResponse.HoldType);
                keyValuePairs.Add(optionComKey, optionQryPositionResponse);
            }
            // Entries are updated in place. A leg whose position no longer appears keeps its
            // previous amounts, and no entry is ever removed here.
            foreach (var tag in OptionCombInfos)
            {

                OptionComKey first = new OptionComKey(tag.FirstOptionCode, tag.FirstHoldType);

                if (keyValuePairs.TryGetValue(first, out OptionQryPositionResponse firtInfo))
                {
                    tag.FirstHoldAmount = firtInfo.HoldAmount;
                    tag.FirstEnableAmount = firtInfo.EnableAmount;
                }
                OptionComKey second = new OptionComKey(tag.SecondOptionCode, tag.SecondHoldType);
                if (keyValuePairs.TryGetValue(second, out OptionQryPositionResponse secondInfo))
                {
                    tag.SecondHoldAmount = secondInfo.HoldAmount;
                    tag.SecondEnableAmount = secondInfo.EnableAmount;
                }
            }

        }


    }
}
