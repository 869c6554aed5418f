/*
 * Loads the data for the algorithmic entrust view: a strategy's parameter list and the stocks that
 * can be entrusted. LoadStrategyParameters fills StrategyParameters from a per-strategy cache or a
 * query and sets date defaults. When editing an existing scheme (IsAdd false), it copies saved
 * values out of selectschemeresponse.AlgostrategyParams. LoadStockInfos uses LoadPositionInfos to
 * build one sell entry per held position and lowers each entry's scheme-available amount by the
 * amounts already in scheme instructions. When editing, it also fills _selfSelectedStockDic, and
 * it binds custom events on both lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class AlgoEntrustViewModel : Plugin
    {
	    /// <summary>
	    /// On a failed query StrategyParameters stays empty and nothing is cached, so the later
	    /// steps run on the empty list and the next call queries again.
	    /// </summary>
	    private async Task LoadStrategyParameters(AlgoStrategyInfo strategyInfo)
	    {
		    StrategyParameters.Clear();

		    // The cache holds the parameter objects themselves, so values written below (lifetime
		    // dates, saved values) also change the cached instances seen on the next load of the
		    // same strategy.
		    if (_cbcAlgoStrategyParameterList.ContainsKey(strategyInfo.StrategyId))
		    {
			    StrategyParameters =
				    new ObservableCollection<QueryStrategyParameterResponse>(
					    _cbcAlgoStrategyParameterList[strategyInfo.StrategyId]);
		    }
		    else
		    {
			    Reply<QueryStrategyParameterResponse> reply = await QueryAlgoStrategyParameter(strategyInfo.AlgoSceneCode,
				    strategyInfo.StrategyProviderId, strategyInfo.StrategyId);

			    if (reply.HasError)
			    {
				    MessageBox.Error(reply.ErrorInfo);
			    }
			    else
			    {
				    int index = 0;

				    // Sorting and then renumbering turns server indexes such as 3, 7, 9 into 0, 1,
				    // 2.
				    List<QueryStrategyParameterResponse> parameters = Enumerable.ToList(
					    from item in reply.Result
					    orderby item.Index
					    select item);

				    foreach (QueryStrategyParameterResponse parameter in parameters)
				    {
					    parameter.Index = index++;
				    }

				    _cbcAlgoStrategyParameterList.Add(strategyInfo.StrategyId, parameters);

				    StrategyParameters =
					    new ObservableCollection<QueryStrategyParameterResponse>(parameters);
			    }
		    }

		    // Auth balance is enabled only for a day-trade strategy that has a parameter passing
		    // IsAuthBalanceParameter.
		    EnableAuthBalance = IsDayTradeStrategy &&
		                        StrategyParameters.FirstOrDefault(IsAuthBalanceParameter) != null;

		    // The name match is exact or case-insensitive, and only the first matching parameter
		    // gets a default.
		    QueryStrategyParameterResponse lifeTimeParameter = StrategyParameters.FirstOrDefault(c =>
			    c.ParamName == LifeTime || c.ParamName.ToLower() == LifeTime.ToLower());

		    if (lifeTimeParameter != null && string.IsNullOrEmpty(lifeTimeParameter.DefaultValue))
		    {
			    // With no default, the lifetime is today when IsDayTradeStrategy is set, otherwise one
			    // year from today.
			    lifeTimeParameter.Value = IsDayTradeStrategy
				    ? DateTime.Now.ToString(DateOnlyDisplayPattern)
				    : DateTime.Now.AddYears(1).ToString(DateOnlyDisplayPattern);
		    }

		    QueryStrategyParameterResponse lifeTimeEndParameter = StrategyParameters.FirstOrDefault(c =>
			    c.ParamName == LifeTimeEnd || c.ParamName.ToLower() == LifeTimeEnd.ToLower());

		    if (lifeTimeEndParameter != null && string.IsNullOrEmpty(lifeTimeEndParameter.DefaultValue))
		    {
			    // Unlike the lifetime, the end date defaults to today whatever the strategy type.
			    lifeTimeEndParameter.Value = DateTime.Now.ToString(DateOnlyDisplayPattern);
		    }

		    await UpdateEnableBalance();

		    // A new scheme has no saved parameter string, so the parse below runs only when
		    // editing.
		    if (IsAdd)
		    {
			    return;
		    }

		    foreach (QueryStrategyParameterResponse parameter in StrategyParameters)
		    {
			    string paramName = parameter.ParamName;

			    // Builds a case-insensitive match on "#name=value" in the saved parameter string;
			    // the first branch stops before the next "#", the second covers the last entry
			    // and takes the rest of its value.
			    Match match = new Regex(
					    string.Format(@"(#{0}=)(.+?)(?=\#)|(#{0}=)(.+)", paramName),
					    RegexOptions.IgnoreCase)
				    .Match(selectschemeresponse.AlgostrategyParams);

			    // For "#A=1#B=2", name A matches "#A=1" and B matches "#B=2", and stripping the
			    // "#name=" prefix leaves "1" and "2". Because "=" follows the name, A does not
			    // match "#AB=". Parameters with no match keep their current value.
			    if (match.Success)
			    {
				    parameter.Value = match.Value.Replace(string.Concat(new string[] { "#", paramName, "=" }), "")
					    .Replace(string.Concat("#", paramName, "="), "");
			    }
		    }

		    // Balance is computed a second time, after saved values are applied, only when
		    // _isEnableExclude is set.
		    if (!_isEnableExclude)
		    {
			    return;
		    }

		    await UpdateEnableBalance();
	    }

	    private async Task LoadStockInfos()
	    {
		    Reply<QuerySchemeInsInfoResponse> reply = await QuerySchemeInsInfo();

		    // On error the method returns before positions load, leaving both stock lists
		    // unchanged.
		    if (reply.HasError)
		    {
			    MessageBox.Error(reply.ErrorInfo);

			    return;
		    }

		    // Keeps only instructions for the service's exchange with ReportNo "6".
		    List<QuerySchemeInsInfoResponse> list = (from item in reply.Result
			    where item.MarketNo == Service.ExchangeType && item.ReportNo == "6"
			    select item).ToList<QuerySchemeInsInfoResponse>();

		    // Report codes "14", "15" and "16" are merged under "21", so their amounts are summed
		    // against stock code "21".
		    var groups = list.GroupBy(item => new
		    {
			    ReportCode = !(item.ReportCode == "14") && !(item.ReportCode == "15") &&
			                 !(item.ReportCode == "16")
				    ? item.ReportCode
				    : "21",
			    MarketNo = item.MarketNo
		    }).ToList();

		    await LoadPositionInfos();

		    // Each position becomes an unchecked sell entry ('2') whose entrust, enable and
		    // scheme-enable amounts start at the position's enable amount. When
		    // IsNewShareForbidden is set, positions whose name contains the looked-up text are
		    // skipped.
		    foreach (PositionQryResponse position in stockpositions)
		    {
			    if (!IsNewShareForbidden ||
			        !position.StockName.Contains(dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(34070)))
			    {
				    AlgoStockInfo stockInfo = new AlgoStockInfo
				    {
					    StockCode = position.StockCode,
					    ExchangeType = position.ExchangeType,
					    StockName = position.StockName,
					    EntrustBS = '2',
					    EntrustAmount = position.EnableAmount,
					    EnableAmount = position.EnableAmount,
					    SchemeEnableAmount = position.EnableAmount,
					    IsChecked = false
				    };

				    stockInfo.AmountChanged += OnStockAmountChanged;

				    _stocklist.Add(stockInfo);
			    }
		    }

		    if (!_isEnableExclude)
		    {
			    foreach (var group in groups)
			    {
				    AlgoStockInfo stockInfo = _stocklist.FirstOrDefault(i =>
					    i.StockCode == group.Key.ReportCode &&
					    i.ExchangeType == group.Key.MarketNo);

				    if (stockInfo != null)
				    {
					    // With enable 1000 and group instructions of 300 and 500, the result is
					    // 200; with 1500 it floors at 0. The int cast truncates the double sum.
					    double insAmount = group.Sum((QuerySchemeInsInfoResponse m) => m.InsAmount);
					    stockInfo.SchemeEnableAmount = Math.Max(0,
						    stockInfo.SchemeEnableAmount - (int) insAmount);

					    stockInfo.EntrustAmount = stockInfo.SchemeEnableAmount;
				    }
			    }
		    }

		    if (!IsAdd)
		    {
			    // This pass reads the unfiltered reply and tests each code as a substring of the
			    // saved parameter string. It keys on ReportCode alone, so only the first
			    // instruction per code is taken.
			    foreach (QuerySchemeInsInfoResponse item in reply.Result
				    .Where(i => selectschemeresponse.AlgostrategyParams.Contains(i.ReportCode)).ToList())
			    {
				    if (!_selfSelectedStockDic.ContainsKey(item.ReportCode))
				    {
					    AlgoStockInfo positionStockInfo = _stocklist.FirstOrDefault(i =>
						    i.StockCode == item.ReportCode &&
						    i.ExchangeType == item.MarketNo);

					    if (positionStockInfo != null)
					    {
						    AlgoStockInfo selectedStockInfo = positionStockInfo.Clone(positionStockInfo);

						    selectedStockInfo.IsChecked = true;

						    selectedStockInfo.EntrustAmount = (int) item.InsAmount;

						    selectedStockInfo.EntrustPrice = item.InsPrice;

						    // This adds the undealt part of the instruction to the selected entry,
						    // e.g. 500 ordered with 200 dealt adds 300, offsetting the full 500
						    // subtracted above. It applies only when the status is none of the
						    // characters in "89poE".
						    if (!_isEnableExclude && !"89poE".Contains(item.AlgoStatus))
						    {
							    selectedStockInfo.SchemeEnableAmount +=
								    (int) (item.InsAmount - item.DealAmount);
						    }

						    _selfSelectedStockDic.Add(item.ReportCode, selectedStockInfo);
					    }
					    else
					    {
						    // A stock in the scheme but not held gets an entry with zero enable
						    // amounts.
						    AlgoStockInfo newStockInfo = new AlgoStockInfo
						    {
							    StockCode = item.ReportCode,
							    ExchangeType = item.MarketNo,
							    StockName = GetStockName(item.ReportCode, item.MarketNo),
							    EntrustBS = '2',
							    EntrustAmount = (int) item.InsAmount,
							    EntrustPrice = item.InsPrice,
							    EnableAmount = 0,
							    SchemeEnableAmount = 0,
							    IsChecked = true
						    };

						    newStockInfo.AmountChanged += OnStockAmountChanged;

						    _selfSelectedStockDic.Add(item.ReportCode, newStockInfo);
					    }
				    }
			    }

			    // Positions with no instruction are added unchecked, and the same object sits in
			    // both _stocklist and the dictionary.
			    foreach (AlgoStockInfo stockInfo in _stocklist)
			    {
				    if (!_selfSelectedStockDic.ContainsKey(stockInfo.StockCode))
				    {
					    stockInfo.Clone(stockInfo);

					    _selfSelectedStockDic.Add(stockInfo.StockCode, stockInfo);
				    }
			    }
		    }

		    BindStockInfosCustomEvents(_stocklist);

		    BindStockInfosCustomEvents(_selfSelectedStockDic.Values);
	    }

	    private async Task LoadPositionInfos()
	    {
		    // A non-empty list is reused. With no matching positions, the filter, and possibly the
		    // query, reruns on each call.
		    if (stockpositions.Count != 0)
		    {
			    return;
		    }

		    if (!SecuUser.TradeData.TradeDataInitialized)
		    {
			    await SecuUser.TradeData.QueryPositionInfo();
		    }

		    // Only positions on the service's exchange with a positive enable amount are kept.
		    stockpositions = SecuUser.TradeData.GetPositionInfos(o =>
			    o.ExchangeType == Service.ExchangeType && o.EnableAmount > 0);
	    }
    }
}
