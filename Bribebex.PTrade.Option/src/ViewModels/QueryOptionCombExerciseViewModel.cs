/*
 * A view model for an options view that, once a held position is chosen, lists the positions it
 * can be paired with into a call/put combination and keeps those pairs' amounts current. Setting
 * PositionInfo runs PositionInfoSet, which rebuilds OptionCombInfos from
 * OptionUser.TradeData.Positions and the contract table AllOptionCodeDic. OnOpened subscribes to
 * the init and timing messages and then refreshes. Timing messages copy the latest hold and enable
 * amounts into the pairs already listed, and double-clicking a pair publishes it to the other
 * views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// 期权行权复合界面viewmodel
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [NeedUserAttribute(UserType = UserType.Option)]
    [Export("QueryOptionCombExerciseViewModel", typeof(IPlugin))]
    public class QueryOptionCombExerciseViewModel : QueryPlugin
    {
        #region 属性
        /// <summary>
        /// 选中持仓合约信息
        /// </summary>
        public OptionQryPositionResponse PositionInfo
        {
            // Setting this passes PositionInfoSet to SetValue as the callback, so choosing a
            // position is what builds the pair list.
            get { return GetValue(() => PositionInfo); }
            set { SetValue(() => PositionInfo, value, PositionInfoSet); }
        }
        /// <summary>
        /// 选中持仓合约信息
        /// </summary>
        public OptionQryPositionResponse OldSelectPositionInfo { get { return GetValue(() => OldSelectPositionInfo); } set { SetValue(() => OldSelectPositionInfo, value); } }

        /// <summary>
        /// 期权组合持仓查询界面
        /// </summary>
        public ObservableCollection<OptionCombInfo> OptionCombInfos { get { return GetValue(() => OptionCombInfos); } set { SetValue(() => OptionCombInfos, value); } }
        /// <summary>
        /// 期权组合信息
        /// </summary>
        public OptionCombInfo OptionCombInfo { get { return GetValue(() => OptionCombInfo); } set { SetValue(() => OptionCombInfo, value); } }
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryOptionCombExerciseViewModel()
        {
            // Starts empty so that TimingUpdateMessage can read Count before any position has been
            // chosen.
            OptionCombInfos = new ObservableCollection<OptionCombInfo>();
        }
        #endregion
        /// <summary>
        /// The method is async void, so the view is not told when the refresh ends. The
        /// subscriptions come first so that messages sent during the first query are not missed.
        /// </summary>
        public async override void OnOpened()
        {
            Subscribe();
            await OnRefresh();
        }
        #region 重写方法
        /// <summary>
        /// 重写刷新方法:查询持仓
        /// </summary>
        protected override async Task Refresh()
        {
            // Only reports a failed query. Any pair list already shown is rebuilt only when
            // PositionInfo is set again, and its amounts change only through timing messages.
            var reply = await OptionUser.TradeData.QueryPositions();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "查询持仓失败");
            }
        }
        #endregion
        #region 事件
        /// <summary>
        /// 订阅事件
        /// </summary>
        private void Subscribe()
        {
            // Both handlers run on the UI thread, where they can change the bound collections and
            // their items.
            base.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(InitUserMessage, null, ThreadOption.UIThread);
            base.EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(TimingUpdateMessage, null, ThreadOption.UIThread);
        }

        /// <summary>
        /// Re-runs the same refresh as OnOpened whenever init data arrives.
        /// </summary>
        private async void InitUserMessage(InitDataMessage msg)
        {
            await OnRefresh();
        }

        /// <summary>
        /// 合约持仓信息定时更新消息
        /// </summary>
        /// <param name="msg"></param>
        private void TimingUpdateMessage(TimingUpdateMessage msg)
        {
            // Does nothing until a position has been chosen and produced at least one pair.
            if (OptionCombInfos.Count > 0)
            {
                // The lookup is built fresh from Positions on every tick and keyed by option code
                // and hold type. Dictionary.Add throws if an equal key is already present, so each
                // code and hold-type pair is expected to appear only once among the positions.
                Dictionary<OptionComKey, OptionQryPositionResponse> posiDic = new Dictionary<OptionComKey, OptionQryPositionResponse>();
                for (int i = 0; i < OptionUser.TradeData.Positions.Count; i++)
                {
                    OptionQryPositionResponse quotaInfo = DataHelper.DeepCopy(OptionUser.TradeData.Positions[i]);
                    OptionComKey comKey = new OptionComKey(quotaInfo.OptionCode, quotaInfo.HoldType);
                    posiDic.Add(comKey, quotaInfo);
                }
                foreach (var optionCombInfo in OptionCombInfos)
                {
                    // Each side of a pair is looked up on its own. If a side no longer has a
                    // position, that side keeps its old amounts.
                    OptionComKey key = new OptionComKey(optionCombInfo.FirstOptionCode, optionCombInfo.FirstHoldType);
                    OptionQryPositionResponse positionInfo;
                    if (posiDic.TryGetValue(key, out positionInfo))
                    {
                        optionCombInfo.FirstHoldAmount = positionInfo.HoldAmount;
                        optionCombInfo.FirstEnableAmount = positionInfo.EnableAmount;
                    }
                    OptionComKey key2 = new OptionComKey(optionCombInfo.SecondOptionCode, optionCombInfo.SecondHoldType);
                    OptionQryPositionResponse positionInfo2;
                    if (posiDic.TryGetValue(key2, out positionInfo2))
                    {
                        optionCombInfo.SecondHoldAmount = positionInfo2.HoldAmount;
                        optionCombInfo.SecondEnableAmount = positionInfo2.EnableAmount;
                    }

                }
            }
        }
        /// <summary>
        /// 期权合成行情持仓
        /// </summary>
        public DelegateCommand<OptionCombInfo> CombDoubleClickCommand
        {
            get
            {
                // The getter builds a new command on each read. The command ignores a null
                // argument.
                return new DelegateCommand<OptionCombInfo>(combInfo =>
                {
                    if (combInfo == null) return;
                    OptionCombMessage optionCombMessage = new OptionCombMessage();
                    optionCombMessage.OptionCombInfo = combInfo;
                    // The GroupId goes with the message so that it reaches views in the same
                    // group.
                    optionCombMessage.GroupId = GroupId;
                    EventAggregator.GetEvent<PubSubEvent<OptionCombMessage>>().Publish(optionCombMessage);
                });
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 可行权合约持仓计算
        /// </summary>
        private void PositionInfoSet()
        {
            // A null selection leaves the current pair list and OldSelectPositionInfo as they are.
            if (PositionInfo == null)
            {
                return;
            }
            setOptionCombInfos(PositionInfo);
            // Finds the entry in Positions with the same code and hold type as the selection. It
            // is null if none matches.
            OldSelectPositionInfo = OptionUser.TradeData.Positions.FirstOrDefault(c =>
            {
                return c.OptionCode == PositionInfo.OptionCode && c.HoldType == PositionInfo.HoldType;
            });

        }

        /// <summary>
        /// 期权行权复合计算
        /// </summary>
        /// <returns></returns>
        private void setOptionCombInfos(OptionQryPositionResponse positionInfo)
        {
            // Builds into a plain list and assigns one new collection at the end. The bound
            // collection is replaced rather than changed item by item.
            List<OptionCombInfo> optionCombInfos = new List<OptionCombInfo>();
            foreach (var option in OptionUser.TradeData.Positions)
            {
                // Skips the selected position itself. Two positions with the same code but
                // different hold types can still be compared.
                if (!(option.OptionCode == positionInfo.OptionCode && option.HoldType == positionInfo.HoldType))
                {
                    // Both codes must be in the contract table because the indexer reads below
                    // would throw for a missing key. A position whose code is not in the table is
                    // left out.
                    if (OptionUser.TradeData.AllOptionCodeDic.ContainsKey(option.OptionCode) && OptionUser.TradeData.AllOptionCodeDic.ContainsKey(positionInfo.OptionCode))
                    {
                        // The selection is a call and the candidate is a put, and both have hold
                        // type '0'. The call's exercise price must not exceed the put's. For
                        // example, a call at 2.5 and a put at 2.6 qualify, while a call at 2.7
                        // does not.
                        if (positionInfo.OptionType == 'C'
                            && positionInfo.HoldType == '0'
                            && option.OptionType == 'P'
                            && option.HoldType == '0')
                        {
                            OptionQryOptionCodeResponse posInfo = OptionUser.TradeData.AllOptionCodeDic[positionInfo.OptionCode];
                            OptionQryOptionCodeResponse option2Info = OptionUser.TradeData.AllOptionCodeDic[option.OptionCode];
                            // Both legs must have the same StockCode, EndDate and AmountPerHand,
                            // so they cover the same underlying, expiry and contract size.
                            if (posInfo.StockCode == option2Info.StockCode
                            && posInfo.EndDate == option2Info.EndDate
                            && posInfo.AmountPerHand == option2Info.AmountPerHand
                            && posInfo.ExercisePrice <= option2Info.ExercisePrice)
                            {
                                OptionCombInfo optionCombInfo = CreateCombInfo(positionInfo, option);
                                optionCombInfos.Add(optionCombInfo);
                            }
                        }
                        // The mirror case: the selection is a put and the candidate is a call.
                        // Here the put's exercise price must be at least the call's. For example,
                        // a put at 2.6 and a call at 2.5 qualify.
                        if (positionInfo.OptionType == 'P'
                            && positionInfo.HoldType == '0'
                            && option.OptionType == 'C'
                            && option.HoldType == '0')
                        {
                            OptionQryOptionCodeResponse posInfo = OptionUser.TradeData.AllOptionCodeDic[positionInfo.OptionCode];
                            OptionQryOptionCodeResponse option2Info = OptionUser.TradeData.AllOptionCodeDic[option.OptionCode];
                            if (posInfo.StockCode == option2Info.StockCode
                            && posInfo.EndDate == option2Info.EndDate
                            && posInfo.AmountPerHand == option2Info.AmountPerHand
                            && posInfo.ExercisePrice >= option2Info.ExercisePrice)
                            {
                                OptionCombInfo optionCombInfo = CreateCombInfo(positionInfo, option);
                                optionCombInfos.Add(optionCombInfo);
                            }
                        }
                    }
                }

            }
            // If no candidate matches, this assigns an empty collection, so the old pairs are
            // cleared.
            OptionCombInfos = new ObservableCollection<OptionCombInfo>(optionCombInfos);
        }

        /// <summary>
        /// 创建组合合约数据实体
        /// </summary>
        /// <param name="firstPosition"></param>
        /// <param name="secondPosition"></param>
        /// <returns></returns>
        private OptionCombInfo CreateCombInfo(OptionQryPositionResponse firstPosition, OptionQryPositionResponse secondPosition)
        {
            // These reads rely on the contract table check in setOptionCombInfos. Any other caller
            // must check both codes first.
            OptionQryOptionCodeResponse firstOption = OptionUser.TradeData.AllOptionCodeDic[firstPosition.OptionCode];
            OptionQryOptionCodeResponse secondOption = OptionUser.TradeData.AllOptionCodeDic[secondPosition.OptionCode];
            // The selected position is always the first leg and the candidate is the second.
            // Amounts come from the positions, while exercise price, contract size and end date
            // come from the contract table. OptionCombCode joins the two codes with a hyphen, so
            // codes X and Y give "X-Y".
            OptionCombInfo optionCombInfo = new OptionCombInfo
            {
                ExchangeType = firstPosition.ExchangeType,
                FirstOptionCode = firstPosition.OptionCode,
                FirstOptionName = firstPosition.OptionName,
                FirstHoldType = firstPosition.HoldType,
                FirstOptionType = firstPosition.OptionType,
                FirstExercisePrice = firstOption.ExercisePrice,
                FirstAmountPerHand =firstOption.AmountPerHand,
                FirstEndDate=firstOption.EndDate,
                FirstHoldAmount = firstPosition.HoldAmount,
                FirstEnableAmount = firstPosition.EnableAmount,
                OptionCombCode = string.Format("{0}-{1}", firstPosition.OptionCode, secondPosition.OptionCode),
                SecondOptionCode = secondPosition.OptionCode,
                SecondOptionName = secondPosition.OptionName,
                SecondHoldType = secondPosition.HoldType,
                SecondOptionType = secondPosition.OptionType,
                SecondExercisePrice = secondOption.ExercisePrice,
                SecondAmountPerHand=secondOption.AmountPerHand,
                SecondEndDate=secondOption.EndDate,
                SecondHoldAmount = secondPosition.HoldAmount,
                SecondEnableAmount = secondPosition.EnableAmount
            };
            // The hold and enable amounts set here are only a starting point. TimingUpdateMessage
            // overwrites them on each tick.
            return optionCombInfo;
        }
        #endregion
    }
}
