/*
 * Loads a trading user's reference and account data through the user's API and caches it on this
 * object or on the shared global state. Each query builds a request from the current user, awaits
 * the reply, and fills its cache only when the reply has no error. The ETF and risk-notice caches
 * are replaced with empty collections before the call, so a failed query leaves them empty. The
 * asset query also chooses a default account and writes it back to the login config and the user.
 * The refresh helpers run the capital and position queries and only log failures.
 */
namespace Bribebex.PBOXFAST.Infrastructure
{
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Threading.Tasks;
	using Bribebex.Core;
	using Bribebex.TradeApi;
	using Bribebex.WPF.Core;

	public partial class SecuTradeData : TradeData
	{
		/// <summary>
		/// Declared async void, so callers cannot await it and only see its result through
		/// AmAssetInfos and the user's codes.
		/// </summary>
		public async void QueryAmAssetInfo()
		{
			AmAssetQryRequest amAssetQryRequest = new AmAssetQryRequest(this.User);
			Reply<AmAssetQryResponse> reply = await this.User.Api.QueryAmAsset(amAssetQryRequest);
			if (!reply.HasError)
			{
				if (reply.Result.Count > 0)
				{
					// Flags are cleared first so that exactly one row is marked default by the
					// branches below.
					reply.Result.ForEach(e => e.IsDefault = false);
					Global currentGlobal = (Global) IoC.Get<IGlobal>(null);
					ConfigItem defaultAccount = currentGlobal.UserConfig["Login"];
					string defaultAccountCode = defaultAccount.GetAttribute("AccountCode");
					string defaultAssetNo = defaultAccount.GetAttribute("AssetNo");
					// Example: if the saved login holds AccountCode A1 and AssetNo 2 and a row has
					// both values, that row becomes default. If either saved value is empty or no
					// row matches, the first row is used.
					if (string.IsNullOrEmpty(defaultAccountCode) || string.IsNullOrEmpty(defaultAssetNo))
					{
						reply.Result[0].IsDefault = true;
					}
					else if (reply.Result.Any<AmAssetQryResponse>(a => (a.AccountCode == defaultAccountCode) && (a.AssetNo == defaultAssetNo)))
					{
						reply.Result.First<AmAssetQryResponse>(a => (a.AccountCode == defaultAccountCode) && (a.AssetNo == defaultAssetNo)).IsDefault = true;
					}
					else
					{
						reply.Result[0].IsDefault = true;
					}
					// One row is always flagged at this point, so First finds it. Saving its codes
					// back to the login config makes the next query prefer the same pair.
					AmAssetQryResponse defaultResult = reply.Result.First<AmAssetQryResponse>(e => e.IsDefault == true);
					ConfigItem loginItem = currentGlobal.UserConfig["Login"];
					loginItem.SetAttribute("AccountCode", defaultResult.AccountCode);
					loginItem.SetAttribute("AssetNo", defaultResult.AssetNo);
					this.User.AccountCode = defaultResult.AccountCode;
					this.User.AssetNo = defaultResult.AssetNo;
				}
				// When the reply has zero rows, the collection is empty and the user's account and
				// asset codes are left unchanged.
				this.AmAssetInfos = new ObservableCollection<AmAssetQryResponse>(reply.Result);
			}
			else
			{
				this.AmAssetInfos = new ObservableCollection<AmAssetQryResponse>();
				LogHelper.LogError(string.Format("FormatQueryAmAssetFailed: {0}", reply.ErrorInfo), null);
			}
		}

		public async Task<Reply> QueryExchangeDateInfo()
		{
			LogHelper.LogInfo("TipStartQueryExchangeDate", "TipExchangeDate");
			ExchangeDateQryRequest exchangeDateQryRequest = new ExchangeDateQryRequest(this.User);
			Reply<ExchangeDateQryResponse> results = await this.User.Api.QueryExchangeDate(exchangeDateQryRequest);
			if (!results.HasError)
			{
				// On error the previous ExchangeDateInfos stay in place. The reply is returned so
				// the caller can check it.
				this.ExchangeDateInfos = results.Result;
				LogHelper.LogInfo("TipQueryExchangeDateSuccess", "TipExchangeDate");
			}
			else
			{
				LogHelper.LogError(results.ErrorInfo, null);
			}
			return results;
		}

		public async Task QueryETFCodeInfo()
		{
			this.ETFFundCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
			this.ETFStockCodeDictionary = new Dictionary<string, ETFCodeQryResponse>();
			ETFCodeQryRequest etfCodeQryRequest = new ETFCodeQryRequest(this.User);
			Reply<ETFCodeQryResponse> reply = await this.User.Api.QueryETFCode(etfCodeQryRequest);
			if (!reply.HasError)
			{
				foreach (ETFCodeQryResponse item in reply.Result)
				{
					// Rows with a blank exchange type are skipped. For duplicate codes the first
					// row wins, and the codes are stored as received, without trimming.
					if (!string.IsNullOrEmpty(item.ExchangeType.Trim()))
					{
						if (!string.IsNullOrEmpty(item.FundCode.Trim()) && !this.ETFFundCodeDictionary.ContainsKey(item.FundCode))
						{
							this.ETFFundCodeDictionary.Add(item.FundCode, item);
						}
						if (!string.IsNullOrEmpty(item.StockCode.Trim()) && !this.ETFStockCodeDictionary.ContainsKey(item.StockCode))
						{
							this.ETFStockCodeDictionary.Add(item.StockCode, item);
						}
					}
				}
			}
		}

		public async Task QueryRiskStockPromptInfo()
		{
			this.global.RiskStockNoticeDic = new ConcurrentDictionary<char, RiskStockPromptInfoQryResponse>();
			RiskStockPromptInfoQryRequest riskStockPromptInfoQryRequest = new RiskStockPromptInfoQryRequest(this.User);
			Reply<RiskStockPromptInfoQryResponse> reply = await this.User.Api.RiskStockPromptInfoQry(riskStockPromptInfoQryRequest);
			if (!reply.HasError)
			{
				foreach (RiskStockPromptInfoQryResponse item in reply.Result)
				{
					// Keyed by the risk type character, so only the first row for each type is
					// kept.
					if (!this.global.RiskStockNoticeDic.ContainsKey(item.RiskStockType))
					{
						this.global.RiskStockNoticeDic.TryAdd(item.RiskStockType, item);
					}
				}
			}
		}

		private async Task QueryOFCodeInfo()
		{
			string ofcodeTable = SettingService.Read<string>("Setting.Trade.OFCodeTable");
			if (string.IsNullOrEmpty(ofcodeTable))
			{
				ofcodeTable = "Broker,Transact";
			}
			// Entries are compared exactly: with the default, only node types named Broker or
			// Transact go on. Any other type returns here and keeps the existing dictionary.
			string[] nodeTypes = ofcodeTable.Split(',');
			if (!nodeTypes.Contains<string>(this.User.NodeType.ToString()))
			{
				return;
			}
			this.OFCodeInfosDictionary = new Dictionary<string, OFCodeTableQryResponse>();
			OFCodeTableQryRequest ofCodeTableQryRequest = new OFCodeTableQryRequest(this.User);
			Reply<OFCodeTableQryResponse> reply = await this.User.Api.QueryOFCodeTable(ofCodeTableQryRequest);
			if (!reply.HasError)
			{
				foreach (OFCodeTableQryResponse item in reply.Result)
				{
					// Unlike the ETF maps, keys here are trimmed, so codes that differ only by
					// padding collapse into one entry.
					if (!string.IsNullOrEmpty(item.StockCode.Trim()) && !this.OFCodeInfosDictionary.ContainsKey(item.StockCode.Trim()))
					{
						this.OFCodeInfosDictionary.Add(item.StockCode.Trim(), item);
					}
				}
			}
		}

		/// <summary>
		/// A failure is logged and not rethrown, so the awaiting caller always completes normally.
		/// </summary>
		private async Task RefreshCapitalInfo()
		{
			Reply reply = await this.QueryCapitalInfo();
			if (reply.HasError)
			{
				LogHelper.LogError(string.Format("FormatQueryCapitalInfoFailed: {0}", reply.ErrorInfo), null);
			}
		}

		/// <summary>
		/// Same pattern as the capital refresh, but errors are logged through UcfContext.
		/// </summary>
		private async Task RefreshPositionInfo()
		{
			Reply reply = await this.QueryPositionInfo();
			if (reply.HasError)
			{
				TORREBEX.WPF.Core.UcfContext.LogError(string.Format("FormatQueryPositionInfoFailed: {0}", reply.ErrorInfo), null);
			}
		}
	}
}
